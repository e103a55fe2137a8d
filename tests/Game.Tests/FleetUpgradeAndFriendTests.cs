using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Two ship jobs: upgrading a fleet ship from the ship upgrade store, and collecting on a
/// friend's ship as one of the visit's three actions. The setups are those of ShipCrewJobTests
/// (the fleet station) and ShipViewTests (the friend's ship view).
/// </summary>
public class FleetUpgradeAndFriendTests
{
	static Hud Hud => global::Hud.Instance();

	static object Crew(string helper, params object[] args) =>
		typeof(ShipCrewJobTests).GetMethod(helper, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

	static string Errors(int from) => string.Join("\n", EngineLoop.LoggedExceptions.Skip(from).Select(e => string.Join("\n", e.ToString().Split('\n').Take(6))));

	static GameObject Part(GameObject parent, string path, params Type[] components) =>
		(GameObject)Crew("Part", parent, path, components);

	[Fact]
	public void Upgrading_a_fleet_ship_takes_the_cost_and_saves_the_upgrade_on_the_ship()
	{
		Crew("Scene");
		SpaceStation station = (SpaceStation)Crew("Station");
		int errors = EngineLoop.LoggedExceptions.Count;
		// The upgrade store's card (FleetSetup/ShipUpgradeNew).
		Resources.StandInPrefabs["Prefabs/FleetSetup/ShipUpgradeNew"] = EngineLoop.Prefab("ShipUpgradeNew", go =>
		{
			foreach (string t in new[] { "ComponentName", "DropDownPanel/desc", "UpgradeButton/Text",
				"CostPanel /CommandBg/count", "CostPanel /ResearchBg/count", "CostPanel /PowerBg/count", "CostPanel /DilithiumBg/count" })
				Part(go, t, typeof(Text));
			Part(go, "Bg/image", typeof(Image));
			Part(go, "UpgradeButton", typeof(Image), typeof(Button));
			Part(go, "InfoButton", typeof(Image), typeof(Button));
			go.AddComponent<ShipUpgradeThumbnail>();
		});

		// The flagship's platform selected and its option panel (HUD prefab, kept closed) showing the ship, as a tap on it leaves them.
		station.selectedPlatformIndex = 0;
		station.currentShipStateMachine = station.allPlatformArray[0].GetComponent<FSShipStateMachine>();
		Hud.shipOptionpanel.SetActive(false);
		if (Hud.shipOption == null) Hud.shipOption = Hud.shipOptionpanel.AddComponent<ShipOption>();
		Hud.shipOption.ship = SessionShipSavedData.Instance().getShipData("o116");
		Part(RoomStore.Instance._tabHolderObj, "ShipTab");   // the store's ship tab
		RoomStore.Instance.enabled = false;   // the store panel shown (its Start's lookups stood in by the scene setup)
		RoomStore.Instance.gameObject.SetActive(true);
		Hud.ShowStore(3);
		EngineLoop.RunFrames(3);
		var cards = ShipUpgradeStore.Instance().allShipUpgradeThumbnails;
		Assert.Equal(2, cards.Count);   // o116: o197, o181
		var before = (Hud._CollectibleCommand, Hud._CollectibleResearch, Hud._CollectiblePower);

		cards[0].transform.Find("UpgradeButton").GetComponent<Button>().onClick.Invoke();   // o197: 100 command, 60 minutes
		EngineLoop.RunFrames(3);
		Assert.True(EngineLoop.LoggedExceptions.Count == errors, Errors(errors));
		Assert.Equal((before.Item1 - 100, before.Item2, before.Item3), (Hud._CollectibleCommand, Hud._CollectibleResearch, Hud._CollectiblePower));
		FSShipStateMachine ship = station.allPlatformArray[0].GetComponent<FSShipStateMachine>();
		Assert.True(ship.IsCurrentState<FSShipStateUpgrade>());
		ShipSessionData saved = SessionShipSavedData.Instance().getShipData("o116");
		Assert.Equal(("o197", true), (saved.recentShipUpgradeCode, saved.isShipUpgrading));

		ship._timer.updateTimer(3600);
		EngineLoop.RunFrames(10);
		Assert.True(EngineLoop.LoggedExceptions.Count == errors, Errors(errors));
		Assert.True(ship.IsCurrentState<FSShipStateIdle>());
		// What the next start reads: the upgrade used, none pending.
		SessionShipSavedData.instance = null;
		SessionShipSavedData.Instance().loadData();
		saved = SessionShipSavedData.Instance().getShipData("o116");
		Assert.Equal(new[] { "o197" }, saved.usedUpgrades.Cast<object>().Select(o => o.ToString()));
		Assert.Equal(("", false), (saved.recentShipUpgradeCode, saved.isShipUpgrading));
	}

	[Fact]
	public void Collecting_on_a_friends_ship_flies_the_resource_to_the_HUD_and_uses_one_of_the_three_actions()
	{
		ShipViewTests.Game();   // the friend's ship view, as ShipViewTests sets it up
		GameObject.Find("MainDriver").AddComponent<FriendSessionManager>();
		GameObject loading = new GameObject("LoadingCanvas", typeof(RectTransform), typeof(TweenAnimationManager));   // the loader's canvas
		Object.DontDestroyOnLoad(loading);
		MainDriver.Instance().LoadingGO = loading;
		EngineLoop.SceneBuilder = scene =>
		{
			if (scene != nameof(Const.SCENE.FriendShipView)) return;
			new GameObject("Canvas", typeof(RectTransform));
			new GameObject("UIManager", typeof(UIManager));
			new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			GameObject view = new GameObject("FriendShipViewSceneObject");
			view.SetActive(false);
			ShipViewTests.Fill(view.AddComponent<FriendShipView>());
			view.SetActive(true);
		};
		SceneManager.LoadScene(nameof(Const.SCENE.FriendShipView));
		EngineLoop.RunFrames(2);
		int errors = EngineLoop.LoggedExceptions.Count;
		Resources.StandInPrefabs["Prefabs/Common/ResourceFlyCommand"] = EngineLoop.Prefab("ResourceFlyCommand", go => { });
		ShipViewTests.Child(Hud._commandBar.transform.parent.gameObject, "flysourcedestinationObj");   // where the icon lands
		ShipViewTests.Child(Hud._commandBar.transform.parent.gameObject, "cmd");
		// The friend's command center, its output ready: the icon the player taps.
		FriendRoomStateMachine room = new GameObject("Room[2, 3]", typeof(SpriteRenderer)).AddComponent<FriendRoomStateMachine>();
		EngineLoop.Frame();
		(room.code, room.roomID, room.roomType, room._timer) = ("o1", 7, FriendShipView.RoomType.CommandGenRoom, new Timer(600, 1));
		GameObject icon = ShipViewTests.Child(room.gameObject, "collectibleIcons");
		icon.AddComponent<CollectResources>();

		FriendShipView.Instance().TakeActionOnFriendShipView("COLLECT", room, icon);
		Assert.True(EngineLoop.LoggedExceptions.Count == errors, Errors(errors));
		Assert.NotNull(GameObject.Find("ResourceFlyCommand(Clone)"));   // the command icon flies to the HUD
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("ResourceFlyCommand(Clone)") == null, 120), Errors(errors));
		// Two actions are left: two timer advances, then none.
		for (int i = 0; i < 3; i++)
			FriendShipView.Instance().TakeActionOnFriendShipView("ADVTIME", room);
		Assert.Equal(120, room.advancedTime);
		Assert.True(EngineLoop.LoggedExceptions.Count == errors, Errors(errors));
	}
}
