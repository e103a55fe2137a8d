using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// The rules the ship-view jobs rest on, on the booted ship view (ShipJobTests): the path search
/// under the crew, a storage room's capacity, a rush's chance, and what the room and ship saves
/// keep across a restart.
/// </summary>
public class ShipViewTests
{
	// ---- path search, on the ship's tiles ----

	/// <summary>The fewest steps from one node to another over the nodes' connections (breadth first).</summary>
	static int Steps(PathNode from, PathNode to)
	{
		var seen = new Dictionary<PathNode, int> { [from] = 0 };
		var queue = new Queue<PathNode>();
		queue.Enqueue(from);
		while (queue.Count > 0)
		{
			PathNode n = queue.Dequeue();
			if (n == to) return seen[n];
			foreach (PathNode next in n.connections)
				if (!seen.ContainsKey(next) && next.gameObject.tag != Const.NONWALKABLE) { seen[next] = seen[n] + 1; queue.Enqueue(next); }
		}
		return -1;
	}

	/// <summary>The path a crew member's path finder gives from one node to another.</summary>
	static List<PathNode> Solve(PathFinder finder, PathNode from, PathNode to, bool canEnterBlockedEnd = false)
	{
		finder.gridCreated = false;
		finder.CreateNodesList();
		finder.SetStartTarget(from.gameObject);
		finder.SetEndTarget(to.gameObject, canEnterBlockedEnd);
		return finder.solvedPath;
	}

	[Fact]
	public void The_crews_path_finder_takes_a_shortest_way_over_the_ships_tiles_and_none_into_a_blocked_tile()
	{
		ShipJobTests.Boot();
		PathFinder finder = SVPlayerManager.Instance()._crewList[0].GetComponent<SVPlayerStateMachine>()._pathFinder;
		List<PathNode> nodes = Ship.Instance()._roomsList.Concat(Ship.Instance()._staticRoomsList).Select(g => g.GetComponent<PathNode>()).ToList();
		PathNode from = nodes.OrderBy(n => n._row).ThenBy(n => n._col).First();
		PathNode to = nodes.Where(n => n._col != from._col).OrderByDescending(n => n._row).First();   // another floor

		List<PathNode> path = Solve(finder, from, to);
		Assert.Same(from, path[0]);
		Assert.Same(to, path[^1]);
		Assert.Equal(Steps(from, to), path.Count - 1);
		for (int i = 1; i < path.Count; i++)
			Assert.Contains(path[i], path[i - 1].connections);

		// A tile that is not walkable (a room where no one may enter) is no end, unless allowed.
		to.gameObject.tag = Const.NONWALKABLE;
		Assert.Empty(Solve(finder, from, to));
	}

	// ---- rules of the rooms ----

	[Fact]
	public void Storage_capacity_is_base_value_times_upgrade_level()
	{
		ShipJobTests.Boot();
		RoomStateMachine rsm = Ship.Instance()._roomsList.Select(g => g.GetComponent<RoomStateMachine>()).First(r => r.roomType == ShipView.RoomType.EmptyRoom);
		rsm.setMultiRoomParentRowCol(rsm._row + "," + rsm._col);
		rsm.roomType = ShipView.RoomType.BinResearchRoom;
		rsm.upgradeLevelCount = 3;
		rsm.ChangeStorageRoomCapacityOnLevelUp();
		Assert.Equal(Const.RESEARCH_STORAGE_ROOM_BASE_VALUE * 3, rsm.totalStorageCapacity);
		rsm.upgradeLevelCount = 0;
		rsm.ChangeStorageRoomCapacityOnLevelUp();
		Assert.Equal(0, rsm.totalStorageCapacity);
	}

	[Fact]
	public void Rush_chance_falls_twenty_points_a_rush_and_never_below_zero()
	{
		ShipJobTests.Boot();
		RoomStateMachine rsm = ShipRoomJobTests.CommandCenter();
		Assert.Equal(100, rsm.SuccessCalulatorForRush(0));
		Assert.Equal(40, rsm.SuccessCalulatorForRush(3));
		Assert.Equal(0, rsm.SuccessCalulatorForRush(5));
		Assert.Equal(0, rsm.SuccessCalulatorForRush(7));
	}

	// ---- what the room and fleet jobs leave in the save ----

	static RoomStateMachine RoomAt(int row, int col) => Ship.Instance().getNode(row, col).GetComponent<RoomStateMachine>();

	[Fact]
	public void A_built_and_upgraded_room_is_back_in_its_place_after_a_restart_and_a_sold_one_is_gone()
	{
		ShipJobTests.Boot();
		RoomStateMachine room = ShipRoomJobTests.CommandCenter();
		ShipJobTests.Tap(room);
		ShipJobTests.Press(ShipJobTests.Option("UpgradeButton"));
		ShipJobTests.Press(ShipJobTests.Popup("Button1"));
		ShipJobTests.Pass(room._timer, 3600 * 3);
		Assert.Equal(2, room.upgradeLevelCount);
		var (row, col, id) = (room._row, room._col, room.roomID);

		ShipJobTests.Restart();
		room = RoomAt(row, col);
		Assert.Equal(("o1", id, 2), (room.code, room.roomID, room.upgradeLevelCount));
		Assert.True(room.IsCurrentState<RoomStateIdle>(), ShipJobTests.Errors());
		Assert.Equal(1, SessionRoomSavedData.Instance().getRoomPurchasedCount("o1"));

		ShipJobTests.Tap(room);
		ShipJobTests.Press(ShipJobTests.Option("DeconstructButton"));
		ShipJobTests.Press(ShipJobTests.Popup("Button1"));
		EngineLoop.RunFrames(3);
		ShipJobTests.Restart();
		Assert.True(RoomAt(row, col).IsCurrentState<RoomStateEmpty>(), ShipJobTests.Errors());
		Assert.Null(SessionRoomSavedData.Instance().getRoomSavedData("o1_" + id));
		ShipJobTests.NoErrors();
	}

	[Fact]
	public void The_chosen_flagship_is_the_ship_the_ship_view_loads_after_a_restart()
	{
		SessionShipSavedData ships = ShipCrewJobTests.BootWithFleetShip();
		SpaceStation station = ShipCrewJobTests.Fleet();
		ShipCrewJobTests.TapPlatform(station, 1);
		ShipJobTests.Press(Hud.Instance().shipOptionpanel.transform.Find("FlagShipButton"));
		ShipJobTests.Press(ShipJobTests.Popup("Button1"));
		EngineLoop.RunFrames(30);

		ShipJobTests.Restart();
		ships = SessionShipSavedData.Instance();
		Assert.Equal("o116", ships.currentFlagShipCode);
		Assert.Equal("o116", Ship.Instance().name);   // the ship the ship view built
		Assert.True(ships.getShipData("o116").isFlagShip);
		Assert.False(ships.getShipData("o395").isFlagShip);
		Assert.True(ships.IsShipPurchased("o395"));
		Assert.False(ships.IsShipInInventory("o395"));
		ShipJobTests.NoErrors();
	}
}
