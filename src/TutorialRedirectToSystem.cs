/*
 * Runs the last ship-view tutorial step. It locks the HUD except the system button, shows the
 * explore-system message, then points the hand and focus at the system button. Enter wires the
 * Next button and the system tap, then runs dictionary entry 1, whose timed Invokes lead through
 * the message to entry 3. Exit saves SVENDED and SHIPVIEWCOMPLETED.
 */
using Framework.StateMachine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HUDEnum = Hud;

public class TutorialRedirectToSystem : State
{
    TutorialStateMachine instance;
    private GameObject systemBtnGO;
    private Button quarkButton;
    private Button shipViewButton;
    private Button questButton;

    public override void Enter()
    {
        instance = GetMachine<TutorialStateMachine>();
        base.Enter();
        Debug.Log("TutorialRedirectToSystem");
        // After a TASKINS checkpoint the common bottom panel is shown again.
        if (MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "TASKINS")
        {
            Hud.Instance().hudBottomPanel.ShowCommonBottomPanel(true);
        }
        quarkButton = Hud.Instance().go_HUDBottomPanel.transform.Find("UI_QUARK").GetComponent<Button>();
        systemBtnGO = Hud.Instance().go_HUDBottomPanel.transform.Find("UI_SYSTEM").gameObject;
        shipViewButton = Hud.Instance().go_HUDBottomPanel.transform.Find("UI_SHIP").GetComponent<Button>();
        Hud.Instance().go_QuestButton.GetComponent<Button>().interactable = false;
        Hud.Instance().go_SideButtonPanel.transform.Find("Build Button").GetComponent<Button>().interactable = false;
        Hud.Instance().go_SideButtonPanel.transform.Find("Officer Button").GetComponent<Button>().interactable = false;
        quarkButton.interactable = false;
        shipViewButton.interactable = false;
        instance.TutorialPanel.SetActive(false);
        // Reparented under the HUD and kept hidden until entry 2 shows it.
        instance.TutorialPanel.transform.SetParent(Hud.Instance().transform);

        instance.TutorialNextButton.onClick.RemoveAllListeners();
        instance.TutorialNextButton.onClick.AddListener(() => {
            NextButtonAction();
        });

        // Added without removing existing listeners, so the system button keeps its own handler.
        // The tutorial handler clears focus and unlocks the quark and ship buttons and the room
        // colliders.
        systemBtnGO.GetComponent<Button>().onClick.AddListener(() => {
            instance.Invoke("StepBuildRoomDeFocus", 0.1f);
            quarkButton.interactable = true;
            shipViewButton.interactable = true;
            Hud.Instance().isTutorialBtn = false;
            instance.EnableDisableRoomColliders(true);
        });
        InitializeInstructionEventDictionary();
        instance._iEventIndex = 1;
        //Display first instruction in the sequence from dictionary
        instance.instructionEventDict[instance._iEventIndex].Invoke(instance._iEventIndex);
    }

    public override void Execute()
    {
    }

    public override void Exit()
    {
        Debug.Log("TutorialRedirectToSystem EXIT ");
        TutorialSessionSavedData.Instance().SaveTutorialData("SVENDED", true);
        TutorialSessionSavedData.Instance().SaveTutorialData("SHIPVIEWCOMPLETED", true);
        base.Exit();
        instance.TutorialPanel.SetActive(false);
        // The quest button stays locked after this state is left.
        Hud.Instance().go_QuestButton.GetComponent<Button>().interactable = false;
    }

    /// <summary>
    /// Shared by the Next button and entry 3: moves the hand 180 units right of the system button,
    /// hides the panel and focuses the button.
    /// </summary>
    private void NextButtonAction()
    {
        instance.TutorialHandTapGesture.transform.SetParent(systemBtnGO.transform, false);
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector2(180, 0);
        instance.TutorialHandTapGesture.SetActive(true);
        instance.TutorialPanel.SetActive(false);
        MainDriver.Instance()._tutManager.focusUI.transform.SetParent(systemBtnGO.transform, false);
        instance.StartCoroutine(instance.StepBuildRoomFocus(0.2f, 36, 0, 1.25f));
    }

    /// <summary>
    /// Entry 1 waits 0.4 seconds, and entry 2 shows the message and waits 8 seconds; both increment
    /// _iEventIndex first. Entry 3 points at the system button.
    /// </summary>
    void InitializeInstructionEventDictionary()
    {
        instance.instructionEventDict = new Dictionary<int, System.Action<int>>();
        instance.instructionEventDict.Add(1, (a) =>
        {
            instance._iEventIndex++;
            instance.Invoke("NextIntroInstruction", 0.4f);
        });
        instance.instructionEventDict.Add(2, (a) =>
        {
            instance._iEventIndex++;
            instance.Invoke("NextIntroInstruction", 8f);
            instance.TutorialText.text = LocalizationManager.Instance.GetText("LETS_EXPLORE_SYSTEM");
            instance.TutorialPanel.SetActive(true);
        });

        instance.instructionEventDict.Add(3, (a) =>
        {
            NextButtonAction();
        });
    }
}
