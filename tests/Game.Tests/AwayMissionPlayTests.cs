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

	/// <summary>The object at path under root, made with the components asked for when missing.</summary>
	static GameObject At(GameObject root, string path, params Type[] components)
	{
		Transform t = root.transform;
		foreach (string name in path.Split('/'))
		{
			Transform child = t.Find(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.SetParent(t, false);
			}
			t = child;
		}
		foreach (Type type in components)
			if (t.gameObject.GetComponent(type) == null) t.gameObject.AddComponent(type);
		return t.gameObject;
	}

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
				At(go, parts[0], types.ToArray());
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
	/// "AMGameAsset" / "CommonGameplayAsset" bundles and the officers' animator controllers to the
	/// resource database, the map asset of the planet bundle built from data/maps) and goes on as
	/// the real loader does: the callback, then AMManager.startAMGame.
	/// </summary>
	class MapBundles : AwayMissionAssetBundle
	{
		public static GameObject[] Elements;

		public override void LoadAssetBundle(Dictionary<int, object> paramDict, Action callback = null)
		{
			ResourceDatabase.Instance().UpdatePrefabDatabase("AwayMissionElementsPrefab", Elements);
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
		At(hud.gameObject, "InGameAlerts", typeof(Image), typeof(PopUp));
		ResourceDatabase.Instance().UpdatePrefabDatabase("GameCommon", new[] { EngineLoop.Prefab("LocalizeText", null) });
		// The fog sheet: a sprite per boundary shape, named by number.
		var fog = new Sprite[32];
		for (int i = 0; i < fog.Length; i++) fog[i] = Sprite.Placeholder(i.ToString());
		ResourceDatabase.Instance().UpdateSpriteArrayDatabase("FoWTiles", fog);

		// The loading screen of the Loader scene, kept across scenes.
		GameObject loading = new GameObject("LoadingCanvas");
		UnityEngine.Object.DontDestroyOnLoad(loading);
		At(loading, "Panel", typeof(Fade));
		At(loading, "Panel/Hint", typeof(Text));
		MainDriver.Instance().LoadingGO = loading;
		foreach (string button in new[] { "CommandBtn", "PowerBtn", "ResearchBtn", "DilithiumBtn" })
		{
			At(hud.gameObject, "HudPanel/ResourcePanel/" + button, typeof(Animator));
			At(hud.gameObject, "HudPanel/ResourcePanel/" + button + "/Fill");
			At(hud.gameObject, "HudPanel/ResourcePanel/" + button + "/Fill ");
		}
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
		new GameObject("SoundManager", typeof(SoundManager));
		EngineLoop.LoggedExceptions.Clear();
		GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraFollowPlayer));
		camera.tag = "MainCamera";
		new GameObject("ScreenFade").tag = "Fade";

		// The combat canvas: direction buttons, attack and end-turn buttons, banner, player HUD.
		GameObject canvas = new GameObject("CombatCanvas");
		canvas.SetActive(false);
		foreach (string dir in new[] { "SE", "SW", "NE", "NW" })
			At(canvas, "DirectionButtonPanel/" + dir, typeof(Image), typeof(Button));
		At(canvas, "AttackHUD/Attack", typeof(Image), typeof(Button), typeof(Animator));
		At(canvas, "AttackHUD/EndTurnButton", typeof(Image), typeof(Button));
		At(canvas, "Banner/Text", typeof(Text));
		At(canvas, "Banner/Image", typeof(Image));
		ShipViewTests.Fill(canvas.AddComponent<HUDUI>());
		GameObject info = At(canvas, "PlayerInfoHudPanel");
		info.SetActive(false);
		AwayMissionPlayerInfoHud playerHud = info.AddComponent<AwayMissionPlayerInfoHud>();
		playerHud.playerInfoHolder = At(info, "PlayerInfoHolder", typeof(Animator)).transform;
		playerHud.player = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject p = playerHud.player[i] = At(info, "P" + i, typeof(Image), typeof(Button));
			At(p, "StepCount/maxCount", typeof(Text));
			At(p, "StepCount/stepCount", typeof(Text));
			foreach (string value in new[] { "HP", "AP", "Combat", "Science", "Diplomacy", "Engineering" })
				At(p, "PlayerInfo/" + value + "/value", typeof(Text));
			At(p, "name", typeof(Text));
			At(p, "Face", typeof(Image));
			At(p, "DisabledLayer");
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
		At(am.directionArrowObj, "Selection/S1", typeof(SpriteRenderer));
		for (int i = 0; i < 4; i++)
		{
			am.playerDirectionalArrows[i] = At(am.directionArrowObj, "Arrow" + i, typeof(SpriteRenderer), typeof(Animator));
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
		Resource("Prefabs/AwayMission/BattleParticleSystem_Enemy", new[] { typeof(ParticleSystem) });
		// The officer's phaser beam: the line, its start and end sparks, and the clip's event receiver.
		Resources.StandInPrefabs["Prefabs/AwayMission/PhaserBeam"] = EngineLoop.Prefab("PhaserBeam", go =>
		{
			go.AddComponent<AnimationEvent>();
			At(go, "LaserBeam", typeof(LineRenderer));
			PhaserProperty beam = go.AddComponent<PhaserProperty>();
			beam.playerSidePhaserPositions = new[] { Vector3.zero, new Vector3(2, 0, 0) };
			beam.enemySidePhaserPositions = new[] { new Vector3(2, 0, 0), Vector3.zero };
			beam.phaserSpeed = 10;
			beam.phaserStartParticle = new ParticleEffectsData { particleEffect = At(go, "Start", typeof(ParticleSystemRenderer)) };
			beam.phaserEndParticle = new ParticleEffectsData { particleEffect = At(go, "End", typeof(ParticleSystemRenderer)) };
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
				At(go, "tile", typeof(SpriteRenderer));
			});
		}

		var elements = new List<GameObject>();
		// The officer of the mission (PlayerManager takes the ship-view character's name).
		elements.Add(EngineLoop.Prefab("SVPlayer_officer_multi", go =>
		{
			foreach (string part in new[] { "MaleOfficer_Body", "MaleOfficer_Head" })
				At(go, part, typeof(SpriteRenderer), typeof(Animator), typeof(SkinController), typeof(SortingOrderAutoCalculator));
			At(go, "MaleOfficer_Body/firePoint");
			At(go, "healthbarbg/healthbarfg", typeof(SpriteRenderer));
			At(go, "healthbarbg", typeof(SpriteRenderer));
			PlayerStateMachine psm = go.AddComponent<PlayerStateMachine>();
			psm.anim_body = go.transform.Find("MaleOfficer_Body").GetComponent<Animator>();
			psm.anim_head = go.transform.Find("MaleOfficer_Head").GetComponent<Animator>();
			foreach (string effect in new[] { "hitEffect", "beamOutEffect", "speechBubbleEffect", "bodyOutline", "headOutline" })
				Set(psm, effect, At(go, effect, typeof(SpriteRenderer), typeof(Animator)));
			ShipViewTests.Fill(psm);
			psm.playerCurrentTile = psm.healthBarGO = null;
			psm._healthBar = null;
			psm._amManagerInstance = null;
			go.tag = "Player";
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
			go.AddComponent<Rigidbody2D>();
			// What the officer sees: enemies and interactables within its sight range (3 tiles).
			GameObject sight = At(go, "SightRange", typeof(PlayerSightRange));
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
			At(go, "healthbarfg", typeof(SpriteRenderer));
			At(go, "healthbarbg", typeof(SpriteRenderer));
			At(go, "ProgressBar/ActionPtsBar");
			At(go, "ProgressBar/ActionPtsBarBg", typeof(SpriteRenderer));
			At(go, "Collision", typeof(CircleCollider2D));
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
			EnemyStateMachine esm = go.AddComponent<EnemyStateMachine>();
			esm.anim = At(go, "body", typeof(SpriteRenderer), typeof(Animator)).GetComponent<Animator>();
			esm.tilesAnimator = At(go, "tile", typeof(SpriteRenderer), typeof(Animator)).GetComponent<Animator>();
			esm.enemySelection = At(go, "selection", typeof(SpriteRenderer));
			ShipViewTests.Fill(esm);
			esm._healthBar = null;
			esm._actionPtBarGO = esm.tileRangeObj = esm.sightRangeObj = esm.popupAction = esm.enemyCurrentTile = esm._battleEffectPS = null;
		}));
		// The alien device of the map (o1002).
		elements.Add(EngineLoop.Prefab("IO_o1002", go =>
		{
			go.AddComponent<AlienDeviceStateMachine>().anim = go.AddComponent<Animator>();
			At(go, "renderImage", typeof(SpriteRenderer));
			At(go, "orderNumber/Canvas/orderText", typeof(Text));
			At(go, "orderNumber/Canvas", typeof(Canvas));
			At(go, "orderNumber", typeof(SpriteRenderer));
		}));
		// The command pick-up: its sprite, and the trigger that collects it.
		elements.Add(EngineLoop.Prefab("CollectibleCommand", go =>
		{
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<CollectibleStateMachine>();
			GameObject trigger = At(go, "trigger", typeof(TriggerCollectible));
			BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
			box.size = new Vector2(0.2f, 0.2f);
			box.isTrigger = true;
		}));
		// The spike floor hazard (o961).
		elements.Add(Template("o961", new[] { typeof(SpriteRenderer), typeof(Animator), typeof(FloorHazardStateMachine) }));
		// An alien's shot: the clip that flies to the target fires EnemyPhaserAttackAnim.
		elements.Add(Template("BulletAnimation", new[] { typeof(SpriteRenderer), typeof(Animator), typeof(AnimationEvent) }));
		// The bulb over an interactable or alien that opens its action popup.
		elements.Add(Template("popupAction", new[] { typeof(BoxCollider2D) }));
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
		Assert.True(AMObjective.Instance().IsObjectiveCompleted(AMObjective.OBJECTIVES.DEFEATALIENS, EnemyStateMachine.RaceType.Klingon));
	}
}
