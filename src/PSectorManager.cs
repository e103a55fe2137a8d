/*
 * Runs the sector map scene. Start creates one clickable planet per entry in the planet data
 * dictionary and loads each planet's saved state into its PSectorStateMachine. A click is routed
 * by that machine's current state to a locked notice, an engagement prompt, a probe prompt, or,
 * for probed or active planets, a bundle download followed by the away mission selection panel.
 * The selected planet is shared through GlobalVariable.Instance, and Hud's canvas is reconfigured
 * when the panel opens and closes. Update closes the store on taps, ends timed-out matchmaking and
 * moves the temporary planet icon.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;

/// <summary>
/// Reached through Instance(). Most members need Start to have run first, because planetsPanel,
/// allPlanets and the boundary positions are only assigned there.
/// </summary>
public class PSectorManager : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class reads this enum. Clicks are routed by the PSectorStateMachine state
    /// types instead.
    /// </summary>
    public enum SECTOR_STATE_SAVE
    {
        SECTOR_IDLE,
        SECTOR_MISSION_COMPLETE,
        SECTOR_PROBING,
        SECTOR_PROBE_COMPLETE,
        SECTOR_MISSION_ACTIVE,
        SECTOR_OCCUPIED,
        SECTOR_PVP_ACTIVE,
        SECTOR_LOCKED
    }

    /// <summary>
    /// Filled lazily by Instance() and kept for the rest of the object's life.
    /// </summary>
    private static PSectorManager instance;
    public GameObject AwayMissionSelectionPanel;
    public GameObject SectorMap;
    FBNetworkManager netManager;
    /// <summary>
    /// Starts true but OnEnable sets it to false, so it is false whenever this component is
    /// enabled.
    /// </summary>
    public static bool isOnlineBattleMode = true;
    public Text pvpModeText;
    public Text planetTitleText, planetStoryText, planetObjectiveText,
        planetSelectionText, missionCountText, missionBrieftext;
    public UnityEngine.UI.Image planetImage, planetOriginalImage;
    [HideInInspector]
    public GameObject planetClicked;
    public GameObject go_PlanetObjective;
    public GameObject panBoundaryObj;
    public GameObject planetsPanel;
    public GameObject awaymissionMapCheat, awaymissionMapContentCheat, awayMissionCheatButton;
    GameObject planetIcon;

    /// <summary>
    /// Assigned in Start from the children of the Boundary object under SectorMap.
    /// </summary>
    GameObject topLeftObj, topRightObj, bottomLeftObj, bottomRightObj;
    Vector3 topLeftPos, topRightPos, bottomLeftPos, bottomRightPos;
    /// <summary>
    /// Set by movePlanetToOriginalPos. When moveIcon sees it on arrival, the icon's trip was the
    /// return trip, so the original image and the planet buttons are restored.
    /// </summary>
    public bool animationEnded;
    /// <summary>
    /// Time.time when the current icon flight began. moveIcon uses it to work out how far the icon
    /// should have travelled.
    /// </summary>
    private float startTime;
    /// <summary>
    /// Straight-line distance of the current icon flight, fixed when the flight starts and used as
    /// the divisor in moveIcon.
    /// </summary>
    private float journeyLength;
    /// <summary>
    /// Flight target, with z forced to 0.
    /// </summary>
    private Vector3 destPos;
    public Text riftLockedText;
    /// <summary>
    /// Read in Start from the master value "leveltogetallslot".
    /// </summary>
    public int minMaptoPlayForAllSLot;
    /// <summary>
    /// One entry per planet created in Start, in creation order. UnlockPlanet searches this list.
    /// </summary>
    private List<PSectorStateMachine> allPlanets;
    /// <summary>
    /// Polled every frame by PlayCutSceneBeforeGoingToMission. Only code outside this class sets it
    /// to true.
    /// </summary>
    public bool isCutSceneCompleted;
    [HideInInspector]
    public GameObject cutSceneObj;
    /// <summary>
    /// While true, OnClickPlanetIcon ignores clicks.
    /// </summary>
    public bool isPanningSystemView;
    /// <summary>
    /// Travel speed in position units per second, used in the moveIcon fraction.
    /// </summary>
    float speed = 50.0F;
    /// <summary>
    /// True only while PlaySequenceAnimationBeforeAction is between its start and the point where
    /// input comes back.
    /// </summary>
    public bool isProbing;
    public bool isProbePoupOkClicked;
    /// <summary>
    /// Created by OnRiftButtonClickUNET. Update polls it and CancelSearch clears it.
    /// </summary>
    public Timer searchTimer;
    /// <summary>
    /// Static, so it outlives this scene object. showCheatPanel sets it and this class never resets
    /// it.
    /// </summary>
    public static bool isFromCheatButton;
    public List<string> selectedOfficers = new List<string>();
    /// <summary>
    /// Cached by ShowPopUpMsg so that DisablePopUpMsg, called later by Invoke, can hide the same
    /// object.
    /// </summary>
    GameObject popupMsg;

    /// <summary>
    /// Clones of go_PlanetObjective from the last fill of the selection panel, kept so the next
    /// fill can destroy them.
    /// </summary>
    List<GameObject> objectiveGameObjectList = new List<GameObject>();

    public string AM_CHEAT_MAP_NAME = string.Empty;

    /// <summary>
    /// GameObject.Find runs only while the cache is empty. It needs an active object named "Canvas"
    /// that carries this component, otherwise the GetComponent call fails.
    /// </summary>
    public static PSectorManager Instance()
    {
        if (instance == null)
        {
            instance = GameObject.Find("Canvas").GetComponent<PSectorManager>();
        }
        return instance;
    }

    public void OnAwayMissionSelectionPanelOpen(bool isOpen) {
		// Opening switches the Hud canvas to camera space on "Main CameraFG" with sort order 0 and
		// hides the map. Closing returns it to overlay mode with sort order 30001 and shows the
		// map again.
		if (isOpen)
		{			
			// Opens the store on tab 1 together with the mission panel.
			Hud.Instance().ShowStore(1);
			
			Hud.Instance().GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
			Hud.Instance().GetComponent<Canvas>().worldCamera = GameObject.Find("Main CameraFG").GetComponent<Camera>();
			Hud.Instance().GetComponent<Canvas>().sortingOrder = 0;
			Hud.Instance().GetComponent<Canvas>().sortingLayerName = "Default";
			Hud.Instance().transform.Find("BlackBG").gameObject.SetActive(true);
			SectorMap.SetActive(false);
			// A new delegate with the same target and method compares equal to an earlier one, so
			// this can match a DisableStore entry added elsewhere.
			ExitTheGame.Instance().RemoveActionFromList(new System.Action(Hud.Instance().DisableStore));
		}
		else
		{

			Hud.Instance().GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			// A large sort order keeps the overlay Hud drawn above other overlay canvases.
			Hud.Instance().GetComponent<Canvas>().sortingOrder = 30001;
			Hud.Instance().BlackOutBackground(false);
			SectorMap.SetActive(true);
		}
	}

	/// <summary>
	/// Plays the close sound, hides the panel, then restores the Hud and map through the open
	/// handler with false.
	/// </summary>
	public void OnAwayMissionSelectionPanelClose()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1, false);
		AwayMissionSelectionPanel.SetActive(false);
		OnAwayMissionSelectionPanelOpen(false);
	}

    /// <summary>
    /// Turns off the back button and the Hud canvas and shows the cut-scene with the selected
    /// planet's "&lt;code&gt;_planet" sprite. It then waits frame by frame for isCutSceneCompleted.
    /// After that it unloads this scene object, shows loading, destroys the cut-scene and loads the
    /// AwayMission scene. The back button flag is not restored here.
    /// </summary>
    public IEnumerator PlayCutSceneBeforeGoingToMission() {
        ExitTheGame.Instance().isBackButtonEnable = false;
        Hud.Instance().BringPanelAhead(false);
        // Cleared before waiting so that a true value left from an earlier run cannot skip the
        // wait.
        isCutSceneCompleted = false;
        Hud.Instance().GetComponent<Canvas>().enabled = false;
        cutSceneObj = Instantiate(Resources.Load("Prefabs/AwayMission/AwayMissionCutScenePrefab")) as GameObject;
        cutSceneObj.transform.Find("WarpCanvas/Panel/Warp/Planet").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(GlobalVariable.Instance.planetCodeSelected + "_planet");
        // Yields one frame per pass, so the wait has no timeout.
        while (!isCutSceneCompleted) {
            yield return null;
        }
        MainDriver.Instance().Unload(Instance().gameObject, false, true, 3.0f);
        MainDriver.Instance().enableLoading(true, true);
        Destroy(cutSceneObj);
        MainDriver.Instance().LoadSceneByName(Const.SCENE.AwayMission.ToString());
        // The Hud canvas is turned back on only after the scene load request.
        Hud.Instance().GetComponent<Canvas>().enabled = true;
    }

    /// <summary>
    /// Adds an Image and an Animator to RiftButton at runtime, using the "rift_0000" sprite and the
    /// "Rift" controller. The selection panel starts hidden.
    /// </summary>
    void Awake() {
        Hud.Instance().FormatProbeCountAndDisplay();
        AwayMissionSelectionPanel.SetActive(false);
        netManager = FBNetworkManager.Instance;
        GameObject riftButton = SectorMap.transform.Find("RiftButton").gameObject;
        riftButton.AddComponent<UnityEngine.UI.Image>();
        riftButton.GetComponent<UnityEngine.UI.Image>().sprite = ResourceDatabase.Instance().GetSprite("rift_0000");
        riftButton.AddComponent<Animator>().runtimeAnimatorController = ResourceDatabase.Instance().GetAnimatorController("Rift") as RuntimeAnimatorController;
    }

    void OnEnable()
    {
        // Runs before Start on each enable, so offline mode is the default on the sector map.
        isOnlineBattleMode = false;
    }

    /// <summary>
    /// Builds the map. It sets up the HUD buttons, caches the map children, creates planets from
    /// the planet data dictionary, then schedules the tutorial and handles a pending level-up.
    /// </summary>
    void Start() {
        MainDriver.Instance().DelayLoading(2.0f, "Scene Switch to System");
        InitSectorMap();
        GameObject[] addButtonGO = { Hud.Instance().go_SocialButton, Hud.Instance().go_HUDInfoBoxMiddlePanel, Hud.Instance().crewButtonObject };
        // The first array is disabled and the second enabled. go_HUDInfoBoxMiddlePanel is in both,
        // so the later call leaves it enabled.
        Hud.Instance().EnableOrDisableGameobjects(addButtonGO, false);
        GameObject[] removeButtonGO = { Hud.Instance().go_HUDInfoBox, Hud.Instance().go_HUDBottomPanel, Hud.Instance().go_HUDInfoBoxMiddlePanel, Hud.Instance().go_ResourcePanel, Hud.Instance().probeButtonObject };
        Hud.Instance().EnableOrDisableGameobjects(removeButtonGO, true);
        Hud.Instance().go_SideButtonPanel.SetSideButtonsInteractivity(true);
        SoundManager.Instance().stopSound((int)SoundManager.SOUND_ID.LOOP_TUTORIAL_BG);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_SYSTEM, true, false, 1, false);
        // Counts planets in dictionary enumeration order. Dictionary gives no contractual order,
        // so each planet's index follows whatever order the enumeration returns.
        int planetIndex = 0;
        planetsPanel = SectorMap.transform.Find("Planets").gameObject;
        panBoundaryObj = SectorMap.transform.Find("Boundary").gameObject;
        topLeftObj = panBoundaryObj.transform.Find("TopLeft").gameObject;
        topRightObj = panBoundaryObj.transform.Find("TopRight").gameObject;
        bottomLeftObj = panBoundaryObj.transform.Find("BottomLeft").gameObject;
        bottomRightObj = panBoundaryObj.transform.Find("BottomRight").gameObject;
        topLeftPos = topLeftObj.transform.localPosition;
        topRightPos = topRightObj.transform.localPosition;
        bottomLeftPos = bottomLeftObj.transform.localPosition;
        bottomRightPos = bottomRightObj.transform.localPosition;
        riftLockedText = SectorMap.transform.Find("RiftButton/LockedText").GetComponent<Text>();
        SectorMap.transform.Find("RiftButton/StatusText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("PVP_RIFT");
        RiftLockedStatus();
        allPlanets = new List<PSectorStateMachine>();
        Dictionary<string, PlanetDataStruct> planetDataDict = GameInfoController.Instance().GetPlanetDataDict();
        foreach (string planetCode in planetDataDict.Keys) {
            PlanetDataStruct data = planetDataDict[planetCode];
            GameObject planetObject = Instantiate(ResourceDatabase.Instance().GetPrefab("planetPrefab"));
            planetObject.transform.SetParent(planetsPanel.transform);
            planetObject.transform.localScale = Vector3.one;
            // This position is overwritten two lines later by the planet's configured coordinates.
            planetObject.transform.localPosition = Vector3.one;
            planetObject.name = data.code;
            planetObject.transform.localPosition = new Vector3(data.positionX, data.positionY, 0);
            // Each planet code needs a prefab named "<code>_Anim". Renaming the instance to
            // "planetAnim" lets PlayProbeAnimation and setDiscriptionValues find it by path.
            GameObject planetAnim = Instantiate(ResourceDatabase.Instance().GetPrefab(data.code + "_Anim"));
            planetAnim.transform.SetParent(planetObject.transform);
            planetAnim.transform.localScale = Vector3.one;
            planetAnim.transform.localPosition = Vector3.one;
            planetAnim.name = "planetAnim";
            // Moves the animation back one sibling. UI draws later siblings on top, so it ends up
            // under the prefab's last child. For example, if the prefab has 4 children, the new
            // child at index 4 moves to 3.
            int currentIndex = planetAnim.transform.GetSiblingIndex();
            if (currentIndex > 0) {
                planetAnim.transform.SetSiblingIndex(currentIndex - 1);
            }

            PSectorStateMachine sectorStateMachine = planetObject.GetComponent<PSectorStateMachine>();
            sectorStateMachine.planetCode = data.code;
            sectorStateMachine.planetDataStruct = data;
            // Called after planetCode and planetDataStruct are set, because those are the only
            // fields filled at this point.
            PlanetSessionSavedData.Instance().SetPlanetDataToStateMachine(sectorStateMachine);
            // Each planet object is newly instantiated, so this check only stops the same
            // component being listed twice.
            if (!allPlanets.Contains(sectorStateMachine)) {
                allPlanets.Add(sectorStateMachine);
            }
            planetObject.transform.Find("Title").GetComponent<Text>().text = data.label;
            sectorStateMachine.lockedPanelObj = planetObject.transform.Find("Locked Panel").gameObject;
            // The locked overlay is forced to 90x90 with its anchor offset (75, 80), the same for
            // every planet.
            planetObject.transform.Find("Locked Panel").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            sectorStateMachine.lockedPanelObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(75, 80);
            sectorStateMachine.occupiedPanelObj = planetObject.transform.Find("Occupied Panel").gameObject;
            // Both overlays are moved last so they draw above the planet art, with the occupied
            // panel on top.
            sectorStateMachine.lockedPanelObj.transform.SetAsLastSibling();
            sectorStateMachine.occupiedPanelObj.transform.SetAsLastSibling();
            sectorStateMachine.fleetsCountContentObj = planetObject.transform.Find("fleets/Scroll View/Viewport/Content").gameObject;
            sectorStateMachine.unlockType = data.unlocktype;
            sectorStateMachine.unlockValue = data.unlockvalue;
            sectorStateMachine.planetDataStruct = data;
            // Later compared with GlobalVariable.MIN_PLANET_INDEX and Hud.planetIndexMax to decide
            // whether a click is handled.
            sectorStateMachine.planetIndex = planetIndex;
            sectorStateMachine.planetCode = planetObject.name;
            planetIndex++;
            if (planetObject.GetComponent<Button>() != null) {
                // planetObject is declared inside the loop, so each listener captures its own
                // planet.
                planetObject.GetComponent<Button>().onClick.AddListener(() => { OnClickPlanetIcon(planetObject); });
            }
        }
        setSelectionTitleText();
        // Invoked by name after 3 seconds, which gives the scene time to settle.
        Invoke("StartSystemTutorial", 3);
        minMaptoPlayForAllSLot = MVController.Instance().getMasterValueBasedOnKey("leveltogetallslot");
        // The flag is cleared before the check, so a level-up noted during an away mission is
        // handled only once.
        if (Hud.Instance().isLevelUpDuringAwayMission) {
            Hud.Instance().isLevelUpDuringAwayMission = false;
            Hud.Instance().CheckLevelIncrease();
        }
        Hud.Instance().CheckAndEnablePlusImageInhudDilithium();
        pvpModeText.text = LocalizationManager.Instance.GetText("PVP_MODE");
        LocalizationManager.Instance.AddText(pvpModeText, "PVP_MODE");
    }

    /// <summary>
    /// Linear search that stops at the first planet with a matching code. It only sets the unlocked
    /// flag and does not change state. An unknown code does nothing.
    /// </summary>
    public void UnlockPlanet(string planetCode) {
        for (int i = 0; i < allPlanets.Count; i++) {
            if (allPlanets[i].planetCode == planetCode) {
                allPlanets[i].isPlanetUnLocked = true;
                break;
            }
        }
    }

    /// <summary>
    /// Example: at level 4 with MIN_LVL_FOR_PVP 5, the locked text shows the "UNLOCK_LEVEL" text
    /// followed by " 5". At level 5 or above the text is hidden.
    /// </summary>
    public void RiftLockedStatus() {
        if (Hud.Instance()._currentLevel < Hud.Instance().MIN_LVL_FOR_PVP) {
            riftLockedText.gameObject.SetActive(true);
            riftLockedText.text = LocalizationManager.Instance.GetText("UNLOCK_LEVEL") + " " + Hud.Instance().MIN_LVL_FOR_PVP.ToString();
        }
        else {
            riftLockedText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only inside the system scene while "SYSCOMPLETED" is false. With the "NOSYS" cheat
    /// value it marks the three tutorial flags done and shows every button. Otherwise it resumes
    /// from the last completed step. Any status not listed leaves the tutorial as it is.
    /// </summary>
    public void StartSystemTutorial() {
        if (MainDriver.Instance().IsInSystem()) {
            TutorialStateMachine tutManager = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
            if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("SYSCOMPLETED")) {
                if (tutManager.tutorialSYS_CHEAT == "NOSYS") {
                    tutManager.ShowAllButton(true);
                    tutManager.tutorialSessionData.SaveTutorialData("SYSCOMPLETED", true);
                    tutManager.tutorialSessionData.SaveTutorialData("AMCOMPLETED", true);
                    tutManager.tutorialSessionData.SaveTutorialData("AMINTRODONE", true);
                }
                else {
                    string tutorialStatus = MainDriver.Instance()._tutManager.tutorialLastCompletedForSystem;
                    switch (tutorialStatus) {
                        case "SHIPVIEWCOMPLETED":
                        case "FLEETSETUPCOMPLETED":
                        // An empty status also restarts at the introduction.
                        case "":
                            tutManager.ChangeState<TutorialSystemIntroduction>();
                            break;
                        case "SYSTEMINFO":
                            tutManager.ChangeState<TutorialSystemProbe>();
                            break;
                        case "SYSPROBE":
                            tutManager.ChangeState<TutorialSystemAfterProbe>();
                            break;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Start calls this once. Each call adds another listener to the cheat button.
    /// </summary>
    public void InitSectorMap() {
        awayMissionCheatButton.GetComponent<Button>().onClick.AddListener(() => { enableDisableCheat(); });
        AwayMissionSelectionPanel.SetActive(false);
        SectorMap.SetActive(true);
    }

    public void enableDisableCheat() {

    }

    /// <summary>
    /// Reached by Invoke 0.2 seconds after the engage button in planetOccupiedAction. Without ships
    /// or without officers on every ship it shows an alert and returns. Otherwise it starts the bot
    /// match.
    /// </summary>
    public void showEngageYesAction() {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1, false);
        if (STGameManager.Instance().getAvailableShipsforBattle().Count == 0) {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_ENGAGE_FAILURE", "OK");
            return;
        }

        if (!STGameManager.Instance().CheckIfOfficersAssignedToAllShips())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_ASSIGN_OFFICER_REQUEST", "OK");
            return;
        }
        FBOnlineGameplayHandler.Instance().StartBot();
    }

    /// <summary>
    /// Executes when user clicks on planet icon
    /// </summary>
    /// <param name="planetObj">Planet object</param>
    void OnClickPlanetIcon(GameObject planetObj) {
        // Stops a drag of the system view from also counting as a planet tap.
        if (isPanningSystemView) {
            return;
        }

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1, false);

        PSectorStateMachine sectorStateMachine = planetObj.GetComponent<PSectorStateMachine>();

        // A pending progress reward wins over every other action. This needs a status other than
        // -1, completion of at least 1.0 and stage three, all at once.
        if (sectorStateMachine.statusOfProgressReward != -1 && sectorStateMachine.percentageCompleted >= 1.0f && sectorStateMachine.currentProgressStage == PSectorStateMachine.ProgressStage.StageThree) {
            sectorStateMachine.OnClickProgressRewardsButton();
            return;
        }

        PlanetDataStruct data = sectorStateMachine.planetDataStruct;

        // A planet without a map ignores the tap without any message.
        if (data.isMapAvailable == false)
        {
            return;
        }

        Utility.DebugLog("OnClickPlanetIcon... 1");
        if (sectorStateMachine.fleetsCountContentObj != null)
        {
            // Walks the children from last to first and destroys every fleet count entry on the
            // planet.
            for (int transformIndex = sectorStateMachine.fleetsCountContentObj.transform.childCount - 1; transformIndex >= 0; transformIndex--)
            {
                Destroy(sectorStateMachine.fleetsCountContentObj.transform.GetChild(transformIndex).gameObject);
            }
        }
        Utility.DebugLog("OnClickPlanetIcon... 2");
        // These globals are set before the branches below, because the cheat panel and the mission
        // panel read the selected planet from them.
        AwayMissionInfoManager.go_SelectedSector = sectorStateMachine.gameObject;
        GlobalVariable.Instance.g_iCurrentLevel = sectorStateMachine.planetIndex;        
        GlobalVariable.Instance.planetCodeSelected = data.code;
        GlobalVariable.Instance.selectedPlanetName = data.label;
        // The cheat panel replaces normal handling only when both tutorials are done and the cheat
        // is enabled.
        if (MainDriver.Instance().IsSystemTutorialCompleted() && MainDriver.Instance().IsAwayMissionTutorialCompleted() && MainDriver.Instance().IsAwayMissionCheatEnabled()) {
            showCheatPanel();
            return;
        }
        Utility.DebugLog("OnClickPlanetIcon... 3");
        // Planets whose index is outside the range from MIN_PLANET_INDEX to planetIndexMax fall
        // through with no action.
        if (sectorStateMachine.planetIndex >= GlobalVariable.MIN_PLANET_INDEX && sectorStateMachine.planetIndex <= Hud.Instance().planetIndexMax) {
            Utility.DebugLog("OnClickPlanetIcon... 4");
            // Only the first state that matches runs, in the order listed.
            if (sectorStateMachine.IsCurrentState<PSectorLockedState>()) {
                sectorLockedAction(data);
            }
            else if (sectorStateMachine.IsCurrentState<PSectorOccupiedState>()) {
                planetOccupiedAction(sectorStateMachine);
            }
            else if (sectorStateMachine.IsCurrentState<PSectorPVPActiveState>()) {
                planetPVPActiveAction();
            }
            else if (sectorStateMachine.IsCurrentState<PSectorIdleState>()) {
                Utility.DebugLog("OnClickPlanetIcon... 5");
                planetIdleAction(sectorStateMachine);
                Utility.DebugLog("OnClickPlanetIcon... 6");
            }
            else if (sectorStateMachine.IsCurrentState<PSectorProbingState>()) {
                Utility.DebugLog("OnClickPlanetIcon... 7");
                planetProbingAction(sectorStateMachine);
                Utility.DebugLog("OnClickPlanetIcon... 8");
            }
            else if (sectorStateMachine.IsCurrentState<PSectorProbingCompleteState>() || sectorStateMachine.IsCurrentState<PSectorMissionActiveState>()) {
                Utility.DebugLog("OnClickPlanetIcon... 9");
                planetMissionActiveAction(sectorStateMachine);
                Utility.DebugLog("OnClickPlanetIcon... 10");
            }
            else if (sectorStateMachine.IsCurrentState<PSectorMissionCompleteState>()) {
                return;
            }
        }
        Utility.DebugLog("OnClickPlanetIcon... end");
    }

    /// <summary>
    /// Raises both mission counters and moves currentActiveMission to the next entry of
    /// missionMaps. That field is a comma list of entries split on '-', with the part after the
    /// first '-' used as the mission code. Example: "a-M1,b-M2" with M1 active finds index 0, steps
    /// to 1 and stores "M2". A mission that is not found leaves the index at 0, so the second entry
    /// becomes active.
    /// </summary>
    public void MapCompleteCheat() {
        PlanetSessionData planetSession = PlanetSessionSavedData.Instance().getPlanetData(GlobalVariable.Instance.planetCodeSelected);
        planetSession.missionNumber++;
        planetSession.missionNumberAnalytics++;
        PlanetDataStruct planetData = GameInfoController.Instance().GetPlanetDataDict()[GlobalVariable.Instance.planetCodeSelected];
        string[] missions = planetData.missionMaps.Split(',');
        int nextIndex = 0;
        for (int i = 0; i < missions.Length; i++) {
            if (planetSession.currentActiveMission == missions[i].Split('-')[1]) {
                nextIndex = i;
                break;
            }
        }

        nextIndex++;
        planetSession.currentActiveMission = missions[nextIndex].Split('-')[1];
        PlanetSessionSavedData.Instance().UpdatePlanetData(planetSession);
    }

    //Action is called when user clicks on locked planet icon
    void sectorLockedAction(PlanetDataStruct pd) {
        // unlocktype 1 uses rank point wording. Any other value uses the general "YOU_NEED_REACH"
        // wording. Both messages include unlockvalue.
        string popupMsg = LocalizationManager.Instance.GetText("YOU_NEED_REACH") + " " + pd.unlockvalue + " " + LocalizationManager.Instance.GetText("AM_PLANET_UNLOCK");
        if (pd.unlocktype == 1)
        {
            popupMsg = LocalizationManager.Instance.GetText("AM_PLANET_RANKNEEDED") + " " + pd.unlockvalue + " " + LocalizationManager.Instance.GetText("RANK_POINTS") + " " + LocalizationManager.Instance.GetText("AM_PLANET_UNLOCK");
        }
        PopUp.Instance().CreatePopUp(1, "ALERT_TITLE", popupMsg, "Ok", string.Empty, string.Empty);

        GameObject popupGo = PopUp.Instance()._popupObject;
        Button okButton = popupGo.transform.Find("Panel/Button1").GetComponent<Button>();
        // RemoveAllListeners removes only listeners added from code, not ones set in the
        // Inspector, so the popup's persistent handlers still run.
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() => {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1, false);
            TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
            PopUp.Instance().Destroy();
        });

        Button cancelButton = popupGo.transform.Find("Panel/Button2").GetComponent<Button>();
        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(() => {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1, false);
            TweenAnimationManager.Instance().ButtonFeedback(cancelButton.transform, Vector3.one, Vector3.one * 0.8f);
            PopUp.Instance().Destroy();
        });
        PopUp.Instance().negativeActionButton = cancelButton;
    }

    /// <summary>
    /// The engage button closes the popup and sets the planet to the PVP active state. It then
    /// calls showEngageYesAction by name after 0.2 seconds. The state change happens before the
    /// ship and officer checks, so it stays even if they fail.
    /// </summary>
    void planetOccupiedAction(PSectorStateMachine sectorStateMachine) {
        PopUp.Instance().CreatePopUp(2, "ALERT_TITLE", LocalizationManager.Instance.GetText("ENEMY_FLEETS_SURRONDED"), "ENGAGE", "CANCEL", string.Empty);
        GameObject popupGo = PopUp.Instance()._popupObject;
        Button okButton = popupGo.transform.Find("Panel/Button1").GetComponent<Button>();
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() => {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1, false);
            TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
            PopUp.Instance().Destroy();
            sectorStateMachine.ChangeState<PSectorPVPActiveState>();
            Invoke("showEngageYesAction", 0.2f);
        });

        Button cancelButton = popupGo.transform.Find("Panel/Button2").GetComponent<Button>();
        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(() => {
            TweenAnimationManager.Instance().ButtonFeedback(cancelButton.transform, Vector3.one, Vector3.one * 0.8f);
            PopUp.Instance().Destroy();
        });
        PopUp.Instance().negativeActionButton = cancelButton;
    }

    /// <summary>
    /// Runs the same checks as showEngageYesAction but uses the "AM_START_FAILURE" key when no
    /// ships are available.
    /// </summary>
    void planetPVPActiveAction() {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1, false);
        if (STGameManager.Instance().getAvailableShipsforBattle().Count == 0)
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_START_FAILURE", "OK");
            return;
        }

        if (!STGameManager.Instance().CheckIfOfficersAssignedToAllShips())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_ASSIGN_OFFICER_REQUEST", "OK");
            return;
        }
        FBOnlineGameplayHandler.Instance().StartBot();
    }

    /// <summary>
    /// Action when user clicks on idle state planet
    /// </summary>
    /// <param name="sectorStateMachine"></param>
    void planetIdleAction(PSectorStateMachine sectorStateMachine) {
        Utility.DebugLog("planetIdleAction... Start");
        // Until the away mission tutorial is done, only the planet with code "o74" can be probed.
        if (sectorStateMachine.planetCode != "o74" && !MainDriver.Instance().IsAwayMissionTutorialCompleted())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "COMPLETE_AM_TUTORIAL_FIRST", "OK");
            return;
        }
        // Without probes, the speed-up popup is shown for this planet's label. Otherwise the probe
        // prompt opens unless a probing popup is already open. The braceless if belongs to the
        // else.
        if (Hud.Instance()._probeCount < 1) {
            Hud.Instance()._planetNameEvent = sectorStateMachine.label;
            Hud.Instance().SpeedUpProbeGenerationPopUp();
        }
        else 
        if (!ProbingPopUp.isProbingPopUpActive)
            probePopup(sectorStateMachine);   
        Utility.DebugLog("planetIdleAction... End");
    }

    void planetProbingAction(PSectorStateMachine sectorStateMachine) {

        // A probing planet opens the instant probe popup. It is parented to the planet's root
        // canvas at its origin, and worldPositionStays is false so local values are used.
        if (!ProbingPopUp.isProbingPopUpActive)
        {
            GameObject popUp = Instantiate(Resources.Load("Prefabs/System/InstantProbePopUp") as GameObject);
            popUp.transform.SetParent(sectorStateMachine.transform.root, false);
            popUp.transform.localPosition = Vector3.zero;
            popUp.transform.localScale = Vector3.one;
            popUp.GetComponent<ProbingPopUp>().SetData(10, sectorStateMachine);
        }
    }

    /// <summary>
    /// Disables raycasting on this canvas and the Hud so no clicks land during the sequence. When a
    /// probe is deducted it floats a "-1" label over the planet for 0.4 + 0.7 seconds. A found
    /// probing animation then plays for 2.5 seconds before input returns and callBack runs.
    /// </summary>
    IEnumerator PlaySequenceAnimationBeforeAction(Action<PSectorStateMachine> callBack, PSectorStateMachine sectorStateMachine, bool isDeductingProbe) {

        Transform deductProbeobj = Hud.Instance().transform.Find("ProbeUpdate");
        GetComponent<GraphicRaycaster>().enabled = false;
        Hud.Instance().GetComponent<GraphicRaycaster>().enabled = false;
        isProbing = true;
        if (isDeductingProbe) {
            if (deductProbeobj != null) {
                yield return new WaitForSeconds(0.4f);
                deductProbeobj.gameObject.SetActive(true);
                deductProbeobj.GetComponentInChildren<Text>().text = "-1 " + LocalizationManager.Instance.GetText("UI_PROBE");
                GameObject camObject = GameObject.Find("Main CameraFG");
                if (camObject != null) {
                    // Converts the planet's world position to screen pixels so the label appears
                    // over the planet on the Hud.
                    deductProbeobj.transform.position = camObject.GetComponent<Camera>().WorldToScreenPoint(sectorStateMachine.transform.position);
                }
                else {
                    deductProbeobj.transform.position = Vector3.zero;
                }

                Vector3 movPos = deductProbeobj.transform.position;
                // The label rises 30.5 units over 0.6 seconds while fading, and the 0.7 second
                // wait covers that movement.
                movPos.y += 30.5f;
                TweenAnimationManager.Instance().FadeTextOutAnimation(0.2f, deductProbeobj.transform, 0.4f);
                TweenAnimationManager.Instance().MoveObjectToTarget(deductProbeobj.transform, movPos, 0.6f);
            }
            yield return new WaitForSeconds(0.7f);
        }
        // Resets the label's alpha and hides it so the next deduction starts from a visible label.
        Color objColor = deductProbeobj.GetComponentInChildren<Text>().color;
        objColor.a = 255;
        deductProbeobj.GetComponentInChildren<Text>().color = objColor;
        deductProbeobj.gameObject.SetActive(false);

        // If the prefab does not load, the animation and its 2.5 second wait are skipped and the
        // callback runs right away.
        GameObject probingAnimationPrefab = Resources.Load("Prefabs/System/ProbingPlanetAnimation") as GameObject;

        if (probingAnimationPrefab != null)
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_PROBING, false, false, 1, false);
            probingAnimationPrefab = Instantiate(probingAnimationPrefab, Hud.Instance().transform);
            Sprite spriteImage = ResourceDatabase.Instance().GetSprite(GlobalVariable.Instance.planetCodeSelected + "_planet");
            probingAnimationPrefab.transform.Find("PlanetImage").GetComponent<Image>().sprite = spriteImage;
            string planetName = sectorStateMachine.label;
            probingAnimationPrefab.transform.Find("PlanetName").GetComponent<Text>().text = planetName;
            Text probingText = probingAnimationPrefab.transform.Find("ProbingText").GetComponent<Text>();
            probingText.text = LocalizationManager.Instance.GetNameWithKey("PROBING_TEXT");
            TweenAnimationManager.Instance().AdElipcesToText(probingText);
            yield return new WaitForSeconds(2.5f);
        }
        // Input comes back before the callback, so popups opened by OnClickProbeButton can be
        // clicked.
        GetComponent<GraphicRaycaster>().enabled = true;
        Hud.Instance().GetComponent<GraphicRaycaster>().enabled = true;
        isProbing = false;
        if (probingAnimationPrefab != null)
        {
            Destroy(probingAnimationPrefab);
        }
        callBack(sectorStateMachine);
    }

    /// <summary>
    /// Checks two bundles, "&lt;code&gt; Common" and "&lt;code&gt;". If both are downloaded the
    /// panel opens at once. Otherwise it needs an internet connection and no download already
    /// running, then downloads only the missing names and opens the panel in the completion
    /// callback.
    /// </summary>
    public void planetMissionActiveAction(PSectorStateMachine sectorStateMachine) {
        string[] mapNameToDown = new string[] { sectorStateMachine.planetCode + " Common", sectorStateMachine.planetCode };
        List<string> mapsNameListToDownload = new List<string>();
        for (int i = 0; i < mapNameToDown.Length; i++)
        {
            StructBundle bundle = MainDriver.Instance()._downloadManager.GetBundleLink(mapNameToDown[i]);
            bool isBundleDownoaded = MainDriver.Instance()._downloadManager.IsBundleDownloaded(bundle.bundleName);
            if (!isBundleDownoaded)
            {
                mapsNameListToDownload.Add(mapNameToDown[i]);
            }
        }

        if (mapsNameListToDownload.Count > 0)
        {
            if (!Utility.IsInternetAvailable())
            {
                string message = "Check your internet connection. One/More file(s) are missing to enter into mission";
                ShowPopUpMsg(message, Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
                return;
            }

            if (!MainDriver.Instance().downloadStarted)
            {
                // Resets MainDriver's download progress counters before the download coroutines
                // start.
                MainDriver.Instance()._iAssetStartTime = (int)Time.time;
                MainDriver.Instance()._iLastBundleLoadedIndex = -1;
                MainDriver.Instance()._iCurrentBundleIndex = 0;
                MainDriver.Instance().EnableDownloadLoading(true);
                StartCoroutine(MainDriver.Instance().DownloadBundlesData(mapsNameListToDownload, () => {
                    LoadPlanetMissionPopup(sectorStateMachine);
                }));
                // The completion check runs alongside the download with no callback of its own.
                // The panel is opened only by the download callback.
                StartCoroutine(MainDriver.Instance().CheckDownloadComplete(null));
            }
            else
            {
                PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "It seems some of the assets are downloading. please wait...", "COMMON_OK");
            }
        }
        else
        {
            LoadPlanetMissionPopup(sectorStateMachine);
        }
    }

    /// <summary>
    /// Starts the looped mission music, hides the download overlay and opens the selection panel.
    /// It then refreshes the officer slots and mission text. The officer store is refreshed only if
    /// it is open.
    /// </summary>
    private void LoadPlanetMissionPopup(PSectorStateMachine sectorStateMachine)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_ENGAGE_MISSION_MUSIC, true, false, 1, false);
        MainDriver.Instance().EnableDownloadLoading(false);
        AwayMissionSelectionPanel.SetActive(true);
        OnAwayMissionSelectionPanelOpen(true);
        AwayMissionSelectionPanel.GetComponent<AwayMissionInfoManager>().UpdateOfficerSlots();
        setDiscriptionValues(sectorStateMachine);
        if (RoomStore.Instance.isStoreOpened)
        {
            Hud.Instance().RefreshOfficerStore(true);
        }
    }

    /// <summary>
    /// Show Probe popup for idle planet
    /// </summary>
    /// <param name="sectorStateMachine"></param>
    public void probePopup(PSectorStateMachine sectorStateMachine) {
        Utility.DebugLog("probePopup... Start");
        // A null machine shows the probe limitation message, and a planet that is not idle shows
        // the already-probed message. No popup opens in either case.
        if (sectorStateMachine == null)
        {
            Hud.Instance().ShowPopUpMsg("SYS_PROBE_LIMITATION", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
            return;
        }
        if (!sectorStateMachine.IsCurrentState<PSectorIdleState>()) {
            Hud.Instance().ShowPopUpMsg("SYS_PROBE_ALREADY", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_WARNING);
            return;
        }

        PopUp.Instance().CreatePopUp(2, LocalizationManager.Instance.GetText("ALERT_TITLE"), LocalizationManager.Instance.GetText("SYS_PROBE_ALERT") + " " + sectorStateMachine.label + " " + LocalizationManager.Instance.GetText("SYS_PROBE_NEWMISSION") + "?", "Yes", "No", string.Empty);
        Button yesButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(() => {
            TweenAnimationManager.Instance().ButtonFeedback(yesButton.transform, Vector3.one, Vector3.one * 0.8f);
            PopUp.Instance().Destroy();
            // Yes starts the sequence with probe deduction, and it calls OnClickProbeButton when
            // the sequence finishes.
            StartCoroutine(PlaySequenceAnimationBeforeAction(OnClickProbeButton, sectorStateMachine, true));
            if (!MainDriver.Instance().IsAwayMissionTutorialCompleted()) {
                // The tutorial analytics event fires only while no tutorial map has been finished.
                if (int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString()) == 0) {
                    STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.AM_TUT_5);
                }
            }
        }
        );

        Button noButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(() => {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1, false);
            TweenAnimationManager.Instance().ButtonFeedback(noButton.transform, Vector3.one, Vector3.one * 0.8f);
            PopUp.Instance().Destroy();
        });
        PopUp.Instance().negativeActionButton = noButton;
        Utility.DebugLog("probePopup... End");
    }

    /// <summary>
    /// Checks the probe count again, because time passes during the animation. On success the
    /// planet goes straight to the probe-complete state, one probe is used, the HUD is updated, and
    /// quests and achievements are checked.
    /// </summary>
    public void OnClickProbeButton(PSectorStateMachine sectorMachine) {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1, false);
        PopUp.Instance().Destroy();
        if (Hud.Instance()._probeCount > 0) {
            isProbePoupOkClicked = true;
            sectorMachine.ChangeState<PSectorProbingCompleteState>();
            Hud.Instance().DecreaseProbeCount();
            Hud.Instance().UpdateHUDData();
            QuestManager.Instance().checkProbeSystem(sectorMachine);
            AchievementManager.Instance().CheckProbeSystemAchievement();

            Hud.Instance().COUNTER_SYSTEM = 0;

            if (!MainDriver.Instance().IsAwayMissionTutorialCompleted()) {
                // One finished tutorial map logs MISSION2_TUT_1 and two log MISSION3_TUT_1, each
                // with the current level. Any other count logs nothing.
                int mapCompleted = int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString());
                Dictionary<string, object> dict;
                if (mapCompleted == 1) {
                    Utility.DebugLog("Tutorial: Triggered MISSION2_TUT_1");
                    dict = new Dictionary<string, object>(){
                {"Current_level",Hud.Instance()._currentLevel}
            };
                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.MISSION2_TUT_1, dict);
                }
                else if (mapCompleted == 2) {
                    Utility.DebugLog("Tutorial: Triggered MISSION3_TUT_1");
                    dict = new Dictionary<string, object>(){
                {"Current_level",Hud.Instance()._currentLevel}
            };
                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.MISSION3_TUT_1, dict);
                }
            }
        }
        else {
            // This popup text is a literal sentence rather than a localization key.
            PopUp.Instance().CreatePopUp(1, "ALERT_TITLE", "Not enough probes. Please generate more to explore system.", "OK", string.Empty, string.Empty);
            GameObject popupGo = PopUp.Instance()._popupObject;
            Button okButton = popupGo.transform.Find("Panel/Button1").GetComponent<Button>();
            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(() => {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1, false);
                TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
                PopUp.Instance().Destroy();
            });
        }
    }

    /// <summary>
    /// Needs the child named "planetAnim" created in Start, and fires that child's "probe" animator
    /// trigger.
    /// </summary>
    public void PlayProbeAnimation(GameObject planetGo) {
        GameObject animationGo = planetGo.transform.Find("planetAnim").gameObject;
        animationGo.GetComponent<Animator>().SetTrigger("probe");
    }

    public void OnRiftButtonClickUNET() {
        // FleetBattleUIManager.FindMatch, on the rift before this, opened the search or refused it.
        if (!FleetBattleUIManager.Instance().searchingPanel.activeSelf) return;
        // Both checks must pass before the search panel, the timer and the network request start.
        if (STGameManager.Instance().getAvailableShipsforBattle().Count == 0)
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_START_FAILURE", "OK");
            return;
        }

        if (!STGameManager.Instance().CheckIfOfficersAssignedToAllShips())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_ASSIGN_OFFICER_REQUEST", "OK");
            return;
        }
        searchTimer = new Timer(30, 1);
        FleetBattleUIManager.Instance().searchingPanel.SetActive(true);
        // A listener is added on every successful call.
        FleetBattleUIManager.Instance().searchingCancelButton.onClick.AddListener(() => { CancelSearch(); });
        if (netManager != null) {
            netManager.OnFindMatchClicked();
        }
    }

    /// <summary>
    /// Can be called with no timer running. It still disconnects and hides the searching panel.
    /// </summary>
    public void CancelSearch() {
        if (searchTimer != null) {
            searchTimer.Destroy();
            searchTimer = null;
        }
        FBNetworkManager.Instance.Disconnect();
        FleetBattleUIManager.Instance().searchingPanel.SetActive(false);
    }

    public void OnOnlineModeBalltButtonClicked() {
        
    }

    /// <summary>
    /// Fills the selection panel from the saved session for
    /// GlobalVariable.Instance.planetCodeSelected and from the current mission data. The planet
    /// passed in is used only for its "planetAnim" image.
    /// </summary>
    public void setDiscriptionValues(PSectorStateMachine sectorStateMachine) {
        List<ObjectiveData> objectivesList = new List<ObjectiveData>();
        PlanetSessionData planetSessionData = PlanetSessionSavedData.Instance().getPlanetData(GlobalVariable.Instance.planetCodeSelected);
        AwayMissionMapStruct missionData = GlobalVariable.Instance.GetCurrentPlanetData();
        
        for (int objectiveIndex = 0; objectiveIndex < missionData.objectivesList.Count; objectiveIndex++)
        {
            ObjectiveData objectivedata = new ObjectiveData(missionData.objectivesList[objectiveIndex]);
            objectivesList.Add(objectivedata);
        }
        
        planetTitleText.text = planetSessionData.label;
        // Scrolls the story back to the top for each new planet.
        AwayMissionSelectionPanel.transform.Find("AwayMission/Story/Scroll View/Viewport/Content").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        planetStoryText.text = LocalizationManager.Instance.GetText(missionData.missionDescription);
        LocalizationManager.Instance.AddText(planetStoryText,missionData.missionDescription);
        missionBrieftext.text = LocalizationManager.Instance.GetText("MISSION_BRIEF");

        StringBuilder objectivesString = new StringBuilder();
        // Old objective clones are replaced only when the new mission has objectives. With none,
        // the previous clones stay.
        if (objectivesList.Count > 0)
        {
            for(int count=0; count < objectiveGameObjectList.Count; count++)
            {
                Destroy(objectiveGameObjectList[count]);
            }
            objectiveGameObjectList.Clear();
            for (int index = 0; index < objectivesList.Count; index++)
            {
                // The template go_PlanetObjective stays in place. Clones are added under its
                // parent and tracked for the next refill.
                GameObject go = Instantiate(go_PlanetObjective) as GameObject;
                objectiveGameObjectList.Add(go);
                go.SetActive(true);
                go.transform.SetParent(go_PlanetObjective.transform.parent.transform, false);
                Text objectiveText = go.transform.Find("Text").GetComponent<Text>();
                objectiveText.text = LocalizationManager.Instance.GetText(objectivesList[index].description);
            }
        }


        int missionToPlay = 0;

        // With missionToPlay 0 this gives the "MISSION" text followed by " 001".
        missionCountText.text = LocalizationManager.Instance.GetText("MISSION") + " 00" + (missionToPlay + 1);
        // Kept so that createPlanetIconForAnimation and moveIcon can hide and show the planet's
        // own image.
        planetOriginalImage = sectorStateMachine.gameObject.transform.Find("planetAnim").GetComponent<UnityEngine.UI.Image>();
        planetImage.sprite = ResourceDatabase.Instance().GetSprite(planetSessionData.code + "_planet");
        planetImage.SetNativeSize();
        // Shown at four times its native size. loadCheatMap uses twice.
        planetImage.transform.localScale = Vector3.one * 4;
    }

    public void setSelectionTitleText() {
        planetSelectionText.text = string.Empty;
    }

    // Update is called once per frame
    void Update() {
        // A tap closes the store only when the mission panel is closed and STGameManager allows
        // touch. It also records the planets panel position and the pointer offset at press time.
        if (Input.GetMouseButtonDown(0)) {
            if (Hud.Instance().roomStorePanel.activeInHierarchy && !AwayMissionSelectionPanel.activeInHierarchy && STGameManager.Instance().CanAllowTouch()) {
                Hud.Instance().DisableStore();
            }
            mouseDown = true;

            startPos = planetsPanel.transform.GetComponent<RectTransform>().localPosition;
            offset = Input.mousePosition - startPos;
        }

        if (Input.GetMouseButtonUp(0)) {
            mouseDown = false;
        }

        if (searchTimer != null)
        {
            if (searchTimer.isTimerCompleted)
            {
                searchTimer.Destroy();
                searchTimer = null;
                CancelSearch();
                PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "PVP_NO_OPPONET", "OK");
            }
        }
        // Runs every frame. It returns at once when there is no icon.
        moveIcon();
    }
    private Vector3 startPos;
    private Vector3 offset;
    private bool mouseDown;

    /// <summary>
    /// Saves planet session data before the asynchronous ShipView load, with the loading screen and
    /// hint shown.
    /// </summary>
    public void OnClickShipViewButton(){
        MainDriver.Instance().sceneLoading = Const.SCENE.ShipView.ToString();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1, false);
        PlanetSessionSavedData.Instance().saveData();
        MainDriver.Instance().enableLoading(true, true);
        Hud.Instance().enableCommonHudCanvas(true);
        MainDriver.Instance().setLoadingHint(2);
        SceneManager.LoadSceneAsync(Const.SCENE.ShipView.ToString());
    }

    /// <summary>
    /// Replaces any current icon and disables every planet button while it flies. It hides both
    /// planet images and creates a new Image with the panel sprite at the source's world position,
    /// scaled by 2. It then records the start time and the distance to the target.
    /// </summary>
    public void createPlanetIconForAnimation(GameObject planetObj, Vector3 destinationPos) {
        if (planetIcon != null) {
            Destroy(planetIcon);
        }
        enableAllButtons(false);
        planetImage.enabled = false;
        planetOriginalImage.enabled = false;
        planetIcon = new GameObject("planetIcon");
        planetIcon.transform.SetParent(transform);
        planetIcon.AddComponent<Image>().sprite = planetImage.sprite;
        Vector3 currPos = planetObj.transform.position;
        planetIcon.transform.position = currPos;
        planetIcon.GetComponent<Image>().SetNativeSize();
        planetIcon.transform.localScale = Vector3.one * 2;

        startTime = Time.time;
        destPos = new Vector3(destinationPos.x, destinationPos.y, 0);
        Vector3 currPos1 = planetIcon.transform.position;
        journeyLength = Vector3.Distance(currPos1, destPos);
    }

    /// <summary>
    /// Each frame the fraction is (Time.time - startTime) * 50 / journeyLength, lerped from the
    /// icon's current position. Example: for a 500-unit trip, after 1 second the fraction is 0.1.
    /// Lerp clamps it at 1, so by 10 seconds the icon lands. A trip shorter than 0.01 skips
    /// movement and ends on the first frame.
    /// </summary>
    void moveIcon() {
        if (planetIcon != null) {
            if (Vector3.Distance(planetIcon.transform.position, destPos) >= 0.01f) {
                float distCovered = (Time.time - startTime) * speed;
                float fracJourney = distCovered / journeyLength;
                planetIcon.transform.position = Vector3.Lerp(planetIcon.transform.position, destPos, fracJourney);
            }
            else {
                // On arrival the icon is removed and the panel image is shown. Buttons and the
                // planet's own image come back only after the return trip that
                // movePlanetToOriginalPos starts.
                Destroy(planetIcon);
                planetImage.enabled = true;
                if (animationEnded) {
                    planetOriginalImage.enabled = true;
                    planetClicked = null;
                    animationEnded = false;
                    enableAllButtons(true);
                }
            }
        }
    }

    /// <summary>
    /// Needs planetClicked to be set. It flies the panel image's sprite back to that planet's
    /// position.
    /// </summary>
    public void movePlanetToOriginalPos() {
        animationEnded = true;
        Vector3 backPos = planetClicked.transform.position;
        createPlanetIconForAnimation(planetImage.gameObject, backPos);
    }

    /// <summary>
    /// Sets interactable on every child of planetsPanel, each of which needs a Button.
    /// </summary>
    void enableAllButtons(bool status) {
        for (int index = 0; index < planetsPanel.transform.childCount; index++) {
            planetsPanel.transform.GetChild(index).GetComponent<Button>().interactable = status;
        }
    }

    public void OnCheatPanelBackButton() {
        awayMissionCheatButton.SetActive(false);
    }

    /// <summary>
    /// When bEnableCHeat is set it saves the planet data first. It then rebuilds one button per
    /// missionMaps entry, labelled with the mission code and label, with its objectives listed
    /// below. A click passes the whole entry string to loadCheatMap.
    /// </summary>
    public void showCheatPanel() {
        if (Hud.Instance().bEnableCHeat) {
            PlanetSessionSavedData.Instance().SavePlanetData(GlobalVariable.Instance.planetCodeSelected);
        }
        PlanetDataStruct planetData = GameInfoController.Instance().GetPlanetDataDict()[GlobalVariable.Instance.planetCodeSelected];
        string[] missions = planetData.missionMaps.Split(',');
        if (missions.Length == 0) {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "AM_NO_MAP_IN_SK", "OK");
            return;
        }
        awaymissionMapCheat.SetActive(true);
        isFromCheatButton = true;
        for (int transformIndex = awaymissionMapContentCheat.transform.childCount - 1; transformIndex >= 0; transformIndex--) {
            Destroy(awaymissionMapContentCheat.transform.GetChild(transformIndex).gameObject);
        }

        for (int i = 0; i < missions.Length; i++) {
            string[] missionString = missions[i].Split('-');
            // The part after the first '-' must be a key in the away mission dictionary.
            AwayMissionMapStruct amStruct = GameInfoController.Instance().GetAwayMissionDataDict()[missionString[1]];
            GameObject obj = Instantiate(Resources.Load("Prefabs/AwayMission/MapCheatButton")) as GameObject;
            obj.name = missions[i];
            obj.transform.Find("Text").GetComponent<Text>().text = amStruct.code + "-" + amStruct.label;
            obj.transform.Find("Text").GetComponent<Text>().color = Color.black;
            obj.GetComponent<Button>().onClick.RemoveAllListeners();
            // obj is declared inside the loop, so each button loads its own entry.
            obj.GetComponent<Button>().onClick.AddListener(() => { loadCheatMap(obj.name); });
            obj.transform.SetParent(awaymissionMapContentCheat.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.one;
            StringBuilder objectiveString = new StringBuilder();
            for (int j = 0; j < amStruct.objectivesList.Count; j++)
            {
                ObjectiveData objectiveData = new ObjectiveData(amStruct.objectivesList[j]);
                objectiveString.Append("- ");
                objectiveString.Append(LocalizationManager.Instance.GetText(objectiveData.description));
                objectiveString.AppendLine();
            }
            // Removes the last character of the last AppendLine, so the list does not end with an
            // extra line.
            objectiveString.Remove(objectiveString.Length - 1, 1);
            obj.transform.Find("ObjectiveText").GetComponent<Text>().text = objectiveString.ToString();
        }

    }

    /// <summary>
    /// Stores the full entry in the static MainDriver.AM_CHEAT_MAP_NAME, then fills the panel like
    /// setDiscriptionValues. The title comes from the static planet data instead of the session,
    /// the planet sprite is not replaced, and the image is scaled 2x.
    /// </summary>
    public void loadCheatMap(string mapName) {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_ENGAGE_MISSION_MUSIC, true, false, 1, false);
        awaymissionMapCheat.SetActive(false);
        MainDriver.AM_CHEAT_MAP_NAME = mapName;
        AwayMissionSelectionPanel.SetActive(true);
        OnAwayMissionSelectionPanelOpen(true);
        AwayMissionSelectionPanel.GetComponent<AwayMissionInfoManager>().UpdateOfficerSlots();
        PlanetDataStruct planetData = GameInfoController.Instance().GetPlanetDataDict()[GlobalVariable.Instance.planetCodeSelected];
        AwayMissionMapStruct missionData = GlobalVariable.Instance.GetCurrentPlanetData();
        planetTitleText.text = planetData.label;
        planetStoryText.text = LocalizationManager.Instance.GetText(missionData.missionDescription);
        LocalizationManager.Instance.AddText(planetStoryText,missionData.missionDescription);
        missionBrieftext.text = LocalizationManager.Instance.GetText("MISSION_BRIEF");

        StringBuilder objectivesString = new StringBuilder();

        List<ObjectiveData> objectivesList = new List<ObjectiveData>();

        for (int objectiveIndex = 0; objectiveIndex < missionData.objectivesList.Count; objectiveIndex++)
        {
            ObjectiveData objectivedata = new ObjectiveData(missionData.objectivesList[objectiveIndex]);
            objectivesList.Add(objectivedata);
        }

        if (objectivesList.Count > 0)
        {
            for (int count = 0; count < objectiveGameObjectList.Count; count++)
            {
                Destroy(objectiveGameObjectList[count]);
            }
            objectiveGameObjectList.Clear();
            for (int index = 0; index < objectivesList.Count; index++)
            {
                GameObject go = Instantiate(go_PlanetObjective) as GameObject;
                objectiveGameObjectList.Add(go);
                go.SetActive(true);
                go.transform.SetParent(go_PlanetObjective.transform.parent.transform, false);
                Text objectiveText = go.transform.Find("Text").GetComponent<Text>();
                objectiveText.text = LocalizationManager.Instance.GetText(objectivesList[index].description);
            }
        }

        int missionToPlay = 0;

        missionCountText.text = LocalizationManager.Instance.GetText("MISSION") + " 00" + (missionToPlay + 1);
        planetImage.SetNativeSize();
        planetImage.transform.localScale = Vector3.one * 2;
    }

    /// <summary>
    /// CancelInvoke makes a new message restart the hide timer instead of being hidden early by an
    /// older one. If GetText returns null or empty, the raw string is shown.
    /// </summary>
    public void ShowPopUpMsg(string textToShow, float visibleTime, Color colorOfBG) {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP, false, false, 1, false);

        CancelInvoke("DisablePopUpMsg");

        popupMsg = gameObject.transform.Find("PopUpMsg").gameObject;
        popupMsg.SetActive(true);
        string localizedText = LocalizationManager.Instance.GetText(textToShow);
        Text popupMsgText = popupMsg.transform.Find("Text").GetComponent<Text>();
        if (string.IsNullOrEmpty(localizedText)) {
            popupMsgText.text = textToShow;
        }
        else {
            popupMsgText.text = LocalizationManager.Instance.GetText(textToShow);
            LocalizationManager.Instance.AddText(popupMsgText,textToShow);
        }
        popupMsgText.color = Color.white;
        popupMsg.GetComponent<Image>().color = colorOfBG;

        Invoke("DisablePopUpMsg", visibleTime);
    }

    /// <summary>
    /// Does nothing if ShowPopUpMsg has never run.
    /// </summary>
    public void DisablePopUpMsg() {
        if (popupMsg != null) {
            popupMsg.SetActive(false);
        }
    }

}
