/*
 * Sets up the shared HUD canvas. initValues finds the HUD's child objects by fixed hierarchy
 * paths, localizes their labels and loads the player's level, XP, visit counters and resources
 * from SessionCommon. It then reads tuning numbers from MVController master values and wires the
 * button listeners. Probe regeneration is caught up from the stored probe end time, crediting
 * probes made while the game was closed and restarting the countdown. On iPhone X devices the info
 * box, side buttons and store root are moved per landscape side and follow later orientation
 * changes. Most public fields hold loaded values only after initValues has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using NorvaDor2;
using System;

public partial class Hud : MonoBehaviour
{
    // The HUD canvas ("CommonHUDCanvas") of the Loader scene, kept across scenes. Set in Awake;
    // null while no HUD has woken yet (for example when a scene is started on its own).
    private static Hud _instance;

    public static Hud Instance()
    {
        return _instance;
    }

    // Animator values of "storeAnimState" on the room store panel: DisableStore writes -1,
    // ShowStore/BuildButtonAction write 1, and -1 or 0 count as closed.
    public enum STORE_ANIM_STATE
    {
        DISABLED = -1,
        INACTIVE = 0,
        ENABLED = 1
    }

    // XP rewards per action, read from the "DefaultXPForActions" master value in initValues.
    public static int XP_ROOM_UPGRADED;
    public static int XP_ROOM_REPIAR;
    public static int XP_OFFICER_TRAINING_COMPLETE;
    public static int XP_RUSH_SUCCESS;
    public static int XP_SHIP_CONSTRUCTED;
    public static int XP_SHIP_REPAIR;
    public static int XP_SHIP_UPGRADE;
    public static int XP_PVP_SUCCESS;
    public static int XP_OFFICER_HEAL;

    /// <summary>
    /// Set from the inspector or filled by initValues with MVController.Instance() when still null;
    /// most master-value reads in initValues go through it.
    /// </summary>
    public MVController mvController;
    /// <summary>
    /// False while initValues runs and true from the point after CheckLoginStatus. The XP values,
    /// button listeners, purchasing and quest setup come later, so true does not mean those steps
    /// have run yet.
    /// </summary>
    public bool initSuccess;

    // Panels and objects of the HUD hierarchy.
    public HUDBottomPanel hudBottomPanel;
    public HUDSideButtonPanel go_SideButtonPanel;
    public GameObject go_HUDInfoBox, go_HUDInfoBoxMiddlePanel, go_ResourcePanel, go_HUDBottomPanel;
    public GameObject crewButtonObject, probeButtonObject;
    public GameObject go_QuestButton, go_AchievementsButton, go_SocialButton, go_ObjectiveButton;
    public GameObject SystemCounter, FleetCounter, ShipViewCounter, QuarkCounter, StoreCounter, SocialCounter, QuestCounter, AchievementCounter, objectiveCounter;
    public GameObject counterOnBuildBtn, counterOnCommand, counterOnResearch, counterOnPower, counterOnOther, counterOnInventory;
    public GameObject go_fleetLock;
    public GameObject go_RoomOptionsPanel, shipOptionpanel;
    public ShipOption shipOption;
    public SocialActivityScreen socialActivityScreen;
    public GameObject popupMsgGO;
    public GameObject roomStorePanelRoot, roomStorePanel;
    public Animator storepanelAnim;
    public GameObject pvpShipInfoPanel;
    public Text shipNameText, shipHPText, shipSPText, shipPhaserText, shipPhotonText;
    public GameObject fireAlert;
    public GameObject go_Shop, go_QuarkObject, go_SettingPanel, go_objectivePanel;
    public GameObject quarkPrefab, spinWheelPrefab;
    public GameObject go_HUD_SupportButton, go_HUD_GooglePlayButton;
    public GameObject socialCloseButton, friendVisitListPanel;
    public GameObject sortByNameGO, sortByJobGO, sortBySkillGO;
    public GameObject connectingToStoreTextPanel;
    public GameObject ShopResourceIcon;
    public GameObject flyingShipPanel;
    public GameObject cheatPanel, cheatPanelButton;
    public GameObject productionMultiplierIcon;
    public GameObject rateMePopup;
    public GameObject getPlayerNameGO, avatarPrev;
    public GameObject purchaseContent;
    public TrainingOfficerUI trainingOfficerUI;
    public SpecialOfferManager specialOfferManager;
    public Camera FlyResourceCamera;
    public Toggle purchaseToggle, awaymissionToggle;
    public Sprite officerPanelActiveTabSprite, officerPanelInactiveTabSprite;
    // Offsets of the room options panel per room size (Hud.5 ShowRoomOptions).
    public Vector2[] roomSizeOffsetMultiplier;

    // Labels, bars and buttons.
    public Text CommandCountText, ResearchCountText, PowerCountText, DilithiumCountText;
    public Text XPText, XPLevel, XPLevelText;
    public Text crewTotalText, muiscOnOffText, publicRankPointsText, friendActionText;
    public Text probeCountText, probeTimerText;
    public Image _commandBar, _powerBar, _researchBar, _xpBar;
    public Button dilithiumButton, storeCloseButton, settingButton;
    public Text _playerNameText;
    public Image _avatarImage;
    public Button _avatarButton;
    public Image selectedImage;
    public string STR_LEVEL_PREFIX = "LEVEL";

    // Player values.
    public string _playerName;
    public string _playerProfileImgCode;
    public string _emailAddress;
    public string _currentShip;
    public string countryCode;
    public string preveousScene;
    public string _planetNameEvent;
    public int _currentLevel, _currentXP, _currentXPTotal;
    public int _rankPoints, _publicRank, _publicRankOfOpponent;
    public int _rateMeIndex;
    public int _crewTotal, _crewFreeCount;

    // Resources and capacities.
    public int _CollectibleCommand, _CollectibleResearch, _CollectiblePower, _CollectibleDilithium;
    public int _commandTotal, _researchTotal, _powerTotal;
    /// <summary>
    /// Set twice in initValues: first as master value plus the summed storage room capacity of that
    /// type, then overwritten by UpdateResourceStorageBaseValues with the flagship's base storage
    /// when a flagship code exists.
    /// </summary>
    public int BASE_COMMAND_VALUE, BASE_RESEARCH_VALUE, BASE_POWER_VALUE;
    /// <summary>
    /// Written only when the ship view tutorial is unfinished and the matching balance loaded as 0;
    /// otherwise they keep their previous value, 0 at start.
    /// </summary>
    public int COMMAND_DEFAULT_VALUE, RESEARCH_DEFAULT_VALUE, POWER_DEFAULT_VALUE, DILITHUM_DEFAULT_VALUE;
    public bool bUpdateStorageValues;
    public bool isInstantAdded;
    public int tempQuantity;
    public ShipView.RoomType tempRoomType;

    // Master values.
    public int PVP_RANKPOINTS_REWARD, PVP_RANKPOINTS_PENALTY;
    public int MIN_LVL_FOR_SOCIAL_BUTTON, MIN_LVL_FOR_ACHIEVEMENT_BUTTON, MIN_LVL_FOR_PVP, MIN_LVL_TO_REWADVIDEO, MIN_LVL_TO_FLEET;
    public int hurryResetTime;
    public float roomCostMultiplier, roomCostDilithiumMultiplier;
    public float dollarDilithiumRation, bonusDilithiumPercent;
    public string shopDatafullString, officerPackCodes, freeOfficerString;
    public string[] freeOfficerDetailsString;
    public int deepLinkHealCost;
    public string versionNumber;
    public int planetIndexMax;
    public bool bEnablePatchForCollection, bEnableInstantUnlock, bEnableCHeat;
    /// <summary>
    /// Reset time is a TimerManager timestamp; an index of 0, stored or absent, is replaced by 1 in
    /// initValues.
    /// </summary>
    public int productionMultiplierIndex, doubleProductionResetTime;
    public bool isMultiplierPackActive;
    /// <summary>
    /// Holds the stored session value, or -1 when the session has no "isFreeOfficerUnlocked" key.
    /// </summary>
    public int isFreeOfficerPackUnlocked;
    public int purchasedCount, rareSelectedNo, superRareSelectedNo;

    // Counters of the notification badges.
    public int COUNTER_SYSTEM, COUNTER_QUEST, COUNTER_ACHIEVEMENT, COUNTER_QUARK, COUNTER_STORE, COUNTER_SPIN, COUNTER_PROBE;
    public int social_counters;
    /// <summary>
    /// Loaded from the "unlockedRoomsListToVisit" session value; initValues replaces a missing or
    /// non-ArrayList value with an empty list.
    /// </summary>
    public ArrayList listOfUnlockedRoomsNotVisited;
    // Read without a null check (UpdateNotificationCounter) and never assigned: a list from the start.
    public ArrayList listOfUnlockedShipNotVisited = new ArrayList();
    public int openedPanelType;

    // Probes.
    public int _probeCount;
    /// <summary>
    /// The probe cap in UpdateProbeGenerationData and UpdateProbeCountAndTimerText is the literal
    /// 5, not this field.
    /// </summary>
    public int maxProbes = 5;
    public Timer probeTimer, infiniteProbeTimer;
    /// <summary>
    /// Timestamp at which the next probe is ready; 0 means no countdown is running, as after the
    /// count reaches 5.
    /// </summary>
    public int probeTimerFinishTime;
    /// <summary>
    /// ProbrGenerationTime is in minutes, probeGenerationTimeInSeconds the same period times 60;
    /// for example 10 minutes gives 600 seconds.
    /// </summary>
    public int ProbrGenerationTime, probeGenerationTimeInSeconds;
    public int probeFullPackCost, speedUpCost;
    public string probeIAPCost;
    public int probeIAPTotalTime;
    public int totalTimeInterval, probeTimerCurrentTime;
    public GameObject probePopUp;
    public ProbePurchaseScript probePurchaseUIScript;
    public Text probePurchaseTimer, updatedProbePurchaseAmount;

    // Spin wheel, quark and rewarded videos.
    public Button SpinWheelButton;
    public GameObject go_closeButton, spinCostObject, watchVideoToSpin;
    public Text spinCosttext;
    public Text commandBaseValueText1, commandBaseValueText2, researchBaseValueText1, researchBaseValueText2, powerbaseValuetext1, powerbaseValuetext2, dilithiumBaseValueText, xpBaseValueText1, xpBaseValueText2, probeBaseValueText, officerBaseValueText;
    public int commandBaseValue, researchBaseValue, powerBaseValue, dilithiumBaseValue, xpBasevalue, probeBaseValue;
    /// <summary>
    /// paidSpinBonusPercentage is 1 for a normal spin and the "paidspinbonusmultiplier" master
    /// value when the session marks the spin as paid.
    /// </summary>
    public float spinRewardValue1, spinRewardValue2, paidSpinBonusPercentage;
    public int SPINWHEEL_RESET_TIME, spinwheelResetTime;
    public bool isBuySpin, isPaidSpin, isSpinWheelActive;
    public int VIDEO_REWARD_COUNT;
    public int spinWheelCount, spinWheelTimeStamp, doubleRewardCount, doubleRewardTimeStamp, quarkVideoCount, quarkVideoTimeStamp, reviveRewardCount, reviveRewardTimeStamp;
    public bool isQuarkVisitFirstTime, isShopVisitFirstTime;
    public int currentDailyRewardDay, lastRewardClaimTime, lastSeenDailyReward;

    // State flags.
    public bool isFirstLaunch = true;
    public bool isTutorialBtn;
    public bool isLevelUpAnimationOver, isLevelUpDuringAwayMission;
    public bool isMultiTouchForDelay;

    // Targets of the store links from the officer heal popups (Hud.7).
    public OfficerDataStruct odStructForStoreLink;
    public SessionOfficerData sessionODForStoreLink;
    public SVPlayerStateMachine psmForStoreLink;
    public RoomStateMachine rsmForStoreLink;
    public ShipSessionData purchasedShipData;
    public ProfileInfo fbFriendInfo;

    /// <summary>
    /// Runs initValues again after the given delay in seconds.
    /// </summary>
    public void InitvaluesInDelay(float delay)
    {
        // Invoke looks the method up by its name string, so renaming initValues stops this call
        // without a compile error.
        Invoke("initValues", delay);
    }

    /// <summary>
    /// Credits the amounts (no spend): the short form of UpdateResources.
    /// </summary>
    public void UpdateResources(int command, int research, int power, int dilithium)
    {
        UpdateResources(command, research, power, dilithium, false);
    }

    /// <summary>
    /// Shows the message for the default time in the normal colour.
    /// </summary>
    public void ShowPopUpMsg(string textToShow_key)
    {
        ShowPopUpMsg(textToShow_key, Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
    }

    /// <summary>
    /// Shows the black backdrop at the first sibling index.
    /// </summary>
    public void ShowBlackBg()
    {
        ShowBlackBg(true);
    }

    /// <summary>
    /// Runs the whole HUD setup and can run again through InitvaluesInDelay. roomStorePanel,
    /// go_SideButtonPanel, the toggles and productionMultiplierIcon are not looked up here and must
    /// already be assigned.
    /// </summary>
    public void initValues() {
        // A controller assigned earlier is kept; only a null field is filled from the singleton.
        if (mvController == null) {
            mvController = MVController.Instance();
        }
        initSuccess = false;
        STGameManager.Instance ().InitSpeedupCostOffsetFromMasterValues ();
        // Transform.Find returns null for a path that does not exist, and .gameObject or
        // GetComponent on that throws. These strings must match the hierarchy exactly.
        go_HUDInfoBox = transform.Find("HudPanel/HUD Info Box").gameObject;
        go_HUDInfoBoxMiddlePanel = go_HUDInfoBox.transform.Find("HUD Info Box Middle").gameObject;
        go_ResourcePanel = transform.Find("HudPanel/ResourcePanel").gameObject;
        crewButtonObject = go_HUDInfoBox.transform.Find("Crew Button").gameObject;
        probeButtonObject = go_HUDInfoBox.transform.Find("Probe Button").gameObject;

        go_QuestButton = go_HUDInfoBoxMiddlePanel.transform.Find("UI_QUEST").gameObject;
        go_AchievementsButton = go_HUDInfoBoxMiddlePanel.transform.Find("UI_ACHIEVEMENT").gameObject;
        go_SocialButton = go_HUDInfoBoxMiddlePanel.transform.Find("UI_SOCIAL").gameObject;
        go_ObjectiveButton = go_HUDInfoBoxMiddlePanel.transform.Find("UI_OBJECTIVES").gameObject;

        go_HUDBottomPanel = transform.Find("HUD BottomPanel").gameObject;
        SystemCounter = go_HUDBottomPanel.transform.Find("UI_SYSTEM/CounterBg").gameObject;
        FleetCounter = go_HUDBottomPanel.transform.Find("UI_FLEET/CounterBg").gameObject;
        ShipViewCounter = go_HUDBottomPanel.transform.Find("UI_SHIP/CounterBg").gameObject;

        // go_SideButtonPanel and roomStorePanel are read here without being found, so they come
        // from the inspector.
        counterOnBuildBtn = go_SideButtonPanel.transform.Find("Build Button/CounterBg").gameObject;

        counterOnCommand = roomStorePanel.transform.Find("TabHolder/CommandTab/CommandCounter").gameObject;
        counterOnResearch = roomStorePanel.transform.Find("TabHolder/ResearchTab/ResearchCounter").gameObject;
        counterOnPower = roomStorePanel.transform.Find("TabHolder/PowerTab/PowerCounter").gameObject;
        counterOnOther = roomStorePanel.transform.Find("TabHolder/OtherTab/OtherCounter").gameObject;
        counterOnInventory = roomStorePanel.transform.Find("TabHolder/InventoryTab/InventoryCounter").gameObject;

        QuarkCounter = go_HUDBottomPanel.transform.Find("UI_QUARK/CounterBg").gameObject;
        StoreCounter = go_HUDBottomPanel.transform.Find("UI_STORE_TITLE/CounterBg").gameObject;
        SocialCounter = go_HUDInfoBoxMiddlePanel.transform.Find("UI_SOCIAL/CounterBg").gameObject;
        QuestCounter = go_HUDInfoBoxMiddlePanel.transform.Find("UI_QUEST/CounterBg").gameObject;
        objectiveCounter = go_HUDInfoBoxMiddlePanel.transform.Find("UI_OBJECTIVES/CounterBg").gameObject;
        AchievementCounter = go_HUDInfoBoxMiddlePanel.transform.Find("UI_ACHIEVEMENT/CounterBg").gameObject;
        go_fleetLock = go_HUDBottomPanel.transform.Find("UI_FLEET/FleetLock").gameObject;
        storeCloseButton = roomStorePanel.transform.Find("CloseButton/CloseButton (1)").GetComponent<Button>();
        // The path ends in a space, as does "PowerBtn/Fill " below; the space is part of the
        // object name that has to match.
        settingButton = go_SideButtonPanel.transform.Find("Settings Button ").GetComponent<Button>();

        // Each button label gets its localized text uppercased now and is registered with
        // LocalizationManager under the same key through AddText.
        Text tempText = go_QuestButton.transform.Find("Text").GetComponent<Text>();
        tempText.text = LocalizationManager.Instance.GetText("UI_TASK").ToUpper();
        LocalizationManager.Instance.AddText(tempText, "UI_TASK");

        tempText = go_AchievementsButton.transform.Find("Text").GetComponent<Text>();
        tempText.text = LocalizationManager.Instance.GetText("UI_ACHIEVEMENT").ToUpper();
        LocalizationManager.Instance.AddText(tempText, "UI_ACHIEVEMENT");

        tempText = go_SocialButton.transform.Find("Text").GetComponent<Text>();
        tempText.text = LocalizationManager.Instance.GetText("UI_SOCIAL").ToUpper();
        LocalizationManager.Instance.AddText(tempText, "UI_SOCIAL");

        tempText = go_ObjectiveButton.transform.Find("Text").GetComponent<Text>();
        tempText.text = LocalizationManager.Instance.GetText("UI_OBJECTIVES").ToUpper();
        LocalizationManager.Instance.AddText(tempText, "UI_OBJECTIVES");

        tempText = go_HUDBottomPanel.transform.Find("UI_SYSTEM/Text").GetComponent<Text>();
        tempText.text = LocalizationManager.Instance.GetText("UI_SYSTEM").ToUpper();
        LocalizationManager.Instance.AddText(tempText, "UI_SYSTEM");

        tempText = go_HUDBottomPanel.transform.Find("UI_FLEET/Text").GetComponent<Text>();
        tempText.text = LocalizationManager.Instance.GetText("UI_FLEET").ToUpper();
        LocalizationManager.Instance.AddText(tempText, "UI_FLEET");

        tempText = go_HUDBottomPanel.transform.Find("UI_SHIP/Text").GetComponent<Text>();
        tempText.text = LocalizationManager.Instance.GetText("UI_SHIP").ToUpper();
        LocalizationManager.Instance.AddText(tempText, "UI_SHIP");

        tempText = go_HUDBottomPanel.transform.Find("UI_QUARK/Text").GetComponent<Text>();
        tempText.text = LocalizationManager.Instance.GetText("UI_QUARK").ToUpper();
        LocalizationManager.Instance.AddText(tempText, "UI_QUARK");

        tempText = go_HUDBottomPanel.transform.Find("UI_STORE_TITLE/Text").GetComponent<Text>();
        tempText.text = LocalizationManager.Instance.GetText("UI_STORE_TITLE").ToUpper();
        LocalizationManager.Instance.AddText(tempText, "UI_STORE_TITLE");

        friendActionText = transform.Find("FriendActionText/Text").GetComponent<Text>();
        // Hides the friend action label at start; the zero counts only fill its text.
        ShowFriendActionText(0, 0, false);

        go_RoomOptionsPanel = transform.Find("RoomOptionsPanel").gameObject;
        shipOptionpanel = transform.Find("ShipOptionsPanel").gameObject;
        shipOption = shipOptionpanel.GetComponent<ShipOption>();

        socialActivityScreen = transform.Find("Social").GetComponent<SocialActivityScreen>();
        socialActivityScreen.gameObject.SetActive(false);
        popupMsgGO = transform.Find("PopUpMsg").gameObject;
        // Player Name and Profile Image
        _playerNameText = go_HUDInfoBox.transform.Find("PlayerName/Text").GetComponent<Text>();
        _avatarImage = go_HUDInfoBox.transform.Find("ProfilePanel/AvtarImage").GetComponent<Image>();
        _playerProfileImgCode = SessionCommon.Instance().GetValue("avatarimagecode").ToString();

        // In a friend's ship view the own name and avatar are not shown and the avatar button gets
        // no name-entry listener.
        if(!MainDriver.Instance().IsInFriendShipView())
        {
            UpdatePlayerProfileImageAndName();
            _avatarButton = go_HUDInfoBox.transform.Find("ProfilePanel").GetComponent<Button>();
            // Listeners are removed before adding so a repeated initValues run does not stack
            // duplicate handlers; the same pattern is used for every button below.
            _avatarButton.onClick.RemoveAllListeners();
            _avatarButton.onClick.AddListener(() =>
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
                GetPlayerName();
            });
        }

        go_AchievementsButton.GetComponent<Button>().onClick.RemoveAllListeners();
        go_AchievementsButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            DisableStore();
            AchievementManager.Instance().OpenAchievementPopUpPanel();
            TweenAnimationManager.Instance().ButtonFeedback(go_AchievementsButton.transform, Vector3.one, Vector3.one * 0.8f);
        });

        listOfUnlockedRoomsNotVisited = SessionCommon.Instance().GetValue("unlockedRoomsListToVisit") as ArrayList;

        if (listOfUnlockedRoomsNotVisited == null) listOfUnlockedRoomsNotVisited = new ArrayList();

        // Each value is turned into text and parsed, so the stored value must exist and read as an
        // integer. "boughtSpinWheel" must be a boxed bool for the cast to succeed.
        _currentLevel = int.Parse(SessionCommon.Instance().GetValue("level").ToString());
        _currentXP = int.Parse(SessionCommon.Instance().GetValue("xp").ToString());
        _rankPoints = int.Parse(SessionCommon.Instance().GetValue("rankPoints").ToString());
        COUNTER_SYSTEM = int.Parse(SessionCommon.Instance().GetValue("systemVisitCounter").ToString());
        COUNTER_QUEST = int.Parse(SessionCommon.Instance().GetValue("questVisitCounter").ToString());
        COUNTER_ACHIEVEMENT = int.Parse(SessionCommon.Instance().GetValue("achievementVisitCounter").ToString());
        COUNTER_QUARK = int.Parse(SessionCommon.Instance().GetValue("quarkVisitCounter").ToString());
        SPINWHEEL_RESET_TIME = int.Parse(SessionCommon.Instance().GetValue("spinWheelResetTime").ToString());
        COUNTER_SPIN = int.Parse(SessionCommon.Instance().GetValue ("spinVisitCounter").ToString ());
        isBuySpin = (bool)SessionCommon.Instance().GetValue("boughtSpinWheel");

        // The stored language is set first and only then applied, so the labels registered above
        // can follow the player's language.
        LocalizationManager.Instance.SetCurrentLanguage(SessionCommon.Instance().GetValue("language") as string);
        LocalizationManager.Instance.ChangeLanguage();

        VIDEO_REWARD_COUNT = int.Parse(SessionCommon.Instance().GetValue("videoRewards").ToString());
        _commandBar = go_ResourcePanel.transform.Find("CommandBtn/Fill").GetComponent<Image>() as Image;
        _powerBar = go_ResourcePanel.transform.Find("PowerBtn/Fill ").GetComponent<Image>() as Image;
        _researchBar = go_ResourcePanel.transform.Find("ResearchBtn/Fill").GetComponent<Image>() as Image;
        _xpBar = go_HUDInfoBox.transform.Find("XP&Level/Level Fill").GetComponent<Image>() as Image;
        dilithiumButton = go_ResourcePanel.transform.Find("DilithiumBtn").GetComponent<Button>() as Button;
        _CollectibleCommand = int.Parse(SessionCommon.Instance().GetValue("command").ToString());
        _CollectibleResearch = int.Parse(SessionCommon.Instance().GetValue("research").ToString());
        _CollectiblePower = int.Parse(SessionCommon.Instance().GetValue("power").ToString());
        _CollectibleDilithium = int.Parse(SessionCommon.Instance().GetValue("badges").ToString());

        // When the key is missing the index keeps its previous value; either way 0 becomes 1 at
        // the next step.
        if (SessionCommon.Instance().IfContainKey("ProductionMultiplierIndex"))
        {
            productionMultiplierIndex = int.Parse(SessionCommon.Instance().GetValue("ProductionMultiplierIndex").ToString());
        }
        if (productionMultiplierIndex == 0)
        {
            productionMultiplierIndex = 1;
        }
        if (SessionCommon.Instance().IfContainKey("ProductionMultiplierResetTime"))
        {
            doubleProductionResetTime = int.Parse(SessionCommon.Instance().GetValue("ProductionMultiplierResetTime").ToString());
        }
        // True when the stored reset timestamp is not in the future. That includes a missing key
        // with the field still 0, since 0 minus the current timestamp is negative.
        if (doubleProductionResetTime - TimerManager.Instance().GetTimeStamp() <= 0)
            isMultiplierPackActive = true;
        else
            isMultiplierPackActive = false;

        if (mvController != null)
        {
            // Before the ship view tutorial is finished, a resource loaded as 0 is seeded from its
            // default master value. The same number is also kept in the matching *_DEFAULT_VALUE
            // field.
            if (!MainDriver.Instance().IsShipViewTutorialCompleted())
            {
                if (_CollectibleCommand == 0)
                    _CollectibleCommand = COMMAND_DEFAULT_VALUE = mvController.getMasterValueBasedOnKey("defaultCommandValue");;
                if (_CollectibleResearch == 0)
                    _CollectibleResearch = RESEARCH_DEFAULT_VALUE = mvController.getMasterValueBasedOnKey("defaultResearchValue");
                if (_CollectiblePower == 0)
                    _CollectiblePower = POWER_DEFAULT_VALUE = mvController.getMasterValueBasedOnKey("defaultPowerValue");
                if (_CollectibleDilithium == 0)
                    _CollectibleDilithium = DILITHUM_DEFAULT_VALUE = mvController.getMasterValueBasedOnKey("defaultDilithiumValue");
            }

            bEnablePatchForCollection = mvController.getMasterValueBasedOnKey("PatchForCollectionState") == 1;
            bEnableInstantUnlock = mvController.getMasterValueBasedOnKey("RoomInstantUnlock") == 1;

            // Example: a baseCommandValue of 1000 with two command storage rooms of 500 each gives
            // 2000. UpdateResourceStorageBaseValues later replaces this when a flagship code is
            // set.
            BASE_COMMAND_VALUE = mvController.getMasterValueBasedOnKey("baseCommandValue") + GetAllStorageRoomCapacitySumByType(ShipView.RoomType.BinCommandRoom);
            BASE_RESEARCH_VALUE = mvController.getMasterValueBasedOnKey("baseResearchValue") + GetAllStorageRoomCapacitySumByType(ShipView.RoomType.BinResearchRoom);
            BASE_POWER_VALUE = mvController.getMasterValueBasedOnKey("basePowerValue") + GetAllStorageRoomCapacitySumByType(ShipView.RoomType.BinPowerRoom);

            PVP_RANKPOINTS_REWARD = mvController.getMasterValueBasedOnKey("rankPointsRewardsValue");
            PVP_RANKPOINTS_PENALTY = mvController.getMasterValueBasedOnKey("rankPointsPenaltyValue");

            // The master value is a comma-separated pair: social level first, achievement level
            // second. For example "5,8" sets the social level to 5 and the achievement level to 8,
            // and the string must have at least two entries.
            string minLevelOfSocialAchivnmnt = mvController.getStringMasterValueBasedOnKey("EnableSocialAchievements").ToString();
            string[] minLevelOfSAcalAchivnmnt = minLevelOfSocialAchivnmnt.Split(',');
            MIN_LVL_FOR_SOCIAL_BUTTON = int.Parse(minLevelOfSAcalAchivnmnt[0].ToString());
            MIN_LVL_FOR_ACHIEVEMENT_BUTTON = int.Parse(minLevelOfSAcalAchivnmnt[1].ToString());
            MIN_LVL_FOR_PVP = mvController.getMasterValueBasedOnKey("LevelToEnablePVP");
            MIN_LVL_TO_REWADVIDEO = mvController.getMasterValueBasedOnKey("LevelToEnableRewardVideo");
            MIN_LVL_TO_FLEET = mvController.getMasterValueBasedOnKey("LevelToEnableFleet");
            ProbrGenerationTime = mvController.getMasterValueBasedOnKey("Probetimer");
            // The master value is in minutes; UpdateProbeGenerationData divides by this seconds
            // value, so it is set before that call.
            probeGenerationTimeInSeconds = ProbrGenerationTime * 60;
            probeFullPackCost = mvController.getMasterValueBasedOnKey("CostToFillProbes");
            hurryResetTime = mvController.getMasterValueBasedOnKey("hurryresettime");
            roomCostMultiplier = mvController.getFloatValueBasedOnKey("RoomCostIncrementValue");
            roomCostDilithiumMultiplier = mvController.getFloatValueBasedOnKey("RoomCostDilithiumIncrement");

	        dollarDilithiumRation = mvController.getFloatValueBasedOnKey("dilithiumPerDollar");
			bonusDilithiumPercent = mvController.getFloatValueBasedOnKey("Bonusdilithiumpercentage");
            // A master value read as 0 falls back to fixed numbers here, 50 for the dilithium rate
            // and 0.1 for the bonus.
            if (dollarDilithiumRation == 0f)
            {
                dollarDilithiumRation = 50f;
            }
            if (bonusDilithiumPercent == 0f)
            {
                bonusDilithiumPercent = .1f;
            }

            shopDatafullString = mvController.getStringMasterValueBasedOnKey("Officerpackdata");
			officerPackCodes = mvController.getStringMasterValueBasedOnKey("officerpackcodes");
			// An empty or missing officer pack code value falls back to a fixed code list.
			if(string.IsNullOrEmpty(officerPackCodes))
				officerPackCodes = "o349&o350&o351&o708";

            freeOfficerString = mvController.getStringMasterValueBasedOnKey("LevelOfficerPack");
            // The level officer pack string is split on commas into one entry per element; Split
            // needs a non-null string.
            freeOfficerDetailsString = freeOfficerString.Split(',');

            deepLinkHealCost = mvController.getMasterValueBasedOnKey("AMHealOfficerCost");

            // A heal cost of 0 becomes 1.
            if (deepLinkHealCost == 0)
            {
                deepLinkHealCost = 1;
            }



            // The version number is always read from the "Androidversion" key, whatever the
            // platform.
            string versionApi = "Androidversion";

            versionNumber = mvController.getStringMasterValueBasedOnKey(versionApi);


            planetIndexMax = mvController.getMasterValueBasedOnKey("PlanetIndex");
            // Falls back to 4 when the master value is 0 or missing.
            if (planetIndexMax == 0)
            {
                planetIndexMax = 4;
            }
        }

        _currentShip = SessionCommon.Instance().GetValue("flagShipCode") as string;
        // The XP target of the current level comes from the level data, not from the session.
        _currentXPTotal = STGameManager.Instance().GetLevelData(_currentLevel).points;
        STGameManager.Instance().player_level = _currentLevel;
        // The mission and battle counts are copied into STGameManager so it holds the same numbers
        // as the session.
        STGameManager.Instance().num_pve_played = SessionCommon.Instance().GetNoOfMissionsPlayed();
        STGameManager.Instance().num_pve_won = SessionCommon.Instance().GetNoOfMissionsWon();
        STGameManager.Instance().num_pvp_played = SessionCommon.Instance().GetNoOfBattledsPlayed();
        STGameManager.Instance().num_pvp_won = SessionCommon.Instance().GetNoOfBattledsWon();

        // The stored count is read before UpdateProbeGenerationData, which adds the probes made
        // since the stored end time.
        _probeCount = int.Parse(SessionCommon.Instance().GetValue("probeCount").ToString());
        UpdateProbeGenerationData();

        // The "as string" test means only a non-empty string stored value is used; anything else
        // shows the localized placeholder.
        if (!string.IsNullOrEmpty(SessionCommon.Instance().GetValue("emailaddress") as string))
        {
            _emailAddress = SessionCommon.Instance().GetValue("emailaddress").ToString();
        }

        else
        {
            _emailAddress = LocalizationManager.Instance.GetText("ENTER_EMAIL");

        }

        _rateMeIndex = int.Parse(SessionCommon.Instance().GetValue("ratemeindex").ToString());

        // Only a non-empty string value is parsed; a missing value, an empty string or a value
        // stored as another type gives 0. The two officer numbers below follow the same rule.
        if (!string.IsNullOrEmpty(SessionCommon.Instance().GetValue("numberofpurchase") as string))
        {
            purchasedCount = int.Parse(SessionCommon.Instance().GetValue("numberofpurchase").ToString());
        }
        else
        {
            purchasedCount = 0;
        }

        if (!string.IsNullOrEmpty(SessionCommon.Instance().GetValue("rareofficernumber") as string))
        {
            rareSelectedNo = int.Parse(SessionCommon.Instance().GetValue("rareofficernumber").ToString());
        }
        else
        {
            rareSelectedNo = 0;
        }

        if (!string.IsNullOrEmpty(SessionCommon.Instance().GetValue("srareofficernumber") as string))
        {
            superRareSelectedNo = int.Parse(SessionCommon.Instance().GetValue("srareofficernumber").ToString());
        }
        else
        {
            superRareSelectedNo = 0;
        }
        SocialButtonAsPerPlayerLevelRequired();
        CheckLoginStatus();
        initSuccess = true;
        // GameObject.Find only sees active objects, so the fly-resource camera object must be
        // active under exactly this name.
        FlyResourceCamera = GameObject.Find("FlyResourceIconCamera").GetComponent<Camera>();

        // The master value lists ten comma-separated integers in this fixed order: room built,
        // upgraded and repaired, training done, rush, ship built, repaired and upgraded, PvP win,
        // officer heal. Fewer entries throw on the index, and the static fields are shared by
        // every Hud.
        string expValues = mvController.getStringMasterValueBasedOnKey("DefaultXPForActions");
        string[] expOfValues = expValues.Split(',');
        XP_ROOM_CONSTRUCTED = int.Parse(expOfValues[0]);
        XP_ROOM_UPGRADED = int.Parse(expOfValues[1]);
        XP_ROOM_REPIAR = int.Parse(expOfValues[2]);
        XP_OFFICER_TRAINING_COMPLETE = int.Parse(expOfValues[3]);
        XP_RUSH_SUCCESS = int.Parse(expOfValues[4]);
        XP_SHIP_CONSTRUCTED = int.Parse(expOfValues[5]);
        XP_SHIP_REPAIR = int.Parse(expOfValues[6]);
        XP_SHIP_UPGRADE = int.Parse(expOfValues[7]);
        XP_PVP_SUCCESS = int.Parse(expOfValues[8]);
        XP_OFFICER_HEAL = int.Parse(expOfValues[9]);

        storeCloseButton.onClick.RemoveAllListeners();
        storeCloseButton.onClick.AddListener(() =>
        {
            CloseStoreButtonAction();
            TweenAnimationManager.Instance().ButtonFeedback(storeCloseButton.transform, Vector3.one, Vector3.one * 0.8f);
        });

        settingButton.onClick.RemoveAllListeners();
        settingButton.onClick.AddListener(() =>
        {
            ShowSettingPanel(false);
            TweenAnimationManager.Instance().ButtonFeedback(settingButton.transform, Vector3.one, Vector3.one * 0.8f);
        });

        dilithiumButton.onClick.RemoveAllListeners();
        dilithiumButton.onClick.AddListener(() =>
        {
            ShowShop();
            TweenAnimationManager.Instance().ButtonFeedback(dilithiumButton.transform, Vector3.one, Vector3.one * 0.8f);
        });

        // iPhone X matches width or height and picks a layout from the orientation at startup.
        // LandscapeLeft gets the left layout, and every other orientation, face up or unknown
        // included, gets the right one.
        if (MainDriver.Instance()._bdeviceIsIphoneX)
        {            
            transform.GetComponent<CanvasScaler>().screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            {
                IPhoneXLandscapeLeft();
            }
            else
            {
                IPhoneXLandscapeRight();
            }
            // From here on orientation changes move the panels again; the resolution handler is
            // empty.
            DeviceChange.OnOrientationChange += MyOrientationChangeCode;
            DeviceChange.OnResolutionChange += MyResolutionChangeCode;
        }
        else if (Screen.width > 2048)
        {
            transform.GetComponent<CanvasScaler>().screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        }

        InitPurchasing();
        QuestManager.Instance().initQuests();
        CheckSpinWheelCount(false);
		// Runs after the master-value base sums above, so the flagship's storage values replace
		// them.
		UpdateResourceStorageBaseValues();
        // The rank request runs as a coroutine on this component, so Unity stops it if the HUD
        // object is disabled or destroyed first.
        StartCoroutine(SKApiHandler.Instance.GetUserGlobalRank());

        // The 2x icon is only switched on here; initValues never hides it when the status is
        // false.
        if(ProductionMultiplierStatus())
        {
            productionMultiplierIcon.SetActive(true);
            Sprite tempSprite = ResourceDatabase.Instance().GetSprite("2x-boost-icon");
            productionMultiplierIcon.GetComponent<Image>().sprite = tempSprite;
        }

        // The cheat button is always hidden at startup, whatever the EnableCheat master value read
        // next.
        cheatPanelButton = transform.Find("HudPanel/SideButtonPanel/XPcheatButton").gameObject;
        cheatPanelButton.SetActive(false);

        bEnableCHeat = mvController.getMasterValueBasedOnKey("EnableCheat") == 1;

        // Toggle states are kept in PlayerPrefs as ints: any non-zero value means on, and a
        // missing key means off.
        if(PlayerPrefs.HasKey("purchaseToggle"))
        {
            purchaseToggle.isOn = PlayerPrefs.GetInt("purchaseToggle") == 0 ? false : true;
        }
        else
        {
            purchaseToggle.isOn = false;
        }

        if(PlayerPrefs.HasKey("missionToggle"))
        {
            awaymissionToggle.isOn = PlayerPrefs.GetInt("missionToggle") == 0 ? false : true;
        }
        else
        {
            awaymissionToggle.isOn = false;
        }

        // When the key is missing, isPaidSpin keeps its previous value, false on the first run.
        if (SessionCommon.Instance().IfContainKey("ispaidspin"))
        {
            isPaidSpin = (bool)SessionCommon.Instance().GetValue("ispaidspin".ToString());
        }

        if (!isPaidSpin)
        {
            paidSpinBonusPercentage = 1;
        }
        else
        {
            paidSpinBonusPercentage = mvController.getFloatValueBasedOnKey("paidspinbonusmultiplier");
        }
        if (SessionCommon.Instance().GetCommonHashData().ContainsKey("isFreeOfficerUnlocked"))
            isFreeOfficerPackUnlocked = int.Parse(SessionCommon.Instance().GetValue("isFreeOfficerUnlocked").ToString());
        else
            isFreeOfficerPackUnlocked = -1;
    }
    /// <summary>
    /// Catches up probe regeneration from the stored end time, which marks when the next probe is
    /// ready. If that time has passed, one probe for the end time itself plus one per full period
    /// since are added. The count is capped at 5 and a new timer is set for the rest of the current
    /// period. Needs probeGenerationTimeInSeconds from initValues.
    /// </summary>
    private void UpdateProbeGenerationData()
    {
        probeTimerFinishTime = 0;
        // A missing end time leaves probeTimerFinishTime at 0, so no probe is credited and no
        // timer is made.
        System.Object endTime = SessionCommon.Instance().GetValue("probeEndTime");
        if (endTime != null)
        {
            probeTimerFinishTime = int.Parse(SessionCommon.Instance().GetValue("probeEndTime").ToString());
        }

        int probEndTime = 0;
        if (probeTimerFinishTime > 0)
            probEndTime = probeTimerFinishTime;

        if (probEndTime > 0)
        {
            int timeNow = TimerManager.Instance().GetTimeStamp();
            int timeDifference = timeNow - probEndTime;
            int numOfProbes = 0;
            if (timeDifference > 0)
            {
                numOfProbes = timeDifference / probeGenerationTimeInSeconds;

                // Example with a 600 s period: 2 probes and 1300 s past the end time give 1300 /
                // 600 = 2, so 2 + 2 + 1 = 5, which reaches the cap.
                _probeCount = _probeCount + numOfProbes + 1;
                if (_probeCount >= 5)
                {
                    _probeCount = 5;
                    probEndTime = 0;
                    probeTimerFinishTime = probEndTime;
                    // At the cap the countdown stops, probeTimerFinishTime becomes 0 and the
                    // session probe count is updated.
                    SessionCommon.Instance().UpdateProbeCount();
                }
                else
                {
                    // The remainder is the part of the current period already elapsed. Example: 1
                    // probe and 700 s past gives 1 + 1 + 1 = 3 probes, a remainder of 100 and a
                    // new end 500 s from now.
                    int modulo = timeDifference % probeGenerationTimeInSeconds;
                    if (numOfProbes > 0)
                    {
                        // When numOfProbes > 0 the end time is still pushed out by one period
                        // minus the partial one. Example: 1500 s past with a 600 s period gives
                        // timeNow + 600 - 300 = timeNow + 300.
                        probEndTime = timeNow + probeGenerationTimeInSeconds - modulo;
                    }
                    else
                    {
                        probEndTime = timeNow + probeGenerationTimeInSeconds - modulo;
                    }
                    probeTimer = new Timer(ProbrGenerationTime * 60, 1212, probEndTime, 0);
                    probeTimerFinishTime = probeTimer.getFinishTime();
                }
            }
            else
            {
                // The end time is still ahead, so no probe is credited and a timer is rebuilt for
                // the same end time.
                probeTimer = new Timer(ProbrGenerationTime * 60, 1212, probEndTime, 0);
                probeTimerFinishTime = probeTimer.getFinishTime();
            }
        }

        // COUNTER_PROBE is set even when no timer was made, so the badge always matches the count.
        COUNTER_PROBE = _probeCount;
        FormatProbeCountAndDisplay();
    }

    /// <summary>
    /// Makes sure the localized in-app product dictionary exists before purchasing is started.
    /// </summary>
    void InitPurchasing()
    {
        if (MainDriver.Instance()._dictInAppProductsLocalizedData == null)
        {
            MainDriver.Instance()._dictInAppProductsLocalizedData = new Dictionary<string, string>();
        }

        Purchaser.Instance.Start();
    }

    /// <summary>
    /// Replaces the BASE_* storage values with the current flagship's base storage. The local
    /// variable reads the code from SessionShipSavedData and hides the _currentShip field. A
    /// non-empty code must be a key of the ships dictionary, since the dictionary indexer throws on
    /// a missing key.
    /// </summary>
    public void UpdateResourceStorageBaseValues()
    {
		string _currentShip = SessionShipSavedData.Instance().currentFlagShipCode;
		if (!String.IsNullOrEmpty (_currentShip)) {
			ShipDataStruct shipData = GameInfoController.Instance().GetShipsDataDict()[_currentShip];
			BASE_COMMAND_VALUE = shipData.baseStorageCommand;
			BASE_RESEARCH_VALUE = shipData.baseStorageResearch;
			BASE_POWER_VALUE = shipData.baseStoragePower;
		}
    }

	/// <summary>
	/// Below 5 probes the timer label is shown and the count label sits 15 units up to make room.
	/// At 5 the timer is hidden and the count is centred at y 0.
	/// </summary>
	void UpdateProbeCountAndTimerText(){
		probeCountText.gameObject.SetActive(true);
		if(_probeCount < 5)
		{
			probeTimerText.gameObject.SetActive(true);
			probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 15);
		}
		else
		{
			probeTimerText.gameObject.SetActive(false);
			probeCountText.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 0);
		}
	}
	/// <summary>
	/// Fixed anchored positions for the info box, side button panel and store root when the device
	/// is turned to LandscapeLeft.
	/// </summary>
	private void IPhoneXLandscapeLeft()
	{         
		go_HUDInfoBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(157f,-40f);            
		transform.Find("HudPanel/SideButtonPanel").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-217f, -137f);
		roomStorePanelRoot.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
	}

	/// <summary>
	/// LandscapeRight uses different offsets, including a store root shift of -122 on x instead of
	/// 0.
	/// </summary>
	private void IPhoneXLandscapeRight()
	{
		go_HUDInfoBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(97f, -40f);
		transform.Find("HudPanel/SideButtonPanel").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-262f, -137f);
		roomStorePanelRoot.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-122f, 0f);
	} 

	/// <summary>
	/// Only the two landscape orientations move the panels; portrait, face up and the rest keep the
	/// current layout.
	/// </summary>
	private void MyOrientationChangeCode(DeviceOrientation orientation)
	{
		if (orientation == DeviceOrientation.LandscapeLeft)
		{
			IPhoneXLandscapeLeft();
		}
		else if (orientation == DeviceOrientation.LandscapeRight)
		{
			IPhoneXLandscapeRight();
		} 
	}

	private void MyResolutionChangeCode(Vector2 resolution)
	{        
	}  
     
	/// <summary>
	/// The text is written even when hidden, so the label holds the last counts given.
	/// </summary>
	public void ShowFriendActionText(int remainingAction, int totalAction, bool shouldShow = true)
	{
        friendActionText.gameObject.SetActive(shouldShow);
        friendActionText.text = "Remaining actions : " + remainingAction + " / " + totalAction;
    }



    /// <summary>
    /// The store is closed first. The officer is set before the window is activated, and then the
    /// inner panel pops in over 0.4 s.
    /// </summary>
    public void ShowOfficerTrainingWindoow(string officerCode)
    {
        DisableStore();
        trainingOfficerUI.SetCurrentOfficer(officerCode);
        trainingOfficerUI.gameObject.SetActive(true);
        TweenAnimationManager.Instance().PopUpIncoming(trainingOfficerUI.transform.Find("Panel"), 0.4f);
    }

	/// <summary>
	/// The window is only deactivated when the 0.15 s outgoing tween finishes. The panel scale is
	/// then reset to one, so the next opening starts from normal size and not from where the tween
	/// ended.
	/// </summary>
	public void HideOfficerTrainingWindow()
	{
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
        TweenAnimationManager.Instance().ButtonFeedback(trainingOfficerUI.CloseButton, Vector3.one, Vector3.one * 0.8f);
        TweenAnimationManager.Instance().PopUpOutgoing(trainingOfficerUI.transform.Find("Panel"), 0.15f, () => 
        {
            trainingOfficerUI.gameObject.SetActive(false);
            trainingOfficerUI.transform.Find("Panel").localScale = Vector3.one;
        });
	}




}
