using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The special offer of the HUD: a popup with one combo pack that opens by itself on the first
/// ship view of a launch (after the ship view tutorial) when the master value ShowSpecialOffer is
/// 1, the offer was never bought and SpecialOfferDisplayInterval seconds (24 hours when not set)
/// have passed since it was last shown. Buying through the popup sets buyButtonClicked; the
/// purchase success of the pack (ComboPackItem / ShopItem) clears it and saves the offer as
/// bought, after which it is not shown again.
/// Also reads the officer pack data of an officer pack code for the store.
/// Lives on an object under the HUD canvas.
/// </summary>
public class SpecialOfferManager : MonoBehaviour
{
	private const int SECONDS_IN_24_HOURS = 24 * 60 * 60;

	/// <summary>
	/// Set when the buy button of the offer is pressed; read and cleared by the purchase success.
	/// </summary>
	public bool buyButtonClicked;

	// The popup, its child "Panel" is tweened in and out.
	public GameObject specialOfferPanel;
	// The combo pack row shown in the popup.
	public ComboPackItem offerPackItem;
	public Button closeButton;

	/// <summary>
	/// Shows the offer when it is switched on, not bought yet and the display interval has passed
	/// since it was last shown; the time it is shown is saved.
	/// </summary>
	public void CheckFor24HourseCompleted()
	{
		if (MVController.Instance().getMasterValueBasedOnKey(MVController.SHOW_SPECIAL_OFFER) != 1)
			return;
		if (SessionCommon.Instance().IsSpecialOfferPurchased())
			return;

		int interval = MVController.Instance().getMasterValueBasedOnKey(MVController.SPEIAL_OFFER_DISPLAY_INTERVAL);
		if (interval <= 0)
			interval = SECONDS_IN_24_HOURS;

		int now = TimerManager.Instance().GetTimeStamp();
		int lastShown = SessionCommon.Instance().GetLastSpecialOfferShowTime();
		if (lastShown > 0 && now - lastShown < interval)
			return;

		if (ShowSpecialOffer())
		{
			SessionCommon.Instance().SaveLastSpecialOfferShownTime(now);
		}
	}

	/// <summary>
	/// The pack data of an officer pack code: the code's position in Hud.officerPackCodes ('&amp;'
	/// list) picks the entry of the '@' list Hud.shopDatafullString, as ShopItem and ComboPackItem
	/// do. A code that is not in the list gives the first entry.
	/// </summary>
	public PackData GetOfficerPack(string code)
	{
		string[] packCodes = Hud.Instance().officerPackCodes.Split('&');
		int index = 0;
		for (int i = 0; i < packCodes.Length; i++)
		{
			if (packCodes[i] == code)
			{
				index = i;
				break;
			}
		}
		string[] packDetails = Hud.Instance().shopDatafullString.Split('@');
		OfficerPackBuild packBuild = new OfficerPackBuild();
		return packBuild.GetNewPackData(packDetails[index]);
	}

	/// <summary>
	/// Opens the popup with the first combo pack of the master data; false when there is none.
	/// </summary>
	private bool ShowSpecialOffer()
	{
		List<ComboPackDataClass> comboPacks = GameInfoController.Instance().GetComboPackDataList();
		if (comboPacks == null || comboPacks.Count == 0)
			return false;

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP, false, false, 1f, false);
		specialOfferPanel.SetActive(true);
		offerPackItem.UpdateData(comboPacks[0]);
		// The pack's own buy listener is replaced, so the click is marked as coming from the offer
		// before the purchase starts.
		offerPackItem.packCostButton.onClick.RemoveAllListeners();
		offerPackItem.packCostButton.onClick.AddListener(OnBuyButtonClick);
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(CloseSpecialOffer);
		TweenAnimationManager.Instance().PopUpIncoming(specialOfferPanel.transform.Find("Panel"), 0.4f);
		return true;
	}

	private void OnBuyButtonClick()
	{
		buyButtonClicked = true;
		offerPackItem.BuyButton();
	}

	private void CloseSpecialOffer()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1f, false);
		TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
		// The scale is reset after the close tween so the next PopUpIncoming starts from full size.
		TweenAnimationManager.Instance().PopUpOutgoing(specialOfferPanel.transform.Find("Panel"), 0.15f, () =>
		{
			specialOfferPanel.SetActive(false);
			specialOfferPanel.transform.Find("Panel").localScale = Vector3.one;
		});
	}
}
