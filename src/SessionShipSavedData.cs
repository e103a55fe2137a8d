using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton store for the player's ships: one record per ship code kept under "ships", the
/// flagship code, the changed-flagship marker and the ordered fleet list. getShipData hands out
/// the same ShipSessionData object on every call, so edits to it (e.g. officersAssigned.Add) are
/// seen by later callers and reach the file on the next save.
/// </summary>
public class SessionShipSavedData
{
	private const string FILE_NAME = "/shipHashSavedData.json";

	public static SessionShipSavedData instance;

	public string currentFlagShipCode = string.Empty;
	public string changedFlagShipCode = string.Empty;
	public ArrayList fleetShipsSelected = new ArrayList();

	private Hashtable shipHashSavedData = new Hashtable();
	private Hashtable shipsData = new Hashtable();
	private Dictionary<string, ShipSessionData> shipObjects = new Dictionary<string, ShipSessionData>();

	public static SessionShipSavedData Instance()
	{
		if (instance == null) {
			instance = new SessionShipSavedData();
		}
		return instance;
	}

	private string GetFilePath()
	{
		string dataPath = MainDriver.Instance().IsInFriendShipView() ? FriendSessionManager.Instance().exportDownloadedSessionFilesLocation : MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload";
		return dataPath + FILE_NAME;
	}

	public void saveData()
	{
		foreach (KeyValuePair<string, ShipSessionData> pair in shipObjects) {
			if (shipsData.ContainsKey(pair.Key))
				shipsData[pair.Key] = PListManager.ToHash(pair.Value);
		}
		shipHashSavedData["ships"] = shipsData;
		shipHashSavedData["currentFlagShipCode"] = currentFlagShipCode;
		shipHashSavedData["changedFlagShipCode"] = changedFlagShipCode;
		shipHashSavedData["fleetShipsSelected"] = fleetShipsSelected;
		string text = AESCryptography.Encrypt(PListManager.SaveHashToString(shipHashSavedData));
		PListManager.SaveTextToFile(GetFilePath(), text);
	}

	/// <summary>
	/// A missing file leaves an empty store (no ships, no flagship).
	/// </summary>
	public void loadData()
	{
		shipHashSavedData = new Hashtable();
		shipsData = new Hashtable();
		shipObjects.Clear();
		currentFlagShipCode = string.Empty;
		changedFlagShipCode = string.Empty;
		fleetShipsSelected = new ArrayList();

		string path = GetFilePath();
		if (!File.Exists(path))
			return;
		string decryptedData = AESCryptography.Decrypt(PListManager.ParseJSONFileToString(path));
		if (string.IsNullOrEmpty(decryptedData))
			return;
		PListManager.ParseJSONText(decryptedData, ref shipHashSavedData);
		if (shipHashSavedData == null)
			shipHashSavedData = new Hashtable();
		if (shipHashSavedData["ships"] is Hashtable)
			shipsData = shipHashSavedData["ships"] as Hashtable;
		if (shipHashSavedData["currentFlagShipCode"] != null)
			currentFlagShipCode = shipHashSavedData["currentFlagShipCode"].ToString();
		if (shipHashSavedData["changedFlagShipCode"] != null)
			changedFlagShipCode = shipHashSavedData["changedFlagShipCode"].ToString();
		if (shipHashSavedData["fleetShipsSelected"] is ArrayList) {
			foreach (object code in (ArrayList)shipHashSavedData["fleetShipsSelected"])
				fleetShipsSelected.Add(code.ToString());
		}
	}

	/// <summary>
	/// The record of a saved ship; a ship never saved gets a fresh record from the catalogue
	/// (not stored until one of the Update/Save calls). Unknown codes give null.
	/// </summary>
	public ShipSessionData getShipData(string code)
	{
		if (string.IsNullOrEmpty(code))
			return null;
		ShipSessionData data;
		if (shipObjects.TryGetValue(code, out data))
			return data;
		if (shipsData.ContainsKey(code)) {
			data = PListManager.FromHash<ShipSessionData>(shipsData[code] as Hashtable);
		} else {
			data = GetDefaultData(code);
			if (data == null)
				return null;
		}
		shipObjects[code] = data;
		return data;
	}

	public ShipSessionData getCurrentFlagShipData()
	{
		return getShipData(currentFlagShipCode);
	}

	/// <summary>
	/// Saved ships keyed by code.
	/// </summary>
	public Hashtable getAllShipHash()
	{
		return shipsData;
	}

	public void UpdateShipData(string code, ShipSessionData data, bool saveToFile = true)
	{
		shipObjects[code] = data;
		shipsData[code] = PListManager.ToHash(data);
		if (saveToFile)
			saveData();
	}

	public void UpdateShipUnlockedStatus(string code, bool isUnlocked)
	{
		ShipSessionData data = getShipData(code);
		if (data == null)
			return;
		data.isShipUnlocked = isUnlocked;
		UpdateShipData(code, data);
	}

	/// <summary>
	/// Marking a ship unpurchased that was never saved (or was removed) stores nothing.
	/// </summary>
	public void UpdateShipPurchaseStatus(string code, bool isPurchased)
	{
		if (!isPurchased && !shipsData.ContainsKey(code))
			return;
		ShipSessionData data = getShipData(code);
		if (data == null)
			return;
		data.isShipPurchased = isPurchased;
		UpdateShipData(code, data);
	}

	/// <summary>
	/// Records a bought ship: purchased, unlocked, and out of the hangar when toFleet is set (every
	/// caller puts it in the fleet: the first flagship, or a station platform after a purchase).
	/// </summary>
	public void SaveShipPurchased(string code, bool toFleet)
	{
		ShipSessionData data = getShipData(code);
		if (data == null)
			return;
		data.isShipPurchased = true;
		data.isShipUnlocked = true;
		data.isInInventory = !toFleet;
		if (code == currentFlagShipCode) {
			data.isFlagShip = true;
			if (!fleetShipsSelected.Contains(code))
				fleetShipsSelected.Insert(0, code);
		}
		UpdateShipData(code, data);
	}

	public void saveShipAssignedOfficers(string code, ArrayList officers)
	{
		ShipSessionData data = getShipData(code);
		if (data == null)
			return;
		if (!object.ReferenceEquals(data.officersAssigned, officers))
			data.officersAssigned = new ArrayList(officers);
		UpdateShipData(code, data);
	}

	public void saveShipHullValue(string code, int hullValue)
	{
		ShipSessionData data = getShipData(code);
		if (data == null)
			return;
		data.hullValue = hullValue;
		UpdateShipData(code, data);
	}

	public void saveShipShieldValue(string code, int shieldValue)
	{
		ShipSessionData data = getShipData(code);
		if (data == null)
			return;
		data.shieldValue = shieldValue;
		UpdateShipData(code, data);
	}

	public void saveCurrentFlagShipCode()
	{
		saveData();
	}

	public void SaveChangedFlagShipCode()
	{
		saveData();
	}

	public string GetChangedFlagShipCode()
	{
		return changedFlagShipCode ?? string.Empty;
	}

	public void saveFleetData()
	{
		saveData();
	}

	/// <summary>
	/// Puts the ship into the fleet list (once) and takes it out of the hangar.
	/// </summary>
	public void SaveFleetShipData(string code)
	{
		if (!fleetShipsSelected.Contains(code))
			fleetShipsSelected.Add(code);
		ShipSessionData data = getShipData(code);
		if (data != null) {
			data.isInInventory = false;
			if (!data.isFlagShip)
				data.isFleetShip = true;
			shipsData[code] = PListManager.ToHash(data);
		}
		saveData();
	}

	/// <summary>
	/// Rebuilds the fleet list from the saved ships: ships no longer purchased or sitting in the
	/// hangar leave it, purchased ships out of the hangar join it (flagship first), order kept.
	/// </summary>
	public void UpdateFleetShipData()
	{
		ArrayList updated = new ArrayList();
		if (!string.IsNullOrEmpty(currentFlagShipCode) && IsShipPurchased(currentFlagShipCode))
			updated.Add(currentFlagShipCode);
		foreach (object code in fleetShipsSelected) {
			string shipCode = code.ToString();
			ShipSessionData data = getShipData(shipCode);
			if (data != null && data.isShipPurchased && !data.isInInventory && !updated.Contains(shipCode))
				updated.Add(shipCode);
		}
		foreach (string shipCode in new ArrayList(shipsData.Keys)) {
			ShipSessionData data = getShipData(shipCode);
			if (data != null && data.isShipPurchased && !data.isInInventory && !updated.Contains(shipCode))
				updated.Add(shipCode);
		}
		fleetShipsSelected = updated;
		saveData();
	}

	public bool IsShipPurchased(string code)
	{
		ShipSessionData data = shipsData.ContainsKey(code) ? getShipData(code) : null;
		return data != null && data.isShipPurchased;
	}

	public bool IsShipInInventory(string code)
	{
		ShipSessionData data = shipsData.ContainsKey(code) ? getShipData(code) : null;
		return data != null && data.isShipPurchased && data.isInInventory;
	}

	public bool GetShipUnlockStatus(string code)
	{
		ShipSessionData data = shipsData.ContainsKey(code) ? getShipData(code) : null;
		return data != null && data.isShipUnlocked;
	}

	public bool GetShipPurchasedStatus(string code)
	{
		return IsShipPurchased(code);
	}

	/// <summary>
	/// Takes the officer off every saved ship.
	/// </summary>
	public void RemoveOfficerFromShip(string officerCode)
	{
		foreach (string code in new ArrayList(shipsData.Keys)) {
			ShipSessionData data = getShipData(code);
			if (data != null && data.officersAssigned != null && data.officersAssigned.Contains(officerCode)) {
				data.officersAssigned.Remove(officerCode);
				shipsData[code] = PListManager.ToHash(data);
			}
		}
		saveData();
	}

	public void RemoveShip(string code)
	{
		shipsData.Remove(code);
		shipObjects.Remove(code);
		if (fleetShipsSelected.Contains(code))
			fleetShipsSelected.Remove(code);
		saveData();
	}

	/// <summary>
	/// Puts the ship back to its catalogue values, keeping it purchased and unlocked.
	/// </summary>
	public void ResetShipData(string code)
	{
		ShipSessionData data = GetDefaultData(code);
		if (data == null)
			return;
		ShipSessionData old = getShipData(code);
		if (old != null) {
			data.isShipPurchased = old.isShipPurchased;
			data.isShipUnlocked = old.isShipUnlocked;
			data.isFlagShip = old.isFlagShip;
			data.isFleetShip = old.isFleetShip;
		}
		UpdateShipData(code, data);
	}

	/// <summary>
	/// A fresh record from the catalogue entry of the ship, or null for an unknown code.
	/// </summary>
	private ShipSessionData GetDefaultData(string code)
	{
		Dictionary<string, ShipDataStruct> ships = GameInfoController.Instance().GetShipsDataDict();
		if (ships == null || !ships.ContainsKey(code))
			return null;
		ShipDataStruct sds = ships[code];
		ShipSessionData data = new ShipSessionData();
		data.code = sds.code;
		data.label = sds.label;
		data.description = sds.description;
		data.noOfRooms = sds.noOfRooms;
		data.isUnlockedByLevel = sds.isUnlockedByLevel;
		data.isUnlockedByRank = sds.isUnlockedByRank;
		data.unlockValue = sds.unlockValue;
		data.hullValue = data.maxHullValue = sds.hullValue;
		data.shieldValue = data.maxShieldValue = sds.shieldValue;
		data.officerSlots = sds.officerSlots;
		data.actionPoints = sds.actionPoints;
		data.shortRange = sds.shortRange;
		data.longRange = sds.longRange;
		data.isFlagShip = code == currentFlagShipCode;
		// A ship comes with its two weapons fitted: the first two entries of its used upgrades,
		// which the upgrade store counts before its own cards (card i is offered at i + 2 entries)
		// and clearing the upgrades keeps.
		data.usedUpgrades.Add(data.shortRangeWeapon);
		data.usedUpgrades.Add(data.longRangeWeapon);
		return data;
	}

}
