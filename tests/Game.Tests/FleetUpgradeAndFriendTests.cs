using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static ShipJobTests;

/// <summary>
/// Two ship jobs: upgrading a fleet ship from the ship upgrade store (the fleet of
/// ShipCrewJobTests), and visiting a friend's ship, where the player collects and advances the
/// friend's work with the visit's three actions; on the booted game (ShipJobTests).
/// </summary>
public class FleetUpgradeAndFriendTests
{
	static Hud Hud => global::Hud.Instance();

	/// <summary>The upgrade store's card i of the ship in the ship options, and whether it can be tapped.</summary>
	static Transform UpgradeCard(int i) => ShipUpgradeStore.Instance().allShipUpgradeThumbnails[i].transform.Find("UpgradeButton");

	static bool Tappable(int i) => UpgradeCard(i).gameObject.activeInHierarchy && UpgradeCard(i).GetComponent<UnityEngine.UI.Button>().interactable;

	[Fact]
	public void The_first_upgrade_card_of_a_new_ship_starts_the_upgrade_and_each_finished_upgrade_makes_the_next_card_tappable()
	{
		Boot();
		SpaceStation station = ShipCrewJobTests.Fleet();
		ShipCrewJobTests.TapPlatform(station, 0);   // the flagship o395, its options open
		Press(Hud.shipOptionpanel.transform.Find("UpgradeButton"));   // the ship upgrade store
		EngineLoop.RunFrames(3);
		Assert.Equal(2, ShipUpgradeStore.Instance().allShipUpgradeThumbnails.Count);   // o395: o197, o181
		Assert.True(Tappable(0), Errors());
		Assert.False(Tappable(1));
		var before = Stock();

		Press(UpgradeCard(0));   // o197: 100 command, 60 minutes
		EngineLoop.RunFrames(3);
		FSShipStateMachine ship = station.allPlatformArray[0].GetComponent<FSShipStateMachine>();
		Assert.True(ship.IsCurrentState<FSShipStateUpgrade>(), Errors());
		Assert.Equal((before.Item1 - 100, before.Item2, before.Item3), (Stock().Item1, Stock().Item2, Stock().Item3));
		ShipSessionData saved = SessionShipSavedData.Instance().getShipData("o395");
		Assert.Equal(("o197", true), (saved.recentShipUpgradeCode, saved.isShipUpgrading));

		Pass(ship._timer, 3600, 10);
		Assert.True(ship.IsCurrentState<FSShipStateIdle>(), Errors());
		// What the next start reads: the upgrade used, none pending.
		SessionShipSavedData.instance = null;
		SessionShipSavedData.Instance().loadData();
		saved = SessionShipSavedData.Instance().getShipData("o395");
		Assert.Contains("o197", saved.usedUpgrades.Cast<object>().Select(o => o.ToString()));
		Assert.Equal(("", false), (saved.recentShipUpgradeCode, saved.isShipUpgrading));

		// The next card: the store opened again offers o181.
		ShipCrewJobTests.TapPlatform(station, 0);
		ShipCrewJobTests.TapPlatform(station, 0);
		Press(Hud.shipOptionpanel.transform.Find("UpgradeButton"));
		EngineLoop.RunFrames(3);
		Assert.True(Tappable(1), Errors());
		before = Stock();
		Press(UpgradeCard(1));   // o181: the base 100 command times ShipUpgradeCostMultiplier (1.5)
		EngineLoop.RunFrames(3);
		Assert.True(ship.IsCurrentState<FSShipStateUpgrade>(), Errors());
		Assert.Equal("o181", SessionShipSavedData.Instance().getShipData("o395").recentShipUpgradeCode);
		Assert.Equal((before.Item1 - 150, before.Item2, before.Item3), (Stock().Item1, Stock().Item2, Stock().Item3));
		NoErrors();
	}

	[Fact]
	public void The_second_upgrade_card_too_dear_is_refused_and_the_shortfall_asked_for()
	{
		Boot();
		Give(240, 400, 400, 0);   // 140 command left after o197, o181 costs 150, and no dilithium
		SpaceStation station = ShipCrewJobTests.Fleet();
		FSShipStateMachine ship = station.allPlatformArray[0].GetComponent<FSShipStateMachine>();
		ShipCrewJobTests.TapPlatform(station, 0);
		Press(Hud.shipOptionpanel.transform.Find("UpgradeButton"));
		EngineLoop.RunFrames(3);
		Press(UpgradeCard(0));
		EngineLoop.RunFrames(3);
		Pass(ship._timer, 3600, 10);
		ShipCrewJobTests.TapPlatform(station, 0);
		ShipCrewJobTests.TapPlatform(station, 0);
		Press(Hud.shipOptionpanel.transform.Find("UpgradeButton"));
		EngineLoop.RunFrames(3);

		Press(UpgradeCard(1));
		EngineLoop.RunFrames(3);
		Assert.True(ship.IsCurrentState<FSShipStateIdle>(), Errors());
		Assert.Equal((140, 400, 400, 0), Stock());
		Assert.Equal("", SessionShipSavedData.Instance().getShipData("o395").recentShipUpgradeCode);
		Assert.Equal("10", Popup("CostPanel/Scroll View/Viewport/Content/command/commandText").GetComponent<UnityEngine.UI.Text>().text);
		NoErrors();
	}

	[Fact]
	public void An_upgrade_finished_for_dilithium_is_kept_done_and_paid_when_the_game_is_quit_and_started_again()
	{
		Boot();
		SpaceStation station = ShipCrewJobTests.Fleet();
		ShipCrewJobTests.TapPlatform(station, 0);
		Press(Hud.shipOptionpanel.transform.Find("UpgradeButton"));
		EngineLoop.RunFrames(3);
		Press(UpgradeCard(0));   // o197: 100 command, 60 minutes
		EngineLoop.RunFrames(3);
		FSShipStateMachine ship = station.allPlatformArray[0].GetComponent<FSShipStateMachine>();
		ShipCrewJobTests.TapPlatform(station, 0);
		ShipCrewJobTests.TapPlatform(station, 0);
		Press(Hud.shipOptionpanel.transform.Find("UpgradeButton"));   // FINISH, for dilithium
		EngineLoop.RunFrames(10);
		Assert.True(ship.IsCurrentState<FSShipStateIdle>(), Errors());
		var paid = Stock();
		Assert.True(paid.Item4 < 100);

		Restart();
		Assert.Equal(paid, Stock());
		ship = ShipCrewJobTests.Fleet().allPlatformArray[0].GetComponent<FSShipStateMachine>();
		Assert.True(ship.IsCurrentState<FSShipStateIdle>(), Errors());
		ShipSessionData saved = SessionShipSavedData.Instance().getShipData("o395");
		Assert.Contains("o197", saved.usedUpgrades.Cast<object>().Select(o => o.ToString()));
		Assert.Equal(("", false), (saved.recentShipUpgradeCode, saved.isShipUpgrading));
		NoErrors();
	}

	// ---- a friend's ship ----

	/// <summary>
	/// The social screen's Facebook sign-in, until the profile is read and (after its 5 s) the
	/// session with the Facebook id is on the server; the friends list then shows the friends that
	/// play on this server.
	/// </summary>
	internal static FacebookUI SignIn()
	{
		Meta.HudButton(Meta.Social).Press();
		EngineLoop.RunFrames(3);
		FacebookUI friends = Hud.socialActivityScreen.GetComponentInChildren<FacebookUI>();
		Meta.Find(friends.gameObject, "Login").Press();
		float signedIn = Time.time;
		string zip = SessionManager.Instance().getSessionUploadFilePath();
		Assert.True(TestWorld.RunUntil(() => !string.IsNullOrEmpty(FacebookManager.Instance.playerFBID) && Time.time > signedIn + 6f && !File.Exists(zip), 900), Errors());
		return friends;
	}

	/// <summary>
	/// The player at the level where the social screen is offered, as the game's level-ups bring it,
	/// and another device with a copy of these saves: another persistent folder, its own device id
	/// (another user on the same server), this machine's Facebook accounts.
	/// </summary>
	static string SecondDevice()
	{
		Meta.UpToSocial(Hud);
		string folder = EngineSettings.PersistentDataPath, device = folder + "-second";
		TestWorld.CopyFolder(folder, device, "device-id.txt", "server", "facebook");
		return device;
	}

	/// <summary>
	/// A friend's ship: the player (the friend) signs in to Facebook; on the second device the other
	/// player signs in, finds the first in the social screen's friends list, challenges it and presses Visit: the
	/// friend's session is downloaded and the friend's ship view stands.
	/// </summary>
	static FriendShip VisitFriend(string device)
	{
		CloseOptions();
		SignIn();
		string friend = FacebookManager.Instance.playerFBID, name = Path.GetFileName(EngineSettings.PersistentDataPath);

		TestWorld.Restart(device);
		Stand();
		FacebookUI friends = SignIn();
		Assert.NotEqual(friend, FacebookManager.Instance.playerFBID);
		Assert.True(TestWorld.RunUntil(() => friends.allFriendList.Count > 0, 300), Errors());
		FacebookFriendsInfo row = Assert.Single(friends.allFriendList);
		Assert.Equal((friend, name), (row._profileInfo.id, row.transform.Find("PlayerName").GetComponent<UnityEngine.UI.Text>().text));
		row.challengeButton.Press();   // an app request to that friend
		Assert.Contains("AppRequest " + friend, Facebook.Unity.FB.Calls);
		row.visitButton.Press();
		// The friend's rooms placed (PlaceRoom, 3 s after the ship), and their crew.
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().IsInFriendShipView() && FriendShip.Instance() != null
			&& Object.FindObjectsOfType<FriendRoomStateMachine>().Any(r => !string.IsNullOrEmpty(r.code)), 900), Errors());
		EngineLoop.RunFrames(60);
		return FriendShip.Instance();
	}

	[Fact]
	public void On_a_friends_ship_a_collect_and_two_taps_that_advance_the_work_use_the_three_actions_of_the_visit()
	{
		Boot();
		string second = SecondDevice();
		RoomStateMachine own = ShipRoomJobTests.CommandCenter();   // the friend's command center, with a crew member at work
		ShipRoomJobTests.Assign(own);

		VisitFriend(second);
		FriendRoomStateMachine room = Object.FindObjectsOfType<FriendRoomStateMachine>().Single(r => r.code == "o1" && r.roomID == own.roomID);
		Pass(room._timer, 3600);   // the friend's crew finish their work while the player looks
		Transform icon = room.transform.Find("collectibleIcons");
		Assert.True(icon != null && icon.gameObject.activeInHierarchy, Errors());

		TapAt(icon.position);
		Assert.NotNull(GameObject.Find("ResourceFlyCommand(Clone)"));   // the friend's command flies to the HUD
		Assert.True(TestWorld.RunUntil(() => room._timer != null && !room._timer.isTimerCompleted, 300), Errors());   // the friend's crew works again

		for (int i = 0; i < 3; i++)
		{
			TapAt(room.transform.position);   // a tap on the working room: 60 s sooner
			EngineLoop.RunFrames(3);
		}
		Assert.Equal(120, room.advancedTime);   // two actions were left
		Assert.Equal(120, SessionRoomSavedData.Instance().getRoomSavedData("o1_" + own.roomID).advancedTime);   // the friend's copy

		// Back home (the side panel's abort button): the player's own ship, not the friend's copy.
		Hud.Instance().go_SideButtonPanel.abortButtonObject.GetComponent<UnityEngine.UI.Button>().Press();
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().IsInShipView() && Ship.Instance() != null, 600), Errors());
		Assert.Null(SessionRoomSavedData.Instance().getRoomSavedData("o1_" + own.roomID));
		NoErrors();
	}
}
