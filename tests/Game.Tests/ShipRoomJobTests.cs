using System.Linq;
using UnityEngine;
using Xunit;
using static ShipJobTests;

/// <summary>
/// The room jobs the player runs from a room's options (finish, upgrade, sell, rush, repair) and
/// the crew's work in a room (assign, collect, unassign), on the booted ship view (ShipJobTests).
/// </summary>
public class ShipRoomJobTests
{
	static Hud Hud => global::Hud.Instance();

	/// <summary>A command center (o1) built from the store and finished at once with dilithium.</summary>
	internal static RoomStateMachine CommandCenter()
	{
		RoomStateMachine room = Build("o1");
		Finish(room);
		return room;
	}

	/// <summary>The room being built, finished with its FINISH button (the options open once it is built).</summary>
	static void Finish(RoomStateMachine room)
	{
		Assert.True(TestWorld.RunUntil(() => OptionsOpen, 300), Errors());
		Press(Option("UpgradeButton"));
		// Done: the builder walks back to the crew quarters.
		Assert.True(TestWorld.RunUntil(() => room.IsCurrentState<RoomStateIdle>() && room.assignedCharacters.Count == 0, 3000), Errors());
	}

	/// <summary>The player assigns a free crew member to the room; the crew member walks there and starts working.</summary>
	internal static SVPlayerStateMachine Assign(RoomStateMachine room)
	{
		int before = room.assignedCharacters.Count;
		Tap(room);
		Press(Option("AssignButton"));
		Assert.True(EngineLoop.RunUntil(() => room.assignedCharacters.Count > before && room.IsCurrentState<RoomStateAssisgned>(), 3000), Errors());
		return room.assignedCharacters.Last();
	}

	// ---- finish and upgrade ----

	[Fact]
	public void Finish_pays_dilithium_for_the_build_and_upgrade_takes_its_cost_and_raises_the_level()
	{
		Boot();
		RoomStateMachine room = Build("o1");
		Assert.True(TestWorld.RunUntil(() => OptionsOpen, 300), Errors());
		int price = STGameManager.Instance().GetRequiredDilithium(room._timer.getRemainingTime(), Const.Dilithium_Type.ROOM_CONSTRUCTION);
		Assert.True(price > 0);
		var before = Stock();

		Press(Option("UpgradeButton"));   // FINISH while it is being built
		Assert.True(TestWorld.RunUntil(() => room.IsCurrentState<RoomStateIdle>() && room.assignedCharacters.Count == 0, 3000), Errors());
		Assert.Equal(before.Item4 - price, Stock().Item4);

		// A level-1 command center unlocks its next level at player level 2: UPGRADE, and yes.
		Tap(room);
		Press(Option("UpgradeButton"));
		Press(Popup("Button1"));
		EngineLoop.RunFrames(3);
		Assert.True(room.IsCurrentState<RoomStateUpgrade>(), Errors());
		Assert.Equal(before.Item1 - 100, Stock().Item1);   // o1 upgrade cost at level 1
		Pass(room._timer, 3600 * 3);
		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		Assert.Equal(2, room.upgradeLevelCount);
		Assert.Equal(2, SessionRoomSavedData.Instance().getRoomSavedData("o1_" + room.roomID).upgradeLevelCount);
		NoErrors();
	}

	[Fact]
	public void Builders_of_rooms_finished_at_once_go_home_free_and_a_third_room_is_built()
	{
		Boot();
		Finish(Build("o2"));
		EngineLoop.RunFrames(30);   // past the builder's spawn delay
		Finish(Build("o1"));
		EngineLoop.RunFrames(30);

		Assert.All(SVPlayerManager.Instance()._crewList, c => Assert.True(c.GetComponent<SVPlayerStateMachine>().IsCurrentState<SVPlayerStateIdle>(), c.name));
		int placed = Ship.Instance().placedRoomsList.Count;
		RoomStateMachine third = Build("o1");
		Assert.Equal(placed + 1, Ship.Instance().placedRoomsList.Count);
		Assert.True(third.IsCurrentState<RoomStateConstructing>(), Errors());
		NoErrors();
	}

	[Fact]
	public void A_room_is_not_upgraded_before_the_player_level_that_unlocks_it()
	{
		Boot(level: 1);
		RoomStateMachine room = CommandCenter();
		var before = Stock();

		Tap(room);
		Press(Option("UpgradeButton"));
		if (PopUp.IsPopupExists()) Press(Popup("Button1"));
		EngineLoop.RunFrames(3);

		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		Assert.Equal(1, room.upgradeLevelCount);
		Assert.Equal(before, Stock());
	}

	// ---- sell ----

	[Fact]
	public void Selling_a_room_refunds_a_quarter_of_its_base_cost_and_frees_the_tile()
	{
		Boot();
		RoomStateMachine room = CommandCenter();
		int row = room._row, col = room._col, id = room.roomID;
		int before = Hud._CollectibleCommand;

		Tap(room);
		Press(Option("DeconstructButton"));
		Press(Popup("Button1"));
		EngineLoop.RunFrames(3);

		// o1 costs 50 command; RoomsResaleCost 4 gives back 12 (whole units).
		Assert.Equal(before + 12, Hud._CollectibleCommand);
		RoomStateMachine tile = Ship.Instance().getNode(row, col).GetComponent<RoomStateMachine>();
		Assert.True(tile.IsCurrentState<RoomStateEmpty>(), Errors());
		Assert.DoesNotContain(tile.gameObject, Ship.Instance().placedRoomsList);
		Assert.Null(SessionRoomSavedData.Instance().getRoomSavedData("o1_" + id));
		NoErrors();
	}

	// ---- crew in rooms, generate and collect ----

	[Fact]
	public void Assigned_crew_walks_to_the_room_which_starts_working_and_unassign_sends_it_home()
	{
		Boot();
		RoomStateMachine room = CommandCenter();

		SVPlayerStateMachine crew = Assign(room);
		Assert.True(crew.IsCurrentState<SVPlayerStateWork>(), Errors());
		Assert.Same(room.gameObject, crew.associatedRoom);
		Assert.NotNull(room._timer);   // the work schedule runs
		Assert.Contains(crew.code + "," + room.imageIndex, SessionRoomSavedData.Instance().getRoomSavedData("o1_" + room.roomID).assignedCrewCodes.Cast<string>());

		Tap(room);
		Press(Option("UnAssignButton"));
		Assert.True(EngineLoop.RunUntil(() => room.assignedCharacters.Count == 0, 3000), Errors());
		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		Assert.Empty(SessionRoomSavedData.Instance().getRoomSavedData("o1_" + room.roomID).assignedCrewCodes.Cast<string>());
		Assert.True(EngineLoop.RunUntil(() => crew.associatedRoom == crew._crewRoomParent, 3000), Errors());
		NoErrors();
	}

	[Fact]
	public void A_staffed_command_center_fills_its_collectible_and_a_tap_on_it_collects_the_command()
	{
		Boot();
		RoomStateMachine room = CommandCenter();
		Assign(room);
		CloseOptions();
		int before = Hud._CollectibleCommand;

		Pass(room._timer, 3600);
		Transform icon = room.transform.Find("collectibleIcons");
		Assert.True(icon.gameObject.activeInHierarchy, Errors());
		Assert.True(icon.Find("Command").gameObject.activeSelf);

		TapAt(icon.position);
		EngineLoop.RunFrames(60);   // the icon flies to the HUD bar
		Assert.Equal(before + 10, Hud._CollectibleCommand);   // o1: 10 command an hour at level 1
		Assert.True(room.IsCurrentState<RoomStateAssisgned>(), Errors());   // the crew starts the next round
		Assert.False(room._timer.isTimerCompleted);
		NoErrors();
	}

	// ---- rush, fire and repair ----

	/// <summary>RUSH on a working room once its hurry has recharged, and RUSH in the popup; the outcome shows after the rush time.</summary>
	internal static void Rush(RoomStateMachine room)
	{
		if (room._hurryTimer != null) room._hurryTimer.updateTimer(3600);
		Tap(room);
		EngineLoop.Frame();   // the options see the recharge
		Assert.True(room._hurryActive, Errors());
		Press(Option("RushButton"));
		Press(Hud.transform.Find("RushAlertPopUp/Panel/Button2"));
		EngineLoop.RunFrames(5 * 30);
	}

	[Fact]
	public void A_rush_at_full_chance_finishes_the_work_and_a_rush_at_no_chance_sets_the_room_on_fire_which_is_repaired()
	{
		Boot();
		RoomStateMachine room = CommandCenter();
		Assign(room);

		Rush(room);   // first rush: 100% chance
		Assert.True(room.transform.Find("collectibleIcons").gameObject.activeInHierarchy, Errors());
		Assert.Equal(1, room._iRushCounter);
		CloseOptions();
		TapAt(room.transform.Find("collectibleIcons").position);
		EngineLoop.RunFrames(3);
		Assert.True(room.IsCurrentState<RoomStateAssisgned>(), Errors());
		Assert.True(TestWorld.RunUntil(() => room._skillText == null, 120));   // the collected amount floats up and goes

		room._iRushCounter = 5;   // five rushes in a row: no chance left
		room.lastTimeHurry = room.GetCurrentTime();
		Rush(room);
		Assert.Equal(RoomStateMachine.RoomSelectionType.Fire, room._roomSelectionType);
		Assert.True(room.IsCurrentState<RoomStateDecay>(), Errors());
		Assert.Equal(0, room._iRushCounter);
		Assert.NotNull(room.transform.Find("RoomFireAlert"));
		Pass(room._timer, 10);
		Assert.True(room.GetHealth() < room.MAX_HEALTH_POINTS);   // the fire eats the room's health

		// The fire burns out (FireAlertMagicNumber seconds shared by the crew) and leaves the room damaged.
		Pass(room._timer, 60);
		Assert.True(room.IsCurrentState<RoomStateDamaged>(), Errors());
		Assert.True(EngineLoop.RunUntil(() => room.assignedCharacters.Count == 0, 300), Errors());   // the crew leaves the wreck

		// Repair: the relabelled upgrade button, paid on yes, done by a crew member.
		var before = Stock();
		Tap(room);
		Press(Option("UpgradeButton"));
		Press(Popup("Button1"));
		Assert.True(EngineLoop.RunUntil(() => room.IsCurrentState<RoomStateRepair>(), 3000), Errors());
		Assert.Equal(before.Item1 - 10, Stock().Item1);   // o1 repair cost at level 1
		Pass(room._timer, 3600);
		Assert.True(EngineLoop.RunUntil(() => room.IsCurrentState<RoomStateIdle>(), 300), Errors());
		Assert.Null(room._timer);
		NoErrors();
	}
}
