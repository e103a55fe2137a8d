/*
 * Creates the tutorial object under the loading screen, restores the last completed tutorial steps
 * from saved session data, and turns string triggers into static events that listeners subscribe
 * to. Init loads the saved data and sets up the focus UI, and LoadTutorialLastSavedPoint then
 * reads three step markers from that same store. FireEvent reads the count of finished tutorial
 * maps on each call. That count decides which triggers pass: some fire only on the first map
 * (count 0), some only on the second (count 1), some while fewer than two are done, and the rest
 * fire regardless.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Tutorial step keys; ToString() gives the key saved in TutorialSessionSavedData.
    /// </summary>
    public enum TUTORIALKEY
    {
        SHIPCONSTRUCTING,
        BUYSHIP,
        FINISHSHIP,
        FLEETINS,
        ASSIGNOFFICER
    }

    public enum TutorialData
    {
        BUYROOM,
        SHIPVIEWCOMPLETED
    }

    /// <summary>
    /// Instance of the TutorialSM prefab; once it is set, Init returns at once, so repeated calls
    /// load no data and create no duplicate object.
    /// </summary>
    public GameObject _tutorialGO;
    public string _officerToUse = string.Empty;
    public bool isSpeedUpShipDone = false;
    /// <summary>
    /// Stays empty until LoadTutorialLastSavedPoint copies the saved SHIPVIEWLASTSTEP value into
    /// it; the next two fields get FLEETSETUPLASTSTEP and SYSTEMLASTSTEP the same way.
    /// </summary>
    public string tutorialLastCompletedForShipView = string.Empty;
    public string tutorialLastCompletedForFleetSetup = string.Empty;
    public string tutorialLastCompletedForSystem = string.Empty;

    /// <summary>
    /// Cached session singleton, assigned only in LoadTutorialLastSavedPoint.
    /// </summary>
    TutorialSessionSavedData tutorialSessionData;
    public bool isPVPstarted = false;

    public void Init()
    {
        if (_tutorialGO != null)
        {
            return;
        }
        // Loads the saved tutorial data before anything else, so the later reads in FireEvent and
        // LoadTutorialLastSavedPoint find their keys.
        TutorialSessionSavedData.Instance().LoadTutorialData(false);
        GameObject tutorialSM = ResourceDatabase.Instance().GetPrefab("TutorialSM");
        _tutorialGO = (GameObject)GameObject.Instantiate(tutorialSM);
        GameObject _loadingGO = MainDriver.Instance().LoadingGO;
        // Passing false keeps the prefab's local position, rotation and scale relative to the
        // loading object instead of preserving its world placement.
        _tutorialGO.transform.SetParent(_loadingGO.transform, false);
        // Transform.Find looks up the FocusUI child under the Hud and returns null if no such
        // child exists, in which case reading .gameObject throws.
        focusUI = Hud.Instance().gameObject.transform.Find("FocusUI").gameObject;
        focusUIAnim = focusUI.GetComponent<Animator>();
    }
	/// <summary>
	/// Each saved value is cast straight to string: a null value stays null, while a value of
	/// another type throws InvalidCastException.
	/// </summary>
	public void LoadTutorialLastSavedPoint()
	{
		tutorialSessionData = TutorialSessionSavedData.Instance();
		
		tutorialLastCompletedForShipView = (string) tutorialSessionData.GetTutorialData ("SHIPVIEWLASTSTEP");
		tutorialLastCompletedForFleetSetup = (string) tutorialSessionData.GetTutorialData ("FLEETSETUPLASTSTEP");
		tutorialLastCompletedForSystem = (string) tutorialSessionData.GetTutorialData ("SYSTEMLASTSTEP");
	}

    /// <summary>
    /// Handlers receive an int; nearly every trigger passes 0, and only playerTurnGotSwitched
    /// passes a real value.
    /// </summary>
    public static event System.Action<int> objectivePanelIntro;
    public static event System.Action<int> playerTurnGotSwitched;
    public static event System.Action<int> officerDragStarted;
    public static event System.Action<int> shipActive;
    public static event System.Action<int> textOne;
    public static event System.Action<int> questQuit;
    public static event System.Action<int> shipPurchace;
    public static event System.Action<int> skipAMMapInstruction;

    public void FireEvent(string trigger)
    {
        // Returns before any saved data is read, so no count is parsed once every tutorial is
        // complete.
        if (MainDriver.Instance().AreAllTutorialCompleted)
            return;

        // The stored value goes through ToString and int.Parse, so it must be an integer string; a
        // null value throws NullReferenceException and a non-numeric one throws FormatException.
        // For example, a stored 1 lets the BULBCLICKED and ALIENDEVICEACTIVATED triggers for the
        // second map through and blocks the map-0-only ones.
        int noOfTutMapToBePlayedFor = int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString());

        switch (trigger)
        {
            case "SCENELOADED":
                // An away mission passes only while fewer than two tutorial maps are done, but PvP
                // passes at any count; if both checks hold, sceneIsLoaded is raised twice.
                if (MainDriver.Instance().IsInAwayMission() && noOfTutMapToBePlayedFor < 2)
                {
                    sceneIsLoaded(0);
                }
                if (MainDriver.Instance().IsInPvP())
                {
                    sceneIsLoaded(0);
                }
                break;

            case "PLAYERACTIVE":
                if (noOfTutMapToBePlayedFor < 2)
                {
                    playerActive(0);
                }
                break;

            case "PLAYERMOVEFINISHED":
                if (noOfTutMapToBePlayedFor < 2)
                {
                    playerMoveFinished(0);
                }
                break;

            case "LOADSYSTEM":
                if (noOfTutMapToBePlayedFor < 2)
                {
                    loadSystem(0);
                }
                break;

            case "BULBCLICKED":
                // Count 0 raises the dilithium bulb event and count 1 raises the alien device bulb
                // event plus an analytics call; a count of 2 or more raises nothing.
                if (noOfTutMapToBePlayedFor == 0)
                {
                    dillithiumRockBulbClicked(0);
                }
                if (noOfTutMapToBePlayedFor == 1)
                {
					alienDeviceBulbClicked(0);
                    STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_12);
                }
                break;

            case "SWITCHTURN":
                // Also needs the saved AMINTRODONE flag, cast to bool. The argument is the current
                // player's index in the player list; IndexOf gives -1 if that player is not in the
                // list.
                if (noOfTutMapToBePlayedFor < 2 && (bool)TutorialSessionSavedData.Instance().GetTutorialData("AMINTRODONE"))
                {
                    playerTurnGotSwitched(PlayerManager.Instance()._playerList.IndexOf(PlayerManager.Instance().currentPlayerGO));
                }
                break;

            case "AMINTRO":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    // Each event is invoked directly, so a handler must be subscribed before its
                    // trigger arrives; with no subscriber the call throws NullReferenceException.
                    objectivePanelIntro(0);
                }
                break;

            case "OBJDESC":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    ObjectivePanelDesc(0);
                }
                break;

            case "AMINTROQUIT":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    objectiveIntroQuit(0);
                }
                break;

            // Combat steps from here through REATTACKTEXTDISPLAYED run only on the first tutorial
            // map (count 0).
            case "KILLEDENEMY":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    playerKilledEnemy(0);
                }
                break;

            case "CROPPEDDILLITHIUM":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    croppedDillithium(0);
                }
                break;

            case "COMBATBUTTON":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    combatButtonClicked(0);
                }
                break;

            case "SKIPBUTTON":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    skipButtonClicked(0);
                }
                break;

            case "ENEMYSHOOT":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    enemyShootIndicatorClicked(0);
                    // The analytics event is sent only together with the first-map tutorial event,
                    // not on later maps.
                    STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_6);
                }
                break;

            case "DAMAGEENEMY":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    damageEnemy(0);
                }
                break;

            case "ATTACKFINISHED":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    attackFinished(0);
                }
                break;

            case "REATTACKTEXTDISPLAYED":
                if (noOfTutMapToBePlayedFor == 0)
                {
                    reattackTextDisplayed(0);
                }
                break;

            case "ALIENDEVICEACTIVATED":
                // The only trigger in the switch that is limited to the second map alone.
                if (noOfTutMapToBePlayedFor == 1)
                {
                    alienDevice1Activated(0);
                }
                break;

            // From here on no map count is checked. The case labels are exact, case-sensitive
            // strings, so callers must send this spelling as it stands.
            case "OFFICERDRAGSTARED":
                officerDragStarted(0);
                break;

            case "OFFICERDRAGENDED":
                officerDragEnded(0);
                break;

            case "OFFICERPLACEDINSLOT":
                officerPlacedInSlot(0);
                break;

            case "SHIPACTIVE":
                shipActive(0);
                break;

            case "SHIPMOVEFINISHED":
                shipMoveFinished(0);
                break;

            // These two triggers are accepted but do nothing; any string with no case label is
            // also ignored, since the switch has no default.
            case "SHORTRANGEENEMYTRIGGERED":
                break;

            case "LONGRANGEENEMYTRIGGERED":
                break;

            case "ENEMYSHOOT_PVP":
                shootEnemyPvP(0);
                break;

            case "MOVEONGRID":
                moveOnGrid(0);
                break;

            case "OFFICERABILITYUSED":
                officerAbilityUsed(0);
                break;
            case "TEXTONE":
                textOne(0);
                break;
            case "LOBBYINTRO":
                lobbyIntro(0);
                break;
            case "COLLECT":
                CollectCommand(0);
                break;
            case "BUILDCREWQUARTER":
                buildCrewQuarter(0);
                break;
            case "ENABLED_SHIP_OPTION":
                enabledShipOption(0);
                break;
            case "OFFICER_ASSIGNED":
                officerAssigned(0);
                break;
            case "SHIPPURCHASE":
                shipPurchace(0);
                break;
            case "SHIPSPEEDUP":
                shipSpeedUp(0);
                break;
            case "SHIPSWAPE":
                flagshipSwaped(0);
                break;
            case "SVEND":
                questQuit(0);
                break;
            case "SKIPAMINSTRUCTION":
                skipAMMapInstruction(0);
                break;
            case "HIDEINSTRUCTION":
                hideAMMapInstruction(0);
                break;

        }
    }

    /// <summary>
    /// Second group of static events raised by FireEvent, with the same int argument and the same
    /// need for a subscriber.
    /// </summary>
    public static event System.Action<int> ObjectivePanelDesc;

    public static event System.Action<int> objectiveIntroQuit;

    public static event System.Action<int> playerActive;

    public static event System.Action<int> sceneIsLoaded;

    public static event System.Action<int> playerMoveFinished;

    public static event System.Action<int> alienDeviceBulbClicked;

    public static event System.Action<int> alienDevice1Activated;

    public static event System.Action<int> loadSystem;

    public static event System.Action<int> damageEnemy;

    public static event System.Action<int> attackFinished;

    public static event System.Action<int> reattackTextDisplayed;

    public static event System.Action<int> playerKilledEnemy;

    public static event System.Action<int> dillithiumRockBulbClicked;

    public static event System.Action<int> croppedDillithium;

    public static event System.Action<int> combatButtonClicked;

    public static event System.Action<int> enemyShootIndicatorClicked;

    public static event System.Action<int> skipButtonClicked;

    public static event System.Action<int> officerDragEnded;

    public static event System.Action<int> officerPlacedInSlot;

    public static event System.Action<int> shipMoveFinished;

    public static event System.Action<int> shootEnemyPvP;

    public static event System.Action<int> moveOnGrid;

    public static event System.Action<int> officerAbilityUsed;

    public static event System.Action<int> lobbyIntro;

    public static event System.Action<int> CollectCommand;

    public static event System.Action<int> buildCrewQuarter;

    public static event System.Action<int> shipSpeedUp;

    public static event System.Action<int> flagshipSwaped;

    public static event System.Action<int> enabledShipOption;

    public static event System.Action<int> officerAssigned;

    public static event System.Action<int> hideAMMapInstruction;

    /// <summary>
    /// Assigned in Init from the Hud's FocusUI child; its Animator is cached below.
    /// </summary>
    public GameObject focusUI;
    public Animator focusUIAnim;
    public const int FOCUS_WIDTH_HEIGHT = 107;
    static System.Collections.Generic.Dictionary<string, int> dkm;
}
