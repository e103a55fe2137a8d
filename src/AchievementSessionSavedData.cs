using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton store of achievement progress (achievementHashSavedData.json): per achievement code
/// the claimed target index, the achieved count and whether it is complete.
/// </summary>
public class AchievementSessionSavedData
{
	private const string FILE_NAME = "/achievementHashSavedData.json";

	private static AchievementSessionSavedData achievementSessionSavedData;

	private Hashtable achievementHashSavedData = new Hashtable();

	public static AchievementSessionSavedData Instance()
	{
		if (achievementSessionSavedData == null) {
			achievementSessionSavedData = new AchievementSessionSavedData();
		}
		return achievementSessionSavedData;
	}

	private string GetFilePath()
	{
		string dataPath = MainDriver.Instance().IsInFriendShipView() ? FriendSessionManager.Instance().exportDownloadedSessionFilesLocation : MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload";
		return dataPath + FILE_NAME;
	}

	/// <summary>
	/// Reads the file; resetData drops what is held and starts empty.
	/// </summary>
	public void LoadAchievements(bool resetData)
	{
		achievementHashSavedData = new Hashtable();
		if (resetData)
			return;
		string path = GetFilePath();
		if (!File.Exists(path))
			return;
		string decryptedData = AESCryptography.Decrypt(PListManager.ParseJSONFileToString(path));
		if (string.IsNullOrEmpty(decryptedData))
			return;
		PListManager.ParseJSONText(decryptedData, ref achievementHashSavedData);
		if (achievementHashSavedData == null)
			achievementHashSavedData = new Hashtable();
	}

	private void SaveData()
	{
		string text = AESCryptography.Encrypt(PListManager.SaveHashToString(achievementHashSavedData));
		PListManager.SaveTextToFile(GetFilePath(), text);
	}

	private Hashtable GetEntry(string code)
	{
		Hashtable entry = achievementHashSavedData[code] as Hashtable;
		if (entry == null) {
			entry = new Hashtable();
			entry["targetIndex"] = 0;
			entry["achievedCount"] = 0;
			entry["isCompleted"] = false;
			achievementHashSavedData[code] = entry;
		}
		return entry;
	}

	public int GetAchievementTargetIndex(string code)
	{
		Hashtable entry = achievementHashSavedData[code] as Hashtable;
		return entry == null ? 0 : int.Parse(entry["targetIndex"].ToString());
	}

	public int GetAchievedCount(string code)
	{
		Hashtable entry = achievementHashSavedData[code] as Hashtable;
		return entry == null ? 0 : int.Parse(entry["achievedCount"].ToString());
	}

	public void UpdateTargetIndex(string code, int targetIndex)
	{
		GetEntry(code)["targetIndex"] = targetIndex;
		SaveData();
	}

	/// <summary>
	/// Adds count to the achieved count (replaces it when resetCount is set) and records whether
	/// the achievement is complete.
	/// </summary>
	public void SaveAchievementData(string code, int count, bool resetCount, bool isCompleted)
	{
		Hashtable entry = GetEntry(code);
		entry["achievedCount"] = resetCount ? count : int.Parse(entry["achievedCount"].ToString()) + count;
		entry["isCompleted"] = isCompleted;
		SaveData();
	}
}
