/*
 * Tracks away-mission objectives through a single instance that is created on first use. It keeps
 * each objective's parsed data, the UI row created for it and the keys of finished objectives in
 * three collections that share one key format. InitObjectives must run first: it resets the
 * collections, then AssignCurrentMissionObjectives parses each objective string, spawns a row
 * under the objective content root and fills the mission brief. Gameplay code reports progress
 * through the Update… methods, which raise counters and redraw every row through
 * updateObjectiveText. For barriers and resources they also call SetObjectiveIsDone once a target
 * is met, and that method can complete the no-damage objective when it is the last one open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


/// <summary>
/// AMObjectives class control the logic for objectives like completing objectives list, objectives image list, current objectives teaxts etc
/// </summary>
public class AMObjective
{
    /// <summary>
    /// Keys of objectives completed in this mission, built as type name, underscore, then race or
    /// resource name. UpdateCompletedObjectives keeps each key at most once, and
    /// isAllObjectivesComplete compares its count with missionObjectives.
    /// </summary>
    public List<string> completedObjectivesList = null;
    /// <summary>
    /// Maps each mission objective key to the UI row instantiated for it. updateObjectiveText walks
    /// these keys and looks each one up in missionObjectives, so every key here must also exist
    /// there.
    /// </summary>
    private Dictionary<string, GameObject> currentObjGOElementList = null;
    /// <summary>
    /// Maps each objective key to its parsed ObjectiveData. It stays null until InitObjectives
    /// runs, so availability checks made before then would throw a NullReferenceException.
    /// </summary>
    public Dictionary<string, ObjectiveData> missionObjectives = null;

    /// <summary>
    /// Set on the first call to Instance and returned on every later call.
    /// </summary>
    private static AMObjective _instance = null;
    private int currentObjectiveIndex;

    private int objectiveMakeOneFriend;
    private bool objectiveExploreCompleteMap;

    private int objectiveKilledAlienCount;
    private int objectiveKilledPlantCount;
    private int objectiveInjuredNPCCount;
    private int objectiveStartDiplomacy;
    private int objectiveUnderStandAllPlants;

    /// <summary>
    /// Per-race defeat counters, raised through UpdateObjectiveRelatedToAliens and read by the
    /// DEFEATALIENS branch of updateObjectiveText. That branch has no case for the All counter.
    /// </summary>
    private int defeatAllCount;
    private int defeatBorgCount;
    private int defeatKlingonCount;
    private int defeatGornCount;
    private int defeatVulcanCount;
    private int defeatAndorianCount;
    private int defeatTalosianCount;
    private int defeatFerengiCount;
    private int defeatAPUCount;
    private int defeatTrillCount;
    private int defeatBajoranCount;
    private int defeatLifeformCount;
    private int defeatOrionCount;

    /// <summary>
    /// Per-race heal counters, filled the same way and shown under HEALINJUREDNPC.
    /// </summary>
    private int healAllCount;
    private int healBorgCount;
    private int healKlingonCount;
    private int healGornCount;
    private int healVulcanCount;
    private int healAndorianCount;
    private int healTalosianCount;
    private int healFerengiCount;
    private int healAPUCount;
    private int healTrillCount;
    private int healBajoranCount;
    private int healLifeformCount;
    private int healOrionCount;

    /// <summary>
    /// Per-race friend counters. UpdateVariables adds both MAKEALIENFRIEND and
    /// NEUTRALISENONSENTIENTBEINGS progress here, and only the MAKEALIENFRIEND branch of
    /// updateObjectiveText displays them.
    /// </summary>
    private int friendAllCount;
    private int friendBorgCount;
    private int friendKlingonCount;
    private int friendGornCount;
    private int friendVulcanCount;
    private int friendAndorianCount;
    private int friendTalosianCount;
    private int friendFerengiCount;
    private int friendAPUCount;
    private int friendTrillCount;
    private int friendBajoranCount;
    private int friendLifeformCount;
    private int friendOrionCount;

    private int deviceCount;
    private int deviceAllCount;

    private int transponderCount;
    private int transponderAllCount;

    private int cloakOfficerCount;
    private int cloakOfficerTotalCount;

    private int barrierCount;
    /// <summary>
    /// Goal for the barrier objective. updateObjectiveText writes it and UpdateBarrierObjective
    /// compares barrierCount against it, so it stays 0 until a redraw has run with a barrier
    /// objective present.
    /// </summary>
    private int barrierTargetCount;
    /// <summary>
    /// Set to 1 by UpdateExploreMapObjective once the map counts as fully explored. The explore row
    /// always shows it against a goal of 1.
    /// </summary>
    private int exploredMapCount;
    /// <summary>
    /// Set to true when UpdateNoDamageObjective completes that objective, and it drives the row's
    /// 0/1 or 1/1 display. resetObjectives clears it; InitObjectives does not.
    /// </summary>
    public bool IsNoDamageComplete;

    private int commandCollectionAmount;
    private int researchCollectionAmount;
    private int powerCollectionAmount;
    /// <summary>
    /// Collection targets per resource, copied from the resolved goal by updateObjectiveText and
    /// read by UpdateResourceCollectObjective to decide completion.
    /// </summary>
    private int commandMaxCount;
    private int researchMaxCount;
    private int powerMaxCount;
    private int objCompleteCount;
    /// <summary>
    /// Description of the last objective completed with a popup. SetObjectiveIsDone stores it in
    /// the same step that sets delayedObjectiveCompleted to true, and InitObjectives clears both.
    /// </summary>
    private string objectiveMessage = null;
    public bool delayedObjectiveCompleted = false;
    public const float TIME_DELAY = 6.0f;
    private const int FRIEND_COUNT = 1;
    private const int DIPLOMACY_COUNT = 1;
    private const int DEFEAT_ONE_ALIEN = 1;
    private const int DEFEAT_THREE_ALIEN = 3;
    /// <summary>
    /// Parent for the instantiated objective rows. InitObjectives fetches it from AMManager before
    /// any row is created.
    /// </summary>
    private GameObject ObjectiveRoot;

    /// <summary>
    /// Each type's numeric value is cast to an index into AMManager's objective icon sprites when
    /// rows are built. Its name forms the first half of every objective key, e.g. DEFEATALIENS with
    /// race Klingon gives "DEFEATALIENS_Klingon".
    /// </summary>
    public enum OBJECTIVES
    {
        NONE = -1,
        DEFEATALIENS = 0,
        MAKEALIENFRIEND = 1,
        COMPLETEDEVICEORDER = 2,
        REVEALALLTRANSPONDERS = 3,
        HEALINJUREDNPC = 4,
        CLOAKOFFICER = 5,
        NEUTRALISENONSENTIENTBEINGS = 6,
        DEFEATNONSENTIENTBEINGS = 7,        
        BARRIER = 8,
        COLLECT_RESOURCE = 9,
        EXPLORE_MAP = 10,
        NO_DAMAGE = 11,
        SAVE_ENEMY = 12,        //DO NOT REMOVE/ADD anything before this enum number.
    };


    public enum OBJECTIVES_IMAGES
    {
        NONE = -1,
        DEVICE_IMAGE = 0,
        TRANSPONDER_IMAGE = 1,
        TALOSIAN_IMAGE = 2,
        PLANT_IMAGE = 3,
        INJURED_NPC_IMAGE = 4,
        KLINGON_IMAGE = 5,
        CLOAK_OFFICER_IMAGE = 6,
        BARRIER_IMAGE = 7,
        RESOURCES_IMAGE = 8,
        COUNT = 9
    };

    public enum OBJECTIVES_IMAGES_ICON
    {
        NONE = -1,
        ATTACK_ICON = 0,
        DIPLOMACY_ICON = 1,
        ALIEN_DEVICE_ICON = 2,
        TRANSPONDER_ICON = 3,
        HEAL_ICON = 4,
    };

    /// <summary>
    /// Resource names form the second half of collect-resource keys, e.g. "COLLECT_RESOURCE_power".
    /// NONE is the default for optional resource parameters, and it makes key builders fall back to
    /// the race name.
    /// </summary>
    public enum RESOURCE_TYPE
    { 
        NONE = 0,
        // switch to these values so they don't clash with racetypes
        command = 14,
        research = 15,
        power = 16
    }

    // Use this for initialization
    public AMObjective()
    {

    }

    //Singleton class memeber retrieval
    public static AMObjective Instance()
    {
        // The empty constructor leaves every collection null, so InitObjectives must run on the
        // returned instance before any objective lookup.
        if (_instance == null)
        {
            _instance = new AMObjective();
        }
        return _instance;
    }

    //Reset all the Objectives
    public void resetObjectives()
    {
        // Zeroes the per-race, device, transponder, cloak, barrier and explore counters and clears
        // the no-damage flag. InitObjectives does not touch these values, so unless this runs they
        // carry over into the next mission.
        currentObjectiveIndex = 0;
        objectiveMakeOneFriend = 0;
        objectiveExploreCompleteMap = false;
        objectiveKilledAlienCount = 0;
        objectiveKilledPlantCount = 0;
        objectiveInjuredNPCCount = 0;
        objectiveStartDiplomacy = 0;
        defeatAllCount = 0;
        defeatBorgCount   = 0;
        defeatKlingonCount = 0;
        defeatVulcanCount  = 0;
        defeatAndorianCount = 0;
        defeatTalosianCount = 0;
        defeatFerengiCount  =  0;
        defeatAPUCount = 0;
        defeatTrillCount = 0;
        defeatBajoranCount = 0;
        defeatLifeformCount = 0;
        defeatGornCount = 0;
        defeatOrionCount = 0;

        healAllCount = 0;
        healBorgCount = 0;
        healKlingonCount = 0;
        healVulcanCount = 0;
        healAndorianCount = 0;
        healTalosianCount = 0;
        healFerengiCount = 0;
        healAPUCount = 0;
        healTrillCount = 0;
        healBajoranCount = 0;
        healLifeformCount = 0;
        healGornCount = 0;
        healOrionCount = 0;

        friendAllCount = 0;
        friendBorgCount = 0;
        friendKlingonCount = 0;
        friendVulcanCount = 0;
        friendAndorianCount = 0;
        friendTalosianCount = 0;
        friendFerengiCount = 0;
        friendAPUCount = 0;
        friendTrillCount = 0;
        friendBajoranCount = 0;
        friendLifeformCount = 0;
        friendGornCount = 0;
        friendOrionCount = 0;

        deviceCount = 0;
        deviceAllCount = 0;
        
        transponderCount = 0;
        transponderAllCount = 0;
        
        cloakOfficerCount  = 0;
        cloakOfficerTotalCount = 0;
        
        barrierCount = 0;
        barrierTargetCount =  0;
        exploredMapCount = 0;
        IsNoDamageComplete = false;
    }

    /// <summary>
    /// Args: 
    /// objectiveList - List of objectives to be completed in this mission
    /// description = short text describing purpose and goal of mission
    /// </summary>
    //Initialise all the member variable data for objective list and objective content
    public void InitObjectives(List<string> objectiveList, string description)
    {
        // Clears the general counters, the completed count and the collected resource amounts. The
        // per-race and other objective counters are left to resetObjectives.
        currentObjectiveIndex = 0;
        objectiveMakeOneFriend =  0;
        objectiveExploreCompleteMap =  false;
        objectiveKilledAlienCount =  0;
        objectiveKilledPlantCount =  0;
        objectiveInjuredNPCCount  =  0;
        objectiveStartDiplomacy =  0;
        objectiveUnderStandAllPlants =  0;
        objCompleteCount = 0;
        commandCollectionAmount = 0;
        researchCollectionAmount = 0;
        powerCollectionAmount = 0;
        // Must be set before AssignCurrentMissionObjectives, which parents each new row under this
        // object.
        ObjectiveRoot = AMManager.Instance().objectiveContent.gameObject;
        objectiveMessage = null;
        delayedObjectiveCompleted = false;
        

        // Existing collections are cleared rather than replaced, so a dictionary reference
        // obtained earlier from GetMissionObjectivesDict still points at the live data.
        if (completedObjectivesList == null)
        {
            completedObjectivesList = new List<string>();
        }
        else
        {
            completedObjectivesList.Clear();
        }

        if (missionObjectives == null)
        {
            missionObjectives = new Dictionary<string, ObjectiveData>();
        }
        else
        {
            missionObjectives.Clear();
        }

        // The HUD's completed-objective counter starts hidden. SetObjectiveIsDone shows it when a
        // popup is requested.
        Hud.Instance().objectiveCounter.SetActive(false);
        //Create HUD Objective Popup in MissionObjectiveWindow
        AssignCurrentMissionObjectives(objectiveList, description);
    }

    public void AssignCurrentMissionObjectives(List<string> objectiveList, string description)
    {
        // Only the key-to-row map is cleared here. missionObjectives is expected to be empty
        // already, as InitObjectives leaves it, because Dictionary.Add throws ArgumentException
        // for a key that already exists.
        if (currentObjGOElementList == null)
        {
            currentObjGOElementList = new Dictionary<string, GameObject>();
        }
        else
        {
            currentObjGOElementList.Clear();
        }
        foreach (string objectiveData in objectiveList)
        {
            ObjectiveData currObjData = new ObjectiveData(objectiveData);
            // only in case of resource tye but RACTTYPE.none, we need to consider resoucetype
            string missionObjectiveKey;
            // Race None selects the resource name for the key, giving keys like
            // "COLLECT_RESOURCE_command"; race objectives get keys like "HEALINJUREDNPC_Borg". Two
            // entries with the same type and race produce the same key, and the Add below throws
            // before a row is spawned for the second one.
            if (currObjData.raceType == EnemyStateMachine.RaceType.None)
            {
                missionObjectiveKey = currObjData.type + "_" + currObjData.resource_type;
            }
            else
            {
                missionObjectiveKey = currObjData.type + "_" + currObjData.raceType;
            }
            missionObjectives.Add(missionObjectiveKey, currObjData);

            // Each objective gets its own copy of the ObjectivesContent prefab loaded from
            // Resources. Passing false to SetParent keeps the prefab's local layout values instead
            // of its world position.
            GameObject currObjectiveGO = Object.Instantiate(Resources.Load("Prefabs/AwayMission/ObjectivesContent")) as GameObject;
            currObjectiveGO.transform.SetParent(ObjectiveRoot.transform, false);
            // The row is named after the objective type's enum name, so rows of the same type
            // share a name. They are found later through currentObjGOElementList, not by name.
            currObjectiveGO.name = string.Empty + currObjData.type;
            currObjectiveGO.transform.Find("DescFrame/Desctxt").GetComponent<Text>().text = currObjData.description;
            currentObjGOElementList.Add(missionObjectiveKey, currObjectiveGO); //ObjectiveData store GameObject
            
            // The status line starts as the localized in-progress text and is registered with
            // LocalizationManager under the same key. SetObjectiveIsDone later replaces it with
            // the completed text.
            Text displayObjProgressInfo = currObjectiveGO.transform.Find("DescFrame/ProgressInfotxt").GetComponent<Text>();
            displayObjProgressInfo.text = LocalizationManager.Instance.GetText("AM_OBJECTIVE_INPROGRESS");
            LocalizationManager.Instance.AddText(displayObjProgressInfo, "AM_OBJECTIVE_INPROGRESS");
            
            Sprite[] objSpriteList = AMManager.Instance().objectiveIcon.sprites;
            // A type value past the end of the sprite array, or a null slot, leaves the prefab's
            // default thumbnail.
            if (objSpriteList.Length > (int)currObjData.type)
            {
                if (objSpriteList[(int)currObjData.type] != null)
                {
                    currObjectiveGO.transform.Find("ThumbFrame/ThumbImage").GetComponent<Image>().sprite = objSpriteList[(int)currObjData.type];
                }
            }
        }

        Text missionBriefText = null;
        Text missionDescription = null;
        // If either path is missing, Find returns null and GetComponent throws. The empty catch
        // swallows that, the Text stays null and the checks below skip it. The brief text is
        // looked up first, so it is still filled when only the description path is missing.
        try
        {
            missionBriefText = Hud.Instance().go_objectivePanel.transform.Find("PopupBG/Story/Mission Brief").GetComponent<Text>();
            missionDescription = Hud.Instance().go_objectivePanel.transform.Find("PopupBG/Story/Scroll View/Viewport/Content/Text").GetComponent<Text>();
        }
        catch { }
        if( missionBriefText != null)
        {
            missionBriefText.text = LocalizationManager.Instance.GetText("MISSION_BRIEF");
        }
        if( missionDescription != null)
        {
            // description is used as a localization key, not as display text.
            missionDescription.text = LocalizationManager.Instance.GetText(description);
        }

        // Draws the starting state of every row. As a side effect it fills barrierTargetCount and
        // the resource max counts that the update methods compare against.
        updateObjectiveText();
    }

    //Update the QuestPopup(display objective related things) after first getting updated objective data
    public void updateObjectiveText()
    {
        // Recomputes every row from the counters on each call, so any Update… method can call it
        // after changing one counter. For each key, achievedCount comes from the counter matching
        // the objective's type and race or resource. goalCount comes from the ObjectiveData,
        // unless it equals 9999, in which case the matching manager's total is used.
        foreach(string currObj in currentObjGOElementList.Keys)
        {            
            Transform currObjT = currentObjGOElementList[currObj].transform;
            Text currObjDesc = currObjT.Find("DescFrame/Desctxt").GetComponent<Text>();
            Text currObjProgress = currObjT.Find("DescFrame/ProgressFame/Progresstxt").GetComponent<Text>();
            Image currObjFillImage = currObjT.Find("DescFrame/ProgressFame/Fill").GetComponent<Image>();
            Image currObjThumbImage = currObjT.Find("ThumbFrame/ThumbImage").GetComponent<Image>();
            ObjectiveData currObjData = missionObjectives[currObj];
            int achievedCount = 0;
            // Types without a case below, and races without a case inside a type, keep
            // achievedCount at 0 and this goal unchanged.
            int goalCount = currObjData.objectiveGoalCount;
            
            switch (currObjData.type)
            {
                // Example: an objective with goal 9999 and race Gorn, with healGornCount 2 and
                // EnemyManager's injuredGornTotalCount 5, shows "(2/5)" and a fill of 0.4.
                case OBJECTIVES.HEALINJUREDNPC:
                    {
                        switch (currObjData.raceType)
                        {
                            case EnemyStateMachine.RaceType.Borg:
                                {
                                    achievedCount = healBorgCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().injuredBorgTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Klingon:
                                {
                                    achievedCount = healKlingonCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().injuredKlingonTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Gorn:
                                {
                                    achievedCount = healGornCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().injuredGornTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Talosian:
                                {
                                    achievedCount = healTalosianCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().injuredTalosianTotalCount;
                                    }
                                }
                                break;
                            // Lifeform heal goals use lifeformTotalCount, the same total the
                            // friend and defeat branches use, rather than an injured total.
                            case EnemyStateMachine.RaceType.Lifeform:
                                {
                                    achievedCount = healLifeformCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().lifeformTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Andorian:
                                {
                                    achievedCount = healAndorianCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().injuredAndorianTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.APU:
                                {
                                    achievedCount = healAPUCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().injuredAPUTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Bajoran:
                                {
                                    achievedCount = healBajoranCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().injuredBajoranTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Ferengi:
                                {
                                    achievedCount = healFerengiCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().injuredFerengiTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Vulcan:
                                {
                                    achievedCount = healVulcanCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().injuredVulcanTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Orion:
                                {
                                    achievedCount = healOrionCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().injuredOrionTotalCount;
                                    }
                                }
                                break;
                        }
                    }
                    break;
                case OBJECTIVES.COMPLETEDEVICEORDER:
                    {
                        achievedCount = deviceCount;
                        // Device, cloak and transponder goals of 9999 are replaced by the totals
                        // held by their own manager singletons.
                        if (goalCount == 9999)
                        {
                            goalCount = AlienDeviceManager.Instance().deviceTotalCount;
                        }
                    }
                    break;
                case OBJECTIVES.CLOAKOFFICER:
                    {
                        achievedCount = cloakOfficerCount;
                        if (goalCount == 9999)
                        {
                            goalCount = CloakedManager.Instance().cloakedOfficerTotalCount;
                        }
                    }
                    break;
                // Friend and defeat branches share EnemyManager's plain race totals, such as
                // borgTotalCount, while the heal branches use the injured totals.
                case OBJECTIVES.MAKEALIENFRIEND:
                    {
                        switch (currObjData.raceType)
                        {
                            case EnemyStateMachine.RaceType.Borg:
                                {
                                    achievedCount = friendBorgCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().borgTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Klingon:
                                {
                                    achievedCount = friendKlingonCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().klingonTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Gorn:
                                {
                                    achievedCount = friendGornCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().gornTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Talosian:
                                {
                                    achievedCount = friendTalosianCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().talosianTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Lifeform:
                                {
                                    achievedCount = friendLifeformCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().lifeformTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Andorian:
                                {
                                    achievedCount = friendAndorianCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().andorianTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.APU:
                                {
                                    achievedCount = friendAPUCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().apuTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Bajoran:
                                {
                                    achievedCount = friendBajoranCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().bajoranTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Ferengi:
                                {
                                    achievedCount = friendFerengiCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().ferengiTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Vulcan:
                                {
                                    achievedCount = friendVulcanCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().vulcanTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Orion:
                                {
                                    achievedCount = friendOrionCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().orionTotalCount;
                                    }
                                }
                                break;
                        }
                    }
                    break;
                case OBJECTIVES.REVEALALLTRANSPONDERS:
                    {
                        achievedCount = transponderCount;
                        if (goalCount == 9999)
                        {
                            goalCount = AlienTransponderManager.Instance().transponderTotalCount;
                        }
                    }
                    break;
                case OBJECTIVES.DEFEATALIENS:
                    {
                        switch (currObjData.raceType)
                        {
                            case EnemyStateMachine.RaceType.Borg:
                                {
                                    achievedCount = defeatBorgCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().borgTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Klingon:
                                {
                                    achievedCount = defeatKlingonCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().klingonTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Gorn:
                                {
                                    achievedCount = defeatGornCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().gornTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Talosian:
                                {
                                    achievedCount = defeatTalosianCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().talosianTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Lifeform:
                                {
                                    achievedCount = defeatLifeformCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().lifeformTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Andorian:
                                {
                                    achievedCount = defeatAndorianCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().andorianTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.APU:
                                {
                                    achievedCount = defeatAPUCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().apuTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Bajoran:
                                {
                                    achievedCount = defeatBajoranCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().bajoranTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Ferengi:
                                {
                                    achievedCount = defeatFerengiCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().ferengiTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Vulcan:
                                {
                                    achievedCount = defeatVulcanCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().vulcanTotalCount;
                                    }
                                }
                                break;
                            case EnemyStateMachine.RaceType.Orion:
                                {
                                    achievedCount = defeatOrionCount;
                                    if (goalCount == 9999)
                                    {
                                        goalCount = EnemyManager.Instance().orionTotalCount;
                                    }
                                }
                                break;
                        }
                    }
                    break;
                case OBJECTIVES.BARRIER:
                    {
                        // The barrier goal is also copied into barrierTargetCount on every redraw.
                        // A goal of 9999 resolves to the number of entries in BlockageManager's
                        // blockage list at the time of the call.
                        achievedCount = barrierCount;
                        if (goalCount == 9999)
                        {
                            goalCount = BlockageManager.Instance()._blockageList.Count;
                            barrierTargetCount = goalCount;
                        }
                        else
                        {
                            barrierTargetCount = currObjData.objectiveGoalCount;
                        }
                    }
                    break;
                // All three resource kinds resolve a 9999 goal to the size of CollectibleManager's
                // collectible list. Each stores the result in its own max count for
                // UpdateResourceCollectObjective.
                case OBJECTIVES.COLLECT_RESOURCE:
                    switch (currObjData.resource_type)
                    {
                        case RESOURCE_TYPE.command:
                            achievedCount = commandCollectionAmount;
                            if (goalCount == 9999)
                            {
                                goalCount = CollectibleManager.Instance().collectibleList.Count;
                            }
                            commandMaxCount = goalCount;
                            break;
                        case RESOURCE_TYPE.research:
                            achievedCount = researchCollectionAmount;
                            if (goalCount == 9999)
                            {
                                goalCount = CollectibleManager.Instance().collectibleList.Count;
                            }
                            researchMaxCount = goalCount;
                            break;
                        case RESOURCE_TYPE.power:
                            achievedCount = powerCollectionAmount;
                            if (goalCount == 9999)
                            {
                                goalCount = CollectibleManager.Instance().collectibleList.Count;
                            }
                            powerMaxCount = goalCount;
                            break;
                    }
                    break;
                // No-damage and explore-map are all-or-nothing: the goal is forced to 1 whatever
                // the ObjectiveData holds, and achievement is 0 or 1.
                case OBJECTIVES.NO_DAMAGE:
                    {
                        if(IsNoDamageComplete == true)
                        {
                            achievedCount = 1;
                        }
                        else
                        {
                            achievedCount = 0;
                        }
                        goalCount = 1;
                    }break;
                case OBJECTIVES.EXPLORE_MAP:
                    {
                        achievedCount = exploredMapCount;
                        goalCount = 1;
                    }
                    break;                    
            }
            // Clamping caps the display at full, e.g. 7 achieved against a goal of 5 shows "(5/5)"
            // with a fill of 1.
            if (achievedCount > goalCount)
            {
                achievedCount = goalCount;
            }
            // Built by the same rule as in AssignCurrentMissionObjectives, so it equals currObj.
            string missionObjectiveKey;
            if (currObjData.raceType == EnemyStateMachine.RaceType.None)
            {
                missionObjectiveKey = currObjData.type + "_" + currObjData.resource_type;
            }
            else
            {
                missionObjectiveKey = currObjData.type + "_" + currObjData.raceType;
            }
            // The progress pair appears in both texts: appended after the localized description
            // and on its own in the progress text. The fill is the float ratio, e.g. 3 of 4 gives
            // 0.75.
            currObjDesc.text = LocalizationManager.Instance.GetText(missionObjectives[missionObjectiveKey].description) + " (" + achievedCount + "/" + goalCount + ")";
            currObjProgress.text = "(" + achievedCount + "/" + goalCount + ")";
            currObjFillImage.fillAmount = (float)achievedCount / (float)goalCount;                        
        }
        
    }

    /// <summary>
    /// Formats one row like updateObjectiveText but from values passed in. A goal of 9999 is
    /// replaced by totalCount and achieved is clamped to the goal. ObjDesc is used as given,
    /// without localization and without a space before the bracket.
    /// </summary>
    private void UpdateObjData( string ObjDesc, Transform t, int goalCount, int totalCount, int achievedCount)
    {
        int achieved = achievedCount;
        int goal = goalCount;
        if (goal == 9999)
        {
            goal = totalCount;
        }
        if (achieved > goal)
        {
            achieved = goal;
        }
        Text currObjDesc = t.Find("DescFrame/Desctxt").GetComponent<Text>();
        Text currObjProgress = t.Find("DescFrame/ProgressFame/Progresstxt").GetComponent<Text>();
        Image currObjFillImage = t.Find("DescFrame/ProgressFame/Fill").GetComponent<Image>();
        Image currObjThumbImage = t.Find("ThumbFrame/ThumbImage").GetComponent<Image>();

        currObjDesc.text = ObjDesc + "(" + achieved + "/" + goal + ")";
        currObjProgress.text = "(" + achieved + "/" + goal + ")";
        currObjFillImage.fillAmount = (float)achieved / (float)goal;                        
    } 

    /// <summary>
    /// Marks one objective complete, and does nothing unless its key is part of the current
    /// mission. The key uses the race name unless the race is None, in which case it uses the
    /// resource name, matching the rule used when rows were built.
    /// </summary>
    public void SetObjectiveIsDone(OBJECTIVES objectiveType, EnemyStateMachine.RaceType racetype, bool showPopup=true, RESOURCE_TYPE resource_type = RESOURCE_TYPE.NONE)
    {
        string missionObjectiveKey;
        if( racetype != EnemyStateMachine.RaceType.None)
        {
            missionObjectiveKey = objectiveType + "_" + racetype;
        }
        else
        {
            missionObjectiveKey = objectiveType + "_" + resource_type;
        }
        // Must come before the dictionary lookups below, which throw KeyNotFoundException for an
        // objective outside this mission.
        if( IsObjectiveAvailableInCurrentMission(objectiveType, racetype, resource_type) == false)
        {
            return;
        }

        int objCounterCompletedValue=0;
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_PROBE);
        ObjectiveData currObjData = missionObjectives[missionObjectiveKey];
        Transform currObjT = currentObjGOElementList[missionObjectiveKey].transform;
        Text displayObjProgressInfo = currObjT.Find("DescFrame/ProgressInfotxt").GetComponent<Text>();
        displayObjProgressInfo.text = LocalizationManager.Instance.GetText("AM_OBJECTIVE_COMPLETED");
        // Records the key (duplicates are ignored) and closes the objective window before the row
        // is styled as done: the done mark is enabled and the description is recoloured. Calling
        // this again for the same key repeats the sound and styling but adds no second list entry.
        UpdateCompletedObjectives(missionObjectiveKey);
        HUDUI.Instance().ShowObjectiveWindow(false);
        currObjT.Find("select/done").GetComponent<Image>().enabled=true;
        currObjT.Find("DescFrame/Desctxt").GetComponent<Text>().color = new Color32(0xA7, 0xFF, 0xFF, 255);

        // With a popup, the description is stored and delayedObjectiveCompleted is raised for
        // whatever reads them later. The HUD counter is shown, and its text comes from
        // objCounterCompletedValue, a local that starts at 0 on each call and is raised by one
        // here.
        if (showPopup)
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_OBJECTIVE_COMPLETE);
            objectiveMessage = currObjData.description;
            delayedObjectiveCompleted = true;
            Hud.Instance().objectiveCounter.SetActive(true);
            objCounterCompletedValue = objCounterCompletedValue + 1;
            Hud.Instance().objectiveCounter.transform.Find("QuestCounter").GetComponent<Text>().text = objCounterCompletedValue.ToString();
            displayObjProgressInfo.text = LocalizationManager.Instance.GetText("AM_OBJECTIVE_COMPLETED");
        }

        // Runs after the completion is recorded so that the count check in UpdateNoDamageObjective
        // already includes this objective.
        UpdateNoDamageObjective();   

    }

    public void MissionComplete()
    {
        //Show mission complete popup
        PopUp.Instance().Destroy();
    }

    /// <summary>
    /// Returns true when the objective is in the mission but missing from the completed list, and
    /// then flags AMManager to reset the level and treat the mission as failed. Objectives outside
    /// the mission never count as failed. The availability check here uses the default resource
    /// NONE, so it looks up the race-based key.
    /// </summary>
    public bool IsObjectiveFailed(OBJECTIVES objective, EnemyStateMachine.RaceType racetype)
    {
        bool isObjFailed = false;
        string missionObjectiveKey = objective + "_" + racetype;
        
        if (IsObjectiveAvailableInCurrentMission(objective, racetype) == true)
        {
            if (IsObjectiveCompleted(objective, racetype) == false)
            {
                AMManager.Instance().resetAwayMissionLevel = true;
                AMManager.Instance().isMissionFailed = true;
                isObjFailed = true;
            }
        }
        return isObjFailed;
    }

    /// <summary>
    /// The key is always built from the race name, e.g. CLOAKOFFICER with All gives
    /// "CLOAKOFFICER_All".
    /// </summary>
    public bool IsObjectiveCompleted(OBJECTIVES objective, EnemyStateMachine.RaceType racetype)
    {
        bool isObjDone = false;
        string missionObjectiveKey = objective + "_" + racetype;

        if (completedObjectivesList.Contains(missionObjectiveKey))
        {
            isObjDone = true;
        }
        return isObjDone;
    }

    /// <summary>
    /// isObjCompleted here records whether the key exists in missionObjectives, not whether the
    /// objective is done. Resource NONE selects the race key; any other resource overrides the
    /// race, so (COLLECT_RESOURCE, None, research) checks "COLLECT_RESOURCE_research".
    /// </summary>
    public bool IsObjectiveAvailableInCurrentMission(OBJECTIVES objective, EnemyStateMachine.RaceType raceType, RESOURCE_TYPE resourceType=RESOURCE_TYPE.NONE)
    {
        string missionObjectiveKey;
        bool isObjCompleted = false;
        
        if (resourceType == RESOURCE_TYPE.NONE)
        {
            missionObjectiveKey = objective + "_" + raceType;
        }
        else
        {
            missionObjectiveKey = objective + "_" + resourceType;
        }
        if (missionObjectives.ContainsKey(missionObjectiveKey))
        {
            isObjCompleted = true;
        }

        return isObjCompleted;
    }

    /// <summary>
    /// Compares counts only, so the result holds only while the completed list contains keys from
    /// this mission. SetObjectiveIsDone checks membership first, but the public
    /// UpdateCompletedObjectives accepts any string. With no objectives and none completed, the
    /// method returns true.
    /// </summary>
    public bool isAllObjectivesComplete()
    {
        return missionObjectives.Count == completedObjectivesList.Count;
    }

    /// <summary>
    /// Plain accessors over the general counters. Setting them does not redraw any row.
    /// </summary>
    public int ObjectiveMakeOneFriend
    {
        get { return objectiveMakeOneFriend; }
        set { objectiveMakeOneFriend = value; }
    }

    public bool ObjectiveExploreCompleteMap
    {
        get { return objectiveExploreCompleteMap; }
        set { objectiveExploreCompleteMap = value; }
    }

    public int ObjectiveHealedInjuredNPCCount
    {
        get { return objectiveInjuredNPCCount; }
        set { objectiveInjuredNPCCount = value; }
    }

    public int ObjectiveKilledPlantCount
    {
        get { return objectiveKilledPlantCount; }
        set { objectiveKilledPlantCount = value; }
    }

    public int ObjectiveKilledAlienCount
    {
        get { return objectiveKilledAlienCount; }
        set { objectiveKilledAlienCount = value; }
    }

    //reset objective counters
    public void resetData()
    {
        // Zeroes only the index, the general counters and objCompleteCount. Per-race, resource and
        // other objective counters are left as they are.
        currentObjectiveIndex = 0; 
        objectiveMakeOneFriend = 0;  
        objectiveKilledAlienCount = 0;  
        objectiveKilledPlantCount = 0;  
        objCompleteCount = 0;  
    }
    
    //this method updates the heal injured npc quest and objective
    public void UpdateObjectiveHealInjuredNPC(int value)
    {
        // The achievement and quest checks run after the increment, so they see the new count; the
        // row redraw comes last.
        objectiveInjuredNPCCount += value;
        AchievementManager.Instance().CheckHealnjuredNpcAchievement();
        QuestManager.Instance().CheckHealnjuredNpcQuest();
        updateObjectiveText();
    }    
    
    //this method updates kill plant objective
    public void UpdateObjectiveKillPlant(int value)
    {
        // Adds to the counter behind ObjectiveKilledPlantCount, then redraws every row.
        objectiveKilledPlantCount += value;
        updateObjectiveText();
    }    
    
   //this method updates kill alien objective
    public void UpdateObjectiveKillAlien(int value)
    {
        objectiveKilledAlienCount += value;
        updateObjectiveText();
    }
    
    //this method updates understand all plants objective
    public void UpdateObjectiveUnderStandAllPlants(int value)
    {
        // Unlike the heal update, this runs the quest check before the counter is raised.
        QuestManager.Instance().CheckDiplomacyWithLifeformQuest();
        objectiveUnderStandAllPlants += value;
        updateObjectiveText();
    }

    /// <summary>
    /// Skips keys already present, so repeated completion calls leave one entry per objective.
    /// </summary>
    public void UpdateCompletedObjectives(string objective)
    {
        if (!completedObjectivesList.Contains(objective))
        {
            completedObjectivesList.Add(objective);
        }
    }

    /// <summary>
    /// Within this class, InitObjectives and resetData zero it, and the setter is its only other
    /// writer.
    /// </summary>
    public int ObjCompletedCount
    {
        get { return objCompleteCount; }
        set { objCompleteCount = value; }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy. Callers that change it also change every key lookup
    /// made here.
    /// </summary>
    public Dictionary<string, ObjectiveData> GetMissionObjectivesDict()
    {
        return missionObjectives;
    }
    
    /// <summary>
    /// The ref parameters let one switch raise whichever race's counters the caller passes in.
    /// NEUTRALISENONSENTIENTBEINGS progress goes into the friend counter, and other objective types
    /// change nothing but still trigger the full redraw.
    /// </summary>
    private void UpdateVariables( OBJECTIVES objType, int value, ref int defeat, ref int heal, ref int friend)
    {
        switch (objType)
        {
            case OBJECTIVES.DEFEATALIENS:
                {
                    defeat += value;
                }break;
            case OBJECTIVES.HEALINJUREDNPC:
                {
                    heal += value;
                }break;
            case OBJECTIVES.MAKEALIENFRIEND:
                {
                    friend += value;
                }break;
            case OBJECTIVES.NEUTRALISENONSENTIENTBEINGS:
                {
                    friend += value;
                }break;
        }
        updateObjectiveText();
    }

    /// <summary>
    /// Does nothing unless the mission contains the key "BARRIER_All".
    /// </summary>
    public void UpdateBarrierObjective(int count=1)
    {
        if( IsObjectiveAvailableInCurrentMission(OBJECTIVES.BARRIER, EnemyStateMachine.RaceType.All) == false)
        {
            return;
        }

        barrierCount += count;
        updateObjectiveText();

        // Completion requires the running count to equal barrierTargetCount, which the redraw just
        // above has brought up to date. For example, a target of 3 is reached by three calls with
        // the default count of 1.
        if (barrierCount == barrierTargetCount)
        {
            SetObjectiveIsDone(OBJECTIVES.BARRIER, EnemyStateMachine.RaceType.All);
        }
    }

    /// <summary>
    /// Checks the mission for a key such as "COLLECT_RESOURCE_command" before any counter changes.
    /// </summary>
    public void UpdateResourceCollectObjective(int count, RESOURCE_TYPE resource_type)
    {
        if (IsObjectiveAvailableInCurrentMission(OBJECTIVES.COLLECT_RESOURCE, EnemyStateMachine.RaceType.None, resource_type) == false)
        {
            return;
        }
        switch (resource_type)
        {
            case RESOURCE_TYPE.command:
                commandCollectionAmount = commandCollectionAmount + count;
                updateObjectiveText();
                // The >= test means a collection that overshoots still completes, e.g. with a max
                // of 10, amounts of 4 then 7 reach 11 and complete on the second call. Every later
                // collection of that resource calls SetObjectiveIsDone again, and the completed
                // list still keeps a single entry.
                if (commandCollectionAmount >= commandMaxCount)
                {
                    SetObjectiveIsDone(OBJECTIVES.COLLECT_RESOURCE, EnemyStateMachine.RaceType.None, true, RESOURCE_TYPE.command);
                }
                break;
            case RESOURCE_TYPE.research:
                researchCollectionAmount = researchCollectionAmount + count;
                updateObjectiveText();
                if (researchCollectionAmount >= researchMaxCount)
                {
                    SetObjectiveIsDone(OBJECTIVES.COLLECT_RESOURCE, EnemyStateMachine.RaceType.None, true, RESOURCE_TYPE.research);
                }
                break;
            case RESOURCE_TYPE.power:
                powerCollectionAmount = powerCollectionAmount + count;
                updateObjectiveText();
                if (powerCollectionAmount >= powerMaxCount)
                {
                    SetObjectiveIsDone(OBJECTIVES.COLLECT_RESOURCE, EnemyStateMachine.RaceType.None, true, RESOURCE_TYPE.power);
                }
                break;
        }
    }

    /// <summary>
    /// Completes the no-damage objective when it is the only one left. With three objectives, the
    /// second completion makes the completed count 2, and 2+1 equals 3, so
    /// SetObjectiveIsDone(NO_DAMAGE) runs. Its own call back into this method sees 3+1 against 3
    /// and stops. The flag is then set and the rows redraw to show 1/1.
    /// </summary>
    public void UpdateNoDamageObjective()
    {
        if( IsObjectiveAvailableInCurrentMission(OBJECTIVES.NO_DAMAGE, EnemyStateMachine.RaceType.All) == false)
        {
            return;
        }
        if(completedObjectivesList.Count+1 == currentObjGOElementList.Count && IsNoDamageComplete==false)
        {            
            SetObjectiveIsDone(OBJECTIVES.NO_DAMAGE, EnemyStateMachine.RaceType.All);
            IsNoDamageComplete = true;
            updateObjectiveText();
        }
    }

    public void UpdateExploreMapObjective()
    {
        //check if this objective is part of current mission profile
        if (IsObjectiveAvailableInCurrentMission(OBJECTIVES.EXPLORE_MAP, EnemyStateMachine.RaceType.All) == false)
        {
            return;
        }
        // exploredMapCount is set only after SetObjectiveIsDone, which does not redraw rows
        // itself. The explore row therefore shows 1/1 at the next updateObjectiveText call.
        if (AMManager.Instance().MapExploredCompletely(false) == true)
        {
            SetObjectiveIsDone(OBJECTIVES.EXPLORE_MAP, EnemyStateMachine.RaceType.All);
            exploredMapCount = 1;
        }
    }

    /// <summary>
    /// Only raises the counter and redraws; nothing in this method marks the cloak objective done.
    /// </summary>
    public void UpdateCloakOfficerObjective(int value=1)
    {
        if (IsObjectiveAvailableInCurrentMission(OBJECTIVES.CLOAKOFFICER, EnemyStateMachine.RaceType.All) == false)
        {
            return;
        }

        cloakOfficerCount += value;
        updateObjectiveText();
    }

    /// <summary>
    /// Availability is checked with race All, so the mission must contain "COMPLETEDEVICEORDER_All"
    /// or "REVEALALLTRANSPONDERS_All". Any other type present with race All passes the check and
    /// only triggers a redraw.
    /// </summary>
    public void UpdateDeviceAndTransponderObjective( OBJECTIVES objType, int value)
    {
        if (IsObjectiveAvailableInCurrentMission(objType, EnemyStateMachine.RaceType.All) == false)
        {
            return;
        }

        switch( objType)
        {
            case OBJECTIVES.COMPLETEDEVICEORDER:
                {
                    deviceCount += value;
                }break;
            case OBJECTIVES.REVEALALLTRANSPONDERS:
                {
                    transponderCount += value;
                }break;
        }
        updateObjectiveText();
    }

    /// <summary>
    /// Routes progress to the three counters of one race. Races without a case, such as None, do
    /// nothing, not even a redraw. This method neither checks the mission nor marks any objective
    /// complete.
    /// </summary>
    public void UpdateObjectiveRelatedToAliens(int value, EnemyStateMachine.RaceType raceType, OBJECTIVES objectiveType)
    {
        switch (raceType)
        {
            case EnemyStateMachine.RaceType.All:
                {
                    UpdateVariables(objectiveType, value, ref defeatAllCount, ref healAllCount, ref friendAllCount);
                }break;
            case EnemyStateMachine.RaceType.Andorian:
                {
                    UpdateVariables(objectiveType, value, ref defeatAndorianCount, ref healAndorianCount, ref friendAndorianCount);
                }break;
            case EnemyStateMachine.RaceType.APU:
                {
                    UpdateVariables(objectiveType, value, ref defeatAPUCount, ref healAPUCount, ref friendAPUCount);
                }
                break;
            case EnemyStateMachine.RaceType.Bajoran:
                {
                    UpdateVariables(objectiveType, value, ref defeatBajoranCount, ref healBajoranCount, ref friendBajoranCount);
                }
                break;
            case EnemyStateMachine.RaceType.Borg:
                {
                    UpdateVariables(objectiveType, value, ref defeatBorgCount, ref healBorgCount, ref friendBorgCount);
                }break;
            case EnemyStateMachine.RaceType.Ferengi:
                {
                    UpdateVariables(objectiveType, value, ref defeatFerengiCount, ref healFerengiCount, ref friendFerengiCount);
                }break;
            case EnemyStateMachine.RaceType.Talosian:
                {
                    UpdateVariables(objectiveType, value, ref defeatTalosianCount, ref healTalosianCount, ref friendTalosianCount);
                }break;
            case EnemyStateMachine.RaceType.Klingon:
                {
                    UpdateVariables(objectiveType, value, ref defeatKlingonCount, ref healKlingonCount, ref friendKlingonCount);
                }break;
            case EnemyStateMachine.RaceType.Gorn:
                {
                    UpdateVariables(objectiveType, value, ref defeatGornCount, ref healGornCount, ref friendGornCount);
                }break;
            case EnemyStateMachine.RaceType.Lifeform:
                {
                    UpdateVariables(objectiveType, value, ref defeatLifeformCount, ref healLifeformCount, ref friendLifeformCount);
                }break;
            case EnemyStateMachine.RaceType.Vulcan:
                {
                    UpdateVariables(objectiveType, value, ref defeatVulcanCount, ref healVulcanCount, ref friendVulcanCount);
                }break;
            case EnemyStateMachine.RaceType.Orion:
                {
                    UpdateVariables(objectiveType, value, ref defeatOrionCount, ref healOrionCount, ref friendOrionCount);
                }break;
        }
    }

}
