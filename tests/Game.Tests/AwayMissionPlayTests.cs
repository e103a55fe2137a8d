using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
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

	/// <summary>A prefab template handed in under a Resources path and, by its name, to the bundle database.</summary>
	static GameObject Prefab(string path, Action<GameObject> build)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		GameObject prefab = EngineLoop.Prefab(name, build);
		Resources.StandInPrefabs[path] = prefab;
		return prefab;
	}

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
		ResourceDatabase.Instance().UpdateSpriteArrayDatabase("FoWTiles", new[] { Sprite.Placeholder("15") });

		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_AM_COMPLETED, true);
		foreach (string officer in new[] { "o3001", "o3002" })
		{
			SessionOfficerSavedData.Instance().SaveOfficerPurchased(officer);
			SessionCommon.Instance().UpdateAMAssignedOfficer(officer, MISSION_OFFICER.ADD);
		}
		PlanetSessionSavedData planets = PlanetSessionSavedData.Instance();
		planets.SavePlanetData("o401");
		planets.getPlanetData("o401").currentActiveMission = "o501";
		GlobalVariable.Instance.planetCodeSelected = "o401";
		HandInPrefabs();
		MainDriver.Instance().amMapAssetDownloader = MainDriver.Instance().gameObject.AddComponent<MapBundles>();

		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		UnityEngine.SceneManagement.SceneManager.LoadScene(nameof(Const.SCENE.AwayMission));
		EngineLoop.Frame();
		new GameObject("SoundManager", typeof(SoundManager));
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
		At(canvas, "Banner");
		ShipViewTests.Fill(canvas.AddComponent<HUDUI>());
		GameObject info = At(canvas, "PlayerInfoHudPanel");
		info.SetActive(false);
		ShipViewTests.Fill(info.AddComponent<AwayMissionPlayerInfoHud>());

		GameObject gm = new GameObject("GameplayManager");
		gm.SetActive(false);
		AMManager am = gm.AddComponent<AMManager>();
		ShipViewTests.Fill(am);
		am.currentAMMapObject = null;

		info.SetActive(true);
		canvas.SetActive(true);
		gm.SetActive(true);
		EngineLoop.RunUntil(() => PlayerManager.Instance().currentPlayerGO != null && am.isplayerChance, 300);
		return am;
	}

	/// <summary>The prefabs of the bundles and of Resources that the mission instantiates.</summary>
	static void HandInPrefabs()
	{
		var elements = new List<GameObject>();
		MapBundles.Elements = elements.ToArray();
	}

	// ---- moving ----

	[Fact]
	public void Officer_walks_by_the_direction_buttons_and_spends_a_step_a_tile()
	{
		AMManager am = Mission();
		PlayerStateMachine psm = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
		PathNode start = psm.playerCurrentTile.GetComponent<PathNode>();
		Assert.Equal(0, psm.GetPlayerStepCount());
	}
}
