using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using X_UniTMX.Utils;
using Xunit;

/// <summary>
/// Away-mission play (J15) through the game's own start: AMManager.Start on the scene's
/// GameplayManager, the map from the planet bundle, the officers, enemies and interactables of its
/// "Entities" layer placed by PlayerManager / EnemyManager / IOManager, then moves, fights,
/// interactions, the end of the mission and the way back to the System scene. Scenes and prefabs
/// are not written: the test builds the scene's objects and hands in the prefabs the bundles and
/// Resources would give (only the components and named children the code uses).
/// </summary>
public class AwayMissionPlayTests
{
	// ---- world ----

	static object Get(object target, string field)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return f.GetValue(target);
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>
	/// A prefab template named name: the root with the components listed first, then each entry
	/// "a/b : Type, Type" a named child with its components.
	/// </summary>
	static GameObject Template(string name, Type[] root, params string[] children)
	{
		return EngineLoop.Prefab(name, go =>
		{
			foreach (Type type in root) go.AddComponent(type);
			foreach (string entry in children)
			{
				string[] parts = entry.Split(" : ");
				var types = new List<Type>();
				if (parts.Length > 1)
					foreach (string typeName in parts[1].Split(','))
						types.Add(TypeNamed(typeName.Trim()));
				TestWorld.At(go, parts[0], types.ToArray());
			}
		});
	}

	static Type TypeNamed(string name)
	{
		foreach (Assembly a in new[] { typeof(AMManager).Assembly, typeof(GameObject).Assembly })
			foreach (Type t in a.GetTypes())
				if (t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
		throw new ArgumentException("no component " + name);
	}

	/// <summary>A template handed in as the Resources prefab at path.</summary>
	static void Resource(string path, Type[] root, params string[] children)
	{
		Resources.StandInPrefabs[path] = Template(path.Substring(path.LastIndexOf('/') + 1), root, children);
	}

	static readonly Type[] Plain = new Type[0];

	/// <summary>
	/// Stand-in for the away-mission bundle loader: gives what the bundles hold (the prefabs of the
	/// "AMGameAsset" / "CommonGameplayAsset" bundles to the resource database, the map asset of the
	/// planet bundle built from data/maps) and goes on as the real loader does: the callback, then
	/// AMManager.startAMGame.
	/// </summary>
	class MapBundles : AwayMissionAssetBundle
	{
		public static GameObject[] Elements;

		public override void LoadAssetBundle(Dictionary<int, object> paramDict, Action callback = null)
		{
			ResourceDatabase.Instance().UpdatePrefabDatabase("AwayMissionElementsPrefab", Elements);
			// The officers' packs, which the real loader has the officer loader fetch (nothing in them is used).
			Set(MainDriver.Instance().officerAssetDownloader, "officerBundleList", new List<AssetBundle>());
			AMManager.Instance().currentAMMapObject = (GameObject)Instantiate(SceneRoots.MapPrefab(paramDict[0].ToString(), paramDict[1].ToString()));
			callback?.Invoke();
			AMManager.Instance().startAMGame();
		}
	}

	/// <summary>
	/// The game as the Loader scene leaves it, two officers assigned to the mission on planet o401
	/// (map o501), then the AwayMission scene: its GameplayManager, CombatCanvas and player HUD.
	/// Runs AMManager.Start and the frames until the officers have beamed in and it is the first
	/// officer's turn.
	/// </summary>
	static AMManager Mission()
	{
		Hud hud = ShipViewTests.Game();
		UnityEngine.Object.DontDestroyOnLoad(hud.gameObject);
		TestWorld.At(hud.gameObject, "InGameAlerts", typeof(Image), typeof(PopUp));
		ResourceDatabase.Instance().UpdatePrefabDatabase("GameCommon", new[] { EngineLoop.Prefab("LocalizeText", null), Template("SoundManager", new[] { typeof(SoundManager) }) });
		// The fog sheet: a sprite per boundary shape, named by number.
		var fog = new Sprite[32];
		for (int i = 0; i < fog.Length; i++) fog[i] = Sprite.Placeholder(i.ToString());
		ResourceDatabase.Instance().UpdateSpriteArrayDatabase("FoWTiles", fog);

		// The session keeper that the Loader scene puts on MainDriver, uploading to the server;
		// the boot of the Loader scene is over.
		EngineLoop.Frame();
		MainDriver.Instance().StopAllCoroutines();
		TestWorld.StartServer();
		MainDriver.Instance().gameObject.AddComponent<SessionManager>();
		// The asset list the boot fetched (the way back to the System scene loads its packs).
		MainDriver.Instance()._downloadManager.UpdateAssetbundleLinks();
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance()._downloadManager.BundleLinkListCount > 0, 100));
		TestWorld.At(MainDriver.Instance().gameObject, "Facebook", typeof(FacebookManager));
		// The loading screen of the Loader scene, kept across scenes.
		GameObject loading = new GameObject("LoadingCanvas");
		UnityEngine.Object.DontDestroyOnLoad(loading);
		TestWorld.At(loading, "Panel", typeof(Fade));
		loading.AddComponent<TweenAnimationManager>();
		TestWorld.At(loading, "Panel/Hint", typeof(Text));
		MainDriver.Instance().LoadingGO = loading;
		foreach (string button in new[] { "CommandBtn", "PowerBtn", "ResearchBtn", "DilithiumBtn" })
		{
			TestWorld.At(hud.gameObject, "HudPanel/ResourcePanel/" + button, typeof(Animator));
			TestWorld.At(hud.gameObject, "HudPanel/ResourcePanel/" + button + "/Fill");
			TestWorld.At(hud.gameObject, "HudPanel/ResourcePanel/" + button + "/Fill ");
		}
		// Where the flying resource icons land, beside each resource bar.
		foreach (Component bar in new Component[] { hud._commandBar, hud._researchBar, hud._powerBar })
			TestWorld.At(bar.transform.parent.gameObject, "flysourcedestinationObj");
		TestWorld.At(hud._commandBar.transform.parent.gameObject, "cmd", typeof(Animator));
		TestWorld.At(hud._researchBar.transform.parent.gameObject, "rsh", typeof(Animator));
		TestWorld.At(hud._powerBar.transform.parent.gameObject, "pwr", typeof(Animator));
		hud.gameObject.AddComponent<Canvas>();
		TestWorld.At(hud.gameObject, "BlackBG", typeof(Image));
		// The HUD's objective counter and message strip.
		TestWorld.At(hud.objectiveCounter, "QuestCounter", typeof(Text));
		TestWorld.At(hud.popupMsgGO, "Text", typeof(Text));
		if (hud.popupMsgGO.GetComponent<Image>() == null) hud.popupMsgGO.AddComponent<Image>();
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_AM_COMPLETED, true);
		TutorialSessionSavedData.Instance().SaveTutorialData("AMINTRODONE", true);
		TutorialSessionSavedData.Instance().SaveTutorialData("NOOFTUTMAPFINISHED", 2);
		foreach (string officer in new[] { "o3001", "o3002" })
		{
			SessionOfficerSavedData.Instance().SaveOfficerPurchased(officer);
			SessionCommon.Instance().UpdateAMAssignedOfficer(officer, MISSION_OFFICER.ADD);
		}
		PlanetSessionSavedData planets = PlanetSessionSavedData.Instance();
		planets.SavePlanetData("o401");
		PlanetSessionData planet = planets.getPlanetData("o401");
		planet.currentActiveMission = "o501";
		planets.UpdatePlanetData(planet);
		GlobalVariable.Instance.planetCodeSelected = "o401";
		HandInPrefabs();
		MainDriver.Instance().amMapAssetDownloader = MainDriver.Instance().gameObject.AddComponent<MapBundles>();

		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		UnityEngine.SceneManagement.SceneManager.LoadScene(nameof(Const.SCENE.AwayMission));
		EngineLoop.Frame();
		SoundManager.Instance();
		EngineLoop.LoggedExceptions.Clear();
		GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraFollowPlayer));
		camera.tag = "MainCamera";
		new GameObject("ScreenFade").tag = "Fade";

		// The combat canvas: direction buttons, attack and end-turn buttons, banner, player HUD.
		GameObject canvas = new GameObject("CombatCanvas");
		canvas.SetActive(false);
		foreach (string dir in new[] { "SE", "SW", "NE", "NW" })
			TestWorld.At(canvas, "DirectionButtonPanel/" + dir, typeof(Image), typeof(Button));
		TestWorld.At(canvas, "AttackHUD/Attack", typeof(Image), typeof(Button), typeof(Animator));
		TestWorld.At(canvas, "AttackHUD/EndTurnButton", typeof(Image), typeof(Button));
		TestWorld.At(canvas, "Banner/Text", typeof(Text));
		TestWorld.At(canvas, "PopUpMsg", typeof(Image));
		TestWorld.At(canvas, "PopUpMsg/Text", typeof(Text));
		TestWorld.At(canvas, "Banner/Image", typeof(Image));
		ShipViewTests.Fill(canvas.AddComponent<HUDUI>());
		GameObject info = TestWorld.At(canvas, "PlayerInfoHudPanel");
		info.SetActive(false);
		AwayMissionPlayerInfoHud playerHud = info.AddComponent<AwayMissionPlayerInfoHud>();
		playerHud.playerInfoHolder = TestWorld.At(info, "PlayerInfoHolder", typeof(Animator)).transform;
		playerHud.player = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject p = playerHud.player[i] = TestWorld.At(info, "P" + i, typeof(Image), typeof(Button));
			TestWorld.At(p, "StepCount/maxCount", typeof(Text));
			TestWorld.At(p, "StepCount/stepCount", typeof(Text));
			foreach (string value in new[] { "HP", "AP", "Combat", "Science", "Diplomacy", "Engineering" })
				TestWorld.At(p, "PlayerInfo/" + value + "/value", typeof(Text));
			TestWorld.At(p, "name", typeof(Text));
			TestWorld.At(p, "Face", typeof(Image));
			TestWorld.At(p, "DisabledLayer");
		}

		GameObject gm = new GameObject("GameplayManager");
		gm.SetActive(false);
		AMManager am = gm.AddComponent<AMManager>();
		ShipViewTests.Fill(am);
		am.amPhaserAnimHandler = gm.AddComponent<AMPhaserAnimationHandler>();
		// What the code makes itself, not the scene.
		am.currentAMMapObject = null;
		am.rangePrefab = null;
		am.fowLayerRootObject = null;
		am._combatCanvasGO = null;
		Set(am, "_turnText", null);
		Set(am, "banner", null);
		am.objectiveIcon.sprites = new Sprite[] { Sprite.Placeholder("objective") };
		// The four move arrows and the selection ring around the officer whose turn it is.
		TestWorld.At(am.directionArrowObj, "Selection/S1", typeof(SpriteRenderer));
		for (int i = 0; i < 4; i++)
		{
			am.playerDirectionalArrows[i] = TestWorld.At(am.directionArrowObj, "Arrow" + i, typeof(SpriteRenderer), typeof(Animator));
			am.directionAnimator[i] = am.playerDirectionalArrows[i].GetComponent<Animator>();
		}

		info.SetActive(true);
		canvas.SetActive(true);
		gm.SetActive(true);
		if (!Run(() => PlayerManager.Instance().currentPlayerGO != null
			&& PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().IsCurrentState<PlayerStateIdle>()))
			throw new Exception("the mission did not start: " + Logged());
		return am;
	}

	/// <summary>
	/// Runs frames until cond holds, at most seconds of the game's clock. The game's turn timers
	/// (beam-in, interactions) count the wall clock, so the frames keep pace with it.
	/// </summary>
	static bool Run(Func<bool> cond, float seconds = 6f)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			if (cond()) return true;
			EngineLoop.Frame();
			if (Time.time > clock.Elapsed.TotalSeconds + 0.1) System.Threading.Thread.Sleep(10);
		}
		return cond();
	}

	/// <summary>The exceptions the frames logged, each kind once.</summary>
	static string Logged()
	{
		var seen = new HashSet<string>();
		var text = new System.Text.StringBuilder();
		foreach (Exception e in EngineLoop.LoggedExceptions)
			if (seen.Add(e.GetType().Name + e.StackTrace))
				text.Append("\n----\n").Append(e.GetType().Name).Append(": ").Append(e.Message).Append('\n').Append(string.Join("\n", e.StackTrace.Split('\n'), 0, Math.Min(4, e.StackTrace.Split('\n').Length)));
		return text.ToString();
	}

	/// <summary>The prefabs of the bundles and of Resources that the mission instantiates.</summary>
	static void HandInPrefabs()
	{
		Resource("Prefabs/AwayMission/ObjectivesPanel", Plain, "Scroll View/Viewport/Content", "PopupBG/Story/Mission Brief : Text", "PopupBG/Story/Scroll View/Viewport/Content/Text : Text");
		Resource("Prefabs/AwayMission/ObjectivesContent", Plain, "DescFrame/Desctxt : Text", "DescFrame/ProgressInfotxt : Text", "DescFrame/ProgressFame/Progresstxt : Text",
			"DescFrame/ProgressFame/Fill : Image", "ThumbFrame/ThumbImage : Image", "select/done : Image");
		// The range of one tile around a character: a diamond over the tile and its four
		// neighbours (the code scales its path for longer ranges).
		Resources.StandInPrefabs["Prefabs/PvP/PlayerTileRange_1"] = EngineLoop.Prefab("PlayerTileRange_1", go =>
		{
			PolygonCollider2D area = go.AddComponent<PolygonCollider2D>();
			area.points = new[] { new Vector2(0, -0.625f), new Vector2(-1.25f, 0), new Vector2(0, 0.625f), new Vector2(1.25f, 0) };
			area.isTrigger = true;
		});
		Resource("Prefabs/AwayMission/AMRange", new[] { typeof(SpriteRenderer) });
		Resource("Prefabs/AwayMission/tile_platform", new[] { typeof(SpriteRenderer) });
		Resource("Prefabs/AwayMission/BattleParticleSystem", Plain);
		// The alert with continue and close (the beam-out question): a shade, then the panel.
		foreach (string alert in new[] { "AlertWithOneButton_New", "AlertWithThreeButtons_New" })
			Resource("Prefabs/Common/" + alert, new[] { typeof(RectTransform) }, "Shade", "Panel/titleText : Text", "Panel/descText : Text",
				"Panel/Button1 : Image, Button, Animator", "Panel/Button1/Text : Text", "Panel/Button2 : Image, Button, Animator", "Panel/Button2/Text : Text",
				"Panel/Button3 : Image, Button, Animator", "Panel/Button3/Text : Text");
		// The result screen: title, the rewards, the double-reward video and the exit.
		Resources.StandInPrefabs["Prefabs/AwayMission/WinLoosePopUp"] = EngineLoop.Prefab("WinLoosePopUp", go =>
		{
			go.AddComponent<RectTransform>();
			TestWorld.At(go, "Shade");
			foreach (string path in new[] { "PopUpBG/DoubleFrame/videoButton/Text", "PopUpBG/DoubleFrame/DoubleRewardsText", "PopUpBG/DoubleFrame/Title",
				"PopUpBG/DoubleFrame/Continue/Text", "PopUpBG/DoubleFrame/BeamOut/Text", "PopUpBG/DoubleFrame/Scroll View/Viewport/Content/MissionCompletionText" })
				TestWorld.At(go, path, typeof(Text));
			TestWorld.At(go, "PopUpBG/DoubleFrame/videoButton", typeof(Image), typeof(Button));
			WinLoosePopUp result = go.AddComponent<WinLoosePopUp>();
			ShipViewTests.Fill(result);
			TestWorld.At(result.healButton, "Image/Cost", typeof(Text));
			result.healButton.AddComponent<Button>();
			TestWorld.At(result.officerGO, "OfficerImage", typeof(Image));
			TestWorld.At(result.injuredOfficerGO, "OfficerImage", typeof(Image));
		});
		// The choice of action on an interactable: two panels with their chance, cost and button.
		var panels = new List<string> { "Shade", "Panel/InteractiveItem/Title : Text", "Panel/InteractiveItem/TopDesc : Text", "Panel/InteractiveItem/Image : Image", "Panel/Close : Button" };
		foreach (string side in new[] { "Panel/SubPanel_1/", "Panel/SubPanel_2/" })
			panels.AddRange(new[] { side + "SuccessChance : Text", side + "InitiateButton : Image, Button", side + "InitiateButton/text : Text", side + "Desc : Text",
				side + "SubPanelTitle : Image", side + "SubPanelTitle/Heading : Text", side + "Cost/Scroll View/Viewport/Content" });
		foreach (string choice in new[] { "InitiatePanel Single", "InitiatePanel New" })
			Resource("Prefabs/Loader/" + choice, new[] { typeof(RectTransform) }, panels.ToArray());
		Resource("Prefabs/Common/ActionPointUI", new[] { typeof(Image) });
		// The officer found behind a cloak: name, skills and picture, ok and close.
		Resources.StandInPrefabs["Prefabs/AwayMission/OfficerFound"] = EngineLoop.Prefab("OfficerFound", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Image>();
			TestWorld.At(go, "Shade");
			foreach (string text in new[] { "Panel/titleText", "Panel/descText", "Panel/OfficerName" })
				TestWorld.At(go, text, typeof(Text));
			foreach (string skill in new[] { "Combat", "Science", "Diplomacy", "Engineering" })
			{
				TestWorld.At(go, "Panel/SkillsPanel/" + skill + "/Text", typeof(Text));
				TestWorld.At(go, "Panel/SkillsPanel/" + skill + "/Add", typeof(Text));
			}
			TestWorld.At(go, "Panel/Character/Body", typeof(Image));
			TestWorld.At(go, "Panel/Character/Head", typeof(Image));
			ShipViewTests.Fill(go.AddComponent<OfficerPopUp>());
		});
		// The offer to revive a fallen officer (dilithium, video) or let it go.
		Resource("Prefabs/AwayMission/RevivePopUp", new[] { typeof(RectTransform) }, "Panel/Timer : Text", "Panel/OfficerName : Text", "Panel/VideoAdDescription : Text",
			"Panel/OfficerImage/body : Image", "Panel/OfficerImage/head : Image", "Panel/Button1 : Button", "Panel/Button1/Cost/Text : Text",
			"Panel/Button2 : Button", "Panel/Button3 : Button");
		// The resource icon that flies to the HUD when a pick-up is collected.
		foreach (string icon in new[] { "ResourceFlyCommand", "ResourceFlyResearch", "ResourceFlyPower", "ResourceFlyDilithium" })
			Resource("Prefabs/Common/" + icon, new[] { typeof(SpriteRenderer) });
		Resource("Prefabs/AwayMission/BattleParticleSystem_Enemy", new[] { typeof(ParticleSystem) });
		// The officer's phaser beam: the line, its start and end sparks, and the clip's event receiver.
		Resources.StandInPrefabs["Prefabs/AwayMission/PhaserBeam"] = EngineLoop.Prefab("PhaserBeam", go =>
		{
			go.AddComponent<AnimationEvent>();
			TestWorld.At(go, "LaserBeam", typeof(LineRenderer));
			PhaserProperty beam = go.AddComponent<PhaserProperty>();
			beam.playerSidePhaserPositions = new[] { Vector3.zero, new Vector3(2, 0, 0) };
			beam.enemySidePhaserPositions = new[] { new Vector3(2, 0, 0), Vector3.zero };
			beam.phaserSpeed = 10;
			beam.phaserStartParticle = new ParticleEffectsData { particleEffect = TestWorld.At(go, "Start", typeof(ParticleSystemRenderer)) };
			beam.phaserEndParticle = new ParticleEffectsData { particleEffect = TestWorld.At(go, "End", typeof(ParticleSystemRenderer)) };
		});
		// The tile ranges around an interactable: a trigger over the tiles within range, one tile
		// sprite a child.
		for (int range = 0; range <= 2; range++)
		{
			float r = range + 0.5f;
			Resources.StandInPrefabs["Prefabs/AwayMission/InteractableTileRange_" + range] = EngineLoop.Prefab("InteractableTileRange_" + range, go =>
			{
				PolygonCollider2D area = go.AddComponent<PolygonCollider2D>();
				area.points = new[] { new Vector2(0, -r / 2), new Vector2(-r, 0), new Vector2(0, r / 2), new Vector2(r, 0) };
				area.isTrigger = true;
				TestWorld.At(go, "tile", typeof(SpriteRenderer));
			});
		}

		var elements = new List<GameObject>();
		// The officer of the mission (PlayerManager takes the ship-view character's name).
		elements.Add(EngineLoop.Prefab("SVPlayer_officer_multi", go =>
		{
			foreach (string part in new[] { "MaleOfficer_Body", "MaleOfficer_Head" })
				TestWorld.At(go, part, typeof(SpriteRenderer), typeof(Animator), typeof(SkinController), typeof(SortingOrderAutoCalculator));
			TestWorld.At(go, "MaleOfficer_Body/firePoint");
			TestWorld.At(go, "healthbarbg/healthbarfg", typeof(SpriteRenderer));
			TestWorld.At(go, "healthbarbg", typeof(SpriteRenderer));
			PlayerStateMachine psm = go.AddComponent<PlayerStateMachine>();
			psm.anim_body = go.transform.Find("MaleOfficer_Body").GetComponent<Animator>();
			psm.anim_head = go.transform.Find("MaleOfficer_Head").GetComponent<Animator>();
			foreach (string effect in new[] { "hitEffect", "beamOutEffect", "speechBubbleEffect", "bodyOutline", "headOutline" })
				Set(psm, effect, TestWorld.At(go, effect, typeof(SpriteRenderer), typeof(Animator)));
			ShipViewTests.Fill(psm);
			psm.playerCurrentTile = psm.healthBarGO = null;
			psm._healthBar = null;
			psm._amManagerInstance = null;
			go.tag = "Player";
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
			go.AddComponent<CircleCollider2D>().radius = 0.1f;
			TestWorld.At(go, "PlayerTileRange_2", typeof(PolygonCollider2D));
			go.AddComponent<Rigidbody2D>();
			// What the officer sees: enemies and interactables within its sight range (3 tiles).
			GameObject sight = TestWorld.At(go, "SightRange", typeof(PlayerSightRange));
			PolygonCollider2D area = sight.AddComponent<PolygonCollider2D>();
			area.points = new[] { new Vector2(0, -1.75f), new Vector2(-3.5f, 0), new Vector2(0, 1.75f), new Vector2(3.5f, 0) };
			area.isTrigger = true;
		}));
		elements.Add(Template("speechBubble", Plain));
		elements.Add(Template("CrossHair", new[] { typeof(SpriteRenderer), typeof(Animator) }));
		elements.Add(Template("ActionPoint", new[] { typeof(SpriteRenderer), typeof(Animator) }));
		// The Klingon of the map (o1001): its animator, the tile under it, health and step bars.
		elements.Add(EngineLoop.Prefab("o1001", go =>
		{
			go.tag = "Enemy";
			go.layer = LayerMask.NameToLayer("Enemy");
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<SortingOrderAutoCalculator>();
			TestWorld.At(go, "healthbarfg", typeof(SpriteRenderer));
			TestWorld.At(go, "healthbarbg", typeof(SpriteRenderer));
			TestWorld.At(go, "ProgressBar/ActionPtsBar");
			TestWorld.At(go, "ProgressBar/ActionPtsBarBg", typeof(SpriteRenderer));
			TestWorld.At(go, "Collision", typeof(CircleCollider2D));
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
			EnemyStateMachine esm = go.AddComponent<EnemyStateMachine>();
			esm.anim = TestWorld.At(go, "body", typeof(SpriteRenderer), typeof(Animator)).GetComponent<Animator>();
			esm.tilesAnimator = TestWorld.At(go, "tile", typeof(SpriteRenderer), typeof(Animator)).GetComponent<Animator>();
			esm.enemySelection = TestWorld.At(go, "selection", typeof(SpriteRenderer));
			ShipViewTests.Fill(esm);
			esm._healthBar = null;
			esm._actionPtBarGO = esm.tileRangeObj = esm.sightRangeObj = esm.popupAction = esm.enemyCurrentTile = esm._battleEffectPS = null;
		}));
		// The interactables of the map: alien device (o1002), blockage (o1003), transponder
		// (o1004), cloaked stranger (o1005), dilithium outcrop (o1006): the machine with its
		// animator, the picture and the order badge.
		var machines = new Dictionary<string, Type> { { "o1002", typeof(AlienDeviceStateMachine) }, { "o1003", typeof(BlockageStateMachine) },
			{ "o1004", typeof(AlienTransponderStateMachine) }, { "o1005", typeof(CloakedStateMachine) }, { "o1006", typeof(DilithiumOutcropStateMachine) } };
		foreach (var io in machines)
			elements.Add(EngineLoop.Prefab("IO_" + io.Key, go =>
			{
				Set(go.AddComponent(io.Value), "anim", go.AddComponent<Animator>());
				TestWorld.At(go, "renderImage", typeof(SpriteRenderer));
				TestWorld.At(go, "orderNumber/Canvas/orderText", typeof(Text));
				TestWorld.At(go, "orderNumber/Canvas", typeof(Canvas));
				TestWorld.At(go, "orderNumber", typeof(SpriteRenderer));
				// The stranger's reveal clip tells of its end (CloakedOfficerActiveAnimationEnded).
				if (io.Key == "o1005") TestWorld.At(go, "body", typeof(SpriteRenderer), typeof(AnimationEvent));
				// The rubble an outcrop leaves when mined.
				if (io.Key == "o1006") TestWorld.At(go, "renderImage/pile-of-rubble", typeof(SpriteRenderer));
			}));
		// The command pick-up: its sprite, and the trigger that collects it.
		elements.Add(EngineLoop.Prefab("CollectibleCommand", go =>
		{
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<CollectibleStateMachine>();
			GameObject trigger = TestWorld.At(go, "trigger", typeof(TriggerCollectible));
			// Where an officer standing on the tile stands.
			trigger.transform.localPosition = new Vector3(0, 0.25f, 0);
			BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
			box.size = new Vector2(0.2f, 0.2f);
			box.isTrigger = true;
		}));
		// The spike floor hazard (o961): the trigger on its tile tells the machine who steps on it.
		elements.Add(EngineLoop.Prefab("o961", go =>
		{
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Animator>();
			FloorHazardStateMachine hazard = go.AddComponent<FloorHazardStateMachine>();
			GameObject trigger = TestWorld.At(go, "trigger", typeof(FloorHazardTriggerScript));
			trigger.GetComponent<FloorHazardTriggerScript>().fHStateMachine = hazard;
			BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
			box.size = new Vector2(0.2f, 0.2f);
			box.isTrigger = true;
		}));
		// An alien's shot: the clip that flies to the target fires EnemyPhaserAttackAnim.
		elements.Add(Template("BulletAnimation", new[] { typeof(SpriteRenderer), typeof(Animator), typeof(AnimationEvent) }));
		// The bulb over an interactable or alien that opens its action popup when tapped.
		elements.Add(EngineLoop.Prefab("popupAction", go =>
		{
			go.layer = LayerMask.NameToLayer("Player");
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
		}));
		MapBundles.Elements = elements.ToArray();
	}

	// ---- moving ----

	static PlayerStateMachine Current()
	{
		return PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
	}

	static string TileOf(PlayerStateMachine psm)
	{
		PathNode node = psm.playerCurrentTile.GetComponent<PathNode>();
		return node._row + "," + node._col;
	}

	/// <summary>Presses a direction button and lets the officer walk the tile.</summary>
	static void Press(Action button)
	{
		button();
		Assert.True(Run(() => Current().IsCurrentState<PlayerStateIdle>()), Logged());
	}

	[Fact]
	public void Officer_walks_by_the_direction_buttons_and_spends_a_step_a_tile()
	{
		Mission();
		PlayerStateMachine psm = Current();
		HUDUI hud = HUDUI.Instance();
		// The first officer beams in on [2, 2], the second beside it on [3, 2].
		Assert.Equal("2,2", TileOf(psm));
		Assert.Equal(0, psm.GetPlayerStepCount());

		Press(hud.SouthWest);
		Press(hud.SouthWest);
		Assert.Equal("2,4", TileOf(psm));
		Assert.Equal(2, psm.GetPlayerStepCount());
		Text steps = AwayMissionPlayerInfoHud.Instance().player[0].transform.Find("StepCount/stepCount").GetComponent<Text>();
		Assert.Equal("2", steps.text);
		// The tile left is free again; the one stood on is not.
		Assert.Equal(Const.WALKABLE, AMManager.Instance().getNode(2, 2).tag);
		Assert.Equal(Const.NONWALKABLE, psm.playerCurrentTile.tag);

		// Back north-east twice and into the other officer: that tile is taken, nothing moves.
		Press(hud.NorthEast);
		Press(hud.NorthEast);
		Press(hud.SouthEast);
		Assert.Equal("2,2", TileOf(psm));
		Assert.Equal(4, psm.GetPlayerStepCount());
	}

	// ---- fighting ----

	static string StateOf(Framework.StateMachine.MachineBehaviour m)
	{
		return Get(m, "currentState")?.GetType().Name;
	}

	/// <summary>Taps the screen where the object is, as a finger would.</summary>
	static void Tap(GameObject target)
	{
		Input.SetMousePosition(Camera.main.WorldToScreenPoint(target.transform.position));
		Input.SetMouseButton(0, true);
		EngineLoop.Frame();
		Input.SetMouseButton(0, false);
		EngineLoop.Frame();
	}

	/// <summary>
	/// The officer's shot in the attack close-up: the events of the animation clips, which the
	/// engine would fire: the officer's fire frame (AttackAnim), then the beam's end
	/// (OnPhaserBeamAttackComplete).
	/// </summary>
	static void Shoot(PlayerStateMachine psm)
	{
		Assert.True(Run(() => psm.IsCurrentState<PlayerStateAttack>() && psm.waitForAttack), Logged());
		psm.AttackAnim();
		PlayerManager.Instance()._phaserObj.GetComponent<AnimationEvent>().OnPhaserBeamAttackComplete();
	}

	/// <summary>
	/// Runs an enemy's turn until an officer's turn starts; each shot lands when its clip's event
	/// (EnemyPhaserAttackAnim) fires, as the engine would fire it.
	/// </summary>
	static void EnemyTurn()
	{
		GameObject shot = null;
		Assert.True(Run(() =>
		{
			GameObject bullet = EnemyManager.Instance()._bulletAnim;
			if (bullet != null && bullet != shot)
			{
				shot = bullet;
				bullet.GetComponent<AnimationEvent>().EnemyPhaserAttackAnim();
			}
			return AMManager.Instance().isplayerChance && !PlayerManager.Instance().isAttackAnimRunning()
				&& AMManager.Instance().amsm.IsCurrentState<AMStateIdle>();
		}, 20), Logged());
	}

	/// <summary>
	/// The fight of the map: the first officer closes in and shoots, the Klingon shoots back on
	/// its turn, the second officer shoots it dead. Returns the Klingon.
	/// </summary>
	static EnemyStateMachine DefeatKlingon()
	{
		EnemyStateMachine klingon = EnemyManager.Instance()._enemyList[0].GetComponent<EnemyStateMachine>();
		PlayerStateMachine first = Current();
		PlayerStateMachine second = PlayerManager.Instance()._playerList[1].GetComponent<PlayerStateMachine>();
		Press(HUDUI.Instance().SouthWest);
		Press(HUDUI.Instance().SouthEast);
		HUDUI.Instance().playerAttack();
		Tap(klingon.gameObject);
		Shoot(first);
		EnemyTurn();
		HUDUI.Instance().playerAttack();
		Tap(klingon.gameObject);
		Shoot(second);
		Assert.True(Run(() => !klingon.gameObject.activeSelf && AMManager.Instance().amsm.IsCurrentState<AMStateIdle>(), 15), Logged());
		return klingon;
	}

	[Fact]
	public void Officers_shoot_the_klingon_in_attack_mode_until_it_dies()
	{
		AMManager am = Mission();
		EnemyStateMachine klingon = EnemyManager.Instance()._enemyList[0].GetComponent<EnemyStateMachine>();
		PlayerStateMachine first = Current();
		PlayerStateMachine second = PlayerManager.Instance()._playerList[1].GetComponent<PlayerStateMachine>();
		Assert.Equal(20, klingon._health);

		// Two tiles towards it: the officer stands within its sight (two tiles) and the Klingon
		// joins the turns.
		Press(HUDUI.Instance().SouthWest);
		Press(HUDUI.Instance().SouthEast);
		Assert.Contains(klingon, first.inRangeEnemies);
		Assert.Contains(klingon.gameObject, am._combatCharsList);
		Assert.True(am.attackBtn.interactable);
		HUDUI.Instance().playerAttack();
		Assert.True(am.amsm.IsCurrentState<AMStateAttack>());
		// Attack mode: the Klingon is marked as a target and the officer cannot walk.
		Assert.True(klingon.transform.Find("targetIcon").gameObject.activeSelf);
		Assert.False(GameObject.Find("CombatCanvas/DirectionButtonPanel/NE").GetComponent<Button>().interactable);
		Tap(klingon.gameObject);
		Shoot(first);
		// 12 phaser points (5 + combat 10, at 80 %), give or take one.
		Assert.Contains(klingon._health, new[] { 7, 9 });
		Assert.Equal(4, first.GetPlayerStepCount());

		// The officer's steps are spent: the Klingon, seen now, acts right after the officer and
		// shoots back.
		int health = first.GetHealthPoints() + second.GetHealthPoints();
		EnemyTurn();
		Assert.True(first.GetHealthPoints() + second.GetHealthPoints() < health);
		Assert.Same(second.gameObject, PlayerManager.Instance().currentPlayerGO);

		// The second officer finishes it from where it stands.
		Assert.Contains(klingon, second.inRangeEnemies);
		HUDUI.Instance().playerAttack();
		Tap(klingon.gameObject);
		Shoot(second);
		Assert.Equal(0, klingon._health);
		Assert.True(Run(() => klingon.IsCurrentState<EnemyStateDie>()), Logged());
		Assert.False(klingon.IsEnemyAlive());
		Assert.Equal(Const.WALKABLE, klingon.enemyCurrentTile.tag);
		// Once the close-up is over the body is taken away and the defeat counted.
		Assert.True(Run(() => !klingon.gameObject.activeSelf, 15), Logged());
		Assert.Equal(1, EnemyManager.Instance().klingonDefeatCount);
		Assert.True(AMObjective.Instance().IsObjectiveCompleted(AMObjective.OBJECTIVES.DEFEATALIENS, EnemyStateMachine.RaceType.Klingon));
	}

	// ---- the end of the mission ----

	[Fact]
	public void Defeating_the_klingon_and_collecting_the_command_wins_rewards_and_beams_back_to_the_system()
	{
		AMManager am = Mission();
		DefeatKlingon();
		PlayerStateMachine second = Current();
		Assert.Equal(2, second.GetPlayerStepCount());
		Assert.False(AMObjective.Instance().isAllObjectivesComplete());

		// Two tiles south-east lies the command pick-up: collected, the last objective is done.
		Press(HUDUI.Instance().SouthEast);
		Press(HUDUI.Instance().SouthEast);
		Assert.Equal(20, am.commandColletedInAMBattle);
		Assert.True(Run(() => AMObjective.Instance().isAllObjectivesComplete()), Logged());

		// The beam-out question comes up; continuing shows the result screen with the rewards.
		Assert.True(Run(() => PopUp.IsPopupExists()), Logged());
		PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>().onClick.Invoke();
		Assert.True(am.amsm.IsCurrentState<AMStateMissionSuccess>(), PopUp.Instance()._popupObject?.name + " " + am.showWinLoosePopup + am.isRewardsPopupShown + StateOf(am.amsm) + Logged());
		WinLoosePopUp result = UnityEngine.Object.FindObjectOfType<WinLoosePopUp>();
		Assert.Equal("+20", result.commandTxt.text);
		int points = int.Parse(result.pointsTxt.text.Substring(1));
		Assert.True(points > 0);
		int xp = Hud.Instance()._currentXP;

		// Beaming out: the XP is granted, the officers beam out and the System scene loads.
		result.OnClickExit();
		Assert.True(Run(() => am == null, 10), Logged());
		Assert.Equal(xp + points, Hud.Instance()._currentXP);
		Assert.True(Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == nameof(Const.SCENE.System), 10), Logged());
	}

	[Fact]
	public void Losing_every_officer_fails_the_mission_and_beams_back_to_the_system()
	{
		AMManager am = Mission();
		foreach (GameObject officer in PlayerManager.Instance()._playerList.ToArray())
		{
			// Shot down (the enemy's shot takes the health the same way).
			PlayerStateMachine psm = officer.GetComponent<PlayerStateMachine>();
			psm.reduceHealth(psm.GetHealthPoints());
			Assert.True(Run(() => psm.IsCurrentState<PlayerStateRevive>()), Logged());
			// Not revived: the offer is closed.
			GameObject offer = PopUp.Instance().transform.Find("RevivePopUp(Clone)").gameObject;
			offer.transform.Find("Panel/Button2").GetComponent<Button>().onClick.Invoke();
			Assert.True(Run(() => !psm.IsPlayerAlive() && !psm.IsCurrentState<PlayerStateRevive>()), Logged());
		}

		Assert.True(Run(() => am.amsm.IsCurrentState<AMStateMissionFailed>()), Logged());
		Assert.Equal(0, PlayerManager.Instance()._alivePlayersCount);
		Assert.True(am.isMissionFailed);
		WinLoosePopUp result = UnityEngine.Object.FindObjectOfType<WinLoosePopUp>();
		Assert.Equal(LocalizationManager.Instance.GetText("MISSION_FAILED").ToUpper(), result.titleTxt.text);
		int xp = Hud.Instance()._currentXP;

		// Beaming out with nothing won.
		result.OnClickExit();
		Assert.True(Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == nameof(Const.SCENE.System), 10), Logged());
		Assert.Equal(xp, Hud.Instance()._currentXP);
	}

	// ---- interactables ----

	/// <summary>Taps the bulb over an interactable and presses the action's button in the popup.</summary>
	static void Choose(GameObject bulb, string panel)
	{
		Assert.True(bulb.activeSelf);
		Tap(bulb);
		Assert.True(PopUp.IsPopupExists());
		PopUp.Instance()._popupObject.transform.Find("Panel/" + panel + "/InitiateButton").GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void Engineering_on_the_alien_device_switches_it_on_for_its_steps()
	{
		AMManager am = Mission();
		AlienDeviceStateMachine device = AlienDeviceManager.Instance()._alienDeviceList[0].GetComponent<AlienDeviceStateMachine>();
		PlayerStateMachine psm = Current();
		// One step to the tile beside it; its bulb comes on.
		Press(HUDUI.Instance().SouthWest);
		Assert.Contains(device.gameObject, psm.inRangeInteractables);
		// The device stands on its tile: no walking onto it.
		Press(HUDUI.Instance().NorthWest);
		Assert.Equal("2,3", TileOf(psm));
		Assert.Equal(1, psm.GetPlayerStepCount());

		Choose(device.getPopupActionObject(), "SubPanel_2");
		Assert.Equal(1 + device.action2Points, psm.GetPlayerStepCount());
		Assert.True(Run(() => device.IsCurrentState<AlienDeviceStateIdle>() && device.isEngineeringDone, 15), Logged());
		// Seen and switched on; the only device of the map, so the order is complete.
		Assert.Equal(AlienDeviceStateMachine.DEVICE_STATE.ACTIVE_REVEALED, device.alienDeviceState);
		Assert.True(AlienDeviceManager.Instance().isAllAlienDevicesCompleted());
		Assert.True(psm.IsCurrentState<PlayerStateIdle>());
	}

	[Fact]
	public void Blowing_up_the_blockage_frees_its_tile()
	{
		Mission();
		BlockageStateMachine blockage = BlockageManager.Instance()._blockageList[0].GetComponent<BlockageStateMachine>();
		PlayerStateMachine psm = Current();
		// Beside the first officer, on [2, 1]: in the way.
		Assert.Equal(Const.NONWALKABLE, blockage.currentTile.tag);
		Press(HUDUI.Instance().NorthEast);
		Assert.Equal("2,2", TileOf(psm));

		Choose(blockage.getPopupActionObject(), "SubPanel_1");
		Assert.True(Run(() => blockage.isCombatDone && blockage.IsCurrentState<BlockageStateIdle>() && psm.IsCurrentState<PlayerStateIdle>(), 15),
			StateOf(blockage) + " " + StateOf(psm) + " " + blockage.isCombatDone + " " + blockage.actionType + Logged());
		Assert.Equal(Const.WALKABLE, blockage.currentTile.tag);
		Assert.Equal(blockage.action1Points, psm.GetPlayerStepCount());
		Press(HUDUI.Instance().NorthEast);
		Assert.Equal("2,1", TileOf(psm));
	}

	[Fact]
	public void Hacking_the_transponder_rolls_the_engineering_skill_and_reveals_it()
	{
		Mission();
		AlienTransponderStateMachine transponder = AlienTransponderManager.Instance()._alienTransponderList[0].GetComponent<AlienTransponderStateMachine>();
		PlayerStateMachine psm = Current();
		// North-west of the first officer, on [1, 2]. The roll: engineering 7 against 5 always
		// succeeds; against far more it has no chance.
		Assert.Equal(ActionType.Engineering, transponder.action2);
		Assert.Equal(100, AMManager.Instance().skillCheck(psm.engineeringSkills, transponder.action2SkillPoints));
		Assert.Equal(1, IOManager.Instance().calculateResult(transponder, psm, (int)ActionType.Engineering));
		Assert.Equal(0, IOManager.Instance().calculateResult(transponder, psm, (int)ActionType.Science));

		Choose(transponder.getPopupActionObject(), "SubPanel_2");
		Assert.True(Run(() => transponder.isEngineeringDone && transponder.IsCurrentState<AlienTransponderStateIdle>() && psm.IsCurrentState<PlayerStateIdle>(), 15),
			StateOf(transponder) + " " + StateOf(psm) + Logged());
		Assert.True(transponder.isRevealed);
		Assert.Equal(transponder.action2Points, psm.GetPlayerStepCount());
	}

	[Fact]
	public void Mining_the_dilithium_outcrop_pays_dilithium_and_clears_the_tile()
	{
		Mission();
		DilithiumOutcropStateMachine outcrop = DilithiumOutcropManager.Instance()._dilOutList[0].GetComponent<DilithiumOutcropStateMachine>();
		// Two steps south-west and the outcrop on [2, 5] is beside the first officer.
		PlayerStateMachine psm = Current();
		Press(HUDUI.Instance().SouthWest);
		Press(HUDUI.Instance().SouthWest);
		Assert.Equal(Const.NONWALKABLE, outcrop.currentTile.tag);
		int dilithium = Hud.Instance()._CollectibleDilithium;

		Choose(outcrop.getPopupActionObject(), "SubPanel_1");
		Assert.True(Run(() => outcrop.currentTile.tag == Const.WALKABLE && psm.IsCurrentState<PlayerStateIdle>(), 15), StateOf(outcrop) + " " + StateOf(psm) + Logged());
		Assert.Equal(dilithium + 2, Hud.Instance()._CollectibleDilithium);
		Assert.Equal(2 + outcrop.action2Points, psm.GetPlayerStepCount());
	}

	[Fact]
	public void Talking_to_the_cloaked_stranger_finds_the_officer_it_hides()
	{
		Mission();
		CloakedStateMachine stranger = CloakedManager.Instance().cloakedObjects[0].GetComponent<CloakedStateMachine>();
		// Two steps south-west and the stranger on [1, 4] is beside the first officer.
		PlayerStateMachine psm = Current();
		Press(HUDUI.Instance().SouthWest);
		Press(HUDUI.Instance().SouthWest);

		Choose(stranger.getPopupActionObject(), "SubPanel_1");
		Assert.True(Run(() => stranger.IsCurrentState<CloakedStateActive>(), 15), StateOf(stranger) + " " + StateOf(psm) + Logged());
		// The officer behind the cloak (the map entity's group data) is found.
		Assert.Equal("o3003", CloakedManager.Instance().officerCloaked);
		Assert.True(stranger.isDiplomacyDone);
		Assert.Equal(2 + stranger.action1Points, psm.GetPlayerStepCount());

		// The end of the reveal clip shows who it is; closing that counts the officer as found.
		stranger.GetComponentInChildren<AnimationEvent>().CloakedOfficerActiveAnimationEnded();
		OfficerPopUp found = PopUp.Instance()._popupTraining.GetComponent<OfficerPopUp>();
		Assert.Equal(GameInfoController.Instance().GetOfficerDataDict()["o3003"].label, found.transform.Find("Panel/OfficerName").GetComponent<Text>().text);
		found.okButton.onClick.Invoke();
		Assert.True(Run(() => ((List<CloakedStateMachine>)Get(CloakedManager.Instance(), "foundOfficers")).Contains(stranger)), Logged());
	}

	[Fact]
	public void The_spike_floor_hurts_an_officer_standing_on_it_once_it_strikes()
	{
		Mission();
		FloorHazardStateMachine spikes = FloorHazardManager.Instance().floorHazardList[0];
		PlayerStateMachine psm = Current();
		// On [3, 4]: walkable on an officer's turn, the first one included.
		Press(HUDUI.Instance().SouthWest);
		Press(HUDUI.Instance().SouthWest);
		int health = psm.GetHealthPoints();
		Press(HUDUI.Instance().SouthEast);
		Assert.Equal("3,4", TileOf(psm));
		Assert.True(spikes.IsCurrentState<FloorHazardActiveState>());

		// The spikes come up after their delay: the record's "damage" 2,4 is read as the delay in
		// seconds and its "damageInterval" 5,10 as the damage (FloorHazardData).
		Assert.True(Run(() => psm.GetHealthPoints() < health, 15), StateOf(spikes) + " " + spikes.state + Logged());
		Assert.InRange(health - psm.GetHealthPoints(), 5, 9);
	}
}
