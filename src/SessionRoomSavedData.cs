/*
 * Keeps the saved state of the player's ship rooms in one place and stores it as a single
 * encrypted JSON file. loadData reads and decrypts the file, then splits its sections into the
 * tables held in fields. The accessors read and change those tables, and every change ends in
 * saveData, which reattaches the tables under their section keys and rewrites the whole file. Room
 * state machines are copied into RoomSessionData records and back, with cost, size and description
 * refilled from the room catalogue. loadData must run before any reads, since a fresh instance
 * starts empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton store for the rooms of the ship (shipViewData.json). Rooms placed on the current
/// ship are kept in roomHashSavedDataCurrentShip under "code_roomID"; rooms taken off the ship
/// are listed in inventoryRoomsSaveData under "code_upgradeLevel" as {code, upgradeLevel, count,
/// roomIDs}. Also kept: how many of each room code were bought, the unlock level index and
/// unlock status per room code, and indexCount, the next free roomID.
/// </summary>
public class SessionRoomSavedData
{
	private const string FILE_NAME = "/shipViewData.json";

	/// <summary>
	/// Created lazily by Instance and never replaced afterwards, so every caller shares the same
	/// tables.
	/// </summary>
	private static SessionRoomSavedData sessionRoomSavedData;

	public Hashtable roomHashSavedDataCurrentShip = new Hashtable();
	public Hashtable inventoryRoomsSaveData = new Hashtable();
	/// <summary>
	/// Next free roomID; it is raised past each index passed to addRoomToShip and is saved with the
	/// file.
	/// </summary>
	public int indexCount;

	/// <summary>
	/// Root table written to the file; its sections are the tables below plus indexCount, and they
	/// are reattached on every save.
	/// </summary>
	private Hashtable roomHashSavedData = new Hashtable();
	private Hashtable roomPurchasedData = new Hashtable();
	private Hashtable roomUnlockLevelIndexData = new Hashtable();
	private Hashtable roomUnlockedStatusData = new Hashtable();

	public static SessionRoomSavedData Instance()
	{
		// Creating the instance does not load the file; callers must run loadData first.
		if (sessionRoomSavedData == null) {
			sessionRoomSavedData = new SessionRoomSavedData();
		}
		return sessionRoomSavedData;
	}

	private string GetFilePath()
	{
		// The location is chosen on every call, so a save made in friend ship view goes to the
		// friend's session copy and any other save goes to the player's extracted session folder.
		string dataPath = MainDriver.Instance().IsInFriendShipView() ? FriendSessionManager.Instance().exportDownloadedSessionFilesLocation : MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload";
		return dataPath + FILE_NAME;
	}

	public void saveData()
	{
		// The section tables are stored by reference, so the root always serialises their current
		// contents; the whole file is rewritten on every save.
		roomHashSavedData["rooms"] = roomHashSavedDataCurrentShip;
		roomHashSavedData["inventory"] = inventoryRoomsSaveData;
		roomHashSavedData["purchased"] = roomPurchasedData;
		roomHashSavedData["unlockLevelIndex"] = roomUnlockLevelIndexData;
		roomHashSavedData["unlocked"] = roomUnlockedStatusData;
		roomHashSavedData["indexCount"] = indexCount;
		// The serialised text passes through AESCryptography.Encrypt before it is written, and
		// loadData reverses this with Decrypt.
		string text = AESCryptography.Encrypt(PListManager.SaveHashToString(roomHashSavedData));
		PListManager.SaveTextToFile(GetFilePath(), text);
	}

	/// <summary>
	/// A missing or emptied file leaves an empty store.
	/// </summary>
	public void loadData()
	{
		// Clearing first means a missing file or empty decrypted text leaves empty tables instead
		// of the previous session's data.
		ClearSavedData();
		string path = GetFilePath();
		if (!File.Exists(path))
			return;
		string decryptedData = AESCryptography.Decrypt(PListManager.ParseJSONFileToString(path));
		if (string.IsNullOrEmpty(decryptedData))
			return;
		// The parser writes through the ref argument and may leave it null, which the next check
		// replaces with an empty table.
		PListManager.ParseJSONText(decryptedData, ref roomHashSavedData);
		if (roomHashSavedData == null)
			roomHashSavedData = new Hashtable();
		roomHashSavedDataCurrentShip = GetTable("rooms");
		inventoryRoomsSaveData = GetTable("inventory");
		roomPurchasedData = GetTable("purchased");
		roomUnlockLevelIndexData = GetTable("unlockLevelIndex");
		roomUnlockedStatusData = GetTable("unlocked");
		// ParseInt accepts "12" and "12.0" alike.
		indexCount = roomHashSavedData["indexCount"] != null ? ParseInt(roomHashSavedData["indexCount"]) : 0;
	}

	private Hashtable GetTable(string key)
	{
		Hashtable table = roomHashSavedData[key] as Hashtable;
		// A missing section, or one that is not a table, becomes a new empty table, so the table
		// fields are never null after loading.
		return table ?? new Hashtable();
	}

	/// <summary>
	/// Resets memory only; the file keeps its contents until the next save.
	/// </summary>
	public void ClearSavedData()
	{
		roomHashSavedData = new Hashtable();
		roomHashSavedDataCurrentShip = new Hashtable();
		inventoryRoomsSaveData = new Hashtable();
		roomPurchasedData = new Hashtable();
		roomUnlockLevelIndexData = new Hashtable();
		roomUnlockedStatusData = new Hashtable();
		indexCount = 0;
	}

	/// <summary>
	/// The saved room under "code_roomID", or null.
	/// </summary>
	public RoomSessionData getRoomSavedData(string key)
	{
		// Keys join code and roomID with an underscore, e.g. code "lab" and roomID 4 give "lab_4".
		Hashtable hash = roomHashSavedDataCurrentShip[key] as Hashtable;
		if (hash == null)
			return null;
		return PListManager.FromHash<RoomSessionData>(hash);
	}

	/// <summary>
	/// Writes the record back under its "code_roomID" key.
	/// </summary>
	public void saveRoomData(RoomSessionData data)
	{
		// A saved record is updated in place: rooms save themselves while ShipView.PlaceRoom walks
		// the saved rooms, and replacing an entry would break that walk.
		Hashtable saved = roomHashSavedDataCurrentShip[data.code + "_" + data.roomID] as Hashtable;
		// Fields that ToHash does not write stay in the saved record unchanged.
		if (saved == null)
			roomHashSavedDataCurrentShip[data.code + "_" + data.roomID] = PListManager.ToHash(data);
		else
			foreach (DictionaryEntry field in PListManager.ToHash(data))
				saved[field.Key] = field.Value;
		saveData();
	}

	/// <summary>
	/// Saves the room shown by the state machine. Assigned crew codes are taken from
	/// assignedCharCodes while it is set; once it has been cleared the stored list is kept.
	/// </summary>
	public void SaveRoomData(RoomStateMachine rsm)
	{
		// A room without a code is not saved.
		if (string.IsNullOrEmpty(rsm.code))
			return;
		string key = rsm.code + "_" + rsm.roomID;
		// Starting from the saved record keeps the fields this method does not copy, such as
		// boostPercentage.
		RoomSessionData data = getRoomSavedData(key) ?? new RoomSessionData();
		data.code = rsm.code;
		data.categoryCode = rsm.categoryCode;
		data.label = rsm.label;
		data.resourceType = rsm.resourceType;
		data.roomCategory = rsm.roomCategory;
		data.roomType = (int)rsm.roomType;
		data.multiRoomHeight = rsm.multiRoomHeight;
		data.multiRoomWidth = rsm.multiRoomWidth;
		data.isMultipleRoom = rsm.isMultipleRoom;
		data._row = rsm._row;
		data._col = rsm._col;
		data.unlockLevel = rsm.unlockLevel;
		data.isUnlocked = rsm.isUnlocked;
		data.upgradeLevelCount = rsm.upgradeLevelCount;
		data.hurryRechargeFinishTime = rsm.hurryRechargeFinishTime;
		data.finishTime = rsm.finishTime;
		data.advancedTime = rsm.advancedTime;
		data.pauseTime = rsm.pauseTime;
		data.multiParentRowCol = rsm.multiParentRowCol;
		data.parentCrew = rsm.parentCrew;
		data.assignedCrew = rsm.assignedCrew;
		// The codes are copied into a new list, so later changes to the state machine's list do
		// not alter the record.
		if (rsm.assignedCharCodes != null)
			data.assignedCrewCodes = new ArrayList(rsm.assignedCharCodes);
		data.isInShip = rsm.isInShip;
		data.officerUnderTraining = rsm.officerUnderTraining;
		data.roomState = (int)rsm.roomState;
		data.roomPrevState = (int)rsm.roomPrevState;
		data.roomID = rsm.roomID;
		data.rushCounter = rsm._iRushCounter;
		data.hurryActive = rsm._hurryActive;
		data.lastTimeHurry = rsm.lastTimeHurry;
		data.health = rsm._health;
		data.roomSelectionType = (int)rsm._roomSelectionType;
		data.fireInstanceCount = rsm._fireInstanceCount;
		data.successChancePercentage = rsm._successChancePercentage;
		data.isAssignable = rsm.isAssignable;
		data.isUpgradable = rsm.isUpgradable;
		saveRoomData(data);
	}

	/// <summary>
	/// Friend ship rooms are written to the friend's session copy (IsInFriendShipView).
	/// </summary>
	public void saveRoomData(FriendRoomStateMachine rsm)
	{
		// Works like the own-ship save but skips the rush, hurry, selection, fire and
		// success-chance fields, which keep their saved values.
		if (string.IsNullOrEmpty(rsm.code))
			return;
		string key = rsm.code + "_" + rsm.roomID;
		RoomSessionData data = getRoomSavedData(key) ?? new RoomSessionData();
		data.code = rsm.code;
		data.categoryCode = rsm.categoryCode;
		data.label = rsm.label;
		data.resourceType = rsm.resourceType;
		data.roomCategory = rsm.roomCategory;
		data.roomType = (int)rsm.roomType;
		data.boostPercentage = rsm.boostPercentage;
		data.multiRoomHeight = rsm.multiRoomHeight;
		data.multiRoomWidth = rsm.multiRoomWidth;
		data.isMultipleRoom = rsm.isMultipleRoom;
		data._row = rsm._row;
		data._col = rsm._col;
		data.unlockLevel = rsm.unlockLevel;
		data.isUnlocked = rsm.isUnlocked;
		data.upgradeLevelCount = rsm.upgradeLevelCount;
		data.hurryRechargeFinishTime = rsm.hurryRechargeFinishTime;
		data.finishTime = rsm.finishTime;
		data.advancedTime = rsm.advancedTime;
		data.pauseTime = rsm.pauseTime;
		data.multiParentRowCol = rsm.multiParentRowCol;
		data.parentCrew = rsm.parentCrew;
		data.assignedCrew = rsm.assignedCrew;
		if (rsm.assignedCharCodes != null)
			data.assignedCrewCodes = new ArrayList(rsm.assignedCharCodes);
		data.isInShip = rsm.isInShip;
		data.officerUnderTraining = rsm.officerUnderTraining;
		data.roomState = (int)rsm.roomState;
		data.roomPrevState = (int)rsm.roomPrevState;
		data.roomID = rsm.roomID;
		data.health = rsm._health;
		data.isAssignable = rsm.isAssignable;
		data.isUpgradable = rsm.isUpgradable;
		saveRoomData(data);
	}

	/// <summary>
	/// Copies the saved room onto the state machine, plus cost, size and description from the
	/// catalogue entry of its code. The tile position (_row/_col) of the machine is kept.
	/// </summary>
	public void SetRoomDataToStateMachine(RoomStateMachine rsm, RoomSessionData data)
	{
		rsm.code = data.code;
		rsm.categoryCode = data.categoryCode;
		rsm.label = data.label;
		rsm.resourceType = data.resourceType;
		rsm.roomCategory = data.roomCategory;
		rsm.roomType = (ShipView.RoomType)data.roomType;
		rsm.multiRoomHeight = data.multiRoomHeight;
		rsm.multiRoomWidth = data.multiRoomWidth;
		rsm.isMultipleRoom = data.isMultipleRoom;
		rsm.unlockLevel = data.unlockLevel;
		rsm.isUnlocked = data.isUnlocked;
		rsm.upgradeLevelCount = data.upgradeLevelCount;
		rsm.hurryRechargeFinishTime = data.hurryRechargeFinishTime;
		rsm.finishTime = data.finishTime;
		rsm.advancedTime = data.advancedTime;
		rsm.pauseTime = data.pauseTime;
		// An empty saved parent position leaves the machine's current value in place.
		if (!string.IsNullOrEmpty(data.multiParentRowCol))
			rsm.multiParentRowCol = data.multiParentRowCol;
		rsm.parentCrew = data.parentCrew;
		rsm.assignedCrew = data.assignedCrew;
		// Only crew saved to restore are loaded; with none the list stays null, so later saves keep
		// the codes the assignments store (UpdateAssignedCharacterData).
		rsm.assignedCharCodes = data.assignedCrewCodes != null && data.assignedCrewCodes.Count > 0 ? ToStringList(data.assignedCrewCodes) : null;
		rsm.isInShip = data.isInShip;
		rsm.officerUnderTraining = data.officerUnderTraining;
		rsm.roomState = (ShipView.RoomState)data.roomState;
		rsm.roomPrevState = (ShipView.RoomState)data.roomPrevState;
		rsm.roomID = data.roomID;
		rsm._iRushCounter = data.rushCounter;
		rsm._hurryActive = data.hurryActive;
		rsm.lastTimeHurry = data.lastTimeHurry;
		rsm._health = data.health;
		rsm._roomSelectionType = (RoomStateMachine.RoomSelectionType)data.roomSelectionType;
		rsm._fireInstanceCount = data.fireInstanceCount;
		rsm._successChancePercentage = data.successChancePercentage;
		rsm.isAssignable = data.isAssignable;
		rsm.isUpgradable = data.isUpgradable;
		// Without a catalogue entry for the code, roomCost, roomSize and description are left as
		// they were.
		RoomDataStruct rds = GetCatalogueRoom(data.code);
		if (rds != null) {
			rsm.roomCost = rds.roomCost;
			rsm.roomSize = rds.roomSize;
			rsm.description = rds.description;
		}
	}

	public void SetRoomDataToStateMachine(FriendRoomStateMachine rsm, RoomSessionData data)
	{
		rsm.code = data.code;
		rsm.categoryCode = data.categoryCode;
		rsm.label = data.label;
		rsm.resourceType = data.resourceType;
		rsm.roomCategory = data.roomCategory;
		rsm.roomType = (FriendShipView.RoomType)data.roomType;
		rsm.boostPercentage = data.boostPercentage;
		rsm.multiRoomHeight = data.multiRoomHeight;
		rsm.multiRoomWidth = data.multiRoomWidth;
		rsm.isMultipleRoom = data.isMultipleRoom;
		rsm.unlockLevel = data.unlockLevel;
		rsm.isUnlocked = data.isUnlocked;
		rsm.upgradeLevelCount = data.upgradeLevelCount;
		rsm.hurryRechargeFinishTime = data.hurryRechargeFinishTime;
		rsm.finishTime = data.finishTime;
		rsm.advancedTime = data.advancedTime;
		rsm.pauseTime = data.pauseTime;
		if (!string.IsNullOrEmpty(data.multiParentRowCol))
			rsm.multiParentRowCol = data.multiParentRowCol;
		rsm.parentCrew = data.parentCrew;
		rsm.assignedCrew = data.assignedCrew;
		// Unlike the own-ship version, this always sets a list, which is empty when the record has
		// none.
		rsm.assignedCharCodes = ToStringList(data.assignedCrewCodes);
		rsm.isInShip = data.isInShip;
		rsm.officerUnderTraining = data.officerUnderTraining;
		rsm.roomState = (FriendShipView.FriendRoomState)data.roomState;
		rsm.roomPrevState = (FriendShipView.FriendRoomState)data.roomPrevState;
		rsm.roomID = data.roomID;
		rsm._health = data.health;
		rsm.isAssignable = data.isAssignable;
		rsm.isUpgradable = data.isUpgradable;
		RoomDataStruct rds = GetCatalogueRoom(data.code);
		if (rds != null) {
			rsm.roomCost = rds.roomCost;
			rsm.roomSize = rds.roomSize;
			rsm.description = rds.description;
		}
	}

	/// <summary>
	/// A new room record on the ship under "code_index" with the catalogue values of the code;
	/// indexCount moves past the index used.
	/// </summary>
	public RoomSessionData addRoomToShip(string code, int index)
	{
		RoomSessionData data = new RoomSessionData();
		RoomDataStruct rds = GetCatalogueRoom(code);
		data.code = code;
		data.roomID = index;
		data.upgradeLevelCount = 1;   // a new room starts at level 1 (RoomStateInit, inventory level 1)
		if (rds != null) {
			data.categoryCode = rds.categoryCode;
			data.label = rds.label;
			data.resourceType = rds.resourceType;
			data.roomCategory = rds.roomCategory;
			data.boostPercentage = rds.boostPercentage;
			data.multiRoomHeight = rds.height;
			data.multiRoomWidth = rds.width;
			// A room covering more than one tile is a multiple room, e.g. 2 by 1 gives true and 1
			// by 1 gives false.
			data.isMultipleRoom = rds.width * rds.height > 1;
			data.unlockLevel = rds.unlockLevel;
		}
		data.isInShip = true;
		// indexCount only grows: with indexCount 5, index 7 raises it to 8, while index 3 leaves
		// it at 5.
		if (indexCount <= index)
			indexCount = index + 1;
		// Any record already under the key is replaced by the new one.
		roomHashSavedDataCurrentShip[code + "_" + index] = PListManager.ToHash(data);
		saveData();
		return data;
	}

	public RoomSessionData AddRoomToShipIfNotAvailable(string code, int roomID)
	{
		// An existing record is returned unchanged and indexCount is not touched.
		RoomSessionData data = getRoomSavedData(code + "_" + roomID);
		if (data != null)
			return data;
		return addRoomToShip(code, roomID);
	}

	/// <summary>
	/// Takes the room off the ship into the inventory entry of its code and upgrade level.
	/// </summary>
	public void addRoomInInventary(RoomSessionData data)
	{
		// Inventory keys use the upgrade level instead of the roomID, e.g. "lab_2" holds every
		// level-2 lab taken off the ship.
		string key = data.code + "_" + data.upgradeLevelCount;
		Hashtable entry = inventoryRoomsSaveData[key] as Hashtable;
		if (entry == null) {
			entry = new Hashtable();
			entry["code"] = data.code;
			entry["upgradeLevel"] = data.upgradeLevelCount;
			entry["count"] = 0;
			entry["roomIDs"] = new ArrayList();
			inventoryRoomsSaveData[key] = entry;
		}
		ArrayList roomIDs = entry["roomIDs"] as ArrayList;
		if (!ContainsID(roomIDs, data.roomID))
			roomIDs.Add(data.roomID);
		// count is recomputed from the id list, so adding the same room twice does not inflate it.
		entry["count"] = roomIDs.Count;
		data.isInShip = false;
		// The ship-table record is kept and only marked isInShip false; removeRoomFromInventary
		// marks it true again.
		roomHashSavedDataCurrentShip[data.code + "_" + data.roomID] = PListManager.ToHash(data);
		saveData();
	}

	/// <summary>
	/// Takes the room's id out of the inventory (the entry goes when it is empty); the room
	/// counts as on the ship again.
	/// </summary>
	public void removeRoomFromInventary(RoomSessionData data)
	{
		// The keys are copied first because emptied entries are removed inside the loop, which
		// would break enumeration of the live key collection.
		foreach (string key in new ArrayList(inventoryRoomsSaveData.Keys)) {
			Hashtable entry = inventoryRoomsSaveData[key] as Hashtable;
			// Entries are matched by code and id only, so the id is removed whatever upgrade level
			// it was filed under, and from every entry that holds it.
			if (entry == null || entry["code"].ToString() != data.code)
				continue;
			ArrayList roomIDs = entry["roomIDs"] as ArrayList;
			// Walking backwards keeps RemoveAt from skipping the element that follows a removed
			// one.
			for (int i = roomIDs.Count - 1; i >= 0; i--) {
				if (ParseInt(roomIDs[i]) == data.roomID)
					roomIDs.RemoveAt(i);
			}
			entry["count"] = roomIDs.Count;
			if (roomIDs.Count == 0)
				inventoryRoomsSaveData.Remove(key);
		}
		data.isInShip = true;
		roomHashSavedDataCurrentShip[data.code + "_" + data.roomID] = PListManager.ToHash(data);
		saveData();
	}

	public void removeRoomFromList(RoomStateMachine rsm)
	{
		// Only the ship record is dropped; inventory entries and purchase counts are left as they
		// are.
		roomHashSavedDataCurrentShip.Remove(rsm.code + "_" + rsm.roomID);
		saveData();
	}

	public int getRoomPurchasedCount(string code)
	{
		return roomPurchasedData[code] != null ? ParseInt(roomPurchasedData[code]) : 0;
	}

	public void saveRoomPurchased(string code)
	{
		// Each purchase adds one to the code's count, which starts from 0 when nothing is stored.
		roomPurchasedData[code] = getRoomPurchasedCount(code) + 1;
		saveData();
	}

	public void removeRoomPurchased(string code)
	{
		int count = getRoomPurchasedCount(code) - 1;
		// The count never goes below 0: a removal at 0 leaves it at 0.
		roomPurchasedData[code] = count < 0 ? 0 : count;
		saveData();
	}

	public void UpdateHurryActiveStatus(string code, bool hurryActive)
	{
		// Every record of the code is changed in place; passing a full "code_roomID" key changes
		// just that room.
		foreach (Hashtable room in RoomsWithCode(code))
			room["hurryActive"] = hurryActive;
		saveData();
	}

	public void UpdateHurryRechargeFinishTime(string code, int finishTime)
	{
		foreach (Hashtable room in RoomsWithCode(code))
			room["hurryRechargeFinishTime"] = finishTime;
		saveData();
	}

	/// <summary>
	/// Adds (isAssigned) or removes the "crewCode,imageIndex" entry of the room "code_roomID".
	/// </summary>
	public void UpdateAssignedCharacterData(string key, string charData, bool isAssigned)
	{
		// A key with no saved room returns without saving.
		Hashtable room = roomHashSavedDataCurrentShip[key] as Hashtable;
		if (room == null)
			return;
		ArrayList codes = room["assignedCrewCodes"] as ArrayList;
		if (codes == null) {
			codes = new ArrayList();
			room["assignedCrewCodes"] = codes;
		}
		if (isAssigned) {
			// Duplicates are not added; Remove drops only the first matching entry and does
			// nothing when the entry is absent.
			if (!codes.Contains(charData))
				codes.Add(charData);
		} else {
			codes.Remove(charData);
		}
		saveData();
	}

	public void updateRoomUnlockLevelIndex(string code, int unlockLevelIndex)
	{
		// The index is stored per room code, not per room, so all rooms of a code share it.
		roomUnlockLevelIndexData[code] = unlockLevelIndex;
		saveData();
	}

	public int getRoomUnlockLevelIndex(string code)
	{
		return roomUnlockLevelIndexData[code] != null ? ParseInt(roomUnlockLevelIndexData[code]) : 0;
	}

	public void updateRoomUnlockedStatus(string code, bool isUnlocked)
	{
		// Like the unlock index, the status is kept per room code.
		roomUnlockedStatusData[code] = isUnlocked;
		saveData();
	}

	public bool getRoomUnlockedStatus(string code)
	{
		// The stored value's text goes through bool.Parse, so "True" and "true" both work and any
		// other text throws FormatException.
		return roomUnlockedStatusData[code] != null && bool.Parse(roomUnlockedStatusData[code].ToString());
	}

	public void UpdateDecayStateData(string code, float health, int rushCounter, int fireInstanceCount, int successChancePercentage)
	{
		// Decay values are written to every record of the code, or to the single room when a full
		// key is given.
		foreach (Hashtable room in RoomsWithCode(code)) {
			room["health"] = health;
			room["rushCounter"] = rushCounter;
			room["fireInstanceCount"] = fireInstanceCount;
			room["successChancePercentage"] = successChancePercentage;
		}
		saveData();
	}

	/// <summary>
	/// The saved room records of the code: the one under that exact key, else every record whose
	/// "code" matches.
	/// </summary>
	private List<Hashtable> RoomsWithCode(string code)
	{
		List<Hashtable> rooms = new List<Hashtable>();
		// The exact-key check lets callers target a single room; a bare code such as "lab" falls
		// through to the scan.
		if (roomHashSavedDataCurrentShip[code] is Hashtable) {
			rooms.Add(roomHashSavedDataCurrentShip[code] as Hashtable);
			return rooms;
		}
		foreach (object value in roomHashSavedDataCurrentShip.Values) {
			Hashtable room = value as Hashtable;
			if (room != null && room["code"] != null && room["code"].ToString() == code)
				rooms.Add(room);
		}
		return rooms;
	}

	private static RoomDataStruct GetCatalogueRoom(string code)
	{
		Dictionary<string, RoomDataStruct> rooms = GameInfoController.Instance().GetRoomDataDict();
		// Returns null when the catalogue is not available, the code is empty or the code is
		// unknown.
		if (rooms == null || string.IsNullOrEmpty(code) || !rooms.ContainsKey(code))
			return null;
		return rooms[code];
	}

	private static bool ContainsID(ArrayList roomIDs, int roomID)
	{
		foreach (object id in roomIDs) {
			if (ParseInt(id) == roomID)
				return true;
		}
		return false;
	}

	private static List<string> ToStringList(ArrayList list)
	{
		List<string> result = new List<string>();
		if (list != null) {
			// A null list gives an empty one; each item becomes its ToString text.
			foreach (object item in list)
				result.Add(item.ToString());
		}
		return result;
	}

	private static int ParseInt(object value)
	{
		// Parsing as double accepts "7" and "7.0"; the cast truncates toward zero, so "2.9" gives
		// 2. InvariantCulture expects '.' as the decimal sign.
		return (int)double.Parse(value.ToString(), CultureInfo.InvariantCulture);
	}

}
