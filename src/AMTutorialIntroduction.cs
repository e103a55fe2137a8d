/*
 * Runs the introduction stage of the away-mission tutorial as a state of TutorialStateMachine.
 * Enter prepares the HUD, saves AMINTRODONE as false and subscribes to four TutorialManager
 * events. Those events then drive the sequence: first player activation, the objective-panel
 * intro, the objective description, and quit, which switches to AMTutorialStateMap2. The machine's
 * _iAMIntroEventIndex selects the next entry of AMIntroEventDict. The Next button listeners and
 * dictionary entries 1 and 2 advance that index, so each step keys off the shared value. Exit
 * saves AMINTRODONE as true and removes the same four handlers.
 */
using Framework.StateMachine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AMTutorialIntroduction : State
{
    TutorialStateMachine instance;
    GameObject objectivePanel;
    /// <summary>
    /// Guards PlayerActive so its HUD capture and first step run only on the first playerActive
    /// event after Enter.
    /// </summary>
    bool playerActivatedFirstTime;

    public override void Enter()
    {
        base.Enter();
        instance = GetMachine<TutorialStateMachine>();
        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.AWAY_MISSION.ToString(), this.GetType().ToString(),(int)STGameManager.TUTORIAL_STATE.START, false);
        playerActivatedFirstTime = false;
        // Starts at 1 so the first PlayerActive call runs dictionary entry 1, which moves the
        // index on to 2.
        instance._iAMIntroEventIndex = 1;

        instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

        // Turn off gui element
        instance.TutorialPanel.SetActive(false);

        // Cached because NextInstructionButtonAction reparents both the hand gesture and the focus
        // UI under this panel.
        objectivePanel = Hud.Instance().go_HUDInfoBoxMiddlePanel.transform.Find("UI_OBJECTIVES").gameObject;

        // Initialize Dictionary
        instance.InitializeDirectionalArrowDict(false);

        // Deactivate next turn button
        Hud.Instance().go_SideButtonPanel.gameObject.SetActive(false);

        // The intro counts as not done until Exit stores true.
        TutorialSessionSavedData.Instance().SaveTutorialData("AMINTRODONE", false);

        // TutorialManager events are reached through the type, so these handlers stay attached
        // beyond this state unless removed; every += here has a matching -= in Exit.
        TutorialManager.playerActive += PlayerActive;
        TutorialManager.objectivePanelIntro += ObjectivePanelIntro;
        TutorialManager.ObjectivePanelDesc += TutorialManager_ObjectivePanelDesc;
        TutorialManager.objectiveIntroQuit += TutorialManager_objectiveIntroQuit;

        // Must run before any playerActive event, because PlayerActive indexes straight into
        // AMIntroEventDict.
        InitializeInstructionEventDictionary();
    }

    void PlayerActive(int i)
    {
        if (playerActivatedFirstTime == false)
        {
            playerActivatedFirstTime = true;
            // These HUD references are captured only on first activation, and
            // GetUIElementToActivateOrDeactivate below reads them, so these assignments must come
            // first.
            instance.playerInfoHUD = GameObject.Find("PlayerInfoHudPanel").gameObject;
            instance.attackHUD = AMManager.Instance().attackHUD;
            instance.sideButtonPanel = Hud.Instance().go_SideButtonPanel.gameObject;

            instance.TutorialPanel.SetActive(true);

            // 1st gui call off tutorial
            instance.AMIntroEventDict[instance._iAMIntroEventIndex](instance._iAMIntroEventIndex);
            // Hides the attack HUD, player info HUD and side button panel while the intro runs.
            instance.ActivateOrDeactivateAMUIElements(GetUIElementToActivateOrDeactivate("TUT_MAP1_START"), false);
        }
    }

    //2nd Gui call for obj intro

    void ObjectivePanelIntro(int obj)
    {
        // Activate Hand
        instance.TutorialHandTapGesture.SetActive(true);

        // Show Instruction
        ShowInstruction(LocalizationManager.Instance.GetText("AM_OBJECTIVEBUTTON_TAP"),true);
        // Sends the current HUD level along with the first objective tutorial analytics event.
        Dictionary<string, object> dict = new Dictionary<string, object>
        {
            { "Current_level" , Hud.Instance()._currentLevel },
        };
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.MISSION1_TUT_1, dict);
        // RemoveAllListeners in TutorialManager_ObjectivePanelDesc wipes this listener. Until
        // then, a tap cancels every pending Invoke on the machine, including the 10 s
        // NextAMEventInstruction, and advances the index past the step that call would have run.
        instance.TutorialNextButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);

            instance.CancelInvoke();
            instance._iAMIntroEventIndex++;
            NextInstructionButtonAction();
        });
    }

    // 3rd call for obj desc

    void TutorialManager_ObjectivePanelDesc(int obj)
    {
        ShowInstruction(LocalizationManager.Instance.GetText("AM_OBJECTIVEBUTTON_DESCRIPTION"));
        // Schedules three delayed calls on the machine: defocus at 0.1 s, reparent the focus
        // object at 0.6 s, and NextAMEventInstruction after 10 s unless the Next listener below
        // cancels it.
        instance.Invoke("StepBuildRoomDeFocus", 0.1f);
        instance.Invoke("ChangeParentofFocusObj", 0.6f);
        instance.Invoke("NextAMEventInstruction", 10f);

        instance.TutorialPanel.SetActive(true);
        instance.TutorialHandTapGesture.SetActive(false);
        // Keeps the objective popup's Close button locked until ContinueButtonAction re-enables
        // it.
        Hud.Instance().go_objectivePanel.transform.Find("PopupBG/Close").GetComponent<Button>().interactable = false;
        // Clears the listener added in ObjectivePanelIntro so that one tap cannot run both
        // NextInstructionButtonAction and ContinueButtonAction.
        instance.TutorialNextButton.onClick.RemoveAllListeners();

        instance.TutorialNextButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);

            // Only the 10 s call is cancelled; the 0.1 s and 0.6 s calls scheduled above still
            // run.
            instance.CancelInvoke("NextAMEventInstruction");
            instance._iAMIntroEventIndex++;
            ContinueButtonAction();
        });

        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_3);
    }


    /// <summary>
    /// Also runs as dictionary entry 3. Points the hand at the popup's Close button at offset (74,
    /// -32), re-enables Close and hides the tutorial panel, leaving the player to close the
    /// objectives popup.
    /// </summary>
    void ContinueButtonAction()
    {
        GameObject gObj = Hud.Instance().go_objectivePanel.transform.Find("PopupBG/Close").gameObject;
        instance.TutorialHandTapGesture.transform.SetParent(gObj.transform, false);
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector2(74, -32);
        instance.TutorialHandTapGesture.SetActive(true);
        Hud.Instance().go_objectivePanel.transform.Find("PopupBG/Close").GetComponent<Button>().interactable = true;
        instance.TutorialPanel.SetActive(false);

    }

    /// <summary>
    /// Shared by the ObjectivePanelIntro Next listener and dictionary entry 2. Places the hand on
    /// the objectives panel at (27, -40) with parent-relative placement and disables all
    /// directional buttons. It then reparents focusUI under the same panel before starting the
    /// focus coroutine on the machine.
    /// </summary>
    void NextInstructionButtonAction()
    {
        instance.TutorialHandTapGesture.transform.SetParent(objectivePanel.transform, false);
        instance.TutorialPanel.SetActive(false);
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector2(27, -40);
        instance.TutorialHandTapGesture.SetActive(true);
        instance.ActivateOrDeactivateAllDirectionalButtons(false); 
        
        MainDriver.Instance()._tutManager.focusUI.transform.SetParent(objectivePanel.transform, false);

        instance.StartCoroutine(instance.StepBuildRoomFocus(0.1f, 0f, 0f));

      
    }

    public void TutorialManager_objectiveIntroQuit(int obj)
    {
        UnityEngine.Object.DestroyImmediate(instance.TutorialHandTapGesture);

        instance.TutorialPanel.SetActive(false);

        // Change state
        instance.ChangeState<AMTutorialStateMap2>();
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_4);
    }

    public override void Execute()
    {
    }

    public override void Exit()
    {
        // Stored before unsubscribing, so leaving this state through Exit always records the intro
        // as done.
        TutorialSessionSavedData.Instance().SaveTutorialData("AMINTRODONE", true);

        TutorialManager.playerActive -= PlayerActive;
        TutorialManager.objectivePanelIntro -= ObjectivePanelIntro;
        TutorialManager.ObjectivePanelDesc -= TutorialManager_ObjectivePanelDesc;
        TutorialManager.objectiveIntroQuit -= TutorialManager_objectiveIntroQuit;

        base.Exit();
    }

    /// <summary>
    /// Here the default is true, unlike AMTutorialStateMap1's ShowInstruction;
    /// TutorialManager_ObjectivePanelDesc relies on this default to show the Next button.
    /// </summary>
    void ShowInstruction(string instruction, bool withNextButton = true)
    {
        // Turns off raycasts on the panel's background image so taps reach the HUD underneath
        // while the text is shown.
        instance.TutorialPanel.GetComponent<Image>().raycastTarget = false;
        if (instance.TutorialPanel.activeInHierarchy == false)
            instance.TutorialPanel.SetActive(true);
        instance.TutorialText.text = instruction;
        if (withNextButton == true)
        {
            instance.TutorialNextButton.gameObject.SetActive(true);
            instance.TutorialNextButton.transform.Find("Image").GetComponent<Image>().enabled = (false);   // for not showing tap on next

            
        }
        else
        {
            instance.TutorialNextButton.gameObject.SetActive(false);
        }
    }

    #region Private Methods

    /// <summary>
    /// Returns null for any event name other than TUT_MAP1_START.
    /// </summary>
    GameObject[] GetUIElementToActivateOrDeactivate(string eventName)
    {
        GameObject[] uiElementToActivate = null;
        switch (eventName)
        {
            case "TUT_MAP1_START":
                uiElementToActivate = new GameObject[] 
                    {
                        instance.attackHUD,
                        instance.playerInfoHUD,
                        instance.sideButtonPanel
                    };
                break;
        }
        return uiElementToActivate;
    }

    private void InitializeInstructionEventDictionary()
    {
        // A fresh dictionary on each Enter, so Add never meets a key left from an earlier visit.
        // Keys 1 to 3 match values of _iAMIntroEventIndex.
        instance.AMIntroEventDict = new Dictionary<int, Action<int>>();
        instance.AMIntroEventDict.Add(1,
        (int obj) =>
        {
            // Bumps the index to 2 before scheduling, so the next step reads entry 2.
            instance._iAMIntroEventIndex++;
            instance.Invoke("NextAMEventInstruction", 10f);
            instance.VO_i_ll_be_in_comm();
            
        });


        // Same effect as the ObjectivePanelIntro Next listener: advance the index to 3 and run
        // NextInstructionButtonAction.
        instance.AMIntroEventDict.Add(2, (int obj) =>
        {
            instance._iAMIntroEventIndex++;
            NextInstructionButtonAction();
        });

        // The highest key; unlike entries 1 and 2, it does not advance the index.
        instance.AMIntroEventDict.Add(3, (int obj) =>
        {
            ContinueButtonAction();
        });
    }

    
    #endregion
}
