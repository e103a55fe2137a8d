using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Fleet battles (jobs J16, J17): finding an opponent from the system view's rift, the battle
/// against bots, and the rules they rest on.
/// </summary>
[Collection("Game")]
public class FleetBattleTests
{
	// ---- the world: master data, a player past the tutorials with a fleet, the HUD ----

	static readonly string[] Fleet = { "o116", "o395", "o74" };

	static void Game(int level = 5, int stopPvP = 0)
	{
		TestWorld.Fresh();
		TestWorld.StartServer();
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		GameObject driver = new GameObject("MainDriver", typeof(MainDriver), typeof(SessionManager));
		Child(driver, "SkApiHandler", typeof(SKApiHandler));
		// What the common pack registers: the hidden child that carries a text's localization key.
		ResourceDatabase.Instance().UpdatePrefabDatabase("GameCommon", new[] { EngineLoop.Prefab("LocalizeText", null) });
		Hud hud = BuildHud();
		GameInfoController.Instance().ReadGameInfo(Path.Combine(EngineSettings.DataDir, "gameinfo.json"));
		GameInfoController.Instance().GetMasterValuesHash()["StopPvP"] = stopPvP.ToString();
		SessionManager.Instance().LoadUserSessionFile();
		foreach (string key in new[] { "SHIPVIEWCOMPLETED", "FLEETSETUPCOMPLETED", "SYSCOMPLETED", "AMCOMPLETED", "PVPCOMPLETED" })
			TutorialSessionSavedData.Instance().SaveTutorialData(key, true);

		// The fleet: the flag ship and two more, each with an officer on board.
		SessionShipSavedData ships = SessionShipSavedData.Instance();
		ships.currentFlagShipCode = Fleet[0];
		foreach (string code in Fleet)
		{
			ships.SaveShipPurchased(code, false);
			ships.SaveFleetShipData(code);
			ships.saveShipAssignedOfficers(code, new ArrayList { "o3001" });
		}

		hud._currentLevel = level;
		hud.MIN_LVL_FOR_PVP = MVController.Instance().getMasterValueBasedOnKey("LevelToEnablePVP");
		new GameObject("NetworkManager", typeof(FBNetworkManager));
		new GameObject("SoundManager", typeof(SoundManager));
		EngineLoop.Frame();
	}

	static Hud BuildHud()
	{
		Hud hud = null;
		EngineLoop.Batch(() =>
		{
			GameObject canvas = new GameObject("CommonHUDCanvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
			GameObject bottom = Ui(canvas, "HUD BottomPanel", typeof(Animator), typeof(HUDBottomPanel));
			foreach (string b in new[] { "UI_SYSTEM", "UI_SHIP", "UI_QUARK", "UI_STORE_TITLE", "UI_FLEET/DamagedShipIndicator" })
				Ui(bottom, b);
			Ui(canvas, "StorePanelRoot/StorePanel", typeof(Animator));
			foreach (string t in new[] { "ShipName", "HP/count", "SP/count", "Photons/count", "Phasers/count" })
				Ui(canvas, "PVP_ShipInfoBox/" + t, typeof(Text));
			Ui(canvas, "FireAlertPanel");
			Ui(canvas, "InGameAlerts", typeof(PopUp));
			hud = canvas.AddComponent<Hud>();
			hud.DilithiumCountText = Ui(canvas, "Dilithium/Count", typeof(Text)).GetComponent<Text>();
			Ui(canvas, "Dilithium/plusImage");
		});
		return hud;
	}

	/// <summary>The system view's canvas with the rift lobby (the panels the scene holds).</summary>
	static FleetBattleUIManager BuildLobby()
	{
		FleetBattleUIManager ui = null;
		EngineLoop.Batch(() =>
		{
			GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
			// The sector map's manager shares the canvas; only its panning flag is read here.
			canvas.AddComponent<PSectorManager>().enabled = false;
			ui = canvas.AddComponent<FleetBattleUIManager>();
			ui.lobbyPanel = Ui(canvas, "Lobby");
			foreach (string grid in new[] { "PlayerGrid", "OpponentGrid" })
				for (int i = 0; i < 5; i++)
					Ui(ui.lobbyPanel, grid + "/Ship" + i, typeof(Image), typeof(PVPShip));
			foreach (string t in new[] { "NewOpponent/Text", "Fight/Text", "PlayerProfile/ProfileName", "PlayerProfile/Rank", "OpponentProfile/ProfileName", "OpponentProfile/Rank" })
				Ui(ui.lobbyPanel, t, typeof(Text));
			Ui(ui.lobbyPanel, "PlayerProfile/ProfileImage", typeof(Image));
			Ui(ui.lobbyPanel, "OpponentProfile/ProfileImage", typeof(Image));
			ui.lobbyPanel.transform.Find("OpponentProfile").gameObject.AddComponent<Image>();
			ui.readyforBattleButton = ui.lobbyPanel.transform.Find("Fight").gameObject.AddComponent<Button>();
			ui.newOpponentButton = ui.lobbyPanel.transform.Find("NewOpponent").gameObject.AddComponent<Button>();
			ui.lobbyPanel.SetActive(false);
			ui.searchingPanel = Ui(canvas, "Searching");
			Ui(ui.searchingPanel, "Text", typeof(Text));
			ui.searchingCancelButton = Ui(ui.searchingPanel, "CancelButton", typeof(Button)).GetComponent<Button>();
			Ui(ui.searchingPanel, "CancelButton/Text", typeof(Text));
			ui.searchingPanel.SetActive(false);
			ui.waitingPanel = Ui(canvas, "Waiting");
			ui.waitingPanelUNET = Ui(canvas, "WaitingUNET");
			Ui(ui.waitingPanelUNET, "Text", typeof(Text));
			Ui(ui.waitingPanelUNET, "Timer", typeof(Text));
			ui.waitingPanelUNET.SetActive(false);
		});
		// The ship sheet of the PvP pack (the lobby falls back to "o9_<side>").
		ResourceDatabase.Instance().UpdateSpriteArrayDatabase("PvPShipSpriteArray", new[] { Sprite.Placeholder("o9_0"), Sprite.Placeholder("o9_1") });
		EngineLoop.Frame();
		return ui;
	}

	static GameObject Ui(GameObject root, string path, params Type[] components)
	{
		Transform parent = root.transform;
		string[] names = path.Split('/');
		for (int i = 0; i < names.Length; i++)
		{
			Transform found = parent.Find(names[i]);
			if (found == null)
			{
				GameObject go = new GameObject(names[i], typeof(RectTransform));
				go.transform.SetParent(parent, false);
				found = go.transform;
			}
			parent = found;
		}
		foreach (Type c in components)
			if (parent.GetComponent(c) == null) parent.gameObject.AddComponent(c);
		return parent.gameObject;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// The game's Timers count wall-clock seconds: frames run until the condition holds or the
	// real time is up (a few seconds past the game's time, for a slow machine).
	static bool RunSeconds(float seconds, Func<bool> until)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (DateTime.Now < end)
		{
			if (until()) return true;
			StandInWeb.WaitIdle(20);
			EngineLoop.Frame();
			System.Threading.Thread.Sleep(10);
		}
		return until();
	}

	// ---- J16: find an opponent ----

	[Fact]
	public void Rift_search_without_a_player_gives_a_bot_opponent_in_the_lobby_and_engage_loads_the_battle()
	{
		Game();
		FleetBattleUIManager ui = BuildLobby();
		FBOnlineGameplayHandler match = FBOnlineGameplayHandler.Instance();
		// Shorter waits than the game's (10 s for a player to answer, 3-10 s for the bot to engage).
		int botStartTime = Const.BOT_START_TIME;
		Const.BOT_START_TIME = 1;
		match.MIN_BOT_ENGAGE_TIME = 1;
		match.MAX_BOT_ENGAGE_TIME = 2;
		try
		{
		ui.FindMatch();
		Assert.True(ui.searchingPanel.activeSelf);
		Assert.False(ui.lobbyPanel.activeSelf);

		// No player answers: after the bot start time a bot fleet is in the lobby.
		Assert.True(RunSeconds(Const.BOT_START_TIME + 5, () => ui.lobbyPanel.activeSelf));
		Assert.False(ui.searchingPanel.activeSelf);
		Assert.Equal(Fleet.Length, match.serverPlayerData.shipsList.Count);
		Assert.InRange(match.clientPlayerData.shipsList.Count, 1, Fleet.Length);
		Assert.All(match.clientPlayerData.shipsList, s => Assert.False(s.shipOwner));

		// Engage: the battle scene loads once the bot has engaged too.
		ui.readyforBattleButton.onClick.AddListener(ui.ReadyForBattleButtonAction_UNET);
		ui.readyforBattleButton.onClick.Invoke();
		Assert.False(ui.readyforBattleButton.interactable);
		Assert.True(RunSeconds(match.MAX_BOT_ENGAGE_TIME + 5, () => MainDriver.Instance().sceneLoading == Const.SCENE.PvP.ToString()));
		}
		finally { Const.BOT_START_TIME = botStartTime; }
	}

	[Fact]
	public void Rift_search_is_refused_while_pvp_is_stopped_or_below_the_pvp_level()
	{
		// (The refusal's alert is a prefab, not written: its Instantiate fails after the gate.)
		Game(stopPvP: 1);
		FleetBattleUIManager ui = BuildLobby();
		Record.Exception(() => ui.FindMatch(false));
		Assert.False(ui.searchingPanel.activeSelf);
		Assert.Null(FBOnlineGameplayHandler.Instance().botStartTimer);

		Game(level: 1);
		ui = BuildLobby();
		Record.Exception(() => ui.FindMatch(false));
		Assert.False(ui.searchingPanel.activeSelf);
		Assert.Null(FBOnlineGameplayHandler.Instance().botStartTimer);
	}

	// ---- J17: the battle scene (GameplayManager, FleetBattleCanvas) ----

	static FBMapManager BuildBattleScene()
	{
		FBMapManager map = null;
		EngineLoop.Batch(() =>
		{
			GameObject canvas = new GameObject("FleetBattleCanvas", typeof(RectTransform), typeof(Canvas), typeof(FleetBattleHudUI));
			foreach (string d in new[] { "SE", "SW", "NE", "NW" })
				Ui(canvas, "DirectionButtonPanel/" + d, typeof(Button));
			Ui(canvas, "Banner/Text", typeof(Text));
			Ui(canvas, "Banner/Image", typeof(Image));
			Ui(canvas, "EndTurnButton", typeof(Button));
			Ui(canvas, "AbortButton", typeof(Button));
			GameObject manager = new GameObject("GameplayManager");
			map = manager.AddComponent<FBMapManager>();
			manager.AddComponent<FBGameplayHandler>();
		});
		EngineLoop.Frame();
		return map;
	}

	[Fact]
	public void An_ability_is_refused_without_its_cost_in_action_points_left()
	{
		Game();
		BuildBattleScene();
		FBShipStateMachine ship = null;
		EngineLoop.Batch(() =>
		{
			GameObject go = new GameObject("o116");
			Child(go, "Anim", typeof(SpriteRenderer));
			ship = go.AddComponent<FBShipStateMachine>();
		});
		Button button = Ui(new GameObject("Abilities"), "o201", typeof(Button)).GetComponent<Button>();
		Ui(button.gameObject, "SelectedState").SetActive(false);
		Ui(button.gameObject, "CoolDownImage", typeof(Image));
		OfficerAbilityData ability = GameInfoController.Instance().GetofficerAbilityDataDict()["o201"];
		ability.actionPoints = 2;

		// Four points a turn, three spent: one left for an ability that costs two.
		ship.SetPlayerMaxStepCount(4);
		ship.SetPlayerStepCount(3);
		FBShipManager.Instance().OfficerAbilityActiveButtonAction("o201", ship, button, ability, "o3001");

		Assert.Equal(3, ship.GetPlayerStepCount());
		Assert.True(button.interactable);
		GameObject banner = GameObject.Find("FleetBattleCanvas").transform.Find("Banner").gameObject;
		Assert.True(banner.activeSelf);
		Assert.Equal(LocalizationManager.Instance.GetText("NO_AP_PVP"), banner.transform.Find("Text").GetComponent<Text>().text);
	}

	// ---- rules ----

	[Fact]
	public void Hard_bots_field_at_least_one_ship_less_than_the_player_and_never_more_than_four()
	{
		Game();
		FBOnlineGameplayHandler.Instance()._botsType = FBOnlineGameplayHandler.BotsType.HARD;
		for (int i = 0; i < 50; i++)
		{
			int count = STGameManager.Instance().getAppropriateShipsforBotsBattle().Count;
			Assert.InRange(count, Fleet.Length - 1, 4);
		}
	}
}
