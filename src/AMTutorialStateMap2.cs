/*
 * Runs the second away-mission tutorial map as a state of TutorialStateMachine. It walks two units
 * through scripted one-button moves, two enemy kills and a dilithium crop, then gives normal
 * control back. Enter resets the per-run counters, forces the first step, and then hooks its
 * handlers to TutorialManager events; Exit removes the same handlers. Each handler reads shared
 * state (currentPlayerIndex, the two direction-array cursors, shootCount and the task flags) to
 * pick the next numbered Step. A Step shows an instruction, moves the hand gesture and limits
 * which buttons respond. Instruction pages advance through instructionCounter, whose values 1, 2
 * and 3 run Step3, Step9 and Step15 in turn.
 */
using UnityEngine;
using Framework.StateMachine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
public class AMTutorialStateMap2 : State
{

	/// <summary>
	/// The tutorial state machine that owns this state. It is set first in Enter and is then used
	/// for every UI, hand-gesture and instruction call.
	/// </summary>
	TutorialStateMachine instance;
	/// <summary>
	/// The unit that has the turn, 0 or 1. PlayerTurnGotSwitched sets it, and the move, combat,
	/// shoot, damage, attack and kill handlers read it to choose between player one's steps and
	/// player two's steps.
	/// </summary>
	int currentPlayerIndex;
	/// <summary>
	/// Cursors into the two direction arrays. A value of -1 means no code has been handed out yet.
	/// Only GetNextIndexForDirecitionalButtonForPlayer moves them.
	/// </summary>
	int dbcArrayIndex1, dbcArrayIndex2;
	/// <summary>
	/// Set when player two's cursor reaches 5. On player two's later turns it chooses Step10
	/// instead of another move button.
	/// </summary>
	bool hasPlayerReachedAtEnemy;
	/// <summary>
	/// Set on the first switch back to player one, so Step6 runs at most once.
	/// </summary>
	bool hasPlayerReachedAtDillithiumRock;
	/// <summary>
	/// Set by the bulb click. If it is already true when the turn first returns to player one, that
	/// switch shows the next move button instead of running Step6.
	/// </summary>
	bool hasPlayerClickedDillithiumBulb;
	/// <summary>
	/// player1TaskComplete is set by the crop. player2TaskComplete is set when player two's cursor
	/// runs out, or by Step14. Once both are true, the move, turn, combat, shoot, attack, kill,
	/// bulb and crop handlers return at once.
	/// </summary>
	bool player1TaskComplete, player2TaskComplete;
	/// <summary>
	/// Enter never clears this, so OnMapLoaded's HUD setup happens once per instance of the state.
	/// </summary>
	bool awayMissionCanvasElementInitialized;
	/// <summary>
	/// Enter never clears this either. Only the first activation runs Step1.
	/// </summary>
	bool playerActivatedFirstTime;
	bool enemy1ShootIndicatorClicked;
	bool enemy2ShootIndicatorClicked;
	/// <summary>
	/// Set only by Step15. After that, SkipTurnButtonClicked no longer hides the hand or disables
	/// the skip button.
	/// </summary>
	bool isthisMapCompleted;
	Dictionary<int, Action<int>> instructionEventDict;
	int instructionCounter;
	string AM_TUTORIAL_INSTRUCTION1, AM_TUTORIAL_INSTRUCTION2, AM_TUTORIAL_INSTRUCTION3, AM_TUTORIAL_INSTRUCTION4,AM_TUTORIAL_INSTRUCTION5,AM_TUTORIAL_INSTRUCTION6,AM_TUTORIAL_INSTRUCTION7,AM_TUTORIAL_INSTRUCTION8,AM_TUTORIAL_INSTRUCTION9;
	/// <summary>
	/// Player two's hits on its enemy: 0 before any hit, 1 after the half-health shot and 2 after
	/// the finishing shot.
	/// </summary>
	int shootCount;
	/// <summary>
	/// Player one's path, one code per move. Step1 shows index 0, and the first finished move shows
	/// index 1 and triggers Step2. Step5 shows index 2 after the kill, and later moves walk on
	/// until the cursor stops at 11.
	/// </summary>
	string[] directionalButtonCodeArray1 = { "NE", "NE", "NE", "NE", "NE", "NE", "NE", "NE", "NE", "NW", "NW", "NW" };
	/// <summary>
	/// Player two's path of eight codes. Reaching index 5 marks the enemy as reached, and running
	/// past index 7 marks player two's task complete.
	/// </summary>
	string[] directionalButtonCodeArray2 = { "NE", "NW", "NE", "NE", "NE", "NW", "NW", "NW" };


	#region Initializations

	/// <summary>
	/// Loads the localized texts shown by the steps. A field's number does not always match the
	/// step that shows it.
	/// </summary>
	private void InitializeInstructionText()
    {
        AM_TUTORIAL_INSTRUCTION1 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION1_MAP2");
        AM_TUTORIAL_INSTRUCTION2 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION2_MAP2");
        AM_TUTORIAL_INSTRUCTION4 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION4_MAP2");
        AM_TUTORIAL_INSTRUCTION6 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION6_MAP2");
        AM_TUTORIAL_INSTRUCTION3 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION3_MAP2");
        // This field holds the INSTRUCTION10 text, and Step9 shows it.
        AM_TUTORIAL_INSTRUCTION5 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION10_MAP2");
        AM_TUTORIAL_INSTRUCTION7 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION7_MAP2");
        AM_TUTORIAL_INSTRUCTION8 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION8_MAP2");
        AM_TUTORIAL_INSTRUCTION9 = LocalizationManager.Instance.GetText("AM_TUTORIAL_INSTRUCTION9_MAP2");
    }
    #endregion

    #region Overrides
    public override void Enter()
    {
        // Must come first, because every later call in Enter goes through instance.
        instance = GetMachine<TutorialStateMachine>();
        base.Enter();
        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.AWAY_MISSION.ToString(), "AMTutorialStateMap2", 3, false);

        // Both cursors start at -1, so the first request for each player returns index 0.
        dbcArrayIndex1 = dbcArrayIndex2 = -1;
        instructionCounter = 0;
        currentPlayerIndex = 0;
        shootCount = 0;

        hasPlayerReachedAtEnemy = hasPlayerReachedAtDillithiumRock = false;
        hasPlayerClickedDillithiumBulb = false;
        player1TaskComplete = player2TaskComplete = false;
        enemy1ShootIndicatorClicked = enemy2ShootIndicatorClicked = false;


        // The speech bubble is created on the HUD before Step1 shows the first instruction.
        instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

        // The page map and the texts must both exist before the forced PlayerActive call runs
        // Step1.
        InitializeInstructionEventDictionary();
        InitializeInstructionText();

        instance.InitializeDirectionalArrowDict(false);
        OnMapLoaded();

        //Force start first turn as player is not seleted by default
        PlayerActive(0);

        // The handlers are added only after the forced first step, so Step1 runs directly rather
        // than through an event. Exit removes the same fifteen handlers.
        TutorialManager.playerMoveFinished += PlayerMoveFinished;
        TutorialManager.playerActive += PlayerActive;
        TutorialManager.playerTurnGotSwitched += PlayerTurnGotSwitched;
        TutorialManager.combatButtonClicked += CombatButtonClicked;
        TutorialManager.enemyShootIndicatorClicked += EnemyShootIndicatorClicked;
        TutorialManager.damageEnemy += DamageEnemy;
        TutorialManager.attackFinished += AttackFinished;
        TutorialManager.playerKilledEnemy += PlayerKilledEnemy;
        TutorialManager.dillithiumRockBulbClicked += DillithiumRockBulbClicked;
        TutorialManager.croppedDillithium += CroppedDillithium;
        TutorialManager.loadSystem += LoadSystem;
        TutorialManager.skipAMMapInstruction += OnInstructionNextButtonClick;
        TutorialManager.hideAMMapInstruction += HideInstruction;
        TutorialManager.reattackTextDisplayed += ReattackTextDisplayed;
        TutorialManager.skipButtonClicked += SkipTurnButtonClicked;
    }

    public override void Execute()
    {
    }

    public override void Exit()
    {
        TutorialManager.playerMoveFinished -= PlayerMoveFinished;
        TutorialManager.playerActive -= PlayerActive;
        TutorialManager.playerTurnGotSwitched -= PlayerTurnGotSwitched;
        TutorialManager.combatButtonClicked -= CombatButtonClicked;
        TutorialManager.enemyShootIndicatorClicked -= EnemyShootIndicatorClicked;
        TutorialManager.damageEnemy -= DamageEnemy;
        TutorialManager.attackFinished -= AttackFinished;
        TutorialManager.playerKilledEnemy -= PlayerKilledEnemy;
        TutorialManager.dillithiumRockBulbClicked -= DillithiumRockBulbClicked;
        TutorialManager.croppedDillithium -= CroppedDillithium;
        TutorialManager.loadSystem -= LoadSystem;
        TutorialManager.skipAMMapInstruction -= OnInstructionNextButtonClick;
        TutorialManager.hideAMMapInstruction -= HideInstruction;
        TutorialManager.reattackTextDisplayed -= ReattackTextDisplayed;
        TutorialManager.skipButtonClicked -= SkipTurnButtonClicked;
        // The unsubscribes run before base.Exit, so TutorialManager events no longer reach this
        // state once the base exit runs.
        base.Exit();
    }

    #endregion

    #region Methods


    //Methods called by Event Handlers
    void OnMapLoaded()
    {
        if (!awayMissionCanvasElementInitialized)
        {
            awayMissionCanvasElementInitialized = true;
            instance.sideButtonPanel = Hud.Instance().go_SideButtonPanel.gameObject;
            // Hides only the side button panel at map start. Step1 later hides the wider
            // TUT_MAP2_START1 group.
            instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate("TUT_MAP2_START"), false);
            instance.SetBannerPopupPositionForTutorial();


        }
    }

    void PlayerActive(int i)
    {
        // Enter already calls this with index 0, so later playerActive events are ignored.
        if (!playerActivatedFirstTime)
        {
            playerActivatedFirstTime = true;

            Step1();
        }
    }

    void HandGestureActivated(int i)
    {
        if (currentPlayerIndex == 0 && enemy1ShootIndicatorClicked)
        {
            enemy1ShootIndicatorClicked = false;
            ShowOrHideHandGesture(false);
        }

        if (currentPlayerIndex == 1 && enemy2ShootIndicatorClicked)
        {
            enemy2ShootIndicatorClicked = false;
            ShowOrHideHandGesture(false);
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_14);
        }

        if (currentPlayerIndex == 1 && hasPlayerReachedAtDillithiumRock)
        {
            ShowOrHideHandGesture(true);
        }
    }

    void PlayerMoveFinished(int i)
    {
        if (player1TaskComplete && player2TaskComplete)
            return;

        // Getting the index moves the current player's cursor, so each finished move uses up one
        // direction code. A result of -1 means the array is spent and no button is shown.
        int index1 = GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex);
        if (index1 == -1)
        {
            //We don't need to do anything in here
        }
        else
        {
            if (currentPlayerIndex == 0)
            {
                instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray1[index1]);
                STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_8);
            }
            if (currentPlayerIndex == 1)
            {
                instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray2[index1]);
            }
        }

        // Player one's first finished move (cursor 1) pauses movement for the combat briefing.
        // Step2 turns off all direction buttons right after one was enabled above.
        if (currentPlayerIndex == 0 && index1 == 1)
        {
            Step2();
        }

        if (currentPlayerIndex == 1)
        {
            // Cursor 5 on player two's path counts as arriving next to the enemy.
            if (index1 == 5)
            {

                PlayerReachedAtEnemy(0);
            }
            // Player two's cursor has run past index 7, so its moving task is over.
            if (index1 == -1)
            {
                player2TaskComplete = true;
            }
        }
    }

    void PlayerTurnGotSwitched(int index)
    {
        if (player1TaskComplete && player2TaskComplete)
            return;

        // Clears the last turn's instruction and hand before deciding what the new player sees.
        HideInstruction();
        ShowOrHideHandGesture(false);

        currentPlayerIndex = index;

        if (currentPlayerIndex == 0)
        {
            // The first return to player one sets the reached flag here rather than through
            // movement, and runs Step6 unless the bulb was already clicked.
            if (!hasPlayerReachedAtDillithiumRock)
            {
                if (!hasPlayerClickedDillithiumBulb)
                {
                    hasPlayerReachedAtDillithiumRock = true;
                    Step6();
                }
                else
                {
                    // This call advances player one's cursor as well.
                    instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray1[GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex)]);
                    STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_19);
                }
            }
            else
            {
                // Once the rock is reached, player one gets no direction buttons until cropping
                // completes its task.
                if (!player1TaskComplete)
                    instance.ActivateOrDeactivateAllDirectionalButtons(false);
            }
        }
        if (currentPlayerIndex == 1)
        {
            // Before reaching the enemy, player two gets the next single move button. Afterwards,
            // Step10 starts its combat unless its task is done.
            if (!hasPlayerReachedAtEnemy)
            {
                instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray2[GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex)]);
            }
            else
            {
                if (!player2TaskComplete)
                    Step10();
            }

            // Logged on every switch to player two while the tasks are incomplete.
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.MISSION2_TUT_10, new Dictionary<string, object>());

        }
    }

    void PlayerReachedAtEnemy(int i)
    {
        // Only the first arrival sets the flag and hides the hand.
        if (hasPlayerReachedAtEnemy)
            return;

        hasPlayerReachedAtEnemy = true;
        ShowOrHideHandGesture(false);
    }

    void CombatButtonClicked(int i)
    {
        if (player1TaskComplete && player2TaskComplete)
            return;

        // Player one's combat click leads to Step4, which points at enemy 0. Player two's click
        // leads to Step11, which points at enemy 1.
        if (currentPlayerIndex == 0)
        {
            Step4();
        }

        if (currentPlayerIndex == 1)
        {
            Step11();
        }
    }

    void OnCombatButtonClicked(int i)
    {
        HandGestureActivated(0);
    }

    void EnemyShootIndicatorClicked(int i)
    {
        if (player1TaskComplete && player2TaskComplete)
            return;

        if (currentPlayerIndex == 0)
        {
            enemy1ShootIndicatorClicked = true;
        }

        if (currentPlayerIndex == 1)
        {
            enemy2ShootIndicatorClicked = true;
            // shootCount is already 1 after the half-health hit, so this is player two's second
            // shot. AMManager's reattack timer is stopped before it fires.
            if (shootCount == 1)
            {
                AMManager.Instance().StopReattackTimer(false);
            }
        }

        HideInstruction();
        ShowOrHideHandGesture(false);
    }

    void DamageEnemy(int i)
    {
        // Runs even after both tasks are complete. The enemy is taken from PlayerManager's
        // attackedEnemyGO.
        EnemyStateMachine enemyScript = PlayerManager.Instance().attackedEnemyGO.GetComponent<EnemyStateMachine>();

        if (currentPlayerIndex == 0)
        {
            // Player one's shot subtracts the enemy's whole current health.
            enemyScript.ReduceHealth(enemyScript.GetHealth());
            return;
        }

        if (currentPlayerIndex == 1)
        {
            if (shootCount == 0)
            {
                shootCount++;
                // Player two's first shot takes half. With 100 health it subtracts 50, leaving 50,
                // so a second shot is needed.
                enemyScript.ReduceHealth(enemyScript.GetHealth() / 2);
                return;
            }

            if (shootCount == 1)
            {
                shootCount++;
                // The second shot subtracts whatever health is left, such as the remaining 50.
                enemyScript.ReduceHealth(enemyScript.GetHealth());
                return;
            }
        }
    }

    void ReattackTextDisplayed(int i=0)
    {
        // Between player two's two shots, the hand points back at enemy 1. AttackFinished does the
        // same.
        if(shootCount == 1)
        {
            Step12();
        }
    }

    void AttackFinished(int i)
    {
        if (player1TaskComplete && player2TaskComplete)
            return;

        // The attack HUD is turned back on after every attack while any task remains.
        instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate("ATTACK_HUD"), true);

        if (currentPlayerIndex == 1)
        {
            // A count of 1 means the enemy survived the first shot, so the hand points at it
            // again. A count of 2 means the finishing shot landed, and Step13 clears the prompts.
            if (shootCount == 1)
            {
                Step12();
            }

            if (shootCount == 2)
            {
                Step13();
            }
        }


    }

    void PlayerKilledEnemy(int i)
    {
        if (player1TaskComplete && player2TaskComplete)
            return;

        // Player one's kill resumes its path through Step5. Player two's kill ends its task
        // through Step14.
        if (currentPlayerIndex == 0)
        {
            Step5();
        }

        if (currentPlayerIndex == 1)
        {
            Step14();
        }
    }

    void SkipTurnButtonClicked(int i=0)
    {
        // During the tutorial the skip button component is disabled after each use. Step15 turns
        // it back on.
        if(!isthisMapCompleted)
        {
            ShowOrHideHandGesture(false);
            instance.skipTurnButton.GetComponent<Button>().enabled = false;
        }
        
    }

    void DillithiumRockBulbClicked(int i)
    {
        if (player1TaskComplete && player2TaskComplete)
            return;

        // PlayerTurnGotSwitched also reads this flag, and it skips Step6 if the flag is set before
        // the first return to player one.
        hasPlayerClickedDillithiumBulb = true;
        Step7();
    }

    void CroppedDillithium(int i)
    {
        if (player1TaskComplete && player2TaskComplete)
            return;

        // Cropping completes player one's task. Step8 then shows the page whose advance leads to
        // Step9.
        player1TaskComplete = true;
        Step8();
    }

    void LoadSystem(int i)
    {
        // Switches the machine to TutorialIdle whatever the progress.
        instance.ChangeState<TutorialIdle>();
    }

    void InitializeInstructionEventDictionary()
    {
        // The keys are counter values: the first page advance runs Step3, the second Step9 and the
        // third Step15.
        instructionEventDict = new Dictionary<int, Action<int>>();
        instructionEventDict.Add(1, (int a) =>
        {
            Step3();
        });

        instructionEventDict.Add(2, (int a) =>
        {
            Step9();
        });

        instructionEventDict.Add(3, (int a) =>
        {
            Step15();
        });
    }

    void OnInstructionNextButtonClick(int index = 0)
    {
        // Both the next button wired in ShowInstruction and the skipAMMapInstruction event arrive
        // here. Each call moves the counter by one, and counter values above 3 do nothing.
        instructionCounter += 1;
        if (instructionEventDict.ContainsKey(instructionCounter))
        {
            instructionEventDict[instructionCounter].Invoke(instructionCounter);
        }
    }

    void ShowInstruction(string instruction, bool withNextButton = false)
    {
        // Passes OnInstructionNextButtonClick as the callback, together with the two method names
        // this state schedules through instance.Invoke.
        instance.ShowInstruction(instruction, OnInstructionNextButtonClick, new string[] { "SkipAMMapInstruction", "HideAMInstructionOnly" }, withNextButton);
    }

    void HideInstruction(int i = 0)
    {
        instance.HideInstruction();
    }

    int GetNextIndexForDirecitionalButtonForPlayer(int playerIndex)
    {
        if (playerIndex == 0)
        {
            // Stops at the last index rather than wrapping. For player one's 12 codes, a cursor of
            // 11 returns -1 and stays at 11, so every later call also returns -1.
            if (dbcArrayIndex1 >= directionalButtonCodeArray1.Length - 1)
                return -1;

            ++dbcArrayIndex1;
            return dbcArrayIndex1;
        }
        if (playerIndex == 1)
        {
            if (dbcArrayIndex2 >= directionalButtonCodeArray2.Length - 1)
                return -1;

            ++dbcArrayIndex2;
            return dbcArrayIndex2;
        }
        // Any other player index returns 0 without moving a cursor.
        return 0;
    }

    GameObject[] GetUIElementToActivateOrDeactivate(string eventName)
    {
        GameObject[] goArray = null;
        // An unknown event name matches no case, and the method returns null.
        switch (eventName)
        {
            case "TUT_MAP2_START":
                goArray = new GameObject[] { instance.sideButtonPanel };
                break;

            case "TUT_MAP2_START1":
                goArray = new GameObject[] { instance.playerInfoHUD, instance.sideButtonPanel, instance.attackHUD };
                break;
            case "ATTACK_HUD":
                goArray = new GameObject[] { instance.attackHUD };
                break;
            case "ATTACK_BUTTON":
                goArray = new GameObject[] { AMManager.Instance().attackBtn.gameObject };
                break;
            case "SKIPTURN_BUTTON":
                goArray = new GameObject[] { AMManager.Instance().skipTurnBtn.gameObject };
                break;

            case "TUT_MAP2_END":
                goArray = new GameObject[] { instance.attackHUD, instance.playerInfoHUD, instance.sideButtonPanel };
                break;


        }
        return goArray;
    }
    #endregion

    #region Hint Steps

    void Step1()
    {
        instance.InitializeCombatCanvasElements();
        // Uses player one's first code (cursor -1 to 0), so only one direction button is live when
        // the tutorial starts.
        instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray1[GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex)]);
        ShowInstruction(AM_TUTORIAL_INSTRUCTION1, false);
        instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate("TUT_MAP2_START1"), false);


        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_3);
    }

    void Step2()
    {
        instance.ActivateOrDeactivateAllDirectionalButtons(false);
        ShowOrHideHandGesture(false);
        ShowInstruction(AM_TUTORIAL_INSTRUCTION2, true);
        // The machine's skip timers are used by index: 1 here, 2 in Step5, 4 in Step8 and 3 in
        // Step14. Invoke takes the delay in seconds.
        instance.Invoke("SkipAMMapInstruction", instance.AMMap2SkipTimer[1]);

        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_4);
    }

    void Step3()
    {
        instance.VO_some_people_you_just();
        instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate("ATTACK_HUD"), true);
        HideInstruction();
        // Reached from the first page advance. The attack HUD is shown and the hand rests on the
        // combat button.
        PointOutCombatButton(2f);

        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_5);
    }

    void Step4()
    {
        // Moves the hand from the combat button to the first enemy in EnemyManager's list.
        PointOutCurrentEnemy(0, OnCombatButtonClicked);
        ShowInstruction(AM_TUTORIAL_INSTRUCTION4, false);
    }

    void Step5()
    {
        ShowInstruction(AM_TUTORIAL_INSTRUCTION6, false);
        // Uses cursor index 2, so player one can move on after the kill.
        instance.ActivateOnlyOneDirectionalButton(directionalButtonCodeArray1[GetNextIndexForDirecitionalButtonForPlayer(currentPlayerIndex)]);
        instance.Invoke("HideAMInstructionOnly", instance.AMMap2SkipTimer[2]);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_7);
    }

    void Step6()
    {
        // Hides the attack HUD and every direction button, leaving the bulb the hand points at.
        instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate("ATTACK_HUD"), false);
        instance.ActivateOrDeactivateAllDirectionalButtons(false);
        ShowInstruction(AM_TUTORIAL_INSTRUCTION8, false);
        PointOutDilithiumMine();
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.MISSION2_TUT_20, new Dictionary<string, object>());
    }

    void Step7()
    {
        SetChallengePopup();

        HideInstruction();
        ShowOrHideHandGesture(false);

        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_21);
    }

    void Step8()
    {
        ShowInstruction(AM_TUTORIAL_INSTRUCTION9, true);
        instance.Invoke("SkipAMMapInstruction", instance.AMMap2SkipTimer[4]);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_22);
    }

    void Step9()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_AM_EXCELLENT_WORK, false, false, 1, false);
        ShowInstruction(AM_TUTORIAL_INSTRUCTION5, false);
        // Moves the hand onto the skip turn button and enables that button, so player one can end
        // the turn.
        PointOutSkipTurnButton();
    }

    void Step10()
    {
        instance.ActivateOrDeactivateAllDirectionalButtons(false);
        // Widens the speech bubble for this text before pointing at the combat button.
        SetInstructionBubbleSize(new Vector2(1111f, 261f));
        ShowInstruction(AM_TUTORIAL_INSTRUCTION3, false);
        PointOutCombatButton(0f);
    }

    void Step11()
    {
        PointOutCurrentEnemy(1, OnCombatButtonClicked);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_13);
    }

    void Step12()
    {
        PointOutCurrentEnemy(1, null);
    }

    void Step13()
    {
        ShowOrHideHandGesture(false);
        HideInstruction();
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_16);

    }

    void Step14()
    {
        // Marks player two done here as well, so the kill completes the tasks even if player two's
        // path still had codes left.
        player2TaskComplete = true;
        SetInstructionBubbleSize(new Vector2(1270f, 261f));
        ShowInstruction(AM_TUTORIAL_INSTRUCTION7, true);
        instance.Invoke("SkipAMMapInstruction", instance.AMMap2SkipTimer[3]);
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_17);
    }

    void Step15()
    {
        HideInstruction();
        // Restores normal control: all direction buttons, the skip button and the end-of-map HUD
        // group, then shows the beam-out popup.
        instance.ActivateOrDeactivateAllDirectionalButtons(true);
        instance.skipTurnButton.GetComponent<Button>().enabled = true;
        instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate("TUT_MAP2_END"), true);
        HUDUI.Instance().ShowBeamOutPopup();
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_25);

        //Now we enable skip turn button
        instance.skipTurnButton.GetComponent<Button>().enabled = true;
        isthisMapCompleted = true;
    }

    #endregion

    #region Helper Methods

    void ShowOrHideHandGesture(bool show)
    {
        instance.TutorialHandTapGesture.SetActive(show);
    }

    /// <summary>
    /// The point 250,400 becomes the hand's anchored position on the HUD.
    /// </summary>
    void PointOutDilithiumMine()
    {
        //Point hand gesture at specific location.
        PlaceHandGestureOnBulbIcon(new Vector2(250, 400));
    }

    void SetInstructionBubbleSize(Vector2 size)
    {
        // Finds the bubble by path under TutorialPanel and sets its size. Step10 uses 1111 by 261
        // and Step14 uses 1270 by 261.
        instance.TutorialPanel.transform.Find("PopUpBG/Speech").GetComponent<RectTransform>().sizeDelta = size;
    }

    void SetChallengePopup()
    {
        // The popup is found by scene path, and its close button is made non-interactable.
        Button challengePopupCloseButton = GameObject.Find("ChallengePopup/Panel/Close").GetComponent<Button>();
        challengePopupCloseButton.interactable = false;
    }

    void PointOutCombatButton(float focusTimer)
    {
        ShowOrHideHandGesture(true);
        GameObject combatButton = AMManager.Instance().attackBtn.gameObject;
        // Parenting the hand to the attack button makes the 145,11 offset relative to that button.
        instance.TutorialHandTapGesture.transform.SetParent(combatButton.transform);
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(145f, 11f, 0);
        // Starts a coroutine on the machine with a 0.15 delay argument. PointOutCurrentEnemy's
        // StopAllCoroutines cancels it if it is still pending.
        instance.StartCoroutine(instance.WaitAndActivateTutorialUI(instance.TutorialHandTapGesture, 0.15f, null));
    }

    void PointOutSkipTurnButton()
    {
        instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate("ATTACK_HUD"), true);
        //Enable Skip Turn Button
        instance.skipTurnButton.GetComponent<Button>().enabled = true;
        // The 40,11 offset is relative to the skip turn button once the hand is parented to it.
        instance.TutorialHandTapGesture.transform.SetParent(instance.skipTurnButton.transform);
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(40, 11f, 0);
        ShowOrHideHandGesture(true);
    }

    void PointOutCurrentEnemy(int index, Action<int> action)
    {
        // Stops coroutines on the machine, including the one PointOutCombatButton starts.
        instance.StopAllCoroutines();
        // Index 0 is player one's target and index 1 is player two's, by position in
        // EnemyManager's list.
        GameObject enemy = EnemyManager.Instance()._enemyList[index];
        instance.TutorialHandTapGesture.transform.SetParent(GameObject.Find("CombatCanvas").transform);
        // Converts the enemy's world position to a screen point with the main camera. The next
        // lines then move the hand 40 right and 80 up.
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().position = RectTransformUtility.WorldToScreenPoint(Camera.main, enemy.transform.position);
        RectTransform rt = instance.TutorialHandTapGesture.GetComponent<RectTransform>();
        rt.position = rt.position + new Vector3(40, 80, 0);
        ShowOrHideHandGesture(true);
    }

    void PlaceHandGestureOnBulbIcon(Vector2 anchorPos)
    {
        instance.TutorialHandTapGesture.transform.SetParent(Hud.Instance().transform);
        // SetParent keeps world scale by default, which changes localScale. Resetting it to one
        // keeps the hand's size on the HUD.
        instance.TutorialHandTapGesture.transform.localScale = Vector3.one;
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = anchorPos;
        ShowOrHideHandGesture(true);
    }
    #endregion
}
