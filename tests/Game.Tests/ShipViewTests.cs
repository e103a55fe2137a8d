using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// The ship view's rooms, the path search under its crew, and the rules the room jobs rest on.
/// The scene and its prefabs are not written: each test builds the objects the code looks up
/// (the HUD canvas with its named children, room tiles with their state machine).
/// </summary>
public class ShipViewTests
{
	// ---- the game as the Loader scene leaves it: MainDriver, master data, the HUD canvas ----

	/// <summary>A fresh world with MainDriver, gameinfo.json read as MainDriver reads it, and the HUD.</summary>
	internal static Hud Game()
	{
		TestWorld.Fresh();
		new GameObject("MainDriver", typeof(MainDriver));
		Hud hud = NewHud();
		bool read = false;
		GameInfoController.Instance().ReadGameInfo(Path.Combine(EngineSettings.DataDir, "gameinfo.json"), () => read = true);
		Assert.True(read);
		return hud;
	}

	/// <summary>The HUD canvas with the children Hud.Awake looks up; inspector references filled.</summary>
	internal static Hud NewHud()
	{
		Hud hud = null;
		EngineLoop.Batch(() =>
		{
			GameObject canvas = new GameObject("CommonHUDCanvas", typeof(RectTransform));
			Child(canvas, "HUD BottomPanel").AddComponent<HUDBottomPanel>();
			Child(Child(canvas, "StorePanelRoot"), "StorePanel").AddComponent<Animator>();
			GameObject info = Child(canvas, "PVP_ShipInfoBox");
			Child(info, "ShipName").AddComponent<UnityEngine.UI.Text>();
			foreach (string n in new[] { "HP", "SP", "Photons", "Phasers" })
				Child(Child(info, n), "count").AddComponent<UnityEngine.UI.Text>();
			Child(canvas, "FireAlertPanel");
			Object.DontDestroyOnLoad(canvas);
			hud = canvas.AddComponent<Hud>();
			GameObject side = Child(canvas, "SideButtonPanel");
			foreach (string b in new[] { "Settings Button ", "Officer Button", "Build Button", "Abort Button", "Ship Button" })
			{
				GameObject button = Child(side, b);
				button.AddComponent<UnityEngine.UI.Image>();
				button.AddComponent<UnityEngine.UI.Button>();
				Child(button, "Frame").AddComponent<UnityEngine.UI.Image>();
			}
			GameObject counter = Child(side.transform.Find("Build Button").gameObject, "CounterBg");
			counter.AddComponent<UnityEngine.UI.Image>();
			Child(counter, "ShipViewCounter").AddComponent<UnityEngine.UI.Text>();
			hud.go_SideButtonPanel = side.AddComponent<HUDSideButtonPanel>();
			Fill(hud.go_SideButtonPanel);
			hud.countryCode = "IN";
			Fill(hud);
		});
		return hud;
	}

	internal static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>
	/// Stands in for the inspector: every empty field of an engine type (GameObject, Text, Image,
	/// Button, Transform ...) gets a child object of that name with that component.
	/// </summary>
	internal static void Fill(Component owner)
	{
		for (Type t = owner.GetType(); t != null && t.Assembly == typeof(MainDriver).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.GetValue(owner) is object value && !(value is UnityEngine.Object o && o == null)) continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(owner, Child(owner.gameObject, f.Name));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
					&& (f.FieldType.Namespace ?? "").StartsWith("UnityEngine"))
				{
					GameObject go = Child(owner.gameObject, f.Name);
					f.SetValue(owner, f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform) ? go.transform : go.AddComponent(f.FieldType));
				}
			}
		}
	}

	// ---- path search ----

	/// <summary>A rows x cols grid of linked tiles; the tiles marked '#' in the picture are not walkable.</summary>
	static PathNode[,] Grid(params string[] picture)
	{
		int rows = picture.Length, cols = picture[0].Length;
		var grid = new PathNode[rows, cols];
		for (int r = 0; r < rows; r++)
			for (int c = 0; c < cols; c++)
			{
				var go = new GameObject("Tile[" + r + ", " + c + "]");
				if (picture[r][c] == '#') go.tag = Const.NONWALKABLE;
				grid[r, c] = go.AddComponent<PathNode>();
				grid[r, c]._row = r; grid[r, c]._col = c; grid[r, c]._index = r * cols + c;
			}
		for (int r = 0; r < rows; r++)
			for (int c = 0; c < cols; c++)
				foreach (var (dr, dc) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
					if (r + dr >= 0 && r + dr < rows && c + dc >= 0 && c + dc < cols && picture[r + dr][c + dc] != '#')
						grid[r, c].connections.Add(grid[r + dr, c + dc]);
		return grid;
	}

	static List<PathNode> Solve(PathNode from, PathNode to)
	{
		PathFinder finder = new GameObject("Mover").AddComponent<PathFinder>();
		finder.Init();
		finder.gridCreated = false;
		finder.CreateNodesList();
		finder.SetStartTarget(from.gameObject);
		finder.SetEndTarget(to.gameObject, false);
		return finder.solvedPath;
	}

	[Fact]
	public void PathFinder_takes_the_shortest_way_round_blocked_tiles_and_none_when_walled_off()
	{
		TestWorld.Fresh();
		PathNode[,] g = Grid(
			"....",
			".##.",
			"..#.",
			"....");
		List<PathNode> path = Solve(g[2, 1], g[1, 3]);
		// (2,1) -> (1,3) round the block: along the bottom is 5 steps, up and over the top 7.
		Assert.Equal(6, path.Count);
		Assert.Same(g[3, 2], path[2]);
		Assert.Same(g[2, 1], path[0]);
		Assert.Same(g[1, 3], path[^1]);
		for (int i = 1; i < path.Count; i++)
		{
			Assert.NotEqual(Const.NONWALKABLE, path[i].gameObject.tag);
			Assert.Equal(1, Math.Abs(path[i]._row - path[i - 1]._row) + Math.Abs(path[i]._col - path[i - 1]._col));
		}

		TestWorld.Fresh();
		g = Grid(
			"..#.",
			"..#.",
			"..#.");
		Assert.Empty(Solve(g[0, 0], g[2, 3]));
		// A blocked end tile cannot be entered unless the caller allows it.
		Assert.Empty(Solve(g[0, 1], g[0, 2]));
	}

	// ---- rules of the rooms ----

	/// <summary>A room tile at (row, col) with its state machine, started (master values read).</summary>
	internal static RoomStateMachine Tile(int row, int col)
	{
		RoomStateMachine rsm = null;
		EngineLoop.Batch(() =>
		{
			GameObject go = new GameObject("Room[" + row + ", " + col + "]");
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<PathNode>();
			rsm = go.AddComponent<RoomStateMachine>();
			rsm._row = row; rsm._col = col;
			Fill(rsm);
		});
		EngineLoop.Frame();
		return rsm;
	}

	[Fact]
	public void Storage_capacity_is_base_value_times_upgrade_level()
	{
		Game();
		RoomStateMachine rsm = Tile(3, 4);
		rsm.setMultiRoomParentRowCol("3,4");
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
		Game();
		RoomStateMachine rsm = Tile(0, 0);   // Start reads the step from the master values
		Assert.Equal(100, rsm.SuccessCalulatorForRush(0));
		Assert.Equal(40, rsm.SuccessCalulatorForRush(3));
		Assert.Equal(0, rsm.SuccessCalulatorForRush(5));
		Assert.Equal(0, rsm.SuccessCalulatorForRush(7));
	}

	// ---- a friend's ship ----

	[Fact]
	public void Friend_visit_allows_three_timer_advances_saved_to_the_friends_copy_only()
	{
		Game();
		GameObject driver = GameObject.Find("MainDriver");
		driver.AddComponent<FriendSessionManager>();
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		EngineLoop.SceneBuilder = scene =>
		{
			if (scene != nameof(Const.SCENE.FriendShipView)) return;
			new GameObject("Canvas", typeof(RectTransform));
			new GameObject("UIManager", typeof(UIManager));
			GameObject view = new GameObject("FriendShipViewSceneObject");
			view.SetActive(false);
			Fill(view.AddComponent<FriendShipView>());
			view.SetActive(true);
		};
		SceneManager.LoadScene(nameof(Const.SCENE.FriendShipView));
		EngineLoop.RunFrames(2);
		Assert.True(MainDriver.Instance().IsInFriendShipView());

		FriendRoomStateMachine room = new GameObject("Room[2, 3]", typeof(SpriteRenderer)).AddComponent<FriendRoomStateMachine>();
		room._row = 2; room._col = 3;
		EngineLoop.Frame();
		room.code = "o1"; room.roomID = 7;   // the friend's saved room, with work under way
		room._timer = new Timer(600, 1);
		for (int i = 0; i < 4; i++)
			FriendShipView.Instance().TakeActionOnFriendShipView("ADVTIME", room);

		Assert.Equal(180, room.advancedTime);
		string friendFile = FriendSessionManager.Instance().exportDownloadedSessionFilesLocation + "/shipViewData.json";
		Assert.True(File.Exists(friendFile));
		Assert.False(File.Exists(MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload/shipViewData.json"));
		Assert.Equal(180, SessionRoomSavedData.Instance().getRoomSavedData("o1_7").advancedTime);
	}

	// ---- what the room and fleet jobs leave in the save ----

	/// <summary>The stores as the next start reads them: singletons dropped, files read again.</summary>
	static void Reload()
	{
		TestWorld.ResetSingletons();
		new GameObject("MainDriver", typeof(MainDriver));
		SessionRoomSavedData.Instance().loadData();
		SessionShipSavedData.Instance().loadData();
	}

	[Fact]
	public void Placed_upgraded_and_sold_room_is_kept_in_the_room_save_across_a_restart()
	{
		Game();
		RoomStateMachine rsm = Tile(13, 4);
		RoomSessionData placed = SessionRoomSavedData.Instance().addRoomToShip("o1", SessionRoomSavedData.Instance().indexCount);
		placed._row = 13; placed._col = 4; placed.multiParentRowCol = "13,4";
		SessionRoomSavedData.Instance().SetRoomDataToStateMachine(rsm, placed);
		SessionRoomSavedData.Instance().saveRoomPurchased("o1");
		rsm.upgradeLevelCount = 2;
		SessionRoomSavedData.Instance().SaveRoomData(rsm);

		Reload();
		RoomSessionData saved = SessionRoomSavedData.Instance().getRoomSavedData("o1_" + rsm.roomID);
		Assert.NotNull(saved);
		Assert.Equal((13, 4, 2, "13,4", true), (saved._row, saved._col, saved.upgradeLevelCount, saved.multiParentRowCol, saved.isInShip));
		Assert.Equal(1, SessionRoomSavedData.Instance().getRoomPurchasedCount("o1"));
		Assert.Equal(rsm.roomID + 1, SessionRoomSavedData.Instance().indexCount);

		SessionRoomSavedData.Instance().removeRoomFromList(rsm);
		Reload();
		Assert.Null(SessionRoomSavedData.Instance().getRoomSavedData("o1_" + rsm.roomID));
	}

	[Fact]
	public void Bought_ship_and_chosen_flagship_are_kept_in_the_ship_save_across_a_restart()
	{
		Game();
		SessionShipSavedData ships = SessionShipSavedData.Instance();
		ships.currentFlagShipCode = "o116";
		ships.saveCurrentFlagShipCode();
		ships.SaveShipPurchased("o116", true);
		ships.UpdateShipPurchaseStatus("o395", true);
		ships.UpdateShipUnlockedStatus("o395", true);
		ships.SaveShipPurchased("o395", true);

		Reload();
		ships = SessionShipSavedData.Instance();
		Assert.Equal("o116", ships.currentFlagShipCode);
		Assert.True(ships.getShipData("o116").isFlagShip);
		Assert.True(ships.IsShipPurchased("o395"));
		Assert.False(ships.IsShipInInventory("o395"));
		Assert.False(ships.IsShipInInventory("o116"));
		Assert.False(ships.IsShipPurchased("o74"));
	}
}
