/*
 * Runs the ship-view tutorial step that has the player finish the default room, assign crew, rush
 * production and collect the resource, then changes state to TutorialSVUnassignCrew. Enter looks
 * up the flagship's default room, caches the room option buttons and replaces their click
 * listeners. It then resumes from the saved checkpoint: FINISHROOM, ASSIGNCREW, BUYROOM, RUSHROOM
 * or COLLRESOURCE. Execute polls the room state machine and the step flags every frame to move
 * between steps, and the CollectCommand handler finishes the collect step. Each step saves its
 * checkpoint, and guard flags stop steps from running twice when both a tap and a timer can reach
 * them.
 */
using Framework.StateMachine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ShipViewEnum = ShipView;
using HUDEnum = Hud;

public class TutorialGenerateCommand : State
{
    /// <summary>
    /// The owning tutorial state machine, fetched in Enter; it holds the shared hand gesture,
    /// speech panel, instruction dictionary and _iEventIndex that this state drives.
    /// </summary>
    TutorialStateMachine instance;
    /// <summary>
    /// State machine of the room at the machine's default room row and column; Execute polls its
    /// roomState and timer to advance the steps.
    /// </summary>
    RoomStateMachine rsm;
    GameObject roomObj;
    GameObject blackBG;
    GameObject roomOptionPanel;
    /// <summary>
    /// Room at the row and column parsed from the flagship's defaultshiproom; the collect indicator
    /// is parented to it.
    /// </summary>
    GameObject roomToCollect;
    /// <summary>
    /// Instance of the TutorialStepThree prefab shown over roomToCollect during the collect step
    /// and destroyed in Exit.
    /// </summary>
    GameObject indicator;
    GameObject indicatorFrame;
    Button speedUpBtnGO;
    Button moveBtn;
    Button assignBtn;
    Button rushBtn;
    Button inventoryBtn;
    Button destroyBtn;
    Button unAssignBtn;
    Button continueBtn;
    RectTransform rectTrans;
    Text instructionText;
    /// <summary>
    /// Pending 4-second switch to TutorialSVUnassignCrew, kept so the continue tap can stop it
    /// before changing state itself.
    /// </summary>
    Coroutine delayedSwitch;

    /// <summary>
    /// Together with isRoomFinishDoneFromSaving, lets Execute show the pre-assign message once
    /// after a FINISHROOM restore.
    /// </summary>
    bool isSpeedUp = false;
    bool isVoiceDone = false;
    bool isAssignDone = false;
    bool isRushDone = false;
    /// <summary>
    /// Set by a restored checkpoint so Execute closes the room options panel once the zoom on the
    /// room ends.
    /// </summary>
    bool isRoomFinishSaveDone = false;
    bool isAssignCrewSaveDone = false;
    /// <summary>
    /// Marks that the collect step may run; Execute checks it against the room timer.
    /// </summary>
    bool isResourceReady = false;
    /// <summary>
    /// One-shot latches read and cleared by Execute and the step methods; the shown and done flags
    /// guard methods that more than one trigger can reach.
    /// </summary>
    private bool isConstructionInProgress;
    private bool isGenerationInProgress;
    private bool isCommandCollected;
    private bool isRoomConstructionFinished;
    private bool isAssignCrewInstructionDone;
    private bool isRushInstructionShown;
    private bool isPreAssignMessageShown;
    private bool isRoomFinishDoneFromSaving;


    public override void Enter()
    {
        // Fetched first because every later step reads or writes the machine's members.
        instance = GetMachine<TutorialStateMachine>();
        base.Enter();
        // Stops coroutines still running on the machine, such as delayed switches or focus
        // animations, before this state starts its own.
        instance.StopAllCoroutines();
        InitializeInstructionEventDictionary();
        // Starting at 1 runs the dictionary's first entry, which only moves the index to 2 and
        // shows nothing.
        instance._iEventIndex = 1;
        //Display first instruction in the sequence from dictionary
        instance.instructionEventDict[instance._iEventIndex].Invoke(instance._iEventIndex);
        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SHIP_VIEW.ToString(), "TutorialGenerateCommand", 5, false);
        ShipDataStruct d = GameInfoController.Instance().GetShipsDataDict()[SessionShipSavedData.Instance().currentFlagShipCode];
        // Row and column are the first two entries of defaultshiproom; TryParse writes 0 when an
        // entry is not a number.
        int.TryParse(d.defaultshiproom[0].ToString(), out instance.row);
        int.TryParse(d.defaultshiproom[1].ToString(), out instance.col);
        blackBG = Hud.Instance().gameObject.transform.Find("BlackBG").gameObject;
        roomToCollect = Ship.Instance().getRoomObjectUsingRowAndCol(instance.row, instance.col);
        indicator = GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("TutorialStepThree"));
        indicatorFrame = indicator.transform.Find("Canvas/Frame").gameObject;
        // Hidden until the collect step reparents and shows it.
        indicator.SetActive(false);
        HUDEnum.Instance().isTutorialBtn = true;
        instance.UpdateRoomRowCol();
        roomObj = Ship.Instance().getRoomObjectUsingRowAndCol(instance.defaultRoomRow, instance.defaultRoomCol);
        rsm = roomObj.GetComponent<RoomStateMachine>();
        roomOptionPanel = HUDEnum.Instance().go_RoomOptionsPanel;
        instance.CreateTutorialSpeechBubble(Hud.Instance().transform);
        // Resumes from the last saved checkpoint. FINISHROOM and ASSIGNCREW zoom onto the room and
        // mark their step done, and BUYROOM reopens the room options for user A only. RUSHROOM and
        // COLLRESOURCE are handled further down because they need continueBtn, which is looked up
        // after the buttons.
        if (!string.IsNullOrEmpty(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView) && MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "FINISHROOM")
        {
            UIManager.Instance().filledRoomClicked = rsm.gameObject;
            ShipView.Instance().setTileToZoom(rsm.gameObject, 15);
            // With isRoomFinishDoneFromSaving, this lets Execute show the pre-assign message once
            // the zoom ends and no popup is open.
            isSpeedUp = true;
            isRoomFinishDoneFromSaving = true;
            blackBG.SetActive(false);
            isRoomFinishSaveDone = true;
            instance.ShowAllButton(false);
            HideInstruction();
        }
        else if (!string.IsNullOrEmpty(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView) && MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "ASSIGNCREW")
        {
            UIManager.Instance().filledRoomClicked = rsm.gameObject;
            ShipView.Instance().setTileToZoom(rsm.gameObject, 15);
            // Execute sees isAssignDone and moves on to the rush instruction, or for user B to
            // waiting on the timer.
            isAssignDone = true;
            blackBG.SetActive(false);
            isAssignCrewSaveDone = true;
            instance.ShowAllButton(false);
        }
        else if (!string.IsNullOrEmpty(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView) && MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "BUYROOM" && MainDriver.Instance().IsUserA)
        {
            UIManager.Instance().filledRoomClicked = rsm.gameObject;
            instance.CreateRoomOption(rsm, true);
            instance.ShowAllButton(false);
        }

        rectTrans = instance.TutorialHandTapGesture.GetComponent<RectTransform>();
        // The finish action lives on the panel's UpgradeButton; the other lookups cache buttons so
        // the steps can lock them and Exit can unlock them.
        speedUpBtnGO = roomOptionPanel.transform.Find("Panel/UpgradeButton").GetComponent<Button>();
        moveBtn = roomOptionPanel.transform.Find("Panel/MoveButton").GetComponent<Button>();
        assignBtn = roomOptionPanel.transform.Find("Panel/AssignButton").GetComponent<Button>();
        rushBtn = roomOptionPanel.transform.Find("Panel/RushButton").GetComponent<Button>();
        inventoryBtn = roomOptionPanel.transform.Find("Panel/InventoryButton").GetComponent<Button>();
        destroyBtn = roomOptionPanel.transform.Find("Panel/DeconstructButton").GetComponent<Button>();
        unAssignBtn = roomOptionPanel.transform.Find("Panel/UnAssignButton").GetComponent<Button>();
        if (MainDriver.Instance().IsUserA)
        {
            PlaceTutorialHandGestureOnFinishButtonOfRoomOption();
        }
        roomOptionPanel.transform.Find("Panel/MoveButton").GetComponent<Button>().interactable = false;
        roomOptionPanel.transform.Find("Panel/UnAssignButton").GetComponent<Button>().interactable = false;
        continueBtn = instance.TutorialPanel.transform.Find("PopUpBG/Speech/Continue").GetComponent<Button>();
        instructionText = instance.TutorialPanel.transform.Find("PopUpBG/Speech/Title").GetComponent<Text>();
        // Removing all listeners first replaces the panel's normal handlers, so taps run only the
        // tutorial actions below.
        speedUpBtnGO.GetComponent<Button>().onClick.RemoveAllListeners();
        speedUpBtnGO.GetComponent<Button>().onClick.AddListener(() => { RoomFinishButtonAction(); });
        assignBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        assignBtn.GetComponent<Button>().onClick.AddListener(() => { AssignButtonAction(); });
        rushBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        // Rush tap marks the rush done and removes its own listener, so a second tap does nothing
        // here; focus is cleared after 0.1 seconds.
        rushBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
            isRushDone = true;
            blackBG.SetActive(false);
            rushBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            instance.Invoke("StepBuildRoomDeFocus", 0.1f);
            instance.StartCoroutine(instance.EnableDisableFocusWithDelay(1, false));
        });
        // A RUSHROOM restore repeats what CollectResourceAfterRushDone shows: the indicator 0.75
        // units above the room, and a hidden continue button that the CollectCommand handler later
        // reveals.
        if (!string.IsNullOrEmpty(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView) && MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "RUSHROOM")
        {
            UIManager.Instance().filledRoomClicked = rsm.gameObject;
            ShipView.Instance().setTileToZoom(rsm.gameObject, 15);
            ShowInstruction("Collect those resource");
            indicator.transform.SetParent(roomToCollect.transform, false);
            indicator.SetActive(true);
            indicator.transform.localPosition = new Vector3(0, 0.75f, 1);
            indicatorFrame.SetActive(false);
            isResourceReady = true;
            continueBtn.onClick.RemoveAllListeners();
            continueBtn.onClick.AddListener(() => {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
                instance.ChangeState<TutorialSVUnassignCrew>();
            });
            continueBtn.gameObject.SetActive(false);
        }
        // A COLLRESOURCE restore skips straight to the closing message and the timed switch to the
        // unassign state.
        if (!string.IsNullOrEmpty(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView) && MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "COLLRESOURCE")
        {
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_19);
            UIManager.Instance().filledRoomClicked = rsm.gameObject;
            ShipView.Instance().setTileToZoom(rsm.gameObject, 15);
            isCommandCollected = true;
            continueBtn.onClick.RemoveAllListeners();
            continueBtn.onClick.AddListener(() => {
                if (delayedSwitch != null)
                    instance.StopCoroutine(delayedSwitch);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
                instance.ChangeState<TutorialSVUnassignCrew>();
            });
            if (MainDriver.Instance().IsUserA)
                ShowInstruction(LocalizationManager.Instance.GetText("TUTORIAL_GENERATE_COMMAND3"));
            else
                ShowInstruction(LocalizationManager.Instance.GetText("TUTORIAL_GENERATE_COMMAND3_USER_B"));
            // Advances to the unassign state after 4 seconds unless continue is pressed first. The
            // continue handler stops this coroutine.
            delayedSwitch = instance.StartCoroutine(instance.changeStateWithDelay("TutorialSVUnassignCrew", 4));
        }
        // Subscribed last, after continueBtn and the indicator exist, because the handler uses
        // both; Exit removes the subscription.
        TutorialManager.CollectCommand += TutorialManager_CollectCommand;
    }

    /// <summary>
    /// Runs when TutorialManager raises CollectCommand and ignores the int argument. It saves
    /// COLLRESOURCE, shows the closing message and the continue button, and starts a 4-second
    /// switch that the continue tap cancels before switching itself.
    /// </summary>
    private void TutorialManager_CollectCommand(int obj)
    {
        isCommandCollected = true;
        continueBtn.gameObject.SetActive(true);
        indicator.SetActive(false);
        if (MainDriver.Instance().IsUserA)
        {
            ShowInstruction(LocalizationManager.Instance.GetText("TUTORIAL_GENERATE_COMMAND3"));
        }
        else
            ShowInstruction(LocalizationManager.Instance.GetText("TUTORIAL_GENERATE_COMMAND3_USER_B"));
        TutorialSessionSavedData.Instance().SaveTutorialData("COLLRESOURCE", true);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_19);
        delayedSwitch = instance.StartCoroutine(instance.changeStateWithDelay("TutorialSVUnassignCrew", 4));
        continueBtn.onClick.RemoveAllListeners();
        continueBtn.onClick.AddListener(() => {
            if (delayedSwitch != null)
                instance.StopCoroutine(delayedSwitch);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
            instance.ChangeState<TutorialSVUnassignCrew>();
        });
    }

    public override void Execute()
    {
        // Once the zoom on the room ends, the room options panel opened by a restored checkpoint
        // is closed; each save flag is cleared so this runs once.
        if (!ShipView.Instance()._zoomOnRoom)
        {
            if (isRoomFinishSaveDone)
            {
                isRoomFinishSaveDone = false;
                roomOptionPanel.SetActive(false);
            }
            if (isAssignCrewSaveDone)
            {
                isAssignCrewSaveDone = false;
                roomOptionPanel.SetActive(false);
            }
        }
        // After a FINISHROOM restore, this waits until no popup is open, the zoom has ended and
        // the panel is closed, then shows the pre-assign message; both flags are cleared so it
        // fires once.
        if (!isVoiceDone && !Hud.Instance().popupMsgGO.activeInHierarchy && !ShipView.Instance()._zoomOnRoom && isSpeedUp && !roomOptionPanel.activeInHierarchy && isRoomFinishDoneFromSaving)
        {
            isVoiceDone = true;
            isRoomFinishDoneFromSaving = false;
            PreAssignMessage();
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_14);
        }

        // Latches that the room entered Construction. If it later reads Idle, building ended
        // without the finish tap, so RoomFinishButtonAction runs, and its own guard stops a second
        // run.
        if (!isConstructionInProgress && rsm != null)
        {
            if (rsm.roomState == ShipViewEnum.RoomState.Construction)
            {
                isConstructionInProgress = true;
            }
        }
        if (isConstructionInProgress && rsm.roomState == ShipViewEnum.RoomState.Idle)
        {
            isConstructionInProgress = false;
            RoomFinishButtonAction();
        }

        // Latches the Assigned state; HurryInstruction consumes it when the timer has already
        // completed.
        if (!isGenerationInProgress && rsm != null)
        {
            if (rsm.roomState == ShipViewEnum.RoomState.Assigned)
            {
                isGenerationInProgress = true;
            }
        }
        // After collection the room collider is disabled every frame, so taps on the room no
        // longer reach it.
        if (isCommandCollected)
        {
            rsm.GetComponent<BoxCollider2D>().enabled = false;
        }
        // User A gets the hurry instruction once. User B has no rush step, so isResourceReady is
        // set and the branch below waits for the timer.
        if (isAssignDone && !isRushDone && !isRushInstructionShown)
        {
            if (MainDriver.Instance().IsUserA)
            {
                isRushInstructionShown = true;
                HurryInstruction();
            }
            else
            {
                isResourceReady = true;
            }
        }
        // Collect step for when the production timer finishes without a rush. For user B: room
        // assigned, timer done, isRushDone false, so this runs, and CollectResourceAfterRushDone
        // sets isRushDone, which closes the branch.
        if (isResourceReady && !isRushDone && rsm != null && (rsm.roomState == ShipViewEnum.RoomState.Assigned) && rsm._timer.isTimerCompleted)
        {
            isResourceReady = false;
            CollectResourceAfterRushDone();
        }
        // After the rush step has set isRushDone, a popup showing while the room is still assigned
        // triggers the collect step; CollectResourceAfterRushDone sets isResourceReady, so this
        // does not repeat.
        if (isRushDone && !isResourceReady && Hud.Instance().popupMsgGO.activeInHierarchy)
        {
            if (rsm.roomState == ShipViewEnum.RoomState.Assigned)
            {
                CollectResourceAfterRushDone();
            }
        }

    }

    public override void Exit()
    {
        base.Exit();
        // Unsubscribing keeps the CollectCommand handler from running after this state has been
        // left.
        TutorialManager.CollectCommand -= TutorialManager_CollectCommand;
        // Undoes the locks set by the assign and rush steps so the room options work normally in
        // later states.
        moveBtn.interactable = true;
        speedUpBtnGO.interactable = true;
        rushBtn.interactable = true;
        inventoryBtn.interactable = true;
        destroyBtn.interactable = true;
        moveBtn.interactable = true;
        speedUpBtnGO.interactable = true;
        unAssignBtn.interactable = true;
        // The indicator instance was created in Enter, so it is destroyed here.
        instance.DestroyElement(indicator);
        if (!instance.TutorialPanel.gameObject.activeSelf)
        {
            HideInstruction();
        }
    }
    /// <summary>
    /// Parents the hand under the finish button, 146 units to its left, mirrored by the -1 x scale
    /// so it faces the button.
    /// </summary>
    void PlaceTutorialHandGestureOnFinishButtonOfRoomOption()
    {
        instance.TutorialHandTapGesture.transform.SetParent(speedUpBtnGO.transform, false);
        rectTrans.anchoredPosition = new Vector2(-146, -3);
        rectTrans.localScale = new Vector2(-1, 1);
        instance.TutorialHandTapGesture.SetActive(true);
    }

    /// <summary>
    /// Guarded because both the Next button set in PreAssignMessage and dictionary entry 3 call it.
    /// It reopens the room options, moves the hand and focus overlay onto the assign button, and
    /// locks the other buttons so only assign can be used.
    /// </summary>
    void PlaceTutoralHandGestureOnAssignButton()
    {
        if (isAssignCrewInstructionDone)
        {
            return;
        }
        isAssignCrewInstructionDone = true;
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
        instance.TutorialHandTapGesture.transform.SetParent(assignBtn.transform, false);
        instance.stage = 0;
        instance.CreateRoomOption(rsm, true);
        rectTrans = instance.TutorialHandTapGesture.GetComponent<RectTransform>();
        rectTrans.anchoredPosition = new Vector2(24f, 11.6f);
        rectTrans.sizeDelta = new Vector2(250, 200);
        rectTrans.localScale = new Vector2(1, 1);
        instance.TutorialHandTapGesture.SetActive(true);
        moveBtn.interactable = false;
        speedUpBtnGO.interactable = false;
        rushBtn.interactable = false;
        inventoryBtn.interactable = false;
        destroyBtn.interactable = false;
        MainDriver.Instance()._tutManager.focusUI.transform.SetParent(assignBtn.transform, false);
        instance.StartCoroutine(instance.StepBuildRoomFocus(0.2f, 0f, 0f));
    }

    /// <summary>
    /// Reached from the finish tap and from Execute when construction ends, so the guard keeps it
    /// to one run. It saves FINISHROOM so a restart resumes from the matching branch in Enter.
    /// </summary>
    void RoomFinishButtonAction()
    {
        if (isRoomConstructionFinished)
        {
            return;
        }
        isRoomConstructionFinished = true;
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        isSpeedUp = true;
        blackBG.SetActive(false);
        TutorialSessionSavedData.Instance().SaveTutorialData("FINISHROOM", true);
        speedUpBtnGO.GetComponent<Button>().onClick.RemoveAllListeners();
        instance.TutorialHandTapGesture.SetActive(false);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_WELL_DONE_CAPTAIN);
        ShowInstruction(LocalizationManager.Instance.GetText("WELL_DONE_CAPTAIN"));
        // Advances on its own after 6 seconds; index 2 matches the dictionary entry that calls
        // PreAssignMessage, the same step the Next button runs.
        instance.Invoke("NextIntroInstruction", 6);
        instance._iEventIndex = 2;
        instance.TutorialNextButton.onClick.RemoveAllListeners();
        instance.TutorialNextButton.onClick.AddListener(() =>
        {
            // CancelInvoke drops every pending Invoke on the machine, including the 6-second
            // advance, before moving on by hand.
            instance.CancelInvoke();
            PreAssignMessage();
        });
    }

    /// <summary>
    /// Closes the room options and saves ASSIGNCREW; Execute then sees isAssignDone and starts the
    /// rush step. The listener removes itself, so this runs once per wiring.
    /// </summary>
    void AssignButtonAction()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        Hud.Instance().ShowRoomOptions(false, rsm);
        isAssignDone = true;
        blackBG.SetActive(false);
        TutorialSessionSavedData.Instance().SaveTutorialData("ASSIGNCREW", true);
        assignBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        instance.Invoke("StepBuildRoomDeFocus", 0.1f);
    }

    /// <summary>
    /// Shown once to user A after assigning. Index 4 matches the dictionary entry that opens the
    /// rush step, reached by the 8-second Invoke or by the Next button.
    /// </summary>
    void HurryInstruction()
    {
        ShowInstruction(LocalizationManager.Instance.GetText("TUTORIAL_GENERATE_COMMAND2"));
        instance.ShowOrHideTutorialNextButton(true);

        instance.Invoke("NextIntroInstruction", 8);
        instance._iEventIndex = 4;
        instance.TutorialNextButton.onClick.RemoveAllListeners();
        instance.TutorialNextButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
            instance.CancelInvoke();
            AutoHurryPopUp();
        });
        // If the timer already completed while Assigned was latched, the resource is marked ready
        // at once.
        if (rsm != null && (rsm.roomState == ShipViewEnum.RoomState.Assigned) && rsm._timer.isTimerCompleted && isGenerationInProgress)
        {
            isGenerationInProgress = false;
            isResourceReady = true;
        }
    }

    /// <summary>
    /// Reopens the room options with the hand and focus on the rush button, and locks move, finish
    /// and unassign. isRushDone is set here, before any tap, so Execute's timer branch stops and
    /// the popup branch takes over the collect step.
    /// </summary>
    void AutoHurryPopUp()
    {
        if (isRushDone)
        {
            return;
        }
        roomOptionPanel.SetActive(true);
        instance.CreateRoomOption(rsm, true);
        instance.TutorialHandTapGesture.transform.SetParent(rushBtn.transform, false);
        instance.TutorialHandTapGesture.transform.GetComponent<RectTransform>().localPosition = new Vector3(144, -54, 0);
        instance.TutorialHandTapGesture.transform.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        HideInstruction();
        instance.TutorialHandTapGesture.SetActive(true);
        moveBtn.interactable = false;
        speedUpBtnGO.interactable = false;
        unAssignBtn.interactable = false;
        isRushDone = true;
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_15);
        MainDriver.Instance()._tutManager.focusUI.transform.SetParent(rushBtn.transform, false);
        instance.StartCoroutine(instance.StepBuildRoomFocus(0.2f, 0f, 0f));
    }


    /// <summary>
    /// Closes a RushAlertPopUp found by name and clears PopUp's current popup and its exists
    /// status.
    /// </summary>
    void CollectResourceAfterRushDone()
    {
        if (GameObject.Find("RushAlertPopUp") != null)
        {
            GameObject.Destroy(GameObject.Find("RushAlertPopUp"));
            PopUp.Instance()._popupObject = null;
            PopUp.Instance().SetPopupExistsStatus(false);
        }
        // Clearing isAssignDone stops Execute's rush branch, and saving RUSHROOM makes a restart
        // resume at the collect step.
        isAssignDone = false;
        isRushDone = true;
        TutorialSessionSavedData.Instance().SaveTutorialData("RUSHROOM", true);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_AM_EXCELLENT_WORK);
        ShowInstruction(LocalizationManager.Instance.GetText("COLLECT_RESOURCE"));
        instance.ShowOrHideTutorialNextButton(false);
        // The indicator sits 0.75 units above the room to collect; continue stays hidden until the
        // CollectCommand handler shows it.
        indicator.transform.SetParent(roomToCollect.transform, false);
        indicator.SetActive(true);
        indicator.transform.localPosition = new Vector3(0, 0.75f, 1);
        indicatorFrame.SetActive(false);
        isResourceReady = true;
        continueBtn.onClick.RemoveAllListeners();
        continueBtn.onClick.AddListener(() => {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
            instance.ChangeState<TutorialSVUnassignCrew>();
        });
        continueBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Guarded because Execute's restore path, the Next button set in RoomFinishButtonAction and
    /// dictionary entry 2 all call it. Index 3 matches the entry that moves the hand to the assign
    /// button.
    /// </summary>
    void PreAssignMessage()
    {
        if (isPreAssignMessageShown)
        {
            return;
        }
        isPreAssignMessageShown = true;
        ShowInstruction(LocalizationManager.Instance.GetText("TUTORIAL_GENERATE_COMMAND1"));
        // The panel is enabled again after 0.3 seconds through a coroutine on the machine.
        instance.StartCoroutine(instance.EnableDisableObject(instance.TutorialPanel, 0.3f, true));
        instance.Invoke("NextIntroInstruction", 8);
        instance._iEventIndex = 3;
        instance.TutorialNextButton.onClick.RemoveAllListeners();
        instance.TutorialNextButton.onClick.AddListener(() =>
        {
            instance.CancelInvoke();
            HideInstruction();
            PlaceTutoralHandGestureOnAssignButton();
        });
    }
    /// <summary>
    /// All instructions share one panel, so setting the text also makes the panel visible.
    /// </summary>
    void ShowInstruction(string msg)
    {
        instance.TutorialPanel.SetActive(true);
        instructionText.text = msg;
    }

    void HideInstruction()
    {
        instance.TutorialPanel.SetActive(false);
    }
    /// <summary>
    /// Maps each step index to its action so steps can be run by _iEventIndex; the step methods set
    /// the index to point at the entry that follows them.
    /// </summary>
    void InitializeInstructionEventDictionary()
    {
        instance.instructionEventDict = new Dictionary<int, System.Action<int>>();
        instance.instructionEventDict.Add(1, (a) =>
        {
            instance._iEventIndex = 2;
        });
        instance.instructionEventDict.Add(2, (a) =>
        {
            instance._iEventIndex = 3;
            PreAssignMessage();
        });
        instance.instructionEventDict.Add(3, (a) =>
        {
            instance._iEventIndex = 4;
            HideInstruction();
            PlaceTutoralHandGestureOnAssignButton();
        });
        instance.instructionEventDict.Add(4, (a) =>
        {
            AutoHurryPopUp();
        });
    }

}
