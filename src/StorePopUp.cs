/*
 * Manages one store alert pop-up under the object named "InGameAlerts", reached through a lazily
 * cached instance. CreateStorePopUp starts any existing pop-up's exit tween, then instantiates the
 * one-button alert prefab, tweens it in and fills its title and description. Localized text is
 * used where found, and the raw key where the lookup is empty. Destroy tweens the current pop-up
 * out and destroys it. _popupObject always names the newest pop-up, and a tween callback clears it
 * only if it still points to the one being destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorePopUp : MonoBehaviour
{

    #region STATIC_VARIABLES
    public GameObject _popupObject;

    private static StorePopUp _instance = null;
    #endregion

    #region STATIC_METHODS
    /// <summary>
    /// The first call finds "InGameAlerts" by name and caches its StorePopUp; later calls return
    /// the cached one.
    /// </summary>
    public static StorePopUp Instance()
    {
        if (_instance == null)
        {
            _instance = GameObject.Find("InGameAlerts").GetComponent<StorePopUp>();
        }
        return _instance;
    }
    #endregion

    #region UNITY_CALLBACKS
    void Start()
    {
    }
    #endregion

    #region PUBLIC_METHODS
    /// <summary>
    /// Create the store pop up.
    /// </summary>
    /// <param name="title_key">Title key.</param>
    /// <param name="description_key">Description key.</param>
    /// <param name="pack_name">Pack name.</param>
    
    public void CreateStorePopUp( string title_key, string description_key, string pack_name)
    {
        // Starts the outgoing tween on the old pop-up, then _popupObject is replaced straight
        // away; the tween callback only destroys the old pop-up.
        if (_popupObject != null)
        {
            Destroy();
        }
        // Loads the prefab from Resources, parents it here with worldPositionStays false, then
        // sets the local position to zero and the scale to one.
        _popupObject = Instantiate(Resources.Load("Prefabs/Common/AlertWithOneButton_New")) as GameObject;
        _popupObject.name = "storePopUp";
        _popupObject.transform.SetParent(transform,false);
        _popupObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
        _popupObject.transform.localScale = Vector3.one;
        if (TweenAnimationManager.Instance() != null)
        {

            // Child index 1 is the part animated in; Destroy animates the same child out.
            TweenAnimationManager.Instance().PopUpIncoming(_popupObject.transform.GetChild(1).transform, 0.4f);
        }

        string textValue = LocalizationManager.Instance.GetText(title_key);


        string textValue2 = LocalizationManager.Instance.GetText(description_key);
        Text titleText = _popupObject.transform.Find("Panel/titleText").GetComponent<Text>();
        // An empty lookup shows the key itself; a found title is also registered with AddText
        // under its key.
        if (string.IsNullOrEmpty(textValue))
        {
            textValue = title_key;
            titleText.text = textValue;
        }
        else
        {
            titleText.text = LocalizationManager.Instance.GetText(title_key);
            LocalizationManager.Instance.AddText(titleText, title_key);
        }

        Text descText = _popupObject.transform.Find("Panel/descText").GetComponent<Text>();
        if (string.IsNullOrEmpty(textValue2))
        {
            textValue2 = description_key;
            descText.text = textValue2;
        }
        else
        {
            // Appends the localized pack name after a space, for example "description" + " " +
            // "pack"; the pack name is left out when the description falls back to its key.
            descText.text = LocalizationManager.Instance.GetText(description_key) + " " + LocalizationManager.Instance.GetText(pack_name);
            LocalizationManager.Instance.AddText(descText, description_key);
        }
    }
    /// <summary>
    /// Destroy the popup.
    /// </summary>
    public void Destroy()
    {
        // When TweenAnimationManager.Instance() is null, the pop-up is neither destroyed nor
        // cleared.
        if(TweenAnimationManager.Instance() != null)
        {
            // The local copy lets the callback destroy this exact pop-up even if CreateStorePopUp
            // has already replaced _popupObject.
            GameObject popup = _popupObject;
            TweenAnimationManager.Instance().PopUpOutgoing(popup.transform.GetChild(1).transform,0.15f,()=> {
                Destroy(popup);
                if (_popupObject == popup)
                {
                    _popupObject = null;
                }
            });
        }
    }
    #endregion
}
