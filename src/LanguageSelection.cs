/*
 * Fills a toggle list with one entry per supported language each time the panel is enabled,
 * cloning the languageItem template. The list comes from the "LanguagesSupported" master value, or
 * a built-in list if that is empty. Changing a toggle loads and applies that language at once.
 * OnClickOk then stores languageSelected in the session and in PlayerPrefs under "selectLang", and
 * starts an upload.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Stopwatch = System.Diagnostics.Stopwatch;

public class LanguageSelection : MonoBehaviour
{
    public Text header;                                          //Records the title of this panel or table
    public Transform content;                                    //Records the appearance of the table and its appearance
    public ToggleGroup t_group;
    private string languageSelected;
    public GameObject languageItem;
    

    void OnEnable()
    {

        // Store the currently selected language in 'languageSelected'
        languageSelected = LocalizationManager.Instance.GetCurrentLanguage();
        string languageListString = MVController.Instance().getStringMasterValueBasedOnKey("LanguagesSupported");

        string[] allLanguageItemList;
        // The fallback list is used when the master value is null or empty.
        if (string.IsNullOrEmpty(languageListString))
        {
            allLanguageItemList = ("en,es,fr,it,de,pt,ru,tr,zh-hant,zh-hans,ko,ja".Split(','));
        }
        else
        {
            allLanguageItemList = languageListString.Split(',');
        }
        

        for (int i = 0; i < allLanguageItemList.Length; i++)
        {
            GameObject item = Instantiate(languageItem) as GameObject;
            // Clones go under the template's own parent. The false argument keeps their local
            // layout instead of their world position.
            item.transform.SetParent(languageItem.transform.parent, false);
            item.name = allLanguageItemList[i];

            item.GetComponent<Toggle> ().group = t_group;
            Text _text = item.transform.Find("Label").GetComponent<Text>();
            _text.text = LocalizationManager.Instance.GetNameWithKey(item.name);

            // Registers the label under the upper-cased code, for example "zh-hans" becomes
            // "ZH-HANS".
            LocalizationManager.Instance.AddText(_text, item.name.ToUpper());

            

            // Font size depends on the current UI language, not the item's: 85 for de or ko, 65
            // for ru, 110 otherwise.
            if(LocalizationManager.Instance.GetCurrentLanguage() == "de" || LocalizationManager.Instance.GetCurrentLanguage() == "ko")
            {

                _text.fontSize = 85;
            }
            else if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
			{
				_text.fontSize = 65;
			}
			else
			{
				_text.fontSize = 110;
			}
			
            item.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            // The handler ignores the toggle's new value, so it runs on both on and off changes.
            // Because it is attached before isOn is set below, setting isOn during setup also
            // fires it whenever the state changes.
            item.GetComponent<Toggle>().onValueChanged.AddListener((value) => { OnClickLanguageToggle(item.name, item); });
            item.gameObject.SetActive(true);

            if (item.name == languageSelected)
            {
                item.GetComponent<Toggle>().isOn = true;
            }
            else
            {
                item.GetComponent<Toggle>().isOn = false;
            }
        }


        header.text = LocalizationManager.Instance.GetText("UI_CHOOSE_LANG");
        LocalizationManager.Instance.AddText(header, "UI_CHOOSE_LANG");
    }

    public void OnClickLanguageToggle(string language, GameObject _item)
    {
        // if we change language
        if (languageSelected != language)
        {
            // The scale feedback plays only when the tapped language differs from the current
            // choice.
            TweenAnimationManager.Instance().ButtonFeedback(_item.transform, Vector3.one, Vector3.one * 0.8f);
        }
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1, false);
        languageSelected = language;
        UpdateLocalizationFetch();
        Hud.Instance().UpdateRiftLockedStatus();
        
    }

    public void OnClickOk()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1, false);
        SessionCommon.Instance().UpdateLanguage(languageSelected);
        PlayerPrefs.SetString("selectLang", languageSelected);
        SessionManager.Instance().zipAndUploadFiles(SessionManager.UPLOAD_SESSION.LanguageSelection);
    }

    /// <summary>
    /// Loads the chosen language's data first, then applies it.
    /// </summary>
    public void UpdateLocalizationFetch()
    {
        LocalizationManager.Instance.LoadLanguage(languageSelected);
        LocalizationManager.Instance.ChangeLanguage();
    }
}
