/*
 * Presents one combo pack in the shop and runs its purchase. UpdateData must run first: it keeps
 * the pack in dataRef, shows or hides each quantity icon, registers a ShopItemCommonStruct under
 * the pack code in the purchased-data dictionary and positions the icons via GetPackType.
 * BuyButton checks storage room and connectivity, then passes that struct to the purchaser.
 * OnFinishedPurchased, stored as the struct's callback, grants the resources; after the player
 * confirms, it animates the icons and, when an officer pack code is set, rolls officers in
 * ComboPackPurchaseSuccess. hasStorageChecked lets a confirmed storage-full popup skip the storage
 * test once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NorvaDor2;
using UnityEngine;
using UnityEngine.UI;

public class ComboPackItem : MonoBehaviour
{
	/// <summary>
	/// Copied from the pack's Android product id in UpdateData. BuyButton will not send a purchase
	/// when it is empty, and it is the key for the localized store price.
	/// </summary>
	public string productIdentifier;

	public ShopPurchaseController shopPurchaseController;

	/// <summary>
	/// Set true only by the storage-full popup's confirm button, just before it calls BuyButton
	/// again, so that call skips IsEnoughStorage. BuyButton clears it as soon as it passes the
	/// storage step, so each later tap is checked again.
	/// </summary>
	private bool hasStorageChecked;

	public Text titleText;

	public Text descriptionText;

	public RectTransform officerPack;

	public RectTransform command;

	public RectTransform power;

	public RectTransform research;

	public RectTransform dilithium;

	public Text officerQuantityText;

	public Text commandQuantityText;

	public Text researchQuantityText;

	public Text powerQuantityText;

	public Text dilithiumQuantityText;

	public Text packCostText;

	public Text lifeOfPackText;

	public Button packCostButton;

	/// <summary>
	/// Pack last passed to UpdateData. BuyButton and the reward, animation and layout methods all
	/// read it, so it must be set before any of them run.
	/// </summary>
	public ComboPackDataClass dataRef;

	private ShipView.RESOURCE resourceType = ShipView.RESOURCE.DILITHIUM_RESOURCE_COMBO;

	/// <summary>
	/// Builds the record the purchaser receives for a combo pack. Price, store ids and the four
	/// resource amounts are copied from the pack, and discount is fixed at 0. The callback points
	/// at OnFinishedPurchased, so completion comes back to this item.
	/// </summary>
	private ShopItemCommonStruct GetItemCommonStruct(ComboPackDataClass comboPackData)
	{
		ShopItemCommonStruct result = default(ShopItemCommonStruct);
		result.cost = comboPackData.packCost;
		result.title = comboPackData.title;
		result.resourceType = ShipView.RESOURCE.DILITHIUM_RESOURCE_COMBO;
		result.description = comboPackData.description;
		result.iapIdentifier = comboPackData.iapIdentifier;
		result.productidIos = comboPackData.productidIos;
		result.productidAndroid = comboPackData.productidAndroid;
		result.discountPercentage = 0;
		result.dilithiumValue = comboPackData.dilithiumValue;
		result.commandValue = comboPackData.commandValue;
		result.researchValue = comboPackData.researchValue;
		result.powerValue = comboPackData.powerValue;
		result.callback = OnFinishedPurchased;
		return result;
	}

	/// <summary>
	/// Same record for a multiplier pack: it is typed RESOURCE_MULTIPLIER, sets every resource
	/// amount to zero and uses the same OnFinishedPurchased callback.
	/// </summary>
	private ShopItemCommonStruct GetItemCommonStruct(MultiplierPackDataClass comboPackData)
	{
		ShopItemCommonStruct result = default(ShopItemCommonStruct);
		result.cost = comboPackData.packCost;
		result.title = comboPackData.title;
		result.resourceType = ShipView.RESOURCE.RESOURCE_MULTIPLIER;
		result.description = comboPackData.description;
		result.iapIdentifier = comboPackData.iapIdentifier;
		result.productidIos = comboPackData.productidIos;
		result.productidAndroid = comboPackData.productidAndroid;
		result.discountPercentage = 0;
		result.dilithiumValue = 0;
		result.commandValue = 0;
		result.researchValue = 0;
		result.powerValue = 0;
		result.callback = OnFinishedPurchased;
		return result;
	}

	public void UpdateData(ComboPackDataClass data)
	{
		dataRef = data;
		titleText.text = LocalizationManager.Instance.GetText(data.title);
		LocalizationManager.Instance.AddText(titleText, data.title);
		if (!string.IsNullOrEmpty(data.iapIdentifier))
		{
			// BuyButton looks this entry up by the same data.code. It is written only for packs
			// with an iapIdentifier, and a second call for the same code overwrites it.
			GameInfoController.Instance().GetPurchasedDataDict()[data.code] = GetItemCommonStruct(data);
		}
		productIdentifier = data.productidAndroid;
		// An officer pack code of "0" marks a pack without officers, the same test
		// IsOfficerPackPresent uses. The officer count label is handled separately below through
		// officerCount.
		if (data.officerPackCode.Equals("0"))
		{
			officerPack.gameObject.SetActive(false);
		}
		// Each resource follows the same rule: a positive amount is shown as text; otherwise both
		// the icon and the quantity label's parent object are hidden.
		if (data.commandValue > 0)
		{
			commandQuantityText.text = data.commandValue.ToString();
		}
		else
		{
			command.gameObject.SetActive(false);
			commandQuantityText.transform.parent.gameObject.SetActive(false);
		}
		if (data.researchValue > 0)
		{
			researchQuantityText.text = data.researchValue.ToString();
		}
		else
		{
			research.gameObject.SetActive(false);
			researchQuantityText.transform.parent.gameObject.SetActive(false);
		}
		if (data.powerValue > 0)
		{
			powerQuantityText.text = data.powerValue.ToString();
		}
		else
		{
			power.gameObject.SetActive(false);
			powerQuantityText.transform.parent.gameObject.SetActive(false);
		}
		if (data.dilithiumValue > 0)
		{
			dilithiumQuantityText.text = data.dilithiumValue.ToString();
		}
		else
		{
			dilithium.gameObject.SetActive(false);
			dilithiumQuantityText.transform.parent.gameObject.SetActive(false);
		}
		if (data.officerCount > 0)
		{
			officerQuantityText.text = data.officerCount.ToString();
		}
		else
		{
			officerQuantityText.transform.parent.gameObject.SetActive(false);
		}
		// Clearing first keeps a single runtime BuyButton handler even when UpdateData runs again
		// on the same item; otherwise one tap would start several purchases.
		packCostButton.onClick.RemoveAllListeners();
		packCostButton.onClick.AddListener(BuyButton);
		packCostText.text = data.packCost;
		// The pack's own price string is the fallback. Once the store's localized prices are
		// loaded (the dictionary is non-empty) and productIdentifier is set, the price for that id
		// replaces it. That id must then be a key of the dictionary, or the indexer throws.
		Dictionary<string, string> dictInAppProductsLocalizedData = MainDriver.Instance()._dictInAppProductsLocalizedData;
		if (dictInAppProductsLocalizedData.Count > 0)
		{
			packCostText.text = (string.IsNullOrEmpty(productIdentifier) ? data.packCost : dictInAppProductsLocalizedData[productIdentifier].ToString());
		}
		AlignUIByPack();
	}

	public void BuyButton()
	{
		TweenAnimationManager.Instance().ButtonFeedback(packCostButton.transform, Vector3.one, Vector3.one * 0.8f);
		if (!hasStorageChecked && !IsEnoughStorage())
		{
			StorageFullAlert();
			return;
		}
		hasStorageChecked = false;
		if (!Utility.IsInternetAvailable())
		{
			PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "NO_INTERNET", "COMMON_OK");
			return;
		}
		Hud.Instance().EnableDisableConnectingStorepanel(true, false, 1f, LocalizationManager.Instance.GetText("PLEASE_WAIT"));
		if (!string.IsNullOrEmpty(productIdentifier))
		{
			// Reads the record UpdateData stored under dataRef.code, so the purchaser gets this
			// pack's prices, ids and OnFinishedPurchased callback.
			ShopItemCommonStruct iapshopData = GameInfoController.Instance().GetPurchasedDataDict()[dataRef.code];
			NorvaDor2.Purchaser.Instance.BuyConsumable(iapshopData);
		}
		else
		{
			PopUp.Instance().CreateAlertWithOneButton("Alert!", "Identifier not found.", "OK");
		}
	}

	/// <summary>
	/// True when the pack's command, research and power each fit into the free room, taken as the
	/// HUD total minus the currently collectible amount. Dilithium is never tested, so a pack with
	/// only dilithium always passes. Example: command total 1000, collectible 900, pack gives 150;
	/// since 150 &gt; 100, the result is false.
	/// </summary>
	private bool IsEnoughStorage()
	{
		bool result = true;
		if (dataRef.commandValue == 0 && dataRef.researchValue == 0 && dataRef.powerValue == 0)
		{
			return true;
		}
		if (dataRef.commandValue > Hud.Instance()._commandTotal - (double)Hud.Instance()._CollectibleCommand || dataRef.researchValue > Hud.Instance()._researchTotal - (double)Hud.Instance()._CollectibleResearch || dataRef.powerValue > Hud.Instance()._powerTotal - (double)Hud.Instance()._CollectiblePower)
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Asks the player whether to buy anyway. Button1 closes the popup, sets hasStorageChecked and
	/// calls BuyButton again, so the purchase goes past the storage test. Button2 only closes the
	/// popup and is registered as its negative action. Button3 is hidden.
	/// </summary>
	private void StorageFullAlert()
	{
		PopUp.Instance().CreatePopUp(3, "ALERT_TITLE", "RESOURCE_LIMIT_REACHEAD", "ALERT_YES", "UI_CANCEL", string.Empty);
		Button button = PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(delegate
		{
			UnityEngine.Object.Destroy(PopUp.Instance()._popupObject);
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION);
			hasStorageChecked = true;
			BuyButton();
		});
		Button closeButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
		Button button3 = PopUp.Instance()._popupObject.transform.Find("Panel/Button3").GetComponent<Button>();
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(delegate
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
			TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
			PopUp.Instance().Destroy();
		});
		button3.gameObject.SetActive(false);
		PopUp.Instance().negativeActionButton = closeButton;
	}

	/// <summary>
	/// Resources are granted at once, before the congratulation popup, so the reward does not
	/// depend on the player pressing OK. Button2 is hidden, which leaves OK as the popup's only
	/// button.
	/// </summary>
	private void OnFinishedPurchased()
	{
		UpdateResourcesBasedOnReward();
		SessionCommon.Instance().UpdatePurchaseCountData();
		StorePopUp.Instance().CreateStorePopUp("CONGRATULATION_TITLE", "PURCHASED", titleText.text);
		Button okButton = StorePopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
		okButton.onClick.RemoveAllListeners();
		okButton.onClick.AddListener(delegate
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
			StorePopUp.Instance().Destroy();
			StartCoroutine(PurchaseAnimationSequence());
			// Officers are rolled only for packs with an officer pack code. That coroutine waits
			// 1.5 s, so it follows the 0.2 s delay before the icon moves start.
			if (dataRef.officerPackCode != "0")
			{
				StartCoroutine(ComboPackPurchaseSuccess(dataRef.officerPackCode));
			}
		});
		Button cancelButton = StorePopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
		cancelButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Calls UpdateResources once per positive amount, each call with one non-zero slot. The
	/// argument order is command, research, power, dilithium.
	/// </summary>
	private void UpdateResourcesBasedOnReward()
	{
		if (dataRef.commandValue > 0)
		{
			Hud.Instance().UpdateResources(dataRef.commandValue, 0, 0, 0);
		}
		if (dataRef.researchValue > 0)
		{
			Hud.Instance().UpdateResources(0, dataRef.researchValue, 0, 0);
		}
		if (dataRef.powerValue > 0)
		{
			Hud.Instance().UpdateResources(0, 0, dataRef.powerValue, 0);
		}
		if (dataRef.dilithiumValue > 0)
		{
			Hud.Instance().UpdateResources(0, 0, 0, dataRef.dilithiumValue);
		}
	}

	private IEnumerator PurchaseAnimationSequence()
	{
		yield return new WaitForSeconds(0.2f);
		if (dataRef.commandValue > 0)
		{
			Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.COMMAND, packCostButton.transform.position);
		}
		if (dataRef.researchValue > 0)
		{
			Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.RESEARCH, packCostButton.transform.position);
		}
		if (dataRef.powerValue > 0)
		{
			Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.POWER, packCostButton.transform.position);
		}
		if (dataRef.dilithiumValue > 0)
		{
			Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.DILITHIUM, packCostButton.transform.position);
		}
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Waits 1.5 s, then finds the position of _packCode in the HUD's '&amp;'-separated
	/// officerPackCodes and uses that same position in ShopController.shopDataString to build the
	/// officer pack. Example: codes "p1&amp;p2&amp;p3" with _packCode "p2" give order 1. A code
	/// that is not in the list leaves order at 0, the first entry.
	/// </summary>
	public IEnumerator ComboPackPurchaseSuccess(string _packCode)
	{
		yield return new WaitForSeconds(1.5f);
		Hud.Instance().purchaseContent.SetActive(true);
		string[] packCodesString = Hud.Instance().officerPackCodes.ToString().Split('&');
		int order = 0;
		for (int i = 0; i < packCodesString.Length; i++)
		{
			if (_packCode == packCodesString[i])
			{
				order = i;
				break;
			}
		}
		string packDetails = ShopController.shopDataString[order];
		OfficerPackBuild officer = new OfficerPackBuild();
		PackData package = officer.GetNewPackData(packDetails);
		List<OfficerStruct> purchasedOfficers = shopPurchaseController.Purchasedofficers(package);
		List<string> purchasedOfficerCodes = new List<string>();
		List<string> uniqOfficerCodes = new List<string>();
		// An officer counts as new when it is not yet saved as purchased. The test is against
		// saved data only, not against earlier entries of this roll, so a new officer that appears
		// twice is added twice.
		SessionOfficerSavedData instance = SessionOfficerSavedData.Instance();
		for (int i = 0; i < purchasedOfficers.Count; i++)
		{
			string code = purchasedOfficers[i].code;
			purchasedOfficerCodes.Add(code);
			if (!instance.IsPurchased(code))
			{
				uniqOfficerCodes.Add(code);
			}
		}
		bool isIap = false;
		if (!string.IsNullOrEmpty(dataRef.iapIdentifier))
		{
			isIap = true;
		}
		shopPurchaseController.SetDataForComboPack(purchasedOfficerCodes, dataRef, isIap, uniqOfficerCodes);
		Hud.Instance().go_SideButtonPanel.StartPlayingAnimation();
		// The pending special-offer flag is cleared before saving, so a later pack purchase does
		// not save the offer again.
		if (Hud.Instance().specialOfferManager.buyButtonClicked)
		{
			Hud.Instance().specialOfferManager.buyButtonClicked = false;
			SessionCommon.Instance().SaveSpecialOfferPurchased();
		}
	}

	/// <summary>
	/// Places the officer, dilithium and resource icons at fixed local positions chosen by pack
	/// type. In the ONE cases, the single positive resource gets the resource slot. In the TWO
	/// cases, the one zero resource gets Vector2.zero and the other two take fixed slots. Hidden
	/// icons also receive Vector2.zero. D_O_R_THREE moves nothing, so the icons keep their current
	/// positions; DEFAULT only logs.
	/// </summary>
	private void AlignUIByPack()
	{
		switch (GetPackType())
		{
		case TypePack.D_O:
			AlignmentDataAndAssign(new Vector2(36f, 32f), new Vector2(-49f, -53f), Vector2.zero, Vector2.zero, Vector2.zero);
			break;
		case TypePack.D_O_R_ONE:
			if (dataRef.commandValue > 0)
			{
				AlignmentDataAndAssign(new Vector2(0f, 30f), new Vector2(-80f, -65f), new Vector2(102f, -55f), Vector2.zero, Vector2.zero);
			}
			else if (dataRef.researchValue > 0)
			{
				AlignmentDataAndAssign(new Vector2(0f, 30f), new Vector2(-80f, -65f), Vector2.zero, new Vector2(102f, -55f), Vector2.zero);
			}
			else if (dataRef.powerValue > 0)
			{
				AlignmentDataAndAssign(new Vector2(0f, 30f), new Vector2(-80f, -65f), Vector2.zero, Vector2.zero, new Vector2(102f, -55f));
			}
			break;
		case TypePack.D_O_R_TWO:
			if (dataRef.commandValue == 0)
			{
				AlignmentDataAndAssign(new Vector2(0f, 30f), new Vector2(72f, -62f), Vector2.zero, new Vector2(-108f, -15f), new Vector2(-60f, -77f));
			}
			else if (dataRef.researchValue == 0)
			{
				AlignmentDataAndAssign(new Vector2(0f, 30f), new Vector2(72f, -62f), new Vector2(-108f, -15f), Vector2.zero, new Vector2(-60f, -77f));
			}
			else if (dataRef.powerValue == 0)
			{
				AlignmentDataAndAssign(new Vector2(0f, 30f), new Vector2(72f, -62f), new Vector2(-60f, -77f), new Vector2(-108f, -15f), Vector2.zero);
			}
			break;
		case TypePack.D_O_R_THREE:
			break;
		case TypePack.D_R_ONE:
			if (dataRef.commandValue > 0)
			{
				AlignmentDataAndAssign(Vector2.zero, new Vector2(-75f, -20f), new Vector2(32f, -20f), Vector2.zero, Vector2.zero);
			}
			if (dataRef.researchValue > 0)
			{
				AlignmentDataAndAssign(Vector2.zero, new Vector2(-75f, -20f), Vector2.zero, new Vector2(32f, -20f), Vector2.zero);
			}
			if (dataRef.powerValue > 0)
			{
				AlignmentDataAndAssign(Vector2.zero, new Vector2(-75f, -20f), Vector2.zero, Vector2.zero, new Vector2(32f, -20f));
			}
			break;
		case TypePack.D_R_TWO:
			if (dataRef.commandValue == 0)
			{
				AlignmentDataAndAssign(Vector2.zero, new Vector2(32f, 20f), Vector2.zero, new Vector2(-105f, -13f), new Vector2(-18f, -70f));
			}
			else if (dataRef.researchValue == 0)
			{
				AlignmentDataAndAssign(Vector2.zero, new Vector2(32f, 20f), new Vector2(-105f, -13f), Vector2.zero, new Vector2(-18f, -70f));
			}
			else if (dataRef.powerValue == 0)
			{
				AlignmentDataAndAssign(Vector2.zero, new Vector2(32f, 20f), new Vector2(-18f, -70f), new Vector2(-105f, -13f), Vector2.zero);
			}
			break;
		case TypePack.D_R_THREE:
			AlignmentDataAndAssign(Vector2.zero, new Vector2(60f, -10f), new Vector2(-37f, 40f), new Vector2(-114f, -20f), new Vector2(-35f, -80f));
			break;
		case TypePack.O_R_ONE:
			if (dataRef.commandValue > 0)
			{
				AlignmentDataAndAssign(new Vector2(-67f, 30f), Vector2.zero, new Vector2(42f, -48f), Vector2.zero, Vector2.zero);
			}
			if (dataRef.researchValue > 0)
			{
				AlignmentDataAndAssign(new Vector2(-67f, 30f), Vector2.zero, Vector2.zero, new Vector2(42f, -48f), Vector2.zero);
			}
			if (dataRef.powerValue > 0)
			{
				AlignmentDataAndAssign(new Vector2(-67f, 30f), Vector2.zero, Vector2.zero, Vector2.zero, new Vector2(42f, -48f));
			}
			break;
		case TypePack.O_R_TWO:
			if (dataRef.commandValue == 0)
			{
				AlignmentDataAndAssign(new Vector2(4f, 70f), Vector2.zero, Vector2.zero, new Vector2(-40f, -75f), new Vector2(-118f, -18f));
			}
			else if (dataRef.researchValue == 0)
			{
				AlignmentDataAndAssign(new Vector2(4f, 70f), Vector2.zero, new Vector2(-40f, -75f), Vector2.zero, new Vector2(-118f, -18f));
			}
			else if (dataRef.powerValue == 0)
			{
				AlignmentDataAndAssign(new Vector2(4f, 70f), Vector2.zero, new Vector2(-40f, -75f), new Vector2(-118f, -18f), Vector2.zero);
			}
			break;
		case TypePack.O_R_THREE:
			AlignmentDataAndAssign(new Vector2(4f, 70f), Vector2.zero, new Vector2(-58f, -30f), new Vector2(20f, -85f), new Vector2(-135f, -85f));
			break;
		case TypePack.R_TWO:
			if (dataRef.commandValue == 0)
			{
				AlignmentDataAndAssign(Vector2.zero, Vector2.zero, Vector2.zero, new Vector2(-118f, -18f), new Vector2(-40f, -75f));
			}
			else if (dataRef.researchValue == 0)
			{
				AlignmentDataAndAssign(Vector2.zero, Vector2.zero, new Vector2(-118f, -18f), Vector2.zero, new Vector2(-40f, -75f));
			}
			else if (dataRef.powerValue == 0)
			{
				AlignmentDataAndAssign(Vector2.zero, Vector2.zero, new Vector2(-118f, -18f), new Vector2(-40f, -75f), Vector2.zero);
			}
			break;
		case TypePack.R_THREE:
			AlignmentDataAndAssign(Vector2.zero, Vector2.zero, new Vector2(16f, -85f), new Vector2(-74f, -30f), new Vector2(4f, 33f));
			break;
		default:
			Debug.Log("------ No Pack Type Found ----");
			break;
		}
	}

	/// <summary>
	/// Arguments run officer, dilithium, command, research, power, which differs from the
	/// UpdateResources order. Positions are local to each icon's parent.
	/// </summary>
	private void AlignmentDataAndAssign(Vector2 O_Position, Vector2 D_Position, Vector2 C_Position, Vector2 R_Position, Vector2 P_Position)
	{
		officerPack.localPosition = O_Position;
		dilithium.localPosition = D_Position;
		command.localPosition = C_Position;
		research.localPosition = R_Position;
		power.localPosition = P_Position;
	}

	/// <summary>
	/// Reorders the five icons among their siblings; in Unity UI, a higher sibling index is drawn
	/// on top.
	/// </summary>
	private void ChildIndexUpdate(int O_Index, int D_Index, int C_Index, int R_Index, int P_Index)
	{
		officerPack.SetSiblingIndex(O_Index);
		dilithium.SetSiblingIndex(D_Index);
		command.SetSiblingIndex(C_Index);
		research.SetSiblingIndex(R_Index);
		power.SetSiblingIndex(P_Index);
	}

	/// <summary>
	/// Combines the resource count with dilithium and officer presence. Example: command 100,
	/// research 0, power 50, no dilithium and an officer code set give count 2 and O_R_TWO.
	/// Combinations with no layout return DEFAULT: count 0 without both dilithium and officers,
	/// count 1 with neither, or a null dataRef.
	/// </summary>
	private TypePack GetPackType()
	{
		TypePack result = TypePack.DEFAULT;
		if (dataRef != null)
		{
			switch (ResourcePackPresent())
			{
			case 0:
				if (IsDilithiumPresent() && IsOfficerPackPresent())
				{
					result = TypePack.D_O;
				}
				break;
			case 1:
				if (IsDilithiumPresent() && IsOfficerPackPresent())
				{
					result = TypePack.D_O_R_ONE;
				}
				else if (IsDilithiumPresent() && !IsOfficerPackPresent())
				{
					result = TypePack.D_R_ONE;
				}
				else if (!IsDilithiumPresent() && IsOfficerPackPresent())
				{
					result = TypePack.O_R_ONE;
				}
				break;
			case 2:
				if (IsDilithiumPresent() && IsOfficerPackPresent())
				{
					result = TypePack.D_O_R_TWO;
				}
				else if (IsDilithiumPresent() && !IsOfficerPackPresent())
				{
					result = TypePack.D_R_TWO;
				}
				else if (!IsDilithiumPresent() && IsOfficerPackPresent())
				{
					result = TypePack.O_R_TWO;
				}
				else
				{
					result = TypePack.R_TWO;
				}
				break;
			case 3:
				if (IsDilithiumPresent() && IsOfficerPackPresent())
				{
					result = TypePack.D_O_R_THREE;
				}
				else if (IsDilithiumPresent() && !IsOfficerPackPresent())
				{
					result = TypePack.D_R_THREE;
				}
				else if (!IsDilithiumPresent() && IsOfficerPackPresent())
				{
					result = TypePack.O_R_THREE;
				}
				else
				{
					result = TypePack.R_THREE;
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Counts how many of command, research and power are positive, from 0 to 3. The branches test
	/// the other amounts for == 0, so a negative amount matches no branch: -1, 5, 0 returns 0.
	/// </summary>
	private int ResourcePackPresent()
	{
		int result = 0;
		int commandValue = dataRef.commandValue;
		int researchValue = dataRef.researchValue;
		int powerValue = dataRef.powerValue;
		if (commandValue > 0 || researchValue > 0 || powerValue > 0)
		{
			if (commandValue > 0 && researchValue > 0 && powerValue > 0)
			{
				result = 3;
			}
			else if ((commandValue > 0 && researchValue > 0 && powerValue == 0) || (commandValue > 0 && researchValue == 0 && powerValue > 0) || (commandValue == 0 && researchValue > 0 && powerValue > 0))
			{
				result = 2;
			}
			else if ((commandValue > 0 && researchValue == 0 && powerValue == 0) || (commandValue == 0 && researchValue > 0 && powerValue == 0) || (commandValue == 0 && researchValue == 0 && powerValue > 0))
			{
				result = 1;
			}
		}
		return result;
	}

	private bool IsDilithiumPresent()
	{
		bool result = false;
		if (dataRef.dilithiumValue > 0)
		{
			result = true;
		}
		return result;
	}

	private bool IsOfficerPackPresent()
	{
		bool result = false;
		// "0" means no officer pack. The Equals call needs a non-null code.
		if (!dataRef.officerPackCode.Equals("0"))
		{
			result = true;
		}
		return result;
	}

	private void OfficerCountUpdate()
	{
	}

	/// <summary>
	/// Layout categories produced by GetPackType from dilithium presence, officer-pack presence and
	/// the number of positive resource amounts. DEFAULT covers every other combination.
	/// </summary>
	private enum TypePack
	{
		D_O = 0,
		D_O_R_ONE = 1,
		D_O_R_THREE = 2,
		D_O_R_TWO = 3,
		D_R_ONE = 4,
		D_R_THREE = 5,
		D_R_TWO = 6,
		O_R_ONE = 7,
		O_R_THREE = 8,
		O_R_TWO = 9,
		R_THREE = 10,
		R_TWO = 11,
		DEFAULT = 12
	}
}
