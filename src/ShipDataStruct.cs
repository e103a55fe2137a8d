/*
 * Turns a parsed ship catalogue hash into typed fields; the parameterless constructor gives an
 * all-empty ship with empty arrays and new Cost values.
 */
using System;
using System.Collections;

/// <summary>
/// Catalogue entry of a ship (entity group oc2). GameInfoController has already split the
/// "cost" array into cost/income/repaircost/resale/unlock hashes and added "unlockLevel".
/// unlockType 0 unlocks by level, 1 by rank points; unlockValue is the level or rank (the
/// entity's "unlockValue", else its unlock level). Position lists are comma separated.
/// </summary>
public class ShipDataStruct
{
	public string code;
	public string label;
	public string description;
	public string shortAndLongRangeDamage;
	public int noOfRooms;
	public int unlockValue;
	public int shipbgcount;
	public int actionPoints;
	public int shortRange;
	public int longRange;
	public int hullValue;
	public int shieldValue;
	public int officerSlots;
	public int baseStorageCommand;
	public int baseStorageResearch;
	public int baseStoragePower;
	public bool isUnlockedByLevel;
	public bool isUnlockedByRank;
	public string defaultshiproom;
	public string[] foregroundlayerposandscale;
	public string[] shipviewcampos;
	public string[] defaultlayeroffsets;
	public string[] minmaxzoomsize;
	public ArrayList associatedUpgrades;
	public Cost shipCost;
	public Cost repairCost;
	public Cost unlockCost;

	public ShipDataStruct()
	{
		code = label = description = shortAndLongRangeDamage = defaultshiproom = string.Empty;
		foregroundlayerposandscale = shipviewcampos = defaultlayeroffsets = minmaxzoomsize = new string[0];
		associatedUpgrades = new ArrayList();
		shipCost = new Cost();
		repairCost = new Cost();
		unlockCost = new Cost();
	}

	public ShipDataStruct(Hashtable data)
	{
		code = data["code"].ToString();
		label = data["label"].ToString();
		description = ReadString(data, "description");
		shortAndLongRangeDamage = ReadString(data, "shortAndLongRangeDamage");
		noOfRooms = ReadInt(data, "noOfRooms", 0);
		int unlockType = ReadInt(data, "unlockType", 0);
		// Any unlockType other than 0 or 1 leaves both flags false.
		isUnlockedByLevel = unlockType == 0;
		isUnlockedByRank = unlockType == 1;
		// The default is read first, so unlockValue wins when present, then unlockLevel, then 0:
		// {unlockLevel:5} gives 5 and {unlockValue:3, unlockLevel:5} gives 3. A present but
		// non-numeric unlockValue gives 0, not the unlock level, because int.TryParse writes 0 on
		// failure.
		unlockValue = ReadInt(data, "unlockValue", ReadInt(data, "unlockLevel", 0));
		// shipbgcount defaults to 1 and the other counts to 0.
		shipbgcount = ReadInt(data, "shipbgcount", 1);
		actionPoints = ReadInt(data, "actionPoints", 0);
		shortRange = ReadInt(data, "shortRange", 0);
		longRange = ReadInt(data, "longRange", 0);
		hullValue = ReadInt(data, "hullValue", 0);
		shieldValue = ReadInt(data, "shieldValue", 0);
		officerSlots = ReadInt(data, "officerSlots", 0);
		baseStorageCommand = ReadInt(data, "baseStorageCommand", 0);
		baseStorageResearch = ReadInt(data, "baseStorageResearch", 0);
		baseStoragePower = ReadInt(data, "baseStoragePower", 0);
		defaultshiproom = ReadString(data, "defaultshiproom");
		// Unlike the other list fields, empty text here gives a one-element array holding ""
		// rather than an empty array, since Split on an empty string returns one piece; "1,2.5,3"
		// gives {"1","2.5","3"}.
		foregroundlayerposandscale = ReadString(data, "foregroundlayerposandscale").Split(',');
		shipviewcampos = ReadString(data, "shipviewcampos").Split(',');
		defaultlayeroffsets = ReadString(data, "defaultlayeroffsets").Split(',');
		minmaxzoomsize = ReadString(data, "minmaxzoomsize").Split(',');
		string upgrades = ReadString(data, "associatedUpgrades");
		// Empty text gives an empty list; otherwise each comma piece becomes one string entry.
		associatedUpgrades = upgrades == string.Empty ? new ArrayList() : new ArrayList(upgrades.Split(','));
		// The cost, repair cost and unlock cost come from separate hashes; a missing or non-hash
		// value is passed to Cost as null.
		shipCost = new Cost(data["cost"] as Hashtable);
		repairCost = new Cost(data["repaircost"] as Hashtable);
		unlockCost = new Cost(data["unlock"] as Hashtable);
	}

	private static string ReadString(Hashtable data, string key)
	{
		return data[key] != null ? data[key].ToString() : string.Empty;
	}

	private static int ReadInt(Hashtable data, string key, int defaultValue)
	{
		int value = defaultValue;
		if (data[key] != null)
			int.TryParse(data[key].ToString(), out value);
		return value;
	}
}
