using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The match flow of the fleet battles, from the search for an opponent to the start of the battle
/// (a singleton kept across scenes: Instance() makes it on first use).
///
/// It holds the two players of the match: serverPlayerData (the host's side, the player's own side
/// in a battle against bots) and clientPlayerData (the joining side, or the bots), each with its
/// fleet. The PvP scene spawns both fleets from them.
///
/// Finding an opponent:
/// - Online (FBNetworkManager, PSectorManager.isOnlineBattleMode): the two players exchange their
///   data through the network player (GetPayloadStr is the text sent), then both see the lobby and
///   both press engage (FleetBattleUIManager).
/// - Bots: FleetBattleUIManager.FindMatch starts botStartTimer; when it runs out and no opponent
///   has been found, an online search still running is given up and a bot opponent is made
///   (StartBot; the planets' "enemy fleet" engage calls StartBot at once). The bot behaves like a
///   player in the lobby: it presses engage after a random time between MIN_BOT_ENGAGE_TIME and
///   MAX_BOT_ENGAGE_TIME (engageTimer) and then waits WAITING_TIME seconds for the player
///   (waitingForYouTimer) before it leaves. The bots' difficulty follows the player's last five
///   results (STGameManager.GetPvP_PlayerType) and picks the bot fleet
///   (STGameManager.getAppropriateShipsforBotsBattle).
/// </summary>
public class FBOnlineGameplayHandler : MonoBehaviour
{
	public enum BotsType
	{
		EASY,
		MEDIUM,
		HARD
	}

	private static FBOnlineGameplayHandler _instance;

	public BotsType _botsType = BotsType.EASY;

	public FBPlayerData serverPlayerData;
	public FBPlayerData clientPlayerData;

	public Timer botStartTimer;
	public Timer engageTimer;
	public Timer playerEngageTimer;
	public Timer waitingForOpponentTimer;
	public Timer waitingForYouTimer;

	// Seconds (the upper one excluded) the opponent takes to press engage in a battle against bots.
	public int MIN_BOT_ENGAGE_TIME = 3;
	public int MAX_BOT_ENGAGE_TIME = 10;
	// Seconds the opponent waits for the player once it has pressed engage.
	public int WAITING_TIME = 30;

	public string opponentSKUserName = string.Empty;
	public string localPlayerName = string.Empty;
	public int battleID;

	// Whether this device's player is the host's side (always true against bots).
	private bool isLocalPlayerServer = true;

	public static FBOnlineGameplayHandler Instance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("FBOnlineGameplayHandler");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<FBOnlineGameplayHandler>();
		}
		return _instance;
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void Update()
	{
		if (botStartTimer != null && botStartTimer.isTimerCompleted)
		{
			StopBotTime();
			FleetBattleUIManager ui = FleetBattleUIManager.Instance();
			bool opponentFound = ui != null && ui.lobbyPanel.activeSelf;
			if (!opponentFound)
			{
				if (PSectorManager.isOnlineBattleMode)
				{
					// No player answered in time: a bot takes the place.
					if (FBNetworkManager.Instance != null)
					{
						FBNetworkManager.Instance.Disconnect();
					}
					PSectorManager.isOnlineBattleMode = false;
				}
				StartBot();
			}
		}

		// The bot has pressed engage first: it now waits for the player.
		if (engageTimer != null && engageTimer.isTimerCompleted)
		{
			engageTimer.Destroy();
			engageTimer = null;
			waitingForYouTimer = new Timer(WAITING_TIME, 12 * 1000, 0, 0);
			OnOpponentReady();
		}

		// The player did not answer: the bot leaves the lobby.
		if (waitingForYouTimer != null && waitingForYouTimer.isTimerCompleted)
		{
			waitingForYouTimer.Destroy();
			waitingForYouTimer = null;
			FleetBattleUIManager ui = FleetBattleUIManager.Instance();
			if (ui != null && ui.lobbyPanel.activeSelf)
			{
				ui.OnOpponentSideBackButonPressed();
			}
		}
	}

	/// <summary>
	/// A bot opponent for the player: its difficulty, both fleets and the lobby.
	/// </summary>
	public void StartBot()
	{
		StopBotTime();

		STGameManager.PvPPlayerType playerType = STGameManager.Instance().GetPvP_PlayerType();
		if (playerType == STGameManager.PvPPlayerType.Hard)
			_botsType = BotsType.HARD;
		else if (playerType == STGameManager.PvPPlayerType.Medium)
			_botsType = BotsType.MEDIUM;
		else
			_botsType = BotsType.EASY;

		isLocalPlayerServer = true;
		serverPlayerData = BuildLocalPlayerData();
		clientPlayerData = BuildBotPlayerData();
		opponentSKUserName = string.Empty;

		ShowLobby();

		if (engageTimer != null)
		{
			engageTimer.Destroy();
		}
		engageTimer = new Timer(Random.Range(MIN_BOT_ENGAGE_TIME, MAX_BOT_ENGAGE_TIME), 11 * 1000, 0, 0);
	}

	/// <summary>
	/// Stops the wait for a bot opponent (the search was cancelled or an opponent was found).
	/// </summary>
	public void StopBotTime()
	{
		if (botStartTimer != null)
		{
			botStartTimer.Destroy();
			botStartTimer = null;
		}
	}

	/// <summary>
	/// The text sent to the other player: the player's data (this device's player when playerData
	/// is null), each ship marked with isLocalPlayer as its owner flag.
	/// </summary>
	public string GetPayloadStr(FBPlayerData playerData, bool isLocalPlayer)
	{
		if (playerData == null)
		{
			playerData = BuildLocalPlayerData();
		}
		for (int i = 0; i < playerData.shipsList.Count; i++)
		{
			playerData.shipsList[i].shipOwner = isLocalPlayer;
		}
		return JsonUtility.ToJson(playerData);
	}

	/// <summary>
	/// On the host: the joining player's data has arrived; both players are known.
	/// </summary>
	public void OnClientDataReceived(string payload)
	{
		isLocalPlayerServer = true;
		clientPlayerData = JsonUtility.FromJson<FBPlayerData>(payload);
		serverPlayerData = BuildLocalPlayerData();
		opponentSKUserName = clientPlayerData.userName;
		StopBotTime();
		ShowLobby();
	}

	/// <summary>
	/// On the joining player's device: the host's data has arrived; both players are known.
	/// </summary>
	public void OnServerDataReceived(string payload)
	{
		isLocalPlayerServer = false;
		serverPlayerData = JsonUtility.FromJson<FBPlayerData>(payload);
		clientPlayerData = BuildLocalPlayerData();
		opponentSKUserName = serverPlayerData.userName;
		StopBotTime();
		ShowLobby();
	}

	/// <summary>
	/// The opponent has pressed engage: unless the player has pressed already, the waiting panel
	/// says that the opponent waits.
	/// </summary>
	public void OnOpponentReady()
	{
		FleetBattleUIManager ui = FleetBattleUIManager.Instance();
		if (ui == null || !ui.lobbyPanel.activeSelf || !ui.readyforBattleButton.interactable)
			return;
		if (!ui.waitingPanelUNET.activeSelf)
		{
			ui.waitingPanelUNET.SetActive(true);
		}
		Text waitingText = ui.waitingPanelUNET.transform.Find("Text").GetComponent<Text>();
		ui.LoadingText(ui.StrOpponentIsReady, waitingText);
	}

	/// <summary>
	/// The lobby opens (enable false) or closes (enable true): the system view's map, its middle
	/// info panel and its side buttons (only abort while the lobby is open).
	/// </summary>
	public void EnableDisableUIElementsEntryToPVP(bool enable)
	{
		Hud hud = Hud.Instance();
		if (enable)
		{
			hud.go_SideButtonPanel.EnableButtons(hud.go_SideButtonPanel.settingButtonObject, hud.go_SideButtonPanel.officerButtonObject);
		}
		else
		{
			hud.go_SideButtonPanel.EnableButtons(hud.go_SideButtonPanel.abortButtonObject);
		}
		hud.go_SideButtonPanel.StartPlayingAnimation();
		hud.EnableOrDisableGameobjects(new GameObject[] { hud.go_HUDInfoBoxMiddlePanel }, enable);
		if (PSectorManager.Instance() != null)
		{
			PSectorManager.Instance().SectorMap.SetActive(enable);
		}
	}

	/// <summary>
	/// The online lobby is left: the parts of the HUD the search hid come back.
	/// </summary>
	public void EnableDisableUIElementsExitFromPVP()
	{
		Hud hud = Hud.Instance();
		hud.ToggleDilithiumButton(true);
		hud.hudBottomPanel.ShowCommonBottomPanel(true);
		hud.BlockTouchBackground(false);
		ExitTheGame.Instance().isBackButtonEnable = true;
	}

	// The search is over: the lobby shows the player and the opponent with their fleets.
	private void ShowLobby()
	{
		PSectorManager sectorManager = PSectorManager.Instance();
		if (sectorManager != null && sectorManager.searchTimer != null)
		{
			sectorManager.searchTimer.Destroy();
			sectorManager.searchTimer = null;
		}

		FleetBattleUIManager ui = FleetBattleUIManager.Instance();
		if (ui == null)
			return;

		FBPlayerData local = isLocalPlayerServer ? serverPlayerData : clientPlayerData;
		FBPlayerData opponent = isLocalPlayerServer ? clientPlayerData : serverPlayerData;

		ui.searchingPanel.SetActive(false);
		ui.waitingPanelUNET.SetActive(false);
		ui.lobbyPanel.SetActive(true);

		if (PSectorManager.isOnlineBattleMode)
		{
			Hud.Instance()._publicRankOfOpponent = opponent.playerRank;
		}
		ui.setNames(local.playerName, opponent.playerName, opponent.playerProfileImgCode);
		ui.updateFBPlayerGrid(local, true);
		ui.updateFBPlayerGrid(opponent, false);
		ui.UIEngageButtonEnableDisable(true);
		ui.UINewOpponentButtonEnableDisable(true);
	}

	// This device's player and the fleet it can take into the battle.
	private FBPlayerData BuildLocalPlayerData()
	{
		FBPlayerData data = new FBPlayerData();
		data.playerName = !string.IsNullOrEmpty(localPlayerName) ? localPlayerName : MainDriver.Instance().playerName;
		data.userName = SessionManager.Instance().getUser();
		data.playerRank = Hud.Instance()._publicRank;
		data.playerProfileImgCode = Hud.Instance()._playerProfileImgCode;
		data.shipsList = new List<FBShipInfo>();

		// The tutorial battle is fought with the tutorial fleet, each ship under the default officer.
		bool inTutorial = !(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED");
		ArrayList tutorialOfficers = new ArrayList();
		tutorialOfficers.Add(MVController.Instance().getStringMasterValueBasedOnKey("PvPDefaultOfficer"));

		List<string> shipCodes = STGameManager.Instance().getAvailableShipsforBattle();
		for (int i = 0; i < shipCodes.Count; i++)
		{
			ShipSessionData ship = SessionShipSavedData.Instance().getShipData(shipCodes[i]);
			if (ship == null)
				continue;
			data.shipsList.Add(BuildShipInfo(ship, inTutorial ? tutorialOfficers : ship.officersAssigned, true));
		}
		return data;
	}

	// The bot opponent: an officer of the catalogue as its captain and the fleet picked for its
	// difficulty, at full hull and shield, without abilities of its own (FBShipStateMachine gives
	// the bots theirs).
	private FBPlayerData BuildBotPlayerData()
	{
		FBPlayerData data = new FBPlayerData();
		data.playerRank = 0;
		data.playerName = string.Empty;
		data.playerProfileImgCode = string.Empty;

		Dictionary<string, OfficerDataStruct> officers = GameInfoController.Instance().GetOfficerDataDict();
		string captainCode = string.Empty;
		if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
		{
			string tutorialOfficers = MVController.Instance().getStringMasterValueBasedOnKey("PvPTutorialEnemyOfficers") + "";
			captainCode = tutorialOfficers.Split(',')[0];
		}
		else if (officers != null && officers.Count > 0)
		{
			List<string> codes = new List<string>(officers.Keys);
			captainCode = codes[Random.Range(0, codes.Count)];
		}
		OfficerDataStruct captain;
		if (officers != null && officers.TryGetValue(captainCode, out captain))
		{
			data.playerName = LocalizationManager.Instance.GetText(captain.officerShortName);
			data.playerProfileImgCode = captain.code;
		}

		data.shipsList = new List<FBShipInfo>();
		List<string> shipCodes = STGameManager.Instance().getAppropriateShipsforBotsBattle();
		for (int i = 0; i < shipCodes.Count; i++)
		{
			ShipSessionData ship = SessionShipSavedData.Instance().getShipData(shipCodes[i]);
			if (ship == null)
				continue;
			FBShipInfo shipInfo = BuildShipInfo(ship, null, false);
			// The tutorial's bots fall to its scripted shots (TutorialPVPGamePlay): the first ship's
			// long-range shot takes a bot's shield and its short-range shot the hull; the second ship's
			// long-range shot takes the other bot, whose shield the tutorial strips. So a tutorial bot
			// holds one long-range volley of shield and of hull.
			if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
			{
				shipInfo.maxShieldPoints = shipInfo._longRangeVolleyShieldDamage;
				shipInfo.maxHealthPoints = shipInfo._longRangeVolleyHullDamage;
			}
			shipInfo.healthPoints = shipInfo.maxHealthPoints;
			shipInfo.shieldPoints = shipInfo.maxShieldPoints;
			shipInfo.shipAbilityCodeList.Clear();
			data.shipsList.Add(shipInfo);
		}
		return data;
	}

	// A ship as it goes into the battle. The volley values are the saved ship's; a ship that has
	// none takes the catalogue's damage ("short,long", or the fields 1 and 4 of the long form the
	// ship stats screen reads) and fires one shot per volley.
	private FBShipInfo BuildShipInfo(ShipSessionData ship, ArrayList officerCodes, bool owner)
	{
		FBShipInfo info = new FBShipInfo();
		info.shipCode = ship.code;
		info.shipName = ship.label;
		info.shipOwner = owner;
		info.sightRange = ship.sightRange;
		info.shortRange = ship.shortRange;
		info.longRange = ship.longRange;
		info.actionPoints = ship.actionPoints;
		info.healthPoints = ship.hullValue;
		info.maxHealthPoints = ship.maxHullValue;
		info.bonusHealthPoints = ship.bonusHullValue;
		info.shieldPoints = ship.shieldValue;
		info.maxShieldPoints = ship.maxShieldValue;
		info.bonusShieldPoints = ship.bonusShieldValue;
		info.phasarPoints = ship.phaserValue;
		info.bonusPhaserPoints = ship.bonusPhaserValue;
		info.diplomacySkillValue = ship.diplomacySkill;
		info.combatSkillValue = ship.combatSkill;
		info.scienceSkillValue = ship.scienceSkill;
		info.engineeringSkillValue = ship.engineeringSkill;
		info._weaponType = ship._weaponType;

		int shortRangeDamage = 0;
		int longRangeDamage = 0;
		ShipDataStruct catalogue;
		if (GameInfoController.Instance().GetShipsDataDict().TryGetValue(ship.code, out catalogue) && !string.IsNullOrEmpty(catalogue.shortAndLongRangeDamage))
		{
			string[] damage = catalogue.shortAndLongRangeDamage.Split(',');
			if (damage.Length >= 5)
			{
				int.TryParse(damage[1], out shortRangeDamage);
				int.TryParse(damage[4], out longRangeDamage);
			}
			else if (damage.Length >= 2)
			{
				int.TryParse(damage[0], out shortRangeDamage);
				int.TryParse(damage[1], out longRangeDamage);
			}
		}
		info._volleyCount = ship._volleyCount > 0 ? ship._volleyCount : 1;
		info._shortRangeVolleyHullDamage = ship.hullDamageForShortRangeVolley != 0 ? ship.hullDamageForShortRangeVolley : shortRangeDamage;
		info._longRangeVolleyHullDamage = ship.hullDamageForLongRangeVolley != 0 ? ship.hullDamageForLongRangeVolley : longRangeDamage;
		info._shortRangeVolleyShieldDamage = ship.shieldDamageForShortRangeVolley != 0 ? ship.shieldDamageForShortRangeVolley : shortRangeDamage;
		info._longRangeVolleyShieldDamage = ship.shieldDamageForLongRangeVolley != 0 ? ship.shieldDamageForLongRangeVolley : longRangeDamage;
		info._shortRangeVolleyOfficerDamage = ship.officerDamageForShortRangeVolley;
		info._longRangeVolleyOfficerDamage = ship.officerDamageForLongRangeVolley;

		// The installed upgrades known to the catalogue are the ship's abilities.
		info.shipAbilityCodeList = new List<ShipAbility>();
		Dictionary<string, ShipUpgradeData> upgrades = GameInfoController.Instance().GetShipUpgradeDataDict();
		if (ship.usedUpgrades != null)
		{
			for (int i = 0; i < ship.usedUpgrades.Count; i++)
			{
				string upgradeCode = ship.usedUpgrades[i] + "";
				int abilityNumber;
				if (upgradeCode.Length > 1 && upgrades.ContainsKey(upgradeCode) && int.TryParse(upgradeCode.Substring(1), out abilityNumber))
				{
					ShipAbility ability = (ShipAbility)abilityNumber;
					if (!info.shipAbilityCodeList.Contains(ability))
						info.shipAbilityCodeList.Add(ability);
				}
			}
		}

		info.officersAssigned = new List<PvPOfficerInfo>();
		if (officerCodes != null)
		{
			for (int i = 0; i < officerCodes.Count; i++)
			{
				PvPOfficerInfo officer = BuildOfficerInfo(officerCodes[i] + "");
				if (officer != null)
					info.officersAssigned.Add(officer);
			}
		}
		return info;
	}

	// An officer on board with the ability of the catalogue (its first special ability). Officers
	// without a known ability do not take part: the battle's officer buttons need one for each.
	private PvPOfficerInfo BuildOfficerInfo(string officerCode)
	{
		OfficerDataStruct catalogue;
		if (!GameInfoController.Instance().GetOfficerDataDict().TryGetValue(officerCode, out catalogue))
			return null;
		string abilityCode = catalogue.specialAbility != null && catalogue.specialAbility.Count > 0 ? catalogue.specialAbility[0] + "" : string.Empty;
		OfficerAbilityData abilityData;
		if (!GameInfoController.Instance().GetofficerAbilityDataDict().TryGetValue(abilityCode, out abilityData))
			return null;

		SessionOfficerData saved = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
		PvPOfficerInfo info = new PvPOfficerInfo();
		info.code = officerCode;
		info.officerName = saved != null ? saved.label : catalogue.label;
		info.abilityCode = abilityCode;
		info.abilityDataCode = abilityData.abilityCode;
		info.maxHealth = saved != null && saved.maxHealth > 0 ? saved.maxHealth : catalogue.healthPoints;
		info.health = saved != null ? saved.health : catalogue.healthPoints;
		info.combatSkill = saved != null ? saved.combatSkills : catalogue.baseCombatSkills;
		info.scienceSkill = saved != null ? saved.scienceSkills : catalogue.baseScienceSkill;
		info.diplomacySkill = saved != null ? saved.diplomacySkills : catalogue.baseDiplomacySkill;
		info.engineeringSkill = saved != null ? saved.engineeringSkills : catalogue.baseEngineeringSkill;
		info.skillIncreaseValue = 0;
		return info;
	}
}
