/*
 * Drives the game's tutorial as a state machine. AddStates reads saved completion flags into a
 * table, registers the states for the intro, ship view, fleet setup, system, PvP and away-mission
 * flows, and starts in TutorialIdle. When TutorialManager reports a loaded scene, SceneIsLoaded
 * enters the away-mission or PvP tutorial state that saved progress calls for. The remaining
 * members are helpers the states call: a lazily created speech-bubble panel with its text and
 * continue button, focus-circle and hand-gesture pointers, delayed coroutines that switch state or
 * toggle UI, and methods that lock and unlock HUD, room-store, platform and planet controls so the
 * tutorial target stays clickable. Index fields paired with event dictionaries let the Next…
 * methods run one step's handler at a time.
 */
using Framework.StateMachine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine;

public class TutorialStateMachine : MachineBehaviour
{
    #region Variable

    /// <summary>
    /// The five indices start at 1, so the first call of the matching Next… method looks up key 1.
    /// NextIntroInstruction, NextVO, NextSystemIntroInstruction, NextAMEventInstruction and
    /// NextFleetintroEventInstruction pass the current index to the handler but never advance it
    /// themselves.
    /// </summary>
    public int _iEventIndex = 1;
    public int _iVOeventIndex = 1;
    public int _iSystemEventIndex = 1;
    public int _iAMIntroEventIndex = 1;
    public int _iFleetIntroEventIndex = 1;

    /// <summary>
    /// Built in AddStates with two entries keyed by the string names of Const.SCENE.ShipView and
    /// Const.SCENE.FleetSetup. Each holds whether that part of the tutorial is saved as completed.
    /// </summary>
    public Hashtable tutorialFinishState;
    public TutorialSessionSavedData tutorialSessionData;

    #region GameObject

    public GameObject TutorialObj, getPlayerNameGO, introStoryPanel, selectedShipandCaptainGO,
    previousSelectedGO, platform, platformToClick, hudButtomPanel,
    attackHUD, skipTurnButton, playerInfoHUD, sideButtonPanel;

    public GameObject voiceOverTextGO;

    #endregion GameObject

    #region Int

    public int[] AMMap1SkipTimer;
    public int[] AMMap2SkipTimer, AMMap3SkipTimer;
    public int randomPlatform, defaultRoomRow, defaultRoomCol, platformIndex, stage,
   row, col;

    #endregion Int

    #region String

    public string shipCode, officerCode, profileName, inputFieldString;
    private string roomRowColStr;

    /// <summary>
    /// When tutorial_AM on the tutorial manager's object is NOAM, SceneIsLoaded marks the
    /// away-mission tutorial as finished instead of starting it.
    /// </summary>
    public string tutorialSV_CHEAT, tutorialSYS_CHEAT, tutorialPVP_CHEAT, tutorialFL_CHEAT, tutorial_AM;

    public string continueBtnPath = "PopUpBG/Speech/Continue";
    public string titlePath = "PopUpBG/Speech/Title";

    #endregion String

    #region Bool

    public bool isAvailabletoFinish;
    public bool animationPlay;

    #endregion Bool

    #region Button
    public Button btnSystem, btnFleet, btnShipStore, btnQuark, btnStore, btnSettings,
    btnOfficer, btnSocial, btnAchievement, btnQuest, btnBuild, profileButton;

    #endregion Button

    #region Text
    public Text btnSystemText, btnFleetText, btnShipStoreText, btnQuarkText,
    btnStoreText, btnSettingsText, btnOfficerText, btnSocialText,
    btnAchievementText, btnQuestText, btnBuildText;
    public Text[] btnTextArray;
    public Text voiceOverText;

    #endregion Text

    #region Event Dictionaries

    /// <summary>
    /// Each dictionary maps a step number to the handler for that step, and the handler receives
    /// the number it was looked up with.
    /// </summary>
    public Dictionary<int, Action<int>> instructionEventDict;
    public Dictionary<int, Action<int>> voiceOverEventDict;
    public Dictionary<int, Action<int>> systemIntroEventDict;
    public Dictionary<int, Action<int>> AMIntroEventDict;
    public Dictionary<int, Action<int>> FleetIntroEventDict;

    #endregion Event Dictionaries

    /// <summary>
    /// Platform only holds the last platform button touched by DisablePlatformClick.
    /// </summary>
    private Button nextButton, Platform;
    /// <summary>
    /// Static, so the value is shared by all instances and outlives any one component.
    /// </summary>
    public static bool tutorialAttackAgent = false;
    public bool hasPlayerCompletedMovementTutorial;

    #region Ref

    public Sprite[] introBackgrounds;
    #endregion Ref

    #endregion Variable

    #region State Addition

    /// <summary>
    /// Reads saved progress before registering states, so tutorialFinishState is ready when the
    /// first state runs. A fresh Hashtable is made on each call, so a second call does not hit a
    /// duplicate-key error in Add.
    /// </summary>
    public override void AddStates()
    {
        // Retrieve the state of the components, for whether they have been complete or not
        tutorialSessionData = TutorialSessionSavedData.Instance();
        tutorialFinishState = new Hashtable();

        // Both branches add the same key and differ only in the value, so after these two blocks
        // the table holds exactly the two scene entries.
        if ((bool)tutorialSessionData.GetTutorialData("SHIPVIEWCOMPLETED"))
        {
            // The shipview component has been completed, handle it appropriately
            tutorialFinishState.Add(Const.SCENE.ShipView.ToString(), true);
        }
        else
        {
            tutorialFinishState.Add(Const.SCENE.ShipView.ToString(), false);
        }

        if ((bool)tutorialSessionData.GetTutorialData("FLEETSETUPCOMPLETED"))
        {
            // The fleetsetup component has been completed, handle it appropriately
            tutorialFinishState.Add(Const.SCENE.FleetSetup.ToString(), true);
        }
        else
        {
            tutorialFinishState.Add(Const.SCENE.FleetSetup.ToString(), false);
        }


        stage = -1;

        AddState<TutorialIdle>();
        AddState<TutorialEndState>();
        AddState<TutorialDestroy>();
        AddState<SelectLanguageIntroState>();
        AddState<SelectNameIntroState>();
        AddState<IntroStoryEntryState>();

        #region Ship View Tutorial State

        AddState<TutorialSVPrebuildInstructions>();
        AddState<TutorialSVBuildRoom>();
        AddState<TutorialGenerateCommand>();
        AddState<TutorialSVUnassignCrew>();
        AddState<TutorialSVFinishCRQR>();
        AddState<TutorialSVCollectresource>();

        #endregion Ship View Tutorial State

        #region Fleet Set Up Tutorial State

        AddState<TutorialRedirectToSystem>();
        AddState<TutorialFleetIntroduction>();
        AddState<TutorialFleetPurchase>();
        AddState<TutorialFleetShipDetails>();
        AddState<TutorialFleetAssignOfficer>();
        AddState<TutorialFleetShipSwap>();

        #endregion Fleet Set Up Tutorial State

        #region System


        AddState<TutorialSystemIntroduction>();
        AddState<TutorialSystemProbe>();
        AddState<TutorialSystemAfterProbe>();
        AddState<TutorialSystemAssignOfficer>();

        #endregion System

        #region PVP

        AddState<TutorialPVPIntroduction>();
        AddState<TutorialPVPNewOpponents>();
        AddState<TutorialPVPGamePlay>();
        #endregion PVP

        #region Away Mission

        AddState<AMTutorialIntroduction>();
        AddState<AMTutorialStateMap1>();
        AddState<AMTutorialStateMap2>();
        AddState<AMTutorialStateMap3>();

        #endregion Away Mission

        AddState<IntroductionOfGame>();
        AddState<TutorialSVChooseShipCaptain>();
        AddState<TutorialSVUnassign>();
        AddState<TutorialSYSprobing>();

        // The machine starts idle; entry into a flow comes later from ChangeState calls such as
        // those in SceneIsLoaded and changeStateWithDelay.
        SetInitialState<TutorialIdle>();
    }

    #endregion State Addition

    #region Scene Loading

    private void OnEnable()
    {
        // Subscribes to the static scene-loaded event only while enabled. OnDisable removes the
        // same handler, so a disabled or destroyed component is not called on later loads and is
        // not kept alive by the static event.
        TutorialManager.sceneIsLoaded += SceneIsLoaded;
    }

    private void OnDisable()
    {
        TutorialManager.sceneIsLoaded -= SceneIsLoaded;
    }

    /// <summary>
    /// In an away mission whose tutorial is unfinished, the saved count of finished tutorial maps
    /// picks the state. In PvP with PVPCOMPLETED false, the PvP gameplay state starts. The argument
    /// i is not read.
    /// </summary>
    private void SceneIsLoaded(int i)
    {
        if (MainDriver.Instance().IsInAwayMission()) //is in away mission
        {
            if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())//and away mission tutorial not completed
            {
                // The away-mission setting is read from the component on the tutorial manager's
                // tutorial object, not from this instance's own tutorial_AM field.
                TutorialStateMachine tsm = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();

                // NOAM marks the away-mission tutorial done by saving AMCOMPLETED as true and two
                // finished maps, then returns, so the PvP check below is skipped for this load.
                if (tsm.tutorial_AM == "NOAM")
                {
                    TutorialSessionSavedData.Instance().SaveTutorialData("AMCOMPLETED", true);
                    TutorialSessionSavedData.Instance().SaveTutorialData("NOOFTUTMAPFINISHED", 2);
                    return;
                }
                else
                {
                    // The saved value is turned into text and parsed, so a non-numeric value
                    // throws FormatException. Example: 0 enters AMTutorialIntroduction, 1 enters
                    // AMTutorialStateMap1, and 2 or any other number leaves the state unchanged.
                    int tutorialstage = Int32.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString());
                    switch (tutorialstage)
                    {
                        case 0:
                            ChangeState<AMTutorialIntroduction>();
                            break;

                        case 1:
                            ChangeState<AMTutorialStateMap1>();
                            break;

                        case 2:
                            break;
                    }
                }
            }
        }

        if (MainDriver.Instance().IsInPvP())//is in PvP
        {
            if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))//and PvP tutorial not completed
            {
                ChangeState<TutorialPVPGamePlay>();
            }
        }
    }

    #endregion Scene Loading

    #region Tutorial Functionalities

    public GameObject tutorialpanel;

    /// <summary>
    /// Created on first read from the TutorialStepTwo prefab and cached in tutorialpanel. Code that
    /// uses the tutorialpanel field directly needs this property to have been read first. A
    /// destroyed panel compares equal to null in Unity, so the next read creates a new one.
    /// </summary>
    public GameObject TutorialPanel
    {
        get
        {
            if (tutorialpanel == null)
            {
                tutorialpanel = Instantiate(ResourceDatabase.Instance().GetPrefab("TutorialStepTwo"));
                return tutorialpanel;
            }
            else
                return tutorialpanel;
        }
    }

    private GameObject handTapGesture;

    /// <summary>
    /// Lazily instantiated from the HandGestures prefab. Every read sets it inactive before
    /// returning it, so a caller must activate it after its last read, as
    /// ActivateOnlyOneDirectionalButton does at the end.
    /// </summary>
    public GameObject TutorialHandTapGesture
    {
        get
        {
            if (handTapGesture == null)
            {
                handTapGesture = Instantiate(ResourceDatabase.Instance().GetPrefab("HandGestures")) as GameObject;
            }

            handTapGesture.SetActive(false);
            return handTapGesture;
        }
    }

    /// <summary>
    /// If the speech bubble is to not be placed on HUD then pass along the parent object
    /// which is the tarnsform you want which does not have a canvas component on it
    /// </summary>
    /// <param name="parentObject"></param>
    public void CreateTutorialSpeechBubble(Transform parentObject)
    {
        // Stretches the panel over the parent: scale 1, anchors at the parent's corners and a zero
        // size delta make it fill the parent's rect exactly. Each TutorialPanel read creates the
        // panel if it is missing.
        TutorialPanel.transform.SetParent(parentObject);
        TutorialPanel.GetComponent<RectTransform>().localScale = Vector3.one;
        TutorialPanel.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        TutorialPanel.GetComponent<RectTransform>().anchorMax = Vector2.one;
        TutorialPanel.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        // When MainDriver's device flag is set, the bubble is shifted 157 units right of the
        // stretched position; otherwise it sits with no offset.
        if (MainDriver.Instance()._bdeviceIsIphoneX)
        {
            TutorialPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(157, 0);
        }

        else
            TutorialPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        if (TutorialPanel.gameObject.activeSelf)
        {
            TutorialPanel.gameObject.SetActive(true);
        }
    }

    #endregion Tutorial Functionalities

    #region DirectionalButtonFunctionalities -> (NE/SE/NW/SW)

    /// <summary>
    /// Reads the tutorialpanel field, not TutorialPanel, so it fails if the panel has not been
    /// created yet. It searches for the Title text in the speech bubble on every call.
    /// </summary>
    public Text TutorialText
    {
        get
        {
            return tutorialpanel.transform.Find("PopUpBG/Speech/Title").GetComponent<Text>();
        }
    }

    /// <summary>
    /// Like TutorialText, this uses the field and searches the hierarchy on each read, so listeners
    /// added through it go on the current panel's Continue button.
    /// </summary>
    public Button TutorialNextButton
    {
        get
        {
            return tutorialpanel.transform.Find("PopUpBG/Speech/Continue").GetComponent<Button>();
        }
    }

    /// <summary>
    /// Does nothing while the panel is inactive. When isAlphacolor is true, the button image's
    /// alpha goes to 0, which hides the arrow without touching the button's click handling; false
    /// makes it opaque.
    /// </summary>
    public void ShowOrHideTutorialNextButton(bool isAlphacolor)
    {
        if (!TutorialPanel.activeSelf)
        {
            return;
        }
        
        Image TutorialButton = tutorialpanel.transform.Find("PopUpBG/Speech/Continue/Image").
           GetComponent<Image>();
        TutorialButton.color = isAlphacolor ? new Color(255, 255, 255, 0) : new Color(255, 255, 255, 255);
    }

    private Dictionary<string, Button> directionalButtonDict;

    /// <summary>
    /// Must run before ActivateOnlyOneDirectionalButton or
    /// ActivateOrDeactivateAllDirectionalButtons, which iterate this dictionary. The buttons are
    /// found by path under FleetBattleCanvas for PvP or CombatCanvas otherwise, and GameObject.Find
    /// skips inactive objects, so that canvas must be active. Each call replaces the old
    /// dictionary.
    /// </summary>
    public void InitializeDirectionalArrowDict(bool isPVP = false)
    {
        string canvasName = isPVP ? "FleetBattleCanvas" : "CombatCanvas";
        directionalButtonDict = new Dictionary<string, Button>();
        Button buttonSE = GameObject.Find(canvasName + "/DirectionButtonPanel/SE").GetComponent<Button>();
        Button buttonSW = GameObject.Find(canvasName + "/DirectionButtonPanel/SW").GetComponent<Button>();
        Button buttonNE = GameObject.Find(canvasName + "/DirectionButtonPanel/NE").GetComponent<Button>();
        Button buttonNW = GameObject.Find(canvasName + "/DirectionButtonPanel/NW").GetComponent<Button>();

        directionalButtonDict.Add("SE", buttonSE);
        directionalButtonDict.Add("SW", buttonSW);
        directionalButtonDict.Add("NE", buttonNE);
        directionalButtonDict.Add("NW", buttonNW);
    }

    /// <summary>
    /// Enables only the button whose key equals buttonCode and disables the other three. An unknown
    /// code disables all four and leaves the hand gesture as it was. The hand goes under the chosen
    /// button with an offset per direction; for example, SE puts it at (-150, 250) from the button.
    /// </summary>
    public void ActivateOnlyOneDirectionalButton(string buttonCode)
    {
        foreach (KeyValuePair<string, Button> entry in directionalButtonDict)
        {
            if (buttonCode == entry.Key)
            {
                entry.Value.enabled = true;
                TutorialHandTapGesture.transform.SetParent(entry.Value.transform);
                TutorialHandTapGesture.transform.localScale = Vector3.one;
                switch (buttonCode)
                {
                    case "SE":
                        TutorialHandTapGesture.transform.localPosition = new Vector3(-150, 250, 0);
                        break;

                    case "SW":
                        TutorialHandTapGesture.transform.localPosition = new Vector3(150, 250, 0);
                        break;

                    case "NE":
                        TutorialHandTapGesture.transform.localPosition = new Vector3(0, -300, 0);
                        // For NE the offset is first applied relative to the button, then the hand
                        // moves under the button panel. SetParent keeps world position by default,
                        // so the hand stays where the offset put it.
                        TutorialHandTapGesture.transform.SetParent(entry.Value.transform.parent.transform);
                        break;

                    case "NW":
                        TutorialHandTapGesture.transform.localPosition = new Vector3(150, -300, 0);
                        break;
                }
                TutorialHandTapGesture.SetActive(true);
            }
            else
            {
                entry.Value.enabled = false;
            }
        }
    }

    /// <summary>
    /// Toggles the Button components themselves rather than their interactable flag, so the buttons
    /// stop responding to clicks.
    /// </summary>
    public void ActivateOrDeactivateAllDirectionalButtons(bool shouldActivate)
    {
        foreach (KeyValuePair<string, Button> entry in directionalButtonDict)
        {
            entry.Value.enabled = shouldActivate;
        }
    }

    #endregion DirectionalButtonFunctionalities -> (NE/SE/NW/SW)

    /// <summary>
    /// Assign the row and column of the room which is being tutorialized
    /// </summary>
    public void InitializeCurrentRoom()
    {
        // Reads the first two entries of the flagship's defaultshiproom into row and col. The
        // current flagship code must be a key in the ship data dictionary, and TryParse leaves a
        // field at 0 when an entry is not a number. UpdateRoomRowCol reads the same data into
        // defaultRoomRow and defaultRoomCol instead.
        ShipDataStruct shipDataStruct = GameInfoController.Instance().GetShipsDataDict()[
            SessionShipSavedData.Instance().currentFlagShipCode];
        int.TryParse(shipDataStruct.defaultshiproom[0].ToString(), out row);
        int.TryParse(shipDataStruct.defaultshiproom[1].ToString(), out col);
    }

    #region EnableDisable/CreatePanelInTutorial

    /// <summary>
    /// Locks or unlocks the room store for the build step. The thumbnail for roomCode (o2 by
    /// default) and the officer with code o22 are left untouched, so the tutorial target keeps
    /// whatever state it already had. Scroll views, category tabs and sort buttons are switched as
    /// a whole.
    /// </summary>
    public void EnableDisableUIPanels(bool enable, string roomCode = "o2")
    {
        RoomStore.Instance._roomsScrollPanel.GetComponent<ScrollRect>().enabled = enable;
        RoomStore.Instance._shipScrollPanel.GetComponent<ScrollRect>().enabled = enable;
        RoomStore.Instance._officersScrollPanel.GetComponent<ScrollRect>().enabled = enable;
        foreach (string key in RoomStore.Instance.roomthumbnailDict.Keys)
        {
            // CompareTo returns 0 only for equal codes, so only the named room is skipped.
            if (key.CompareTo(roomCode) != 0)
            {
                RoomThumbnail rt = RoomStore.Instance.roomthumbnailDict[key].GetComponent<RoomThumbnail>();
                rt.buildButton.interactable = enable;
                rt.infoButton.interactable = enable;
            }
        }

        RoomStore.Instance._tabHolderObj.transform.Find("InventoryTab").
                gameObject.GetComponent<Button>().interactable = enable;

        RoomStore.Instance._tabHolderObj.transform.Find("ResearchTab").
            gameObject.GetComponent<Button>().interactable = enable;

        RoomStore.Instance._tabHolderObj.transform.Find("PowerTab").
            gameObject.GetComponent<Button>().interactable = enable;

        RoomStore.Instance._tabHolderObj.transform.Find("OtherTab").
           gameObject.GetComponent<Button>().interactable = enable;

        RoomStore.Instance.jobSortButton.interactable = enable;

        RoomStore.Instance.nameSortButton.interactable = enable;

        RoomStore.Instance.skillSortButton.interactable = enable;

        for (int i = 0; i < RoomStore.Instance.officerStatsList.Count; i++)
        {
            if (RoomStore.Instance.officerStatsList[i].currentOfficerData.code.CompareTo("o22") != 0)
            {
                RoomStore.Instance.officerStatsList[i].assignButton.gameObject.GetComponent<Button>().interactable = enable;
                RoomStore.Instance.officerStatsList[i].infoButton.GetComponent<Button>().interactable = enable;
            }
        }
    }

    /// <summary>
    /// The same officer toggle as in EnableDisableUIPanels, but for every officer, o22 included.
    /// </summary>
    public void EnableDisableAssinButton(bool enable)
    {
        for (int i = 0; i < RoomStore.Instance.officerStatsList.Count; i++)
        {
            RoomStore.Instance.officerStatsList[i].assignButton.gameObject.GetComponent<Button>().interactable = enable;
            RoomStore.Instance.officerStatsList[i].infoButton.GetComponent<Button>().interactable = enable;
        }
    }

    /// <summary>
    /// Delegates to each officer's OfficerStatsItem; true blocks dragging and false allows it.
    /// </summary>
    public void BlockAllOfficerPanelFromDraggin(bool block)
    {
        for (int i = 0; i < RoomStore.Instance.officerStatsList.Count; i++)
        {
            RoomStore.Instance.officerStatsList[i].GetComponent<OfficerStatsItem>()
                .BlockOrUnblockOfficerDrag(block);
        }
    }

    #endregion EnableDisable/CreatePanelInTutorial

    #region Room Colider

    /// <summary>
    /// The box colliders on the gameObject named
    /// "16, 3" of grid [16][3] is enabled
    /// </summary>
    public void EnableDisableRoomColliders(bool enable)
    {
        // Builds its match text like UpdateRoomRowCol, so that method must have set defaultRoomRow
        // and defaultRoomCol first. For example, row 16 and column 3 give "16, 3". Matching uses
        // Contains, so every collider whose name includes that text is toggled.
        string gridstring = defaultRoomRow + ", " + defaultRoomCol;
        for (int i = 0; i < Ship.Instance().roomsBoxColliders.Count; i++)
        {
            if (Ship.Instance().roomsBoxColliders[i].name.Contains(gridstring))
            {
                Ship.Instance().roomsBoxColliders[i].enabled = enable;
            }
        }
    }

    /// <summary>
    /// Waits 0.25 s, then switches the collider of every room in both the built and static room
    /// lists. Each entry is expected to carry a BoxCollider2D.
    /// </summary>
    public IEnumerator EnableRoomColliderWithDelay(bool enable)
    {
        yield return new WaitForSeconds(0.25f);
        //RoomsList
        for (int i = 0; i < Ship.Instance()._roomsList.Count; i++)
        {
            var b = Ship.Instance()._roomsList[i].GetComponent<BoxCollider2D>();
            b.enabled = enable;
        }

        //Static Rooms
        for (int i = 0; i < Ship.Instance()._staticRoomsList.Count; i++)
        {
            var c = Ship.Instance()._staticRoomsList[i].GetComponent<BoxCollider2D>();
            c.enabled = enable;
        }
    }

    /// <summary>
    /// Must run before EnableDisableRoomColliders, which builds its match text from defaultRoomRow
    /// and defaultRoomCol.
    /// </summary>
    public void UpdateRoomRowCol()
    {
        ShipDataStruct shipDataStruct = GameInfoController.Instance().GetShipsDataDict()[
            SessionShipSavedData.Instance().currentFlagShipCode];
        int.TryParse(shipDataStruct.defaultshiproom[0].ToString(), out defaultRoomRow);
        int.TryParse(shipDataStruct.defaultshiproom[1].ToString(), out defaultRoomCol);
        roomRowColStr = defaultRoomRow + ", " + defaultRoomCol;
    }

    #endregion Room Colider

    #region ShipAndCaptain

    /// <summary>
    /// Handles a tap on a ship-and-captain card. A new choice triggers Selected on it and
    /// Unselected on the previous card; tapping the same card again skips the animation but still
    /// rereads the codes. The card's name must be the ship code and officer code joined by a comma:
    /// A,B gives shipCode A and officerCode B, and a name without a comma fails at the second
    /// index.
    /// </summary>
    public void ClickedImage(GameObject clickedGO)
    {
        if (clickedGO != previousSelectedGO)
        {
            clickedGO.GetComponent<Animator>().SetTrigger("Selected");
            if (previousSelectedGO != null)
            {
                previousSelectedGO.GetComponent<Animator>().SetTrigger("Unselected");
            }
            previousSelectedGO = clickedGO;
        }

        selectedShipandCaptainGO = clickedGO;

        string[] nameSplit = clickedGO.name.Split(',');
        shipCode = nameSplit[0];
        officerCode = nameSplit[1];
        MainDriver.Instance().tempImage = clickedGO.transform.Find("OfficerImage/HeadImage")
            .GetComponent<Image>().sprite;
    }

    /// <summary>
    /// Commits the choice made in ClickedImage, so shipCode and officerCode must already be set.
    /// The ship and officer are saved as purchased, the officer joins the ship's assigned list, the
    /// ship becomes the flagship, and the officer's shipAssigned is set to the ship's label. The
    /// parameter hides the profileName field, which this method does not change.
    /// </summary>
    public void SetShipAndCaptain(string profileName)
    {
        inputFieldString = profileName;
        Hud.Instance().SetPlayerName(inputFieldString);
        SessionShipSavedData.Instance().SaveShipPurchased(shipCode, true);
        ShipSessionData shipData = SessionShipSavedData.instance.getShipData(shipCode);
        shipData.officersAssigned.Add(officerCode);
        SessionShipSavedData.Instance().currentFlagShipCode = shipCode;
        SessionShipSavedData.Instance().saveShipAssignedOfficers(shipCode, shipData.officersAssigned);
        SessionOfficerSavedData.Instance().saveOfficerPurchased(officerCode, true);
        SessionOfficerSavedData.Instance().savePlayerUnlockedData(officerCode);
        SessionOfficerSavedData.Instance().SaveOfficerPurchased(officerCode);
        SessionOfficerData officerData = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
        officerData.shipAssigned = shipData.label;
        Hud.Instance().SetPlayerProfileCode(officerCode);
        SessionOfficerSavedData.Instance().UpdateOfficerData(officerData);
        // The bundle download coroutine runs on MainDriver, so destroying getPlayerNameGO or this
        // component does not stop it.
        MainDriver.Instance().StartCoroutine(MainDriver.Instance().DownloadBundleData(shipCode, null));
        Destroy(getPlayerNameGO);
    }

    public void SetplayerName(string profileName)
    {
        inputFieldString = profileName;
        Hud.Instance().SetPlayerName(inputFieldString);
    }

    #endregion ShipAndCaptain

    #region STRING FUNC

    /// <summary>
    /// Sets the text at once, then destroys GO two seconds later, or getPlayerNameGO when GO is
    /// null. With both null, only the text changes.
    /// </summary>
    public void ChangeString(string text, Text TextObj, GameObject GO = null)
    {
        TextObj.text = text;
        if (GO != null)
        {
            Destroy(GO, 2);
        }
        else
        {
            if (getPlayerNameGO != null)
                Destroy(getPlayerNameGO, 2);
        }
    }

    #endregion STRING FUNC

    #region Room Option

    /// <summary>
    /// Shows or hides the room options for the room being hilighted.
    /// </summary>

    public void CreateRoomOption(RoomStateMachine rsm, bool enable = true)
    {
        Hud.Instance().ShowRoomOptions(enable, rsm);
    }

    #endregion Room Option

    #region TutorialDelayFunctions

    /// <summary>
    /// Listeners are cleared only after 0.25 s, so a click in that window still reaches them.
    /// </summary>
    public IEnumerator RemoveListenerWithDelay(Button btn)
    {
        yield return new WaitForSeconds(0.25f);
        btn.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Waits t seconds, optionally hides the panel (the tutorialpanel field must then hold one),
    /// and changes to the state named by state. Most cases skip the change when the machine is
    /// already in that state, so repeated calls do not restart it; TutorialSVCollectresource has no
    /// such check. A null or unknown name changes nothing. Example: ("FINISHCRQR", 1.5f) enters
    /// TutorialSVFinishCRQR after 1.5 s.
    /// </summary>
    public IEnumerator changeStateWithDelay(string state, float t, bool isPanelDeactive = false)
    {
        yield return new WaitForSeconds(t);
        if (isPanelDeactive)
        {
            tutorialpanel.SetActive(false);
        }
        if (state != null)
            switch (state)
            {
                case "FINISHCRQR":
                    if (!IsCurrentState<TutorialSVFinishCRQR>())
                        ChangeState<TutorialSVFinishCRQR>();

                    break;

                case "TutorialSVCollectresource":
                    ChangeState<TutorialSVCollectresource>();
                    break;

                case "TutorialGenerateCommand":
                    if (!IsCurrentState<TutorialGenerateCommand>())
                        ChangeState<TutorialGenerateCommand>();
                    break;

                case "TutorialSVUnassignCrew":
                    if (!IsCurrentState<TutorialSVUnassignCrew>())
                        ChangeState<TutorialSVUnassignCrew>();
                    break;

                case "TutorialRedirectToSystem":
                    if (!IsCurrentState<TutorialRedirectToSystem>())
                    {
                        Debug.Log("Inside switch TutorialRedirectToSystem  2");
                        ChangeState<TutorialRedirectToSystem>();
                    }
                    break;

                case "TutorialSystemAssignOfficer":
                    if (!IsCurrentState<TutorialSystemAssignOfficer>())
                        ChangeState<TutorialSystemAssignOfficer>();
                    break;

                case "TutorialFleetAssignOfficer":
                    if (!IsCurrentState<TutorialFleetAssignOfficer>())
                        ChangeState<TutorialFleetAssignOfficer>();
                    break;

                case "TutorialFleetShipSwap":
                    if (!IsCurrentState<TutorialFleetShipSwap>())
                        ChangeState<TutorialFleetShipSwap>();
                    break;

                case "TutorialEndState":
                    if (!IsCurrentState<TutorialEndState>())
                        ChangeState<TutorialEndState>();
                    break;
            }

        StopCoroutine("changeStateWithDelay");
    }

    #endregion TutorialDelayFunctions

    #region PVP Tutorial

    public void NewOpponentState()
    {
        ChangeState<TutorialPVPNewOpponents>();
    }

    /// <summary>
    /// Scans platforms from index 1, skipping 0, for the first non-empty one whose ship is in the
    /// CONSTRUCT state, and stores PlatformHolder/Platform{index} in platform. With four platforms
    /// and a match at 2, platformIndex is 2 and platform is Platform2. If none matches, platform
    /// keeps its old value and platformIndex ends equal to the array length.
    /// </summary>
    public void ConstructingShipPlatform()
    {
        platformIndex = 1;
        for (; platformIndex < SpaceStation.Instance().allPlatformArray.Length; platformIndex++)
        {
            if (!SpaceStation.Instance().allPlatformArray[platformIndex].isEmpty &&
                SpaceStation.Instance().allPlatformArray[platformIndex].
                GetComponent<FSShipStateMachine>().fs_ShipState == Const.FLEETSETUPSHIP_STATE.CONSTRUCT)
            {
                platform = SpaceStation.Instance().transform.Find("PlatformHolder/Platform" + platformIndex).gameObject;
                break;
            }
        }
    }

    /// <summary>
    /// The three flags are checked independently in this order, so if several are set the last one
    /// applied wins. With isDisableExceptOne, platformToBan is the only index left interactable:
    /// with 4 platforms and platformToBan 2, platforms 0, 1 and 3 become unclickable and 2
    /// clickable. Lookups use PlatformHolder/Platform{i} for i from 0 to the platform count minus
    /// one.
    /// </summary>
    public void DisablePlatformClick(int platformToBan, bool isDisableExceptOne = false, bool isEnableAll = false, bool isDisableAll = false)
    {
        if (isDisableExceptOne)
        {
            for (int i = 0; i < SpaceStation.Instance().allPlatformArray.Length; i++)
            {
                if (i != platformToBan)
                {
                    Platform = SpaceStation.Instance().transform.Find("PlatformHolder/Platform" + i).GetComponent<Button>();
                    Platform.interactable = false;
                }
                else
                {
                    Platform = SpaceStation.Instance().transform.Find("PlatformHolder/Platform" + i).GetComponent<Button>();
                    Platform.interactable = true;
                }
            }
        }

        if (isEnableAll)
        {
            for (int i = 0; i < SpaceStation.Instance().allPlatformArray.Length; i++)
            {
                Platform = SpaceStation.Instance().transform.Find("PlatformHolder/Platform" + i).GetComponent<Button>();
                Platform.interactable = true;
            }
        }

        if (isDisableAll)
        {
            for (int i = 0; i < SpaceStation.Instance().allPlatformArray.Length; i++)
            {
                Platform = SpaceStation.Instance().transform.Find("PlatformHolder/Platform" + i).GetComponent<Button>();
                Platform.interactable = false;
            }
        }
    }

    /// <summary>
    /// With allplanet false, the rift button and every planet not named planetCodeToEnable become
    /// non-interactable, while the named planet is left as it was rather than forced on. With
    /// allplanet true, every planet is set to enable and the rift button is left alone.
    /// </summary>
    public void DisablePlanet(string planetCodeToEnable, bool allplanet = false, bool enable = false)
    {
        Button riftButton = PSectorManager.Instance().SectorMap.transform.Find("RiftButton").GetComponent<Button>();
        if (!allplanet)
        {
            riftButton.interactable = false;
            for (int i = 0; i < PSectorManager.Instance().planetsPanel.transform.childCount; i++)
            {
                GameObject planet = PSectorManager.Instance().planetsPanel.transform.GetChild(i).gameObject;
                if (planet.name != planetCodeToEnable)
                {
                    planet.GetComponent<Button>().interactable = false;
                }
            }
        }
        else
        {
            for (int i = 0; i < PSectorManager.Instance().planetsPanel.transform.childCount; i++)
            {
                PSectorManager.Instance().planetsPanel.transform.GetChild(i).gameObject.GetComponent<Button>().interactable = enable;
            }
        }
    }

    #endregion PVP Tutorial

    #region AM Tutorial

    /// <summary>
    /// Refreshes the cached HUD references each time it runs, so they follow the current Hud.
    /// btnBuild and btnShipStore both point at the wrench button Hud returns. btnTextArray holds
    /// only the social, achievement and quest labels that ShowAllButton fades.
    /// </summary>
    public void getAllButton()
    {
        Hud tempHud = Hud.Instance();

        hudButtomPanel = tempHud.go_HUDBottomPanel;

        btnAchievement = tempHud.go_AchievementsButton.GetComponent<Button>();
        btnAchievementText = btnAchievement.transform.Find("Text").GetComponent<Text>();

        btnQuest = tempHud.go_QuestButton.GetComponent<Button>();
        btnQuestText = btnQuest.transform.Find("Text").GetComponent<Text>();

        btnSocial = tempHud.go_SocialButton.GetComponent<Button>();
        btnSocialText = btnSocial.transform.Find("Text").GetComponent<Text>();

        btnSettings = Hud.Instance().go_SideButtonPanel.settingButtonObject.GetComponent<Button>();
        btnOfficer = Hud.Instance().go_SideButtonPanel.officerButtonObject.GetComponent<Button>();
        btnBuild = Hud.Instance().GetProperWrenchButton().GetComponent<Button>();
        btnShipStore = Hud.Instance().GetProperWrenchButton().GetComponent<Button>();
        profileButton = Hud.Instance()._avatarButton;

        btnTextArray = new Text[] { btnSocialText, btnAchievementText, btnQuestText };
    }

    /// <summary>
    /// Hiding disables the HUD buttons and fades their labels after 0.5 s. Showing re-enables the
    /// bottom panel, achievement and quest at once, social only from MIN_LVL_FOR_SOCIAL_BUTTON
    /// upward, and the rest after 0.1 s. Because the hide coroutine waits longer, a show issued
    /// less than 0.5 s after a hide ends with the buttons disabled.
    /// </summary>
    public void ShowAllButton(bool show = false)
    {
        getAllButton();

        if (show == false)
        {
            StartCoroutine(DisableButtons());
            StartCoroutine(SetResetAlphaColourToButtonText(btnTextArray, false));
        }
        else
        {
            if (!hudButtomPanel.activeInHierarchy)
            {
                hudButtomPanel.SetActive(true);
            }
            Hud.Instance().hudBottomPanel.ShowCommonBottomPanel(true);

            btnAchievement.interactable = true;
            btnQuest.interactable = true;

            // Example: a player below MIN_LVL_FOR_SOCIAL_BUTTON gets achievement and quest turned
            // on while social stays off.
            if (Hud.Instance()._currentLevel < Hud.Instance().MIN_LVL_FOR_SOCIAL_BUTTON)
            {
                btnSocial.interactable = false;
            }
            else
            {
                btnSocial.interactable = true;
            }

            StartCoroutine(EnableButtons());
            StartCoroutine(SetResetAlphaColourToButtonText(btnTextArray, true));
        }
    }

    /// <summary>
    /// Unlike the show path, this disables the social button without a level check.
    /// </summary>
    private IEnumerator DisableButtons()
    {
        yield return new WaitForSeconds(0.5f);
        btnAchievement.interactable = false;
        btnQuest.interactable = false;
        btnSocial.interactable = false;
        btnSettings.interactable = false;
        btnOfficer.interactable = false;
        btnBuild.interactable = false;
        btnShipStore.interactable = false;
        profileButton.interactable = false;
    }

    private IEnumerator EnableButtons()
    {
        yield return new WaitForSeconds(0.1f);
        btnSettings.interactable = true;
        btnOfficer.interactable = true;
        btnBuild.interactable = true;
        btnShipStore.interactable = true;
        profileButton.interactable = true;
    }

    public IEnumerator EnableDisableObject(GameObject GO, float timeToEnableDisable, bool enable)
    {
        yield return new WaitForSeconds(timeToEnableDisable);
        GO.SetActive(enable);
    }

    /// <summary>
    /// Changes only alpha and keeps each label's RGB: 0.4 when setRequire is false and 1 when true,
    /// applied after a 0.5 s wait.
    /// </summary>
    public IEnumerator SetResetAlphaColourToButtonText(Text[] btnText, bool setRequire)
    {
        yield return new WaitForSeconds(0.5f);

        float alphaColor;

        if (!setRequire)
        {
            alphaColor = 0.4f; // make the text translucent
            Color tempColor;
            for (int i = 0; i < btnText.Length; i++)
            {
                tempColor = btnText[i].color;
                tempColor.a = alphaColor;
                btnText[i].color = tempColor;
            }
        }
        else
        {
            //bring back to displayed condition
            alphaColor = 1f;
            Color tempColor;
            for (int i = 0; i < btnText.Length; i++)
            {
                tempColor = btnText[i].color;
                tempColor.a = alphaColor;
                btnText[i].color = tempColor;
            }
        }
    }

    /// <summary>
    /// Sets interactable after time seconds, 1 by default.
    /// </summary>
    public IEnumerator EnableDIsableButtonWithDelay(Button btn, bool enable, float time = 1f)
    {
        yield return new WaitForSeconds(time);
        btn.interactable = enable;
    }

    /// <summary>
    /// A null GO is ignored; a time of 0 destroys it at the end of the current frame.
    /// </summary>
    public void DestroyElement(GameObject GO, float time = 0f)
    {
        if (GO != null)
        {
            Destroy(GO, time);
        }
    }

    /// <summary>
    /// Waits twice, so the element appears after waitTime and the action runs after twice that. For
    /// example, 1.5 shows it at 1.5 s and calls action(0) at 3 s. A null element skips only the
    /// activation.
    /// </summary>
    public IEnumerator WaitAndActivateTutorialUI(GameObject tutorialUIElement, float waitTime, Action<int> action = null)
    {
        yield return new WaitForSeconds(waitTime);
        if (tutorialUIElement != null)
        {
            tutorialUIElement.SetActive(true);
        }

        yield return new WaitForSeconds(waitTime);
        if (action != null)
        {
            action(0);
        }
    }

    /// <summary>
    /// Unlike the activate version, there is one wait, so the action runs right after the element
    /// is hidden.
    /// </summary>
    public IEnumerator WaitAndDeActivateTutorialUI(GameObject tutorialUIElement, float waitTime, Action<int> action = null)
    {
        yield return new WaitForSeconds(waitTime);
        if (tutorialUIElement != null)
        {
            tutorialUIElement.SetActive(false);
        }

        if (action != null)
        {
            action(0);
        }
    }

    /// <summary>
    /// While animationPlay is true, the scale animation replays every 0.3 s. The flag is checked
    /// once per two plays, so clearing it ends the loop within about 0.6 s and leaves the last
    /// animation state; idle plays only when the flag was already false at the start. GO needs a
    /// child named ProbeCount### with an Animator.
    /// </summary>
    public IEnumerator HighlightObject(GameObject GO)
    {
        Animator animator = GO.transform.Find("ProbeCount###").GetComponent<Animator>();

        if (animationPlay)
        {
            while (animationPlay)
            {
                animator.Play("scale");
                yield return new WaitForSeconds(0.3f);
                animator.Play("scale");
                yield return new WaitForSeconds(0.3f);
            }
        }
        else
        {
            animator.Play("idle");
        }
    }

    public IEnumerator DisableObjectWithDelay(Button Btn = null, GameObject GO = null)
    {
        yield return new WaitForSeconds(1f);
        Btn.interactable = false;
    }

    /// <summary>
    /// Sets every entry to the same active state; elementArray must not be null.
    /// </summary>
    public void ActivateOrDeactivateAMUIElements(GameObject[] elementArray, bool shouldActivate = true)
    {
        for (int i = 0; i < elementArray.Length; i++)
        {
            elementArray[i].SetActive(shouldActivate);
        }
    }

    #region VOfunc

    /// <summary>
    /// Fires the SHIP_TUT_5 analytics event, then plays the voice line for the current flagship.
    /// Only the o395 and o116 flagship codes have a line here; other codes get only the event.
    /// </summary>
    public void VO_IV_BEEN_SERVING()
    {
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_5);

        if (SessionShipSavedData.Instance().currentFlagShipCode.Equals(Const.SHIP_CODE_o395))
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_SV_I_VE_BEEN_SERVING_DAEDALUS_HIKARU_SULU, false, false, 1.0f, true);
        }
        else if (SessionShipSavedData.Instance().currentFlagShipCode.Equals(Const.SHIP_CODE_o116))
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_SV_I_VE_BEEN_SERVING_FIGHTER_JADIZA_DAX, false, false, 1.0f, true);
        }
    }

    public void VO_our_first_job()
    {
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_7);

        // Calls FadeInFadeOut with a value chosen by flagship code before the shared voice line
        // plays; other flagship codes skip the fade call.
        if (SessionShipSavedData.Instance().currentFlagShipCode.Equals(Const.SHIP_CODE_o395))
        {
            SoundManager.Instance().FadeInFadeOut(false, 76);
        }
        else if (SessionShipSavedData.Instance().currentFlagShipCode.Equals(Const.SHIP_CODE_o116))
        {
            SoundManager.Instance().FadeInFadeOut(false, 75);
        }

        // The text is set at once and the component is also passed to LocalizationManager.AddText
        // with the same key. The text-showing VO methods below follow the same pattern.
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_SV_OUT_FIRST_JOB, false, false, 1.0f, true);
        if (TutorialText != null)
        {
            TutorialText.text = LocalizationManager.Instance.GetText("SV_VOICEOVER_SV_2a");
        }

        LocalizationManager.Instance.AddText(TutorialText, "SV_VOICEOVER_SV_2a");
    }

    public void VO_if_we_find_or_build()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_SV_IF_WE_FIND_OR_BUILD, false, false, 1.0f, true);
        if (TutorialText != null)
        {
            TutorialText.text = LocalizationManager.Instance.GetText("SV_IF_WE_FIND");
        }

        LocalizationManager.Instance.AddText(TutorialText, "SV_IF_WE_FIND");
    }

    public void VO_lets_send_probe()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_SS_LETS_SEND_PROBE, false, false, 1.0f, true);
        if (TutorialText != null)
        {
            TutorialText.text = LocalizationManager.Instance.GetText("SS_LETS_SEND_A_PROBE");
        }

        LocalizationManager.Instance.AddText(TutorialText, "SS_LETS_SEND_A_PROBE");
    }

    /// <summary>
    /// Plays audio only; the bubble text is left as it is.
    /// </summary>
    public void VO_probe_ready_sir()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_SYS_PROBE_READY_SIR, false, false, 1.0f, false);
    }

    public void VO_some_people_you_just()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_SS_SOME_PEOPLE_YOU_JUST, false, false, 1.0f, false);
    }

    public void VO_each_challenge_you_face()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_SS_EACH_CHALLENGE_YOU, false, false, 1.0f, false);
        if (TutorialText != null)
        {
            TutorialText.text = LocalizationManager.Instance.GetText("SS_EACH_CHALLENGE_YOU");
        }

        LocalizationManager.Instance.AddText(TutorialText, "SS_EACH_CHALLENGE_YOU");
    }

    public void VO_i_ll_be_in_comm()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_AM_I_WILL_BE_IN_COMM, false, false, 1.0f, false);
    }

    public void VO_as_for_knowing_how_to_get_back()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_PVP_AS_FOR_KNOWING_HOW_TO_GET, false, false, 1.0f, false);
        if (TutorialText != null)
        {
            TutorialText.text = LocalizationManager.Instance.GetText("PVP_AS_FOR_KNOWING_HOW_TO_GET");
        }

        LocalizationManager.Instance.AddText(TutorialText, "PVP_AS_FOR_KNOWING_HOW_TO_GET");
    }

    #endregion VOfunc

    #region Shipview Tutorial State Functions

    public GameObject skipButtonGO;
    public Button skipButton;

    /// <summary>
    /// Runs after the ship-view voice-over: hides the skip button and HUD buttons, then moves on to
    /// building a room either on its own after 1 s or at once when the continue button is tapped.
    /// The tap handler cancels the pending Invoke so the build sequence is not entered twice.
    /// Invoke and CancelInvoke use the method name as a string, so renaming
    /// DirectlyFocusOnEmptyRoom breaks both.
    /// </summary>
    public void OnVoiceOverCompleteForShipview()
    {
        skipButtonGO.SetActive(false);
        ShowAllButton(false);
        Invoke("DirectlyFocusOnEmptyRoom", 1.0f);
        TutorialNextButton.onClick.RemoveAllListeners();
        TutorialNextButton.onClick.AddListener(() =>
        {
            if (IsInvoking("DirectlyFocusOnEmptyRoom"))
            {
                CancelInvoke("DirectlyFocusOnEmptyRoom");
            }
            DirectlyFocusOnEmptyRoom();
        });
    }

    private void DirectlyFocusOnEmptyRoom()
    {
        ChangeStateToBuildRoom();
    }

    /// <summary>
    /// Called when ever you want to send players to room build sequence and directly focus on an empty room
    /// </summary>
    private void ChangeStateToBuildRoom()
    {
        // Cancels any pending auto-advance in case the button got here first. It saves PREBUILDINS
        // as true and hides the continue button before the state change.
        CancelInvoke("DirectlyFocusOnEmptyRoom");
        ShowAllButton(false);
        HideInstruction();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1.0f, false);
        TutorialSessionSavedData.Instance().SaveTutorialData("PREBUILDINS", true);
        TutorialNextButton.gameObject.SetActive(false);
        TutorialBuildRoom();
    }

    private void TutorialBuildRoom()
    {
        ChangeState<TutorialSVBuildRoom>();
    }

    #endregion Shipview Tutorial State Functions

    /// <summary>
    /// Runs the handler stored for the current VO index. A missing key throws KeyNotFoundException,
    /// unlike NextAMEventInstruction, which checks first.
    /// </summary>
    public void NextVO()
    {
        voiceOverEventDict[_iVOeventIndex](_iVOeventIndex);
    }

    public void NextIntroInstruction()
    {
        instructionEventDict[_iEventIndex](_iEventIndex);
    }

    /// <summary>
    /// Away-mission steps go through TutorialManager.FireEvent rather than this machine's own
    /// dictionaries.
    /// </summary>
    public void SkipAMMapInstruction()
    {
        MainDriver.Instance()._tutManager.FireEvent("SKIPAMINSTRUCTION");
    }

    public void HideAMInstructionOnly()
    {
        MainDriver.Instance()._tutManager.FireEvent("HIDEINSTRUCTION");
    }

    public void NextSystemIntroInstruction()
    {
        systemIntroEventDict[_iSystemEventIndex](_iSystemEventIndex);
    }

    public void NextAMEventInstruction()
    {
        // Unknown indices are ignored, so running past the last away-mission step does nothing.
        if (AMIntroEventDict.ContainsKey(_iAMIntroEventIndex))
        {
            AMIntroEventDict[_iAMIntroEventIndex](_iAMIntroEventIndex);
        }
    }

    #region Fleet View Tutorial functions

    public void NextFleetintroEventInstruction()
    {
        FleetIntroEventDict[_iFleetIntroEventIndex](_iFleetIntroEventIndex);
    }
    #endregion

    /// <summary>
    /// Caches the focus Animator for StepBuildRoomDeFocus. When circleRadiusMultiplier is positive,
    /// the circle image is resized to 200 times it on each side (1.5 gives 300 by 300; 0 keeps the
    /// current size). The focus is placed at (x, y) at once, but only after time seconds is it
    /// shown and CircleInAnim played.
    /// </summary>
    public IEnumerator StepBuildRoomFocus(float time, float x, float y, float circleRadiusMultiplier = 0)
    {
        MainDriver.Instance()._tutManager.focusUIAnim = MainDriver.Instance()._tutManager.focusUI.GetComponent<Animator>();
        if (circleRadiusMultiplier > 0)
        {
            RectTransform childRectTransform = MainDriver.Instance()._tutManager.focusUI.transform.Find("Image").GetComponent<RectTransform>();
            childRectTransform.sizeDelta = new Vector2(200f * circleRadiusMultiplier, 200f * circleRadiusMultiplier);
        }
        RectTransform rectTrans = MainDriver.Instance()._tutManager.focusUI.GetComponent<RectTransform>();
        rectTrans.anchoredPosition = new Vector3(x, y, 0f);

        yield return new WaitForSeconds(time);

        MainDriver.Instance()._tutManager.focusUI.SetActive(true);
        MainDriver.Instance()._tutManager.focusUIAnim.Play("CircleInAnim");
    }

    /// <summary>
    /// Uses the Animator cached by StepBuildRoomFocus, so that must have run first. The focus
    /// object is switched off 1.1 s later through Invoke by name, after the out animation.
    /// </summary>
    public void StepBuildRoomDeFocus()
    {
        MainDriver.Instance()._tutManager.focusUIAnim.Play("CircleOutAnim");
        Invoke("DisableFocusUI", 1.1f);
    }

    /// <summary>
    /// The null check covers a focus object destroyed during the 1.1 s delay.
    /// </summary>
    private void DisableFocusUI()
    {
        if (MainDriver.Instance()._tutManager.focusUI != null)
        {
            MainDriver.Instance()._tutManager.focusUI.SetActive(false);
        }
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps local position and anchors, so the focus keeps
    /// its anchored placement relative to the HUD rather than its world position.
    /// ChangeParentGOWithDelay reparents the same way after a wait.
    /// </summary>
    private void ChangeParentofFocusObj()
    {
        if (MainDriver.Instance()._tutManager.focusUI != null)
        {
            MainDriver.Instance()._tutManager.focusUI.transform.SetParent(Hud.Instance().gameObject.transform, false);
        }
    }

    public IEnumerator ChangeParentGOWithDelay(GameObject Go, float time)
    {
        yield return new WaitForSeconds(time);
        MainDriver.Instance()._tutManager.focusUI.transform.SetParent(Go.transform, false);
    }

    public IEnumerator EnableDisableFocusWithDelay(float time, bool enable = false)
    {
        yield return new WaitForSeconds(time);
        MainDriver.Instance()._tutManager.focusUI.SetActive(enable);
    }

    /// <summary>
    /// Anchors the banner and the pop-up message at the top centre with a top pivot, so their top
    /// edges sit 142 units below the top of the HUDUI rect.
    /// </summary>
    public void SetBannerPopupPositionForTutorial()
    {
        GameObject BannerGO = HUDUI.Instance().transform.Find("Banner").gameObject;
        GameObject PopUpGO = HUDUI.Instance().transform.Find("PopUpMsg").gameObject;
        RectTransform RTBanner = BannerGO.transform.GetComponent<RectTransform>();
        RectTransform RTPopup = PopUpGO.transform.GetComponent<RectTransform>();

        RTBanner.anchorMin = new Vector2(0.5f, 1f);
        RTBanner.anchorMax = new Vector2(0.5f, 1f);
        RTBanner.pivot = new Vector2(0.5f, 1f);

        RTPopup.anchorMin = new Vector2(0.5f, 1f);
        RTPopup.anchorMax = new Vector2(0.5f, 1f);
        RTPopup.pivot = new Vector2(0.5f, 1f);

        RTBanner.anchoredPosition = new Vector2(0f, -142f);
        RTPopup.anchoredPosition = new Vector2(0f, -142f);
    }

    /// <summary>
    /// Shows text in the speech bubble and rewires the continue button. Raycasts are turned off on
    /// the panel background so it does not block taps on the UI behind it. Old listeners are
    /// removed first, so only this call's callback runs. On tap, every named Invoke in
    /// invokedMethods is cancelled (the array must not be null), a tap sound plays and callback(0)
    /// runs. The button's arrow image is disabled even when withNextButton shows the button.
    /// </summary>
    public void ShowInstruction(string instruction, Action<int> callback, string[] invokedMethods, bool withNextButton = false)
    {
        TutorialPanel.GetComponent<Image>().raycastTarget = false;
        if (TutorialPanel.activeInHierarchy == false)
        {
            TutorialPanel.SetActive(true);
        }

        TutorialText.text = instruction;

        TutorialNextButton.gameObject.SetActive(withNextButton);
        TutorialNextButton.transform.Find("Image").GetComponent<Image>().enabled = false;
        TutorialNextButton.onClick.RemoveAllListeners();
        TutorialNextButton.onClick.AddListener(() =>
        {
            for (int i = 0; i < invokedMethods.Length; i++)
            {
                CancelInvoke(invokedMethods[i]);
            }

            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1.0f, false);
            if (callback != null)
            {
                callback(0);
            }
        });
    }

    public void HideInstruction()
    {
        TutorialPanel.SetActive(false);
    }

    #region FIND_ELEMENTS

    /// <summary>
    /// Finds each combat element only while its field is still null, so later calls reuse them;
    /// attackHUD must be set before the end-turn lookup. The end-turn Button component is disabled,
    /// which stops its clicks until something enables it again.
    /// </summary>
    public void InitializeCombatCanvasElements()
    {
        if (playerInfoHUD == null)
        {
            playerInfoHUD = GameObject.Find("PlayerInfoHudPanel");
        }

        if (attackHUD == null)
        {
            attackHUD = AMManager.Instance().attackHUD;
        }

        if (skipTurnButton == null)
        {
            skipTurnButton = attackHUD.transform.Find("EndTurnButton").gameObject;
        }

        skipTurnButton.GetComponent<Button>().enabled = false;
    }

    /// <summary>
    /// Moves the intro on to choosing the ship and its captain.
    /// </summary>
    public void ShowChooseCaptain()
    {
        ChangeState<TutorialSVChooseShipCaptain>();
    }

    // Voice-overs of the intro screens (IntroductionOfGame): the first and third intro alerts,
    // then the committee line that the intro stops when it ends or is skipped.
    public void Intro_VO_One()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_INTRO_ALERT1);
    }

    public void Intro_VO_Three()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_INTRO_ALERT3);
    }

    public void Intro_VO_Four()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_INTRO_COMMITTEE_001);
    }

    /// <summary>
    /// Returns at once. The coroutine polls every frame until the sector manager has a cut scene,
    /// with no time limit, then shows msg there.
    /// </summary>
    public void ShowInstructionAtCutScene(string msg)
    {
        StartCoroutine(WaitForCutSceneToBeLoaded(msg));
    }

    private IEnumerator WaitForCutSceneToBeLoaded(string msg)
    {
        while (PSectorManager.Instance().cutSceneObj == null)
        {
            yield return null;
        }
        PSectorManager.Instance().cutSceneObj.GetComponent<CutScene>().ShowInstruction(msg,false);
    }

    /// <summary>
    /// Waits a fixed 1 s rather than checking the officer panel, then calls callback(0) if one is
    /// given.
    /// </summary>
    public IEnumerator WaitForOfficerPanelToBeInitialized(Action<int> callback)
    {
        yield return new WaitForSeconds(1f);
        if (callback != null)
        {
            callback(0);
        }
    }

    #endregion FIND_ELEMENTS

    #endregion AM Tutorial
}
