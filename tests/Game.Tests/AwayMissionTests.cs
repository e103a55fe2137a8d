using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using X_UniTMX;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Star system and away missions: probing a planet, picking officers, the away-mission rules
/// (steps for an attack, end of the mission, objectives, enemy health, officer slots) and the map.
/// Scenes and prefabs are not written, so each test builds the objects the code looks up itself.
/// </summary>
public class AwayMissionTests
{
	// ---- world ----

	/// <summary>
	/// The game as the Loader scene leaves it (MainDriver, master data, HUD: ShipViewTests.Game),
	/// then the scene given made active.
	/// </summary>
	static Hud World(string scene)
	{
		Hud hud = ShipViewTests.Game();
		// The HUD canvas outlives scene loads (its DoNotDestroy component in the game).
		UnityEngine.Object.DontDestroyOnLoad(hud.gameObject);
		TestWorld.At(hud.gameObject, "InGameAlerts", typeof(Image), typeof(PopUp));
		// The plain prefab the common bundle gives for every localised label.
		ResourceDatabase.Instance().UpdatePrefabDatabase("GameCommon", new[] { EngineLoop.Prefab("LocalizeText", null) });
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		EngineLoop.Frame();
		new GameObject("SoundManager", typeof(SoundManager));
		return hud;
	}

	/// <summary>
	/// Runs a step whose last part opens a popup from a prefab (not written, so it loads as null
	/// and Instantiate throws, as the engine does for a missing asset); everything before runs.
	/// </summary>
	static void UpToMissingPrefab(Action step)
	{
		try { step(); }
		catch (ArgumentException e) when (e.Message.Contains("instantiate is null")) { }
	}

	static void SetStatic<T>(string field, object value)
	{
		typeof(T).GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>An away-mission scene: gameplay manager with its turn machine and the HUD panels.</summary>
	static AMManager AwayMission()
	{
		World(nameof(Const.SCENE.AwayMission));
		GameObject gm = new GameObject("GameplayManager");
		gm.SetActive(false);
		AMManager am = gm.AddComponent<AMManager>();
		SetStatic<AMManager>("_instance", am);
		// The inspector's references (arrows, buttons, panels) as plain children.
		ShipViewTests.Fill(am);
		am.currentAMMapObject = null;
		am.amsm = new GameObject("AMStateMachine").AddComponent<AMStateMachine>();
		// The managers AMManager.InIt caches (before the officers and enemies are spawned).
		Set(am, "playermanagerInstance", PlayerManager.Instance());
		Set(am, "enemymanagerInstance", EnemyManager.Instance());
		am._combatCharsList = new List<GameObject>();
		PlayerManager.Instance()._playerList = new List<GameObject>();
		GameObject hud = TestWorld.At(new GameObject("PlayerInfoHudPanel"), "P0");
		hud.transform.parent.gameObject.AddComponent<AwayMissionPlayerInfoHud>();
		GameObject canvas = new GameObject("CombatCanvas");
		canvas.SetActive(false);
		SetStatic<HUDUI>("hudUI", canvas.AddComponent<HUDUI>());
		return am;
	}

	/// <summary>
	/// The planet bundle's map asset (built from data/maps the way the host's bundle stand-in
	/// builds it) instantiated as AwayMissionAssetBundle does, then started; returns its BG layer.
	/// </summary>
	static Transform Map(AMManager am)
	{
		string file = Path.Combine(EngineSettings.DataDir, "maps", "awaymission", "MAP_o501.tmx");
		GameObject prefab = EngineLoop.Prefab("MAP_o501", go => go.AddComponent<TiledMapComponent>().Initialize(File.ReadAllText(file), "MAP_o501", Path.GetDirectoryName(file)));
		am.currentAMMapObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
		ResourceDatabase.Instance().UpdateSpriteArrayDatabase("FoWTiles", new[] { Sprite.Placeholder("15") });
		// What InitCurrentMap takes from the oc12 record before the bundle loads.
		Set(am, "mapCode", "o501");
		Set(am, "mapName", "MAP_o501");
		am.startAMGame();
		return am.currentAMMapObject.transform.GetChild(0).Find("BG");
	}

	static EnemyStateMachine Enemy(string name, EnemyStateMachine.RaceType race, int health)
	{
		GameObject go = new GameObject(name);
		TestWorld.At(go, "healthbarfg", typeof(SpriteRenderer));
		TestWorld.At(go, "ProgressBar/ActionPtsBar");
		TestWorld.At(go, "Collision", typeof(CircleCollider2D));
		TestWorld.At(go, "healthbarbg");
		go.AddComponent<BoxCollider2D>();
		EnemyStateMachine esm = go.AddComponent<EnemyStateMachine>();
		esm.anim = go.AddComponent<Animator>();
		esm._enemyRaceType = race;
		esm._subType = EnemyStateMachine.SubType.Hostile;
		esm._maxHealth = esm._health = health;
		AMManager am = AMManager.Instance();
		Transform bg = am.currentAMMapObject != null ? am.currentAMMapObject.transform.GetChild(0).Find("BG") : Map(am);
		esm.enemyCurrentTile = bg.Find("BG[2, 2]").gameObject;
		EngineLoop.Frame();
		return esm;
	}

	static PlayerStateMachine Officer(string name, int maxSteps)
	{
		GameObject go = new GameObject(name);
		PlayerStateMachine psm = go.AddComponent<PlayerStateMachine>();
		psm.SetPlayerMaxStepCount(maxSteps);
		return psm;
	}

	// ---- rules ----

	[Fact]
	public void Attack_needs_two_remaining_steps()
	{
		AwayMission();
		PlayerStateMachine psm = Officer("Officer", 5);
		EnemyStateMachine esm = Enemy("Klingon", EnemyStateMachine.RaceType.Klingon, 10);
		psm.inRangeEnemies.Add(esm);
		PlayerManager pm = PlayerManager.Instance();
		pm.currentPlayerGO = psm.gameObject;
		pm.attackedEnemyGO = esm.gameObject;

		Set(psm, "_playerStepsCount", 3);
		Assert.True(pm.CanAttackEnemy());
		Set(psm, "_playerStepsCount", 4);
		Assert.False(pm.CanAttackEnemy());

		Set(psm, "_playerStepsCount", 0);
		esm._subType = EnemyStateMachine.SubType.AlliedNPC;
		Assert.False(pm.CanAttackEnemy());
		esm._subType = EnemyStateMachine.SubType.Hostile;
		psm.inRangeEnemies.Clear();
		Assert.False(pm.CanAttackEnemy());
	}

	[Fact]
	public void Enemy_health_stops_at_zero_and_the_enemy_dies()
	{
		AwayMission();
		EnemyStateMachine esm = Enemy("Klingon", EnemyStateMachine.RaceType.Klingon, 10);
		esm.ReduceHealth(4);
		Assert.Equal(6, esm._health);
		esm.ReduceHealth(25);
		Assert.Equal(0, esm._health);
		Assert.True(esm.IsCurrentState<EnemyStateDie>());
		Assert.False(esm.IsEnemyAlive());
		Assert.Equal(Const.WALKABLE, esm.enemyCurrentTile.tag);
	}

	/// <summary>Objectives as the mission's map record lists them, with the entries the code fills.</summary>
	static AMObjective Objectives(params string[] list)
	{
		AMObjective obj = AMObjective.Instance();
		TestWorld.At(Hud.Instance().objectiveCounter, "QuestCounter", typeof(Text));
		obj.completedObjectivesList = new List<string>();
		obj.missionObjectives = new Dictionary<string, ObjectiveData>();
		var entries = new Dictionary<string, GameObject>();
		foreach (string s in list)
		{
			ObjectiveData d = new ObjectiveData(s);
			string key = d.type + "_" + (d.raceType == EnemyStateMachine.RaceType.None ? d.resource_type.ToString() : d.raceType.ToString());
			obj.missionObjectives.Add(key, d);
			// The "ObjectivesContent" prefab's children that SetObjectiveIsDone writes to.
			GameObject entry = new GameObject(key);
			TestWorld.At(entry, "DescFrame/ProgressInfotxt", typeof(Text));
			TestWorld.At(entry, "DescFrame/Desctxt", typeof(Text));
			TestWorld.At(entry, "select/done", typeof(Image));
			entries.Add(key, entry);
		}
		Set(obj, "currentObjGOElementList", entries);
		return obj;
	}

	[Fact]
	public void Objective_completes_when_needed_is_at_most_achieved()
	{
		AwayMission();
		AMObjective obj = Objectives("0#OBJ_DEFEAT_ENEMIES#2#2");
		EnemyStateMachine esm = Enemy("Klingon", EnemyStateMachine.RaceType.Klingon, 10);

		esm.CheckObjectiveComplete(AMObjective.OBJECTIVES.DEFEATALIENS, EnemyStateMachine.RaceType.Klingon, 2, 1);
		Assert.False(obj.IsObjectiveCompleted(AMObjective.OBJECTIVES.DEFEATALIENS, EnemyStateMachine.RaceType.Klingon));
		esm.CheckObjectiveComplete(AMObjective.OBJECTIVES.DEFEATALIENS, EnemyStateMachine.RaceType.Klingon, 2, 3);
		Assert.True(obj.IsObjectiveCompleted(AMObjective.OBJECTIVES.DEFEATALIENS, EnemyStateMachine.RaceType.Klingon));
		Assert.True(obj.isAllObjectivesComplete());
	}

	[Fact]
	public void Mission_ends_when_no_officer_is_left_and_succeeds_only_with_every_objective_done()
	{
		AMManager am = AwayMission();
		AMObjective obj = Objectives("0#OBJ_DEFEAT_ENEMIES#1#2", "4#OBJ_HEAL#1#1");
		PlayerManager pm = PlayerManager.Instance();
		pm._playerList = new List<GameObject>();
		pm._alivePlayersCount = 2;

		pm.UpdateAlivePlayersCount();
		Assert.True(am.amsm.IsCurrentState<AMStateIdle>());
		obj.SetObjectiveIsDone(AMObjective.OBJECTIVES.DEFEATALIENS, EnemyStateMachine.RaceType.Klingon, false);
		UpToMissingPrefab(pm.UpdateAlivePlayersCount);
		Assert.True(am.amsm.IsCurrentState<AMStateMissionFailed>());
		Assert.True(am.isMissionFailed);

		obj.SetObjectiveIsDone(AMObjective.OBJECTIVES.HEALINJUREDNPC, EnemyStateMachine.RaceType.Borg, false);
		pm._alivePlayersCount = 1;
		UpToMissingPrefab(pm.UpdateAlivePlayersCount);
		Assert.True(am.amsm.IsCurrentState<AMStateMissionSuccess>());
		Assert.True(am.isMissionCompletedSuccessfully);
	}

	// ---- J15: the map ----

	[Fact]
	public void Map_from_the_bundle_becomes_the_walkable_grid()
	{
		AMManager am = AwayMission();
		Transform bg = Map(am);

		Assert.Equal(8, am.GetMapMaxRow());
		Assert.Equal(8, am.GetMapMaxCol());
		// 64 base tiles less the one under the untagged "Layer 0" tile; the tile tagged walkable
		// there leaves its base tile walkable.
		Assert.Equal(63, am.mapTileObjs.Count);
		Assert.Equal(Const.NONWALKABLE, bg.Find("BG[5, 5]").tag);
		Assert.Equal(Const.WALKABLE, bg.Find("BG[6, 1]").tag);
		PathNode node = bg.Find("BG[3, 4]").GetComponent<PathNode>();
		Assert.Equal(3 * 8 + 4, node._index);
		Assert.NotNull(am.currentAMMapObject.transform.GetChild(0).Find("Layer 1/Layer 1[3, 4]"));
	}

	// ---- J14: officer slots and the engage button ----

	[Fact]
	public void Officer_slots_and_officers_needed_to_engage_follow_tutorial_and_maps_played()
	{
		World(nameof(Const.SCENE.System));
		GameObject sector = new GameObject("Canvas");
		sector.SetActive(false);
		PSectorManager psm = sector.AddComponent<PSectorManager>();
		SetStatic<PSectorManager>("instance", psm);
		psm.minMaptoPlayForAllSLot = 3;

		GameObject panel = new GameObject("AwayMissionPanel");
		panel.SetActive(false);
		Button engage = TestWorld.At(panel, "AwayMission/NextButton", typeof(Button)).GetComponent<Button>();
		TestWorld.At(panel, "AwayMission/BackButton", typeof(Button));
		AwayMissionInfoManager info = panel.AddComponent<AwayMissionInfoManager>();
		info.officerSlots = new GameObject[4];
		for (int i = 0; i < 4; i++) info.officerSlots[i] = TestWorld.At(panel, "Slot" + i);
		TutorialSessionSavedData tut = TutorialSessionSavedData.Instance();

		// Tutorial: two slots, two officers needed.
		tut.SaveTutorialData(Const.TUTORIAL_AM_COMPLETED, false);
		info.selectedOfficersCount = 1;
		panel.SetActive(true);
		Assert.Equal(2, info.NumberOfActiveOfficerSlots);
		Assert.False(info.officerSlots[2].activeSelf);
		Assert.False(engage.interactable);
		panel.SetActive(false);
		info.selectedOfficersCount = 2;
		panel.SetActive(true);
		Assert.True(engage.interactable);

		// After it: one officer is enough; four slots once the minimum of maps is played.
		panel.SetActive(false);
		tut.SaveTutorialData(Const.TUTORIAL_AM_COMPLETED, true);
		tut.SaveTutorialData(Const.TOTAL_MAP_PLAYED, 2);
		info.selectedOfficersCount = 1;
		panel.SetActive(true);
		Assert.Equal(2, info.NumberOfActiveOfficerSlots);
		Assert.True(engage.interactable);
		panel.SetActive(false);
		tut.SaveTutorialData(Const.TOTAL_MAP_PLAYED, 3);
		panel.SetActive(true);
		Assert.Equal(4, info.NumberOfActiveOfficerSlots);
		Assert.True(info.officerSlots[3].activeSelf);
	}

	// ---- the objective records ----

	[Fact]
	public void Map_records_objectives_parse_as_type_key_count_and_race_or_resource()
	{
		World(nameof(Const.SCENE.System));
		foreach (AwayMissionMapStruct map in GameInfoController.Instance().GetAwayMissionDataDict().Values)
			foreach (string entry in map.objectivesList)
			{
				ObjectiveData d = new ObjectiveData(entry);
				// A resource code (above 13) belongs only to a collect-resource objective.
				if (d.resource_type != AMObjective.RESOURCE_TYPE.NONE)
					Assert.Equal(AMObjective.OBJECTIVES.COLLECT_RESOURCE, d.type);
			}
	}

	// ---- J13: probing a planet ----

	[Fact]
	public void Probing_an_idle_planet_takes_a_probe_and_saves_a_new_mission()
	{
		Hud hud = World(nameof(Const.SCENE.System));
		GameObject canvas = new GameObject("Canvas");
		canvas.SetActive(false);
		PSectorManager sectors = canvas.AddComponent<PSectorManager>();
		ShipViewTests.Fill(sectors);
		SetStatic<PSectorManager>("instance", sectors);

		// The planet icon prefab's children that the planet machine looks up.
		PlanetDataStruct data = GameInfoController.Instance().GetPlanetDataDict()["o401"];
		GameObject planet = new GameObject("o401");
		TestWorld.At(planet, "Progress", typeof(Animator));
		TestWorld.At(planet, "ProgressRewardsButton");
		for (int i = 1; i <= 3; i++)
		{
			TestWorld.At(planet, "Progress/Level" + i + "/Fill", typeof(Image));
			TestWorld.At(planet, "Progress/Level" + i + "/Badge", typeof(Image));
		}
		TestWorld.At(planet, "StatusText", typeof(Text));
		PSectorStateMachine machine = planet.AddComponent<PSectorStateMachine>();
		machine.planetCode = data.code;
		machine.planetDataStruct = data;
		machine.progressColorList = new Color[3];
		machine.lockedPanelObj = TestWorld.At(planet, "Locked Panel");
		machine.occupiedPanelObj = TestWorld.At(planet, "Occupied Panel");
		PlanetSessionSavedData.Instance().SetPlanetDataToStateMachine(machine);
		EngineLoop.Frame();
		Assert.True(machine.IsCurrentState<PSectorIdleState>());

		hud._probeCount = 2;
		sectors.OnClickProbeButton(machine);

		Assert.True(machine.IsCurrentState<PSectorProbingCompleteState>());
		Assert.Equal(1, hud._probeCount);
		PlanetSessionSavedData.Instance().loadData();
		Assert.Equal((int)PSectorManager.SECTOR_STATE_SAVE.SECTOR_PROBE_COMPLETE, PlanetSessionSavedData.Instance().getPlanetData("o401").planetState);
	}
}
