using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J14: officers picked for an away mission on the System scene and the mission engaged: the
/// planet's mission panel opened (its map packs fetched from the server stand-in), officers
/// dropped into the panel's slots, the engage button, the warp cut scene and the AwayMission scene.
/// </summary>
public class EngageTests
{
	[Fact]
	public void Officers_dropped_into_slots_are_saved_and_engage_warps_to_the_away_mission()
	{
		// The game as the Loader scene leaves it: master data, HUD, session keeper, asset list.
		Hud hud = ShipViewTests.Game();
		UnityEngine.Object.DontDestroyOnLoad(hud.gameObject);
		TestWorld.At(hud.gameObject, "InGameAlerts", typeof(Image), typeof(PopUp));
		TestWorld.At(hud.gameObject, "BlackBG", typeof(Image));
		hud.gameObject.AddComponent<Canvas>();
		// The store of the HUD's store panel, whose officer list the officers are dragged from
		// (its rows are prefabs, not written).
		RoomStore store = hud.roomStorePanel.AddComponent<RoomStore>();
		ShipViewTests.Fill(store);
		store.officerStatsList = new System.Collections.Generic.List<OfficerStatsItem>();
		ResourceDatabase.Instance().UpdatePrefabDatabase("GameCommon", new[] { EngineLoop.Prefab("LocalizeText", null) });
		EngineLoop.Frame();
		MainDriver.Instance().StopAllCoroutines();
		TestWorld.StartServer();
		MainDriver.Instance().gameObject.AddComponent<SessionManager>();
		MainDriver.Instance().gameObject.AddComponent<OfficerHealingManager>();
		MainDriver.Instance()._downloadManager.UpdateAssetbundleLinks();
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance()._downloadManager.BundleLinkListCount > 0, 100));
		GameObject loading = new GameObject("LoadingCanvas");
		UnityEngine.Object.DontDestroyOnLoad(loading);
		TestWorld.At(loading, "Panel", typeof(Fade));
		loading.AddComponent<TweenAnimationManager>();
		TestWorld.At(loading, "Panel/Hint", typeof(Text));
		MainDriver.Instance().LoadingGO = loading;
		// A player past the intro has a name; a session without one is never written.
		hud._playerName = "Kira";
		SessionCommon.Instance().UpdatePlayerName();
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_AM_COMPLETED, true);
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TOTAL_MAP_PLAYED, 0);
		foreach (string officer in new[] { "o3001", "o3002" })
			SessionOfficerSavedData.Instance().SaveOfficerPurchased(officer);
		OfficerHealingManager.Instance().Init();
		PlanetSessionSavedData planets = PlanetSessionSavedData.Instance();
		planets.SavePlanetData("o401");
		PlanetSessionData saved = planets.getPlanetData("o401");
		saved.currentActiveMission = "o501";
		saved.planetState = (int)PSectorManager.SECTOR_STATE_SAVE.SECTOR_PROBE_COMPLETE;
		planets.UpdatePlanetData(saved);

		// The player comes from the ship view, whose manager the rooms' pack still clears on leaving.
		GameObject shipView = new GameObject("ShipViewSceneObject");
		shipView.SetActive(false);
		typeof(ShipView).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, shipView.AddComponent<ShipView>());

		// The System scene: its "Canvas" with the sector manager, the mission panel and a planet.
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		UnityEngine.SceneManagement.SceneManager.LoadScene(nameof(Const.SCENE.System));
		EngineLoop.Frame();
		new GameObject("SoundManager", typeof(SoundManager));
		new GameObject("Main CameraFG", typeof(Camera));
		GameObject canvas = new GameObject("Canvas");
		canvas.SetActive(false);
		PSectorManager sectors = canvas.AddComponent<PSectorManager>();
		GameObject panel = new GameObject("AwayMissionPanel");
		panel.SetActive(false);
		panel.transform.SetParent(canvas.transform, false);
		sectors.AwayMissionSelectionPanel = panel;
		ShipViewTests.Fill(sectors);
		sectors.minMaptoPlayForAllSLot = 3;
		TestWorld.At(sectors.SectorMap, "RiftButton", typeof(Animator));
		TestWorld.At(sectors.go_PlanetObjective, "Text", typeof(Text));
		TestWorld.At(panel, "AwayMission/Story/Scroll View/Viewport/Content", typeof(RectTransform));
		Button engage = TestWorld.At(panel, "AwayMission/NextButton", typeof(Button)).GetComponent<Button>();
		TestWorld.At(panel, "AwayMission/BackButton", typeof(Button));
		AwayMissionInfoManager info = panel.AddComponent<AwayMissionInfoManager>();
		info.officerSlots = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			info.officerSlots[i] = TestWorld.At(panel, "Slot" + i, typeof(Button));
			TestWorld.At(info.officerSlots[i], "Image", typeof(Image));
			TestWorld.At(info.officerSlots[i], "SlotGlowImage", typeof(Image));
			info.officerSlots[i].AddComponent<OfficerSlot>();
		}
		// The star map's own start (every planet icon from its prefab) is left out: the component
		// is disabled before the scene object wakes, so only its Awake runs.
		sectors.enabled = false;
		canvas.SetActive(true);
		PlanetDataStruct data = GameInfoController.Instance().GetPlanetDataDict()["o401"];
		GameObject planet = new GameObject("o401");
		TestWorld.At(planet, "planetAnim", typeof(Image));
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
		planets.SetPlanetDataToStateMachine(machine);
		// The warp cut scene, whose planet-zoom animation tells the sector manager it is over.
		Resources.StandInPrefabs["Prefabs/AwayMission/AwayMissionCutScenePrefab"] = EngineLoop.Prefab("AwayMissionCutScenePrefab", go =>
		{
			TestWorld.At(go, "WarpCanvas/Panel/Warp/Planet", typeof(Image), typeof(AnimationEvent));
		});

		// The click on the planet: it is selected, its mission packs fetched, the panel opened.
		AwayMissionInfoManager.go_SelectedSector = planet;
		GlobalVariable.Instance.planetCodeSelected = data.code;
		sectors.planetMissionActiveAction(machine);
		Assert.True(TestWorld.RunUntil(() => panel.activeSelf, 300), "the mission panel did not open" + string.Join("\n", System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(EngineLoop.LoggedExceptions, e => e.GetType().Name + e.Message + e.StackTrace.Split('\n')[0]))));
		EngineLoop.Frame();
		Assert.Equal(2, info.NumberOfActiveOfficerSlots);
		Assert.False(engage.interactable);

		// Two officers dragged from the officer list onto the slots.
		foreach (string officer in new[] { "o3001", "o3002" })
		{
			DraggedOfficerForSelection dragged = new GameObject("dragged").AddComponent<DraggedOfficerForSelection>();
			dragged.officerImage = dragged.gameObject.AddComponent<SpriteRenderer>();
			dragged.SetProperty(Sprite.Placeholder(officer), officer);
			info.PlaceOfficerIntoSlot(info.officerSlots[officer == "o3001" ? 0 : 1], dragged);
		}
		Assert.Equal("o3002", info.officerSlots[1].GetComponent<OfficerSlot>().occupiedOfficerCode);
		Assert.True(engage.interactable);
		Assert.Equal(new object[] { "o3001", "o3002" }, SessionCommon.Instance().GetOfficersAssignedToAM().ToArray());

		// Engage: the warp plays until its animation ends, then the AwayMission scene loads.
		engage.onClick.Invoke();
		EngineLoop.Frame();
		Assert.NotNull(sectors.cutSceneObj);
		sectors.cutSceneObj.GetComponentInChildren<AnimationEvent>().OnPlanetZoomAnimationComplete();
		Assert.True(TestWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == nameof(Const.SCENE.AwayMission), 100));
		Assert.Equal(nameof(Const.SCENE.AwayMission), MainDriver.Instance().sceneLoading);
		Assert.Equal((int)PSectorManager.SECTOR_STATE_SAVE.SECTOR_MISSION_ACTIVE, PlanetSessionSavedData.Instance().getPlanetData("o401").planetState);

		// The officers are kept for the mission, on disk as well.
		Assert.Equal(new object[] { "o3001", "o3002" }, SessionCommon.Instance().GetOfficersAssignedToAM().ToArray());
		SessionCommon.Instance().ClearSavedData();
		SessionCommon.Instance().LoadDataToHashtable();
		ArrayList assigned = SessionCommon.Instance().GetOfficersAssignedToAM();
		Assert.Equal(new object[] { "o3001", "o3002" }, assigned.ToArray());
	}
}
