using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using SimpleJSON;

/// <summary>
/// Shared helpers: data folder, persistent values, logging, number formatting, object-name
/// parsing, server answer checks, local notifications, flying texts and gameinfo lookups.
/// </summary>
public static class Utility
{
	/// <summary>
	/// Kinds of local notification the game schedules.
	/// </summary>
	public enum NOTIFICATION_TYPE
	{
		PROBES_FULL,
		RESOURCE_GENERATION_FINISHED,
		ROOM_CONSTRUCTION,
		ROOM_REPAIR,
		ROOM_UPGRADE,
		SHIP_CONSTRUCTION_FINISHED,
		SHIP_REPAIR_FINISHED,
		SHIP_UPGRADE_FINISHED,
		OFFICER_TRAINING_FINISHED,
		OFFICER_HEALING_FINISHED
	}

	/// <summary>
	/// A local notification waiting for its time.
	/// </summary>
	public class ScheduledNotification
	{
		public NOTIFICATION_TYPE type;
		public int fireTime;
		public string title;
		public string code;
	}

	private static List<ScheduledNotification> scheduledNotifications = new List<ScheduledNotification>();
	private static bool isRegisteredForNotifications = false;

	#region Files and persistent values

	public static string getDataPath()
	{
		return Application.persistentDataPath;
	}

	/// <summary>
	/// Creates the folder when it is not there yet.
	/// </summary>
	public static void checkDirectory(string path)
	{
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
	}

	public static int getPersistentIntData(PERSISTENT_KEY key)
	{
		string prefKey = key.ToString();
		if (!PlayerPrefs.HasKey(prefKey))
		{
			return 0;
		}
		return PlayerPrefs.GetInt(prefKey);
	}

	public static void savePersistentData(PERSISTENT_KEY key, int value)
	{
		PlayerPrefs.SetInt(key.ToString(), value);
		PlayerPrefs.Save();
	}

	#endregion

	#region Logging

	public static void DebugLog(string message)
	{
		Debug.Log(message);
	}

	public static void DebugLogError(object message)
	{
		Debug.LogError(message);
	}

	/// <summary>
	/// Traces the loading flow; a message with isError set is logged as an error.
	/// </summary>
	public static void LoagLoadingFlow(string message, bool isError = false)
	{
		if (isError)
		{
			Debug.LogError(message);
		}
		else
		{
			Debug.Log(message);
		}
	}

	#endregion

	#region Network

	/// <summary>
	/// True when the game server answers a connection within a short time.
	/// </summary>
	public static bool IsInternetAvailable()
	{
		MainDriver mainDriver = MainDriver.Instance();
		string serverUrl = mainDriver != null ? mainDriver.getSKURL() : EngineSettings.ServerUrl;
		Uri serverUri;
		if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out serverUri))
		{
			return false;
		}
		try
		{
			using (TcpClient client = new TcpClient())
			{
				return client.ConnectAsync(serverUri.Host, serverUri.Port).Wait(500) && client.Connected;
			}
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// True when the server answer is JSON with "status": "success".
	/// </summary>
	public static bool isSuccess(string serverResponse)
	{
		if (string.IsNullOrEmpty(serverResponse))
		{
			return false;
		}
		JSONNode response = JSONResult.Parse(serverResponse);
		if (response == null || response["status"] == null)
		{
			return false;
		}
		return response["status"].Value.Equals("success");
	}

	#endregion

	#region Formatting and names

	/// <summary>
	/// Short form of a resource count: 1500 gives "1.5K", 2300000 "2.3M", 4100000000 "4.1B";
	/// counts under a thousand stay as they are.
	/// </summary>
	public static string convertValuetoMillionOrBillion(ulong value)
	{
		if (value >= 1000000000UL)
		{
			return FormatShort(value / 1000000000d) + "B";
		}
		if (value >= 1000000UL)
		{
			return FormatShort(value / 1000000d) + "M";
		}
		if (value >= 1000UL)
		{
			return FormatShort(value / 1000d) + "K";
		}
		return value.ToString();
	}

	private static string FormatShort(double value)
	{
		double truncated = Math.Floor(value * 10d) / 10d;
		return truncated.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// "row,col" from a tile or room object name: the text between the last '[' and the ']' after
	/// it, e.g. "Door[3, 4]" gives "3, 4". A name without brackets is given back whole.
	/// </summary>
	public static string getRowCol(string objectName)
	{
		if (string.IsNullOrEmpty(objectName))
		{
			return string.Empty;
		}
		int open = objectName.LastIndexOf('[');
		int close = objectName.IndexOf(']', open + 1);
		if (open >= 0 && close > open)
		{
			return objectName.Substring(open + 1, close - open - 1);
		}
		return objectName;
	}

	#endregion

	#region Gameinfo lookups

	/// <summary>
	/// The room of the given code from gameinfo; the default value when there is none.
	/// </summary>
	public static RoomDataStruct getRoomData(string roomCode)
	{
		Dictionary<string, RoomDataStruct> rooms = GameInfoController.Instance().GetRoomDataDict();
		if (rooms != null && roomCode != null && rooms.ContainsKey(roomCode))
		{
			return rooms[roomCode];
		}
		return default(RoomDataStruct);
	}

	/// <summary>
	/// The PvP bot entity (group oc14) with the given code, read from the gameinfo table.
	/// </summary>
	public static FBBotDataStruct getFBBotData(string botCode)
	{
		Hashtable gameInfo = GameInfoController.Instance().GetGameinfoHashtable();
		ArrayList entityGroups = gameInfo != null ? gameInfo["entityGroups"] as ArrayList : null;
		if (entityGroups != null)
		{
			for (int i = 0; i < entityGroups.Count; i++)
			{
				Hashtable group = entityGroups[i] as Hashtable;
				if (group == null || group["code"] == null || group["code"].ToString() != "oc14")
				{
					continue;
				}
				ArrayList entities = group["entities"] as ArrayList;
				for (int j = 0; entities != null && j < entities.Count; j++)
				{
					Hashtable entity = entities[j] as Hashtable;
					if (entity != null && entity["code"] != null && entity["code"].ToString() == botCode)
					{
						return new FBBotDataStruct(entity);
					}
				}
			}
		}
		return default(FBBotDataStruct);
	}

	#endregion

	#region Notifications

	/// <summary>
	/// Asks for the right to show notifications (once per run).
	/// </summary>
	public static void RegisterForNotifying()
	{
		isRegisteredForNotifications = true;
	}

	/// <summary>
	/// Schedules a notification in the given seconds; one for the same kind and code replaces the
	/// earlier one. Nothing is scheduled while the player has notifications switched off.
	/// </summary>
	public static void ScheduleNotification(NOTIFICATION_TYPE type, int seconds, string title, string code)
	{
		MainDriver mainDriver = MainDriver.Instance();
		if (mainDriver != null && !mainDriver.isNotificationEnable)
		{
			return;
		}
		if (seconds <= 0)
		{
			return;
		}
		scheduledNotifications.RemoveAll((ScheduledNotification n) => { return n.type == type && n.code == code; });
		ScheduledNotification notification = new ScheduledNotification();
		notification.type = type;
		notification.fireTime = TimerManager.Instance().GetTimeStamp() + seconds;
		notification.title = title;
		notification.code = code;
		scheduledNotifications.Add(notification);
	}

	/// <summary>
	/// Cancels every scheduled notification of the given kind.
	/// </summary>
	public static void cancleNotification(NOTIFICATION_TYPE type)
	{
		scheduledNotifications.RemoveAll((ScheduledNotification n) => { return n.type == type; });
	}

	/// <summary>
	/// Cancels whatever is still scheduled.
	/// </summary>
	public static void CheckAndCancelNotification()
	{
		if (scheduledNotifications.Count > 0)
		{
			scheduledNotifications.Clear();
		}
	}

	public static List<ScheduledNotification> GetScheduledNotifications()
	{
		return scheduledNotifications;
	}

	public static bool IsRegisteredForNotifications()
	{
		return isRegisteredForNotifications;
	}

	#endregion

	#region UI helpers

	/// <summary>
	/// A text that rises from the target by the offset and goes after the given seconds.
	/// </summary>
	public static void CreateFlyingText(Transform target, string text, Color color, Vector3 scale, Vector3 offset, float time)
	{
		if (target == null)
		{
			return;
		}
		GameObject flyingText = new GameObject("FlyingText");
		flyingText.transform.SetParent(target, false);
		flyingText.transform.position = target.position + offset;
		flyingText.transform.localScale = scale;
		TextMesh textMesh = flyingText.AddComponent<TextMesh>();
		textMesh.text = text;
		textMesh.color = color;
		UnityEngine.Object.Destroy(flyingText, time);
	}

	/// <summary>
	/// Opens the game's page in the store for a rating.
	/// </summary>
	public static void RateMeOpenStorePage()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL("itms-apps://itunes.apple.com/app/id" + MVController.Instance().getStringMasterValueBasedOnKey(MVController.I_TUNES_APP_ID));
		}
		else
		{
			Application.OpenURL("market://details?id=" + Application.identifier);
		}
	}

	#endregion
}
