using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using X_UniTMX;
using X_UniTMX.Utils;
using Xunit;

/// <summary>
/// The fleet battle against bots (job J17) played in the PvP scene through the game's own classes:
/// the map of the pvpMap pack, the ships spawned from the match data, moves, attacks, a ship and an
/// officer ability, the end of the battle and the way back to the star system; and the rules of the
/// turn order and of the end of the game.
/// The scene's objects and the packs' prefabs are not written: the test builds the objects the code
/// looks up (the PvP scene roots as host/SceneRoots.cs makes them, with what the scene holds besides)
/// and hands in the prefab templates (ResourceDatabase for the packs, Resources.StandInPrefabs).
/// </summary>
[Collection("Game")]
public class FleetBattlePlayTests : IDisposable
{
	public void Dispose()
	{
		AssetBundle.StandInPrefabBuilder = null;
		EngineLoop.SceneBuilder = null;
	}

	// ---- the world: a player past the tutorials, the packs' links, the HUD ----

	static Hud Game(params string[] fleet)
	{
		TestWorld.Fresh();
		TestWorld.StartServer();
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		EngineLoop.SceneBuilder = BuildScene;
		// The pvpMap pack's map asset, built from its Tiled map as the pack would hold it.
		AssetBundle.StandInPrefabBuilder = (bundle, asset) =>
		{
			string file = Path.Combine(EngineSettings.DataDir, "maps", "pvp", asset + ".tmx");
			return File.Exists(file) ? EngineLoop.Prefab(asset, go => go.AddComponent<TiledMapComponent>().Initialize(File.ReadAllText(file), asset, Path.GetDirectoryName(file))) : null;
		};
		GameObject driver = new GameObject("MainDriver", typeof(MainDriver), typeof(SessionManager));
		Part(driver, "SkApiHandler", typeof(SKApiHandler));
		Part(driver, "Facebook", typeof(FacebookManager));
		Hud hud = ShipViewTests.NewHud();
		Part(hud.popupMsgGO, "Text", typeof(Text));
		hud.popupMsgGO.AddComponent<Image>();
		hud.gameObject.AddComponent<Canvas>();
		Part(hud.gameObject, "BlackBG", typeof(RectTransform));
		// The notification badges hold their count in a child of the same name.
		foreach (System.Reflection.FieldInfo f in typeof(Hud).GetFields())
			if (f.FieldType == typeof(GameObject) && f.Name.EndsWith("Counter") && f.GetValue(hud) is GameObject badge)
				Part(badge, f.Name, typeof(Text));
		UnityEngine.Object.DontDestroyOnLoad(new GameObject("SoundManager", typeof(SoundManager)));
		GameInfoController.Instance().ReadGameInfo(Path.Combine(EngineSettings.DataDir, "gameinfo.json"));
		SessionManager.Instance().LoadUserSessionFile();
		foreach (string key in new[] { "SHIPVIEWCOMPLETED", "FLEETSETUPCOMPLETED", "SYSCOMPLETED", "AMCOMPLETED", "PVPCOMPLETED" })
			TutorialSessionSavedData.Instance().SaveTutorialData(key, true);
		SessionShipSavedData ships = SessionShipSavedData.Instance();
		ships.currentFlagShipCode = fleet[0];
		foreach (string code in fleet)
		{
			ships.SaveShipPurchased(code, false);
			ships.SaveFleetShipData(code);
			ships.saveShipAssignedOfficers(code, new System.Collections.ArrayList { "o3001" });
		}
		// Level 5, far from the next level (a won battle's experience brings no level-up here).
		hud._currentLevel = 5;
		hud._currentXPTotal = 1000000;
		hud.PVP_RANKPOINTS_REWARD = MVController.Instance().getMasterValueBasedOnKey("rankPointsRewardsValue");
		hud.PVP_RANKPOINTS_PENALTY = MVController.Instance().getMasterValueBasedOnKey("rankPointsPenaltyValue");

		// The packs' links (the Loader scene asks for them at start, once the driver's loaders have started:
		// an answer that is in before the first frame would meet a download manager without its list).
		EngineLoop.Frame();
		bool linked = false;
		MainDriver.Instance()._downloadManager.UpdateAssetbundleLinks(() => linked = true);
		Assert.True(TestWorld.RunUntil(() => linked, 100));
		RegisterPrefabs();
		return hud;
	}

	/// <summary>The match against bots as the rift's lobby leaves it, then the PvP scene up to the first turn.</summary>
	static FBGameplayHandler Battle()
	{
		// The star system's canvas (its sector map's manager is only looked up here).
		new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).AddComponent<PSectorManager>().enabled = false;
		FBOnlineGameplayHandler.Instance().StartBot();
		SceneManager.LoadScene(nameof(Const.SCENE.PvP));
		// The map pack loads, 3.2 s later the ships are spawned and 3 s after that the turns start.
		Assert.True(TestWorld.RunUntil(() => FBGameplayHandler.Instance() != null && FBGameplayHandler.Instance()._currentPlayerGo != null, 600));
		return FBGameplayHandler.Instance();
	}

	static void BuildScene(string scene)
	{
		if (scene != nameof(Const.SCENE.PvP))
			return;
		EngineLoop.Batch(() =>
		{
			// The PvP scene's roots (host/SceneRoots.cs) ...
			GameObject camera = new GameObject("Main Camera", typeof(Camera));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0.5f, -1f, -10f);
			GameObject canvas = new GameObject("FleetBattleCanvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(FleetBattleHudUI));
			foreach (string d in new[] { "SE", "SW", "NE", "NW" })
				Part(canvas, "DirectionButtonPanel/" + d, typeof(RectTransform), typeof(Button));
			GameObject manager = new GameObject("GameplayManager", typeof(FBMapManager));
			new GameObject("ScreenFade").tag = "Fade";

			// ... and what the scene holds besides: the battle's UI and its handler.
			canvas.GetComponent<Canvas>().worldCamera = camera.GetComponent<Camera>();
			Part(canvas, "Banner/Text", typeof(RectTransform), typeof(Text));
			Part(canvas, "Banner/Image", typeof(RectTransform), typeof(Image));
			foreach (string b in new[] { "EndTurnButton", "AbortButton", "ExitButton" })
				Part(canvas, b, typeof(RectTransform), typeof(Button));
			foreach (string p in new[] { "ShipAbilityPanel/Viewport", "OfficerAbilityPanel/Viewport", "AbilityPreviewHolder", "WinScreen", "LooseScreen" })
				Part(canvas, p, typeof(RectTransform));
			foreach (string side in new[] { "PlayerProfile", "OpponentProfile" })
			{
				Part(canvas, side + "/ProfileName", typeof(RectTransform), typeof(Text));
				Part(canvas, side + "/ProfileImage", typeof(RectTransform), typeof(Image));
			}
			canvas.AddComponent<FBUIManager>();
			FBGameplayHandler handler = manager.AddComponent<FBGameplayHandler>();
			handler.shortRangePrefab = new[] { Shot("ShortRangeShot") };
			handler.beamStartPrefab = new[] { EngineLoop.Prefab("BeamStart", null) };
			handler.beamEndPrefab = new[] { EngineLoop.Prefab("BeamEnd", null) };
			handler.beamLineRendererPrefab = new[] { EngineLoop.Prefab("Beam", go => go.AddComponent<LineRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"))) };
			// The skip button ends the turn (its click is set in the scene).
			canvas.transform.Find("EndTurnButton").GetComponent<Button>().onClick.AddListener(() => FBGameplayHandler.Instance().EndTurn());
		});
	}

	// ---- the prefabs the packs and Resources hold ----

	static void RegisterPrefabs()
	{
		ResourceDatabase.Instance().UpdatePrefabDatabase("GameCommon", new[] { EngineLoop.Prefab("LocalizeText", null) });
		ResourceDatabase.Instance().UpdatePrefabDatabase("PVPTemplates", new[]
		{
			Ship(),
			Shot("FBBullet"),
			EngineLoop.Prefab("ActionPoint", go =>
			{
				go.AddComponent<SpriteRenderer>();
				go.AddComponent<Animator>();
				Part(go, "Color", typeof(SpriteRenderer));
			}),
		});
		// A range of one tile around the ship (createRange scales it for longer ranges).
		Resources.StandInPrefabs["Prefabs/PvP/PlayerTileRange_1"] = EngineLoop.Prefab("PlayerTileRange_1", go =>
		{
			PolygonCollider2D range = go.AddComponent<PolygonCollider2D>();
			range.SetPath(0, new[] { new Vector2(-1.5f, 0f), new Vector2(0f, 0.75f), new Vector2(1.5f, 0f), new Vector2(0f, -0.75f) });
			range.isTrigger = true;
		});
		Resources.StandInPrefabs["Prefabs/PvP/ShipAbilityContentElement"] = EngineLoop.Prefab("ShipAbilityContentElement", go => go.AddComponent<RectTransform>());
		Resources.StandInPrefabs["Prefabs/PvP/OfficerAbilityContentElement"] = EngineLoop.Prefab("OfficerAbilityContentElement", go => go.AddComponent<RectTransform>());
		Resources.StandInPrefabs["Prefabs/PvP/ShipAbilityButtonElement"] = AbilityButton("ShipAbilityButtonElement", "AbilityImage");
		Resources.StandInPrefabs["Prefabs/PvP/OfficerAbilityButtonElement"] = AbilityButton("OfficerAbilityButtonElement", "OfficerImage");
		Resources.StandInPrefabs["Prefabs/PvP/AbilitiesPopup"] = EngineLoop.Prefab("AbilitiesPopup", go =>
		{
			go.AddComponent<RectTransform>();
			Part(go, "AbilityText", typeof(RectTransform), typeof(Text));
			Part(go, "AbilityInfo", typeof(RectTransform), typeof(Text));
			Part(go, "EngageButton", typeof(RectTransform), typeof(Image), typeof(Button));
			Part(go, "CancelButton", typeof(RectTransform), typeof(Image), typeof(Button));
		});
	}

	/// <summary>The fleet-battle ship: its state machine, body, bars, selection, effects.</summary>
	static GameObject Ship()
	{
		return EngineLoop.Prefab("FBPlayerShip", go =>
		{
			Part(go, "Anim", typeof(SpriteRenderer), typeof(SortingOrderAutoCalculator));
			Part(go, "Canvas", typeof(RectTransform), typeof(Canvas));
			foreach (string bar in new[] { "Panel", "HP", "SP" })
				Part(go, "Canvas/StatsBg/" + bar, typeof(RectTransform), typeof(Image));
			Part(go, "Canvas/ShipStats", typeof(RectTransform));
			Part(go, "Canvas/DirectionButtonPanel", typeof(RectTransform));
			Part(go, "SelectionSprite1/Selection/Tile", typeof(SpriteRenderer));
			Part(go, "SelectionSprite2/Selection/Tile", typeof(SpriteRenderer));
			GameObject repair = Part(go, "Repair", typeof(Animator));
			Part(repair, "SheildRepair ");
			Part(repair, "HullRepair");
			repair.SetActive(false);
			foreach (string effect in new[] { "Explosion Multiple", "Explosion Die", "Explosion New" })
			{
				GameObject fx = Part(go, effect, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
				fx.GetComponent<ParticleSystemRenderer>().sharedMaterial = new Material(Shader.Find("Mobile/Particles/Additive"));
			}
			go.transform.Find("Explosion Die").gameObject.AddComponent<DestroyByTime>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.15f);
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			go.AddComponent<PVPShip>();
			FBShipStateMachine ship = go.AddComponent<FBShipStateMachine>();
			ship.selectionTileRenderer = Part(go, "SelectionTile", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			// The lists Unity's serializer gives a prefab's public list fields.
			ship._shipAbilityList = new List<ShipAbility>();
			ship._officerAbilityList = new List<OfficerAbility>();
			ship._botShipAbilityList = new List<ShipAbility>();
			ship._botOfficerAbilityList = new List<OfficerAbility>();
			ship._appliedShipAbilityList = new List<ShipAbility>();
			ship._appliedOfficerAbilityList = new List<OfficerAbility>();
			ship._opponentOfficerAbilityList = new List<OfficerAbility>();
			ship.inLR_Players = new List<GameObject>();
			ship.inLR_Enemies = new List<GameObject>();
			ship.inSR_Enemies = new List<GameObject>();
		});
	}

	/// <summary>A shot of a volley: it flies to the target and its trigger tells the hit.</summary>
	static GameObject Shot(string name)
	{
		return EngineLoop.Prefab(name, go =>
		{
			FBBullet bullet = go.AddComponent<FBBullet>();
			bullet.bullet = go.transform;
			CircleCollider2D body = go.AddComponent<CircleCollider2D>();
			body.radius = 0.05f;
			body.isTrigger = true;
			Part(go, "RocketBlue", typeof(SpriteRenderer));
		});
	}

	static GameObject AbilityButton(string name, string image)
	{
		return EngineLoop.Prefab(name, go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Image>();
			go.AddComponent<Button>();
			Part(go, "Text", typeof(RectTransform), typeof(Text));
			Part(go, "AP", typeof(RectTransform), typeof(Text));
			Part(go, image, typeof(RectTransform), typeof(Image));
			Part(go, "SelectedState", typeof(RectTransform)).SetActive(false);
			Part(go, "CoolDownImage", typeof(RectTransform), typeof(Image));
		});
	}

	static GameObject Part(GameObject root, string path, params Type[] components)
	{
		Transform parent = root.transform;
		foreach (string name in path.Split('/'))
		{
			Transform found = parent.Find(name);
			if (found == null)
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(parent, false);
				found = go.transform;
			}
			parent = found;
		}
		foreach (Type c in components)
			if (parent.GetComponent(c) == null) parent.gameObject.AddComponent(c);
		return parent.gameObject;
	}

	// ---- playing ----

	// The game's Timers (attack, explosion, turn) count wall-clock seconds: frames run until the
	// condition holds or the real time is up.
	static bool RunSeconds(float seconds, Func<bool> until)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (DateTime.Now < end)
		{
			if (until()) return true;
			StandInWeb.WaitIdle(20);
			EngineLoop.Frame();
			System.Threading.Thread.Sleep(5);
		}
		return until();
	}

	static FBShipStateMachine Side(FBGameplayHandler handler, FBShipStateMachine.PlayerType type, int n = 0)
	{
		return handler._battleTurnOrderList.FindAll(s => s.GetComponent<FBShipStateMachine>()._type == type)[n].GetComponent<FBShipStateMachine>();
	}

	/// <summary>A tap on the screen where the ship is.</summary>
	static void Tap(FBShipStateMachine ship)
	{
		Input.SetMousePosition(Camera.main.WorldToScreenPoint(ship.transform.position));
		Input.SetMouseButton(0, true);
		EngineLoop.Frame();
		Input.SetMouseButton(0, false);
		EngineLoop.Frame();
	}

	/// <summary>The ship's ability button (ship or officer row), then Engage on its preview.</summary>
	static Button UseAbility(GameObject viewport, FBShipStateMachine ship, string code)
	{
		Button button = viewport.transform.Find(ship._code + "/" + code).GetComponent<Button>();
		button.onClick.Invoke();
		GameObject preview = FBUIManager.Instance().abilityPreviewHolder.Find("AbilityPreview").gameObject;
		preview.transform.Find("EngageButton").GetComponent<Button>().onClick.Invoke();
		EngineLoop.Frame();
		return button;
	}

	static bool Active(FBShipStateMachine ship) => ship.IsCurrentState<FBShipStateActive>();

	// ---- J17: a battle against a bot, to its end and back to the star system ----

	[Fact]
	public void Battle_against_a_bot_with_move_attack_and_abilities_ends_in_a_loss_and_returns_to_the_system()
	{
		Hud hud = Game("o116");
		ShipSessionData saved = SessionShipSavedData.Instance().getShipData("o116");
		saved.usedUpgrades = new System.Collections.ArrayList { "o188" };
		hud._rankPoints = 20;
		FBGameplayHandler handler = Battle();
		FBShipStateMachine player = Side(handler, FBShipStateMachine.PlayerType.PLAYER);
		FBShipStateMachine bot = Side(handler, FBShipStateMachine.PlayerType.BOTS);
		// (What the test world's start left in the log is not the battle's.)
		EngineLoop.LoggedExceptions.Clear();
		Assert.Equal(2, handler._battleTurnOrderList.Count);
		Assert.Same(player.gameObject, handler._currentPlayerGo);
		Assert.Same(FBMapManager.Instance().getNode(2, 5).gameObject, player._currentTile);
		Assert.True(TestWorld.RunUntil(() => Active(player), 10));

		// A move one tile north: one action point.
		GameObject northTile = FBMapManager.Instance().getNode(2, 4).gameObject;
		handler.NorthEast();
		Assert.True(TestWorld.RunUntil(() => player._currentTile == northTile && Active(player), 200));
		Assert.Equal(1, player.GetPlayerStepCount());

		// The ship ability (halves the damage the ship takes while it lasts).
		FBUIManager ui = FBUIManager.Instance();
		Button shipAbility = UseAbility(ui._shipAbilityIconsViewport, player, "o188");
		Assert.Contains(ShipAbility.ABILITY_188, player._shipAbilityList);
		Assert.False(shipAbility.interactable);

		// An attack at long range: two action points, the bot's shield takes the long-range damage.
		Assert.Contains(bot.gameObject, player.inLR_Enemies);
		int botShield = bot.GetShieldPoints();
		Tap(bot);
		Assert.True(player.IsCurrentState<FBShipStateAttack>());
		Assert.Equal(3, player.GetPlayerStepCount());
		Assert.True(RunSeconds(5, () => Active(player)));
		Assert.Equal(botShield - player._shieldDamageLongRange, bot.GetShieldPoints());

		// Skip: the bot's turn. It fires at the player, whose ability halves the damage.
		int playerShield = player.GetShieldPoints();
		ui._canvasObj.transform.Find("EndTurnButton").GetComponent<Button>().onClick.Invoke();
		Assert.Same(bot.gameObject, handler._currentPlayerGo);
		Assert.True(RunSeconds(15, () => handler._currentPlayerGo == player.gameObject && Active(player)));
		Assert.True(player.GetShieldPoints() < playerShield);
		Assert.Equal(0, (playerShield - player.GetShieldPoints()) % (bot._shieldDamageLongRange - bot._shieldDamageLongRange * 50 / 100));
		// The ability lasted one turn; its cooldown runs.
		Assert.DoesNotContain(ShipAbility.ABILITY_188, player._shipAbilityList);

		// The officer ability: the ship rams its target and is lost with it.
		UseAbility(ui._officerAbilityIconsViewport, player, "o201");
		Assert.Contains(OfficerAbility.ABILITY_201, player._officerAbilityList);
		Tap(bot);
		// Lost while it had the turn: it leaves the order and the turn passes to the bot.
		Assert.True(RunSeconds(5, () => player._isDead));
		Assert.DoesNotContain(player.gameObject, handler._battleTurnOrderList);
		Assert.Same(bot.gameObject, handler._currentPlayerGo);
		Assert.True(RunSeconds(10, () => ui.looseScreen.activeSelf));
		Assert.False(ui.winScreen.activeSelf);
		Assert.True(handler.isGameOver);
		Assert.Equal(20 - hud.PVP_RANKPOINTS_PENALTY, hud._rankPoints);

		// The exit button comes up and leads back to the star system.
		Assert.True(TestWorld.RunUntil(() => ui.exitButton.gameObject.activeSelf, 200));
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, string.Join("\n", EngineLoop.LoggedExceptions));
		ui.exitButton.onClick.Invoke();
		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.System), 300));
	}

	// ---- rules ----

	[Fact]
	public void Turns_alternate_between_the_sides_and_a_destroyed_ship_leaves_the_order()
	{
		Game("o116", "o395");
		// A player with a won battle meets bots of medium strength: as many ships as the player.
		SessionCommon.Instance().UpdatePvPBattleData(true);
		FBGameplayHandler handler = Battle();
		List<GameObject> order = handler._battleTurnOrderList;
		Assert.Equal(4, order.Count);
		for (int i = 0; i < order.Count; i++)
			Assert.Equal(i % 2 == 0 ? FBShipStateMachine.PlayerType.PLAYER : FBShipStateMachine.PlayerType.BOTS, order[i].GetComponent<FBShipStateMachine>()._type);

		// The second bot is destroyed while the first player ship has its turn.
		FBShipStateMachine lost = order[3].GetComponent<FBShipStateMachine>();
		GameObject next = order[1];
		lost.reduceHealth(lost.GetHealthPoints());
		Assert.True(TestWorld.RunUntil(() => !order.Contains(lost.gameObject), 10));
		Assert.Equal(3, order.Count);
		Assert.Same(order[0], handler._currentPlayerGo);

		// The turns go round without it.
		var seen = new List<GameObject>();
		for (int i = 0; i < 3; i++)
		{
			handler.EndTurn();
			seen.Add(handler._currentPlayerGo);
			EngineLoop.Frame();
		}
		Assert.Equal(new[] { next, order[2], order[0] }, seen);
	}

	[Fact]
	public void Destroying_the_last_bot_wins_stops_the_turns_and_frees_its_tile()
	{
		Hud hud = Game("o116");
		FBGameplayHandler handler = Battle();
		FBShipStateMachine bot = Side(handler, FBShipStateMachine.PlayerType.BOTS);
		hud._rankPoints = 0;

		FBGameplayHandler.Instance().DestroyShipFromBattel(bot.gameObject);

		FBUIManager ui = FBUIManager.Instance();
		Assert.True(ui.winScreen.activeSelf);
		Assert.False(ui.looseScreen.activeSelf);
		Assert.True(handler.isGameOver);
		Assert.Equal(hud.PVP_RANKPOINTS_REWARD, hud._rankPoints);
		Assert.Equal(Const.WALKABLE, bot._currentTile.tag);
		Assert.False(bot.gameObject.activeSelf);
		handler.EndTurn();
		Assert.Null(handler._currentPlayerGo);
	}
}
