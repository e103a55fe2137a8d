/*
 * Fills an offerwall entry with a localized title, description and free-label button plus an icon,
 * and routes the button to the offerwall. UpdateData must run before the button does anything,
 * since it attaches ShowOfferWallButtonAction. A click then plays feedback, checks connectivity
 * and asks ShowOfferwallScript to open the offerwall.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfferWallItem : MonoBehaviour {

    public Image iconImage;
    public Text titleText;
    public Text descriptionText;
    public Button buyButton;

    public void UpdateData()
    {
        titleText.text = LocalizationManager.Instance.GetText("OFFERWALL_TITLE");
        LocalizationManager.Instance.AddText(titleText,"OFFERWALL_TITLE");

        descriptionText.text = LocalizationManager.Instance.GetText("OFFERWALL_DESCRIPTION");
        LocalizationManager.Instance.AddText(descriptionText,"OFFERWALL_DESCRIPTION");

        iconImage.sprite = ResourceDatabase.Instance().GetSprite("mainshop_o399");

        // Clearing listeners first keeps repeated UpdateData calls from stacking handlers, so one
        // click opens the offerwall once.
        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(ShowOfferWallButtonAction);

        // Passing true lets the label be found even when it sits on an inactive child.
        buyButton.GetComponentInChildren<Text>(true).text = LocalizationManager.Instance.GetText("UI_FREE");
        LocalizationManager.Instance.AddText(buyButton.GetComponentInChildren<Text>(true), "UI_FREE");
    }

    private void ShowOfferWallButtonAction()
    {
        TweenAnimationManager.Instance().ButtonFeedback(buyButton.transform, Vector3.one, Vector3.one * 0.7f);
        // Without a connection the method stops here with an alert, before the offerwall is
        // requested.
        if (!Utility.IsInternetAvailable())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "NO_INTERNET", "COMMON_OK");
            return;
        }

        //for safety
        if (Hud.Instance()._currentLevel < Hud.Instance().MIN_LVL_TO_REWADVIDEO)
        {
            PopUp.Instance().CreateAlertWithOneButtonSpin("ALERT_TITLE", string.Empty, "OK");
        }
        ShowOfferwallScript.Instance.ShowOfferwallButtonClicked();
    }
}
