/*
 * Checks the master data that booting reads from the shipped gameinfo.json, and the MVController
 * lookups that parse master-value strings. Most tests first boot a new player through
 * ReadShippedGameInfo, then read the GameInfoController and MVController singletons. One test
 * writes into the master-values Hashtable that GetMasterValuesHash returns and then removes those
 * keys again, which shows that MVController reads that same table live. The comma-decimal test
 * switches CultureInfo.CurrentCulture for the whole process and restores it in a finally block.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MasterDataTests
{
	// The boot's gameinfo step (MainDriver.Boot): the shipped data/gameinfo.json, served by the
	// game-server stand-in and read through GameInfoController, which also hands the master values
	// to MVController (the shop's resource packs are sized from the HUD's storage).
	static GameInfoController ReadShippedGameInfo()
	{
		TestWorld.NewPlayer();
		Assert.True(MainDriver.Instance().bGameInfoLoaded);
		return GameInfoController.Instance();
	}

	/// <summary>
	/// Builds the list shape that getUnlockLevel reads, turning each pair of arguments into a
	/// Hashtable of level_id and count. For example, Levels(3, 0, 5, 2) gives level 3 with count 0
	/// and level 5 with count 2. An odd number of arguments throws, because the last pair reads
	/// past the end of the array.
	/// </summary>
	static ArrayList Levels(params int[] idCountPairs)
	{
		ArrayList levels = new ArrayList();
		for (int i = 0; i < idCountPairs.Length; i += 2)
			levels.Add(new Hashtable { { "level_id", idCountPairs[i] }, { "count", idCountPairs[i + 1] } });
		return levels;
	}

	[Fact]
	public void Gameinfo_gives_rooms_ships_and_officers_with_their_costs()
	{
		GameInfoController info = ReadShippedGameInfo();

		RoomDataStruct crewQuarters = info.GetRoomDataDict()["o3"];
		Assert.Equal("ROOM_CREW_QUARTERS", crewQuarters.label);
		Assert.Equal(2, crewQuarters.width);
		Assert.Equal(2, crewQuarters.unlockLevel);
		Assert.Equal(new[] { "3" }, crewQuarters.upgradeUnlockLevels);
		Assert.Equal(100, crewQuarters.roomCost.command);
		Assert.Equal(50, crewQuarters.roomCost.research);
		Assert.Equal(20, crewQuarters.roomCost.time);
		Assert.Equal(100, crewQuarters.roomIncome.power);
		Assert.Equal(10, crewQuarters.roomIncome.points);
		Assert.Equal(200, crewQuarters.roomUpgradeCost.command);
		Assert.Equal(10, crewQuarters.roomUnlockCost.dilithium);
		Assert.Equal(20, crewQuarters.roomRepairCost.command);
		Assert.Equal(3, info.GetRoomResourceTypeBasedOnCode("o3"));
		Assert.Equal(0, info.GetRoomResourceTypeBasedOnCode("o2"));

		ShipDataStruct escort = info.GetShipsDataDict()["o74"];
		Assert.Equal(3, escort.unlockValue);
		Assert.True(escort.isUnlockedByLevel);
		Assert.Equal(120, escort.hullValue);
		Assert.Equal(new ArrayList { "o197", "o181" }, escort.associatedUpgrades);
		Assert.Equal(300, escort.shipCost.command);
		Assert.Equal(200, escort.shipCost.research);
		Assert.Equal(100, escort.shipCost.power);
		Assert.Equal(50, escort.repairCost.command);
		Assert.Equal(20, escort.unlockCost.dilithium);
		Assert.Equal(3, info.GetShipsDataDict().Count);

		OfficerDataStruct kira = info.GetOfficerDataDict()["o3001"];
		Assert.Equal("OFFICER_KIRA", kira.officerShortName);
		Assert.Equal(10, kira.baseCombatSkills);
		Assert.Equal(100, kira.healthPoints);
		Assert.Equal(1, kira.unlockLevel);
		Assert.True(kira.isdefault);
		Assert.False(info.GetOfficerDataDict()["o3003"].isdefault);
		Assert.Equal(20, kira.healingCost.command);
		Assert.Equal(30, kira.healingCost.time);

		Assert.Equal(300, MVController.Instance().getMasterValueBasedOnKey("Probetimer"));
	}

	// After a battle every hull damage from 1 to 100 picks a room damage entry (STGameManager), and
	// a room at each level it can reach is repaired and produces (RoomStateRepair, CollectResources).
	[Fact]
	public void Shipped_room_lists_cover_every_hull_damage_and_room_level()
	{
		GameInfoController info = ReadShippedGameInfo();
		MVController mv = MVController.Instance();

		// The upper bound on level counts the base level plus one level per entry in
		// upgradeUnlockLevels, so crew quarters, which has the single entry "3", is checked at
		// levels 1 and 2.
		for (int damage = 1; damage <= 100; damage++)
			Assert.InRange(mv.getRoomDamagePercent(damage), 0, 100);
		foreach (RoomDataStruct room in info.GetRoomDataDict().Values)
			for (int level = 1; level <= room.upgradeUnlockLevels.Length + 1; level++)
			{
				Assert.True(mv.getRoomRepairTimerBasedOnLevel(level) >= 0);
				Assert.True(mv.getUpgradedRoomRepairCostsBasedOnLevel(level) >= 0);
				Assert.True(mv.getRoomResourceUpgradeIncrementBasedOnLevel(level) >= 0);
			}
	}

	[Fact]
	public void Unlock_level_is_the_first_level_listed_with_a_positive_count()
	{
		// No boot is needed here, because the result depends only on the list that is passed in.
		GameInfoController info = GameInfoController.Instance();

		// Entries are taken in list order and the first one with a positive count wins. Level 3 is
		// skipped for its count of 0, so the answer is 5, even though level 4, which comes later,
		// is lower. A list with no positive count, or an empty list, gives 0.
		Assert.Equal(5, info.getUnlockLevel(Levels(3, 0, 5, 2, 4, 1)));
		Assert.Equal(0, info.getUnlockLevel(Levels(2, 0, 6, 0)));
		Assert.Equal(0, info.getUnlockLevel(new ArrayList()));
	}

	[Fact]
	public void A_missing_master_value_reads_as_zero()
	{
		ReadShippedGameInfo();

		Assert.Equal(0, MVController.Instance().getMasterValueBasedOnKey("NoSuchMasterValue"));
		Assert.Equal(0f, MVController.Instance().getFloatValueBasedOnKey("NoSuchMasterValue"));
		Assert.Equal(string.Empty, MVController.Instance().getStringMasterValueBasedOnKey("NoSuchMasterValue"));
	}

	[Fact]
	public void Room_damage_and_upgrade_increment_lists_pick_their_entry()
	{
		GameInfoController info = ReadShippedGameInfo();
		Hashtable masterValues = info.GetMasterValuesHash();
		MVController mv = MVController.Instance();

		// Ranges include both of their ends, so 31 and 60 both give 25. A damage of 0 falls in the
		// first range, and 101 is outside every range, so it gives 0.
		masterValues["roomDamagePercent"] = "0-30:10,31-60:25,61-100:40";
		Assert.Equal(10, mv.getRoomDamagePercent(0));
		Assert.Equal(25, mv.getRoomDamagePercent(31));
		Assert.Equal(25, mv.getRoomDamagePercent(60));
		Assert.Equal(40, mv.getRoomDamagePercent(100));
		Assert.Equal(0, mv.getRoomDamagePercent(101));

		// Entry n of the list is the increment for level n+1, so level 1 has no entry and gives 0,
		// and level 4 takes the third entry, 400.
		masterValues["RoomUpgradePriceIncrement"] = "100,250,400";
		Assert.Equal(0, mv.getRoomUpgradePriceIncrementBasedOnLevel(1));
		Assert.Equal(100, mv.getRoomUpgradePriceIncrementBasedOnLevel(2));
		Assert.Equal(250, mv.getRoomUpgradePriceIncrementBasedOnLevel(3));
		Assert.Equal(400, mv.getRoomUpgradePriceIncrementBasedOnLevel(4));

		// These keys are removed rather than restored to any shipped value; with them gone, both
		// lookups fall back to 0.
		masterValues.Remove("roomDamagePercent");
		masterValues.Remove("RoomUpgradePriceIncrement");
		Assert.Equal(0, mv.getRoomDamagePercent(45));
		Assert.Equal(0, mv.getRoomUpgradePriceIncrementBasedOnLevel(3));
	}

	// A returning player on a German device (comma decimals) opens the build panel: the first o1
	// costs its base 50 command times RoomCostIncrementValue ("1.5" in gameinfo.json), 75, not 750.
	[Fact]
	public void A_decimal_master_value_reads_the_same_on_a_comma_decimal_device()
	{
		TestWorld.Player();   // the kept returning player, made on the usual device
		CultureInfo usual = CultureInfo.CurrentCulture;
		// Under de-DE the comma is the decimal separator, so "1.5" only reads as 1.5 when the
		// master value is parsed without depending on the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// The finally block restores the culture even when an assert fails, so that later tests
		// running in the same process still use the usual culture.
		try
		{
			ShipJobTests.Boot();
			Assert.Equal(1.5f, MVController.Instance().getFloatValueBasedOnKey("RoomCostIncrementValue"));
			ShipJobTests.Press(ShipJobTests.Hud.go_SideButtonPanel.buildButtonObject.transform);
			// This is the command cost label of the first o1 entry in the build panel's rooms
			// list.
			Assert.Equal("75", ShipJobTests.Store("RoomsScroll View/Viewport/Content/o1/CostPanel/CommandBg/count").GetComponent<Text>().text);
		}
		finally { CultureInfo.CurrentCulture = usual; }
	}
}
