using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// The ship-view jobs around the crew and the fleet: moving a room, training an officer, the
/// fleet setup (buying a ship, the flagship), on the ship view
/// ShipRoomJobTests.Scene sets up. Prefabs that are not written are handed in with only the
/// children the code looks up.
/// </summary>
public class ShipCrewJobTests
{
	static Hud Hud => global::Hud.Instance();
	static int setupErrors;

	/// <summary>A helper of ShipRoomJobTests (the ship view with its HUD, a crew quarters, a command center ...).</summary>
	static object Room(string helper, params object[] args) =>
		typeof(ShipRoomJobTests).GetMethod(helper, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

	static Ship Scene()
	{
		GameServer.Stop();   // a server an earlier test left running would let the boot go on (TestWorld.Fresh keeps it)
		Ship ship = (Ship)Room("Scene");
		setupErrors = EngineLoop.LoggedExceptions.Count;
		return ship;
	}

	static string Errors() => string.Join("\n", EngineLoop.LoggedExceptions.Skip(setupErrors).Select(e => string.Join("\n", e.ToString().Split('\n').Take(6))));

	static void NoErrors() => Assert.True(EngineLoop.LoggedExceptions.Count == setupErrors, Errors());

	/// <summary>Runs the ship view's Update each frame, as the engine does for the active view (kept inactive: its Start fetches the bundles).</summary>
	class ViewUpdate : MonoBehaviour
	{
		static readonly MethodInfo update = typeof(ShipView).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic);
		void Update() => update.Invoke(ShipView.Instance(), null);
	}

	/// <summary>The finger goes down at one point of the world, drags to another and lifts.</summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		Input.SetMousePosition(Camera.main.WorldToScreenPoint(from));
		Input.SetMouseButton(0, true);
		EngineLoop.Frame();
		Input.SetMousePosition(Camera.main.WorldToScreenPoint(to));
		EngineLoop.Frame();
		Input.SetMouseButton(0, false);
		EngineLoop.RunFrames(3);
	}

	// ---- J7 move a room ----

	[Fact]
	public void A_moved_room_takes_its_level_and_state_to_the_empty_tile_it_is_dropped_on()
	{
		Scene();
		RoomStateMachine room = (RoomStateMachine)Room("CommandCenter");
		room.upgradeLevelCount = 2;
		int id = room.roomID;
		RoomStateMachine target = Ship.Instance()._roomsList.Select(g => g.GetComponent<RoomStateMachine>())
			.First(r => r.roomType == ShipView.RoomType.EmptyRoom && r.gameObject != room.gameObject);
		Resources.StandInPrefabs["Prefabs/ShipView/tileToMove"] = EngineLoop.Prefab("tileToMove", go =>
			new GameObject("tile_0", typeof(SpriteRenderer)).transform.SetParent(go.transform, false));
		Resources.StandInPrefabs["Prefabs/ShipView/SVRooms_Anim"].transform.Find("Canvas/Frame").gameObject.AddComponent<Image>();   // the move frame
		Camera.main.gameObject.AddComponent<MoveCameraWithObject>();
		new GameObject("ViewUpdate", typeof(ViewUpdate));
		// No settings, shop or purchase panel open (the HUD prefab keeps them closed).
		Object.Destroy(Hud.go_SettingPanel);
		Hud.go_SettingPanel = null;
		Hud.go_Shop.SetActive(false);
		Hud.purchaseContent.SetActive(false);

		((RoomOptions_v3)Room("Tap", room)).MoveButtonAction();
		Hud.ShowRoomOptions(false);
		Drag(room.transform.position, target.transform.position);

		NoErrors();
		Assert.Equal(("o1", 2, id), (target.code, target.upgradeLevelCount, target.roomID));
		Assert.True(target.IsCurrentState<RoomStateIdle>(), Errors());
		Assert.True(room.IsCurrentState<RoomStateEmpty>(), Errors());
		Assert.False(ShipView.Instance().roomIsMoving);
		Assert.True(ShipView.Instance().tileToMove == null);   // the dragged copy is gone
		RoomSessionData saved = SessionRoomSavedData.Instance().getRoomSavedData("o1_" + id);
		Assert.Equal((target._row, target._col), (saved._row, saved._col));
	}

	// ---- J10 train an officer ----

	/// <summary>The officers of the save placed in the ship's static rooms, as ShipView.PlaceRoom does.</summary>
	static SVPlayerStateMachine Officer(string code)
	{
		SessionOfficerSavedData.Instance().SaveOfficerPurchased(code);
		ShipView.Instance().shipOfficerManager = ShipView.Instance().gameObject.AddComponent<OfficerInShipManager>();
		ShipView.Instance().shipOfficerManager.initOfficers(true);
		EngineLoop.RunFrames(3);
		return SVPlayerManager.Instance().getPlayer(code);
	}

	[Fact]
	public void A_trained_officer_pays_the_training_cost_and_gains_the_skill_when_the_time_is_up()
	{
		Scene();
		RoomStateMachine room = (RoomStateMachine)Room("Build", "o20");   // a combat training room
		((RoomOptions_v3)Room("Tap", room)).UpgradeAndSpeedUpButtonAction();
		EngineLoop.RunFrames(30);
		Hud.ShowRoomOptions(false);
		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		SVPlayerStateMachine kira = Officer("o3001");
		Assert.NotNull(kira);
		int combat = SessionOfficerSavedData.Instance().getOfficerData("o3001").combatSkills;
		var before = (Hud._CollectibleCommand, Hud._CollectibleResearch);

		// The HUD's training window: the officer's skills and one option a kind of training (combat first).
		GameObject window = Part(Hud.gameObject, "TrainingOfficerUI");
		Part(window, "Panel");
		TrainingOfficerUI ui = Hud.trainingOfficerUI = window.AddComponent<TrainingOfficerUI>();
		ShipViewTests.Fill(ui);
		ui.CloseButton.gameObject.AddComponent<Button>();
		ui.trainingButtons = Enumerable.Range(0, 5).Select(i => Part(window, "Option" + i, typeof(Image), typeof(Button)).GetComponent<Button>()).ToArray();
		ui.trainingCostTexts = Enumerable.Range(0, 5).Select(i => Part(window, "Option" + i + "/Cost", typeof(Text)).GetComponent<Text>()).ToArray();
		Hud.gameObject.AddComponent<LevelUpUI>();   // the HUD's level-up popup (closed)
		// The training-complete popup and its officer card.
		Resources.StandInPrefabs["Prefabs/AwayMission/CloakedOfficerPopUp"] = EngineLoop.Prefab("CloakedOfficerPopUp", go =>
		{
			go.AddComponent<RectTransform>();
			Part(go, "Background");
			Part(go, "Panel/titleText", typeof(Text));
			ShipViewTests.Fill(go.AddComponent<OfficerPopUp>());
		});
		Resources.StandInPrefabs["Prefabs/Common/TrainedOfficer"] = EngineLoop.Prefab("TrainedOfficer", go => ShipViewTests.Fill(go.AddComponent<TrainedOfficerPanel>()));
		Hud.ShowOfficerTrainingWindoow("o3001");
		Assert.Equal(combat.ToString(), ui.combatSkillText.text);
		ui.trainingButtons[0].onClick.Invoke();
		PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>().onClick.Invoke();
		EngineLoop.RunFrames(3);
		Assert.True(room.IsCurrentState<RoomStateTraining>(), Errors());
		Assert.Equal((before.Item1, before.Item2 - 50), (Hud._CollectibleCommand, Hud._CollectibleResearch));   // oc11 o19: 50 research, 60 minutes
		Assert.True(kira.isUnderTraining);

		room._timer.updateTimer(3600);
		EngineLoop.RunFrames(60);
		NoErrors();
		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		Assert.Equal(combat + 10, SessionOfficerSavedData.Instance().getOfficerData("o3001").combatSkills);   // Kira's base combat skill
		Assert.False(kira.isUnderTraining);
	}

	// ---- J12 fleet setup ----

	static GameObject Part(GameObject parent, string path, params Type[] components)
	{
		Transform t = parent.transform;
		foreach (string name in path.Split('/'))
			t = t.Find(name) ?? new GameObject(name, typeof(RectTransform)).With(g => g.transform.SetParent(t, false)).transform;
		foreach (Type c in components) if (t.GetComponent(c) == null) t.gameObject.AddComponent(c);
		return t.gameObject;
	}

	/// <summary>The fleet station (four platforms, platform 0 the flagship's) and the fleet setup, as the FleetSetup scene holds them.</summary>
	static SpaceStation Station()
	{
		string[] ships = GameInfoController.Instance().GetShipsDataDict().Keys.Cast<string>().ToArray();
		ResourceDatabase.Instance().UpdateSpriteArrayDatabase("PvPShips", ships.SelectMany(c => new[] { Sprite.Placeholder(c + "_0"), Sprite.Placeholder(c + "_1") }).ToArray());
		ResourceDatabase.Instance().UpdateSpriteArrayDatabase("OfficerPortraitsSpriteArray", new Sprite[0]);
		// The ship store's card (FleetSetup/ShipNew) and the store's ship tab.
		Resources.StandInPrefabs["Prefabs/FleetSetup/ShipNew"] = EngineLoop.Prefab("ShipNew", go =>
		{
			foreach (string t in new[] { "ShipName", "DropDownPanel/desc", "Bg/Background/To Unlock", "Bg/sightRange/RangeCount", "BuyButton/Text",
				"CostPanel /CommandBg/count", "CostPanel /ResearchBg/count", "CostPanel /PowerBg/count", "CostPanel /DilithiumBg/count" })
				Part(go, t, typeof(Text));
			Part(go, "LockedPanel");
			Part(go, "Bg/image", typeof(Image));
			Part(go, "BuyButton", typeof(Image), typeof(Button));
			Part(go, "InfoButton", typeof(Image), typeof(Button));
			go.AddComponent<ShipThumbnail>();
			ShipStatsUI stats = go.AddComponent<ShipStatsUI>();
			ShipViewTests.Fill(stats);
			stats.actionPointIconArray = new GameObject[0];
		});
		Part(RoomStore.Instance._tabHolderObj, "ShipInventoryTab");
		Part(Hud.flyingShipPanel, "ShipImage", typeof(Image));   // the purchase cut scene
		Part(Hud.flyingShipPanel, "ShipName", typeof(Text));
		Hud.flyingShipPanel.SetActive(false);
		GameObject camera = new GameObject("StationCamera", typeof(Camera), typeof(PingPongObjectPosition));
		SpaceStation station = null;
		EngineLoop.Batch(() =>
		{
			GameObject root = new GameObject("SpaceStation", typeof(RectTransform));
			var buttons = new List<Button>();
			for (int i = 0; i < 4; i++)
			{
				GameObject button = Part(root, "PlatformHolder/Platform" + i, typeof(Image), typeof(Button));
				GameObject platform = Part(button, "FleetSetUpShip");
				Part(platform, "ShipImage", typeof(Image));
				Part(platform, "StatusHUD/TimerText", typeof(Text));
				Part(platform, "StatusHUD/TimerProgressBar/FG", typeof(Image));
				Part(platform, "StatusHUD/TimerProgressBar/BG", typeof(Image));
				Part(platform, "AddShip");
				foreach (string n in new[] { "Top", "Bottom", "Construct ", "Repair ", "Upgrade" }) Part(platform, n, typeof(Image));
				platform.AddComponent<Animator>();
				platform.AddComponent<PVPShipPlatform>().isEmpty = true;
				buttons.Add(button.GetComponent<Button>());
			}
			station = root.AddComponent<SpaceStation>();
			station._camera = camera.GetComponent<Camera>();
			station.allPlatformButtonArray = buttons.ToArray();
			station.platformSelectionColorArray = new[] { Color.white, Color.green, Color.yellow };
			FleetBattleSetup setup = new GameObject("FleetSetUp").AddComponent<FleetBattleSetup>();
			setup.cameraUniverse = new GameObject("CameraUniverse").AddComponent<Camera>();
		});
		EngineLoop.RunFrames(30);   // the saved fleet lands on its platforms
		return station;
	}

	[Fact]
	public void A_ship_is_bought_only_with_all_four_resources_and_lands_on_a_free_platform_under_construction()
	{
		Scene();
		MainDriver.Instance().StopAllCoroutines();   // the boot, waiting for the network: this world is past it
		TestWorld.StartServer();   // the bought ship's bundle (its purchase cut scene) comes from the server
		AssetBundle.StandInPrefabBuilder = SceneRoots.MapPrefab;   // the ship maps in the bundles
		MainDriver.Instance()._downloadManager.InitAllAssetBundleInsideFileNames();   // as the boot does once the master data is read
		bool links = false;
		MainDriver.Instance()._downloadManager.UpdateAssetbundleLinks(() => links = true);
		Assert.True(TestWorld.RunUntil(() => links, 300));
		SpaceStation station = Station();
		Assert.Equal("o116", station.allPlatformArray[0].shipCode);   // the flagship on platform 0
		NoErrors();

		// o395 costs 300 command, 200 research, 100 power and 30 dilithium: 29 dilithium is not enough.
		Button buy = RoomStore.Instance._shipContentObj.transform.Find("o395/BuyButton").GetComponent<Button>();
		Hud._CollectibleDilithium = 29;
		buy.onClick.Invoke();
		Assert.False(SessionShipSavedData.Instance().IsShipPurchased("o395"));
		Assert.Equal((1000, 1000, 1000, 29), (Hud._CollectibleCommand, Hud._CollectibleResearch, Hud._CollectiblePower, Hud._CollectibleDilithium));

		Hud._CollectibleDilithium = 30;
		buy.onClick.Invoke();
		Assert.True(SessionShipSavedData.Instance().IsShipPurchased("o395"), Errors());
		Assert.Equal((700, 800, 900, 0), (Hud._CollectibleCommand, Hud._CollectibleResearch, Hud._CollectiblePower, Hud._CollectibleDilithium));
		PVPShipPlatform landed = station.allPlatformArray[1];
		Assert.Equal(("o395", false), (landed.shipCode, landed.isEmpty));
		Assert.Equal(1, SessionShipSavedData.Instance().getShipData("o395").occupiedSpaceStationPlatformIndex);
		Assert.Contains("o395", SessionShipSavedData.Instance().fleetShipsSelected.Cast<string>());   // in the fleet, not the hangar
		Assert.False(SessionShipSavedData.Instance().IsShipInInventory("o395"));
		TestWorld.RunUntil(() => false, 90);
		Assert.True(Hud.flyingShipPanel.activeSelf, Errors());   // the bought ship flies in
		Assert.True(landed.GetComponent<FSShipStateMachine>().IsCurrentState<FSShipStateConstruct>(), Errors());
		NoErrors();
		GameServer.Stop();
	}

	[Fact]
	public void Making_a_fleet_ship_the_flagship_swaps_the_two_platforms_and_saves_the_flagship()
	{
		Scene();
		SessionShipSavedData ships = SessionShipSavedData.Instance();
		ships.UpdateShipPurchaseStatus("o395", true);   // a ship bought earlier, in the fleet
		ships.UpdateShipUnlockedStatus("o395", true);
		ships.SaveShipPurchased("o395", true);
		SpaceStation station = Station();
		Assert.Equal(("o116", "o395"), (station.allPlatformArray[0].shipCode, station.allPlatformArray[1].shipCode));
		Hud.go_Shop.AddComponent<ShopController>();

		FleetBattleSetup.Instance().ShowSwapShipPopup(ships.getShipData("o395"));
		PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>().onClick.Invoke();
		EngineLoop.RunFrames(30);

		NoErrors();
		Assert.Equal("o395", ships.currentFlagShipCode);
		Assert.True(ships.getShipData("o395").isFlagShip);
		Assert.False(ships.getShipData("o116").isFlagShip);
		Assert.Equal(("o395", "o116"), (station.allPlatformArray[0].shipCode, station.allPlatformArray[1].shipCode));
		Assert.Equal((0, 1), (ships.getShipData("o395").occupiedSpaceStationPlatformIndex, ships.getShipData("o116").occupiedSpaceStationPlatformIndex));
	}
}

static class ObjectExtensions
{
	public static GameObject With(this GameObject go, Action<GameObject> a) { a(go); return go; }
}
