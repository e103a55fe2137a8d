using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The ship-view jobs as the player plays them, on a returning player's ship view booted through
/// SceneRoots (TestWorld.Player: the flagship o395 with its crew quarters, two crew and the
/// captain o3002): the HUD's and the room store's buttons, taps on the ship's rooms, the room
/// options' buttons and the popups they open. The helpers here serve the other ship test classes.
/// </summary>
public class ShipJobTests
{
	internal static Hud Hud => global::Hud.Instance();
	static int s_Errors;

	// ---- the ship view, standing ----

	/// <summary>
	/// The returning player's ship view once its launch zoom is over, the player at the given level
	/// with 400 command, research and power (under the flagship's storage of 500) and 100
	/// dilithium; exceptions logged from here on count as the job's.
	/// </summary>
	internal static Ship Boot(int level = 2)
	{
		TestWorld.Player();
		Stand();
		Hud._currentLevel = level;
		Give(400, 400, 400, 100);
		s_Errors = EngineLoop.LoggedExceptions.Count;
		return Ship.Instance();
	}

	/// <summary>
	/// The game started again on the same device (its saves and PlayerPrefs; the server keeps its
	/// users), until the ship view stands; the player's level and stock are what the game saved.
	/// </summary>
	internal static void Restart()
	{
		TestWorld.Restart(EngineSettings.PersistentDataPath);
		Stand();
		s_Errors = EngineLoop.LoggedExceptions.Count;
	}

	/// <summary>Runs until the ship view stands: rooms and crew placed, the launch zoom over.</summary>
	internal static void Stand()
	{
		Assert.True(TestWorld.RunUntil(() => ShipView.Instance() != null && ShipView.Instance().isShipLoaded && !ShipView.Instance().zoomShipOnLaunch
			&& SVPlayerManager.Instance()._crewList.Count > 0, 900), TestWorld.Logged());
		EngineLoop.RunFrames(30);
	}

	internal static string Errors() => string.Join("\n", EngineLoop.LoggedExceptions.Skip(s_Errors).Select(e => string.Join("\n", e.ToString().Split('\n').Take(6))));

	internal static void NoErrors() => Assert.True(EngineLoop.LoggedExceptions.Count == s_Errors, Errors());

	/// <summary>The player's stock (as a saved session hands it to the HUD).</summary>
	internal static void Give(int command, int research, int power, int dilithium) =>
		(Hud._CollectibleCommand, Hud._CollectibleResearch, Hud._CollectiblePower, Hud._CollectibleDilithium) = (command, research, power, dilithium);

	internal static (int, int, int, int) Stock() => (Hud._CollectibleCommand, Hud._CollectibleResearch, Hud._CollectiblePower, Hud._CollectibleDilithium);

	// ---- what the player presses and taps ----

	internal static void Press(Transform button)
	{
		Assert.True(button != null, "no such button\n" + Errors());
		button.GetComponent<Button>().Press();
	}

	/// <summary>A button of the room store panel (its lists' cards and tabs).</summary>
	internal static Transform Store(string path) => Hud.roomStorePanel.transform.Find(path);

	/// <summary>A button of the open popup (PopUp's alert).</summary>
	internal static Transform Popup(string name) => PopUp.Instance()._popupObject.transform.Find("Panel/" + name);

	/// <summary>A button of the room options over the tapped room.</summary>
	internal static Transform Option(string name) => Hud.go_RoomOptionsPanel.transform.Find("Panel/" + name);

	/// <summary>A finger's tap at a point of the world (a touch for the ship's rooms, the mouse for what reads it).</summary>
	internal static void TapAt(Vector3 world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		Input.SetMousePosition(screen);
		Input.SetTouches(new Touch { phase = TouchPhase.Began, position = screen });
		Input.SetMouseButton(0, true);
		EngineLoop.Frame();
		Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = screen });
		Input.SetMouseButton(0, false);
		EngineLoop.Frame();
		Input.SetTouches();
	}

	/// <summary>A point of the room's (parent) tile where a tap reaches the room, not a crew member standing in it.</summary>
	internal static Vector3 Inside(RoomStateMachine room)
	{
		GameObject tile = ShipView.Instance().getParentRoom(room.gameObject);
		int layers = LayerMask.GetMask("Player") | LayerMask.GetMask("Default");
		for (float y = 0.4f; y > -0.5f; y -= 0.1f)
			for (float x = -0.4f; x < 0.5f; x += 0.1f)
			{
				Vector3 point = tile.transform.position + new Vector3(x, y, 0f);
				if (Physics2D.Raycast(point, Vector2.zero, 1000f, layers).collider?.gameObject == tile) return point;
			}
		throw new InvalidOperationException("no free spot on " + tile.name);
	}

	internal static bool OptionsOpen => Hud.go_RoomOptionsPanel.activeSelf;

	/// <summary>Closes the room options the way the player does (a tap on the ship); waits until the view has zoomed out.</summary>
	internal static void CloseOptions()
	{
		if (OptionsOpen) TapAt(Inside(UIManager.Instance().filledRoomClicked.GetComponent<RoomStateMachine>()));
		Assert.True(TestWorld.RunUntil(() => !OptionsOpen && !ShipView.Instance().backToNormalPos, 300), Errors());
	}

	/// <summary>The player taps the room: the view zooms on it and the HUD opens its options.</summary>
	internal static void Tap(RoomStateMachine room)
	{
		CloseOptions();
		TapAt(Inside(room));
		Assert.True(TestWorld.RunUntil(() => OptionsOpen, 300), "no options for " + room.name + "\n" + Errors());
	}

	/// <summary>Builds a room from the store: the side panel's build button, the room's tab, then the card's BUILD.</summary>
	internal static RoomStateMachine Build(string code, string tab = "CommandTab")
	{
		CloseOptions();
		Press(Hud.go_SideButtonPanel.buildButtonObject.transform);
		Press(Store("TabHolder/" + tab));
		Press(Store("RoomsScroll View/Viewport/Content/" + code + "/BuildButton"));
		EngineLoop.Frame();
		return Ship.Instance().placedRoomsList.Select(g => g.GetComponent<RoomStateMachine>()).Last(r => r.code == code);
	}

	/// <summary>Lets the given seconds of game time pass on a running timer (the game's timers read the clock).</summary>
	internal static void Pass(Timer timer, int seconds, int frames = 5)
	{
		timer.updateTimer(seconds);
		EngineLoop.RunFrames(frames);
	}

	// ---- build and place a room ----

	[Fact]
	public void Building_a_room_from_the_store_takes_its_cost_places_it_under_construction_and_saves_it()
	{
		Boot();
		var before = Stock();

		RoomStateMachine room = Build("o1");

		// The first o1 costs its base 50 command times RoomCostIncrementValue (1.5) once.
		Assert.Equal((before.Item1 - 75, before.Item2, before.Item3, before.Item4), Stock());
		Assert.True(room.IsCurrentState<RoomStateConstructing>(), Errors());
		Assert.Equal(1, SessionRoomSavedData.Instance().getRoomPurchasedCount("o1"));
		RoomSessionData saved = SessionRoomSavedData.Instance().getRoomSavedData("o1_" + room.roomID);
		Assert.Equal((room._row, room._col, true), (saved._row, saved._col, saved.isInShip));
		NoErrors();
	}

	[Fact]
	public void A_room_under_construction_at_quit_is_there_after_a_restart_and_finishes()
	{
		Boot();
		RoomStateMachine built = Build("o1");
		var (row, col, id) = (built._row, built._col, built.roomID);

		TestWorld.Restart(EngineSettings.PersistentDataPath);
		s_Errors = 0;
		Stand();
		RoomStateMachine room = Ship.Instance().getNode(row, col).GetComponent<RoomStateMachine>();
		Assert.Equal(("o1", id), (room.code, room.roomID));
		Assert.True(room.IsCurrentState<RoomStateConstructing>() && room._timer != null, Errors());
		Pass(room._timer, 3600);
		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		NoErrors();
	}

	[Fact]
	public void A_room_too_dear_is_not_built()
	{
		Boot();
		Give(74, 400, 400, 0);   // o1 costs 75 command, and no dilithium to make up for it
		int placed = Ship.Instance().placedRoomsList.Count;

		Press(Hud.go_SideButtonPanel.buildButtonObject.transform);
		Press(Store("RoomsScroll View/Viewport/Content/o1/BuildButton"));
		EngineLoop.Frame();

		Assert.Equal(placed, Ship.Instance().placedRoomsList.Count);
		Assert.Equal((74, 400, 400, 0), Stock());
		Assert.Equal(0, SessionRoomSavedData.Instance().getRoomPurchasedCount("o1"));
	}
}
