/*
 * Runs the tutorial step that follows requesting a new opponent. Enter re-enables the abort and
 * Fight buttons, locks NewOpponent, and makes a tap on Fight hide the hand. Execute waits until
 * the search panel has closed and the lobby is showing. At that point, once only, it shows text 5,
 * starts the abort button coroutine and places the hand on Fight. Exit saves PVPINTRO and hides
 * the hand and the tutorial panel.
 */
using Framework.StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPVPNewOpponents : State
{

    private TutorialStateMachine instance;

    private GameObject planetObj;
    private GameObject EngageButton;
    private GameObject newButton;
    private GameObject searchingPanel;
    private GameObject lobbyPanel;

    private Button planetButton;
    private Button continueButton;
    private Button abortPVPbtn;

    private GameObject riftButton;

    private bool isLobbyFound;

    public override void Enter()
    {
        instance = GetMachine<TutorialStateMachine>();

        base.Enter();
        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.AWAY_MISSION.ToString(), "TutorialPVPNewOpponents", 2, false);

        instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

        searchingPanel = PSectorManager.Instance().transform.Find("SearchingPanel ").gameObject;
        lobbyPanel = FleetBattleUIManager.Instance().lobbyPanel.gameObject;
        EngageButton = FleetBattleUIManager.Instance().lobbyPanel.transform.Find("Fight").gameObject;
        newButton = FleetBattleUIManager.Instance().lobbyPanel.transform.Find("NewOpponent").gameObject;
        abortPVPbtn = Hud.Instance().go_SideButtonPanel.transform.Find("Abort Button").GetComponent<Button>();

        abortPVPbtn.interactable = true;
        // Fight is made interactable again after LobbyIntroduction in TutorialPVPIntroduction
        // blocked it. NewOpponent is locked so a second search cannot be started.
        EngageButton.GetComponent<Button>().interactable = true;
        newButton.GetComponent<Button>().interactable = false;

        // This listener is added without clearing existing ones, so every entry into this state
        // adds one more.
        EngageButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            instance.TutorialHandTapGesture.SetActive(false);
        });
    }

    public override void Execute()
    {
        // The condition only holds once the new search has finished and the lobby is shown.
        // isLobbyFound then keeps the block from running again.
        if (!isLobbyFound && !searchingPanel.activeInHierarchy && lobbyPanel.activeInHierarchy)
        {
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_6);

            instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_PVP_Text5");

            instance.TutorialPanel.SetActive(true);
            instance.StartCoroutine(instance.DisableObjectWithDelay(abortPVPbtn));

            instance.TutorialHandTapGesture.transform.SetParent(EngageButton.transform, false);
            // This places the hand the same way HighlightNewButton does in
            // TutorialPVPIntroduction, this time on Fight.
            instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(94, 0, 0);
            instance.TutorialHandTapGesture.SetActive(true);

            isLobbyFound = true;
        }
    }

    public override void Exit()
    {
        // The PVPINTRO flag is written before the base exit runs and before the tutorial UI is
        // hidden.
        TutorialSessionSavedData.Instance().SaveTutorialData("PVPINTRO", true);
        base.Exit();

        instance.TutorialHandTapGesture.SetActive(false);
        instance.TutorialPanel.SetActive(false);
    }
}
