/*
 * On each enable, sets every listed text element to the localized string for its key, so texts
 * follow the current language each time the object is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeText : MonoBehaviour
{
    public LocalizationItem[] localizationItemArray;

    private void OnEnable()
    {
        for (int i = 0; i < localizationItemArray.Length; i++)
        {
            localizationItemArray[i].textItem.text = LocalizationManager.Instance.GetText(localizationItemArray[i].key);
        }
    }
}
