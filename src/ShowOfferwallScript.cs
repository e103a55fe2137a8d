/*
 * Connects an offerwall button to the IronSource SDK and turns credited offers into a reward
 * popup. Start subscribes the handlers to IronSourceEvents; the button shows the offerwall or an
 * alert; the credited event parses the credit count and passes it to GetDilithiumValue, which
 * builds the popup and rewires its buttons. Callers reach the component through the lazily located
 * Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowOfferwallScript : MonoBehaviour
{
    private const string OFFERWALL_PLACEMENT_NAME = "DefaultOfferWall";
    private static ShowOfferwallScript instance = null;
    public static ShowOfferwallScript Instance
    {
        get
        {
            // Cached only once found: while no object named IronSourceAds carries this component,
            // each read searches again and returns null.
            if (instance == null)
            {
                if (GameObject.Find("IronSourceAds") != null && GameObject.Find("IronSourceAds").GetComponent<ShowOfferwallScript>() != null)
                {
                    instance = GameObject.Find("IronSourceAds").GetComponent<ShowOfferwallScript>();
                }
            }
            return instance;
        }
    }

    void Start()
    {
        //Add Offer Wall Events
        IronSourceEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
        IronSourceEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;
        IronSourceEvents.onOfferwallShowFailedEvent += OfferwallShowFailedEvent;
        IronSourceEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;
        IronSourceEvents.onGetOfferwallCreditsFailedEvent += GetOfferwallCreditsFailedEvent;
        IronSourceEvents.onOfferwallAvailableEvent += OfferwallAvailableEvent;
    }


    public void ShowOfferwallButtonClicked()
    {//Show Offer Wall
        // Pending notifications are cancelled only when an offerwall is actually shown.
        if (IronSource.Agent.isOfferwallAvailable())
        {
            Utility.CheckAndCancelNotification();
            IronSource.Agent.showOfferwall(OFFERWALL_PLACEMENT_NAME);
        }
        else
        {
            PopUp.Instance().CreateAlertWithOneButtonSpin("ALERT_TITLE", "NO_NEW_OFFERS_AVAILABLE", "OK");
        }
    }

    void OfferwallOpenedEvent()
    {//Event for Offerwall Open
    }

    void OfferwallClosedEvent()
    {//Event for Offerwall close
    }

    void OfferwallShowFailedEvent(IronSourceError error)
    {//Event GFetch Error while ad show
        // Only this one error code gets a popup; every other show failure is ignored.
        if (error.getCode().Equals(520))
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "INTERNET_LOST_ADS", "OK");
        }
    }

    void OfferwallAdCreditedEvent(System.Collections.Generic.Dictionary<string, object> dict)
    {//Event for Offer Wall Reward
        int individualCredits = 0;
        // Both keys must exist in the dictionary or the indexer throws; unparsable values stay 0,
        // and only the per-offer credits reach GetDilithiumValue.
        int.TryParse(dict["credits"].ToString(), out individualCredits);
        int totalCredits = 0;
        int.TryParse(dict["totalCredits"].ToString(), out totalCredits);
        GetDilithiumValue(individualCredits);
    }

    public void GetDilithiumValue(int individualcredit)
    {
        string message = LocalizationManager.Instance.GetText("OFFERWALL_REWARD_MESSAGE");
        // Both placeholder characters, # and $, are replaced by the same credit amount, so "Got #
        // ($)" with 40 becomes "Got 40 (40)".
        if (message.Contains("#"))
        {
            message = message.Replace("#", individualcredit.ToString());
        }

        if (message.Contains("$"))
        {
            message = message.Replace("$", individualcredit.ToString());
        }

        PopUp.Instance().CreatePopUp(1, "CONGRATULATION_TITLE", message, "OK",string.Empty, string.Empty, null);
        // The buttons are looked up by path under the popup object after CreatePopUp;
        // RemoveAllListeners clears handlers added from code, so only the handler below runs
        // besides any set in the Inspector.
        var okButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false);
            TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);

            Hud.Instance().PopupButtonAction(ShipView.RESOURCE.DILITHIUM, individualcredit, okButton.transform.position);
            PopUp.Instance().Destroy();
        });

        // The close button grants the same credits as OK, so dismissing the popup still pays out.
        var closeButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false);
            TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
            Hud.Instance().PopupButtonAction(ShipView.RESOURCE.DILITHIUM, individualcredit, okButton.transform.position);

            PopUp.Instance().Destroy();
        });

        PopUp.Instance().negativeActionButton = closeButton;
    }
    void GetOfferwallCreditsFailedEvent(IronSourceError error)
    {//Event for error if offer wall is not respondinf
    }

    void OfferwallAvailableEvent(bool canShowOfferwal)
    {//Event if any offer is available
        if (canShowOfferwal)
        {
        }
        else { }
    }

}
