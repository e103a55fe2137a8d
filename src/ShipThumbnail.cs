/*
 * Drives one ship card in the store or inventory screen: an Init method looks up the ship's static
 * data by code, finds child UI elements by hierarchy path, fills in texts and sprite, and wires
 * the info and buy buttons. Purchase and unlock state come from SessionShipSavedData, and a ship
 * also counts as unlocked once the HUD's level or rank points reach its unlock value. The buy
 * button is interactable only for a ship that is unlocked and not yet purchased. One of the two
 * Init methods must run before the Update methods, because those use the cached UI references.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShipThumbnail : MonoBehaviour
{
	private Text shipNameText;
	private Text costInCommand;
	private Text costInResearch;
	private Text costInPower;
	private Text costInDilithium;
	private Text hpText;
	private Text spText;
	private Text shipDesc;
	private Text unlockCondition;
	private Text sightRangeText;
	private Image shipImage;
	private GameObject infoPanel;
	private GameObject lockPanel;
	private Button infoButton;
	private Button buyButton;
	[HideInInspector]
	public string shipCode = string.Empty;
	[HideInInspector]
	public bool isInfoPanelOpened;
	public ShipDataStruct shipdataStruct;
	private bool isPurchased;
	private bool isUnlocked;
	public void InitShipThumbnail(string _shipCode)
	{
		// The ship code must be a key of the ships data dictionary.
		shipdataStruct = GameInfoController.Instance().GetShipsDataDict()[_shipCode];
		// shipCode is set before the two status calls below, because they write their flags back
		// to session data under this code.
		shipCode = _shipCode;

		UpdateShipOwnedStatus(SessionShipSavedData.Instance().GetShipPurchasedStatus(shipCode));
		UpdateShipUnlockedStatus(SessionShipSavedData.Instance().GetShipUnlockStatus(shipCode));

		infoPanel = transform.Find("DropDownPanel").gameObject;
		lockPanel = transform.Find("LockedPanel").gameObject;
		shipNameText = transform.Find("ShipName").GetComponent<Text>();
		shipDesc = infoPanel.transform.Find("desc").GetComponent<Text>();
		unlockCondition = transform.Find("Bg/Background/To Unlock").GetComponent<Text>();
		sightRangeText = transform.Find("Bg/sightRange/RangeCount").GetComponent<Text>();
		shipImage = transform.Find("Bg/image").GetComponent<Image>();
		sightRangeText.text = shipdataStruct.longRange.ToString();
		// If both flags are set, the rank text overwrites the level text. For unlockValue 5 with
		// only the level flag set, the text becomes the localized "UNLOCK_AT_LEVEL" string
		// followed by " 5".
		if (shipdataStruct.isUnlockedByLevel)
		{
			unlockCondition.text = LocalizationManager.Instance.GetText("UNLOCK_AT_LEVEL") + " " + shipdataStruct.unlockValue;
		}
		if (shipdataStruct.isUnlockedByRank)
		{
			unlockCondition.text = LocalizationManager.Instance.GetText("REQUIRED") + " " + shipdataStruct.unlockValue + " " + LocalizationManager.Instance.GetText("RANK_POINTS");
		}
        // Hidden for now; UpdateCostPanel shows it again while the ship is locked.
        unlockCondition.gameObject.SetActive(false);

		costInCommand = transform.Find("CostPanel /CommandBg/count").GetComponent<Text>();
		costInResearch = transform.Find("CostPanel /ResearchBg/count").GetComponent<Text>();
		costInPower = transform.Find("CostPanel /PowerBg/count").GetComponent<Text>();
		costInDilithium = transform.Find("CostPanel /DilithiumBg/count").GetComponent<Text>();
		buyButton = transform.Find("BuyButton").GetComponent<Button>();
		infoButton = transform.Find("InfoButton").GetComponent<Button>();
		shipNameText.text = shipdataStruct.label;
		// Sprites are keyed by ship code plus "_0". If the key is missing, the image keeps the
		// sprite it already has.
		if (ShipStore.Instance().shipImages.ContainsKey(shipdataStruct.code + "_0"))
		{
			shipImage.sprite = ShipStore.Instance().shipImages[shipdataStruct.code + "_0"];
		}
		shipDesc.text = LocalizationManager.Instance.GetText(shipdataStruct.description);
		LocalizationManager.Instance.AddText(shipDesc, shipdataStruct.description);
		UpdateCostPanel();

		isInfoPanelOpened = false;
		// Listeners are cleared before adding, so calling Init again on the same card does not
		// stack handlers.
		infoButton.onClick.RemoveAllListeners();

		infoButton.onClick.AddListener(() =>
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false);
			TweenAnimationManager.Instance().ButtonFeedback(infoButton.transform, Vector3.one, Vector3.one * 0.8f);
			ShipStore.Instance().InfoButtonAction(this, "SHIP");
		});

		// CheckShipLockStatus may set isUnlocked from level or rank, so the next block tests the
		// updated value rather than using else.
		if (!isUnlocked)
		{
			CheckShipLockStatus();
		}

        if (isUnlocked)
        {
            Text text = buyButton.transform.Find("Text").GetComponent<Text>();
            text.text = LocalizationManager.Instance.GetText("COMMON_BUY");
            LocalizationManager.Instance.AddText(text, shipdataStruct.code + "-COMMON_BUY");

            buyButton.onClick.RemoveAllListeners();
            // The buy handler is attached only when the ship is unlocked at this point.
            buyButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                TweenAnimationManager.Instance().ButtonFeedback(buyButton.transform, Vector3.one, Vector3.one * 0.8f);
                BuyButtonAction();
            });
        }
        else
        {
            Text text = buyButton.transform.Find("Text").GetComponent<Text>();
            text.text = LocalizationManager.Instance.GetText("COMMON_BUY");
        }

		// UpdateBuyButton reads the purchase status again, checks the lock again, then sets
		// interactivity and the label.
		UpdateBuyButton();
		UpdateCostTextColor();

		// Owned ships show their saved session stats, and others show the static catalogue data.
		if(isPurchased)
        {
            GetComponent<ShipStatsUI>().SetShipStats(SessionShipSavedData.Instance().getShipData(shipCode), shipImage.sprite);
        }
        else
        { GetComponent<ShipStatsUI>().SetShipStats(shipdataStruct, shipImage.sprite); }
	}
	/// <summary>
	/// Only true is written back to session data; false changes the local flag alone.
	/// </summary>
	public void UpdateShipOwnedStatus(bool _isPurchased)
	{
		isPurchased = _isPurchased;
		if (isPurchased)
			SessionShipSavedData.Instance().UpdateShipPurchaseStatus(shipCode, true);
	}
	public bool IsShipPurchased()
	{
		return this.isPurchased;
	}
	public int GetNoOfRooms()
	{
		return shipdataStruct.noOfRooms;
	}
	public void UpdateShipUnlockedStatus(bool _isUnlocked)
	{
		isUnlocked = _isUnlocked;
		if (isUnlocked)
			SessionShipSavedData.Instance().UpdateShipUnlockedStatus(shipCode, true);
	}
	public bool IsShipUnlocked()
	{
		return this.isUnlocked;
	}
	/// <summary>
	/// Unlocked ships are bought through ShipStore, and a tutorial event fires while the fleet
	/// setup tutorial is unfinished. Locked ships are unlocked when the HUD holds at least the
	/// unlock dilithium cost. With a cost of 50 and 40 held, the insufficient resource popup opens
	/// instead.
	/// </summary>
	private void BuyButtonAction()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION, false);
		if (this.isUnlocked)
		{
			ShipStore.Instance().BuyShip(shipCode);
			if (!MainDriver.Instance().IsFleetSetupTutorialCompleted())
			{
				STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_5);
			}
		}
		else
		{
			int ship_cost_dilithium = shipdataStruct.unlockCost.dilithium;
			if (ship_cost_dilithium <= Hud.Instance()._CollectibleDilithium)
			{
				UpdateShipUnlockedStatus(true);
				ShipStore.Instance().UnlockShip(this.shipCode, this.buyButton.gameObject);
				this.UpdateCostPanel();
			}
			else
			{
                // Only the fourth value, dilithium, is given; the other resources are passed as
                // zero.
                Hud.Instance().ShowInsufficientResourcePopup(0, 0, 0, ship_cost_dilithium, null);
			}
		}
	}
	/// <summary>
	/// A cost is red when it exceeds what the HUD holds and white when it is equal or lower, so a
	/// command cost of 100 with 100 held shows white. Dilithium is compared with the unlock cost,
	/// not the ship cost.
	/// </summary>
	public void UpdateCostTextColor()
	{
		if (shipdataStruct.shipCost.command > Hud.Instance()._CollectibleCommand)
		{
			costInCommand.color = Color.red;
		}
		else
		{
			costInCommand.color = Color.white;
		}
		if (shipdataStruct.shipCost.research > Hud.Instance()._CollectibleResearch)
		{
			costInResearch.color = Color.red;
		}
		else
		{
			costInResearch.color = Color.white;
		}
		if (shipdataStruct.shipCost.power > Hud.Instance()._CollectiblePower)
		{
			costInPower.color = Color.red;
		}
		else
		{
			costInPower.color = Color.white;
		}
		if (shipdataStruct.unlockCost.dilithium > Hud.Instance()._CollectibleDilithium)
		{
			costInDilithium.color = Color.red;
		}
		else
		{
			costInDilithium.color = Color.white;
		}
	}
	/// <summary>
	/// Unlocks when either enabled criterion meets its threshold (&gt;=), then marks the saved ship
	/// record if one exists and sets the session unlock flag.
	/// </summary>
	private void CheckShipLockStatus()
	{
		if ((shipdataStruct.isUnlockedByLevel && Hud.Instance()._currentLevel >= shipdataStruct.unlockValue) ||
			(shipdataStruct.isUnlockedByRank && Hud.Instance()._rankPoints >= shipdataStruct.unlockValue))
		{
			ShipSessionData ssdat = SessionShipSavedData.Instance().getShipData(shipdataStruct.code);
			if (ssdat != null)
			{
				ssdat.isShipUnlocked = true;
				SessionShipSavedData.Instance().UpdateShipData(ssdat.code, ssdat, true);
			}
			isUnlocked = true;
            SessionShipSavedData.Instance().UpdateShipUnlockedStatus(shipCode, true);
		}
		else
        {
            // The OR keeps an unlocked ship unlocked; this method never locks a ship again.
            isUnlocked = isUnlocked || SessionShipSavedData.Instance().GetShipUnlockStatus(shipCode);
        }
	}
	#region Inventory
	/// <summary>
	/// Initialize the thumbnail seen in the Inventory screen
	/// </summary>
	public void InitShipThumbnailForInventory(string _shipCode)
	{
		// This path caches only the name, description, image and button references. Cost,
		// lock-panel and unlock-condition references come only from InitShipThumbnail.
		shipdataStruct = GameInfoController.Instance().GetShipsDataDict()[_shipCode];
		shipCode = _shipCode;

		infoPanel = transform.Find("DropDownPanel").gameObject;
		shipNameText = transform.Find("ShipName").GetComponent<Text>();
		shipDesc = infoPanel.transform.Find("desc").GetComponent<Text>();
		shipImage = transform.Find("Bg/image").GetComponent<Image>();

		GameObject costPanel = transform.Find("CostPanel ").gameObject;
		costPanel.SetActive(false);

		buyButton = transform.Find("BuyButton").GetComponent<Button>();
		infoButton = transform.Find("InfoButton").GetComponent<Button>();
		shipNameText.text = shipdataStruct.label;
		// Unlike the store path, the sprite key is not checked before indexing.
		shipImage.sprite = ShipStore.Instance().shipImages[_shipCode + "_0"];
		shipDesc.text = LocalizationManager.Instance.GetText(shipdataStruct.description);
		LocalizationManager.Instance.AddText(shipDesc, shipdataStruct.description);

		// In the inventory the button places the ship and is enabled whatever the purchase or
		// unlock state.
		buyButton.interactable = true;

		buyButton.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("ROOM_PLACE");

		buyButton.onClick.RemoveAllListeners();
		buyButton.onClick.AddListener(() =>
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION, false);
			TweenAnimationManager.Instance().ButtonFeedback(buyButton.transform, Vector3.one, Vector3.one * 0.8f);
			ShipStore.Instance().PlaceShipOnPlatform(_shipCode);
		});

		infoButton.onClick.RemoveAllListeners();
		infoButton.onClick.AddListener(() =>
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false);
			ShipStore.Instance().InfoButtonAction(this, "HANGAR");
		});

		// Inventory cards always show saved session stats.
		GetComponent<ShipStatsUI>().SetShipStats(SessionShipSavedData.Instance().getShipData(shipCode), shipImage.sprite);

	}

	#endregion

	public void UpdateBuyButton()
	{
		UpdateShipOwnedStatus(SessionShipSavedData.Instance().GetShipPurchasedStatus(shipCode));
		CheckShipLockStatus();
		// For example, unlocked and not purchased gives true, and purchased gives false.
		buyButton.interactable = !isPurchased && isUnlocked;

		if (isUnlocked)
		{
			buyButton.transform.Find("Text").GetComponent<Text>().text = (!this.isPurchased) ? LocalizationManager.Instance.GetText("COMMON_BUY").ToUpper() : LocalizationManager.Instance.GetText("FLEET_OWNED").ToUpper();
			// Registers the base key, so a later refresh of this text would use the non-uppercased
			// string.
			LocalizationManager.Instance.AddText(buyButton.transform.Find("Text").GetComponent<Text>(), (!this.isPurchased) ? "COMMON_BUY" : "FLEET_OWNED");
		}
	}
	public void ShowOrHideInfoPanel(bool shouldShow)
	{
		infoPanel.SetActive(shouldShow);
	}
	/// <summary>
	/// Forces a layout pass so positions are current, then maps both the content and the target
	/// into scroll rect space and moves the content by their difference. Content at local y 0 and
	/// target at y -300 give anchoredPosition y 300. x is fixed at 0, so only the vertical position
	/// changes.
	/// </summary>
	public void SnapToParticularElement(RectTransform target, RectTransform contentPanel, ScrollRect scrollRect)
	{
		Canvas.ForceUpdateCanvases();
		Vector2 viewportLocalPosition = scrollRect.transform.InverseTransformPoint(contentPanel.position);
		Vector2 childLocalPosition = scrollRect.transform.InverseTransformPoint(target.position);
		Vector2 result = viewportLocalPosition - childLocalPosition;
		contentPanel.anchoredPosition = new Vector2(0f, result.y);
	}
	public void UpdateCostPanel()
	{
		Cost shipCost = shipdataStruct.shipCost;
		costInCommand.text = shipCost.command.ToString();
		costInPower.text = shipCost.power.ToString();
		costInResearch.text = shipCost.research.ToString();
		// Purchased ships show the ship's own dilithium cost, and others show the unlock dilithium
		// cost.
		costInDilithium.text = ((isPurchased) ? shipCost.dilithium.ToString() : shipdataStruct.unlockCost.dilithium.ToString());
		// Both branches show each cost badge (the parent of its count text) only when that ship
		// cost is above zero. Only the lock panel and the unlock condition differ between them.
		if (!isUnlocked)
		{
			costInCommand.transform.parent.gameObject.SetActive(shipCost.command > 0);
			costInResearch.transform.parent.gameObject.SetActive(shipCost.research > 0);
			costInPower.transform.parent.gameObject.SetActive(shipCost.power > 0);
			costInDilithium.transform.parent.gameObject.SetActive(shipCost.dilithium > 0);
			unlockCondition.gameObject.SetActive(true);
			lockPanel.SetActive(true);
		}
		else
		{
			if (shipCost.command > 0)
				costInCommand.transform.parent.gameObject.SetActive(true);
			else
				costInCommand.transform.parent.gameObject.SetActive(false);

			if (shipCost.research > 0)
				costInResearch.transform.parent.gameObject.SetActive(true);
			else
				costInResearch.transform.parent.gameObject.SetActive(false);

			if (shipCost.power > 0)
				costInPower.transform.parent.gameObject.SetActive(true);
			else
				costInPower.transform.parent.gameObject.SetActive(false);

			if (shipCost.dilithium > 0)
				costInDilithium.transform.parent.gameObject.SetActive(true);
			else
				costInDilithium.transform.parent.gameObject.SetActive(false);

			unlockCondition.gameObject.SetActive(false);
			lockPanel.SetActive(false);
		}
	}
}
