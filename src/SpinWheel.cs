/*
 * Runs a reward wheel: buying a spin or completing a rewarded video raises Hud counters and
 * enables the spin button, and OnFinishSpinning takes the slot the wheel stopped on, pays the
 * reward, shows a popup and brings back the buy and video options. Much of the shared state lives
 * on Hud, such as COUNTER_QUARK, isBuySpin and SPINWHEEL_RESET_TIME. Resource rewards pass through
 * tempRewardType and tempQuantity, which SaveTempDataOfReward must set before UpdateTempDataToHud
 * reads them. Officer rewards open an officer popup and either add the officer or turn a duplicate
 * into skill points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using System.Linq;
/// <summary>
/// Reward kinds used to route a spin result; NONE and XP map to no HUD resource icon.
/// </summary>
public enum RewardType
{
    NONE,
    XP,
    RESEARCH,
    COMMAND,
    DILITHIUM,
    POWER,
    PROBE
}

public class SpinWheel : MonoBehaviour
{

    public Transform elementTransform;

    public Button watchVideoButton;

    public Text SpinText;
    public Text buySpinText;
    private Text spinButtonText;

    private GameObject officerRewardPopUp;
    /// <summary>
    /// Animator on the Hud spin button, cached in Awake; BuySpinWheel turns it on and
    /// OnFinishSpinning turns it off.
    /// </summary>
    private Animator AnimatorOnSpinButton;


    /// <summary>
    /// Carry the last resource reward from SaveTempDataOfReward to UpdateTempDataToHud; each
    /// resource spin overwrites them.
    /// </summary>
    public RewardType tempRewardType;
    public int tempQuantity;

    /// <summary>
    /// Labels are found by fixed child paths, so renaming CostIcon/BuySpinText or
    /// Wheel/Controller/Spin/Text in the prefab makes Find return null and Awake throws.
    /// </summary>
    public  void Awake()
    {
        gameObject.transform.Find("CostIcon/BuySpinText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("BUY_SPIN");

        spinButtonText = gameObject.transform.Find("Wheel/Controller/Spin/Text").GetComponent<Text>();
        spinButtonText.text = LocalizationManager.Instance.GetText("UI_SPIN");
        LocalizationManager.Instance.AddText(spinButtonText, "UI_SPIN");
        AnimatorOnSpinButton = Hud.Instance().SpinWheelButton.GetComponent<Animator>();

    }

    /// <summary>
    /// number is the wheel slot: 0 and 3 give XP, 7 and 9 research, 2 and 10 command, 1 and 4
    /// power, 6 probe, 8 dilithium and 5 an officer. Any other value leaves value 0 and description
    /// empty, which ShowRewardPopUp sends to its default dilithium slot.
    /// </summary>
    public void OnFinishSpinning(int number)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_SUCCESS, false, false);

        int value = 0;
        string description = string.Empty;

        Hud hudInstance = Hud.Instance();
        // The pending spin is consumed before the reward is paid, and the badge count is refreshed
        // to match.
        hudInstance.COUNTER_QUARK--;
        hudInstance.UpdateNotificationCounter();
        bool isOfficerReward = false;

        switch (number)
        {
            case 0:
            case 3:
                description = "XP";
                value = hudInstance.xpBasevalue;
                // XP is granted directly through Hud rather than through the temp fields, so no
                // icon flies to the HUD for it.
                hudInstance.UpdateRewardsXP(value, transform);
                break;
            case 7:
            case 9:
                description = "research";
                value = hudInstance.researchBaseValue;
                SaveTempDataOfReward(RewardType.RESEARCH, value);
                moveRewardToHUD(RewardType.RESEARCH);
                break;
            case 2:
            case 10:
                description = "Command";
                value = hudInstance.commandBaseValue;
                SaveTempDataOfReward(RewardType.COMMAND, value);
                moveRewardToHUD(RewardType.COMMAND);
                break;
            case 1:
            case 4:
                description = "Power";
                value = hudInstance.powerBaseValue;
                SaveTempDataOfReward(RewardType.POWER, value);
                moveRewardToHUD(RewardType.POWER);
                break;
            case 6:
                description = "Probe";
                value = hudInstance.probeBaseValue;
                // Probe is likewise granted directly, with no flying icon.
                hudInstance.IncreaseProbeCountFromReward(value);
                break;
            case 8:
                description = "Dilithium";
                value = hudInstance.dilithiumBaseValue;
                SaveTempDataOfReward(RewardType.DILITHIUM, value);
                moveRewardToHUD(RewardType.DILITHIUM);
                break;
            case 5:
                isOfficerReward = true;
                description = "officer";
                // The master value is a comma list whose first field is the basic-officer
                // threshold; an empty value falls back to "50,50".
                string officerRewardProbability = MVController.Instance().getStringMasterValueBasedOnKey("dabowheelofficerprobability");
                if (string.IsNullOrEmpty(officerRewardProbability))
                {
                    officerRewardProbability = "50,50";
                }

                string[] officerRewardProbabilitySplit = officerRewardProbability.Split(',');
                int basicProbability = int.Parse(officerRewardProbabilitySplit[0]);
                // Range yields 0 to 99, and a roll above the threshold picks a medium officer.
                // With threshold 50, rolls 0 to 50 (51 values) give basic and 51 to 99 (49 values)
                // give medium.
                int random = UnityEngine.Random.Range(0, 100);
                string rewardOfficerType = random > basicProbability ? "mediumofficer" : "basicofficer";
                string officerCode = GetRandomOfficerBasedonRarerity(rewardOfficerType);

                ShowOfficerRewardedPopup(officerCode);
                break;

        }
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_DABO_ITEM, false, false);
        // Officer rewards have their own popup, so the resource popup and the spin analytics event
        // are skipped for them.
        if (!isOfficerReward)
        {
            StartCoroutine(ShowRewardPopUp(value, description));

            var spinWheelAnalyticsData = new Dictionary<string, object>()
            {
                { "Current_level", Hud.Instance()._currentLevel},
                { "Reward_Type", description}
            };


            STAnalytics.EVENT_NAME eventName = STAnalytics.EVENT_NAME.DABOWHEEL_FREE_SPIN;
            // isBuySpin is read here before it is cleared further down, so the flag reset has to
            // stay after this event.
            if (hudInstance.isBuySpin) {
                eventName = STAnalytics.EVENT_NAME.DABOWHEEL_PURCHASE_SPIN;
            }
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, eventName, spinWheelAnalyticsData);
        }

        if (hudInstance.COUNTER_SPIN == 1) {
            hudInstance.CheckSpinWheelCount(true);
        }
        // The Hud close button becomes interactable again only after the two-second delay.
        StartCoroutine(EnableDisableClosebutton());

        // The cost option comes back after every spin, while the video option returns only when
        // QuarkManager allows it.
        hudInstance.spinCostObject.SetActive(true);
        if (QuarkManager.CheckIfVideoRewardsToShowSpinWheel())
        {
            hudInstance.watchVideoToSpin.SetActive(true);
        }

        hudInstance.isBuySpin = false;
        AnimatorOnSpinButton.enabled = false;
        // Runs last so the saved common data includes the counter and flag changes made above.
        SessionCommon.Instance().UpdateAllCommonDataToHash();

    }

    private System.Collections.IEnumerator EnableDisableClosebutton(float delay = 2f) {
        yield return new WaitForSeconds(delay);
        Hud.Instance().go_closeButton.transform.GetComponent<Button>().interactable = true;
    }


    /// <summary>
    /// Resources are credited to Hud at once from the temp fields; only the icon animation is
    /// delayed.
    /// </summary>
    private void moveRewardToHUD(RewardType type)
    {
        UpdateTempDataToHud();
        StartCoroutine(MoveObjectToTarget(type));
    }

    /// <summary>
    /// Waits 0.8 seconds, after ShowRewardPopUp opens its popup at 0.5 seconds, then waits frame by
    /// frame while a popup is open, so the icon flies once the player has dismissed it.
    /// </summary>
    IEnumerator MoveObjectToTarget(RewardType type)
    {
        yield return new WaitForSeconds(0.8f);
        while (PopUp.Instance()._popupObject != null)
        {
            yield return new WaitForEndOfFrame();
        }
        ShipView.RESOURCE typeNew = GetRewardTypeconvertedValue(type);
        if (typeNew != ShipView.RESOURCE.NONE)
        {
            Hud.Instance().MoveResourceIconToHUD(typeNew, transform.position);
        }
    }

    /// <summary>
    /// XP and NONE have no HUD resource, so they return NONE and MoveObjectToTarget skips the
    /// animation.
    /// </summary>
    private ShipView.RESOURCE GetRewardTypeconvertedValue(RewardType type)
    {
        ShipView.RESOURCE typeValue = ShipView.RESOURCE.NONE;
        switch (type)
        {
            case RewardType.XP:
                break;
            case RewardType.RESEARCH:
                typeValue = ShipView.RESOURCE.RESEARCH;
                break;
            case RewardType.COMMAND:
                typeValue = ShipView.RESOURCE.COMMAND;
                break;
            case RewardType.DILITHIUM:
                typeValue = ShipView.RESOURCE.DILITHIUM;
                break;
            case RewardType.POWER:
                typeValue = ShipView.RESOURCE.POWER;
                break;
            case RewardType.PROBE:
                typeValue = ShipView.RESOURCE.PROBE;
                break;
            default:
                break;
        }
        return typeValue;
    }

    /// <summary>
    /// description must match the exact, case-sensitive strings set in OnFinishSpinning; it picks
    /// which argument receives the amount, in the order command, research, power, dilithium, XP,
    /// then probe as a sixth argument.
    /// </summary>
    IEnumerator ShowRewardPopUp(int rewardchips, string description)
    {
        yield return new WaitForSeconds(0.5f);
        ExitTheGame.Instance().isBackButtonEnable = true;
        switch (description)
        {
            case "Command":
                PopUp.Instance().CreateResourcePopUpForSpinWheel(rewardchips, 0, 0, 0, 0);
                break;
            case "research":
                PopUp.Instance().CreateResourcePopUpForSpinWheel(0, rewardchips, 0, 0, 0);
                break;
            case "Power":
                PopUp.Instance().CreateResourcePopUpForSpinWheel(0, 0, rewardchips, 0, 0);
                break;
            case "Dilithium":
                PopUp.Instance().CreateResourcePopUpForSpinWheel(0, 0, 0, rewardchips, 0);
                break;
            case "XP":
                PopUp.Instance().CreateResourcePopUpForSpinWheel(0, 0, 0, 0, rewardchips);
                break;
            case "Probe":
                PopUp.Instance().CreateResourcePopUpForSpinWheel(0, 0, 0, 0, 0, rewardchips);
                break;

            // Unmatched descriptions, including the empty one from an unknown slot, show the
            // amount as dilithium.
            default:
                PopUp.Instance().CreateResourcePopUpForSpinWheel(0, 0, 0, rewardchips, 0);
                break;
        }
        // Relies on the Create call above having set _popupObject. Both buttons have their
        // listeners replaced, so either one plays a tap sound and closes the popup at once.
        Button okButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
        Button closeButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false);
            PopUp.Instance().Destroy(0f);
        });

        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false);
           PopUp.Instance().Destroy(0f);
        });
        
        PopUp.Instance().negativeActionButton = closeButton;
    }

    public void SaveTempDataOfReward(RewardType _tempRewardType, int quantity)
    {
        tempRewardType = _tempRewardType;
        tempQuantity = quantity;
    }
    /// <summary>
    /// The argument order of UpdateResources is command, research, power, dilithium; XP, PROBE and
    /// NONE match no case and change nothing.
    /// </summary>
    private void UpdateTempDataToHud()
    {
        switch (tempRewardType)
        {
            case RewardType.COMMAND:
                Hud.Instance().UpdateResources(tempQuantity, 0, 0, 0);
                break;
            case RewardType.RESEARCH:
                Hud.Instance().UpdateResources(0, tempQuantity, 0, 0);
                break;
            case RewardType.POWER:
                Hud.Instance().UpdateResources(0, 0, tempQuantity, 0);
                break;
            case RewardType.DILITHIUM:
                Hud.Instance().UpdateResources(0, 0, 0, tempQuantity);
                break;
        }
    }

    /// <summary>
    /// Buys one spin for the dilithium cost from the master value "DaboWheelPaidSpinCost". With
    /// cost 20, a balance of 15 fails the check and closes the wheel with a shortage popup. A
    /// balance of 20 or more pays, raises the pending-spin counter, sets isBuySpin, starts the
    /// button animation and hides the cost and video options until OnFinishSpinning restores them.
    /// </summary>
    public void BuySpinWheel()
    {
        Hud hudInstance = Hud.Instance();
        int spinCost = MVController.Instance().getMasterValueBasedOnKey("DaboWheelPaidSpinCost");
        if (Hud.Instance()._CollectibleDilithium < spinCost)
        {
            CloseSpinWheelAnedOpenStore();
            Hud.Instance().ShowInsufficientResourcePopup(0, 0, 0, spinCost, CloseSpinWheelAnedOpenStore);
            return;
        }

        hudInstance.COUNTER_QUARK++;
        hudInstance.UpdateNotificationCounter();
        hudInstance.isBuySpin = true;
        hudInstance.UpdateResources(0, 0, 0, spinCost, true, false, false, true, true);
        hudInstance.SpinWheelButton.interactable = true;
        AnimatorOnSpinButton.enabled = true;
        AnimatorOnSpinButton.Play("SpinButton Animation");
        hudInstance.spinCostObject.SetActive(false);
        hudInstance.watchVideoToSpin.SetActive(false);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION, false, false);

        // The reset timestamp restarts on each bought spin, as it does for video spins in
        // CollectRewardAfterSuccessReward.
        Hud.Instance().SPINWHEEL_RESET_TIME = TimerManager.Instance().GetTimeStamp();

        var spinWheelAnalyticsData = new Dictionary<string, object>()
            {
                { "Current_level", Hud.Instance()._currentLevel},
                { "Dilithium_Cost", spinCost}
            };

        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.DABOWHEEL_PURCHASE, spinWheelAnalyticsData);

        // The economy event records the cost as a negative dilithium amount.
        STGameManager.Instance().TriggerEconamyTransactionEvents("Dabo_Wheel_Purchase", "+1 Spin", -spinCost, 0, 0, 0, null, "Dabo Wheel");

        Hud.Instance().isPaidSpin = true;
        Hud.Instance().SetSpinProbability();
    }

    /// <summary>
    /// Deactivates the wheel and the Hud's SpinWheelBackground panel and clears isSpinWheelActive.
    /// The panel must exist under Hud, or Find returns null and this throws.
    /// </summary>
    private void CloseSpinWheelAnedOpenStore()
    {
        GameObject panelObject = Hud.Instance().transform.Find("SpinWheelBackground").gameObject;
        Hud.Instance().isSpinWheelActive = false;
        Hud.Instance().CheckAndEnablePlusImageInhudDilithium(0f);
        gameObject.SetActive(false);
        panelObject.SetActive(false);
    }

    /// <summary>
    /// Only starts the rewarded video, with the source type and placement tag set before the
    /// request; the spin itself is granted in CollectRewardAfterSuccessReward.
    /// </summary>
    public void WatchVideoForfreeSpin()
    {
        Hud hudInstance = Hud.Instance();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION, false, false);
        if (!Utility.IsInternetAvailable())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "NO_INTERNET", "OK");
            return;
        }

        PlacementVideoReward.Instance().sourceType = RewardScreenType.SPIN_WHEEL;
        ShowRewardedVideoScript.Instance.RewardPlacementTag = MVController.Instance().getStringMasterValueBasedOnKey("AdsPlacementExtraSpin");
        ShowRewardedVideoScript.Instance.ShowRewardedVideoButtonClicked();
        watchVideoButton.interactable = true;
        var spinWheelAnalyticsData = new Dictionary<string, object>()
            {
                { "Watch_Ad", "Free_spin"}
            };

        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.Watch_Ad, spinWheelAnalyticsData);
    }

    /// <summary>
    /// Grants a spin at no cost: it enables the spin button, hides the cost and video options,
    /// restarts the reset timestamp, raises the pending-spin counter and updates QuarkManager.
    /// Unlike BuySpinWheel it leaves the button animator off. isBuySpin is set here too, so
    /// OnFinishSpinning logs this spin under the purchase-spin event.
    /// </summary>
    public void CollectRewardAfterSuccessReward()
    {
        Hud hudInstance = Hud.Instance();
        hudInstance.SpinWheelButton.interactable = true;
        hudInstance.spinCostObject.SetActive(false);
        hudInstance.watchVideoToSpin.SetActive(false);
        Hud.Instance().SPINWHEEL_RESET_TIME = TimerManager.Instance().GetTimeStamp();
        hudInstance.COUNTER_QUARK++;
        hudInstance.UpdateNotificationCounter();
        QuarkManager.UpdateValueOnRewardingSpinWheel();

        hudInstance.isBuySpin = true;
    }

    void KillMe()
    {
        if (gameObject != null)
        {
            Hud.Instance().BringPanelAhead(false);
            Destroy(gameObject);
        }
    }

    private void TriggerSpinWheelAnalyticsEvent(STAnalytics.EVENT_NAME eventName)
    {
    }


    #region SPIN REWARD HANDLING

    /// <summary>
    /// Only "basicofficer" and "mediumofficer" are recognized; any other string returns an empty
    /// code.
    /// </summary>
    string GetRandomOfficerBasedonRarerity(string raretyType)
    {
        string rewardOfficerCode = string.Empty;
        switch (raretyType)
        {
            case "basicofficer":
                rewardOfficerCode = DailyRewardManager.Instance().GetRandomOfficerBasedonRarety(Const.OFFICER_RARITY.Basic);
                break;
            case "mediumofficer":
                rewardOfficerCode = DailyRewardManager.Instance().GetRandomOfficerBasedonRarety(Const.OFFICER_RARITY.Medium);
                break;
        }
        return rewardOfficerCode;
    }

    /// <summary>
    /// The field first holds the loaded prefab and is then replaced by the instance parented under
    /// Hud. Init runs before the officer data is filled in, and the officer is granted right after
    /// the popup appears.
    /// </summary>
    void ShowOfficerRewardedPopup(string code)
    {
        officerRewardPopUp = Resources.Load("Prefabs/AwayMission/OfficerFound_DailyReward") as GameObject;
        officerRewardPopUp = GameObject.Instantiate(officerRewardPopUp, Hud.Instance().transform);
        officerRewardPopUp.GetComponent<OfficerPopUp>().Init();
        officerRewardPopUp.GetComponent<OfficerPopUp>().UpdateDataForOfficerDailyReward(code);
        UpdateAndPurchaseofficer(code);
    }

    /// <summary>
    /// A new officer is saved as purchased and, when the ship view is showing, also placed in a
    /// room; an officer already owned is turned into skill points instead.
    /// </summary>
    void UpdateAndPurchaseofficer(string officerCode)
    {
        bool isAlreadyOfficerPresent = SessionOfficerSavedData.Instance().IsPurchased(officerCode);
        if (!isAlreadyOfficerPresent)
        {           
            if (MainDriver.Instance().IsInShipView())
            {
                RoomStateMachine roomStateMachineInstance;
                // Draws random rooms until one is not a sickbay, so the static room list needs at
                // least one room that is not a sickbay.
                do
                {
                    int randomNumber = UnityEngine.Random.Range(0, Ship.Instance()._staticRoomParentList.Count);
                    roomStateMachineInstance = Ship.Instance()._staticRoomParentList[randomNumber].GetComponent<RoomStateMachine>();
                } while (roomStateMachineInstance.IsSickbayRoom());
                List<string> tempOfficerList = new List<string>();
                tempOfficerList.Add(officerCode);
                StartCoroutine(DownloadAndPlaceOfficerIntoRoom(tempOfficerList, roomStateMachineInstance, officerCode));
             }

            SessionOfficerSavedData.Instance().SaveOfficerPurchased(officerCode);
        }
        else
        {
            // Indexing throws KeyNotFoundException if the officer code is missing from the officer
            // data.
            OfficerDataStruct tOfficerData = GameInfoController.Instance().GetOfficerDataDict()[officerCode];

            string duplicateOfficerData = MVController.Instance().getStringMasterValueBasedOnKey("DuplicateOfficerAMStore");
            string[] splittedText = duplicateOfficerData.Split(',');
            float percentValue = int.Parse(splittedText[0]);

            // Each skill is the base skill times the percent taken from the first field of
            // "DuplicateOfficerAMStore". With 10 percent and a base combat skill of 45 the product
            // is 4.5, and Mathf.RoundToInt rounds halves to even, giving 4.
            float tComValue = percentValue * 0.01f * tOfficerData.baseCombatSkills;
            float tSciValue = percentValue * 0.01f * tOfficerData.baseScienceSkill;
            float tEngValue = percentValue * 0.01f * tOfficerData.baseEngineeringSkill;
            float tDipValue = percentValue * 0.01f * tOfficerData.baseDiplomacySkill;

            SessionOfficerSavedData.Instance().saveOfficerSkills(officerCode, Mathf.RoundToInt(tComValue), Mathf.RoundToInt(tSciValue), Mathf.RoundToInt(tEngValue), Mathf.RoundToInt(tDipValue));
        }
    }


    /// <summary>
    /// Clearing bundleDownloaded before LoadAssetBundle keeps the loop from passing on a true left
    /// by an earlier download. The coroutine then checks once per frame and places the officer by
    /// the room's type once the flag turns true. Param key 0 holds the code list and key 1 holds
    /// false.
    /// </summary>
    IEnumerator DownloadAndPlaceOfficerIntoRoom(List<string> officerCodeList, RoomStateMachine rsm, string officerCode)
    {
        Dictionary<int, object> param = new Dictionary<int, object>();
        param.Add(0, officerCodeList);
        param.Add(1, false);
        MainDriver.Instance().officerAssetDownloader.bundleDownloaded = false;
        MainDriver.Instance().officerAssetDownloader.LoadAssetBundle(param);
        while (MainDriver.Instance().officerAssetDownloader.bundleDownloaded == false)
        {
            yield return null;
        }

        ShipView.Instance().shipOfficerManager.setOfficerToShip(officerCode, rsm.GetRoomType());
    }

    /// <summary>
    /// Gives the same mapping as GetRewardTypeconvertedValue, with XP and any unlisted type
    /// returning NONE.
    /// </summary>
    private ShipView.RESOURCE GetTypeByCode(RewardType type)
    {
        switch (type)
        {
            case RewardType.COMMAND:
                return ShipView.RESOURCE.COMMAND;
            case RewardType.RESEARCH:
                return ShipView.RESOURCE.RESEARCH;
            case RewardType.POWER:
                return ShipView.RESOURCE.POWER;
            case RewardType.DILITHIUM:
                return ShipView.RESOURCE.DILITHIUM;
            case RewardType.XP:
                return ShipView.RESOURCE.NONE;
            case RewardType.PROBE:
                return ShipView.RESOURCE.PROBE;
            default:
                return ShipView.RESOURCE.NONE;
        }
    }

    #endregion
}
