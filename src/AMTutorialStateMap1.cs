/*
 * Guides two player characters in turn through the first away-mission map by lighting one
 * directional button at a time and showing instructions. TutorialManager events drive it. Each
 * finished move advances the current player's index into that player's button sequence. When the
 * sequence runs out, the player is at an alien device, and bulb clicks and device activation then
 * run that player's next steps. Steps that wait on a Next button continue through
 * OnInstructionNextButtonClick, which walks instructionEventDict with its own counter.
 * currentPlayerIndex, updated on turn switches, selects the sequence and the per-player flags
 * every handler uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Framework.StateMachine;

public class AMTutorialStateMap1 : State
{
    TutorialStateMachine instance;
    /// <summary>
    /// Moves for player 0. Step1 lights index 0 on activation and each finished move lights the
    /// next entry; once the third entry is used, the following move ends the walk at the first
    /// alien device.
    /// </summary>
    string[] directionalButtonCodeArray = new string[] { "SE", "SE", "SW" };
    /// <summary>
    /// Moves for player 1, walked the same way, ending at the second alien device.
    /// </summary>
    string[] directionalButtonCodeArray2 = new string[] { "SW", "SW" };
    /// <summary>
    /// Last index handed out from each sequence; -1 before any, so the first call returns 0.
    /// </summary>
    int dbcArrayIndex1, dbcArrayIndex2;
    /// <summary>
    /// Set to 0 on Enter and to the index passed by turn switches; selects which sequence and which
    /// flags every event handler uses.
    /// </summary>
    int currentPlayerIndex;
    /// <summary>
    /// Guards PlayerActive so HUD setup and Step1 run once per Enter.
    /// </summary>
    bool awayMissionCanvasElementInitialized;

    #region Task 1
    /// <summary>
    /// Per-player progress flags; each handler checks its flag first, so a repeated event does not
    /// rerun its step.
    /// </summary>
    bool hasPlayerReachedAtAlienDevice1, hasPlayerReachedAtAlienDevice2;
    bool hasPlayerClickedOnBulb1, hasPlayerClickedOnBulb2;
    bool hasPlayerActivatedAlienDevice1, hasPlayerActivatedAlienDevice2;
    /// <summary>
    /// When both are true, PlayerTurnGotSwitched stops changing currentPlayerIndex.
    /// </summary>
    bool player1TaskComplete, player2TaskComplete;
    #endregion


    #region Instructions
    /// <summary>
    /// Keys 1 to 4, reached in order by instructionCounter through OnInstructionNextButtonClick.
    /// </summary>
    Dictionary<int, Action<int>> instructionEventDict;
    int instructionCounter;

    GameObject examineButton, hackButton, closeButton;

    // Instructions
    string AM_TUTORIAL_INSTRUCTION1;
    string AM_TUTORIAL_INSTRUCTION2;
    string AM_TUTORIAL_INSTRUCTION3;
    string AM_TUTORIAL_INSTRUCTION4;
    string AM_TUTORIAL_INSTRUCTION6;
    string AM_TUTORIAL_INSTRUCTION7;
    string AM_TUTORIAL_INSTRUCTION8;

    // Objects
    GameObject alienDeviceBulb;
    #endregion

    void InitializeInstructionText()
    {
        AM_TUTORIAL_INSTRUCTION3 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION3");
        AM_TUTORIAL_INSTRUCTION4 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION4");
        AM_TUTORIAL_INSTRUCTION1 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION1");
        AM_TUTORIAL_INSTRUCTION2 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION2");
        AM_TUTORIAL_INSTRUCTION6 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION6");
        AM_TUTORIAL_INSTRUCTION7 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION7");
        AM_TUTORIAL_INSTRUCTION8 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION8");
    }

    public override void Enter()
    {
        base.Enter();
        instance = GetMachine<TutorialStateMachine>();
        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.AWAY_MISSION.ToString(), this.GetType().ToString(), (int)STGameManager.TUTORIAL_STATE.MIDDLE, false);

        // Set to -1 so the first GetNextIndexForDirecitionalButtonForPlayer call for each player
        // returns index 0.
        dbcArrayIndex1 = dbcArrayIndex2 = -1;

        instructionCounter = 0;
        currentPlayerIndex = 0;
        awayMissionCanvasElementInitialized = false;

        // Task 1
        hasPlayerReachedAtAlienDevice1 = hasPlayerReachedAtAlienDevice2 = false;
        hasPlayerClickedOnBulb1 = hasPlayerClickedOnBulb2 = false;
        hasPlayerActivatedAlienDevice1 = hasPlayerActivatedAlienDevice2 = false;
        player1TaskComplete = player2TaskComplete = false;

        instance.CreateTutorialSpeechBubble(Hud.Instance().transform);
        // The dictionary and texts must exist before the events subscribed below can fire Step
        // methods.
        InitializeInstructionEventDictionary();
        InitializeInstructionText();

        // Deactivate Directional buttons
        instance.InitializeDirectionalArrowDict(false);

        // Each += here has a matching -= in Exit. The events are reached through the type, so
        // leaving one out would keep this state's handlers running after it ends.
        TutorialManager.playerActive += PlayerActive;
        TutorialManager.playerMoveFinished += PlayerMoveFinished;
        TutorialManager.playerTurnGotSwitched += PlayerTurnGotSwitched;
        TutorialManager.alienDeviceBulbClicked += AliendDeviceBulbClicked;
        TutorialManager.alienDevice1Activated += AlienDeviceActivated;
        TutorialManager.loadSystem += LoadSystem;
        TutorialManager.skipAMMapInstruction += OnInstructionNextButtonClick;

        OnMapLoaded();
    }

    public override void Execute()
    {
    }

    public override void Exit()
    {
        TutorialManager.playerActive -= PlayerActive;
        TutorialManager.playerMoveFinished -= PlayerMoveFinished;
        TutorialManager.playerTurnGotSwitched -= PlayerTurnGotSwitched;
        TutorialManager.alienDeviceBulbClicked -= AliendDeviceBulbClicked;
        TutorialManager.alienDevice1Activated -= AlienDeviceActivated;
        TutorialManager.loadSystem -= LoadSystem;
        TutorialManager.skipAMMapInstruction -= OnInstructionNextButtonClick;

        base.Exit();
    }

    void OnMapLoaded()
    {
    }

    void PlayerActive(int i = 0)
    {
        // Only the first activation sets up the banner position, side panel reference and combat
        // canvas, and starts Step1.
        if(awayMissionCanvasElementInitialized == false)
        {
            awayMissionCanvasElementInitialized = true;

            instance.SetBannerPopupPositionForTutorial();
            instance.sideButtonPanel = Hud.Instance().go_SideButtonPanel.gameObject;
            instance.InitializeCombatCanvasElements();

            Step1();
        }
    }

    void PlayerMoveFinished(int i)
    {
        // Advances the current player's index and returns it, or returns -1 once that player's
        // sequence is used up.
        int nextDBCIndex = GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex);
        // A -1 means the player stands at its alien device. For player 0, the first arrival
        // disables all directional buttons and runs Step5, and later moves return quietly. For
        // player 1, the first arrival runs Step8, and each later move only sends the
        // MISSION1_TUT_14 tutorial event.
        if (nextDBCIndex == -1)
        {
            if(currentPlayerIndex == 0)
            {
                if (hasPlayerReachedAtAlienDevice1)
                    return;

                instance.ActivateOrDeactivateAllDirectionalButtons(false);
                PlayerReachedAtAlienDevice1();
            }
            if (currentPlayerIndex == 1)
            {
                if (hasPlayerReachedAtAlienDevice2)
                {
                    STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_14);
                    return;
                }

                instance.ActivateOrDeactivateAllDirectionalButtons(false);
                PlayerReachedAtAlienDevice2();
            }
            return;
        }

        // Otherwise only the button at the new index is lit. For example, player 0's first
        // finished move yields index 1, which lights SE.
        if (currentPlayerIndex == 0)
            instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray[nextDBCIndex]);
        if (currentPlayerIndex == 1)
            instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray2[nextDBCIndex]);

        // Player 0 also gets instructions mid-walk. Index 1 runs Step2, which at once disables the
        // button just lit until Step4 re-lights SE. Index 2 runs Step3, which clears the highlight
        // and the instruction.
        if (currentPlayerIndex == 0)
        {
            if (nextDBCIndex == 1)
                Step2();

            if (nextDBCIndex == 2)
                Step3();
        }
    }

    void PlayerTurnGotSwitched(int index)
    {
        // Once both tasks are complete, the index is frozen and later turn switches no longer
        // redirect the handlers.
        if (player1TaskComplete && player2TaskComplete)
            return;
        currentPlayerIndex = index;
    }

    void HandGestureActivated(int i)
    {
        if ((currentPlayerIndex == 0 && hasPlayerClickedOnBulb1) || (currentPlayerIndex == 1 && hasPlayerClickedOnBulb2))
        {
            ShowOrHideHandGesture(false);
        }
    }

    void PlayerReachedAtAlienDevice1()
    {
        if (hasPlayerReachedAtAlienDevice1)
            return;

        hasPlayerReachedAtAlienDevice1 = true;

        Step5();
    }

    void PlayerReachedAtAlienDevice2()
    {
        if (hasPlayerReachedAtAlienDevice2)
            return;

        hasPlayerReachedAtAlienDevice2 = true;

        Step8();
    }

    void AliendDeviceBulbClicked(int i)
    {
         // The popup buttons are looked up by path on every click, so the challenge popup must be
         // active then, because GameObject.Find returns null for inactive or missing objects.
         // Examine is disabled on each click, even a repeated one, before the per-player guard.
         SetChallengePopUpElements();
         examineButton.GetComponent<Button>().interactable = false;
        if (currentPlayerIndex == 0)
        {
            if (hasPlayerClickedOnBulb1)
                return;
            hasPlayerClickedOnBulb1 = true;

            Step6();
        }
        if (currentPlayerIndex == 1)
        {
            if (hasPlayerClickedOnBulb2)
                return;
            hasPlayerClickedOnBulb2 = true;

            Step9();
        }
    }

    /// <summary>
    /// Player 0's activation leads to Step7 and its instruction chain; player 1's leads straight to
    /// Step10, which finishes the tutorial map.
    /// </summary>
    void AlienDeviceActivated(int i)
    {
        if (currentPlayerIndex == 0)
        {
            if (hasPlayerActivatedAlienDevice1)
                return;
            hasPlayerActivatedAlienDevice1 = true;

            Step7();
        }
        if (currentPlayerIndex == 1)
        {
            if (hasPlayerActivatedAlienDevice2)
                return;
            hasPlayerActivatedAlienDevice2 = true;

            Step10();
        }
    }

    void LoadSystem(int i)
    {
        // Any loadSystem event leaves for TutorialIdle, whatever step is running.
        instance.ChangeState<TutorialIdle>();
    }


    #region Dictionary
    void InitializeInstructionEventDictionary()
    {
        instructionEventDict = new Dictionary<int, Action<int>>();
        // Entry 1 follows Step2, entry 2 follows Step2InstructionRead, entry 3 follows Step6 and
        // entry 4 follows Step7. Each of those steps shows its text with a Next button and
        // schedules SkipAMMapInstruction on the machine.
        instructionEventDict.Add(1, (int obj) =>
        {
            Step2InstructionRead();
        });

        instructionEventDict.Add(2, (int obj) =>
        {
            Step4();
        });

        instructionEventDict.Add(3, (int obj) =>
        {
            Step6InstructionRead();
        });

        instructionEventDict.Add(4, (int obj) =>
        {
            Step7InstructionRead();
        });
    }

    /// <summary>
    /// Called by the instruction's Next callback and by the skipAMMapInstruction event. The counter
    /// rises before the lookup, so the first call runs entry 1. Counts past 4 find no entry and run
    /// nothing, but the counter still rises.
    /// </summary>
    void OnInstructionNextButtonClick(int i = 0)
    {
        instructionCounter++;
        if (instructionEventDict.ContainsKey(instructionCounter))
        {
            instructionEventDict[instructionCounter](instructionCounter);
        }
    }
    #endregion Dictionary

    #region Instruction
    /// <summary>
    /// Defaults to no Next button; steps that wait for the player to read pass true. The click
    /// callback and the SkipAMMapInstruction name go to the machine's ShowInstruction.
    /// </summary>
    void ShowInstruction(string instruction, bool withNextButton = false)
    {
        instance.ShowInstruction(instruction, OnInstructionNextButtonClick, new string[] { "SkipAMMapInstruction" }, withNextButton);
    }

    void HideInstruction()
    {
        instance.HideInstruction();
    }
    #endregion Instruction

    #region Private Methods
    /// <summary>
    /// Returns -1 without advancing once the last index has been returned, so repeated calls keep
    /// giving -1. For example, player 0 with dbcArrayIndex1 = 2 and a Length of 3 gets -1. Any
    /// player index other than 0 or 1 gets 0 and changes nothing.
    /// </summary>
    int GetNextIndexForDirecitionalButtonForPlayer(int playerIndex)
    {
        if (playerIndex == 0)
        {
            if (dbcArrayIndex1 >= directionalButtonCodeArray.Length - 1)
                return -1;
            dbcArrayIndex1++;
            return dbcArrayIndex1;

        }
        else if (playerIndex == 1)
        {
            if (dbcArrayIndex2 >= directionalButtonCodeArray2.Length - 1)
                return -1;
            dbcArrayIndex2++;
            return dbcArrayIndex2;

        }
        return 0;
    }

    /// <summary>
    /// Returns null for names other than TUT_HUD.
    /// </summary>
    GameObject[] GetUIElementToActivateOrDeactivate(string eventName)
    {
        GameObject[] uiElementToActivate = null;
        switch (eventName)
        {
            case "TUT_HUD":
                uiElementToActivate = new GameObject[] 
                    {
                    instance.playerInfoHUD, instance.sideButtonPanel, instance.attackHUD
                    };
                break;
        }
        return uiElementToActivate;
    }
    #endregion Private Methods

    #region Steps


    void Step1()
    {
        // Hides the player info HUD, side buttons and attack HUD, then lights player 0's first
        // button, SE at index 0.
        instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate("TUT_HUD"), false);
        instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray[GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex)]);
        ShowInstruction(AM_TUTORIAL_INSTRUCTION3);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_5);
    }

    void Step2()
    {
        HighlightPlayerActionPoint(true);
        instance.ActivateOrDeactivateAllDirectionalButtons(false);
        ShowInstruction(AM_TUTORIAL_INSTRUCTION4, true);
        // AMMap1SkipTimer indices 0 to 3 pair with Step2, Step2InstructionRead, Step6 and Step7,
        // in that order.
        instance.Invoke("SkipAMMapInstruction", instance.AMMap1SkipTimer[0]);
        ShowOrHideHandGesture(false);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_6);
    }

    void Step2InstructionRead()
    {
        ShowInstruction(AM_TUTORIAL_INSTRUCTION1, true);
        instance.Invoke("SkipAMMapInstruction", instance.AMMap1SkipTimer[1]);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_7);
    }

    void Step3()
    {
        HighlightPlayerActionPoint(false);
        HideInstruction();
    }

    void Step4()
    {
        // Re-lights the SE button that Step2 turned off, letting player 0 make the next move after
        // the instructions.
        instance.ActivateOnlyOneDirectionalButton("SE");
        ShowInstruction(AM_TUTORIAL_INSTRUCTION2);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_8);

    }

    void Step5()
    {
        // Hand position for the first bulb; Step8 uses (-96, 193) for the second.
        PlaceHandGestureOnBulbIcon(new Vector2(-109f, 197f));
        ShowInstruction(AM_TUTORIAL_INSTRUCTION6);
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.MISSION1_TUT_10, new Dictionary<string, object>());

    }

    void Step6()
    {
        // Close and hack both stay locked until the instruction is read; Step6InstructionRead
        // unlocks hack.
        EnableOrDisablePopupButtons(false, false);
        ShowInstruction(AM_TUTORIAL_INSTRUCTION7, true);
        instance.Invoke("SkipAMMapInstruction", instance.AMMap1SkipTimer[2]);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_11);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_11);
    }

    void Step6InstructionRead()
    {
        HideInstruction();
        hackButton.GetComponent<Button>().interactable = true;
        // SetParent without false keeps the world pose, so localPosition is zeroed afterwards to
        // sit the hand on the hack button.
        instance.TutorialHandTapGesture.transform.SetParent(hackButton.transform);
        instance.TutorialHandTapGesture.transform.localPosition = Vector3.zero;
        ShowOrHideHandGesture(true);
    }

    void Step7()
    {
        instance.ActivateOrDeactivateAllDirectionalButtons(false);
        ShowInstruction(AM_TUTORIAL_INSTRUCTION8, true);
        instance.Invoke("SkipAMMapInstruction", instance.AMMap1SkipTimer[3]);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_13);
    }

    void Step7InstructionRead()
    {
        instance.TutorialPanel.SetActive(false);
        player1TaskComplete = true;
        // Reads the index for currentPlayerIndex, so the turn must already have switched to player
        // 1. dbcArrayIndex2 then goes from -1 to 0, and SW is lit.
        instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray2[GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex)]);
    }

    void Step8()
    {
        PlaceHandGestureOnBulbIcon(new Vector2(-96f, 193f));
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_15);
    }

    void Step9()
    {
        // Player 1 gets hack unlocked at once with no instruction, while close stays locked.
        EnableOrDisablePopupButtons(false, true);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_16);
    }

    void Step10()
    {
        // Marking player 1 done also freezes currentPlayerIndex. The rest restores all directional
        // buttons and HUD elements, destroys the hand gesture, and enables skip turn and the
        // win/lose popup.
        player2TaskComplete = true;
        instance.ActivateOrDeactivateAllDirectionalButtons(true);
        instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate("TUT_HUD"), true);
        GameObject.DestroyImmediate(instance.TutorialHandTapGesture);
        AMManager.Instance().skipTurnBtn.enabled = true;
        AMManager.Instance().showWinLoosePopup = true;
        HUDUI.Instance().ShowBeamOutPopup();

        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_17);
        // Logs MISSION1_TUT_20 whenever the abort button is pressed; a new listener is added each
        // time Step10 runs.
        Hud.Instance().go_SideButtonPanel.abortButtonObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.MISSION1_TUT_20, new Dictionary<string, object>());

        });

    }
    #endregion Steps
    #region Utility Functions
    void HighlightPlayerActionPoint(bool highlight)
    {
        // Always targets the first entry of _playerList, whose action point bar is highlighted in
        // Step2 and cleared in Step3.
        PlayerManager.Instance()._playerList[0].GetComponent<PlayerStateMachine>().HighlightPlayerAPBarForTutorial(highlight);
    }

    void SetChallengePopUpElements()
    {
        examineButton = GameObject.Find("ChallengePopup/Panel/SubPanel_1/InitiateButton").gameObject;
        hackButton = GameObject.Find("ChallengePopup/Panel/SubPanel_2/InitiateButton").gameObject;
        closeButton = GameObject.Find("ChallengePopup/Panel/Close").gameObject;
    }
    
    void PlaceHandGestureOnBulbIcon(Vector2 anchorPos)
    {
        // SetParent keeps the world pose by default, which can alter local scale under the HUD, so
        // the scale is reset to one before placing the hand by anchored position.
        instance.TutorialHandTapGesture.transform.SetParent(Hud.Instance().transform);
        instance.TutorialHandTapGesture.transform.localScale = Vector3.one;
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = anchorPos;
        ShowOrHideHandGesture(true);
    }

    /// <summary>
    /// Also hides the hand gesture every time it is called.
    /// </summary>
    void EnableOrDisablePopupButtons(bool closeButtonEnable, bool hackButtonEnable)
    {
        closeButton.GetComponent<Button>().interactable = closeButtonEnable;
        hackButton.GetComponent<Button>().interactable = hackButtonEnable;
        ShowOrHideHandGesture(false);
    }

    void ShowOrHideHandGesture(bool show)
    {
        instance.TutorialHandTapGesture.SetActive(show);
    }
    #endregion Utility Functions
}
