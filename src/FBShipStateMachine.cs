/*
 * Runs one battle ship on the tile map as a state machine with idle, active, move, attack and die
 * states, and holds the ship's stats, ability lists, step counter and on-screen bars. Init copies
 * stats from an FBShipInfo, fills the ability lists according to battle mode and ship type, sets
 * the step budget, registers the ship with FBShipManager and marks its tile non-walkable. Unity's
 * Start then fetches the hull and shield bar images and adds a PathFinder. During a turn,
 * MovePlayer picks an adjacent tile, solves a path and enters the move state only when enough
 * steps remain, and HasActionPoints hands the turn on once used steps reach the maximum. Damage
 * and repair methods clamp hull and shield, refresh the bars and save values for the local side,
 * and Destory frees the tile and decides win or loss.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Framework.StateMachine;
using System.Collections;

public class FBShipStateMachine : MachineBehaviour
{
    /// <summary>
    /// Side a ship belongs to. Offline, only PLAYER values are saved to session data; only PLAYER
    /// and OPPONENT ships get direction buttons; BOTS get difficulty data from InitBots.
    /// </summary>
    public enum PlayerType
    {
        NONE,
        PLAYER,
        BOTS,
        OPPONENT,
    }

    /// <summary>
    /// HasActionPoints moves a bot from MOVE to MOVEPENDING when its steps run out; Init and Reset
    /// put every ship back to MOVE.
    /// </summary>
    public enum PlayerActionType
    {
        NONE,
        MOVE,
        MOVEPENDING,
        ATTACK,
    }

    /// <summary>
    /// Used only in online mode, together with the network player's server and local flags, to
    /// choose tile colours and to decide which ship's hull and shield values get saved.
    /// </summary>
    public enum OnlinePlayerType
    {
        NONE,
        PLAYER1,
        PLAYER2,
    }

    /// <summary>
    /// Stored through UpdateRangeType and read through GetRangeType; Init resets it to NONE.
    /// </summary>
    public enum InRangeType
    {
        NONE,
        SHORT_RANGE,
        LONG_RANGE
    }

    public enum RankType
    {
        NONE,
        SEEKER,
        LEADER,
        FOLLOWER,
        STRONGINDIE,
        WEAKINDIE,
        PLAYERGROUP
    }

    public GameObject borderAnim;
    public SpriteRenderer selectionTileRenderer;
    public Text turnOrderText;
    public int index;
    public int noOfShipsToTarget = 1; 
    public SpriteRenderer _sprite;
    public int _shipPower = 0;
    public int _targetEmptyNeighbourCount = 0;  //Destination target
    /// <summary>
    /// Cleared by both Reset and Init.
    /// </summary>
    public bool _markForActive = false;
    public int _volleyCount = 0;
    /// <summary>
    /// AddStates sets this false; Destory sets it true only for bots in offline mode.
    /// getTargetToAttack skips any hit ship with this flag set.
    /// </summary>
    public bool _isDead = false;
    public string state = "None";
    public bool _isActiveShip = false;
    public ParticleSystem smokeParticleSystem;

    /// <summary>
    /// Keys are ShipAbility values written as decimal strings, values are how many times the
    /// ability was applied; UpdateValeusBasedOnOpponentAbility consumes and then clears it.
    /// </summary>
    public Dictionary<string, int> _opponentShipAbilityDict;
    public List<OfficerAbility> _opponentOfficerAbilityList;

    //Important--------------------------
    public List<ShipAbility> _shipAbilityList;
    /// <summary>
    /// Filled from officer ability codes by dropping their first character and parsing the rest as
    /// an OfficerAbility number.
    /// </summary>
    public List<OfficerAbility> _officerAbilityList;
    public List<ShipAbility> _botShipAbilityList;
    public List<OfficerAbility> _botOfficerAbilityList;
    public Dictionary<string, PvPOfficerInfo> _botOfficerAssignDict;

    //Which are applied atleast once
    public List<ShipAbility> _appliedShipAbilityList;
    /// <summary>
    /// GetShipAbilityForBot compares the applied ship list with _shipAbilityList to avoid picking
    /// an ability that was already used.
    /// </summary>
    public List<OfficerAbility> _appliedOfficerAbilityList;

    /// <summary>
    /// _officersAssignedDict is keyed by officer ability code; AddOfficerHealth,
    /// ReduceOfficersHealth and UpdateOfficerAbility look officers up or walk through them here.
    /// </summary>
    [SerializeField]
    public Dictionary<string, PvPOfficerInfo> _officersAssignedDict = null;
    /// <summary>
    /// Keyed by the ShipAbility number as a decimal string. GetLastPassiveAbility indexes it for
    /// every entry of _shipAbilityList, so each listed ability needs an entry here.
    /// </summary>
    public Dictionary<string, FBShipAbilityData> _shipAbilityDict = null;
    //---------------------------------

    public PlayerType _type = PlayerType.NONE;
    public InRangeType _rangeType = InRangeType.NONE;
    public RankType _rankType = RankType.NONE;
    public PlayerActionType _actionType = PlayerActionType.NONE;
    public Const.DIRECTIONS direction;
    /// <summary>
    /// Cast to Const.DIRECTIONS in MovePlayer to pick the neighbouring tile; -1 until a direction
    /// is given.
    /// </summary>
    public int _inputDirection = -1;

    public OnlinePlayerType _onlinetype = OnlinePlayerType.NONE;
    public Vector3 onlineDestTilePos;

    /// <summary>
    /// Rebuilt by UpdateChildsList; MakeShipInvisible switches exactly these objects on or off.
    /// </summary>
    [SerializeField]
    List<GameObject> immediateChildList;

    //Initialization of the ship(not sure of final stats)
    public string _code;
    public string _name;
     
    //Data
    public string _index;
    /// <summary>
    /// Init sets this and _maxPhaserValue from the same phaser points.
    /// </summary>
    public int _baseDamage;
    public int _hullDamage;
    public int _shieldDamage;
    public int _maxPhaserValue;

    public int _hullDamageShortRange;
    public int _hullDamageLongRange;
    public int _shieldDamageShortRange;
    public int _shieldDamageLongRange;
    public int _officerDamagerShortRange;
    public int _officerDamagerLongRange;

    public int _healthPoints;
    public int _maxHealthPoints;

    public int _shieldPoints = 0;
    public int _maxShieldPoints = 0;

    /// <summary>
    /// Copied from shipInfo; becomes the step budget once the tutorial flag says PvP is complete.
    /// </summary>
    public int _actionPoints = 0;   //Ap

    public int _bonusHealthPoints = 0;
    public int _bonusShieldPoints = 0;
    public int _bonusPhaserValue = 0;

    public int _engineeringSkills = 0;
    public int _scienceSkills = 0;
    public int _diplomacySkills = 0;
    public int _combatSkills = 0;

    /// <summary>
    /// Init caps this at 2.
    /// </summary>
    public int _sightRange = 0;
    /// <summary>
    /// createRange turns a short range of 0 or less into 1 and a long range of 0 or less into 2.
    /// </summary>
    public int _shortRange = 0;
    public int _longRange = 0;
    public int _actionPointsForAttack;
    public int ATTACK_ACTION_POINTS = 2;

    //Cloack-ability
    public bool isInvisible = false;
    public int invisiblePerTurn = 0;

    public GameObject _currentTile = null;      //Current tile where ship is standing.
    public PathFinder _playerPathFinder = null;
    /// <summary>
    /// Steps used this turn, counting up from 0. SetPlayerStepCount caps it at the maximum;
    /// Local_UpdateActionPoints does not, so it can go past it.
    /// </summary>
    int _playerStepsCount = 0;
    /// <summary>
    /// Step budget for a turn; 5 while the PvP tutorial is unfinished, otherwise _actionPoints.
    /// </summary>
    int _playerMaxStepsCount = 0;
   
    /// <summary>
    /// Looked up in Start under Canvas/StatsBg; UpdateHealthBar and UpdateShieldBar write their
    /// fill.
    /// </summary>
    public Image _healthBar;
    public Image _shieldBar;

    /// <summary>
    /// Created by FBShipManager in Init with the maximum step count; its children are hidden from
    /// the last one backwards as steps are used.
    /// </summary>
    public GameObject _actionPtBarGO = null;
    /// <summary>
    /// Holds the most recent object from createRange; Init creates the short range first, so this
    /// ends as the long range.
    /// </summary>
    public GameObject _rangeGo = null;

    public Sprite actionPointNormalSprite = null;
    public Sprite actionPointGlowSprite = null;
    public float _speed = 0.5f;
    //Moving
    public float distance = 0.0f;
    public float _startTime = 0.0f;
    public float _journeyLength = 0.0f;
    public Vector3 _destinationPos;
    public List<GameObject> inLR_Players = null;
    public List<GameObject> inLR_Enemies = null;
    public List<GameObject> inSR_Enemies = null;

    public GameObject rangeCenter;
    public GameObject rangeNorth;
    public GameObject rangeEast;
    public GameObject rangeSouth;
    public GameObject rangeWest;
    public GameObject _directionalBtnsObj;

    public GameObject repairAnimObj;
    /// <summary>
    /// Taken from the "Repair" child in Init; playShieldOrHealthAnim sets its "repairState"
    /// integer.
    /// </summary>
    Animator repairAnim;
    public GameObject selectionRoot1;
    public GameObject selectionRoot2;

    /// <summary>
    /// These four values come from the bot data that InitBots loads for the chosen difficulty.
    /// </summary>
    public int _behaviorType = 0;
    public int _baseValuePercentage = 0;
    public int _shipAbilitySet = 0;
    public int _officerAbilitySet = 0;

    public GameObject crossHairObj;

    [HideInInspector]
    public bool shouldEmitNaniteSwarm = false;
    /// <summary>
    /// Map tiles tinted by showRange. Each call first darkens every tile listed here, then appends
    /// the tiles it visits.
    /// </summary>
    List<GameObject> aroundTiles = new List<GameObject>();
    /// <summary>
    /// Overlay objects created by showRange; the next call destroys them and empties the list.
    /// </summary>
    [HideInInspector]
    public List<GameObject> generatedTileObj = new List<GameObject>();
    /// <summary>
    /// Map tiles whose renderer showRange switched off under an overlay; the next call switches
    /// them back on.
    /// </summary>
    List<GameObject> shortRangeMapTileObj = new List<GameObject>();

	/// <summary>
	/// These strings are used as collider tags and also as layer names in the raycast mask of
	/// getTargetToAttack.
	/// </summary>
	public const string PLAYER_TAG = "Player";
	public const string ENEMY_TAG = "Enemy";

    /// <summary>
    /// Difficulty codes handed to Utility.getFBBotData by InitBots.
    /// </summary>
    string PVP_BOT_EASY       = "o360";
    string PVP_BOT_MEDIUM     = "o361";
    string PVP_BOT_HARD       = "o362";

    public string[] _shipAbilitySetValues = new string[] { "o191", "o185", "o178" };
    public string[] _officerAbilitySetValues = new string[] { "o11", "o12", "o13" };

    /// <summary>
    /// Registers the five states with Idle as the start state. It also caches the "Anim" child's
    /// renderer, which FlipRender and MakeShipInvisible later change.
    /// </summary>
    public override void AddStates()
    {
        AddState<FBShipStateIdle>();
        AddState<FBShipStateActive>();
        AddState<FBShipStateMove>();
        AddState<FBShipStateAttack>();
        AddState<FBShipStateDie>();

        SetInitialState<FBShipStateIdle>();

        _sprite = transform.Find("Anim").GetComponent<SpriteRenderer>();
        _isDead = false;
    }

    /// <summary>
    /// A ship with hull left goes back to Idle with a fresh MOVE action and its progress bar
    /// hidden; a dead ship only gets _markForActive cleared and stays in its current state.
    /// </summary>
    public void Reset()
    {
        if (GetHealthPoints() > 0)
        {
            _actionType = PlayerActionType.MOVE;

            Transform t = transform.Find("ProgressBar");
            if (t != null)
            {
                transform.Find("ProgressBar").gameObject.SetActive(false);
            }

            ChangeState<FBShipStateIdle>();
        }
        _markForActive = false;
    }

    /// <summary>
    /// Resets used steps to 0, then lets each recorded opponent ability raise them through
    /// CheckAbility. Clearing the dictionary afterwards means each recorded effect is applied once.
    /// Example: ABILITY_198 with a budget of 5 sets used steps to 5 / 2 = 2, so the ship has 3
    /// steps this turn.
    /// </summary>
    public void UpdateValeusBasedOnOpponentAbility()
    {
        if (_opponentShipAbilityDict.Count > 0)
        {
            SetPlayerStepCount(0);
            foreach (string abilityCode in _opponentShipAbilityDict.Keys)
            {
                // int.Parse throws on any key that is not plain decimal digits.
                int key = int.Parse(abilityCode);
                ShipAbility ability = (ShipAbility)key;
                CheckAbility(ability, _opponentShipAbilityDict[abilityCode]);
            }
            _opponentShipAbilityDict.Clear();
        }
        else
        {
            SetPlayerStepCount(0);
        }
    }

    /// <summary>
    /// Reads _increaseActionPoints from the ability data of upgrade "o" + 181 whatever ability is
    /// passed. ABILITY_181 multiplies that value by the applied count, ABILITY_198 uses half the
    /// budget with integer division, and any other ability gives 0. Example: _increaseActionPoints
    /// 2 applied twice gives 4, leaving 1 of 5 steps.
    /// </summary>
    void CheckAbility(ShipAbility ability, int appliedCount)
    {
        ShipUpgradeData shipUpgradeData = GameInfoController.Instance().GetShipUpgradeDataDict()["o" + 181];
        FBShipAbilityData shipAb = FBShipAbilityHandler.Instance.GetAbilityData(shipUpgradeData.upgradeability);

        int incAPCount = 0;

        if (ability == ShipAbility.ABILITY_181)
        {
            incAPCount = shipAb._increaseActionPoints * appliedCount;
        }
        else if (ability == ShipAbility.ABILITY_198)
        {
            incAPCount = GetMaxStepCount() / 2;
        }

        // Max keeps the larger count, so an ability never lowers steps already used;
        // SetPlayerStepCount then caps the result at the budget.
        SetPlayerStepCount(Mathf.Max(GetPlayerStepCount(), incAPCount));
    }

    /// <summary>
    /// Order matters here. Stats are copied first, the ability lists are created before
    /// SetupAbilityData or InitBots add to them, and the step budget is set before
    /// CreateActionPointBar sizes the bar from it. The count argument becomes _index as a string.
    /// </summary>
    public void Init(GameObject currentTileObj, FBShipInfo shipInfo, int count = 0)
    {
        _rangeType = InRangeType.NONE;
        _markForActive = false;
        _index = count.ToString();

        // Bots always start at full hull and shield; this writes back into shipInfo before the
        // values are copied.
        if (_type == PlayerType.BOTS)
        {
            shipInfo.shieldPoints = shipInfo.maxShieldPoints;
            shipInfo.healthPoints = shipInfo.maxHealthPoints;
        }

        _code = shipInfo.shipCode;
        _name = shipInfo.shipName;
        _maxHealthPoints = shipInfo.maxHealthPoints;
        _healthPoints = shipInfo.healthPoints;
        _maxShieldPoints = shipInfo.maxShieldPoints;
        _shieldPoints = shipInfo.shieldPoints;
        _maxPhaserValue = _baseDamage = shipInfo.phasarPoints;
        _actionPoints = shipInfo.actionPoints;
        _sightRange = shipInfo.sightRange;
        _shortRange = shipInfo.shortRange;
        _longRange = shipInfo.longRange;
        // Sight range is capped at 2 whatever shipInfo holds.
        if (_sightRange > 2)
        {
            _sightRange = 2;
        }

        _bonusHealthPoints = shipInfo.bonusHealthPoints;
        _bonusShieldPoints = shipInfo.bonusShieldPoints;
        _bonusPhaserValue = shipInfo.bonusPhaserPoints;
        _diplomacySkills = shipInfo.diplomacySkillValue;
        _combatSkills = shipInfo.combatSkillValue;
        _scienceSkills = shipInfo.scienceSkillValue;
        _engineeringSkills = shipInfo.engineeringSkillValue;

        _volleyCount = shipInfo._volleyCount;
        _shieldDamageShortRange = shipInfo._shortRangeVolleyShieldDamage;
        _hullDamageShortRange = shipInfo._shortRangeVolleyHullDamage;
        _officerDamagerShortRange = shipInfo._shortRangeVolleyOfficerDamage;
        _shieldDamageLongRange = shipInfo._longRangeVolleyShieldDamage;
        _hullDamageLongRange = shipInfo._longRangeVolleyHullDamage;
        _officerDamagerLongRange = shipInfo._longRangeVolleyOfficerDamage;

        _actionType = PlayerActionType.MOVE;
        inLR_Enemies = new List<GameObject>();
        inLR_Players = new List<GameObject>();

        _officerAbilityList = new List<OfficerAbility>();
        _officersAssignedDict = new Dictionary<string, PvPOfficerInfo>();
        _opponentShipAbilityDict = new Dictionary<string, int>();
        _opponentOfficerAbilityList = new List<OfficerAbility>();
        _shipAbilityDict = new Dictionary<string, FBShipAbilityData>();
        _botShipAbilityList = new List<ShipAbility>();
        _botOfficerAbilityList = new List<OfficerAbility>();
        _botOfficerAssignDict = new Dictionary<string, PvPOfficerInfo>();
        _appliedShipAbilityList = new List<ShipAbility>();
        _appliedOfficerAbilityList = new List<OfficerAbility>();

        // Online, every ship takes its abilities from shipInfo. Offline, the player ship does the
        // same and bots use InitBots, while an OPPONENT ship takes neither branch.
        if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
        {
            SetupAbilityData(shipInfo);
        }
        else if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.OFFLINE_MODE)
        {
            if (_type == PlayerType.PLAYER)
            {
                SetupAbilityData(shipInfo);
            } else if (_type == PlayerType.BOTS)
            {
                InitBots();
            }
        }
        
        // The cast expects a bool stored under "PVPCOMPLETED". Until it is true, every ship gets a
        // fixed budget of 5 steps.
        if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
        {
            SetPlayerMaxStepCount(5);
        }
        else
        {
            SetPlayerMaxStepCount(_actionPoints);          //Action Points
        }
        SetHealthPoints(_healthPoints);
        // Starts the turn with no steps used, so the full budget is available.
        SetPlayerStepCount(0);                      //Make Move
        _currentTile = currentTileObj;
        // Swaps the tile's sprite for the map manager's current-tile sprite.
        _currentTile.GetComponent<SpriteRenderer>().sprite = FBMapManager.Instance().getCurrentTileSprite(currentTileObj);
        FBShipManager.Instance()._playerList.Add(gameObject);
        selectionRoot1 = transform.Find("SelectionSprite1").gameObject;
        selectionRoot2 = transform.Find("SelectionSprite2").gameObject;
        EnableHealthBar(false);
        EnableSelectionTile(false);
        SetTileColor();
        // Marking the tile non-walkable and then rebuilding node connections makes pathfinding
        // route around this ship; Destory reverses both steps.
        GetComponent<FBShipStateMachine>()._currentTile.tag = Const.NONWALKABLE;
        FBMapManager.Instance().setNodeConnection();
        // Needs the budget set above, because the bar is built with one entry per step.
        _actionPtBarGO = FBShipManager.Instance().CreateActionPointBar(GetMaxStepCount(), transform);
        Transform temp = transform.Find("ProgressBar");
        if (temp != null)
        {
            transform.Find("ProgressBar").gameObject.SetActive(false);
        }

        // Only these two types own a DirectionButtonPanel; EnableDirectionsBtnsObj uses the same
        // check before touching it.
        if (_type == PlayerType.PLAYER || _type == PlayerType.OPPONENT)
        {
            _directionalBtnsObj = transform.Find("Canvas/DirectionButtonPanel").gameObject;
            _directionalBtnsObj.SetActive(false);
        }

        repairAnimObj = transform.Find("Repair").gameObject;
        repairAnim = repairAnimObj.GetComponent<Animator>();

        EnableActionPtBar(false);

        // Both range objects become children of the ship; the long range is created last and is
        // the one left in _rangeGo.
        createRange(_shortRange, false);
        createRange(_longRange);

		// Must come after CreateActionPointBar, because the list includes _actionPtBarGO.
		UpdateChildsList();
        ToggleSelectionTileVisibility (false);
    }

    /// <summary>
    /// Picks the bot data code from the bots difficulty and falls back to medium when no difficulty
    /// matches. Hard bots also get ABILITY_168 added and applied by the gameplay handler before the
    /// data is read. The four stored values are then copied from the loaded bot data.
    /// </summary>
    void InitBots()
    {
        string experience = PVP_BOT_MEDIUM;
        if (FBOnlineGameplayHandler.Instance()._botsType == FBOnlineGameplayHandler.BotsType.EASY)
        {
            experience = PVP_BOT_EASY;
        }
        else if (FBOnlineGameplayHandler.Instance()._botsType == FBOnlineGameplayHandler.BotsType.MEDIUM)
        {
            experience = PVP_BOT_MEDIUM;
        }
        else if (FBOnlineGameplayHandler.Instance()._botsType == FBOnlineGameplayHandler.BotsType.HARD)
        {
            experience = PVP_BOT_HARD;

            UpdateShipAbilityList(ShipAbility.ABILITY_168);
            FBGameplayHandler.Instance().ApplyAbilityForBot(this);
            
        }

        FBBotDataStruct fbBotData = Utility.getFBBotData(experience);
        _baseValuePercentage = fbBotData.baseValuePercentage;
        _behaviorType = fbBotData.behaviorType;
        _shipAbilitySet = fbBotData.shipAbilitySet;
        _officerAbilitySet = fbBotData.officerAbilitySet;
    }

    /* Gets the immediate child of Bot Ship
     */
    void UpdateChildsList()
    {
        // Recreated on each call. It holds only the two selection sprites, Anim, Canvas and the
        // action point bar, which are the objects cloaking hides; range objects are not included.
        immediateChildList = new List<GameObject>();
		GameObject selectionSprite1 = transform.Find("SelectionSprite1").gameObject;
		GameObject selectionSprite2 = transform.Find("SelectionSprite2").gameObject;
		GameObject anim = transform.Find("Anim").gameObject;
		GameObject cavnas = transform.Find("Canvas").gameObject;
		immediateChildList.Add(selectionSprite1);
		immediateChildList.Add(selectionSprite2);
		immediateChildList.Add(anim);
		immediateChildList.Add(cavnas);
        immediateChildList.Add(_actionPtBarGO);
    }


    /// <summary>
    /// Unlike SetupAbilityData, this adds to _officersAssignedDict without a ContainsKey check, so
    /// two officers with the same ability code throw an ArgumentException. The ship ability list is
    /// assigned, not copied, so later edits to it also change shipInfo's list.
    /// </summary>
    void SetupBotAbilityData(FBShipInfo shipInfo)
    {
        _botShipAbilityList = shipInfo.shipAbilityCodeList;
        for(int i = 0; i < shipInfo.officersAssigned.Count; i++)
        {
            PvPOfficerInfo officerInfo = shipInfo.officersAssigned[i];
            _officersAssignedDict.Add(officerInfo.abilityCode, officerInfo);
            if (!string.IsNullOrEmpty(officerInfo.abilityCode))
            {
                string code = officerInfo.abilityCode;
                // Drops the first character and parses the rest: a code of the form "x12" gives
                // the OfficerAbility whose value is 12. A code with no digits after the first
                // character throws.
                OfficerAbility ability = (OfficerAbility)int.Parse(code.Remove(0, 1));
                _botOfficerAbilityList.Add(ability);
            }
            
        }
    }

    /// <summary>
    /// Assigns shipInfo's list by reference. A repeated officer code is kept once in the dictionary
    /// but its ability is still added to _officerAbilityList again.
    /// </summary>
    void SetupAbilityData(FBShipInfo shipInfo)
    {
        _shipAbilityList = shipInfo.shipAbilityCodeList;
        for (int i = 0; i < shipInfo.officersAssigned.Count; i++)
        {
            PvPOfficerInfo officerInfo = shipInfo.officersAssigned[i];
            if (!_officersAssignedDict.ContainsKey(officerInfo.abilityCode))
            {
                _officersAssignedDict.Add(officerInfo.abilityCode, officerInfo);
            }
            if (!string.IsNullOrEmpty(officerInfo.abilityCode))
            {
                string code = officerInfo.abilityCode;
                OfficerAbility ability = (OfficerAbility)int.Parse(code.Remove(0, 1));
                _officerAbilityList.Add(ability);
            }
        }
    }

    /// <summary>
    /// Does nothing if the ability is already listed. Otherwise it appends the ability and stores a
    /// fresh ability data entry carrying the button and passive flags of upgrade "o" + ability
    /// number. The remove-then-add replaces a stale dictionary entry instead of throwing on the
    /// duplicate key. A missing upgrade entry throws KeyNotFoundException.
    /// </summary>
    public void UpdateShipAbilityList(ShipAbility ability)
    {
        if (!_shipAbilityList.Contains(ability))
        {
            _shipAbilityList.Add(ability);
            ShipUpgradeData shipUpgradeData = GameInfoController.Instance().GetShipUpgradeDataDict()["o" + (int)ability];
            FBShipAbilityData shipAb = FBShipAbilityHandler.Instance.GetAbilityData(shipUpgradeData.upgradeability); 

            shipAb._isAbilityButton = shipUpgradeData.isAbilityButton;
            shipAb._isAbilityPassive = shipUpgradeData.isPassiveAbility;
            
            string abilityCode = ((int)ability).ToString();
            if (_shipAbilityDict.ContainsKey(abilityCode))
            {
                _shipAbilityDict.Remove(abilityCode);
                _shipAbilityDict.Add(abilityCode, shipAb);
            }
            else
            {
                _shipAbilityDict.Add(abilityCode, shipAb);
            }
        }
    }

    /// <summary>
    /// Drops every ability that is a button ability and builds dictionary entries for the rest; i--
    /// keeps the loop from skipping the element that slides into the removed slot. Example: [button
    /// A, passive B] removes A at i = 0, steps back to -1, then handles B at 0. Add throws if a key
    /// already exists. The officer ability list is emptied at the end.
    /// </summary>
    public void UpdateShipAbilityDict()
    {
        for (int i = 0; i < _shipAbilityList.Count; i++)
        {
            ShipUpgradeData shipUpgradeData = GameInfoController.Instance().GetShipUpgradeDataDict()["o" + (int)_shipAbilityList[i]];
            if (shipUpgradeData.isAbilityButton)
            {
                _shipAbilityList.RemoveAt(i);
                i--;
            }
            else
            {
                FBShipAbilityData shipAb = FBShipAbilityHandler.Instance.GetAbilityData(shipUpgradeData.upgradeability);
                shipAb._isAbilityButton = shipUpgradeData.isAbilityButton;
                shipAb._isAbilityPassive = shipUpgradeData.isPassiveAbility;
                _shipAbilityDict.Add(((int)_shipAbilityList[i]).ToString(), shipAb);
            }
        }

        _officerAbilityList.Clear();
    }

    /// <summary>
    /// The code must be a key of _officersAssignedDict, or the lookup throws. The first call for an
    /// ability lists it and stores ability data scaled by the officer's skillIncreaseValue on the
    /// officer info; later calls change nothing.
    /// </summary>
    public void UpdateOfficerAbility(string abilityCode)
    {
        PvPOfficerInfo officerInfo = _officersAssignedDict[abilityCode];
        OfficerAbility ability = (OfficerAbility)int.Parse(abilityCode.Remove(0, 1));

        if (!_officerAbilityList.Contains(ability))
        {
            _officerAbilityList.Add(ability);
            FBOfficerAbilityData officerAbility = FBShipAbilityHandler.Instance.GetOfficerAbilityData(officerInfo.abilityDataCode, officerInfo.skillIncreaseValue);

            officerInfo.officerAbility = officerAbility;
        }      
    }

    /// <summary>
    /// Returns NONE when the applied list is as long as the ability list. Otherwise it draws random
    /// entries, using Range with an exclusive upper bound, until one is not in the applied list.
    /// The loop ends only when such an entry exists.
    /// </summary>
    public ShipAbility GetShipAbilityForBot()
    {
        ShipAbility _selectedAbility = ShipAbility.NONE;
        int length = _shipAbilityList.Count;

        if (_shipAbilityList.Count == _appliedShipAbilityList.Count)
        {
            return ShipAbility.NONE;
        }

        do
        {
            int val = UnityEngine.Random.Range(0, length);
            _selectedAbility = _shipAbilityList[val];
        } while (_appliedShipAbilityList.Contains(_selectedAbility));

        return _selectedAbility;

    }

    void Start ()
    {
        // base.Start runs first so the state machine is set up before the components below.
        // MovePlayer and setPlayerPath depend on the PathFinder added here.
        base.Start();
        _healthBar = transform.Find("Canvas/StatsBg/HP").GetComponent<Image>();
        _shieldBar = transform.Find("Canvas/StatsBg/SP").GetComponent<Image>();
        _playerPathFinder = gameObject.AddComponent<PathFinder>();
        _playerPathFinder.Init();
    }

    //Toggle between battle ship and selection tile
    public void ToggleSelectionTileVisibility(bool isEnable)
    {
        // Only enabling hides the map tile's own sprite; disabling leaves it hidden, and
        // MovePlayer turns it back on.
        if (isEnable)
            _currentTile.GetComponent<SpriteRenderer>().enabled = !isEnable;
        selectionTileRenderer.enabled = isEnable;
    }
    /// <summary>
    /// For PLAYER and OPPONENT the ship must be Active and not already moving, must have steps
    /// left, and must not hold ABILITY_197. It then solves a path to the neighbouring tile in
    /// _inputDirection and moves only if the steps left cover the path count minus one. Example:
    /// budget 5 with 3 used leaves 2, which allows a path of up to 3 nodes. Bots enter the move
    /// state whenever they are Active, without a step check here.
    /// </summary>
    public void MovePlayer()
    {
        switch (_type)
        {
            case PlayerType.PLAYER:
            case PlayerType.OPPONENT:
                if (IsCurrentState<FBShipStateActive>() && !IsCurrentState<FBShipStateMove>())
                {
                    // HasActionPoints can hand the turn to the next side when the steps are
                    // exactly used up.
                    if (HasActionPoints())
                    {
                        if (_shipAbilityList.Contains(ShipAbility.ABILITY_197))
                        {
                            return;
                        }
                        GameObject targetTile = GetTileToMove(_currentTile.GetComponent<PathNode>(), (Const.DIRECTIONS)_inputDirection);
                        GameObject currentTile = _currentTile;
                        // The tile sprite is switched back on before the null check, so an edge of
                        // the map still restores it.
                        _currentTile.GetComponent<SpriteRenderer>().enabled = true;
                        if (targetTile == null)
                            return;
                        setPlayerPath(currentTile, targetTile);
                        if (_playerPathFinder.solvedPath != null && _playerPathFinder.solvedPath.Count > 0)
                        {
                            if ((GetMaxStepCount() - GetPlayerStepCount()) >= _playerPathFinder.solvedPath.Count - 1)
                            {
                                ChangeState<FBShipStateMove>();
                            }
                        }
                    }
                }
                break;
            case PlayerType.BOTS:
                if (IsCurrentState<FBShipStateActive>() && !IsCurrentState<FBShipStateMove>())
                {
                    _currentTile.GetComponent<SpriteRenderer>().enabled = true;
                    ChangeState<FBShipStateMove>();
                }
                break;
        }
    }

    /// <summary>
    /// Resets the grid flag and rebuilds the node list before setting the endpoints. MovePlayer
    /// reads _playerPathFinder.solvedPath directly after calling this.
    /// </summary>
    public void setPlayerPath(GameObject start, GameObject destinition)
    {
        _playerPathFinder.gridCreated = false;
        _playerPathFinder.CreateNodesList(null);
        _playerPathFinder.SetStartTarget(start);
        _playerPathFinder.SetEndTarget(destinition, true);
    }

    /// <summary>
    /// Returns null when the map manager has no adjacent node in that direction, for example at the
    /// map edge.
    /// </summary>
    public GameObject GetTileToMove(PathNode node, Const.DIRECTIONS direction)
    {
        PathNode nextNode = FBMapManager.Instance().getAdjacentNode(node, direction);

        if (nextNode != null)
        {
            return nextNode.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Puts every child of the action point bar on the given layer with a fixed sorting order of
    /// 1002.
    /// </summary>
    public void setHealthAndActionPtsBarLayer(string layerName)
    {
        Transform pt_bar_transform = _actionPtBarGO.transform;
        for (int i = 0; i < pt_bar_transform.childCount; i++)
        {
            GameObject child = pt_bar_transform.GetChild(i).gameObject;
            child.GetComponent<SpriteRenderer>().sortingLayerName = layerName;
            child.GetComponent<SpriteRenderer>().sortingOrder = 1002;
        }
    }

    public void EnableDirectionsBtnsObj(bool enable)
    {
        if (_type == PlayerType.PLAYER || _type == PlayerType.OPPONENT)
            _directionalBtnsObj.SetActive(enable);
    }

    /// <summary>
    /// A cloaked ship hides both selection roots; otherwise exactly one of the two is active, the
    /// first when triggered.
    /// </summary>
    public void EnableSelectionTile(bool isTriggered)
    {
        if (isInvisible)
        {
            selectionRoot1.SetActive(false);
            selectionRoot2.SetActive(false);
        } else
        {
            selectionRoot1.SetActive(isTriggered);
            selectionRoot2.SetActive(!isTriggered);
        }
        
    }

    /// <summary>
    /// Starts from white and applies the colour to every child of the "Selection" object under both
    /// roots. Online, the server sets a colour only when m_NetPlayer is not local and other
    /// connections only when it is, each by _onlinetype; all other cases stay white. Offline,
    /// PLAYER ships are green and OPPONENT and BOTS ships red.
    /// </summary>
    void SetTileColor()
    {
        Transform selectionRoot_1_transform = selectionRoot1.transform.Find("Selection");
        Transform selectionRoot_2_transform = selectionRoot2.transform.Find("Selection");

        Color32 color = Color.white;

        if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
        {
            if (FBNetworkManager.Instance.m_NetPlayer.isServer)   //Only for Server i.e Player1
            {
                if (!FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)
                {
                    if (_onlinetype == OnlinePlayerType.PLAYER1)  //Block Green
                    {
                        color = Color.green;
                    }
                    else if (_onlinetype == OnlinePlayerType.PLAYER2)  //Block Red
                    {
                        color = Color.red;
                    }
                }

            }
            else///All othere connections. i.e Player2
            {
                if (FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)
                {
                    if (_onlinetype == OnlinePlayerType.PLAYER1)  //Block Red
                    {
                        color = Color.red;
                    }
                    else if (_onlinetype == OnlinePlayerType.PLAYER2)  //Block Green
                    {
                        color = Color.green;
                    }
                }

            }
        }else if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.OFFLINE_MODE)
        {
            if (_type == PlayerType.PLAYER)  //Block Green
            {
                color = Color.green;
            }
            else if (_type == PlayerType.OPPONENT || _type == PlayerType.BOTS)  //Block Red
            {
                color = Color.red;
            }
        }

        for (int i = 0; i < selectionRoot_1_transform.childCount; i++)
        {
            selectionRoot_1_transform.GetChild(i).GetComponent<SpriteRenderer>().color = color;
        }
        for (int i = 0; i < selectionRoot_2_transform.childCount; i++)
        {
            selectionRoot_2_transform.GetChild(i).GetComponent<SpriteRenderer>().color = color;
        }
    }

    public void EnableActionPtBar(bool enable)
    {

        if (_actionPtBarGO != null)
        {
            _actionPtBarGO.SetActive(enable);
        }
    }

    /// <summary>
    /// Returns true while used steps are below the budget. When they are exactly equal, a bot in
    /// MOVE is switched to MOVEPENDING and the gameplay handler is told to change turn, and each
    /// call made in that state asks again. Above the budget it returns false and changes nothing.
    /// </summary>
    public bool HasActionPoints()
    {
        bool _hasAP = false;
        if (_playerStepsCount < _playerMaxStepsCount)
        {
            _hasAP = true;
        }
        else
        {
            _hasAP = false;
            if (_playerStepsCount == _playerMaxStepsCount)
            {
                if (_type == PlayerType.BOTS)
                {
                    if (_actionType == PlayerActionType.MOVE)
                    {
                        if (_actionType != PlayerActionType.MOVEPENDING)
						{
                            _actionType = PlayerActionType.MOVEPENDING;
						}
                    }
                }

                FBGameplayHandler.Instance().ChangeBattlePlayerTurn();
            }

        }

        return _hasAP;
    }


    /// <summary>
    /// Gives the same answer and the same bot MOVEPENDING switch as HasActionPoints, but never
    /// changes the turn.
    /// </summary>
    public bool HasActionPointsSecond()
    {
        bool _hasAP = false;
        if (_playerStepsCount < _playerMaxStepsCount)
        {
            _hasAP = true;
        }
        else
        {
            _hasAP = false;
            if (_playerStepsCount == _playerMaxStepsCount)
            {
                if (_type == PlayerType.BOTS)
                {
                    if (_actionType == PlayerActionType.MOVE)
                    {
                        if (_actionType != PlayerActionType.MOVEPENDING)
						{
                            _actionType = PlayerActionType.MOVEPENDING;
						}
                    }
                }
            }

        }

        return _hasAP;
    }

    public void UpdatePlayerStepCount(int count = 1)
    {
        // Adds without capping, unlike SetPlayerStepCount. Example: budget 5 with 4 used plus 2
        // gives 6, after which HasActionPoints returns false without a turn change.
        Local_UpdateActionPoints(count);
    }

    public void Local_UpdateActionPoints(int count)
    {
        _playerStepsCount += count;
        UpdateActionPointsBar();
    }

    /// <summary>
    /// Hides the last N children of the bar, where N is the used step count. Example: 5 children
    /// with 2 used hides children 4 and 3. It never shows a child again; enableActionPoints and
    /// HighlightPlayerAPBarForTutorial do that.
    /// </summary>
    public void UpdateActionPointsBar()
    {
        if (_actionPtBarGO == null)
            return;
        int count = _actionPtBarGO.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            if (GetPlayerStepCount() > i)
            {
                if (_actionPtBarGO.transform.GetChild(count - 1 - i).GetComponent<SpriteRenderer>().enabled)
                {
                    _actionPtBarGO.transform.GetChild(count - 1 - i).GetComponent<SpriteRenderer>().enabled = false;
                }

            }
        }
    }

    /// <summary>
    /// Shows or hides every bar child at once, whatever the step count.
    /// </summary>
    public void HighlightPlayerAPBarForTutorial(bool highlight)
    {
        if (_actionPtBarGO == null)
            return;

        int count = _actionPtBarGO.transform.childCount;

        if (highlight)
        {
            for (int i = 0; i < count; i++)
            {
                _actionPtBarGO.transform.GetChild(count - 1 - i).GetComponent<SpriteRenderer>().enabled = true;
            }
           
        } else
        {
            for (int i = 0; i < count; i++)
            {
                _actionPtBarGO.transform.GetChild(count - 1 - i).GetComponent<SpriteRenderer>().enabled = false;
            }
        }

    }

    /// <summary>
    /// Shows every child again, as at the start of a turn.
    /// </summary>
    public void enableActionPoints()
    {
        if (_actionPtBarGO == null)
            return;
        int count = _actionPtBarGO.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            _actionPtBarGO.transform.GetChild(count - 1 - i).GetComponent<SpriteRenderer>().enabled = true;
        }
    }

    /// <summary>
    /// With a code, heals that officer and clamps at its maximum, so 95 of 100 plus 10 gives 100;
    /// an unknown code throws. Without a code, only the first officer found alive and below maximum
    /// is healed, and officers at 0 are skipped. For the PLAYER type the last officer looked at is
    /// saved, even when nobody qualified and nothing changed.
    /// </summary>
    public void AddOfficerHealth(int health, string officerCode = "")
    {
        PvPOfficerInfo pvpOfficerInfo = null;
        if (!string.IsNullOrEmpty(officerCode))
        {
            pvpOfficerInfo = _officersAssignedDict[officerCode];
            pvpOfficerInfo.health += health;
            if (pvpOfficerInfo.health > pvpOfficerInfo.maxHealth)
            {
                pvpOfficerInfo.health = pvpOfficerInfo.maxHealth;
            }
        }
        else
        {
            foreach (string code in _officersAssignedDict.Keys)
            {
                pvpOfficerInfo = _officersAssignedDict[code];
                if (pvpOfficerInfo.health > 0 && pvpOfficerInfo.health < pvpOfficerInfo.maxHealth)
                {
                    pvpOfficerInfo.health += health;
                    if (pvpOfficerInfo.health > pvpOfficerInfo.maxHealth)
                    {
                        pvpOfficerInfo.health = pvpOfficerInfo.maxHealth;
                    }
                    break;
                }
            }
        }

        if (_type == PlayerType.PLAYER && pvpOfficerInfo != null)
        {
            SessionOfficerSavedData.Instance().saveOfficerHealth(pvpOfficerInfo.code, pvpOfficerInfo.health);
        }
    }

    /// <summary>
    /// Every officer above 0 loses the amount, floored at 0. The float count staggers the
    /// animations 1, 2, 3 seconds apart. Example: officers at 30, 0 and 50 hit for 40 end at 0, 0
    /// and 10, with animations after 1 and 2 seconds.
    /// </summary>
    public void ReduceOfficersHealth(int health)
    {
        PvPOfficerInfo officerInfo = null;
        float count = 0;
        foreach (string code in _officersAssignedDict.Keys)
        {
            officerInfo = _officersAssignedDict[code];
            if (officerInfo.health > 0)
            {
                count++;
                StartCoroutine(PlayOfficerHealthDecreaseAnimation(count, health, officerInfo.code));
                officerInfo.health -= health;
                if (officerInfo.health < 0)
                {
                    officerInfo.health = 0;
                }

                if (_type == PlayerType.PLAYER && officerInfo != null)
                {
                    SessionOfficerSavedData.Instance().saveOfficerHealth(officerInfo.code, officerInfo.health);
                }
            }
        }
    }

    /// <summary>
    /// Sets the raw value only: no clamping, bar refresh or saving.
    /// </summary>
    public void setHealth(int health)
    {
		_healthPoints = health;
    }

    /// <summary>
    /// The flying text shows the full amount even when the result is clamped. The repair animation
    /// plays only if hull was below maximum beforehand. Example: 90 of 100 plus 25 shows "+25" and
    /// ends at 100. Saving happens for the PLAYER type in every mode.
    /// </summary>
    public void AddHealth(int health)
    {
        Utility.CreateFlyingText(this.transform, "+" + health + " " + LocalizationManager.Instance.GetText("HEALTH_POINTS"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 2.5f);
        if (_healthPoints < _maxHealthPoints)
        {
            playShieldOrHealthAnim(true, 1, isShield: false);
        }

        _healthPoints += health;
        if (_healthPoints >= _maxHealthPoints)
        {
            _healthPoints = _maxHealthPoints;
        }
        if (_type == PlayerType.PLAYER)
        {
            SessionShipSavedData.Instance().saveShipHullValue(_code, _healthPoints);
        }
        UpdateHealthBar();
    }

    /// <summary>
    /// While the PvP tutorial is unfinished, a PLAYER ship loses a fixed 5 whatever the damage,
    /// though the text still shows the damage passed in. Hull is floored at 0, so 20 minus 30 gives
    /// 0. Online, the server saves only a PLAYER1 ship when m_NetPlayer is not local, and other
    /// connections save only a PLAYER2 ship when it is local; offline, only PLAYER ships are saved.
    /// </summary>
    public void reduceHealth(int damage)
    {
        if (_type == PlayerType.PLAYER)
        {
            if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
            {
                _healthPoints -= 5;
            }
            else
            {
                _healthPoints -= damage;
            }
        }
        else
        {
            _healthPoints -= damage;
        }


        Utility.CreateFlyingText(this.transform, "-" + damage + " " + LocalizationManager.Instance.GetText("HEALTH_POINTS"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 2.5f);
        if (_healthPoints <= 0)
        {
            _healthPoints = 0;
        }
        UpdateHealthBar();
        if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
        {
            if (FBNetworkManager.Instance.m_NetPlayer.isServer)   //Only for Server i.e Player1
            {
                if (!FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)
                {
                    if (_onlinetype == OnlinePlayerType.PLAYER1)  //Block Green
                    {
                        SessionShipSavedData.Instance().saveShipHullValue(_code, _healthPoints);
                    } else
                    {
                        return;
                    }
                }

            }
            else///All othere connections. i.e Player2
            {
                if (FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)
                {
                    if (_onlinetype == OnlinePlayerType.PLAYER2)  //Block Red
                    {
                        SessionShipSavedData.Instance().saveShipHullValue(_code, _healthPoints);
                    }
                    else
                    {
                        return;
                    }
                }

            }
        } else
        {
            if (_type == PlayerType.PLAYER)
            {
                SessionShipSavedData.Instance().saveShipHullValue(_code, _healthPoints);
            }
        }
    }

    /// <summary>
    /// Sets the raw value only: no clamping, bar refresh or saving.
    /// </summary>
    public void setShield(int shield)
    {
		_shieldPoints = shield;
    }

    /// <summary>
    /// Mirrors AddHealth for shields: the text shows the full amount, the shield animation (state
    /// -1) plays only when below maximum, the value is clamped, and PLAYER ships are saved.
    /// </summary>
    public void AddShield(int shield)
    {
        Utility.CreateFlyingText(this.transform, "+" + shield + " " + LocalizationManager.Instance.GetText("SHIELD_POINTS"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 2.5f);
        if (_shieldPoints < _maxShieldPoints)
        {
            playShieldOrHealthAnim(true, -1, true);
        }

        _shieldPoints += shield;
        if (_shieldPoints >= _maxShieldPoints)
        {
            _shieldPoints = _maxShieldPoints;
        }

        if (_type == PlayerType.PLAYER)
        {
            SessionShipSavedData.Instance().saveShipShieldValue(_code, _shieldPoints);
        }
        UpdateShieldBar();
    }

    /// <summary>
    /// Mirrors reduceHealth for shields, with the same tutorial rule of a fixed 5 for PLAYER ships,
    /// flooring at 0, cyan text and the same saving rules.
    /// </summary>
    public void reduceShield(int damage)
    {
        if (_type == PlayerType.PLAYER)
        {
            if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
            {
                _shieldPoints -= 5;
            }
            else
            {
                _shieldPoints -= damage;
            }
        }
        else
        {
            _shieldPoints -= damage;
        }


        Utility.CreateFlyingText(this.transform, "-" + damage + " " + LocalizationManager.Instance.GetText("SHIELD_POINTS"), Color.cyan, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 2.5f);
        if (_shieldPoints <= 0)
        {
            _shieldPoints = 0;
        }
        UpdateShieldBar();
        if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
        {
            if (FBNetworkManager.Instance.m_NetPlayer.isServer)   //Only for Server i.e Player1
            {
                if (!FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)
                {
                    if (_onlinetype == OnlinePlayerType.PLAYER1)  //Block Green
                    {
                        SessionShipSavedData.Instance().saveShipShieldValue(_code, _shieldPoints);
                    }
                    else
                    {
                        return;
                    }

                }

            }
            else///All othere connections. i.e Player2
            {
                if (FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)
                {
                    if (_onlinetype == OnlinePlayerType.PLAYER2)  //Block Red
                    {
                        SessionShipSavedData.Instance().saveShipShieldValue(_code, _shieldPoints);
                    }
                    else
                    {
                        return;
                    }
                }

            }
        } else
        {
            if (_type == PlayerType.PLAYER)
            {
                SessionShipSavedData.Instance().saveShipShieldValue(_code, _shieldPoints);
            }
        }
    }

    public void EnableHealthBar(bool enable)
    {
        // Toggles the whole Canvas/ShipStats object; the child must exist or Find returns null and
        // the call throws.
        transform.Find("Canvas/ShipStats").gameObject.SetActive(enable);
    }

    /// <summary>
    /// Thresholds: 0.75 and up green, 0.5 to 0.75 yellow, 0.25 to 0.5 orange, below 0.25 red. A
    /// boundary value takes the earlier branch, so exactly 0.5 is yellow.
    /// </summary>
    void updateBarColor(Image bar, float fillAmount)
    {
        if (fillAmount >= 0.75f)
        {
            bar.color = Color.green;
        }
        else if (fillAmount <= 0.75f && fillAmount >= 0.50f)
        {
            bar.color = Color.yellow;
        }
        else if (fillAmount <= 0.50f && fillAmount >= 0.25f)
        {
            bar.color = new Color32(255, 165, 0, 255);
        }
        else
        {
            bar.color = Color.red;
        }
    }

    public void UpdateHealthBar()
    {
        // Float division gives the fraction; 30 of 120 is 0.25, which colours the bar orange.
        float fill = ((float)_healthPoints / (float)_maxHealthPoints);
        _healthBar.fillAmount = fill;
        updateBarColor(_healthBar, fill);
    }

    public void UpdateShieldBar()
    {
        // Only the fill changes; the shield bar keeps its colour.
        float fill = (float)_shieldPoints / (float)_maxShieldPoints;
        _shieldBar.fillAmount = fill;
    }

    public void UpdateRangeType(InRangeType rangeType)
    {
        _rangeType = rangeType;
    }

    public InRangeType GetRangeType()
    {
        return _rangeType;
    }

    //Helper methods
    public void SetPlayerStepCount(int stepCount)
    {
        // Caps the count at the budget, so asking for 7 with a budget of 5 stores 5. Lower values,
        // including negatives, are stored as given, and the bar is refreshed.
        _playerStepsCount = stepCount;
        if (_playerStepsCount >= GetMaxStepCount())
        {
            _playerStepsCount = GetMaxStepCount();
        }
        UpdateActionPointsBar();
    }

    public int GetPlayerStepCount()
    {
        return _playerStepsCount;
    }

    public void SetPlayerMaxStepCount(int maxCount)
    {
        // Changes only the budget; the action point bar keeps its size and the used count is not
        // clamped.
        _playerMaxStepsCount = maxCount;
    }

    public void SetHealthPoints(int healthCount)
    {
        _healthPoints = healthCount;
    }

    public int GetMaxStepCount()
    {
        return _playerMaxStepsCount;
    }

    public int GetHealthPoints()
    {
        return _healthPoints;
    }

    public int GetShieldPoints()
    {
        return _shieldPoints;
    }

    public int GetActionPoints()
    {
        return _actionPoints;
    }

    /// <summary>
    /// Moves every sprite in the hierarchy to the layer. Sprites whose parent is named "range" get
    /// order -10000 so they draw beneath the rest.
    /// </summary>
    public void changeSpriteLayer(string layerName, int sortingOrder = 1000)
    {
        SpriteRenderer[] spriteRenders = transform.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer spriteRenderer in spriteRenders)
        {
            spriteRenderer.sortingLayerName = layerName;
            if (spriteRenderer.transform.parent.name == "range")
            {
                spriteRenderer.sortingOrder = -10000;
            }
            else
            {
                spriteRenderer.sortingOrder = sortingOrder;
            } 
        }
    }

    /// <summary>
    /// Each bar child and its first child move to the layer, the inner one one order lower so it
    /// draws behind. Every bar child needs a child of its own.
    /// </summary>
    public void updateActionPointLayer(string layerName, int sortingOrder)
    {
        for (int i = 0; i < _actionPtBarGO.transform.childCount; i++)
        {
            SpriteRenderer sr = _actionPtBarGO.transform.GetChild(i).GetComponent<SpriteRenderer>();
            sr.sortingLayerName = layerName;
            sr.sortingOrder = sortingOrder;
            SpriteRenderer colorSr = _actionPtBarGO.transform.GetChild(i).GetChild(0).GetComponent<SpriteRenderer>();
            colorSr.sortingLayerName = layerName;
            colorSr.sortingOrder = sortingOrder-1;
        }
    }

    /// <summary>
    /// Compares the first node of the solved path with the current tile and calls the handler's
    /// diagonal move for that direction, for example EAST to NorthEast. The next tile is passed as
    /// the start of getDirection and the current tile as the end.
    /// </summary>
    private void WaitAndDoAction()
    {
        int nextTileRow = _playerPathFinder.solvedPath[0].GetComponent<PathNode>()._row;
        int nextTileCol = _playerPathFinder.solvedPath[0].GetComponent<PathNode>()._col;

        int currentTileRow = _currentTile.GetComponent<PathNode>()._row;
        int currentTileCol = _currentTile.GetComponent<PathNode>()._col;
        switch (getDirection(nextTileRow, nextTileCol, currentTileRow, currentTileCol))
        {
            case Const.DIRECTIONS.EAST:
                FBGameplayHandler.Instance().NorthEast();
                break;
            case Const.DIRECTIONS.WEST:
                FBGameplayHandler.Instance().SouthWest();
                break;
            case Const.DIRECTIONS.NORTH:
                FBGameplayHandler.Instance().NorthWest();
                break;
            case Const.DIRECTIONS.SOUTH:
                FBGameplayHandler.Instance().SouthEast();
                break;
        }
    }

    /// <summary>
    /// Maps a row and column change to a direction, defaulting to EAST. Example: start (2,3), end
    /// (3,3) has the same column with end row greater, giving WEST. Equal positions fall in the
    /// same-row branch and give NORTH.
    /// </summary>
    public Const.DIRECTIONS getDirection(int sRow, int sCol, int eRow, int eCol)
    {
        Const.DIRECTIONS direction = Const.DIRECTIONS.EAST;
        if (eRow == sRow)
        {
            if (eCol < sCol)
            {
                direction = Const.DIRECTIONS.SOUTH;
            }
            else
            {
                direction = Const.DIRECTIONS.NORTH;
            }
        }
        else if (eCol == sCol)
        {
            if (eRow < sRow)
            {
                direction = Const.DIRECTIONS.EAST;
            }
            else
            {
                direction = Const.DIRECTIONS.WEST;
            }
        }
        else if (eRow > sRow && eCol > sCol)
        {
            direction = Const.DIRECTIONS.WEST;
        }
        else if (eRow > sRow && eCol < sCol)
        {
            direction = Const.DIRECTIONS.SOUTH;
        }
        else if (eRow < sRow && eCol < sCol)
        {
            direction = Const.DIRECTIONS.EAST;
        }
        else if (eRow < sRow && eCol > sCol)
        {
            direction = Const.DIRECTIONS.NORTH;
        }
        return direction;
    }

    public ShipAbility GetLastPassiveAbility()
    {
        // Scans from the end, so the most recently added passive ability wins. Returns NONE for a
        // null or empty list or when nothing is passive; a listed ability missing from
        // _shipAbilityDict throws.
        ShipAbility _ability = ShipAbility.NONE;
        if (_shipAbilityList != null && _shipAbilityList.Count > 0)
        {
            ShipAbility _name = ShipAbility.NONE;
            for (int i = _shipAbilityList.Count - 1; i >= 0; i--)
            {
                _name = _shipAbilityList[i];
                FBShipAbilityData shipAbData = _shipAbilityDict[((int)_name).ToString()];
                if (shipAbData._isAbilityPassive)
                {
                    _ability = _name;
                    break;
                }
            }
        }
        return _ability;
    }

    public void createRange(int _range = 1, bool isLongRange = true)
    {

        // Non-positive ranges become 2 for long and 1 for short.
        if (isLongRange)
        {
            if (_range <= 0)
            {
                _range = 2;
            }
        }
        else
        {
            if (_range <= 0)
            {
                _range = 1;
            }
        }

        // The prefab is loaded from Resources, named by kind and placed at the ship's centre.
        GameObject _rangeGO = (GameObject)Instantiate(Resources.Load("Prefabs/PvP/PlayerTileRange_1")) as GameObject;
        _rangeGO.name = (isLongRange ? "Long_" : "Short_") + "Range";
        _rangeGO.transform.SetParent(transform);
        _rangeGO.transform.localPosition = Vector3.zero;

        if (_range > 1)
        {
            float fact = 0.25f;
            Vector2[] _point = _rangeGO.GetComponent<PolygonCollider2D>().GetPath(0);
            for (int i = 0; i < _point.Length; i++)
            {
                // The factor is (r - 1) + (1 - 0.25(r - 1)): range 2 gives 1.75 and range 3 gives
                // 2.5 times the prefab's outline. Only path 0 of the collider is scaled.
                _point[i] = _point[i] * ((_range - 1) + (1 - fact * (_range - 1)));
            }
            _rangeGO.GetComponent<PolygonCollider2D>().SetPath(0, _point);
        }
        // FBShipSightRange is told which kind of range this collider stands for.
        _rangeGO.AddComponent<FBShipSightRange>();
        _rangeGO.GetComponent<FBShipSightRange>().isLongRange = isLongRange;
        _rangeGo = _rangeGO;
        showRange(false, false);
    }

    public void showRange(PathNode node, int longRange = 1, int shortRange = 1, bool show = true)
    {
        // Side of the square window of tiles to scan, e.g. longRange 2 gives 5, so offsets run
        // from +2 down to -2.
        int _range = (longRange * 2) + 1;
        int _Row = 0;
        int _Col = 0;
        if (node != null)
        {
            _Row = node._row;
            _Col = node._col;
        }

        // Everything the previous call drew is undone first; with show false the method stops
        // after this, which is how it clears the display.
        for (int j = 0; j < aroundTiles.Count; j++)
        {
            aroundTiles[j].GetComponent<SpriteRenderer>().color = new Color(60 / 255f, 60 / 255f, 60 / 255f, 1);
        }
        if (generatedTileObj.Count > 0)
        {
            for (int i = 0; i < generatedTileObj.Count; i++)
            {
                DestroyImmediate(generatedTileObj[i]);
            }
            generatedTileObj.Clear();
        }

        if (shortRangeMapTileObj.Count > 0)
        {
            for (int i = 0; i < shortRangeMapTileObj.Count; i++)
            {
                shortRangeMapTileObj[i].GetComponent<SpriteRenderer>().enabled = true;
            }
            shortRangeMapTileObj.Clear();
        }

        if (!show)
            return;

        Color c = new Color(89f / 255f, 153f / 255f, 184f / 255f, 1);
        Color red = new Color(195f / 255f , 35f / 255f, 37f / 255f, 1);


        // Each step of j and k gives the offset _range - index - (longRange + 1); with longRange 2
        // that is 2 - index, from +2 to -2.
        for (int j = 0; j < _range; j++)
        {
            for (int k = 0; k < _range; k++)
            {
                PathNode node_ = FBMapManager.Instance().getNode(_Row + (_range - j - (longRange + 1)), _Col + (_range - k - (longRange + 1)));
                if (node_ == null)
                    continue;
                int nodeRow = node_._row - node._row;
                int nodeCol = node_._col - node._col;

                GameObject _g = node_.gameObject;

                // A visible tile within shortRange on both row and column, other than the ship's
                // own tile, gets an overlay of the selection sprite nudged by (0.5, 0.25) and its
                // own renderer hidden. PLAYER overlays are blue and BOTS overlays red; other types
                // keep the default colour.
                if (Mathf.Abs(nodeRow) <= shortRange && Mathf.Abs(nodeCol) <= shortRange && _g.GetComponent<SpriteRenderer>().enabled && !_currentTile.name.Equals(_g.name))
                {
                    GameObject overlap_tile = new GameObject();
                    overlap_tile.name = _g.name;
                    overlap_tile.AddComponent<SpriteRenderer>();
                    overlap_tile.transform.position = new Vector3(_g.transform.position.x + 0.5f, _g.transform.position.y + 0.25f, 0.0f);
                    overlap_tile.GetComponent<SpriteRenderer>().sprite = selectionTileRenderer.sprite;
					if (_type == PlayerType.PLAYER)
					{
						overlap_tile.GetComponent<SpriteRenderer> ().color = c;
					}else if(_type == PlayerType.BOTS)
					{
						overlap_tile.GetComponent<SpriteRenderer> ().color = red;
					}
                    generatedTileObj.Add(overlap_tile);
                    _g.GetComponent<SpriteRenderer>().enabled = false;
                    shortRangeMapTileObj.Add(_g);
                }

                // The map tile itself is tinted with the same network and type rules used for the
                // selection colour.
                if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
                {
                    if (FBNetworkManager.Instance.m_NetPlayer.isServer)   //Only for Server i.e Player1
                    {
                        if (!FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)
                        {
                            if (_onlinetype == OnlinePlayerType.PLAYER1)  //Block Green
                            {
                                _g.GetComponent<SpriteRenderer>().color = c;
                            }
                            else if (_onlinetype == OnlinePlayerType.PLAYER2)  //Block Red
                            {
                                _g.GetComponent<SpriteRenderer>().color = red;
                            }
                        }

                    }
                    else///All othere connections. i.e Player2
                    {
                        if (FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)
                        {
                            if (_onlinetype == OnlinePlayerType.PLAYER2)  //Block Green
                            {
                                _g.GetComponent<SpriteRenderer>().color = c;
                            }
                            else if (_onlinetype == OnlinePlayerType.PLAYER1)  //Block Red
                            {
                                _g.GetComponent<SpriteRenderer>().color = red;
                            }
                        }

                    }
                }
                else
                {
                    if (_type == PlayerType.PLAYER)  //Block Green
                    {
                        _g.GetComponent<SpriteRenderer>().color = c;
                    }
                    else if (_type == PlayerType.BOTS)  //Block Red
                    {
                        _g.GetComponent<SpriteRenderer>().color = red;
                    }
                }
                


                // Every visited tile is recorded so the next call can darken it.
                aroundTiles.Add(_g);
            }
        }
    }

    public void showRange(bool enable, bool whenInrangeOf = false)
    {

    }

    public void FlipRender(bool flipX, bool flipY, int subImage = 0)
    {
        // Looks up the sprite under the ship code plus "_" plus subImage, then under "o9_" plus
        // subImage. If neither exists, sprite and flip stay unchanged.
        string shipImageCode = _code + "_" + (subImage);

        if (FBGameplayHandler.Instance()._fbShipImagesDict.ContainsKey(shipImageCode))
        {
            _sprite.sprite = FBGameplayHandler.Instance()._fbShipImagesDict[shipImageCode];
            _sprite.flipX = flipX;
            _sprite.flipY = flipY;
        }
        else
        {
            shipImageCode = "o9_" + subImage;
            if (FBGameplayHandler.Instance()._fbShipImagesDict.ContainsKey(shipImageCode))
            {
                _sprite.sprite = FBGameplayHandler.Instance()._fbShipImagesDict[shipImageCode];
                _sprite.flipX = flipX;
                _sprite.flipY = flipY;
            }
        }
    }

    public void playShieldOrHealthAnim(bool play, int animState = 0, bool isShield = false)
    {
        // Child names are matched exactly, including the trailing space in "SheildRepair ".
        repairAnimObj.SetActive(play);
        repairAnimObj.transform.Find("SheildRepair ").gameObject.SetActive(isShield);
        repairAnimObj.transform.Find("HullRepair").gameObject.SetActive(!isShield);
        repairAnim.SetInteger("repairState", animState);
        // Invoke finds the method by name, so renaming disableRepairAnim stops the 2 second hide
        // without any error.
        Invoke("disableRepairAnim", 2.0f);
    }

    void disableRepairAnim()
    {
        repairAnimObj.SetActive(false);
        repairAnimObj.transform.Find("SheildRepair ").gameObject.SetActive(false);
        repairAnimObj.transform.Find("HullRepair").gameObject.SetActive(false);
    }


    //Check Line of Site
    public GameObject getTargetToAttack(GameObject actualTarget)
    {
        // Casts a 2D ray from this ship toward the intended target, no longer than the distance
        // between them, and returns null when no ship is hit.
        GameObject target = null;

        Vector2 start = new Vector2(transform.position.x, transform.position.y);//position of the ray
        Vector2 end = new Vector2(actualTarget.transform.position.x, actualTarget.transform.position.y);//position of the ray
        Vector2 dir = end - start;
        dir.Normalize();
        float dis = Vector2.Distance(start, end);
        // The tag constants double as layer names here, so the Enemy and Player layers must exist
        // with exactly these names.
        RaycastHit2D[] allHits = Physics2D.RaycastAll(start, dir, dis, (1 << LayerMask.NameToLayer(ENEMY_TAG)) | (1 << LayerMask.NameToLayer(PLAYER_TAG)));
        if (allHits != null)
        {
            for (int i = 0; i < allHits.Length; i++)
            {
                if (allHits[i].collider != null)
                 {
                     if ((allHits[i].collider.tag == ENEMY_TAG) || (allHits[i].collider.tag == PLAYER_TAG))
                     {
                        GameObject hitObj = allHits[i].collider.gameObject;
                        // The ray starts inside this ship's own collider, so that hit is ignored, as is a
                        // destroyed ship still on the map while it explodes (no range list holds it).
                        if (hitObj == gameObject || hitObj.GetComponent<FBShipStateMachine>()._isDead)
                         {
                             continue;
                        }

                        // The first ship found in the hit order, other than these, decides the
                        // result. A ship on the same side as this one blocks the shot and the
                        // method returns null, with an alert for the local player. A ship from
                        // another side becomes the target in place of the intended one.
                        if (hitObj != actualTarget.gameObject)
                        {
                            FBShipStateMachine hitObjPlayer = hitObj.GetComponent<FBShipStateMachine>();
                            // Same side means the same PlayerType value.
                            if (_type == hitObjPlayer._type)
                            {
                                if (_type == PlayerType.PLAYER)
                                {
                                    if (!FBGameplayHandler.Instance().isGameOver)
                                    {
                                        PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "ALERT_PVP_SHIPBLOCKING", "OK", null, false);
                                    }
                                }
                                return null;
                            }
                            else
                            {
                                target = hitObj;
                                break;
                            }
                        }
                        else
                        {
                            target = hitObj;
                            break;
                        }

                    }
                 }
            }
        }

        return target;
    }

    public void Destory()
    {
        // Freeing the tile and rebuilding connections lets other ships path through it again.
        _currentTile.tag = Const.WALKABLE;
        FBMapManager.Instance().setNodeConnection();

        gameObject.SetActive(false);

        if (FBGameplayHandler.Instance()._opponentsList != null)
        {
            // Each list is cleaned only for its own type; BOTS ships are not removed from either
            // list here.
            if (FBGameplayHandler.Instance()._opponentsList.Count > 0 && _type == PlayerType.OPPONENT)
            {
                FBGameplayHandler.Instance()._opponentsList.Remove(this);
            }
        }

        if (FBGameplayHandler.Instance()._playersList != null)
        {
            if (FBGameplayHandler.Instance()._playersList.Count > 0 && _type == PlayerType.PLAYER)
            {
                FBGameplayHandler.Instance()._playersList.Remove(this);
            }
        }

        // Offline, the opponent count is checked first, so a battle where both counts hit 0 shows
        // the win screen.
        if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.OFFLINE_MODE)
        {
            if (_type == PlayerType.PLAYER)
            {
                FBGameplayHandler.Instance()._playerCount--;
            }
            else if (_type == PlayerType.BOTS)
            {
                _isDead = true;
                FBGameplayHandler.Instance()._opponentCount--;

            }

            if ((FBGameplayHandler.Instance()._opponentCount <= 0))
            {
                FBUIManager.Instance().WinScreen();
            }
            else if ((FBGameplayHandler.Instance()._playerCount <= 0))
            {
                // Every active turn-order entry is hidden before the lose screen appears.
                for(int i = 0; i < FBGameplayHandler.Instance()._battleTurnOrderList.Count; i++)
                {
                    if (FBGameplayHandler.Instance()._battleTurnOrderList[i].activeInHierarchy)
                    {
                        FBGameplayHandler.Instance()._battleTurnOrderList[i].SetActive(false);
                    }
                }
                FBUIManager.Instance().LooseScreen();
            }
        }
        else
        {
            // Online, the server treats an empty opponent list as a win and an empty player list
            // as a loss, while other connections read them the other way round; both checks run,
            // so both screens can be requested.
            if (FBNetworkManager.Instance.m_NetPlayer.isServer)
            {
                if (FBGameplayHandler.Instance()._opponentsList != null)
                {
                    int _count = FBGameplayHandler.Instance()._opponentsList.Count;
                    if (_count == 0)
                    {
                        FBUIManager.Instance().WinScreen();
                    }
                }
                
                if (FBGameplayHandler.Instance()._playersList != null)
                {
                    int _count = FBGameplayHandler.Instance()._playersList.Count;
                    if (_count == 0)
                    {
                        FBUIManager.Instance().LooseScreen();
                    }
                }
                

            }
            else
            {
                if (FBGameplayHandler.Instance()._opponentsList != null)
                {
                    int _count = FBGameplayHandler.Instance()._opponentsList.Count;
                    if (_count == 0)
                    {
                        FBUIManager.Instance().LooseScreen();
                    }
                }

                if (FBGameplayHandler.Instance()._playersList != null)
                {
                    int _count = FBGameplayHandler.Instance()._playersList.Count;
                    if (_count == 0)
                    {
                        FBUIManager.Instance().WinScreen();
                    }
                }
                
            }
        }
    }

    public void ShowShipPassiveAbilityMessagePopUp()
    {
        // Collects the listed passive abilities the ship has, in this fixed order, then builds a
        // label string from upgrade data with a space before each label, e.g. " A B" for two
        // matches.
        List<int> names = new List<int>();
        if (_shipAbilityList.Contains(ShipAbility.ABILITY_168))
            names.Add(168);
        if (_shipAbilityList.Contains(ShipAbility.ABILITY_174))
            names.Add(174);
        if (_shipAbilityList.Contains(ShipAbility.ABILITY_175))
            names.Add(175);
        if (_shipAbilityList.Contains(ShipAbility.ABILITY_176))
            names.Add(176);
        if (_shipAbilityList.Contains(ShipAbility.ABILITY_177))
            names.Add(177);
        if (_shipAbilityList.Contains(ShipAbility.ABILITY_182))
            names.Add(182);
        if (_shipAbilityList.Contains(ShipAbility.ABILITY_183))
            names.Add(183);
        if (_shipAbilityList.Contains(ShipAbility.ABILITY_184))
            names.Add(184);
        if (_shipAbilityList.Contains(ShipAbility.ABILITY_186))
            names.Add(186);
        if (_shipAbilityList.Contains(ShipAbility.ABILITY_187))
            names.Add(187);

        if (names.Count > 0)
        {
            string message = string.Empty;
            Dictionary<string, ShipUpgradeData> shipUpgradeDict = GameInfoController.Instance().GetShipUpgradeDataDict();
            for (int i = 0; i < names.Count; i++)
            {
                ShipUpgradeData shipUpgradeData = shipUpgradeDict["o" + names[i]];
                message += " " + shipUpgradeData.label;
            }
        }
    }

    //Ability
    public void StartAttack(GameObject hitObj, GameObject targetObj)
    {  
        // Attacking always decloaks the ship and drops ABILITY_191 first. Both objects are handed
        // to FBShipManager for the attack states. With officer ABILITY_201 the ship enters the
        // move state, unless it is already moving, instead of attacking.
        CloakOrDeCloakShip(false);
        RemoveAbility(ShipAbility.ABILITY_191);

        FBShipManager.Instance().selectedEnemyToAttack = hitObj.gameObject;
        FBShipManager.Instance().attackedEnemyGO = targetObj;

        FBShipManager.Instance()._attackAnimPlayerGO = this.gameObject;
        FBShipManager.Instance()._attackAnimEnemyGO = targetObj;

        if (_officerAbilityList.Contains(OfficerAbility.ABILITY_201))
        {
            if (!IsCurrentState<FBShipStateMove>())
            {
                ChangeState<FBShipStateMove>();
            }
        }
        else
        {
            ChangeState<FBShipStateAttack>();
        }
    }

    public void DeployWeapon(Const.DEPLOYABLE_WEAPON_TYPE dwType, Transform targetTile, int weaponRange, int damage)
    {
        // Only mines are handled. Each is placed on the tile plus the ship offset, initialised
        // with range and damage, and added once to a list the handler creates on first use.
        if (dwType == Const.DEPLOYABLE_WEAPON_TYPE.Mines)
        {
            GameObject mines = Instantiate(ResourceDatabase.Instance().GetPrefab("Mines"));
            mines.transform.position = targetTile.position + Const.FB_SHIP_OFFSET;
            mines.GetComponent<DWStateMachine>().Init(targetTile.gameObject, weaponRange, damage);
            if (FBGameplayHandler.Instance().deployableWeaponList == null)
            {
                FBGameplayHandler.Instance().deployableWeaponList = new List<DeployableWeapon>();
            }

            if (!FBGameplayHandler.Instance().deployableWeaponList.Contains(mines.GetComponent<DeployableWeapon>()))
            {
                FBGameplayHandler.Instance().deployableWeaponList.Add(mines.GetComponent<DeployableWeapon>());
            }
        }
    }

    public void MakeShipInvisible(bool _invisible)
    {
        // Cloaking first clears the range display through showRange with show false and greys the
        // sprite; decloaking restores white but does not redraw the range. EnableSelectionTile
        // also reads isInvisible.
        isInvisible = _invisible;
        if (_invisible)
        {
            showRange(_currentTile.GetComponent<PathNode>(), _longRange, _shortRange, !_invisible);
            _sprite.color = Color.gray;
        } else
        {
            _sprite.color = Color.white;
        }


        for (int i = 0; i < immediateChildList.Count; i++)
        {
            immediateChildList[i].SetActive(!_invisible);
        }
    }

    public void CloakOrDeCloakShip(bool cloak)
    {
        MakeShipInvisible(cloak);
    }

    public void UpdateShieldValueByPercentage(int percentage)
    {
        // Adds a share of the current shield, not the maximum, so a ship at 0 gets nothing. The
        // helper's result is truncated to int and AddShield clamps it.
        if (GetShieldPoints() > 0)
        {
            int shield = (int)STGameManager.Instance().getXPercentOfY(percentage, GetShieldPoints());
            AddShield(shield);
        }
    }

    public void UpdateHullValueByPercentage(int percentage)
    {
        // Same as the shield version, based on current hull and added through AddHealth.
        if (_healthPoints > 0)
        {
            int hull = (int)STGameManager.Instance().getXPercentOfY(percentage, _healthPoints);
            AddHealth(hull);
        }
    }

    public int GetShieldDamageByPercentage(int percentage)
    {
        // Based on _hullDamage and _shieldDamage, which Init does not set; the range-specific
        // damage values are not used.
        int shield = (int)STGameManager.Instance().getXPercentOfY(percentage, _shieldDamage);
        return shield;
    }

    public int GetHullDamageByPercentage(int percentage)
    {
        int hull = (int)STGameManager.Instance().getXPercentOfY(percentage, _hullDamage);
        return hull;
    }

    public void GetOfficerDamageByPercentage(int percentage)
    {

    }

    public void RemoveAbility(ShipAbility ability)
    {
        // List.Remove drops only the first occurrence.
        if (_shipAbilityList.Contains(ability))
        {
            _shipAbilityList.Remove(ability);
        }
    }

    public void RemoveOfficerAbility(OfficerAbility ability)
    {
        // ClearNaniteSwarm runs even when the ship lacks ABILITY_202. It needs the shared tile
        // list to exist, which CreateNaniteSwarm sets up.
        if (ability == OfficerAbility.ABILITY_202)
        {
            ClearNaniteSwarm();
        }

        if (_officerAbilityList.Contains(ability))
        {
            _officerAbilityList.Remove(ability);
        }
    }

    public void CheatUpdateActionType()
    {
        _actionType = PlayerActionType.NONE;
    }

    public void ShowOrHideCrosshair(bool show)
    {
        if (crossHairObj != null)
        {
            crossHairObj.SetActive(show);
        }
    }

    public void CreateNaniteSwarm(FBTile prevTile, int damage)
    {
        //Intialize
        if (FBGameplayHandler.Instance().naniteSwarmEffectedTiles == null)
        {
            FBGameplayHandler.Instance().naniteSwarmEffectedTiles = new List<FBTile>();
        }

        //Store 
        if (!FBGameplayHandler.Instance().naniteSwarmEffectedTiles.Contains(prevTile))
        {
            FBGameplayHandler.Instance().naniteSwarmEffectedTiles.Add(prevTile);
            prevTile.ChangeTileState(FBTile.FBTileState.NaniteSwarm);
            prevTile.shieldDamage = damage;
        }
    }

    public void ClearNaniteSwarm()
    {
        // Returns every affected tile to Normal and empties the shared list.
        for (int i = 0; i < FBGameplayHandler.Instance().naniteSwarmEffectedTiles.Count; i++)
        {
            FBGameplayHandler.Instance().naniteSwarmEffectedTiles[i].ChangeTileState(FBTile.FBTileState.Normal);
        }
        FBGameplayHandler.Instance().naniteSwarmEffectedTiles.Clear();
    }

    public bool IsCurrentTileEffectedByNaniteSwarm()
    {
        bool _result = false;
        // False when no swarm has been created yet or the current tile is not in it.
        if (FBGameplayHandler.Instance().naniteSwarmEffectedTiles != null && FBGameplayHandler.Instance().naniteSwarmEffectedTiles.Contains(_currentTile.GetComponent<FBTile>()))
        {
            _result = true;
        }
        return _result;
    }

    public void TakeDamageFromNaniteSwarm()
    {
        // Damage comes from the tile and goes through reduceShield, so the tutorial rule and
        // saving rules apply.
        int _damage = _currentTile.GetComponent<FBTile>().shieldDamage;
        reduceShield(_damage);
    }

    //Dynamic Animations
    public void PlayBoardingPlanCAnimation()
    {
        // Parented at the ship's centre with unit scale.
        GameObject boardingPlanCFX = Instantiate(ResourceDatabase.Instance().GetPrefab("BoardingPlanC"));
        boardingPlanCFX.transform.SetParent(transform);
        boardingPlanCFX.transform.localPosition = Vector3.zero;
        boardingPlanCFX.transform.localScale = Vector3.one;
    }

    public void PlayShipRepairAnimation(string repairType)
    {
        GameObject shipRepairFX = Instantiate(ResourceDatabase.Instance().GetPrefab("ShipRepair"));
        shipRepairFX.transform.SetParent(transform);
        shipRepairFX.transform.localPosition = Vector3.zero;
        shipRepairFX.transform.localScale = Vector3.one;
        // Plays the named animator state; the effect is destroyed after 1.5 seconds.
        shipRepairFX.GetComponent<Animator>().Play(repairType);
        StartCoroutine(DestroyFXWithDelay(shipRepairFX, 1.5f));
    }

    public void PlayTakeLessDamageAnimation()
    {
        GameObject ShipShieldFX = Instantiate(ResourceDatabase.Instance().GetPrefab("ShipShield"));
        ShipShieldFX.transform.SetParent(transform);
        ShipShieldFX.transform.localPosition = Vector3.zero;
        ShipShieldFX.transform.localScale = Vector3.one;
        StartCoroutine(DestroyFXWithDelay(ShipShieldFX, 2.0f));
    }

    public void PlayNuclearExplosionAnimation()
    {
        GameObject nuclearExplosionFX = Instantiate(ResourceDatabase.Instance().GetPrefab("NuclearExplosion"));
        nuclearExplosionFX.transform.SetParent(transform);
        nuclearExplosionFX.transform.localPosition = new Vector3(0,0.25f,0);
        nuclearExplosionFX.transform.localScale = new Vector3(0.1f,0.1f,1.0f);
        StartCoroutine(DestroyFXWithDelay(nuclearExplosionFX, 3.0f));
    }

    /// <summary>
    /// Runs on this ship, so deactivating the ship stops the coroutine; the effect is a child and
    /// is hidden with it.
    /// </summary>
    IEnumerator DestroyFXWithDelay(GameObject fx, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Destroy(fx);
    }

    /// <summary>
    /// Waits the given seconds, then shows the officer's portrait and a flying "-count" health
    /// text; ReduceOfficersHealth passes the health lost as count.
    /// </summary>
    IEnumerator PlayOfficerHealthDecreaseAnimation(float time, int count, string officerCode)
    {
        yield return new WaitForSeconds(time);
        GameObject officerHealthDecreaseAnimation = Instantiate(ResourceDatabase.Instance().GetPrefab("OfficerHealthFly"));
        officerHealthDecreaseAnimation.transform.SetParent(this.transform);
        officerHealthDecreaseAnimation.transform.localPosition = new Vector3(0.0f, 0.4f, -1.0f);
        officerHealthDecreaseAnimation.transform.localScale = Vector3.one;
        officerHealthDecreaseAnimation.transform.Find("OfficerPortrait").GetComponent<SpriteRenderer>().sprite = ResourceDatabase.Instance().GetSprite(officerCode);
        Utility.CreateFlyingText(this.transform, "-" + count.ToString() + " " + LocalizationManager.Instance.GetText("HEALTH_POINTS"), Color.red, new Vector3(0.1f, 0.1f, 0.1f), new Vector3(0.3f, 0.5f, 0.0f), 0.5f);
    }
}
