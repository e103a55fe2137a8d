using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton store of quest progress (questHashSavedData.json). The quest manager keeps its
/// lists in questHashSavedData; saveQuests writes them out.
/// </summary>
public class QuestSessionSavedData
{
	private const string FILE_NAME = "/questHashSavedData.json";

	private static QuestSessionSavedData questSessionSavedData;

	public Hashtable questHashSavedData = new Hashtable();

	public static QuestSessionSavedData Instance()
	{
		if (questSessionSavedData == null) {
			questSessionSavedData = new QuestSessionSavedData();
		}
		return questSessionSavedData;
	}

	private string GetFilePath()
	{
		string dataPath = MainDriver.Instance().IsInFriendShipView() ? FriendSessionManager.Instance().exportDownloadedSessionFilesLocation : MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload";
		return dataPath + FILE_NAME;
	}

	public void loadData()
	{
		questHashSavedData = new Hashtable();
		string path = GetFilePath();
		if (!File.Exists(path))
			return;
		string decryptedData = AESCryptography.Decrypt(PListManager.ParseJSONFileToString(path));
		if (string.IsNullOrEmpty(decryptedData))
			return;
		PListManager.ParseJSONText(decryptedData, ref questHashSavedData);
		if (questHashSavedData == null)
			questHashSavedData = new Hashtable();
	}

	/// <summary>
	/// Writes the quest table to the file when writeFile is set.
	/// </summary>
	public void saveQuests(bool writeFile)
	{
		if (!writeFile)
			return;
		string text = AESCryptography.Encrypt(PListManager.SaveHashToString(questHashSavedData));
		PListManager.SaveTextToFile(GetFilePath(), text);
	}
}
