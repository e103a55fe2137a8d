using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton store of tutorial progress (tutorialSessionSavedData.json): tutorial key to bool
/// (steps done), int (NOOFTUTMAPFINISHED, TOTALMAPPLAYED) or string (the last step of each
/// scene). Every known key starts false/0/"" so callers can cast the value straight away; a key
/// never saved and not known gives null.
/// </summary>
public class TutorialSessionSavedData
{
	private const string FILE_NAME = "/tutorialSessionSavedData.json";

	private static TutorialSessionSavedData tutorialSessionSavedData;

	private Hashtable tutorialHashSavedData = new Hashtable();

	// Steps of each scene's tutorial; saving one records it as that scene's last step.
	private static readonly string[] SHIP_VIEW_STEPS = {
		Const.INTRO_VIDEO_SCR1, Const.INTRO_VIDEO_SCR2, Const.INTRO_VIDEO_SCR3, Const.INTRO_VIDEO_COMPLETE,
		Const.TUTORIAL_STEP_CHOOSE_SHIPCAP, Const.TUTORIAL_STEP_PRE_BUILD_INS, Const.TUTORIAL_STEP_BUY_ROOM,
		Const.TUTORIAL_STEP_FINISH_ROOM, Const.TUTORIAL_STEP_ASSIGN_CREW, Const.TUTORIAL_STEP_RUSH_ROOM,
		Const.TUTORIAL_COLLECT_DONE, Const.TUTORIAL_CREW_UNASSIGNED, Const.TUTORIAL_STEP_TASK_INS,
		Const.TUTORIAL_STEP_BUY_CRQUARTER, Const.TUTORIAL_STEP_FINISH_CRQUARTER };
	private static readonly string[] FLEET_SETUP_STEPS = {
		Const.TUTORIAL_STEP_FLEET_INS, Const.TUTORIAL_STEP_BUY_SHIP, Const.TUTORIAL_STEP_FINISH_SHIP,
		Const.TUTORIAL_STEP_ASSIGN_OFFICER };
	private static readonly string[] SYSTEM_STEPS = {
		Const.TUTORIAL_STEP_SYSINTRO, Const.TUTORIAL_STEP_PROBE, Const.TUTORIAL_STEP_SYSASSIGNED };
	// Milestones: recorded as the last step of every scene whose own tutorial is not finished
	// yet (and of the scene they finish), so that scene resumes from its introduction.
	private static readonly string[] MILESTONES = {
		Const.TUTORIAL_SHIPVIEW_COMPLETED, Const.TUTORIAL_FLEETSETUP_COMPLETED, Const.TUTORIAL_SYS_COMPLETED,
		Const.TUTORIAL_AM_COMPLETED, Const.TUTORIAL_STEP_NO_OF_TUTMAP_FINISHED };

	public static TutorialSessionSavedData Instance()
	{
		if (tutorialSessionSavedData == null) {
			tutorialSessionSavedData = new TutorialSessionSavedData();
			tutorialSessionSavedData.AddDefaultData();
		}
		return tutorialSessionSavedData;
	}

	private string GetFilePath()
	{
		string dataPath = MainDriver.Instance().IsInFriendShipView() ? FriendSessionManager.Instance().exportDownloadedSessionFilesLocation : MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload";
		return dataPath + FILE_NAME;
	}

	private void AddDefaultData()
	{
		foreach (string key in SHIP_VIEW_STEPS)
			tutorialHashSavedData[key] = false;
		foreach (string key in FLEET_SETUP_STEPS)
			tutorialHashSavedData[key] = false;
		foreach (string key in SYSTEM_STEPS)
			tutorialHashSavedData[key] = false;
		tutorialHashSavedData[Const.TUTORIAL_SV_ENDED] = false;
		tutorialHashSavedData[Const.TUTORIAL_SHIPVIEW_COMPLETED] = false;
		tutorialHashSavedData[Const.TUTORIAL_FLEETSETUP_COMPLETED] = false;
		tutorialHashSavedData[Const.TUTORIAL_SYS_COMPLETED] = false;
		tutorialHashSavedData[Const.TUTORIAL_AM_COMPLETED] = false;
		tutorialHashSavedData[Const.TUTORIAL_AM_INTRO_DONE] = false;
		tutorialHashSavedData[Const.TUTORIAL_PVP_STARTED] = false;
		tutorialHashSavedData[Const.TUTORIAL_PVP_INTRO] = false;
		tutorialHashSavedData[Const.TUTORIAL_PVP_COMPLETED] = false;
		tutorialHashSavedData[Const.TUTORIAL_ROOM_CONSTRUCTION_IN_PROGRESS] = false;
		tutorialHashSavedData[Const.TUTORIAL_SHIP_CONSTRUCTION_IN_PROGRESS] = false;
		tutorialHashSavedData[Const.FIRST_TIME_QUARK_VISIT] = true;
		tutorialHashSavedData[Const.TUTORIAL_STEP_NO_OF_TUTMAP_FINISHED] = 0;
		tutorialHashSavedData[Const.TOTAL_MAP_PLAYED] = 0;
		tutorialHashSavedData[Const.TUTORIAL_LAST_STEP_SV] = string.Empty;
		tutorialHashSavedData[Const.TUTORIAL_LAST_STEP_FS] = string.Empty;
		tutorialHashSavedData[Const.TUTORIAL_LAST_STEP_SY] = string.Empty;
	}

	/// <summary>
	/// Starts from the defaults and lays the saved file over them; resetData skips the file.
	/// </summary>
	public void LoadTutorialData(bool resetData)
	{
		tutorialHashSavedData = new Hashtable();
		AddDefaultData();
		if (resetData)
			return;
		string path = GetFilePath();
		if (!File.Exists(path))
			return;
		string decryptedData = AESCryptography.Decrypt(PListManager.ParseJSONFileToString(path));
		if (string.IsNullOrEmpty(decryptedData))
			return;
		Hashtable saved = new Hashtable();
		PListManager.ParseJSONText(decryptedData, ref saved);
		if (saved == null)
			return;
		foreach (DictionaryEntry entry in saved) {
			object value = entry.Value;
			if (value != null && !(value is bool) && !(value is string)) {
				// Numbers come back as whatever the JSON reader makes of them; the map counters are ints.
				int number;
				if (int.TryParse(value.ToString(), out number))
					value = number;
			}
			tutorialHashSavedData[entry.Key.ToString()] = value;
		}
	}

	public object GetTutorialData(string key)
	{
		return tutorialHashSavedData[key];
	}

	public void SaveTutorialData(string key, bool value)
	{
		tutorialHashSavedData[key] = value;
		if (value)
			UpdateLastStep(key);
		SaveData();
	}

	public void SaveTutorialData(string key, int value)
	{
		tutorialHashSavedData[key] = value;
		UpdateLastStep(key);
		SaveData();
	}

	/// <summary>
	/// Marks a construction timer of the tutorial (room or ship) as running or finished. Only the
	/// flag is stored; it is not a step, so the last steps stay as they are.
	/// </summary>
	public void SaveTutorialTimerProgressData(string key, bool isInProgress)
	{
		tutorialHashSavedData[key] = isInProgress;
		SaveData();
	}

	private void UpdateLastStep(string key)
	{
		if (Array.IndexOf(SHIP_VIEW_STEPS, key) >= 0) {
			tutorialHashSavedData[Const.TUTORIAL_LAST_STEP_SV] = key;
		} else if (Array.IndexOf(FLEET_SETUP_STEPS, key) >= 0) {
			tutorialHashSavedData[Const.TUTORIAL_LAST_STEP_FS] = key;
		} else if (Array.IndexOf(SYSTEM_STEPS, key) >= 0) {
			tutorialHashSavedData[Const.TUTORIAL_LAST_STEP_SY] = key;
		} else if (Array.IndexOf(MILESTONES, key) >= 0) {
			if (key == Const.TUTORIAL_SHIPVIEW_COMPLETED || !IsDone(Const.TUTORIAL_SHIPVIEW_COMPLETED))
				tutorialHashSavedData[Const.TUTORIAL_LAST_STEP_SV] = key;
			if (key == Const.TUTORIAL_FLEETSETUP_COMPLETED || !IsDone(Const.TUTORIAL_FLEETSETUP_COMPLETED))
				tutorialHashSavedData[Const.TUTORIAL_LAST_STEP_FS] = key;
			if (key == Const.TUTORIAL_SYS_COMPLETED || !IsDone(Const.TUTORIAL_SYS_COMPLETED))
				tutorialHashSavedData[Const.TUTORIAL_LAST_STEP_SY] = key;
		}
		// The tutorial manager's last steps, which the tutorial's states read, follow what is saved.
		if (MainDriver.Instance() != null && MainDriver.Instance()._tutManager != null)
			MainDriver.Instance()._tutManager.LoadTutorialLastSavedPoint();
	}

	private bool IsDone(string key)
	{
		return tutorialHashSavedData[key] is bool && (bool)tutorialHashSavedData[key];
	}

	private void SaveData()
	{
		string text = AESCryptography.Encrypt(PListManager.SaveHashToString(tutorialHashSavedData));
		PListManager.SaveTextToFile(GetFilePath(), text);
	}
}
