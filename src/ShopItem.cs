/*
 * Runs one entry of the in-game shop. SetData fills the labels, chooses which price button to show
 * and caches the Hud and MainDriver singletons, so it must run before any purchase. BuyButtonClick
 * picks one of three paths from the resource type and whether a product id is set. Command,
 * research and power packs without a product id are paid from the Hud's collectible dilithium
 * after capacity checks, then play a box animation that flies icons to the HUD. DILITHIUM and
 * OFFICER_AND_DILITHIUM items go through Purchaser.BuyConsumable, which reports back to
 * IapCallback. OFFICERS packs are paid from dilithium and call IapCallback directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NorvaDor2;
using UnityEngine; 
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
	public Image icon;

	/// <summary>
	/// Set by SetData. Every purchase path reads the cost, codes, type and resource values from
	/// here.
	/// </summary>
	public StructShopDetail shopItemDetail;

	public ShopPurchaseController shopPurchaseController;

	/// <summary>
	/// Copied from shopItemDetail.resourceType. It chooses the purchase path in BuyButtonClick and
	/// the tint used by PlayResourceAnimation.
	/// </summary>
	public ShipView.RESOURCE resourceType;

	public string code;

	/// <summary>
	/// Amount of resource the pack grants. SetData fills it from resourceValue for every type
	/// except DILITHIUM, so for DILITHIUM items it keeps whatever value it already had.
	/// </summary>
	public int packValue;

	public Text basicOfficerGO;

	public Text mediumOfficerGO;

	public Text rareOfficerGO;

	public Text superRareOfficerGO;

	public Text packValueText;

	public Text discountText;

	public Text resourceValue;

	public Text packName;

	public Text gauranteedText;

	public Text gauranteedOfficerTypeText;

	public Text hybridDetailsText;

	public Button dilithiumButton;

	public Button packcostButton;

	public Button resourceAnimSkipButton;

	public Button claimButton;

	/// <summary>
	/// After SetData this holds the Android product id. Empty means the item is priced in dilithium
	/// rather than sold through the store.
	/// </summary>
	private string productIdentifier;

	public int uniqueOfficerLimit;

	private int duplicateOfficerLimit; 

	/// <summary>
	/// Time.timeScale applied while the skip button speeds up the resource animation.
	/// </summary>
	private float timeScaleIncrementValue;

	/// <summary>
	/// Time.timeScale restored when the resource animation finishes or has no target.
	/// </summary>
	private float timeScaleResetvalue;

	/// <summary>
	/// Assigned each time a box animation is spawned. ResourceAnimationSkipButtonAction acts only
	/// while this is non-null.
	/// </summary>
	public Animator resourceAnimator;

	/// <summary>
	/// Duration in seconds of the fly-to-HUD animation and of the delayed panel close. The skip
	/// action sets it to zero, which shortens every later wait that reads it.
	/// </summary>
	public float waitTime;

	private MainDriver mainDriverInstance;

	private Hud hudInstance;


	/// <summary>
	/// Sets defaults: normal speed 1, skip speed 4 and a 6 second animation.
	/// </summary>
	private void Awake()
	{
		timeScaleResetvalue = 1f;
		timeScaleIncrementValue = 4f;
		waitTime = 6f;
	}

	/// <summary>
	/// Copies the store-facing fields of shopItemDetail and sets every other resource amount and
	/// the discount to zero. The callback is ShowSuccessfullPurchasedPopUp for
	/// OFFICER_AND_DILITHIUM items and null for all other types.
	/// </summary>
	public ShopItemCommonStruct GetItemCommonStruct()
	{
		ShopItemCommonStruct shopItemCommonStruct = new ShopItemCommonStruct();
		shopItemCommonStruct.cost = this.shopItemDetail.packCost;
		shopItemCommonStruct.title = this.shopItemDetail.title;
		shopItemCommonStruct.resourceType = this.shopItemDetail.resourceType;
		shopItemCommonStruct.description = this.shopItemDetail.description;
		shopItemCommonStruct.iapIdentifier = this.shopItemDetail.iapIdentifier;
		shopItemCommonStruct.productidIos = this.shopItemDetail.productidIos;
		shopItemCommonStruct.productidAndroid = this.shopItemDetail.productidAndroid;
		shopItemCommonStruct.discountPercentage = 0;
		shopItemCommonStruct.dilithiumValue = this.shopItemDetail.resourceValue;
		shopItemCommonStruct.commandValue = 0;
		shopItemCommonStruct.researchValue = 0;
		shopItemCommonStruct.powerValue = 0;
		bool flag = this.shopItemDetail.resourceType == ShipView.RESOURCE.OFFICER_AND_DILITHIUM;
		if (flag)
		{
			shopItemCommonStruct.callback = new Action(this.ShowSuccessfullPurchasedPopUp);
		}
		else
		{
			shopItemCommonStruct.callback = null;
		}
		return shopItemCommonStruct;
	}

	/// <summary>
	/// Binds this entry to one shop record and resets its buttons. The order of steps matters
	/// because the claim override at the end must come after the price buttons are chosen.
	/// </summary>
	public void SetData(StructShopDetail shopItem, Sprite shopSprite = null)
	{
		this.mainDriverInstance = MainDriver.Instance();
		this.hudInstance = Hud.Instance();
		this.shopItemDetail = shopItem;
		this.packName.text = LocalizationManager.Instance.GetText(this.shopItemDetail.title);
		// Registers the label with its title key in LocalizationManager.
		LocalizationManager.Instance.AddText(this.packName, this.shopItemDetail.title);
		// Store-backed items are registered by code in the purchased-data dictionary.
		// BuyButtonClick later reads the entry back with the indexer, using the same code.
		bool flag2 = !string.IsNullOrEmpty(shopItem.iapIdentifier);
		if (flag2)
		{
			GameInfoController.Instance().GetPurchasedDataDict()[shopItem.code] = this.GetItemCommonStruct();
		}
		this.resourceType = this.shopItemDetail.resourceType;
		this.icon.sprite = shopSprite;
		this.code = shopItem.code;
		// Both price buttons are hidden first, and exactly one of them is re-enabled below.
		this.dilithiumButton.transform.gameObject.SetActive(false);
		this.packcostButton.transform.gameObject.SetActive(false);
		this.productIdentifier = shopItem.iapIdentifier;
		this.productIdentifier = shopItem.productidAndroid;
		// The dilithium button is used only when there is no product id and the item is not
		// OFFICERS. OFFICERS packs show the pack-cost button even without a product id.
		bool flag3 = string.IsNullOrEmpty(this.productIdentifier) && this.resourceType != ShipView.RESOURCE.OFFICERS;
		if (flag3)
		{
			this.dilithiumButton.transform.gameObject.SetActive(true);
			this.dilithiumButton.transform.Find("Amount").GetComponent<Text>().text = shopItem.packCost;
		}
		else
		{
			// When localized store prices are loaded and a product id exists, the label shows the
			// dictionary entry for that id, so the dictionary must contain it. When the dictionary
			// is empty, or the id is empty, the raw packCost text is shown instead.
			Dictionary<string, string> dictInAppProductsLocalizedData = this.mainDriverInstance._dictInAppProductsLocalizedData;
			this.packcostButton.transform.gameObject.SetActive(true);
			bool flag4 = dictInAppProductsLocalizedData.Count > 0;
			if (flag4)
			{
				this.packcostButton.transform.Find("Amount").GetComponent<Text>().text = ((!string.IsNullOrEmpty(this.productIdentifier)) ? dictInAppProductsLocalizedData[this.productIdentifier].ToString() : shopItem.packCost);
			}
			else
			{
				this.packcostButton.transform.Find("Amount").GetComponent<Text>().text = shopItem.packCost;
			}
		}
		bool flag5 = this.resourceType != ShipView.RESOURCE.DILITHIUM;
		if (flag5)
		{
			this.packValue = shopItem.resourceValue;
		}
		// The discount badge is visible only when isDiscount is exactly 1.
		bool flag6 = this.shopItemDetail.isDiscount == 1;
		if (flag6)
		{
			this.discountText.gameObject.SetActive(true);
		}
		else
		{
			this.discountText.gameObject.SetActive(false);
		}
		// Items with code o708 hide both price buttons and show the claim button with the CLAIM
		// text instead.
		bool flag7 = this.code == "o708";
		if (flag7)
		{
			this.dilithiumButton.gameObject.SetActive(false);
			this.packcostButton.gameObject.SetActive(false);
			this.claimButton.gameObject.SetActive(true);
			this.claimButton.transform.Find("Cost").GetComponent<Text>().text = LocalizationManager.Instance.GetText("CLAIM");
		}
	}

	/// <summary>
	/// Handles a tap on whichever price button is visible. When the tap does not return early, room
	/// and ship thumbnails are refreshed at the end.
	/// </summary>
	public void BuyButtonClick()
	{
		// Plays press feedback on the visible button. The dilithium button takes precedence when
		// both are active.
		bool activeInHierarchy = this.dilithiumButton.gameObject.activeInHierarchy;
		if (activeInHierarchy)
		{
			TweenAnimationManager.Instance().ButtonFeedback(this.dilithiumButton.transform, Vector3.one, Vector3.one * 0.7f);
		}
		else
		{
			bool activeInHierarchy2 = this.packcostButton.gameObject.activeInHierarchy;
			if (activeInHierarchy2)
			{
				TweenAnimationManager.Instance().ButtonFeedback(this.packcostButton.transform, Vector3.one, Vector3.one * 0.7f);
			}
		}
		// Conversion path: command, research and power packs without a store product id are paid
		// with collectible dilithium.
		bool flag = this.resourceType != ShipView.RESOURCE.OFFICERS && this.resourceType != ShipView.RESOURCE.OFFICER_AND_DILITHIUM && string.IsNullOrEmpty(this.productIdentifier);
		if (flag)
		{
			bool flag2 = this.hudInstance == null;
			if (flag2)
			{
				this.hudInstance = Hud.Instance();
			}
			// packCost is parsed with int.Parse, so non-numeric text throws a FormatException.
			// Example: a cost of "50" with 30 dilithium fails this check, and the shortage popup
			// below asks for 20 more.
			bool flag3 = this.hudInstance._CollectibleDilithium >= int.Parse(this.shopItemDetail.packCost);
			if (flag3)
			{
				STAnalytics.EVENT_NAME evEvent = STAnalytics.EVENT_NAME.DILITHIUM_TO_COMMAND;
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("Current_level", this.hudInstance._currentLevel);
				dictionary.Add("Dilithium_Cost", this.shopItemDetail.packCost);
				int num = 0;
				int num2 = 0;
				int num3 = 0;
				switch (this.resourceType)
				{
				case ShipView.RESOURCE.COMMAND:
					// There are two capacity checks. If storage is already full (total <=
					// collected), a placement message is shown. If the pack would overflow,
					// StorageFullAlert offers to fill storage instead. Example: total 1000,
					// collected 900, pack 200 gives 1000 < 1100, so the alert is shown.
					bool flag4 = this.hudInstance._commandTotal <= this.hudInstance._CollectibleCommand;
					if (flag4)
					{
						this.hudInstance.ShowPopUpMsg("PLACE_ROOM_DES", 2f, Color.green);
						return;
					}
					bool flag5 = this.hudInstance._commandTotal < this.hudInstance._CollectibleCommand + this.packValue;
					if (flag5)
					{
						this.StorageFullAlert(this);
						return;
					}
					// The first call passes the cost in the fourth slot. The second passes the
					// pack amount in the command slot; the research and power cases use the second
					// and third slots.
					this.hudInstance.UpdateResources(0, 0, 0, int.Parse(this.shopItemDetail.packCost), true, false, false, true, true);
					this.hudInstance.UpdateResources(this.packValue, 0, 0, 0, false, false, true, true, false);
					this.PlayResourceAnimation(this.resourceType);
					evEvent = STAnalytics.EVENT_NAME.DILITHIUM_TO_COMMAND;
					dictionary.Add("Command", this.packValue);
					num = this.packValue;
					break;
				case ShipView.RESOURCE.RESEARCH:
					bool flag6 = this.hudInstance._researchTotal <= this.hudInstance._CollectibleResearch;
					if (flag6)
					{
						this.hudInstance.ShowPopUpMsg("PLACE_ROOM_DES", 2f, Color.green);
						return;
					}
					bool flag7 = this.hudInstance._researchTotal < this.hudInstance._CollectibleResearch + this.packValue;
					if (flag7)
					{
						this.StorageFullAlert(this);
						return;
					}
					this.hudInstance.UpdateResources(0, 0, 0, int.Parse(this.shopItemDetail.packCost), true, false, false, true, true);
					this.hudInstance.UpdateResources(0, this.packValue, 0, 0, false, false, true, true, false);
					this.PlayResourceAnimation(this.resourceType);
					// Only research packs also notify QuestManager.
					QuestManager.Instance().CheckBuyResearcePackQuest();
					evEvent = STAnalytics.EVENT_NAME.DILITHIUM_TO_RESEARCH;
					dictionary.Add("Research", this.packValue);
					num2 = this.packValue;
					break;
				case ShipView.RESOURCE.POWER:
					bool flag8 = this.hudInstance._powerTotal <= this.hudInstance._CollectiblePower;
					if (flag8)
					{
						this.hudInstance.ShowPopUpMsg("PLACE_ROOM_DES", 2f, Color.green);
						return;
					}
					bool flag9 = this.hudInstance._powerTotal < this.hudInstance._CollectiblePower + this.packValue;
					if (flag9)
					{
						this.StorageFullAlert(this);
						return;
					}
					this.hudInstance.UpdateResources(0, 0, 0, int.Parse(this.shopItemDetail.packCost), true, false, false, true, true);
					this.hudInstance.UpdateResources(0, 0, this.packValue, 0, false, false, true, true, false);
					this.PlayResourceAnimation(this.resourceType);
					evEvent = STAnalytics.EVENT_NAME.DILITHIUM_TO_POWER;
					dictionary.Add("Power", this.packValue);
					num3 = this.packValue;
					break;
				}
				// Logs an analytics event and an economy transaction. The transaction records the
				// cost as a negative amount, and only the granted resource's amount is non-zero.
				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, evEvent, dictionary, false);
				STGameManager.Instance().TriggerEconamyTransactionEvents(evEvent.ToString(), "Converting hard currency to soft currency", -int.Parse(this.shopItemDetail.packCost), num, num2, num3, null, "Shop"); 
			}
			else
			{
				PopUp.Instance().CreateResourcePopUp("COMMON_RESOURCE_SHORAGE", 0, 0, 0, int.Parse(this.shopItemDetail.packCost) - this.hudInstance._CollectibleDilithium, true, string.Empty, 0, 0, null); 
				return;
			}
		}
		else
		{
			// Store path. The flow is: check internet, show the connecting panel, subscribe
			// IapCallback, then start the purchase.
			bool flag10 = this.resourceType == ShipView.RESOURCE.DILITHIUM || this.resourceType == ShipView.RESOURCE.OFFICER_AND_DILITHIUM;
			if (flag10)
			{
				bool flag11 = !Utility.IsInternetAvailable();
				if (flag11)
				{
					PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "NO_INTERNET", "COMMON_OK", null, false);
					return;
				}
				Hud.Instance().EnableDisableConnectingStorepanel(true, false, 1f, LocalizationManager.Instance.GetText("PLEASE_WAIT"));
				bool flag12 = !string.IsNullOrEmpty(this.productIdentifier);
				if (flag12)
				{
					// Reads the struct that SetData stored under this item's code.
					ShopItemCommonStruct shopItemCommonStruct = GameInfoController.Instance().GetPurchasedDataDict()[this.shopItemDetail.code];
					// IapCallback removes this handler on its first call, so each tap's
					// subscription handles one purchase result.
					Purchaser.Instance.OnPurchaseSuccess += new Action<bool>(this.IapCallback);
					Purchaser.Instance.BuyConsumable(shopItemCommonStruct, null);
				}
				else
				{
					PopUp.Instance().CreateAlertWithOneButton("Alert!", "Identifier not found.", "OK", null, false);
				}
			}
			else
			{
				// OFFICERS packs are paid from dilithium. The cost is passed as a negative amount
				// with the first flag false, unlike the conversion path, and IapCallback(true)
				// then delivers the officers.
				bool flag13 = this.resourceType == ShipView.RESOURCE.OFFICERS;
				if (flag13)
				{
					TweenAnimationManager.Instance().ButtonFeedback(this.dilithiumButton.transform, Vector3.one, Vector3.one * 0.8f);
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION, false, false, 1f);
					bool flag14 = this.hudInstance._CollectibleDilithium < int.Parse(this.shopItemDetail.packCost);
					if (flag14)
					{
						PopUp.Instance().CreateResourcePopUp("COMMON_RESOURCE_SHORAGE", 0, 0, 0, int.Parse(this.shopItemDetail.packCost) - this.hudInstance._CollectibleDilithium, true, string.Empty, 0, 0, null); 
						return;
					}
					this.hudInstance.UpdateResources(0, 0, 0, -int.Parse(this.shopItemDetail.packCost), false, false, false, true, true);
					this.IapCallback(true);
				}
			}
		}
		// Reached only if no branch above returned, which includes the store path before its
		// result arrives. It re-evaluates room unlock state and ship cost colours.
		foreach (string text in RoomStore.Instance.roomthumbnailDict.Keys)
		{
			RoomThumbnail roomThumbnail = RoomStore.Instance.roomthumbnailDict[text];
			roomThumbnail.unlockBasedOnLevel();
		}
		bool flag15 = ShipStore.Instance().allShipThumbnails != null && ShipStore.Instance().allShipThumbnails.Count > 0;
		if (flag15)
		{
			int i = 0;
			while (i < ShipStore.Instance().allShipThumbnails.Count)
			{
				ShipThumbnail shipThumbnail = ShipStore.Instance().allShipThumbnails[i];
				shipThumbnail.UpdateCostTextColor();
				i++;
			}
		}
	}

	/// <summary>
	/// Spawns the Box prefab under the Hud's purchaseContent panel and tints its three images by
	/// resource type. Every ResourceCommand child image gets the resource icon. Children from index
	/// 1 onward fly to the matching HUD bar, while child 0 stays in place with its animator
	/// disabled.
	/// </summary>
	private void PlayResourceAnimation(ShipView.RESOURCE resourcetype)
	{
		this.hudInstance.purchaseContent.SetActive(true);
		GameObject gameObject = this.hudInstance.purchaseContent.transform.Find("purchaseContent").gameObject;
		GameObject gameObject2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Common/Box")) as GameObject;
		gameObject2.transform.SetParent(gameObject.transform, false);
		this.resourceAnimator = gameObject2.GetComponent<Animator>();
		this.resourceAnimSkipButton = gameObject2.transform.Find("SkipButton").GetComponent<Button>();
		this.resourceAnimSkipButton.onClick.AddListener(delegate()
		{
			this.ResourceAnimationSkipButtonAction();
		});  
		Image component = gameObject2.transform.Find("01").GetComponent<Image>();
		Image component2 = gameObject2.transform.Find("OL").GetComponent<Image>();
		Image component3 = gameObject2.transform.Find("Glow").GetComponent<Image>();
		Image[] componentsInChildren = gameObject2.transform.Find("ResourceCommand").GetComponentsInChildren<Image>();
		Sprite sprite = null;
		Transform transform = null;
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.PACK_OPEN, false, false, 1f);
		switch (resourcetype)
		{
		case ShipView.RESOURCE.COMMAND:
			component.color = Const.COMMAND_COLOR_CODE;
			component2.color = Const.COMMAND_COLOR_CODE;
			component3.color = Const.COMMAND_COLOR_CODE;
			transform = this.hudInstance._commandBar.transform;
			sprite = ResourceDatabase.Instance().GetSprite("commandIcon");
			break;
		case ShipView.RESOURCE.RESEARCH:
			component.color = Const.RESEARCH_COLOR_CODE;
			component2.color = Const.RESEARCH_COLOR_CODE;
			component3.color = Const.RESEARCH_COLOR_CODE;
			transform = this.hudInstance._researchBar.transform;
			sprite = ResourceDatabase.Instance().GetSprite("researchIcon");
			break;
		case ShipView.RESOURCE.POWER:
			component.color = Const.POWER_COLOR_CODE;
			component2.color = Const.POWER_COLOR_CODE;
			component3.color = Const.POWER_COLOR_CODE;
			transform = this.hudInstance._powerBar.transform;
			sprite = ResourceDatabase.Instance().GetSprite("powerIcon");
			break;
		// No icon sprite is set for DILITHIUM, so the child images get a null sprite. They still
		// fly to the dilithium counter.
		case ShipView.RESOURCE.DILITHIUM:
			component.color = Const.DILITHIUM_COLOR_CODE;
			component2.color = Const.DILITHIUM_COLOR_CODE;
			component3.color = Const.DILITHIUM_COLOR_CODE;
			transform = this.hudInstance.DilithiumCountText.transform;
			break;
		}
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].sprite = sprite;
		}
		// The target is null only for resource types outside the four cases above. Those take the
		// else branch, which closes the panel without any flying.
		bool flag = transform != null;
		if (flag)
		{
			componentsInChildren[0].GetComponent<Animator>().enabled = false;
			Vector3 position = transform.position;
			Vector3 vector = componentsInChildren[1].transform.localPosition;
			// Path points for the tween: a start offset that is replaced per child, a fixed middle
			// point, and the HUD target's world position.
			Vector3[] array = new Vector3[]
			{
				new Vector3(-200f, -100f, 0f),
				new Vector3(0f, 100f, 1f),
				position
			};
			// Plays the add-to-HUD sound part way through the flight. With the default 6 seconds
			// it plays at 3.36 seconds.
			base.StartCoroutine(this.MovingEffectResources(this.waitTime));
			for (int j = 1; j < componentsInChildren.Length; j++)
			{
				array[0] = this.GetOffsetWRTObj(j);
				bool flag2 = TweenAnimationManager.Instance() != null;
				if (flag2)
				{
					// The completion callback restores the normal time scale, destroys the box and
					// hides the panel. It also bumps the target's parent and starts the resource's
					// HUD animation.
					TweenAnimationManager.Instance().MoveObjectToHUDAnimation(componentsInChildren[j].transform, transform, array, this.waitTime, delegate()
					{
						Time.timeScale = this.timeScaleResetvalue;
						UnityEngine.Object.Destroy(gameObject2);
						this.hudInstance.purchaseContent.SetActive(false);
						TweenAnimationManager.Instance().LoopBump(transform.transform.parent.transform, false, Vector3.one, Vector3.one * 0.06f);
						TweenAnimationManager.Instance().MoveObjectToResourceAnimation(resourcetype, 1f);
						bool flag4 = j == componentsInChildren.Length;
						if (flag4)
						{
							Hud.Instance().UpdateHUDData();
							j = 0;
						}
					});
					TweenAnimationManager.Instance().LoopBump(componentsInChildren[j].transform, true, Vector3.one * 0.08f, Vector3.one * 0.06f);
				}
			}
		}
		else
		{
			// With no fly target, the box is destroyed and the panel closed after waitTime.
			Time.timeScale = this.timeScaleResetvalue;
			UnityEngine.Object.Destroy(gameObject2, this.waitTime);
			base.StartCoroutine(this.closeAnimationPanel());
		}
	}

	private IEnumerator MovingEffectResources(float watTime)
	{
		// Waits 56% of the waitTime field.
		yield return new WaitForSeconds(this.waitTime * 0.56f);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.PACK_ADD_TO_HUD, false, false, 1f);
		yield break;
	}

	/// <summary>
	/// Speeds the running animation by raising Time.timeScale to 4 and zeroing waitTime. The
	/// animation's completion callback later resets the time scale to 1.
	/// </summary>
	private void ResourceAnimationSkipButtonAction()
	{
		bool flag = this.resourceAnimator != null;
		if (flag)
		{
			Time.timeScale = this.timeScaleIncrementValue;
			this.waitTime = 0f;
		}
	}

	/// <summary>
	/// Returns a fixed start offset for children 1 to 8. Other indices get a random offset:
	/// Random.Range with ints excludes its maximum, so x falls in [-250, 249] and y in [-200,
	/// -101]. The Vector2 is widened to a Vector3 with z = 0.
	/// </summary>
	private Vector3 GetOffsetWRTObj(int i)
	{
		Vector2 vector = Vector2.zero;
		switch (i)
		{
		case 1:
			vector.x = -182f;
			vector.y = -100f;
			break;
		case 2:
			vector.x = -152f;
			vector.y = -47f;
			break;
		case 3:
			vector.x = -123f;
			vector.y = -147f;
			break;
		case 4:
			vector.x = 71f;
			vector.y = -146f;
			break;
		case 5:
			vector.x = 142f;
			vector.y = -149f;
			break;
		case 6:
			vector.x = 172f;
			vector.y = -90f;
			break;
		case 7:
			vector.x = 129f;
			vector.y = -28f;
			break;
		case 8:
			vector.x = 185f;
			vector.y = -100f;
			break;
		default:
			vector.x = (float)UnityEngine.Random.Range(-250, 250);
			vector.y = (float)UnityEngine.Random.Range(-200, -100);
			break;
		}
		return vector;
	}

	private IEnumerator closeAnimationPanel()
	{
		// Waits waitTime, which may already be zero if the skip button was pressed.
		yield return new WaitForSeconds(this.waitTime);
		this.hudInstance.purchaseContent.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Receives the store result, or true directly from the OFFICERS path, and unsubscribes itself
	/// first. On failure it shows a warning and skips the purchase-count update.
	/// </summary>
	public void IapCallback(bool success)
	{
		Purchaser.Instance.OnPurchaseSuccess -= new Action<bool>(this.IapCallback);
		bool flag = !success;
		if (flag)
		{
			PopUp.Instance().CreateAlertWithOneButton("TITLE_WARNING", "PURCHASE_NOT_SUCCESS", "OK", null, false);
			return;
		}
		bool flag3 = this.shopItemDetail.type == SHOP_TYPE.OFFICERS;
		if (flag3)
		{
			this.InitiatingOfficerPurchase(this.shopItemDetail.code);
			// After the o708 pack is granted, the code sets the Hud's isFreeOfficerPackUnlocked
			// flag, saves it and disables the claim button. The rare-officer label then shows the
			// next unlock level in red.
			bool flag4 = this.shopItemDetail.code == "o708";
			if (flag4)
			{
				Hud.Instance().isFreeOfficerPackUnlocked = 1;	
				SessionCommon.Instance().SaveFreeOfficerPackStatus();
				this.claimButton.interactable = false;
				this.superRareOfficerGO.text = LocalizationManager.Instance.GetText("UNLOCK_LEVEL") + ": " + this.hudInstance.FreeOfficerNextLevel().ToString();
				LocalizationManager.Instance.AddText(this.superRareOfficerGO, "UNLOCK_LEVEL");
				this.superRareOfficerGO.color = Color.red;
			}
		}
		SessionCommon.Instance().UpdatePurchaseCountData();
	}

	/// <summary>
	/// Shows a three-slot popup. Its first button spends the full pack cost but grants only enough
	/// to fill storage. Example: total 1000 and collected 900 grant 100. The second button closes
	/// the popup, and the third is hidden.
	/// </summary>
	public void StorageFullAlert(ShopItem shopItem)
	{
		PopUp.Instance().CreatePopUp(3, "ALERT_TITLE", "RESOURCE_LIMIT_REACHEAD", "ALERT_YES", "UI_CANCEL", string.Empty, null); 
		Button okButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
		// Clears earlier listeners on the popup button so a tap runs only this handler.
		okButton.onClick.RemoveAllListeners();
		okButton.onClick.AddListener(delegate()
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION, false, false, 1f);
			TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
			STAnalytics.EVENT_NAME evEvent = STAnalytics.EVENT_NAME.DILITHIUM_TO_COMMAND;
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("Current_level", this.hudInstance._currentLevel);
			dictionary.Add("Dilithium_Cost", this.shopItemDetail.packCost);
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			switch (shopItem.shopItemDetail.resourceType)
			{
			case ShipView.RESOURCE.COMMAND:
				// The fill amount is capacity minus the current amount, read from Hud.Instance().
				num = (num4 = Hud.Instance()._commandTotal - Hud.Instance()._CollectibleCommand);
				evEvent = STAnalytics.EVENT_NAME.DILITHIUM_TO_COMMAND;
				dictionary.Add("Command", num4);
				this.hudInstance.UpdateResources(0, 0, 0, int.Parse(shopItem.shopItemDetail.packCost), true, false, false, true, true);
				this.hudInstance.UpdateResources(num, 0, 0, 0, false, false, true, true, false);
				this.PlayResourceAnimation(ShipView.RESOURCE.COMMAND);
				break;
			case ShipView.RESOURCE.RESEARCH:
				num4 = (num2 = Hud.Instance()._researchTotal - Hud.Instance()._CollectibleResearch);
				evEvent = STAnalytics.EVENT_NAME.DILITHIUM_TO_RESEARCH;
				dictionary.Add("Research", num2);
				this.hudInstance.UpdateResources(0, 0, 0, int.Parse(shopItem.shopItemDetail.packCost), true, false, true, true, true);
				this.hudInstance.UpdateResources(0, num2, 0, 0, false, false, true, true, false);
				this.PlayResourceAnimation(ShipView.RESOURCE.RESEARCH);
				break;
			case ShipView.RESOURCE.POWER:
				num4 = (num3 = Hud.Instance()._powerTotal - Hud.Instance()._CollectiblePower);
				evEvent = STAnalytics.EVENT_NAME.DILITHIUM_TO_POWER;
				dictionary.Add("Power", num3);
				this.hudInstance.UpdateResources(0, 0, 0, int.Parse(shopItem.shopItemDetail.packCost), true, false, false, true, true);
				this.hudInstance.UpdateResources(0, 0, num4, 0, false, false, true, true, false);
				this.PlayResourceAnimation(ShipView.RESOURCE.POWER);
				break;
			}
			// Closes the popup before logging the same analytics and economy events that the
			// direct conversion path logs.
			PopUp.Instance().Destroy(0f, null);
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, evEvent, dictionary, false);
			STGameManager.Instance().TriggerEconamyTransactionEvents(evEvent.ToString(), "Converting hard currency to soft currency", -int.Parse(this.shopItemDetail.packCost), num, num2, num3, null, "Shop"); 
		});
		Button closeButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
		Button button = PopUp.Instance()._popupObject.transform.Find("Panel/Button3").GetComponent<Button>();
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(delegate()
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1f);
			TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
			PopUp.Instance().Destroy(0f, null);
		});
		button.gameObject.SetActive(false);
		// Registers the close button as the popup's negative action.
		PopUp.Instance().negativeActionButton = closeButton;
	}

	/// <summary>
	/// Runs as the purchase callback for OFFICER_AND_DILITHIUM items. It grants packValue through
	/// the fourth UpdateResources slot and shows a store popup. The popup's OK button hands out the
	/// hybrid officer pack.
	/// </summary>
	public void ShowSuccessfullPurchasedPopUp()
	{
		bool flag = this.hudInstance == null;
		if (flag)
		{
			this.hudInstance = Hud.Instance();
		}
		 
		string text = LocalizationManager.Instance.GetText("HYBRID_PACK_SUCCESS");
		text.ToUpper();
		bool flag2 = text.Contains("XX");
		if (flag2)
		{
			text = text.Replace("XX", this.shopItemDetail.resourceValue.ToString());
		}
		bool flag3 = text.Contains("YY");
		if (flag3)
		{
			text = text.Replace("YY", "1");
		}
		 
		this.hudInstance.UpdateResources(0, 0, 0, this.packValue, false, false, true, true, false);
		StorePopUp.Instance().CreateStorePopUp("CONGRATULATION_TITLE", "PURCHASED", this.shopItemDetail.title);
		Button okButton = StorePopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
		okButton.onClick.RemoveAllListeners();
		okButton.onClick.AddListener(delegate()
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1f);
			TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
			// Officers are granted after the popup closes, through a coroutine that waits 1.2
			// seconds first.
			base.StartCoroutine(this.RecruitmentPackPurchaseSuccess(this.shopItemDetail.hybridOfficerpackCode));
			StorePopUp.Instance().Destroy();
		});
		Button button = StorePopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
		button.gameObject.SetActive(false);
	}

	public IEnumerator RecruitmentPackPurchaseSuccess(string packCode)
	{
		yield return new WaitForSeconds(1.2f); 
		TweenAnimationManager.Instance().ButtonFeedback(this.dilithiumButton.transform, Vector3.one, Vector3.one * 0.8f);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION, false, false, 1f);
        InitiatingOfficerPurchase(packCode);
        yield break;
	}

	/// <summary>
	/// Turns a pack code into officers. The code's position in the '&amp;'-separated
	/// officerPackCodes selects the matching ShopController.shopDataString entry, so the two must
	/// share order. Example: codes "a&amp;b&amp;c" and pack "b" give index 1. An unknown code falls
	/// back to index 0.
	/// </summary>
	private void InitiatingOfficerPurchase(string _packCode)
	{
        hudInstance.purchaseContent.SetActive(true);
        int tmpIndex = 0;
		string[] officerCodesTemp = Hud.Instance().officerPackCodes.ToString().Split('&');

		for (int i = 0; i < officerCodesTemp.Length; i++)
		{
			if (_packCode == officerCodesTemp[i])
			{
				tmpIndex = i;
                break;
			}
		}

        string packData = ShopController.shopDataString[tmpIndex];  
    	OfficerPackBuild pack = new OfficerPackBuild();
		PackData officerPack = pack.GetNewPackData(packData);
        List<OfficerStruct> officers = this.shopPurchaseController.Purchasedofficers(officerPack);
        List<string> officerCodes = new List<string>();
		// Officers not yet owned according to SessionOfficerSavedData are collected separately for
		// the purchase controller.
		List<string> unOwnedOfficerCodes = new List<string>();
		SessionOfficerSavedData instance = SessionOfficerSavedData.Instance();
		for (int i = 0; i < officers.Count; i++)
		{
			string item = officers[i].code;
			officerCodes.Add(item);
			if (!instance.IsPurchased(item))
			{ 
				unOwnedOfficerCodes.Add(item);  
			}
		}
		// A non-empty iapIdentifier marks the pack as bought through the store.
		bool isIAPOfficerPack = false;
		if(!string.IsNullOrEmpty(this.shopItemDetail.iapIdentifier))
		{
			isIAPOfficerPack = true;
		}
        this.shopPurchaseController.SetData(officerCodes, this.shopItemDetail, isIAPOfficerPack, unOwnedOfficerCodes);
		hudInstance.go_SideButtonPanel.StartPlayingAnimation();
		// If the special-offer manager's buy flag is set, the flag is cleared and the special
		// offer is saved as purchased.
		if (Hud.Instance().specialOfferManager.buyButtonClicked)
		{
			Hud.Instance().specialOfferManager.buyButtonClicked = false;
			SessionCommon.Instance().SaveSpecialOfferPurchased();
		}
    }
}
