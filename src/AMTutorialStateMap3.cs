/*
 * Runs the third away-mission map tutorial as a fixed sequence of numbered steps that walks two
 * players through it. Enter resets the progress flags and both route cursors, loads the localized
 * instruction text and hides HUD elements. The private event handlers each advance one step:
 * player 0 is moved along a scripted route to the first transponder, then the transponder and
 * cloaked-officer challenge popups are opened. Player 1 follows its own route until the officer is
 * found, after which the beam-out popup appears and the HUD is restored. Counting the Next clicks
 * on instructions selects which follow-up step runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework.StateMachine;
using UnityEngine.UI;
using System;

public class AMTutorialStateMap3 : State
{
    private TutorialStateMachine instance;
    /// <summary>
    /// The dbcArrayIndex fields hold the last route index given out for players 0 and 1, with -1
    /// meaning none yet. currentPlayerIndex selects which route the next move reads.
    /// </summary>
    private int dbcArrayIndex1, dbcArrayIndex2, currentPlayerIndex;
    private bool awayMissionCanvasElementInitialized,
                playerActivatedFirstTime, hasPlayerReachedAtTransponder1, isTransponderActivated,
                triggeredOfficer, player1TaskComplete, player2TaskComplete,
                handPosSetForFoundOfficerBulb, collectedCloakedOfficer;

    /// <summary>
    /// The key is the running count of Next clicks on instructions, not a step number. Click 1
    /// finishes Step1 and click 2 finishes Step4.
    /// </summary>
    private Dictionary<int, Action<int>> instructionEventDict;
    private int instructionCounter;
    private string AM_TUTORIAL_INSTRUCTION1, AM_TUTORIAL_INSTRUCTION2, AM_TUTORIAL_INSTRUCTION3, AM_TUTORIAL_INSTRUCTION4;
    /// <summary>
    /// Scripted route for player 0, one entry used per move. NW is used first, then SW twice.
    /// </summary>
    private string[] directionalButtonCodeArray ={ DirectionalButton.NW, DirectionalButton.SW, DirectionalButton.SW };
    /// <summary>
    /// Scripted route for player 1, used while its turn is active.
    /// </summary>
    private string[] directionalButtonCodeArray2 ={ DirectionalButton.NE, DirectionalButton.NW };

    private void InitializeInstructionText()
    {
        AM_TUTORIAL_INSTRUCTION1 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION1_MAP3");
        AM_TUTORIAL_INSTRUCTION2 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION2_MAP3");
        AM_TUTORIAL_INSTRUCTION3 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION3_MAP3");
        AM_TUTORIAL_INSTRUCTION4 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION4_MAP3");
    }

    public override void Enter()
    {
        instance = GetMachine<TutorialStateMachine> ();

        base.Enter ();

		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.AWAY_MISSION.ToString(), "AMTutorialStateMap3", 4, false);

        // Both route cursors start before the first entry, so the first
        // GetNextIndexForDirecitionalButtonForPlayer call returns 0.
        dbcArrayIndex1 = dbcArrayIndex2 = -1;
        currentPlayerIndex = 0;
        instructionCounter = 0;
        awayMissionCanvasElementInitialized = false;
        hasPlayerReachedAtTransponder1 = isTransponderActivated = false;
        triggeredOfficer = false; player1TaskComplete = player2TaskComplete = false;
        collectedCloakedOfficer = false;
        instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

        // The handler table must exist before any clickable instruction can call
        // OnInstructionNextButtonClick.
        InitializeInstructionEventDictionary();
        InitializeInstructionText();
        instance.InitializeDirectionalArrowDict(false);
        // The flag was cleared above, so the HUD setup runs on every Enter.
        // playerActivatedFirstTime and handPosSetForFoundOfficerBulb are not reset here, so they
        // keep their values if this object is entered again.
        OnMapLoaded();
    }

    public override void Execute ()
    {
    }

    public override void Exit()
    {
        base.Exit();
    }

    private void OnMapLoaded()
    {
        if (!awayMissionCanvasElementInitialized)
        {
            awayMissionCanvasElementInitialized = true;
            instance.sideButtonPanel = Hud.Instance().go_SideButtonPanel.gameObject;
            instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate(AMUITutEvents.TUT_MAP3_START), false);
            instance.SetBannerPopupPositionForTutorial();
        }
    }

    private void PlayerActive(int i)
    {
        // Only the first activation starts Step1; later activations are ignored.
        if (!playerActivatedFirstTime)
        {
            playerActivatedFirstTime = true;
            Step1();
        }
    }

    private void PlayerTurnGotSwitched(int index)
    {
        currentPlayerIndex = index;
        // Only player 1's turn is handled here. Player 0's buttons are driven by Step1MessageRead
        // and PlayerMoveFinished.
        if (currentPlayerIndex == 1)
        {
            if (player2TaskComplete)
                return;
            
            // If the officer was already collected, the tutorial jumps straight to its end.
            // Otherwise one route entry is used to enable player 1's next button, so each switch
            // to player 1 moves that cursor forward.
            if (collectedCloakedOfficer)
                Step7();
            else
                instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray2[GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex)]);
        }
    }

    private void PlayerMoveFinished(int i)
    {
        // The cursor moves forward here before any task-complete check below. For player 0 after
        // Step1MessageRead the calls return 1 (SW), 2 (SW) and then -1.
        int index = GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex);
        // -1 means the current player's route is used up. For player 0 that means the transponder
        // has been reached.
        if (index == -1)
        {
            if (currentPlayerIndex == 0)
            {
                if (player1TaskComplete)
                    return;
                ShowOrHideHandGesture(false);
                instance.ActivateOrDeactivateAllDirectionalButtons(false);
                PlayerReachedAtTransponder1();
            }
            if (currentPlayerIndex == 1 && player2TaskComplete)
                return;
        }
        else
        {
            if (currentPlayerIndex == 0)
            {
                if (player1TaskComplete)
                    return;
                instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray[index]);
            }
            if(currentPlayerIndex == 1)
            {
                if (player2TaskComplete)
                    return;
                instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray2[index]);
            }
        }
    }

    private void PlayerReachedAtTransponder1()
    {
        // The flag makes Step2 run once, even if more moves finish after the route ends.
        if (hasPlayerReachedAtTransponder1)
            return;
        hasPlayerReachedAtTransponder1 = true;
        Step2();
    }

    private void TransponderBulbClicked(int i)
    {
        Step3();
    }

    private void CameraMovedToOtherTransponder(int i)
    {
        Step4();
    }

    private void TriggeredOfficer(int i)
    {
        // triggeredOfficer is set in Step5, so only the first officer trigger shows the officer
        // instruction.
        if (triggeredOfficer)
            return;
        Step5();
    }

    private void CloakedOfficerBulbClicked(int i)
    {
        Step6();
    }

    private void CloakedOfficerRevealed(int i)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_AM_CLOAKED_OFFICER);
    }

    private void CloakedOfficerAlreadyCollected(int i)
    {
        collectedCloakedOfficer = true;
    }

    private void OfficerFoundPopupClosed(int i)
    {
        Step7();
    }

    private void LoadSystem(int i)
    {
        instance.ChangeState<TutorialIdle>();
    }

    private void TutorialFinished()
    {
        Step8();
    }

    private void InitializeInstructionEventDictionary()
    {
        instructionEventDict = new Dictionary<int, Action<int>>();
        instructionEventDict.Add(1, index => Step1MessageRead());
        instructionEventDict.Add(2, index => Step4MessageRead());
    }

    private void OnInstructionNextButtonClick(int index = 0)
    {
        // The counter is raised before the lookup, so the first click uses key 1 and the second
        // uses key 2. Clicks after that find no key and do nothing.
        instructionCounter++;
        if (instructionEventDict.ContainsKey(instructionCounter))
        {
            instructionEventDict[instructionCounter].Invoke(instructionCounter);
        }
    }

    private void ShowInstruction(string instruction, bool withNextButton = false, bool allowClick = true)
    {
        // With allowClick false, no callback and an empty array are passed, so the Next button
        // cannot raise instructionCounter.
        if (allowClick)
        {
            instance.ShowInstruction(instruction, OnInstructionNextButtonClick, new string[] { "SkipAMMapInstruction" }, withNextButton);
        }
        else
        {
            instance.ShowInstruction(instruction, null, new string[] {  }, withNextButton);
        }
    }

    private void HideInstruction()
    {
        instance.HideInstruction();
    }

    /// <summary>
    /// The cursor only moves when an entry is left. For player 1 (length 2), calls return 0, 1 and
    /// then -1 every time after.
    /// </summary>
    private int GetNextIndexForDirecitionalButtonForPlayer(int playerIndex)
    {
        if(playerIndex == 0)
        {
            if (dbcArrayIndex1 >= directionalButtonCodeArray.Length - 1)
                return -1;
            dbcArrayIndex1++;
            return dbcArrayIndex1;
        }
        else if(playerIndex == 1)
        {
            if (dbcArrayIndex2 >= directionalButtonCodeArray2.Length - 1)
                return -1;
            dbcArrayIndex2++;
            return dbcArrayIndex2;
        }
        // Any other player index returns 0 without moving a cursor.
        return 0;
    }

    /// <summary>
    /// Returns null for an event name not listed. START1 and END return the same three HUD objects,
    /// which are hidden at Step1 and shown again at Step8.
    /// </summary>
    private GameObject[] GetUIElementToActivateOrDeactivate(string eventName)
    {
        GameObject[] objs = null;
        switch (eventName)
        {
            case AMUITutEvents.TUT_MAP3_START:
                // instance.sideButtonPanel is assigned in OnMapLoaded just before this call.
                // Building the array earlier would capture the old value.
                objs = new GameObject[] { instance.sideButtonPanel, };
                break;
            case AMUITutEvents.TUT_MAP3_START1:
                objs = new GameObject[] { instance.attackHUD, instance.playerInfoHUD, instance.sideButtonPanel, };
                break;
            case AMUITutEvents.TUT_MAP3_END:
                objs = new GameObject[] { instance.attackHUD, instance.playerInfoHUD, instance.sideButtonPanel, };
                break;
        }
        return objs;
    }

    private void Step1()
    {
        instance.InitializeCombatCanvasElements();
        instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate(AMUITutEvents.TUT_MAP3_START1), false);
        instance.ActivateOrDeactivateAllDirectionalButtons(false);

        ShowInstruction(AM_TUTORIAL_INSTRUCTION1, true, true);
        // The delay comes from the first entry of AMMap3SkipTimer; Step4 uses the second.
        instance.Invoke("SkipAMMapInstruction", instance.AMMap3SkipTimer[0]);

        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION3_TUT_3);
    }

    private void Step1MessageRead()
    {
        HideInstruction();
        // Uses index 0 of player 0's route, so only the NW button is enabled for the first move.
        instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray[GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex)]);
    }

    private void Step2()
    {
        PointOutTransponder();
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION3_TUT_5);
    }

    private void Step3()
    {
        HideInstruction();
        // Two buttons take part here: Close and Examine are locked and the Hack button is left
        // enabled.
        SetChallengePopUpElements(2, false, false, true);
    }

    private void Step4()
    {
        player1TaskComplete = true;
        ShowOrHideHandGesture(false);
        // allowClick is true, so the Next button or the skip timer raises instructionCounter.
        ShowInstruction(AM_TUTORIAL_INSTRUCTION3, true, true);
        instance.Invoke("SkipAMMapInstruction", instance.AMMap3SkipTimer[1]);
    }

    private void Step4MessageRead()
    {
        HideInstruction();
        // Requires the current interactable to carry an AlienTransponderStateMachine. Marking its
        // timer as completed happens before every directional button is re-enabled.
        IOManager.Instance().currentIntractable.GetComponent<AlienTransponderStateMachine>().timer.isTimerCompleted = true;
        instance.ActivateOrDeactivateAllDirectionalButtons (true);
    }

    private void Step5()
    {
        // The hand is placed over the officer only once. Later calls only re-show it with the 0.15
        // second delay below.
        if (!handPosSetForFoundOfficerBulb)
        {
            handPosSetForFoundOfficerBulb = true;
            PointOutCloakedOfficer();
        }
        triggeredOfficer = true;
        instance.ActivateOrDeactivateAllDirectionalButtons(false);
        instance.StartCoroutine(instance.WaitAndActivateTutorialUI(instance.TutorialHandTapGesture, 0.15f));
        ShowInstruction(AM_TUTORIAL_INSTRUCTION4, false, true);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION3_TUT_9);
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.MISSION3_TUT_10, new Dictionary<string, object>(), false);

    }

    private void Step6()
    {
        HideInstruction();
        // Only the Examine button is enabled; the Hack button is not changed because only one
        // button is counted.
        SetChallengePopUpElements(1, false, true, false);
    }

    private void Step7()
    {
        // TutorialFinished runs Step8, so the HUD is restored and the hand destroyed before the
        // beam-out popup opens.
        TutorialFinished();
        HUDUI.Instance().ShowBeamOutPopup();
    }

    private void Step8()
    {
        player2TaskComplete = true;
        instance.ActivateOrDeactivateAllDirectionalButtons(true);
        instance.skipTurnButton.GetComponent<Button>().enabled = true;
        instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate(AMUITutEvents.TUT_MAP3_END), true);
        // The hand is destroyed at once, so Step8 must stay the last step that touches
        // TutorialHandTapGesture.
        UnityEngine.Object.DestroyImmediate(instance.TutorialHandTapGesture);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION3_TUT_14);
    }

    private void SetChallengePopUpElements(int numberOfInteractiveButton, bool closeButtonEnable = false, bool examineButtonEnable = false, bool hackButtonEnable = false)
    {
            // GameObject.Find only returns active objects. The challenge popup must already be
            // open, or reading .gameObject on the null result throws.
            GameObject go = GameObject.Find("ChallengePopup").gameObject;
            GameObject initiateButtonExamine = GameObject.Find("ChallengePopup/Panel/SubPanel_1/InitiateButton").gameObject;
            initiateButtonExamine.GetComponent<Button>().interactable = examineButtonEnable;
            GameObject goClosePopupButton = GameObject.Find("ChallengePopup/Panel/Close").gameObject;
            goClosePopupButton.GetComponent<Button>().interactable = closeButtonEnable;
            // Only a value of 2 sets the Hack button; any other count leaves it as it was.
            if (numberOfInteractiveButton == 2)
            {
                GameObject initiateButtonHack = GameObject.Find("ChallengePopup/Panel/SubPanel_2/InitiateButton").gameObject;
                initiateButtonHack.GetComponent<Button>().interactable = hackButtonEnable;
            }
            // Each popup setup ends with the hand hidden, so it does not point over the popup.
            ShowOrHideHandGesture(false);
    }

    private void ShowOrHideHandGesture(bool show)
    {
        instance.TutorialHandTapGesture.SetActive(show);
    }

    private void PointOutTransponder()
    {
        GameObject popUpActionButtonTransponder = AlienTransponderManager.Instance()._alienTransponderList[0].transform.Find("popupAction").gameObject;
        // Fixed anchored position for the first transponder's action button.
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector2(554f, 810f);
        instance.StartCoroutine(instance.WaitAndActivateTutorialUI(instance.TutorialHandTapGesture, 0.15f));
        ShowInstruction(AM_TUTORIAL_INSTRUCTION2, false, true);
        // The hand is also made visible at once, besides the delayed activation started above.
        ShowOrHideHandGesture(true);
    }

    private void PointOutCloakedOfficer()
    {
        GameObject popUpActionButtonCloakedSnowFlake = UnityEngine.Object.FindObjectOfType<CloakedStateMachine>().transform.Find("popupAction").gameObject;
        // Converts the officer's world position to a screen point with the main camera, then moves
        // it 40 units right and 40 down.
        instance.TutorialHandTapGesture.transform.position = UnityEngine.RectTransformUtility.WorldToScreenPoint(Camera.main, popUpActionButtonCloakedSnowFlake.transform.position);
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().transform.position += new Vector3(40.0f, -40.0f, 0f);
        // SetParent keeps the world position set above. The local scale is then reset to one,
        // since reparenting can change it.
        instance.TutorialHandTapGesture.transform.SetParent(GameObject.Find("CombatCanvas").transform);
        instance.TutorialHandTapGesture.transform.localScale = Vector3.one;
    }
}
