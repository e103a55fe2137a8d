/*
 * Drives one shop entry for a timed resource-multiplier pack. UpdateData fills its labels from a
 * MultiplierPackDataClass, registers a purchase record under the pack code and parses the offer
 * end date. Update counts down to that date each frame and hides the entry once it passes.
 * BuyButton hands the registered record to the purchaser. The record's callback,
 * OnFinishedPurchased, starts MultiplierPackPurchaseSuccess, which writes the multiplier and its
 * reset time into the Hud and session data, then plays a reward effect before closing the entry.
 * BuyButton relies on dataRef, which only UpdateData sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ResourceMultiplierPackItem : MonoBehaviour
{
	public ShopPurchaseController shopPurchaseController;
	public Text titleText;
	public Text multiplierIndexText;
	public Text packCostText;
	public Text multiplierDescriptionText;
	public Text offerDurationText;
	public Text packWorkingDurationText;
	public Image packSprite;
	public Text daysToExpireText;
	private string productIdentifier;
	private string[] startDateString;
	private string[] endDateString;
	public DateTime endTime;
	public TimeSpan span;
	private GameObject BoxOpen;
	private int endYear;
	private int endMonth;
	private int endDay;
	private int expiryTime;
	private int remainingTimeToShowPack;
	private int purchasedTime;
	private int productionResetTime;
	public bool isEnable;
	public Button packCostButton;
	private ShipView.RESOURCE resourceType;
	/// <summary>
	/// Pack last passed to UpdateData; the purchase lookup and the multiplier values applied after
	/// purchase come from it.
	/// </summary>
	private MultiplierPackDataClass dataRef;
	
	
      /// <summary>
      /// Builds the store record for a pack: the resource type is fixed to RESOURCE_MULTIPLIER and
      /// every bonus amount is zero. OnFinishedPurchased is attached as the callback, and it is the
      /// only way this class starts its reward sequence.
      /// </summary>
      private ShopItemCommonStruct GetItemCommonStruct(MultiplierPackDataClass comboPackData)
      {
          ShopItemCommonStruct comboCommonStruct = new ShopItemCommonStruct
          {
              cost = comboPackData.packCost,
              title = comboPackData.title,
              resourceType = ShipView.RESOURCE.RESOURCE_MULTIPLIER,
              description = comboPackData.description,
              iapIdentifier = comboPackData.iapIdentifier,
              productidIos = comboPackData.productidIos,
              productidAndroid = comboPackData.productidAndroid,
              discountPercentage = 0,
              dilithiumValue = 0,
              commandValue = 0,
              researchValue = 0,
              powerValue = 0,
              callback = OnFinishedPurchased
          };
          return comboCommonStruct;
      }

	public void UpdateData(MultiplierPackDataClass data)
	{
		this.dataRef = data;
		this.titleText.text = LocalizationManager.Instance.GetText(data.title);
		LocalizationManager.Instance.AddText(this.titleText, data.title);
		this.multiplierIndexText.text = data.resourceMultiplierIndex.ToString() + "X";
		this.packCostText.text = data.packCost;
		if (!string.IsNullOrEmpty(data.iapIdentifier))
		{
		    // Stored under the pack code, which BuyButton uses to look the record up; a repeated
		    // call for the same code overwrites the earlier entry.
		    GameInfoController.Instance().GetPurchasedDataDict()[data.code] = GetItemCommonStruct(data);
		}
		this.multiplierDescriptionText.text = LocalizationManager.Instance.GetText("PACK_DESC_XRESOURCEPACK");
		LocalizationManager.Instance.AddText(this.multiplierDescriptionText, "PACK_DESC_XRESOURCEPACK");
		this.packWorkingDurationText.text = LocalizationManager.Instance.GetText("MULTIPLIER_ACTIVE_FOR") + " " + data.multiplierDuration.ToString() + " " + LocalizationManager.Instance.GetText("MULTIPLIER_VALID_DAYS");
		LocalizationManager.Instance.AddText(this.packWorkingDurationText, "MULTIPLIER_ACTIVE_FOR");
		this.productIdentifier = data.productidAndroid;
		// Clearing first stops a reused entry from calling BuyButton several times per click after
		// repeated UpdateData calls.
		this.packCostButton.onClick.RemoveAllListeners();
		this.packCostButton.onClick.AddListener(new UnityAction(this.BuyButton));
		this.startDateString = data.packLifeTimeStartDate.Split(new char[]
		{
			'$'
		});
		// The end date is read as day$month$year. Fewer than three parts throws, and a part that
		// fails to parse leaves 0, which the DateTime constructor below rejects.
		this.endDateString = data.packLifeTimeEndDate.Split(new char[]
		{
			'$'
		});
		int.TryParse(this.endDateString[0], out this.endDay);
		int.TryParse(this.endDateString[1], out this.endMonth);
		int.TryParse(this.endDateString[2], out this.endYear);
		Dictionary<string, string> dictInAppProductsLocalizedData = MainDriver.Instance()._dictInAppProductsLocalizedData;
		// The localized store price replaces the configured cost only once localized product data
		// has loaded. The lookup key is the Android product id.
		if (dictInAppProductsLocalizedData.Count > 0)
		{
			if (!string.IsNullOrEmpty(this.productIdentifier))
			{
				this.packCostText.text = dictInAppProductsLocalizedData[this.productIdentifier].ToString();
			}
			else
			{
				this.packCostText.text = data.packCost;
			}
		}
		// The date has no time part, so the offer ends at the very start of the end day; isEnable
		// is true only while that moment is still ahead of local now.
		this.endTime = new DateTime(this.endYear, this.endMonth, this.endDay);
		this.span = this.endTime - DateTime.Now;
		if (this.span.TotalSeconds > 0.0)
		{
			this.isEnable = true;
		}
		else
		{
			this.isEnable = false;
		}
		Sprite sprite = ResourceDatabase.Instance().GetSprite("Briefcase");
		this.packSprite.sprite = sprite;
	}
      /// <summary>
      /// Gives press feedback, then either warns that there is no connection or shows the
      /// connecting panel and passes the record stored for dataRef.code to the purchaser.
      /// </summary>
      public void BuyButton()
      {
          TweenAnimationManager.Instance().ButtonFeedback(this.packCostButton.transform, Vector3.one, Vector3.one * 0.8f);
          if (!Utility.IsInternetAvailable())
          {
              PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "NO_INTERNET", "COMMON_OK");
          }
          else
          {
              Hud.Instance().EnableDisableConnectingStorepanel(true, false, 1f, LocalizationManager.Instance.GetText("PLEASE_WAIT"));
              if (!string.IsNullOrEmpty(this.productIdentifier))
              {
                  var iapItemCommonStructInstance = GameInfoController.Instance().GetPurchasedDataDict()[dataRef.code];
                  NorvaDor2.Purchaser.Instance.BuyConsumable(iapItemCommonStructInstance);
              }
              else
              {
                  PopUp.Instance().CreateAlertWithOneButton("Alert!", "Identifier not found.", "OK");
              }
          }
      }
      
      /// <summary>
      /// Waits 0.8 s, then activates the boost. The reset time is the current timestamp plus the
      /// duration in days times 86400; for example, 3 days adds 259200. The index and reset time
      /// are saved through SessionCommon before the effect plays and the Hud icon is shown.
      /// </summary>
      private IEnumerator MultiplierPackPurchaseSuccess()
      {
          yield return new WaitForSeconds(0.8f);
          this.isEnable = false;
          this.purchasedTime = TimerManager.Instance().GetTimeStamp();
          Hud.Instance().doubleProductionResetTime = this.purchasedTime + this.dataRef.multiplierDuration * 86400;
          Hud.Instance().productionMultiplierIndex = this.dataRef.resourceMultiplierIndex;
          SessionCommon.Instance().SaveProductionMultiplierPackData(this.dataRef.resourceMultiplierIndex, Hud.Instance().doubleProductionResetTime);
          this.PackOpenAnimation();
          Hud.Instance().productionMultiplierIcon.SetActive(true);
          Sprite multiplierImageIcon = ResourceDatabase.Instance().GetSprite("2x-boost-icon");
          Hud.Instance().productionMultiplierIcon.GetComponent<Image>().sprite = multiplierImageIcon;
      }

	/// <summary>
	/// Shows the Hud purchase panel and instantiates the effect under its child named
	/// purchaseContent. Passing false keeps the prefab's local layout. Closing is scheduled for 3 s
	/// later.
	/// </summary>
	private void PackOpenAnimation()
	{
		Hud.Instance().purchaseContent.SetActive(true);
		GameObject gameObject = Hud.Instance().purchaseContent.transform.Find("purchaseContent").gameObject;
		this.BoxOpen = UnityEngine.Object.Instantiate<GameObject>(ResourceDatabase.Instance().GetPrefab("ResourceMultiplierFX"));
		this.BoxOpen.transform.SetParent(gameObject.transform, false);
		string text = LocalizationManager.Instance.GetText("PACK_DESC_XRESOURCEPACK");
		this.BoxOpen.transform.Find("Text 2").GetComponent<Text>().text = text;
		base.StartCoroutine(this.closeAnimationPanel(3f));
	}

	/// <summary>
	/// Destroys the effect and hides the panel before deactivating this entry. Deactivating the
	/// object stops coroutines running on it, so that step comes last.
	/// </summary>
	private IEnumerator closeAnimationPanel(float delay)
	{
		yield return new WaitForSeconds(delay);
		UnityEngine.Object.Destroy(this.BoxOpen);
		Hud.Instance().purchaseContent.SetActive(false);
		base.gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Recomputes the remaining time each frame. Whole days come from integer division by 86400,
	/// and the remainder feeds Time_HHMMSS. For example, 200000 s left gives 2 days with 27200 s
	/// over, so the label shows the 2 days. With under one day left, the formatted clock string is
	/// shown instead. Once the end passes, the entry hides itself.
	/// </summary>
	private void Update()
	{
		this.span = this.endTime - DateTime.Now;
		int totalSeconds = (int)this.span.TotalSeconds;
		int timeInDays = totalSeconds / 86400;
		int secondsInDay = totalSeconds % 86400;
		if (totalSeconds > 0)
		{
			Time_HHMMSS time_HHMMSS = new Time_HHMMSS(secondsInDay, false);
			string formattedTime = time_HHMMSS.formattedTime;
			string[] timeParts = formattedTime.Split(new char[]
			{
				':'
			});
			if (timeInDays >= 1)
			{
				this.offerDurationText.text = timeInDays + " " + LocalizationManager.Instance.GetText("MULTIPLIER_VALID_DAYS");
			}
			else
			{
				this.offerDurationText.text = formattedTime;
			}
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}
	
     /// <summary>
     /// Callback set in GetItemCommonStruct; records the purchase count and starts the delayed
     /// reward sequence.
     /// </summary>
     private void OnFinishedPurchased()
     {
         SessionCommon.Instance().UpdatePurchaseCountData();
         StartCoroutine(MultiplierPackPurchaseSuccess());
     }
}
