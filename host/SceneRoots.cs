// The engine's side of the scenes, which are not written: the build list (build index = Const.SCENE
// value), and for each scene only the objects that the code looks up there by name, tag or type
// (GameObject.Find, FindWithTag, FindObjectOfType, Camera.main, the X.Instance() lookups), with the
// components the code takes from them. Everything else a scene held (panels, buttons, art, the
// references set in the inspector) is not there. Map prefabs of the asset bundles are built from the
// Tiled maps in data/maps; any other prefab is not written and loads as null.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using X_UniTMX;

public static class SceneRoots
{
	/// <summary>Sets the build list, the scene builder and the bundles' prefab builder.</summary>
	public static void Install()
	{
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		EngineLoop.SceneBuilder = Build;
		AssetBundle.StandInPrefabBuilder = MapPrefab;
	}

	/// <summary>Creates the root objects of the scene just loaded.</summary>
	public static void Build(string scene)
	{
		switch (scene)
		{
			case nameof(Const.SCENE.PermissionCheck):
				Root("PermissionGranter", typeof(PermissionGranter), typeof(PermissionController));
				break;

			case nameof(Const.SCENE.Loader):
			{
				// MainDriver keeps its own object across scenes (and adds its loaders itself); the
				// service objects found by name in every scene live under it.
				GameObject driver = Root("MainDriver", typeof(MainDriver), typeof(SessionManager), typeof(FriendSessionManager), typeof(OfficerHealingManager));
				Child(driver, "Facebook", typeof(FacebookManager));
				Child(driver, "SkApiHandler", typeof(SKApiHandler));
				Child(driver, "IronSourceAds", typeof(ShowRewardedVideoScript), typeof(ShowOfferwallScript));
				Child(driver, "EventSystem", typeof(EventSystem));
				UIRoot("LoadingCanvas", typeof(Canvas), typeof(TweenAnimationManager));
				UIRoot("SplashScreenCanvas", typeof(Canvas));
				// The HUD canvas is kept across scenes by its DoNotDestroy component.
				GameObject hud = UIRoot("CommonHUDCanvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(Hud), typeof(DoNotDestroy));
				UIChild(hud, "InGameAlerts", typeof(PopUp), typeof(StorePopUp));
				GameObject infoBox = UIChild(UIChild(hud, "HudPanel"), "HUD Info Box");
				UIChild(infoBox, "Crew Button", typeof(HUDCrewDragManager));
				UIChild(infoBox, "Probe Button", typeof(HudProbeDragManager));
				Child(hud, "FlyResourceIconCamera", typeof(Camera));
				break;
			}

			case nameof(Const.SCENE.ShipView):
				MainCamera("Main Camera", typeof(MoveCameraWithObject));
				UIRoot("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
				Root("ShipViewSceneObject", typeof(ShipView));
				Root("GameManager", typeof(SVPlayerManager));
				Root("UIManager", typeof(UIManager));
				break;

			case nameof(Const.SCENE.FleetSetup):
			{
				MainCamera("MainCamera");
				Root("Main CameraFG", typeof(Camera));
				GameObject canvas = UIRoot("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
				UIChild(canvas, "SpaceStation", typeof(SpaceStation));
				Root("FleetSetUp", typeof(FleetBattleSetup));
				break;
			}

			case nameof(Const.SCENE.System):
			{
				MainCamera("Main Camera");
				Root("Main CameraFG", typeof(Camera));
				GameObject canvas = UIRoot("Canvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(PSectorManager), typeof(FleetBattleUIManager));
				// The mission panel is closed until PSectorManager opens it through its reference.
				GameObject panel = UIChild(canvas, "AwayMissionPanel", typeof(AwayMissionInfoManager));
				panel.SetActive(false);
				canvas.GetComponent<PSectorManager>().AwayMissionSelectionPanel = panel;
				break;
			}

			case nameof(Const.SCENE.AwayMission):
			{
				MainCamera("Main Camera", typeof(CameraFollowPlayer));
				GameObject canvas = UIRoot("CombatCanvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(HUDUI));
				DirectionButtons(canvas);
				UIChild(canvas, "PlayerInfoHudPanel", typeof(AwayMissionPlayerInfoHud));
				Root("GameplayManager", typeof(AMManager));
				Root("ScreenFade").tag = "Fade";
				break;
			}

			case nameof(Const.SCENE.PvP):
			{
				MainCamera("Main Camera");
				GameObject canvas = UIRoot("FleetBattleCanvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(FleetBattleHudUI));
				DirectionButtons(canvas);
				Root("GameplayManager", typeof(FBMapManager));
				Root("ScreenFade").tag = "Fade";
				break;
			}

			case nameof(Const.SCENE.FriendShipView):
				MainCamera("Main Camera", typeof(MoveCameraWithObject));
				UIRoot("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
				Root("FriendShipViewSceneObject", typeof(FriendShipView));
				Root("UIManager", typeof(UIManager));
				break;
		}
	}

	/// <summary>
	/// A GameObject asset of a bundle: the Tiled map data/maps/**/&lt;asset&gt;.tmx (name compared
	/// without case) as a map prefab; null for any other prefab.
	/// </summary>
	public static GameObject MapPrefab(string bundle, string asset)
	{
		string maps = Path.Combine(EngineSettings.DataDir, "maps");
		if (!Directory.Exists(maps)) return null;
		string file = Directory.EnumerateFiles(maps, "*.tmx", SearchOption.AllDirectories)
			.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), asset, StringComparison.OrdinalIgnoreCase));
		if (file == null) return null;
		return EngineLoop.Prefab(asset, go => go.AddComponent<TiledMapComponent>().Initialize(File.ReadAllText(file), asset, Path.GetDirectoryName(file)));
	}

	// ---- building blocks ----

	static GameObject Root(string name, params Type[] components) => new GameObject(name, components);

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static GameObject UIRoot(string name, params Type[] components) => Root(name, [typeof(RectTransform), .. components]);

	static GameObject UIChild(GameObject parent, string name, params Type[] components) => Child(parent, name, [typeof(RectTransform), .. components]);

	static GameObject MainCamera(string name, params Type[] components)
	{
		GameObject go = Root(name, [typeof(Camera), .. components]);
		go.tag = "MainCamera";
		return go;
	}

	// The arrow buttons found by path (canvas/DirectionButtonPanel/SE ...).
	static void DirectionButtons(GameObject canvas)
	{
		GameObject panel = UIChild(canvas, "DirectionButtonPanel");
		foreach (string dir in new[] { "SE", "SW", "NE", "NW" })
			UIChild(panel, dir, typeof(Button));
	}
}
