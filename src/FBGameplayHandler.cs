using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs a fleet battle in the PvP scene (a component of the scene, found with Instance()): the
/// battle mode, the two sides, the turn order and the turn timer, the end of the game, the beam
/// effects of the long-range shots and the effect lists (nanite swarm tiles, deployed weapons).
///
/// Flow: FBMapManager spawns the ships (FBShipManager.SpwanFBPlayerShips) and then calls
/// Init(mode). The ships take their turns one by one in _battleTurnOrderList, the two sides
/// alternating. A ship's turn starts when it is marked for activation (its idle state then turns it
/// active); it ends when it has no action points left (FBShipStateActive calls EndTurn,
/// FBShipStateMachine.HasActionPoints calls ChangeBattlePlayerTurn), when the skip button calls
/// EndTurn, or when the turn timer runs out. A ship that dies leaves the turn order
/// (RemoveShipFromBattleTurnOrderList) and then the battle (DestroyShipFromBattel), which shows the
/// win or loss screen once one side has no ship left.
///
/// Modes: BOTS_MODE (a battle against bots) is played as OFFLINE_MODE: the ships' code knows the
/// player's ships (PlayerType.PLAYER) and the bots (PlayerType.BOTS) in that mode. ONLINE_MODE is
/// the networked battle, where this device controls the host's ships (PLAYER1) when it is the host
/// and the client's ships (PLAYER2) when it is the client; the other game makes the same moves,
/// shots and ends of turn (FBNetworkPlayer). The mode is set when the handler starts,
/// from PSectorManager.isOnlineBattleMode, because the ships are spawned before Init.
/// </summary>
public class FBGameplayHandler : MonoBehaviour
{
	public enum BattleMode
	{
		ONLINE_MODE,
		OFFLINE_MODE,
		BOTS_MODE
	}

	private static FBGameplayHandler _instance;

	// Seconds a ship has for its turn before the turn passes on.
	public int TURN_TIME = 30;

	public BattleMode _battleMode = BattleMode.OFFLINE_MODE;

	// The local player's ships (PLAYER) and the other side's ships (BOTS / OPPONENT).
	public List<FBShipStateMachine> _playersList = new List<FBShipStateMachine>();
	public List<FBShipStateMachine> _opponentsList = new List<FBShipStateMachine>();
	// The other side's ships still in the battle (the targets of the player's deployed weapons).
	public List<FBShipStateMachine> _enemiesList = new List<FBShipStateMachine>();
	// The player's ships still in the battle, which the bots move towards.
	public List<FBShipStateMachine> _targetForBotsList = new List<FBShipStateMachine>();
	// All ships in the order of their turns.
	public List<GameObject> _battleTurnOrderList = new List<GameObject>();

	public List<FBTile> naniteSwarmEffectedTiles = new List<FBTile>();
	public List<DeployableWeapon> deployableWeaponList = new List<DeployableWeapon>();

	// Ship sprites by "<shipCode>_<0|1>" (0 facing north, 1 facing south).
	public Dictionary<string, Sprite> _fbShipImagesDict = new Dictionary<string, Sprite>();

	public GameObject _currentPlayerGo;
	public int _playerCount;
	public int _opponentCount;
	public int _battleTurnIndex;
	public bool isGameOver;
	public bool _bulletHit;
	public Timer _turnTimer;

	// Beam of a long-range shot: prefabs per beam style (chosen by ship index) and the live objects.
	public GameObject[] beamLineRendererPrefab = new GameObject[0];
	public GameObject[] beamStartPrefab = new GameObject[0];
	public GameObject[] beamEndPrefab = new GameObject[0];
	public GameObject[] shortRangePrefab = new GameObject[0];
	public int currentBeam;
	public GameObject beam;
	public GameObject beamStart;
	public GameObject beamEnd;
	public LineRenderer line;
	public float textureLengthScale = 3f;
	public float textureScrollSpeed = 8f;

	private bool isInitialised;
	private int lastTurnChangeFrame = -1;

	public static FBGameplayHandler Instance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType<FBGameplayHandler>();
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		_battleMode = PSectorManager.isOnlineBattleMode ? BattleMode.ONLINE_MODE : BattleMode.OFFLINE_MODE;

		Sprite[] shipImages = ResourceDatabase.Instance().GetSpriteArray("PvPShips");
		if (shipImages != null)
		{
			for (int i = 0; i < shipImages.Length; i++)
			{
				if (shipImages[i] != null && !_fbShipImagesDict.ContainsKey(shipImages[i].name))
				{
					_fbShipImagesDict.Add(shipImages[i].name, shipImages[i]);
				}
			}
		}
	}

	void OnDestroy()
	{
		if (_turnTimer != null)
		{
			_turnTimer.Destroy();
			_turnTimer = null;
		}
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Starts the battle with the ships FBShipManager has spawned: the sides, the turn order and the
	/// first turn. BOTS_MODE is played as OFFLINE_MODE (see the class comment).
	/// </summary>
	public void Init(BattleMode battleMode)
	{
		_battleMode = battleMode == BattleMode.ONLINE_MODE ? BattleMode.ONLINE_MODE : BattleMode.OFFLINE_MODE;
		isGameOver = false;
		_bulletHit = false;
		_currentPlayerGo = null;
		_playersList.Clear();
		_opponentsList.Clear();
		_enemiesList.Clear();
		_targetForBotsList.Clear();
		_battleTurnOrderList.Clear();
		_playerCount = 0;
		_opponentCount = 0;

		List<GameObject> ownShips = new List<GameObject>();
		List<GameObject> otherShips = new List<GameObject>();
		List<GameObject> ships = FBShipManager.Instance()._playerList;
		if (ships != null)
		{
			for (int i = 0; i < ships.Count; i++)
			{
				FBShipStateMachine fbsm = ships[i].GetComponent<FBShipStateMachine>();
				if (fbsm._type == FBShipStateMachine.PlayerType.PLAYER)
				{
					_playersList.Add(fbsm);
					_targetForBotsList.Add(fbsm);
					_playerCount++;
					ownShips.Add(ships[i]);
				}
				else
				{
					_opponentsList.Add(fbsm);
					_enemiesList.Add(fbsm);
					_opponentCount++;
					otherShips.Add(ships[i]);
				}
			}
		}

		// The two sides take turns, the player's side first: P1, E1, P2, E2, ...
		for (int i = 0; i < Mathf.Max(ownShips.Count, otherShips.Count); i++)
		{
			if (i < ownShips.Count)
				_battleTurnOrderList.Add(ownShips[i]);
			if (i < otherShips.Count)
				_battleTurnOrderList.Add(otherShips[i]);
		}
		for (int i = 0; i < _battleTurnOrderList.Count; i++)
		{
			FBShipStateMachine fbsm = _battleTurnOrderList[i].GetComponent<FBShipStateMachine>();
			// The ship's place in its own side (the PvP tutorial tells the player's first and second ship by it).
			fbsm.index = ownShips.Contains(_battleTurnOrderList[i]) ? ownShips.IndexOf(_battleTurnOrderList[i]) : otherShips.IndexOf(_battleTurnOrderList[i]);
			if (fbsm.turnOrderText != null)
			{
				fbsm.turnOrderText.text = (i + 1).ToString();
			}
		}

		isInitialised = true;
		MainDriver.Instance().enableLoading(false);

		if (_battleTurnOrderList.Count > 0)
		{
			StartShipTurn(0);
		}
	}

	void Update()
	{
		if (!isInitialised || isGameOver)
			return;

		// The active ship died and the turn could not pass in that frame: it passes now.
		if (_currentPlayerGo == null && _battleTurnOrderList.Count > 0)
		{
			ChangeBattlePlayerTurn();
			return;
		}

		// A turn that runs out of time passes on, but not in the middle of a shot.
		if (_turnTimer != null && _turnTimer.isTimerCompleted && _currentPlayerGo != null)
		{
			FBShipStateMachine fbsm = _currentPlayerGo.GetComponent<FBShipStateMachine>();
			if (fbsm == null || !fbsm.IsCurrentState<FBShipStateAttack>())
			{
				ChangeBattlePlayerTurn();
			}
		}
	}

	/// <summary>
	/// Ends the turn of the active ship (no action points left, the skip button or a bot that has
	/// nothing more to do) and starts the next ship's turn.
	/// </summary>
	public void EndTurn()
	{
		ChangeBattlePlayerTurn();
	}

	/// <summary>
	/// Passes the turn from the active ship to the next ship in the turn order. The turn passes at
	/// most once per frame, so the several callers that notice the end of a turn in the same frame
	/// do not skip a ship. Online, the game that plays the active ship ends its turn (End Turn, no
	/// action points left, its turn timer) and tells the other game, which passes the turn when it
	/// hears of it (fromOtherGame, FBNetworkPlayer), not on its own.
	/// </summary>
	public void ChangeBattlePlayerTurn(bool fromOtherGame = false)
	{
		if (!isInitialised || isGameOver)
			return;
		if (lastTurnChangeFrame == Time.frameCount)
			return;
		if (_battleMode == BattleMode.ONLINE_MODE && _currentPlayerGo != null && !fromOtherGame)
		{
			FBShipStateMachine ship = _currentPlayerGo.GetComponent<FBShipStateMachine>();
			if (!IsControlledHere(ship))
				return;
			FBNetworkPlayer netPlayer = FBNetworkManager.Instance.m_NetPlayer;
			if (netPlayer.isServer)
				netPlayer.CallRpcEndTurn(ship._onlinetype, ship.index);
			else
				netPlayer.CallCmdEndTurn(ship._onlinetype, ship.index);
		}
		lastTurnChangeFrame = Time.frameCount;

		if (_currentPlayerGo != null)
		{
			EndShipTurn(_currentPlayerGo.GetComponent<FBShipStateMachine>());
		}

		// Deployed weapons act between the turns.
		if (deployableWeaponList != null)
		{
			for (int i = 0; i < deployableWeaponList.Count; i++)
			{
				if (deployableWeaponList[i] != null && _enemiesList.Count > 0)
				{
					deployableWeaponList[i].StartAction();
				}
			}
		}

		if (_battleTurnOrderList.Count == 0)
		{
			_currentPlayerGo = null;
			return;
		}
		int next = _battleTurnIndex + 1;
		if (next >= _battleTurnOrderList.Count || next < 0)
		{
			next = 0;
		}
		StartShipTurn(next);
	}

	private void StartShipTurn(int index)
	{
		_battleTurnIndex = index;
		_currentPlayerGo = _battleTurnOrderList[index];
		FBShipStateMachine fbsm = _currentPlayerGo.GetComponent<FBShipStateMachine>();
		FBShipManager shipManager = FBShipManager.Instance();
		shipManager.currentPlayerGO = _currentPlayerGo;

		// A new turn: spent points back to none (less what the opponent's abilities took), the
		// ability counters one turn further.
		fbsm.UpdateValeusBasedOnOpponentAbility();
		fbsm.enableActionPoints();
		fbsm.UpdateActionPointsBar();
		CountDownAbilities(fbsm);

		fbsm._isActiveShip = true;
		fbsm.EnableActionPtBar(true);
		fbsm.EnableSelectionTile(true);
		fbsm._markForActive = true;

		shipManager.DeleteAbilityPreview(true);
		if (IsControlledHere(fbsm))
		{
			shipManager.EnableSelectedShipsAbilityPanel(true);
			shipManager.EnableSelectedShipsAbility(fbsm);
			shipManager.EnableSelectedShipOfficerAbilityPanel(true);
			shipManager.EnableSelectedShipOfficerAbility(fbsm);
			fbsm.EnableDirectionsBtnsObj(true);
			FBMapManager.Instance().enableAbortAndSkipTurnButtons(true);
			FBMapManager.Instance().showTurnBanner(LocalizationManager.Instance.GetText("PVP_YOUR_TURN"), null, Color.green);
		}
		else
		{
			if (shipManager.shipIconsiSUIContentRoots != null)
				shipManager.DisableAllShipAbilityIcons();
			if (shipManager.officerIconsiSUIContentRoots != null)
				shipManager.DisableAllShipOfficerAbilityIcons();
			FBMapManager.Instance().enableButtons(false);
			FBMapManager.Instance().showTurnBanner(LocalizationManager.Instance.GetText("PVP_OPPONENT_TURN"), null, Color.red);
			if (fbsm._type == FBShipStateMachine.PlayerType.BOTS)
			{
				ApplyAbilityForBot(fbsm);
			}
		}

		if (_turnTimer != null)
		{
			_turnTimer.Destroy();
		}
		_turnTimer = new Timer(TURN_TIME, 0, 0, 0);

		CameraFollowPlayer camera = CameraFollowPlayer.getInstance();
		if (camera != null)
		{
			camera.UpdateActiveShipObject();
		}

		if (MainDriver.Instance()._tutManager != null && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
		{
			MainDriver.Instance()._tutManager.FireEvent("SHIPACTIVE");
		}
	}

	private void EndShipTurn(FBShipStateMachine fbsm)
	{
		if (fbsm == null)
			return;
		fbsm.CancelInvoke("WaitAndDoAction");
		fbsm.CancelInvoke("CheatUpdateActionType");
		fbsm._isActiveShip = false;
		fbsm.EnableActionPtBar(false);
		fbsm.EnableSelectionTile(false);
		fbsm.EnableDirectionsBtnsObj(false);
		// Back to idle (a living ship only).
		fbsm.Reset();

		FBShipManager shipManager = FBShipManager.Instance();
		shipManager.DeleteAbilityPreview(true);
		if (shipManager.shipIconsiSUIContentRoots != null)
			shipManager.DisableAllShipAbilityIcons();
		if (shipManager.officerIconsiSUIContentRoots != null)
			shipManager.DisableAllShipOfficerAbilityIcons();
	}

	// The ship's ability cooldowns and the turns its used abilities and its cloak still last.
	private void CountDownAbilities(FBShipStateMachine fbsm)
	{
		if (fbsm._shipAbilityDict != null)
		{
			foreach (KeyValuePair<string, FBShipAbilityData> pair in fbsm._shipAbilityDict)
			{
				FBShipAbilityData data = pair.Value;
				if (data._cooldownTurns > 0)
				{
					data._cooldownTurns--;
				}
				if (!data._isAbilityPassive && data._noOfTurnsAbilityStays > 0)
				{
					data._noOfTurnsAbilityStays--;
					int code;
					if (data._noOfTurnsAbilityStays == 0 && int.TryParse(pair.Key, out code))
					{
						fbsm.RemoveAbility((ShipAbility)code);
					}
				}
			}
		}

		if (fbsm.isInvisible && fbsm.invisiblePerTurn > 0)
		{
			fbsm.invisiblePerTurn--;
			if (fbsm.invisiblePerTurn == 0)
			{
				fbsm.CloakOrDeCloakShip(false);
				fbsm.RemoveAbility(ShipAbility.ABILITY_191);
			}
		}

		if (fbsm._officersAssignedDict != null)
		{
			foreach (KeyValuePair<string, PvPOfficerInfo> pair in fbsm._officersAssignedDict)
			{
				FBOfficerAbilityData data = pair.Value.officerAbility;
				if (data == null)
					continue;
				if (data._coolDownTurns > 0)
				{
					data._coolDownTurns--;
				}
				if (data._noOfTurns > 0)
				{
					data._noOfTurns--;
					int code;
					if (data._noOfTurns == 0 && pair.Key.Length > 1 && int.TryParse(pair.Key.Substring(1), out code))
					{
						fbsm.RemoveOfficerAbility((OfficerAbility)code);
					}
				}
			}
		}
	}

	// Whether the player on this device plays the ship.
	private bool IsControlledHere(FBShipStateMachine fbsm)
	{
		if (_battleMode == BattleMode.ONLINE_MODE)
		{
			FBNetworkPlayer netPlayer = FBNetworkManager.Instance != null ? FBNetworkManager.Instance.m_NetPlayer : null;
			if (netPlayer == null)
				return false;
			if (netPlayer.isServer)
				return fbsm._onlinetype == FBShipStateMachine.OnlinePlayerType.PLAYER1;
			return fbsm._onlinetype == FBShipStateMachine.OnlinePlayerType.PLAYER2;
		}
		return fbsm._type == FBShipStateMachine.PlayerType.PLAYER;
	}

	/// <summary>
	/// A bot uses one of its abilities that it has not used yet (picked at random).
	/// </summary>
	public void ApplyAbilityForBot(FBShipStateMachine fbsm)
	{
		if (fbsm == null || fbsm._shipAbilityList == null)
			return;
		ShipAbility ability = fbsm.GetShipAbilityForBot();
		if (ability == ShipAbility.NONE)
			return;
		FBShipAbilityHandler.Instance.ApplyAbilityBasedLogic(ability, fbsm, string.Empty, string.Empty, true);
	}

	/// <summary>
	/// The ship leaves the turn order as soon as it dies. When it was the active ship, the turn
	/// passes on.
	/// </summary>
	public void RemoveShipFromBattleTurnOrderList(GameObject ship)
	{
		int index = _battleTurnOrderList.IndexOf(ship);
		if (index < 0)
			return;
		bool wasActive = ship == _currentPlayerGo;
		_battleTurnOrderList.RemoveAt(index);
		if (index < _battleTurnIndex || (wasActive && index == _battleTurnIndex))
		{
			_battleTurnIndex--;
		}
		if (wasActive)
		{
			FBShipStateMachine fbsm = ship.GetComponent<FBShipStateMachine>();
			fbsm._isActiveShip = false;
			fbsm.EnableActionPtBar(false);
			fbsm.EnableSelectionTile(false);
			fbsm.EnableDirectionsBtnsObj(false);
			_currentPlayerGo = null;
			ChangeBattlePlayerTurn();
		}
	}

	/// <summary>
	/// Takes a ship whose explosion has played out of the battle: out of the target lists and the
	/// other ships' range lists, then FBShipStateMachine.Destory frees its tile, counts it off its
	/// side and shows the win or loss screen when that side has no ship left.
	/// </summary>
	public void DestroyShipFromBattel(GameObject ship)
	{
		FBShipStateMachine fbsm = ship.GetComponent<FBShipStateMachine>();
		_enemiesList.Remove(fbsm);
		_targetForBotsList.Remove(fbsm);

		List<GameObject> ships = FBShipManager.Instance()._playerList;
		if (ships != null)
		{
			for (int i = 0; i < ships.Count; i++)
			{
				FBShipStateMachine other = ships[i].GetComponent<FBShipStateMachine>();
				if (other == fbsm)
					continue;
				if (other.inLR_Enemies != null) other.inLR_Enemies.Remove(ship);
				if (other.inSR_Enemies != null) other.inSR_Enemies.Remove(ship);
				if (other.inLR_Players != null) other.inLR_Players.Remove(ship);
			}
		}
		FBShipManager.Instance()._alivePlayersCount--;

		fbsm.Destory();
	}

	/// <summary>
	/// Stops the battle when the win or loss screen comes up: no turn runs any more.
	/// </summary>
	public void GameOver()
	{
		if (isGameOver)
			return;
		isGameOver = true;
		if (_turnTimer != null)
		{
			_turnTimer.Destroy();
			_turnTimer = null;
		}
		if (_currentPlayerGo != null)
		{
			EndShipTurn(_currentPlayerGo.GetComponent<FBShipStateMachine>());
			_currentPlayerGo = null;
		}
		FBMapManager.Instance().enableButtons(false);
	}

	/// <summary>
	/// A deployed weapon that has blown up leaves the battle.
	/// </summary>
	public void OnDeployableWeaponActionComplete(DeployableWeapon weapon)
	{
		if (deployableWeaponList != null && deployableWeaponList.Contains(weapon))
		{
			deployableWeaponList.Remove(weapon);
			Destroy(weapon.gameObject);
		}
	}

	/// <summary>
	/// Lays the beam of a long-range shot from the shooter to the target.
	/// </summary>
	public void ShootBeamBetweenPoints(Vector3 start, Vector3 end)
	{
		if (beam == null || line == null)
			return;
		beam.SetActive(true);
		line.positionCount = 2;
		line.SetPosition(0, start);
		line.SetPosition(1, end);
		if (beamStart != null)
		{
			beamStart.transform.position = start;
		}
		if (beamEnd != null)
		{
			beamEnd.transform.position = end;
		}
		float distance = Vector3.Distance(start, end);
		line.sharedMaterial.mainTextureScale = new Vector2(distance / textureLengthScale, 1.0f);
		line.sharedMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * textureScrollSpeed, 0);
	}

	/// <summary>
	/// Removes the beam of the last shot.
	/// </summary>
	public void DestroyVfx()
	{
		if (beam != null)
			Destroy(beam);
		if (beamStart != null)
			Destroy(beamStart);
		if (beamEnd != null)
			Destroy(beamEnd);
		beam = null;
		beamStart = null;
		beamEnd = null;
		line = null;
	}

	// The four move buttons of the active ship (and the bots' moves), as on the away-mission
	// screen: north-east is grid direction 0, south-east 2, south-west 4, north-west 6.
	public void NorthEast()
	{
		MoveCurrentShip(0);
	}

	public void SouthEast()
	{
		MoveCurrentShip(2);
	}

	public void SouthWest()
	{
		MoveCurrentShip(4);
	}

	public void NorthWest()
	{
		MoveCurrentShip(6);
	}

	// Online the player moves the ships of the own side, and the other game makes the same move.
	private void MoveCurrentShip(int direction)
	{
		if (isGameOver || _currentPlayerGo == null)
			return;
		FBShipStateMachine fbsm = _currentPlayerGo.GetComponent<FBShipStateMachine>();
		bool online = _battleMode == BattleMode.ONLINE_MODE;
		if (online && !IsControlledHere(fbsm))
			return;
		if (fbsm._type != FBShipStateMachine.PlayerType.BOTS)
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_MOVE_CHARACTER);
		}
		fbsm._inputDirection = direction;
		fbsm.MovePlayer();
		if (online && fbsm.IsCurrentState<FBShipStateMove>())
		{
			FBNetworkPlayer netPlayer = FBNetworkManager.Instance.m_NetPlayer;
			if (netPlayer.isServer)
				netPlayer.CallRpcMove(fbsm._onlinetype, fbsm.index, direction);
			else
				netPlayer.CallCmdMove(fbsm._onlinetype, fbsm.index, direction);
		}
	}
}
