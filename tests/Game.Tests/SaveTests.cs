/*
 * Covers the session stores across a restart. Progress set on the HUD and in each store is saved
 * by restarting the game, checked to be written as files with no plain JSON braces, and then read
 * back field by field. Some of the fields read back, such as the probe count, the ship's maximum
 * hull and the officer's skills, come from defaults and master data rather than from anything the
 * test set. A second test checks the new-player defaults, and that nothing is written while the
 * player name is empty. A third test checks that AESCryptography gives its input back whole.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
	// The game started again on the same device, booted as the player starts it until the session
	// files are read.
	static void Restart(string folder)
	{
		TestWorld.Restart(folder);
		// The failure message is the captured log, so a boot that never reaches
		// bSessionInitialized within the limit of 900 given to RunUntil shows what happened.
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance() != null && MainDriver.Instance().bSessionInitialized, 900), TestWorld.Logged());
	}

	[Fact]
	public void Progress_saved_through_the_stores_reads_back_whole_for_a_returning_player()
	{
		TestWorld.NewPlayer();
		// The folder is read before the restart, so the files are then checked in the folder the
		// first session saved to.
		string folder = EngineSettings.PersistentDataPath;

		// What play left on the HUD; the game writes it when it is quit.
		Hud hud = Hud.Instance();
		hud.SetPlayerName("Sisko");
		hud._CollectibleCommand = 1200;
		hud._CollectibleResearch = 340;
		hud._CollectiblePower = 56;
		hud._CollectibleDilithium = 7;
		hud._currentLevel = 4;
		hud._currentXP = 950;

		SessionShipSavedData ships = SessionShipSavedData.Instance();
		ships.currentFlagShipCode = "o116";
		ships.SaveShipPurchased("o116", false);
		ships.saveShipHullValue("o116", 90);

		SessionRoomSavedData rooms = SessionRoomSavedData.Instance();
		rooms.addRoomToShip("o1", 3);
		rooms.saveRoomPurchased("o1");
		rooms.updateRoomUnlockedStatus("o1", true);

		SessionOfficerSavedData officers = SessionOfficerSavedData.Instance();
		officers.SaveOfficerPurchased("o3001");
		officers.saveOfficerSkills("o3001", 3, 0, 0, 0);

		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_STEP_BUY_ROOM, true);
		PlanetSessionSavedData.Instance().SavePlanetData("o401");

		Restart(folder);

		// Each store wrote its file, under the name the session upload zips, encrypted.
		foreach (string file in new[] { "sessionCommonData", "shipHashSavedData", "shipViewData", "officerHashSavedData", "questHashSavedData", "tutorialSessionSavedData", "planetHashSavedData" })
			Assert.DoesNotContain("{", File.ReadAllText(folder + "/Session/ExtractedDownload/" + file + ".json"));

		SessionCommon common = SessionCommon.Instance();
		Assert.Equal("Sisko", common.GetValue(SessionCommon.KEY_PLAYERNAME).ToString());
		Assert.Equal("1200", common.GetValue(SessionCommon.KEY_COMMAND).ToString());
		Assert.Equal("340", common.GetValue(SessionCommon.KEY_RESEARCH).ToString());
		Assert.Equal("56", common.GetValue(SessionCommon.KEY_POWER).ToString());
		Assert.Equal("7", common.GetValue(SessionCommon.KEY_DILITHIUM).ToString());
		Assert.Equal("4", common.GetValue(SessionCommon.KEY_LEVEL).ToString());
		Assert.Equal("950", common.GetValue(SessionCommon.KEY_XP).ToString());
		// The test never set the probe count; the 5 is the new-player default, which the second
		// test also asserts.
		Assert.Equal("5", common.GetValue(SessionCommon.KEY_PROBECOUNT).ToString());

		ships = SessionShipSavedData.Instance();
		Assert.Equal("o116", ships.currentFlagShipCode);
		Assert.True(ships.IsShipPurchased("o116"));
		ShipSessionData ship = ships.getShipData("o116");
		Assert.True(ship.isFlagShip);
		Assert.Equal(90, ship.hullValue);
		// Only the hull value of 90 was saved; the maximum of 120 comes back from the ship's
		// master data.
		Assert.Equal(120, ship.maxHullValue);
		Assert.Equal(new object[] { "o116" }, ships.fleetShipsSelected.ToArray());

		rooms = SessionRoomSavedData.Instance();
		// The saved key is the room code joined to the index given to addRoomToShip, so adding
		// "o1" at index 3 gives "o1_3".
		RoomSessionData room = rooms.getRoomSavedData("o1_3");
		Assert.Equal("ROOM_COMMAND_CENTER", room.label);
		Assert.True(room.isInShip);
		Assert.Equal(1, room.unlockLevel);
		Assert.Equal(4, rooms.indexCount);
		Assert.Equal(1, rooms.getRoomPurchasedCount("o1"));
		Assert.True(rooms.getRoomUnlockedStatus("o1"));

		SessionOfficerData officer = SessionOfficerSavedData.Instance().getOfficerData("o3001");
		Assert.Equal("OFFICER_KIRA", officer.labelShort);
		// The 13 is Kira's base combat skill of 10 from gameinfo plus the 3 saved through
		// saveOfficerSkills. Science was never set, so its 8 comes from master data.
		Assert.Equal(13, officer.combatSkills);
		Assert.Equal(8, officer.scienceSkills);
		Assert.Equal(100, officer.health);
		Assert.False(SessionOfficerSavedData.Instance().IsPurchased("o3002"));

		TutorialSessionSavedData tutorial = TutorialSessionSavedData.Instance();
		Assert.Equal(true, tutorial.GetTutorialData(Const.TUTORIAL_STEP_BUY_ROOM));
		// Saving a tutorial step also records it as the last ship-view step, while the ship-view
		// completed flag stays false.
		Assert.Equal(Const.TUTORIAL_STEP_BUY_ROOM, tutorial.GetTutorialData(Const.TUTORIAL_LAST_STEP_SV));
		Assert.Equal(false, tutorial.GetTutorialData(Const.TUTORIAL_SHIPVIEW_COMPLETED));

		Assert.True(PlanetSessionSavedData.Instance().IsPlanetunlocked("o401"));
		Assert.Equal("PLANET_ONE", PlanetSessionSavedData.Instance().getPlanetData("o401").label);
		Assert.False(PlanetSessionSavedData.Instance().IsPlanetunlocked("o402"));
	}

	[Fact]
	public void A_new_player_starts_from_the_stated_defaults_and_writes_no_common_file()
	{
		TestWorld.NewPlayer();
		string folder = EngineSettings.PersistentDataPath;

		SessionCommon common = SessionCommon.Instance();
		// These values are compared as boxed ints and bools, so a default stored under another
		// numeric type would fail the Equal.
		Assert.Equal(1, common.GetValue(SessionCommon.KEY_LEVEL));
		Assert.Equal(5, common.GetValue(SessionCommon.KEY_PROBECOUNT));
		Assert.Equal(1, common.GetValue(SessionCommon.KEY_QUARK_COUNTER_TO_VISIT));
		Assert.Equal(1, common.GetValue(SessionCommon.KEY_PRODUCTION_MULTIPLIER_INDEX));
		Assert.Equal(-1, common.GetValue(SessionCommon.KEY_IS_FREEOFFICER_UNLOCKED));
		foreach (string key in new[] { SessionCommon.KEY_COMMAND, SessionCommon.KEY_RESEARCH, SessionCommon.KEY_POWER,
			SessionCommon.KEY_DILITHIUM, SessionCommon.KEY_XP, SessionCommon.KEY_RANKPOINTS, SessionCommon.KEY_CREW_COUNT })
			Assert.Equal(0, common.GetValue(key));
		Assert.Equal(false, common.GetValue(SessionCommon.KEY_IS_PAID_SPIN));
		Assert.Equal(string.Empty, common.GetValue(SessionCommon.KEY_PLAYERNAME));
		Assert.Empty((ArrayList)common.GetValue(SessionCommon.KEY_UNLOCKED_ROOMS_TO_VISIT));
		Assert.Empty((ArrayList)((Hashtable)common.GetValue("awayMissionAssignedOfficer"))["officersAssigned"]);

		// Nothing is saved while the name is empty, so the next start is still a new player.
		common.UpdateHudCommonData();
		Assert.False(File.Exists(folder + "/Session/ExtractedDownload/sessionCommonData.json"));
		// With no save made, the ship and officer stores also start empty, and an officer that has
		// not been bought reads as null.
		Assert.Empty(SessionShipSavedData.Instance().getAllShipHash());
		Assert.Null(SessionOfficerSavedData.Instance().getOfficerData("o3001"));
	}

	[Fact]
	public void AES_encrypt_then_decrypt_gives_the_text_back_whole()
	{
		// The text mixes quotes, non-ASCII characters and 70 padding characters, so it is longer
		// than several 16-byte AES blocks and checks that padding and character encoding survive
		// the round trip.
		string text = "{\"playerName\":\"Jadzia Dax\",\"level\":12,\"note\":\"über ✓ 42\"}" + new string('x', 70);

		string encrypted = AESCryptography.Encrypt(text);

		// The encrypted text must differ from the input, which shows that Encrypt changed it
		// rather than passing it through.
		Assert.NotEqual(text, encrypted);
		Assert.Equal(text, AESCryptography.Decrypt(encrypted));
	}
}
