using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton store of planet progress (planetHashSavedData.json), one record per planet code.
/// A planet has a record once it is unlocked (SavePlanetData).
/// </summary>
public class PlanetSessionSavedData
{
	private const string FILE_NAME = "/planetHashSavedData.json";

	private static PlanetSessionSavedData planetSessionSavedData;

	private Hashtable planetHashSavedData = new Hashtable();
	private Hashtable planetsData = new Hashtable();

	public static PlanetSessionSavedData Instance()
	{
		if (planetSessionSavedData == null) {
			planetSessionSavedData = new PlanetSessionSavedData();
		}
		return planetSessionSavedData;
	}

	private string GetFilePath()
	{
		string dataPath = MainDriver.Instance().IsInFriendShipView() ? FriendSessionManager.Instance().exportDownloadedSessionFilesLocation : MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload";
		return dataPath + FILE_NAME;
	}

	public void saveData()
	{
		planetHashSavedData["planets"] = planetsData;
		string text = AESCryptography.Encrypt(PListManager.SaveHashToString(planetHashSavedData));
		PListManager.SaveTextToFile(GetFilePath(), text);
	}

	public void loadData()
	{
		planetHashSavedData = new Hashtable();
		planetsData = new Hashtable();
		string path = GetFilePath();
		if (!File.Exists(path))
			return;
		string decryptedData = AESCryptography.Decrypt(PListManager.ParseJSONFileToString(path));
		if (string.IsNullOrEmpty(decryptedData))
			return;
		PListManager.ParseJSONText(decryptedData, ref planetHashSavedData);
		if (planetHashSavedData == null)
			planetHashSavedData = new Hashtable();
		planetsData = planetHashSavedData["planets"] as Hashtable ?? new Hashtable();
	}

	/// <summary>
	/// The saved record of the planet, or null while it is locked (no record).
	/// </summary>
	public PlanetSessionData getPlanetData(string code)
	{
		if (planetsData[code] is Hashtable)
			return PListManager.FromHash<PlanetSessionData>(planetsData[code] as Hashtable);
		return null;
	}

	public void UpdatePlanetData(PlanetSessionData data)
	{
		planetsData[data.code] = PListManager.ToHash(data);
		saveData();
	}

	/// <summary>
	/// Unlocks the planet: gives it a record if it has none, then writes the file.
	/// </summary>
	public void SavePlanetData(string code)
	{
		if (!planetsData.ContainsKey(code))
			planetsData[code] = PListManager.ToHash(GetDefaultData(code));
		saveData();
	}

	/// <summary>
	/// Saved planets keyed by code.
	/// </summary>
	public Hashtable GetAllPlanetsData()
	{
		return planetsData;
	}

	public bool IsPlanetunlocked(string code)
	{
		return planetsData.ContainsKey(code);
	}

	/// <summary>
	/// Copies the saved progress of the machine's planet onto it; the unlock rule comes from its
	/// planetDataStruct.
	/// </summary>
	public void SetPlanetDataToStateMachine(PSectorStateMachine psm)
	{
		PlanetSessionData data = getPlanetData(psm.planetCode) ?? GetDefaultData(psm.planetCode);
		if (psm.planetDataStruct != null) {
			psm.unlockType = psm.planetDataStruct.unlocktype;
			psm.unlockValue = psm.planetDataStruct.unlockvalue;
		}
		psm.isPlanetUnLocked = IsPlanetunlocked(psm.planetCode);
		psm.state = (PSectorManager.SECTOR_STATE_SAVE)data.planetState;
		if (!string.IsNullOrEmpty(data.label))
			psm.label = data.label;
		psm.currentProgressLevel = (PSectorStateMachine.ProgressLevel)data.currentProgressLevel;
		psm.currentProgressStage = (PSectorStateMachine.ProgressStage)data.currentProgressStage;
		psm.statusOfProgressReward = data.statusOfProgressReward;
		psm.isMissionWon = data.isMissionWon;
		psm.currentActiveMission = data.currentActiveMission;
		psm.pvpLevel = data.pvpLevel;
		psm.missionIndex = data.missionNumber;
	}

	private PlanetSessionData GetDefaultData(string code)
	{
		PlanetSessionData data = new PlanetSessionData();
		data.code = code;
		Dictionary<string, PlanetDataStruct> planets = GameInfoController.Instance().GetPlanetDataDict();
		if (planets != null && planets.ContainsKey(code))
			data.label = planets[code].label;
		return data;
	}

}
