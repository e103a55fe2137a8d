using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// The ship-view room jobs the player runs from a room's options panel (upgrade, finish, repair,
/// rush, sell, move), crew and officers in rooms, resources, training, the sick bay, the fleet
/// setup and an officer story, on the ship ShipJobTests.ShipScene loads. The panels and popups
/// are prefabs that are not written: each test hands in objects with only the children the code
/// looks up.
/// </summary>
public class ShipRoomJobTests
{
	static Hud Hud => global::Hud.Instance();
	static int setupErrors;

	/// <summary>An object at the '/' path under root, made where missing, with the components on the last part.</summary>
	static GameObject At(GameObject root, string path, params Type[] components)
	{
		Transform t = root.transform;
		foreach (string part in path.Split('/'))
		{
			Transform next = t.Find(part);
			if (next == null)
			{
				next = new GameObject(part, typeof(RectTransform)).transform;
				next.SetParent(t, false);
			}
			t = next;
		}
		foreach (Type c in components)
			if (t.GetComponent(c) == null) t.gameObject.AddComponent(c);
		return t.gameObject;
	}

	/// <summary>A prefab template with texts, buttons and plain objects at the given paths.</summary>
	static void Prefab(string path, string[] texts, string[] buttons, params string[] plain)
	{
		Resources.StandInPrefabs[path] = EngineLoop.Prefab(Path.GetFileName(path), go =>
		{
			go.AddComponent<RectTransform>();
			At(go, "Background");   // child 1 is the panel the tweens move
			foreach (string p in plain) At(go, p);
			foreach (string b in buttons) At(go, b, typeof(Image), typeof(Button));
			foreach (string t in texts) At(go, t, typeof(Text), typeof(Outline));
		});
	}

	/// <summary>
	/// The ship view with a crew quarters (its crew free), the popups the room jobs open, the room
	/// options panel of the HUD, and the player's stock.
	/// </summary>
	static Ship Scene()
	{
		Ship ship = ShipJobTests.ShipScene();
		STGameManager.Instance().InitSpeedupCostOffsetFromMasterValues();   // the first step of Hud.initValues
		Hud.hurryResetTime = MVController.Instance().getMasterValueBasedOnKey("hurryresettime");   // as Hud.initValues: rushes within it count as in a row
		SessionShipSavedData.Instance().SaveShipPurchased("o116", false);   // the player's first ship, the flagship
		At(Hud.gameObject, "InGameAlerts", typeof(Image), typeof(PopUp));
		Prefab("Prefabs/Common/AlertwithResource",
			new[] { "Panel/titleText", "Panel/descText", "Panel/CostPanel/Text", "Panel/StoreButton/Text", "Panel/StoreButton/Cost/Text" }
				.Concat(new[] { "command", "research", "power", "dilithium", "xp", "probe" }.Select(r => "Panel/CostPanel/Scroll View/Viewport/Content/" + r + "/" + r + "Text")).ToArray(),
			new[] { "Panel/StoreButton", "Panel/Button1", "Panel/Button2" });
		Prefab("Prefabs/Common/AlertWithOneButton_New", new[] { "Panel/titleText", "Panel/descText", "Panel/Button1/Text", "Panel/Button2/Text", "Panel/Button3/Text" },
			new[] { "Panel/Button1", "Panel/Button2", "Panel/Button3" });
		Prefab("Prefabs/ShipView/RushAlertPopUp",
			new[] { "Panel/titleText", "Panel/descText", "Panel/Success", "Panel/Failure", "Panel/#sucessValue", "Panel/#redAlertStatus", "Panel/#sucessRateValue", "Panel/Button2/Text" },
			new[] { "Panel/Button1", "Panel/Button2", "Panel/Button3" },
			"Panel/Resource/#resourceResearchImage", "Panel/Resource/#resourceCommandImage", "Panel/Resource/#resourcePowerImage", "Panel/Resource/#resourceProbeImage");
		Prefab("Prefabs/ShipView/RoomFireAlert", new string[0], new string[0], "Canvas/Frame");
		Prefab("Prefabs/ShipView/ResourceCollectionFX_Anim", new string[0], new string[0], "Canvas/Frame");
		At(Resources.StandInPrefabs["Prefabs/ShipView/ResourceCollectionFX_Anim"], "Canvas/Frame/ResourceCollection", typeof(Image));
		foreach (string fly in new[] { "ResourceFlyCommand", "ResourceFlyResearch", "ResourceFlyPower", "ResourceFlyDilithium", "Probe" })
			Prefab("Prefabs/Common/" + fly, new string[0], new string[0]);
		foreach (Component bar in new Component[] { Hud._commandBar, Hud._researchBar, Hud._powerBar, Hud.DilithiumCountText })
			At(bar.transform.parent.gameObject, "flysourcedestinationObj");
		foreach (string landing in new[] { "cmd", "rsh", "pwr", "dil" })
			At(Hud._commandBar.transform.parent.gameObject, landing);
		// A level-2 player has been through the ship-view and fleet tutorials.
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_SHIPVIEW_COMPLETED, true);
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_FLEETSETUP_COMPLETED, true);
		Resources.StandInPrefabs["Prefabs/ShipView/LevelTextPrefab"] = EngineLoop.Prefab("LevelTextPrefab", go => go.AddComponent<TextMesh>());
		Resources.StandInPrefabs["Prefabs/ShipView/collectibleIcons"] = EngineLoop.Prefab("collectibleIcons", go =>
		{
			go.AddComponent<BoxCollider2D>();
			go.AddComponent<CollectResources>();
			foreach (string r in new[] { "Command", "Research", "Power", "Probe", "Dilithium" })
				At(go, r, typeof(SpriteRenderer)).SetActive(false);
		});

		// The room options panel (HUD prefab): Panel with the buttons RoomOptions_v3.OnEnable finds.
		GameObject options = Hud.go_RoomOptionsPanel;
		options.SetActive(false);
		GameObject panel = At(options, "Panel");
		foreach (string b in new[] { "DeconstructButton", "InventoryButton", "UpgradeButton", "MoveButton", "RushButton", "AssignButton", "UnAssignButton", "HealAllButton" })
			At(panel, b + "/Text", typeof(Text), typeof(Outline)).transform.parent.gameObject.AddComponent<Image>().gameObject.AddComponent<Button>();
		At(panel, "RushButton/HurryFill", typeof(Image));
		At(panel, "RushButton/HurryTimer", typeof(Text));
		At(panel, "UpgradeButton/FinishCost/CostText", typeof(Text));
		At(panel, "#CrewCount", typeof(Text));
		At(panel, "AssignedTxt", typeof(Text));
		At(panel, "Top", typeof(Image));
		At(panel, "Top/RoomName", typeof(Text));
		At(panel, "Top/Function txt", typeof(Text));
		panel.AddComponent<RoomOptions_v3>();
		Hud.roomSizeOffsetMultiplier = new[] { new Vector2(1, 1), new Vector2(1, 1) };   // inspector values

		// What Hud.initValues finds in the HUD prefab and the loader canvas holds.
		At(Hud.popupMsgGO, "Text", typeof(Text));
		Hud.popupMsgGO.AddComponent<Image>();
		Hud.go_SocialButton.AddComponent<Button>();
		foreach (string c in new[] { "Achievement", "Fleet", "Quark", "Quest", "ShipView", "Social", "Store", "System" })
		{
			GameObject counter = (GameObject)typeof(Hud).GetField(c + "Counter").GetValue(Hud);
			At(counter, c + "Counter", typeof(Text));
		}
		At(GameObject.Find("MainDriver"), "Facebook", typeof(FacebookManager));
		MainDriver.Instance().LoadingGO.AddComponent<GraphicRaycaster>();
		SessionManager.Instance().setUser("player1");
		new GameObject("Sounds").AddComponent<DontDestroyOnLoad>();   // the clip root SoundManager.Instance makes at the first start

		// What ShipView.Start (left out: it fetches the bundles) takes from the HUD: the fire alert panel.
		typeof(ShipView).GetField("fireAlertPanelGO", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(ShipView.Instance(), Hud.transform.Find("FireAlertPanel").gameObject);
		Prefab("Prefabs/ShipView/FireFX", new string[0], new string[0]);
		STGameManager.Instance().damagedRoomCodes = Ship.Instance().GetRoomObjectWithState(ShipView.RoomState.Damaged, ShipView.RoomState.Repair);   // as ShipView.PlaceRoom
		At(Hud.gameObject, "HUD BottomPanel", typeof(Animator));

		Hud._commandTotal = Hud._researchTotal = Hud._powerTotal = 5000;
		// A level-2 player (rooms unlock their first upgrade at level 2), XP towards level 3.
		Hud._currentLevel = 2;
		Hud._currentXPTotal = STGameManager.Instance().GetLevelData(2).points;
		Give(1000, 1000, 1000, 100);
		CrewQuarters();
		setupErrors = EngineLoop.LoggedExceptions.Count;
		return ship;
	}

	static string Errors() => string.Join("\n", EngineLoop.LoggedExceptions.Skip(setupErrors).Select(e => string.Join("\n", e.ToString().Split('\n').Take(6))));

	static void NoErrors() => Assert.True(EngineLoop.LoggedExceptions.Count == setupErrors, Errors());

	static void Give(int command, int research, int power, int dilithium)
	{
		(Hud._CollectibleCommand, Hud._CollectibleResearch, Hud._CollectiblePower, Hud._CollectibleDilithium) = (command, research, power, dilithium);
	}

	static (int, int, int, int) Stock() => (Hud._CollectibleCommand, Hud._CollectibleResearch, Hud._CollectiblePower, Hud._CollectibleDilithium);

	/// <summary>A finished crew quarters (o3) from the save at (1,1)-(2,1), placed as ShipView.PlaceRoom places saved rooms.</summary>
	static RoomStateMachine CrewQuarters()
	{
		RoomSessionData rsd = SessionRoomSavedData.Instance().addRoomToShip("o3", SessionRoomSavedData.Instance().indexCount);
		rsd.roomState = (int)ShipView.RoomState.Idle;
		rsd.multiParentRowCol = "1,1";
		RoomDataStruct rds = Utility.getRoomData("o3");
		ShipView sv = ShipView.Instance();
		Assert.True(sv.canPlaceRoom(rds.height, rds.width, Ship.Instance().getNode(1, 1).gameObject));
		for (int i = 0; i < sv.multipleRoomsList.Count; i++)
		{
			RoomStateMachine tile = sv.multipleRoomsList[i];
			tile.imageIndex = i;
			tile.setMultiRoomParentRowCol(i == 0 ? "1,1" : string.Empty);
			tile.isMultipleRoom = true;
			tile.multiRoomHeight = rds.height;
			tile.multiRoomWidth = rds.width;
			Ship.Instance().placeMultipleRoom(tile.gameObject, rds, rsd, true);
		}
		EngineLoop.RunFrames(3);
		return Ship.Instance().getNode(1, 1).GetComponent<RoomStateMachine>();
	}

	/// <summary>Builds a room from the store (the card's build button) on the first free tile.</summary>
	static RoomStateMachine Build(string code)
	{
		GameObject card = (GameObject)Object.Instantiate(Resources.Load("Prefabs/ShipView/RoomNew", typeof(GameObject)));
		RoomThumbnail rt = card.GetComponent<RoomThumbnail>();
		rt.Init(GameInfoController.Instance().GetRoomDataDict()[code]);
		RoomStore.Instance.roomthumbnailDict[code] = rt;
		rt.BuildButtonAction();
		EngineLoop.Frame();
		return Ship.Instance().placedRoomsList.Select(g => g.GetComponent<RoomStateMachine>()).Last(r => r.code == code);
	}

	/// <summary>The player taps the room: UIManager marks it and, once zoomed, the HUD opens its options.</summary>
	static RoomOptions_v3 Tap(RoomStateMachine room)
	{
		Hud.ShowRoomOptions(false);
		ShipView.Instance()._uiManager.roomActions(room.gameObject);
		Hud.ShowRoomOptions(true, room);
		return Hud.go_RoomOptionsPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>();
	}

	static Button PopupButton(string name) => PopUp.Instance()._popupObject.transform.Find("Panel/" + name).GetComponent<Button>();

	/// <summary>Lets the given seconds of game time pass on the room's running timer.</summary>
	static void Pass(RoomStateMachine room, int seconds)
	{
		room._timer.updateTimer(seconds);
		EngineLoop.RunFrames(3);
	}

	/// <summary>A finished command center (o1): built from the store and finished with dilithium.</summary>
	static RoomStateMachine CommandCenter()
	{
		RoomStateMachine room = Build("o1");
		Tap(room).UpgradeAndSpeedUpButtonAction();
		EngineLoop.RunFrames(30);
		Hud.ShowRoomOptions(false);
		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		return room;
	}

	/// <summary>The player assigns a free crew member to the room; the crew member walks there.</summary>
	static SVPlayerStateMachine Assign(RoomStateMachine room)
	{
		int before = room.assignedCharacters.Count;
		Tap(room).AssignButtonAction();
		Assert.True(EngineLoop.RunUntil(() => room.assignedCharacters.Count > before && room.IsCurrentState<RoomStateAssisgned>(), 3000), Errors());
		Hud.ShowRoomOptions(false);
		return room.assignedCharacters.Last();
	}

	// ---- J8 crew in rooms ----

	[Fact]
	public void Assigned_crew_walks_to_the_room_which_starts_working_and_unassign_sends_it_home()
	{
		Scene();
		RoomStateMachine room = CommandCenter();
		Assert.True(SVPlayerManager.Instance().isCrewAvailable());

		SVPlayerStateMachine crew = Assign(room);
		Assert.True(crew.IsCurrentState<SVPlayerStateWork>(), Errors());
		Assert.Same(room.gameObject, crew.associatedRoom);
		Assert.NotNull(room._timer);   // the work schedule runs
		Assert.Contains(crew.code + "," + room.imageIndex, SessionRoomSavedData.Instance().getRoomSavedData("o1_" + room.roomID).assignedCrewCodes.Cast<string>());

		Tap(room).UnAssignButtonAction();
		Assert.True(EngineLoop.RunUntil(() => room.assignedCharacters.Count == 0, 3000), Errors());
		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		Assert.Empty(SessionRoomSavedData.Instance().getRoomSavedData("o1_" + room.roomID).assignedCrewCodes.Cast<string>());
		Assert.True(EngineLoop.RunUntil(() => crew.associatedRoom == crew._crewRoomParent, 3000), Errors());
		NoErrors();
	}

	/// <summary>A tap (press and release) at a point of the world, as the player's finger.</summary>
	static void TapAt(Vector3 world)
	{
		Input.SetMousePosition(Camera.main.WorldToScreenPoint(world));
		Input.SetMouseButton(0, true);
		EngineLoop.Frame();
		Input.SetMouseButton(0, false);
		EngineLoop.Frame();
	}

	// ---- J9 generate and collect ----

	[Fact]
	public void A_staffed_command_center_fills_its_collectible_and_a_tap_on_it_collects_the_command()
	{
		Scene();
		RoomStateMachine room = CommandCenter();
		Assign(room);
		int before = Hud._CollectibleCommand;

		Pass(room, 3600);
		Transform icon = room.transform.Find("collectibleIcons");
		Assert.True(icon.gameObject.activeInHierarchy, Errors());
		Assert.True(icon.Find("Command").gameObject.activeSelf);

		TapAt(icon.position);
		EngineLoop.RunFrames(60);   // the icon flies to the HUD bar
		NoErrors();
		Assert.Equal(before + 10, Hud._CollectibleCommand);   // o1: 10 command an hour at level 1
		Assert.True(room.IsCurrentState<RoomStateAssisgned>(), Errors());   // the crew starts the next round
		Assert.False(room._timer.isTimerCompleted);
		NoErrors();
	}

	// ---- J7 room actions ----

	[Fact]
	public void Selling_a_room_refunds_a_quarter_of_its_base_cost_and_frees_the_tile()
	{
		Scene();
		RoomStateMachine room = CommandCenter();
		int row = room._row, col = room._col, id = room.roomID;
		int before = Hud._CollectibleCommand;

		Tap(room).DeconstructionButtonAction();
		PopupButton("Button1").onClick.Invoke();
		EngineLoop.RunFrames(3);

		// o1 costs 50 command; RoomsResaleCost 4 gives back 12 (whole units).
		Assert.Equal(before + 12, Hud._CollectibleCommand);
		RoomStateMachine tile = Ship.Instance().getNode(row, col).GetComponent<RoomStateMachine>();
		Assert.True(tile.IsCurrentState<RoomStateEmpty>(), Errors());
		Assert.DoesNotContain(tile.gameObject, Ship.Instance().placedRoomsList);
		Assert.Null(SessionRoomSavedData.Instance().getRoomSavedData("o1_" + id));
		NoErrors();
	}

	/// <summary>The rush popup's RUSH button on a working room, once its hurry has recharged; the outcome shows after the rush time.</summary>
	static void Rush(RoomStateMachine room)
	{
		if (room._hurryTimer != null) room._hurryTimer.updateTimer(3600);
		RoomOptions_v3 options = Tap(room);
		EngineLoop.Frame();   // the options panel sees the recharge
		Assert.True(room._hurryActive, Errors());
		options.RushButtonAction();
		Transform popup = Hud.transform.Find("RushAlertPopUp");
		popup.transform.Find("Panel/Button2").GetComponent<Button>().onClick.Invoke();
		EngineLoop.RunFrames(5 * 30);
	}

	[Fact]
	public void A_rush_at_full_chance_finishes_the_work_and_a_rush_at_no_chance_sets_the_room_on_fire()
	{
		Scene();
		RoomStateMachine room = CommandCenter();
		Assign(room);

		Rush(room);   // first rush: 100% chance
		Assert.True(room.transform.Find("collectibleIcons").gameObject.activeInHierarchy, Errors());
		Assert.Equal(1, room._iRushCounter);
		TapAt(room.transform.Find("collectibleIcons").position);
		EngineLoop.RunFrames(3);
		Assert.True(room.IsCurrentState<RoomStateAssisgned>(), Errors());

		room._iRushCounter = 5;   // five rushes in a row: no chance left
		room.lastTimeHurry = room.GetCurrentTime();
		Rush(room);
		Assert.Equal(RoomStateMachine.RoomSelectionType.Fire, room._roomSelectionType);
		Assert.True(room.IsCurrentState<RoomStateDecay>(), Errors());
		Assert.Equal(0, room._iRushCounter);
		Assert.NotNull(room.transform.Find("RoomFireAlert"));
		Pass(room, 10);
		Assert.True(room.GetHealth() < room.MAX_HEALTH_POINTS);   // the fire eats the room's health

		// The fire burns out (FireAlertMagicNumber seconds shared by the crew) and leaves the room damaged.
		Pass(room, 60);
		Assert.True(room.IsCurrentState<RoomStateDamaged>(), Errors());
		Assert.True(EngineLoop.RunUntil(() => room.assignedCharacters.Count == 0, 300), Errors());   // the crew leaves the wreck

		// Repair: the relabelled upgrade button, paid on confirm, done by a crew member.
		var before = Stock();
		Tap(room).UpgradeAndSpeedUpButtonAction();
		PopupButton("Button1").onClick.Invoke();
		Assert.True(EngineLoop.RunUntil(() => room.IsCurrentState<RoomStateRepair>(), 3000), Errors());
		Assert.Equal(before.Item1 - 10, Stock().Item1);   // o1 repair cost at level 1
		Pass(room, 3600);
		Assert.True(EngineLoop.RunUntil(() => room.IsCurrentState<RoomStateIdle>(), 300), Errors());
		Assert.Null(room._timer);
		NoErrors();
	}


	[Fact]
	public void Finish_pays_dilithium_for_the_build_and_upgrade_takes_its_cost_and_raises_the_level()
	{
		Scene();
		RoomStateMachine room = Build("o1");
		Assert.True(room.IsCurrentState<RoomStateConstructing>(), Errors());

		// Finish: the upgrade button shows the paid finish while the room is building.
		RoomOptions_v3 options = Tap(room);
		int price = STGameManager.Instance().GetRequiredDilithium(room._timer.getRemainingTime(), Const.Dilithium_Type.ROOM_CONSTRUCTION);
		Assert.True(price > 0);
		var before = Stock();
		options.UpgradeAndSpeedUpButtonAction();
		EngineLoop.RunFrames(30);   // the builder walks back to the crew quarters
		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		Assert.Empty(room.assignedCharacters);
		Assert.Equal(before.Item4 - price, Stock().Item4);

		// Upgrade: a level-1 command center unlocks its next level at player level 2.
		Assert.Equal(1, room.upgradeLevelCount);
		options = Tap(room);
		options.UpgradeAndSpeedUpButtonAction();
		PopupButton("Button1").onClick.Invoke();
		EngineLoop.RunFrames(3);
		Assert.True(room.IsCurrentState<RoomStateUpgrade>(), Errors());
		Assert.Equal(before.Item1 - 100, Stock().Item1);   // o1 upgrade cost at level 1
		Pass(room, 3600 * 3);
		Assert.True(room.IsCurrentState<RoomStateIdle>(), Errors());
		Assert.Equal(2, room.upgradeLevelCount);
		Assert.Equal(2, SessionRoomSavedData.Instance().getRoomSavedData("o1_" + room.roomID).upgradeLevelCount);
		NoErrors();
	}
}
