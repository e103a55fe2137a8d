/*
 * Runs the first fleet battle tutorial step. Enter hides the HUD bottom panel and buttons and
 * locks planets. It subscribes to the manager's textOne and lobbyIntro events and builds a table
 * of instruction steps keyed by Next-click count. It caches the rift, searching, lobby,
 * NewOpponent and abort controls by path, and fires TEXTONE unless PVP is already saved as
 * completed. Each Next click increments instructionCounter and runs the matching table entry: text
 * 2, then the hand on the rift button, then the hand on NewOpponent. Execute reacts once each to
 * the searching panel and the lobby panel appearing. Exit saves PVPSTART and removes the event
 * handlers.
 */
using System;
using System.Collections.Generic;
using Framework.StateMachine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial pvp introduction. 
/// </summary>
public class TutorialPVPIntroduction : State
{

    private TutorialStateMachine instance;

    private GameObject planetObj;
    private GameObject newButton;
    private GameObject searchingPanel;
    private GameObject lobbyPanel;

    private Button planetButton;
    private Button continueButton;
    private Button abortPVPbtn;

    private GameObject riftButton;

    private bool isFoundOpponent;
    private bool isLobbyFound;

    private int instructionCounter;
    /// <summary>
    /// Keys 1 to 3 correspond to the first three Next clicks. OnInstructionNextButtonClick indexes
    /// this table directly, so the counter must stay within that range.
    /// </summary>
    private Dictionary<int, Action<int>> instructionEventDict;

    public override void Enter()
    {
        instance = GetMachine<TutorialStateMachine>();

        base.Enter();
        STGameManager.Instance().TriggerTutorialEventForKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_3.ToString(), "TutorialPVPIntroduction", 1, false);
        Hud.Instance().hudBottomPanel.ShowCommonBottomPanel(false);
        instance.ShowAllButton(false);
        instance.DisablePlanet(string.Empty);
        // These subscriptions are removed in Exit. Without that, a stale state would keep reacting
        // to later textOne and lobbyIntro events.
        TutorialManager.textOne += TextOne;
        TutorialManager.lobbyIntro += LobbyIntroduction;

        InitializeInstructionEventDictionary();
        // The counter is reset so the first Next click maps to key 1.
        instructionCounter = 0;
        instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

        instance.TutorialHandTapGesture.transform.SetParent(Hud.Instance().transform, false);

        riftButton = PSectorManager.Instance().SectorMap.transform.Find("RiftButton").gameObject;
        // Transform.Find needs an exact name match, including the trailing space in this path.
        searchingPanel = PSectorManager.Instance().transform.Find("SearchingPanel ").gameObject;
        lobbyPanel = FleetBattleUIManager.Instance().lobbyPanel.gameObject;
        newButton = FleetBattleUIManager.Instance().lobbyPanel.transform.Find("NewOpponent").gameObject;
        abortPVPbtn = Hud.Instance().go_SideButtonPanel.transform.Find("Abort Button").GetComponent<Button>();

        newButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Invoke calls NewOpponentState on the machine by name after 0.5 s. The delay comes
            // from MonoBehaviour.Invoke, not from this state.
            instance.Invoke("NewOpponentState", 0.5f);
        });

        // The event handlers above are already subscribed before any event is fired here.
        if (MainDriver.Instance()._tutManager != null
            && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
        {
            MainDriver.Instance()._tutManager.FireEvent("TEXTONE");
        }
    }

    private void TextOne(int i)
    {
        instance.VO_as_for_knowing_how_to_get_back ();

        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.FLEET_TUT_1, new Dictionary<string, object>{ {"Current_level", Hud.Instance()._currentLevel}});
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_1);
        ShowInstruction(LocalizationManager.Instance.GetText("TUTORIAL_PVP_Text1"));

    }

    private void LobbyIntroduction(int i)
    {
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_4);
        ShowInstruction(LocalizationManager.Instance.GetText("TUTORIAL_PVP_Text3"));
        instance.TutorialPanel.SetActive(true);
        // The coroutine is started on the machine, which owns the running MonoBehaviour.
        instance.StartCoroutine(instance.DisableObjectWithDelay(abortPVPbtn));
        // Fight is blocked here so the player follows the instructions. TutorialPVPNewOpponents
        // makes it interactable again.
        lobbyPanel.transform.Find("Fight").GetComponent<Button>().interactable = false;
    }

    private void InitializeInstructionEventDictionary()
    {
        instructionEventDict = new Dictionary<int, Action<int>>();

        instructionEventDict.Add(1, (int a) =>
        {
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_2);
            ShowInstruction(LocalizationManager.Instance.GetText("TUTORIAL_PVP_Text2"));
        });

        instructionEventDict.Add(2, (int a) =>
        {
            instance.TutorialHandTapGesture.transform.SetParent(riftButton.transform, false);
            // Enter locked the rift with the planets; the hand now asks for it.
            riftButton.GetComponent<Button>().interactable = true;
            HideInstruction();
            ShowHandGesture();
            MainDriver.Instance()._tutManager.isPVPstarted = true;
        });

        instructionEventDict.Add(3, (int a) =>
        {
            HighlightNewButton();
            instance.TutorialNextButton.gameObject.SetActive(false);
        });
    }

    public override void Execute()
    {
        // Each check in Execute is one-shot: isFoundOpponent and isLobbyFound stop the UI changes
        // and the LOBBYINTRO event from repeating every tick.
        if (searchingPanel.activeInHierarchy && !isFoundOpponent)
        {
            searchingPanel.transform.Find("CancelButton").GetComponent<Button>().interactable = false;
            searchingPanel.transform.Find("Close").gameObject.SetActive(false);

            lobbyPanel.transform.Find("WaitingPanel/Timer").gameObject.SetActive(false);

            isFoundOpponent = true;
        }

        if (lobbyPanel.activeInHierarchy && !isLobbyFound)
        {
            MainDriver.Instance()._tutManager.FireEvent("LOBBYINTRO");
            isLobbyFound = true;
        }
    }

    private void HighlightNewButton()
    {
        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_5);
        // Passing false for isRayCast lets taps go through the tutorial panel to the highlighted
        // NewOpponent button.
        ShowInstruction(LocalizationManager.Instance.GetText("TUTORIAL_PVP_Text4"), false, false);

        instance.TutorialHandTapGesture.transform.SetParent(newButton.transform, false);
        // The hand is placed 94 units right of the button's anchor. The z value is dropped by the
        // conversion to a 2D anchored position.
        instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(94, 0, 0);

        ShowHandGesture();
    }

    public override void Exit()
    {
        base.Exit();
        TutorialSessionSavedData.Instance().SaveTutorialData("PVPSTART", true);
        TutorialManager.textOne -= TextOne;
        TutorialManager.lobbyIntro -= LobbyIntroduction;
        instance.TutorialPanel.SetActive(false);
        instance.TutorialHandTapGesture.SetActive(false);
    }

    private void ShowInstruction(string instruction, bool isNextBtn = true, bool isRayCast = true)
    {
        instance.TutorialText.text = instruction;
        instance.TutorialNextButton.gameObject.SetActive(isNextBtn);

        // Clearing the listeners first ensures one tap advances exactly one step. Otherwise each
        // call would stack another handler and a single tap would jump several entries.
        instance.TutorialNextButton.onClick.RemoveAllListeners();
        instance.TutorialNextButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1.0f);
            instructionCounter++;
            OnInstructionNextButtonClick(instructionCounter);
        });

        // When raycastTarget is false, the panel's Image stops blocking clicks to the UI behind
        // it.
        instance.TutorialPanel.GetComponent<Image>().raycastTarget = isRayCast;

        if (!instance.TutorialPanel.activeInHierarchy)
        {
            instance.TutorialPanel.SetActive(true);
        }
    }

    private void OnInstructionNextButtonClick(int index)
    {
        instructionEventDict[index](index);
    }

    private void ShowHandGesture(bool enable = true)
    {
        instance.TutorialHandTapGesture.SetActive(enable);
    }

    private void HideInstruction()
    {
        instance.TutorialPanel.SetActive(false);
    }
}
