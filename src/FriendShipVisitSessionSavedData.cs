using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton store of friend-ship visits (friendShipVisitData.json in the player's own session
/// folder): per friend id a table such as {TotalActionTaken, RemainingTimer}.
/// </summary>
public class FriendShipVisitSessionSavedData
{
	private static FriendShipVisitSessionSavedData friendShipVisitSessionSavedData;

	private Hashtable friendShipVisitHashSavedData;

	public static FriendShipVisitSessionSavedData Instance()
	{
		if (friendShipVisitSessionSavedData == null) {
			friendShipVisitSessionSavedData = new FriendShipVisitSessionSavedData();
		}
		return friendShipVisitSessionSavedData;
	}

	private string GetFilePath()
	{
		return MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload/friendShipVisitData.json";
	}

	private void LoadData()
	{
		friendShipVisitHashSavedData = new Hashtable();
		string path = GetFilePath();
		if (!File.Exists(path))
			return;
		string decryptedData = AESCryptography.Decrypt(PListManager.ParseJSONFileToString(path));
		if (string.IsNullOrEmpty(decryptedData))
			return;
		PListManager.ParseJSONText(decryptedData, ref friendShipVisitHashSavedData);
		if (friendShipVisitHashSavedData == null)
			friendShipVisitHashSavedData = new Hashtable();
	}

	/// <summary>
	/// The visit record of the friend, or null when there is none.
	/// </summary>
	public Hashtable GetFriendShipVisitData(string friendId)
	{
		if (friendShipVisitHashSavedData == null)
			LoadData();
		return friendShipVisitHashSavedData[friendId] as Hashtable;
	}

	public void SaveFriendShipVisitData(string friendId, Hashtable visitData)
	{
		if (friendShipVisitHashSavedData == null)
			LoadData();
		friendShipVisitHashSavedData[friendId] = visitData;
		string text = AESCryptography.Encrypt(PListManager.SaveHashToString(friendShipVisitHashSavedData));
		PListManager.SaveTextToFile(GetFilePath(), text);
	}
}
