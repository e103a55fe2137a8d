/*
 * Turns a parsed room catalogue hash into typed fields. Texts default to empty and width and
 * height to 1. The comma list of upgrade levels and the '#' list of hotspots become string arrays,
 * and the six cost-like hashes become Cost values. SessionRoomSavedData looks entries of this type
 * up by code to refill cost, size and description.
 */
using System;
using System.Collections;

/// <summary>
/// Catalogue entry of a room (entity group oc1). GameInfoController has already replaced the
/// "cost" array by the separate cost hashes, "levels" by the unlockable levels and added
/// "unlockLevel".
/// </summary>
public class RoomDataStruct
{
	public string code;
	public string label;
	public string description;
	public string categoryCode;
	public string roomCategory;
	public string resourceType;
	public string roomType;
	public string roomSize;
	public string associatedTraining;
	public int width;
	public int height;
	public int unlockLevel;
	public int initialUnlockLevel;
	public int boostPercentage;
	public string[] upgradeUnlockLevels;
	public string[] hotspots;
	public ArrayList unlockLevelData;
	public Cost roomCost;
	public Cost roomIncome;
	public Cost roomRecurringIncome;
	public Cost roomRepairCost;
	public Cost roomUpgradeCost;
	public Cost roomUnlockCost;

	public RoomDataStruct(Hashtable data)
	{
		code = data["code"].ToString();
		label = data["label"].ToString();
		description = ReadString(data, "description");
		categoryCode = ReadString(data, "categoryCode");
		roomCategory = ReadString(data, "roomCategory");
		resourceType = ReadString(data, "resourceType");
		roomType = ReadString(data, "roomType");
		roomSize = ReadString(data, "roomSize");
		associatedTraining = ReadString(data, "associatedTraining");
		// A missing width or height counts as one tile; a present but non-numeric value gives 0
		// through int.TryParse.
		width = ReadInt(data, "width", 1);
		height = ReadInt(data, "height", 1);
		unlockLevel = ReadInt(data, "unlockLevel", 0);
		// initialUnlockLevel keeps the value read here even if unlockLevel is reassigned later.
		initialUnlockLevel = unlockLevel;
		boostPercentage = ReadInt(data, "boostPercentage", 0);
		string upgrades = ReadString(data, "upgradeUnlockLevels");
		// Empty text gives an empty array rather than one empty entry; "3,7,12" gives
		// {"3","7","12"}, kept as strings.
		upgradeUnlockLevels = upgrades == string.Empty ? new string[0] : upgrades.Split(',');
		string spots = ReadString(data, "hotspots");
		hotspots = spots == string.Empty ? new string[0] : spots.Split('#');
		// The list is taken from the hash as is, not copied, so it is the same object the hash
		// holds; a missing value gives a new empty list.
		unlockLevelData = data["levels"] as ArrayList ?? new ArrayList();
		roomCost = new Cost(data["cost"] as Hashtable);
		roomIncome = new Cost(data["income"] as Hashtable);
		roomRecurringIncome = new Cost(data["recurringIncome"] as Hashtable);
		roomRepairCost = new Cost(data["repaircost"] as Hashtable);
		roomUpgradeCost = new Cost(data["upgradeCost"] as Hashtable);
		roomUnlockCost = new Cost(data["unlock"] as Hashtable);
	}

	public Cost GetIncome()
	{
		return roomIncome;
	}

	public Cost GetPurchaseCost()
	{
		return roomCost;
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
