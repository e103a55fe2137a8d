/*
 * Buffers analytics records as request paths wrapped in url/CDATA elements in a local data file
 * and uploads them to the server in batches. Session start saves its timestamp to a plist, and
 * event and session-end records read it back to tag themselves. SendDataToServer moves the
 * buffered text into a temp file, wraps it in a root element and posts it. The upload callback
 * then either deletes the temp file or merges it back in front of newer records. The
 * uploadInProgress flag keeps a second upload from starting while one is pending.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Text;

public class LocalAnalytics
{

	public enum SERVER_RESPONSE
	{
		Success = 1,
		Failed = 2
	}
	private static LocalAnalytics _instance = null;
	/// <summary>
	/// The size limit for a batch: when OnLogEvent finds this many url records in the data file, it
	/// starts an upload. With 8, the eighth buffered record triggers it.
	/// </summary>
	private int maxEntriesCount;
	private string analyticsDataPth;
	private string xmlDataPath;
	private string xmlTempDataPth;
	private string sessionDetailsPath;
	/// <summary>
	/// Set just before the upload call and cleared only in OnDataUploadedSuccessfully. While it is
	/// true, SendDataToServer returns at once, and new records keep collecting in the data file.
	/// </summary>
	private bool uploadInProgress = false;

	public LocalAnalytics ()
	{
		maxEntriesCount = 8;

		analyticsDataPth = Utility.getDataPath () + "/" + "AnalyticsData";
		xmlDataPath = analyticsDataPth + "/" + "data.xml";
		xmlTempDataPth = analyticsDataPth + "/" + "tempData.xml";
		sessionDetailsPath = analyticsDataPth + "/" + "sessionDetails.plist";

		Utility.checkDirectory (analyticsDataPth);
	}

	public static LocalAnalytics Instance ()
	{
		if (_instance == null) {
			_instance = new LocalAnalytics ();
		}
		return _instance;
	}

	public void OnSessionStart ()
	{
		Utility.checkDirectory (analyticsDataPth);

		// A session file still on disk means the last session has no end record yet. That session
		// is closed first, which also deletes the plist. Only when there is no such file are
		// buffered records uploaded here.
		if (File.Exists (sessionDetailsPath)) {
			OnSessionEnd ();
		} else if (File.Exists (xmlDataPath)) {
			SendDataToServer ();
		}

		string sessionStartTimeStamp = TimerManager.Instance ().GetTimeStamp ().ToString ();
		Hashtable sessionDetails = new Hashtable ();
		sessionDetails.Add ("sessionStartTime", sessionStartTimeStamp);
		// The start time is saved to disk so that events and the end record, even in a later run,
		// can refer to it.
		PListManager.SavePlistToFile (sessionDetailsPath, sessionDetails);
		sessionDetails = null;

		int levelNumber = Hud.Instance ()._currentLevel;
		string countryCode = Hud.Instance ().countryCode;
		string userName = SessionManager.Instance ().getUser ();
		string appVersion = "1.0";
		string DeviceOS = SystemInfo.operatingSystem.ToString ();
		string DeviceType = SystemInfo.deviceType.ToString ();
		string ts = sessionStartTimeStamp;
		string fbId = SessionCommon.Instance ().GetValue ("facebookId").ToString ();
		

		string IDFA = "00000000-0000-0000-0000-000000000000";
		string url = "<url><![CDATA[" + "sessions/start?deviceOs=" + DeviceOS + "&appVersion=" + appVersion + "&deviceType=" + DeviceType + "&udid=" + WWW.EscapeURL (SystemInfo.deviceUniqueIdentifier.ToString ()) + "&ts=" + ts + "&lat=&facebookid=" + WWW.EscapeURL (fbId) + "&idfa=" + WWW.EscapeURL (IDFA) + "&longi=&countryName=" + countryCode + "&segment=&level=" + levelNumber + "&jailBroken=0&deviceToken=" + "]]></url>";
		

		// Records are joined with no separator, so the file only becomes a single XML document
		// when SendDataToServer wraps it in root.
		if (File.Exists (xmlDataPath)) {
			File.AppendAllText (xmlDataPath, url);
		} else {
			File.WriteAllText (xmlDataPath, url);
		}
	}

	public void OnLogEvent (string eventName, Hashtable eventInfo)
	{
		string sessionStartTimeStamp = string.Empty;
		// With no session file, sessionStartTs is left empty in the record.
		if (File.Exists (sessionDetailsPath)) {
			Hashtable sessionDetails = new Hashtable ();
			PListManager.ParsePListFile (sessionDetailsPath, ref sessionDetails);
			sessionStartTimeStamp = sessionDetails ["sessionStartTime"] as string;
		}
		string timeStamp = TimerManager.Instance ().GetTimeStamp ().ToString ();
		string countryCode = Hud.Instance ().countryCode;
		string userName = SessionManager.Instance ().getUser ();
		string appVersion = "1.0";
		string DeviceOS = SystemInfo.operatingSystem.ToString ();
		string DeviceType = SystemInfo.deviceType.ToString ();
		string url = "<url><![CDATA[" + "events/add?name=" + eventName + "&deviceOs=" + DeviceOS + "&appVersion=" + appVersion + "&deviceType=" + DeviceType + "&udid=" + WWW.EscapeURL (SystemInfo.deviceUniqueIdentifier.ToString ()) + "&userName=" + userName + "&ts=" + timeStamp + "&sessionStartTs=" + sessionStartTimeStamp + "&lat=&longi=&countryName=" + countryCode;
		string extraInfo = string.Empty;
		if (eventInfo != null) {
			// Each pair is appended as an extra query parameter, in the Hashtable's enumeration
			// order. For example, {score: 10} adds "&score=10".
			foreach (DictionaryEntry item in eventInfo) {
				extraInfo += "&" + item.Key + "=" + item.Value;
			}
		}
		url = url + extraInfo + "]]></url>";
		string pendingData = string.Empty;
		if (File.Exists (xmlDataPath)) {
			File.AppendAllText (xmlDataPath, url);
		} else {
			File.WriteAllText (xmlDataPath, url);
		}
		// Only events check the batch size; session start and end records are only appended.
		if (GetNumberOfEntriesAvailableInFile () >= maxEntriesCount) {
			SendDataToServer ();
		}
	}

	public void OnSessionEnd ()
	{
		string sessionStartTimeStamp = string.Empty;
		if (File.Exists (sessionDetailsPath)) {
			Hashtable sessionDetails = new Hashtable ();
			PListManager.ParsePListFile (sessionDetailsPath, ref sessionDetails);
			sessionStartTimeStamp = sessionDetails ["sessionStartTime"].ToString ();
			sessionDetails = null;

			File.Delete (sessionDetailsPath);
		}
		string timeStamp = TimerManager.Instance ().GetTimeStamp ().ToString ();
		string countryCode = Hud.Instance ().countryCode;
		string userName = SessionManager.Instance ().getUser ();
		string appVersion = "1.0";
		string DeviceOS = SystemInfo.operatingSystem.ToString ();
		string DeviceType = SystemInfo.deviceType.ToString ();
		string url = "<url><![CDATA[" + "sessions/end?deviceOs=" + DeviceOS + "&appVersion=" + appVersion + "&deviceType=" + DeviceType + "&udid=" + WWW.EscapeURL (SystemInfo.deviceUniqueIdentifier.ToString ()) + "&ts=" + timeStamp + "&sessionStartTs=" + sessionStartTimeStamp + "&lat=&longi=&countryName=" + countryCode + "]]></url>";
		if (File.Exists (xmlDataPath)) {
			File.AppendAllText (xmlDataPath, url);
		} else {
			File.WriteAllText (xmlDataPath, url);
		}

	}

	/// <summary>
	/// Rebuilds the data file with the temp contents (records sent or being sent) first and newer
	/// records after, so their order is kept. For example, temp "&lt;url&gt;A&lt;/url&gt;" and data
	/// "&lt;url&gt;B&lt;/url&gt;" become "&lt;url&gt;A&lt;/url&gt;&lt;url&gt;B&lt;/url&gt;". The
	/// temp file is deleted either way.
	/// </summary>
	private void MovePendingDataToFile ()
	{
		string pendingData = string.Empty;
		if (File.Exists (xmlTempDataPth)) {
			pendingData = File.ReadAllText (xmlTempDataPth);
		}
		if (File.Exists (xmlDataPath)) {
			pendingData = pendingData + File.ReadAllText (xmlDataPath);
		}
		if (pendingData.Length > 0) {
			File.Delete (xmlDataPath);
			File.WriteAllText (xmlDataPath, pendingData);
		}
		File.Delete (xmlTempDataPth);
	}

	private void SendDataToServer ()
	{
		if (uploadInProgress || (!File.Exists (xmlDataPath) && !File.Exists (xmlTempDataPth))) {
			return;
		}

		// Leftover temp data is merged first so it goes out in this upload and is not overwritten
		// a few steps below.
		if (File.Exists (xmlTempDataPth) == true) {
			MovePendingDataToFile ();
		}

		string xmlData = File.ReadAllText (xmlDataPath);
		string dataToBeSent = "<root>" + xmlData + "</root>";

		// The payload stays in the temp file until the callback reports the result. Records logged
		// during the upload go into a new data file.
		File.WriteAllText (xmlTempDataPth, xmlData);
		File.Delete (xmlDataPath);

		uploadInProgress = true;
		SKApiHandler.Instance.UpdateAnalyticsDataToServer (MainDriver.Instance ().GetSKAnalyticsURL (), Encoding.UTF8.GetBytes (dataToBeSent), OnDataUploadedSuccessfully);
	}

	/// <summary>
	/// Upload callback. On failure, the sent records are merged back into the data file, so the
	/// next SendDataToServer sends them again.
	/// </summary>
	public void OnDataUploadedSuccessfully (bool success)
	{
		uploadInProgress = false;
		if (success) {
			File.Delete (xmlTempDataPth);
			Utility.DebugLog ("SUCESSFULLY UPLOADED ANALYTICS DETAILS");
		} else {
			MovePendingDataToFile ();
			Utility.DebugLog ("FAILED TO UPLOAD ANALYTICS DETAILS");
		}
	}

	/// <summary>
	/// Counts non-overlapping "&lt;url&gt;" occurrences by searching again just past each match.
	/// For example, "&lt;url&gt;a&lt;/url&gt;&lt;url&gt;b&lt;/url&gt;" gives 2. It reads the data
	/// file, which OnLogEvent has just written.
	/// </summary>
	private int GetNumberOfEntriesAvailableInFile ()
	{
		string content = File.ReadAllText (xmlDataPath);
		string searchString = "<url>";
		int count = 0;
		int index = content.IndexOf (searchString, 0);
		while (index != -1) {
			index = content.IndexOf (searchString, index + searchString.Length);
			count++;
		}
		return count;
	}

}
