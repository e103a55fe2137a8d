using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;
using static ShipJobTests;

/// <summary>
/// The ship-view jobs around the crew and the fleet: moving a room, training an officer, the
/// fleet setup (buying a ship, the flagship), on the booted ship view (ShipJobTests).
/// </summary>
public class ShipCrewJobTests
{
	static Hud Hud => global::Hud.Instance();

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

	// ---- move a room ----

	[Fact]
	public void A_moved_room_takes_its_level_and_state_to_the_empty_tile_it_is_dropped_on()
	{
		Boot();
		RoomStateMachine room = ShipRoomJobTests.CommandCenter();
		int id = room.roomID;
		RoomStateMachine target = Ship.Instance()._roomsList.Select(g => g.GetComponent<RoomStateMachine>())
			.First(r => r.roomType == ShipView.RoomType.EmptyRoom && r.gameObject != room.gameObject);

		Tap(room);
		Press(Option("MoveButton"));
		Drag(Inside(room), Inside(target));

		Assert.Equal(("o1", 1, id), (target.code, target.upgradeLevelCount, target.roomID));
		Assert.True(target.IsCurrentState<RoomStateIdle>(), Errors());
		Assert.True(room.IsCurrentState<RoomStateEmpty>(), Errors());
		Assert.False(ShipView.Instance().roomIsMoving);
		Assert.True(ShipView.Instance().tileToMove == null);   // the dragged copy is gone
		RoomSessionData saved = SessionRoomSavedData.Instance().getRoomSavedData("o1_" + id);
		Assert.Equal((target._row, target._col), (saved._row, saved._col));
		NoErrors();
	}

	// ---- train an officer ----

	/// <summary>The officer list's card of an officer (the room store's officer tab).</summary>
	internal static OfficerStatsItem Card(string officerCode) =>
		Store("OfficersScroll View/Viewport/Content/" + officerCode).GetComponent<OfficerStatsItem>();

	/// <summary>
	/// A combat training room (o20) built and finished; its TRAIN button opens the officer list,
	/// the officer's TRAIN sends the officer there, and yes on the training's cost.
	/// </summary>
	internal static RoomStateMachine Train(string officerCode)
	{
		RoomStateMachine room = Build("o20", "OtherTab");
		Assert.True(TestWorld.RunUntil(() => OptionsOpen, 300), Errors());
		Press(Option("UpgradeButton"));   // FINISH
		Assert.True(TestWorld.RunUntil(() => room.IsCurrentState<RoomStateIdle>() && room.assignedCharacters.Count == 0, 3000), Errors());
		Tap(room);
		Press(Option("UpgradeButton"));   // TRAIN
		EngineLoop.RunFrames(30);
		Press(Card(officerCode).assignButton.transform);
		Press(Popup("Button1"));
		EngineLoop.RunFrames(3);
		return room;
	}

	[Fact]
	public void A_trained_officer_pays_the_training_cost_and_gains_the_skill_when_the_time_is_up()
	{
		Boot();
		const string captain = "o3002";   // the flagship's captain, the player's one officer
		SVPlayerStateMachine officer = SVPlayerManager.Instance().getPlayer(captain);
		int combat = SessionOfficerSavedData.Instance().getOfficerData(captain).combatSkills;
		var before = Stock();

		RoomStateMachine room = Train(captain);

		Assert.True(room.IsCurrentState<RoomStateTraining>(), Errors());
		Assert.True(officer.isUnderTraining);
		Assert.Equal(before.Item2 - 50, Stock().Item2);   // oc11 o19: 50 research, 60 minutes

		Pass(room._timer, 3600, 60);
		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		Assert.True(SessionOfficerSavedData.Instance().getOfficerData(captain).combatSkills > combat);
		Assert.False(officer.isUnderTraining);
		// The training-complete popup with the officer's card; OK closes it.
		Assert.NotNull(Popup("Content").GetComponentInChildren<TrainedOfficerPanel>());
		Press(Popup("OkButton"));
		Assert.True(TestWorld.RunUntil(() => !PopUp.IsPopupExists() && PopUp.Instance()._popupObject == null, 60), Errors());
		NoErrors();
	}

	// ---- fleet setup ----

	/// <summary>The fleet: the HUD's FLEET button, until the saved fleet stands on its platforms.</summary>
	internal static SpaceStation Fleet()
	{
		CloseOptions();
		Press(Hud.hudBottomPanel.fleetButton.transform);
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().IsInFleetSetUp() && Object.FindObjectOfType<SpaceStation>() != null
			&& SpaceStation.Instance().allPlatformArray != null && SpaceStation.Instance().allPlatformArray[0].GetComponent<FSShipStateMachine>() != null, 900),
			"scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " loading " + MainDriver.Instance().sceneLoading + " popup " + PopUp.IsPopupExists() + " " + (PopUp.IsPopupExists() ? PopUp.Instance()._popupObject.transform.Find("Panel/descText")?.GetComponent<Text>().text : "") + "\n" + Errors());
		EngineLoop.RunFrames(90);   // the ships take up their saved states
		return SpaceStation.Instance();
	}

	/// <summary>A tap on a platform; for a ship there, the view focuses on it and its options open.</summary>
	internal static void TapPlatform(SpaceStation station, int index)
	{
		Press(station.allPlatformButtonArray[index].transform);
		Assert.True(TestWorld.RunUntil(() => !station.isFocusingOnPlatform, 300), Errors());
		EngineLoop.RunFrames(3);
	}

	[Fact]
	public void A_ship_is_bought_only_with_all_four_resources_and_lands_on_a_free_platform_under_construction()
	{
		Boot();
		SpaceStation station = Fleet();
		Assert.Equal("o395", station.allPlatformArray[0].shipCode);   // the flagship on platform 0

		// An empty platform opens the ship store. o116 costs 300 command, 200 research and 100 power.
		TapPlatform(station, 1);
		Transform buy = Store("ShipsScroll View/Viewport/Content/o116/BuyButton");
		Give(299, 400, 400, 100);
		Press(buy);
		Assert.False(SessionShipSavedData.Instance().IsShipPurchased("o116"));
		Assert.Equal((299, 400, 400, 100), Stock());

		Give(400, 400, 400, 100);
		Press(buy);
		Assert.True(SessionShipSavedData.Instance().IsShipPurchased("o116"), Errors());
		Assert.Equal((100, 200, 300, 100), Stock());
		Assert.Contains("o116", SessionShipSavedData.Instance().fleetShipsSelected.Cast<string>());   // in the fleet, not the hangar
		Assert.False(SessionShipSavedData.Instance().IsShipInInventory("o116"));
		// The bought ship flies in (the HUD's cut scene) and lands on the free platform, where it is built.
		Assert.True(TestWorld.RunUntil(() => station.allPlatformArray.Any(p => p.shipCode == "o116"), 300), Errors());
		PVPShipPlatform landed = station.allPlatformArray.First(p => p.shipCode == "o116");
		Assert.Equal(System.Array.IndexOf(station.allPlatformArray, landed), SessionShipSavedData.Instance().getShipData("o116").occupiedSpaceStationPlatformIndex);
		Assert.True(TestWorld.RunUntil(() => landed.GetComponent<FSShipStateMachine>().IsCurrentState<FSShipStateConstruct>(), 300), Errors());
		NoErrors();
	}

	/// <summary>The returning player (Boot) with o116 bought and built earlier: it stands in the fleet.</summary>
	internal static SessionShipSavedData BootWithFleetShip()
	{
		Boot();
		SessionShipSavedData ships = SessionShipSavedData.Instance();
		ships.UpdateShipPurchaseStatus("o116", true);   // a ship bought earlier, in the fleet
		ships.UpdateShipUnlockedStatus("o116", true);
		ships.SaveShipPurchased("o116", true);
		ships.SaveFleetShipData("o116");   // built, as its construction ends
		return ships;
	}

	[Fact]
	public void Making_a_fleet_ship_the_flagship_swaps_the_two_platforms_and_saves_the_flagship()
	{
		SessionShipSavedData ships = BootWithFleetShip();
		SpaceStation station = Fleet();
		Assert.Equal(("o395", "o116"), (station.allPlatformArray[0].shipCode, station.allPlatformArray[1].shipCode));

		TapPlatform(station, 1);
		Press(Hud.shipOptionpanel.transform.Find("FlagShipButton"));
		Press(Popup("Button1"));
		EngineLoop.RunFrames(30);

		Assert.Equal("o116", ships.currentFlagShipCode);
		Assert.True(ships.getShipData("o116").isFlagShip);
		Assert.False(ships.getShipData("o395").isFlagShip);
		Assert.Equal(("o116", "o395"), (station.allPlatformArray[0].shipCode, station.allPlatformArray[1].shipCode));
		Assert.Equal((0, 1), (ships.getShipData("o116").occupiedSpaceStationPlatformIndex, ships.getShipData("o395").occupiedSpaceStationPlatformIndex));
		NoErrors();
	}

	[Fact]
	public void A_scrapped_fleet_ship_pays_back_its_resale_value_and_leaves_the_fleet()
	{
		SessionShipSavedData ships = BootWithFleetShip();
		SpaceStation station = Fleet();
		var before = Stock();

		TapPlatform(station, 1);
		Press(Hud.shipOptionpanel.transform.Find("ScrapShipButton"));
		Press(Popup("Button1"));
		EngineLoop.RunFrames(30);

		// o116 cost 300 command, 200 research and 100 power; ShipScrapCostDivider (4) gives a quarter back.
		Assert.Equal((before.Item1 + 75, before.Item2 + 50, before.Item3 + 25, before.Item4), Stock());
		Assert.False(ships.IsShipPurchased("o116"));
		Assert.DoesNotContain("o116", ships.fleetShipsSelected.Cast<string>());
		Assert.DoesNotContain(station.allPlatformArray, p => p.shipCode == "o116");
		NoErrors();
	}
}
