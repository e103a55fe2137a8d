/*
 * Queues analytics records as concatenated <url><![CDATA[...]]></url> fragments in a local data
 * file. onSessionStart writes a plist holding the session start timestamp. onSessionEnd and
 * onLogEvent read that timestamp to tag their records, and onSessionEnd then deletes the plist, so
 * the plist's presence marks an open session. After each logged event the queued records are
 * counted, and at eight or more sendEventDetailsToServer runs. A temp file holds pending records:
 * the server callback deletes it on success, or merges it back ahead of the main file on failure.
 */
using System;
using System.IO;
using System.Collections;
using System.Globalization;
using UnityEngine;

//! Analytics Handler
/*!
	This class handles analytics data, by queuing session and event records
	in a local xml data file.
*/
public class SKAnalytics
{
	/// <summary>
	/// Success is 1 and Failed follows implicitly as 2; dataUploadedSuccessfullyCallBack branches
	/// on it.
	/// </summary>
	public enum SERVER_REQUEST_RESPONSE
	{
		Success = 1,
		Failed
	}
	
	/// <summary>
	/// Compared with the count of "&lt;url&gt;" entries after each logged event; the threshold test
	/// is &gt;=, so the eighth record triggers it.
	/// </summary>
	private const int maxSavedEventsList = 8; //The maximum number of event entries we'll cache before we dump to serverr.
	
	private string analyticsDataPath;	//!< used to get local analytics directory path
	private string xmlDataPath;			//!< xml data file path
	/// <summary>
	/// Holds pending records; movePendingDataToMainFile puts its contents before the main file's.
	/// </summary>
	private string xmlDataPathTemp;		//!< xml data file backup
	/// <summary>
	/// Exists only while a session is open and stores its sessionTimeStamp key.
	/// </summary>
	private string sessionDetailsPath;	//!< plist data file path
	
	private static SKAnalytics _instance;	//!< singleton object for the class

	//! Constructor
	public SKAnalytics ()
	{
		analyticsDataPath = Utility.getDataPath() + "/AnalyticsData";
		xmlDataPath = analyticsDataPath + "/data.xml";
		xmlDataPathTemp = analyticsDataPath + "/dataTemp.xml";
		sessionDetailsPath = analyticsDataPath + "/sessionDetails.plist";
		if(!File.Exists(analyticsDataPath)) Utility.checkDirectory(analyticsDataPath);
	}
	
	//! Singleton getter
	public static SKAnalytics Instance
	{
		get
		{
			// Created on first access and reused for every later call.
			if(_instance == null) _instance = new SKAnalytics();
			return _instance;
		}
	}
	
	//! Session Management - Starts a session
	public void onSessionStart(int gameLevel)
	{
		bool isSessionEndCalled = true;
		// A leftover plist means the previous session never ended, so its end record is queued and
		// the plist removed before the new one is written.
		if(File.Exists(sessionDetailsPath)){//last session option didnt get called
			isSessionEndCalled = onSessionEnd();
		}
		else if(File.Exists(xmlDataPath)){
			// With no open session, any leftover queued data still goes through the send path.
			sendEventDetailsToServer();
		}
		string sessionTimeStamp = TimerManager.Instance().GetTimeStamp().ToString();
		Hashtable sessionInfo = new Hashtable();
		sessionInfo["sessionTimeStamp"] = sessionTimeStamp;
		// Persisted to disk so the start timestamp survives until onSessionEnd or onLogEvent reads
		// it, even in a later run.
		PListManager.SavePlistToFile(sessionDetailsPath, sessionInfo);
		sessionInfo = null;
		
		string country = "India";
		var cultureInfo = new CultureInfo("en-US", true);			
		RegionInfo region = new RegionInfo(cultureInfo.Name);
		// country becomes the display name of the en-US region, not one derived from the device.
		country = region.DisplayName;
		cultureInfo = null;		region = null;

		string userName = SessionManager.Instance().getUser();
		string appVersion = "1.0";
		string os = SystemInfo.operatingSystem.ToString();
		string devTy = SystemInfo.deviceType.ToString();
		string sessionStartTs = sessionTimeStamp;
		string advertisingIdentifier = "00000000-0000-0000-0000-000000000000";

		// Only udid, facebookid and idfa are URL-escaped; the other values go in raw, and idfa
		// appears twice.
		string command = "<url><![CDATA[sessions/start?"+
			"deviceOs="+ os +"&appVersion="
				+ appVersion +"&deviceType=" + devTy +"&udid="
					+ WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier.ToString()) +"&ts=" + sessionStartTs 
						+ "&lat=&facebookid="  + WWW.EscapeURL("FBUserID") + "&idfa=" + WWW.EscapeURL(advertisingIdentifier) 
							+ "&longi=&countryName=" + country +  "&segment=&level="+ gameLevel.ToString() +"&jailBroken=0&deviceToken=&idfa=" 
							+ advertisingIdentifier + "]]></url>";
		string g_xmlData = string.Empty;
		if(File.Exists(xmlDataPath)){ g_xmlData = File.ReadAllText(xmlDataPath); }
		// The new record is appended after existing contents and the whole file is rewritten.
		g_xmlData = g_xmlData + command;
		File.Delete(xmlDataPath);
		File.WriteAllText(xmlDataPath,g_xmlData);
	}
	
	//! Session Management - Ends a session
	public bool onSessionEnd()
	{
		string sessionStartTs = string.Empty;
		if(File.Exists(sessionDetailsPath)){
			Hashtable sessionInfo = new Hashtable();
			PListManager.ParsePListFile(sessionDetailsPath, ref sessionInfo);
			// The as cast yields null if the key is missing; string concatenation then treats it
			// as empty.
			sessionStartTs = sessionInfo["sessionTimeStamp"] as string;
		}
		else
		{
			// Returns false and queues nothing when no session is open.
			return false;
		}
		string sessionEndTimeStamp = TimerManager.Instance().GetTimeStamp().ToString();
		
		string country = "India";
		var cultureInfo = new CultureInfo("en-US", true);			
		RegionInfo region = new RegionInfo(cultureInfo.Name);
		country = region.DisplayName;
		cultureInfo = null;		region = null;

		string userName = SessionManager.Instance().getUser();
		string appVersion = "1.0";
		string os = SystemInfo.operatingSystem.ToString();
		string devTy = SystemInfo.deviceType.ToString();
		
		string command = "<url><![CDATA[sessions/end?"+
			"deviceOs="+ os +"&appVersion="
				+ appVersion +"&deviceType=" + devTy +"&udid=" 
					+ WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier.ToString()) 
							+"&ts=" + sessionEndTimeStamp +"&sessionStartTs="+ sessionStartTs 
								+"&lat=&longi=&countryName="+ country +  "]]></url>";
		string g_xmlData = string.Empty;
		if(File.Exists(xmlDataPath)){ g_xmlData = File.ReadAllText(xmlDataPath); }
		g_xmlData = g_xmlData + command;
		File.Delete(xmlDataPath);
		File.WriteAllText(xmlDataPath,g_xmlData);
		
		// Removing the plist stops the next onSessionStart from ending this session a second time.
		File.Delete(sessionDetailsPath);
		sendEventDetailsToServer();
		return true;
	}
	
	//! Event Management - Log Event To Server
	public void onLogEvent(string eventName, Hashtable eventInfo)
	{
		string sessionStartTs = string.Empty;
		if(File.Exists(sessionDetailsPath)){
			Hashtable sessionInfo = new Hashtable();
			PListManager.ParsePListFile(sessionDetailsPath, ref sessionInfo);
			sessionStartTs = sessionInfo["sessionTimeStamp"] as string;
		}
		string createEventTimestamp = TimerManager.Instance().GetTimeStamp().ToString();
		
		string country = "India";
		var cultureInfo = new CultureInfo("en-US", true);			
		RegionInfo region = new RegionInfo(cultureInfo.Name);
		country = region.DisplayName;
		cultureInfo = null;		region = null;
		
		string userName = SessionManager.Instance().getUser();
		string appVersion = "1.0";
		string os = SystemInfo.operatingSystem.ToString();
		string devTy = SystemInfo.deviceType.ToString();
		
		// The CDATA is left open so the event's key/value pairs can be appended before it is
		// closed.
		string command = "<url><![CDATA[events/add?name="+ eventName +"&deviceOs="+ os +"&appVersion="
						+ appVersion +"&deviceType=" + devTy +"&udid=" 
							+ WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier.ToString()) 
								+"&userName="+ userName +"&ts=" + createEventTimestamp  +"&sessionStartTs="+ sessionStartTs 
								+"&lat=&longi=&countryName="+ country;
		string temp = string.Empty;
		if(eventInfo != null){
			foreach(DictionaryEntry kvp in eventInfo)
			{
				// For example, an entry score=10 adds "&score=10". Keys and values are not
				// escaped, and Hashtable order is unspecified.
				temp = temp +  "&" + kvp.Key +"=" + kvp.Value;
			}
		}
		command = command + temp + "]]></url>";
		string g_xmlData = string.Empty;
		if(File.Exists(xmlDataPath)){ g_xmlData = File.ReadAllText(xmlDataPath); }
		g_xmlData = g_xmlData + command;
		File.WriteAllText(xmlDataPath,g_xmlData);
		
		// The count includes session records too, so sessions and events share the eight-entry
		// threshold.
		if(getNumberOfEntriesAvailableInFile() >= maxSavedEventsList){
			sendEventDetailsToServer();
		}
	}

	//! Packet Send
	private void sendEventDetailsToServer()
	{
		// Returns without doing anything when neither file exists.
		if(!File.Exists(xmlDataPath) && !File.Exists(xmlDataPathTemp)) return;

		if(File.Exists(xmlDataPathTemp)){
			movePendingDataToMainFile();
		}
	}
	
	//! Analytics Data Sent Callback
	/*!
		\param status - status of the connection
	*/
	public void dataUploadedSuccessfullyCallBack(SERVER_REQUEST_RESPONSE status)
	{
		if(status == SERVER_REQUEST_RESPONSE.Success){
			// On success the pending copy is discarded.
			File.Delete(xmlDataPathTemp);
		}else{
			// On failure the pending records are merged back into the main file so they are kept.
			movePendingDataToMainFile();
		}
	}

	//! Packet Movment
	private void movePendingDataToMainFile()
	{
		string g_xmlData = string.Empty;
		if(File.Exists(xmlDataPathTemp)){ g_xmlData = File.ReadAllText(xmlDataPathTemp);}
		// Temp content goes first, keeping older records ahead of newer ones.
		if(File.Exists(xmlDataPath)){ g_xmlData = g_xmlData + File.ReadAllText(xmlDataPath); }
		
		// Both files empty or missing leaves the main file untouched.
		if(g_xmlData.Length >= 1){ File.Delete(xmlDataPath); File.WriteAllText(xmlDataPath,g_xmlData); }
		File.Delete(xmlDataPathTemp);
	}

	//! Get Saved Analytics Data
	private int getNumberOfEntriesAvailableInFile()
	{
		// ReadAllText throws if the file is missing; the only caller runs right after writing it.
		string analyticsData = File.ReadAllText(xmlDataPath);
		string entrySeparator = "<url>";
		int numberOfEntries = 0;
		int index = analyticsData.IndexOf(entrySeparator);
		
		while(index != -1){
			// The search resumes past each match, so each "<url>" is counted once; three records
			// loop three times and return 3.
			index = analyticsData.IndexOf(entrySeparator,(index + entrySeparator.Length));
			numberOfEntries++;
		}		
		
		return numberOfEntries;
	}
}
