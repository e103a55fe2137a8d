/*
 * Talks to a remote game server over HTTP for friend visits, user IDs, IP and online status,
 * leaderboards, support mail, analytics and country lookup. Each coroutine appends query
 * parameters to the base address from MainDriver.Instance().getSKURL() and waits on a WWW request.
 * It then parses the reply with PListManager.ParseJSONText into a Hashtable and passes the result
 * to an optional callback or writes it into Hud fields. Callers must run the IEnumerator methods
 * through StartCoroutine; only SendSupportMail and UpdateAnalyticsDataToServer start their own.
 * SKID (set by GetSKID, read by FetchIPAddress) and friendVisitIDList (filled by GetFBFriendVisit,
 * returned by GetFriendVisitList) carry state between calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine.Networking;

public class SKApiHandler : MonoBehaviour
{
	//this is for providing the singleton access
	private static SKApiHandler _instance = null;
	
	/// <summary>
	/// Stays null until GetSKID succeeds with a non-null callback; FetchIPAddress reads it, so that
	/// order of calls matters.
	/// </summary>
	private string SKID;
	/// <summary>
	/// Only ever appended to, never cleared, so repeated GetFBFriendVisit calls add the same
	/// usernames again.
	/// </summary>
	private List<string> friendVisitIDList 	= new List<string>();
	
	/// <summary>
	/// Resolved lazily by finding the scene object named "SkApiHandler"; while that object or its
	/// component is missing, this returns null and the lookup runs again on the next access.
	/// </summary>
	public static SKApiHandler Instance {
		get {
			if (_instance == null && GameObject.Find ("SkApiHandler") != null && GameObject.Find ("SkApiHandler").GetComponent<SKApiHandler> () != null) {
				_instance = GameObject.Find ("SkApiHandler").GetComponent<SKApiHandler> () as SKApiHandler;
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Returns true only when the parsed JSON has a "status" field equal to "success" exactly; for
	/// example {"status":"success"} gives true, while {"status":"Success"}, a missing field or
	/// unparsable text give false.
	/// </summary>
	private bool isSuccess (string status) {
		SimpleJSON.JSONNode resDataJson = SimpleJSON.JSONResult.Parse (status);
		if (resDataJson == null || resDataJson ["status"] == null) {
			// see there is a json parsing error
			return false;
		}	
		return resDataJson ["status"].Value.Equals ("success");
	}

	#region FB_FRIEND
	
	/// <summary>
	/// Each element of "list" is read as a table and its "username" value is appended to the shared
	/// friendVisitIDList.
	/// </summary>
	public IEnumerator GetFBFriendVisit (string skUserName, Action<List<string>> callback=null)
	{
		string url = MainDriver.Instance ().getSKURL () + "users/getfriendsvisitlist.json?username=" + skUserName;
		WWW www = new WWW (url);
		yield return www;
		if (www != null && string.IsNullOrEmpty (www.error)) {
			Hashtable resDataHT= new Hashtable ();				
			PListManager.ParseJSONText (www.text, ref resDataHT);	
			ArrayList friendVisitIDArrayList = resDataHT["list"] as ArrayList;
					
			// The callback fires only when "list" is an array, and it receives the shared list
			// itself, including entries from earlier calls.
			if (friendVisitIDArrayList!=null){
				for (int i = 0; i < friendVisitIDArrayList.Count; i++)
				{
					Hashtable visitID=friendVisitIDArrayList [i] as Hashtable;
					friendVisitIDList.Add(visitID["username"].ToString ());
				}
				if (callback != null)
					callback (friendVisitIDList);
			}
			
		}
		
	}
	
	/// <summary>
	/// The callback gets true whenever the request completes without a transport error; the content
	/// of the reply does not change that.
	/// </summary>
	public IEnumerator SetFBFriendList (string myUserName, string friendUserName, Action<bool> callback=null)
	{
		string url = MainDriver.Instance ().getSKURL () + "users/friendvisit.json?username=" + myUserName + "&friendName=" + friendUserName;
		WWW www = new WWW (url);
		yield return www;
		if (www != null && string.IsNullOrEmpty (www.error)) {
			Hashtable resDataHT= new Hashtable ();				
			PListManager.ParseJSONText (www.text, ref resDataHT);	
			if (callback != null)
				callback (true);
			
		}
		
	}
		
	
	/// <summary>
	/// The server's "activefriends" object is keyed by friend ID, and only its keys are collected;
	/// the values are ignored.
	/// </summary>
	public IEnumerator GetFBFriendFilteredList (string skUserName, string friendIDList, Action<List<string>> callback=null)
	{
		List<string> friendFilteredIDList = new List<string> ();
		string url = MainDriver.Instance ().getSKURL () + "users/activeFbFriendSessions.json?username=" + skUserName + "&friends=" + friendIDList;
		using (WWW www = new WWW (url)) {
			yield return www;
			if (string.IsNullOrEmpty (www.error)) {
				Hashtable resDataHT= new Hashtable ();				
				PListManager.ParseJSONText (www.text, ref resDataHT);
				Hashtable friendFilteredIDhasTable = resDataHT["activefriends"] as Hashtable;
				// Both branches call back, so a missing or empty "activefriends" still yields an
				// empty list rather than no callback.
				if ((friendFilteredIDhasTable!=null)&&(friendFilteredIDhasTable.Count>0)) {
					foreach (string key in friendFilteredIDhasTable.Keys)
					{
						friendFilteredIDList.Add (key);
					}
					if (callback != null)
						callback (friendFilteredIDList);
				} else {
					if (callback != null)
						callback (friendFilteredIDList);
				}	
			}
		}
		
	}
	#endregion
	
	
	#region USER_DATA
	
	/// <summary>
	/// The "ad_id" value is parsed as an integer; a missing or non-numeric value leaves 0. For
	/// example "7" gives 7 and "abc" gives 0.
	/// </summary>
	public IEnumerator CheckForAlreadyExistingUser (string userName, Action<int> callback)
	{
		string url = MainDriver.Instance ().getSKURL () + "/users/setAdId.json?username=" + userName;
		using (WWW www = new WWW (url)) {
			yield return www;
			if (string.IsNullOrEmpty (www.error)) {
				int existingUserSummonCount = 0;
				Hashtable resDataHT= new Hashtable ();				
				PListManager.ParseJSONText (www.text, ref resDataHT);
				if (resDataHT != null && resDataHT ["ad_id"] != null) {
					string count = resDataHT ["ad_id"].ToString ();
					int.TryParse (count, out existingUserSummonCount);
				}
				if (callback != null) {
					callback(existingUserSummonCount);
				}
			}
		}
	}
	
	#endregion	
	#region SK_ID
	
	/// <summary>
	/// The "skid" value is read as a string, so a non-string value yields null.
	/// </summary>
	public IEnumerator GetSKID (string facebookID, Action<string> callback=null)
	{
		string url = MainDriver.Instance ().getSKURL () + "users/getskid.json?facebookId=" + facebookID;
		WWW www = new WWW (url);
		yield return www;
		if (www != null && string.IsNullOrEmpty (www.error)) {
			Hashtable resDataHT = new Hashtable ();				
			PListManager.ParseJSONText (www.text, ref resDataHT);
			string skID = resDataHT["skid"] as string;
			// SKID is stored only inside this check, so calling without a callback leaves the
			// field unchanged.
			if (callback != null){
				SKID= skID;
				callback (skID);
			}
		}
	}
		
	#endregion
	
	#region USER_IP
	
	/// <summary>
	/// The ip parameter comes from GetIPAddress, which always returns "OfflineMode".
	/// </summary>
	public IEnumerator SaveUserIPAdress ()
	{
		string url = MainDriver.Instance ().getSKURL () + "users/storeIPAddress.json?username=" + SessionManager.Instance ().getUser () + "&ip=" + GetIPAddress ();
		WWW www = new WWW (url);
		yield return www;
		if (www != null && string.IsNullOrEmpty (www.error)) {
			Hashtable resDataHT = new Hashtable ();				
			PListManager.ParseJSONText (www.text, ref resDataHT);
		
		}
	}

	
	public IEnumerator FetchIPAddress (Action<string> callback=null)
	{
		// Uses the stored SKID, not the session user, as the username; before GetSKID has stored
		// it, the parameter is sent empty.
		string url = MainDriver.Instance ().getSKURL () + "users/fetchIPAddress.json?username=" + SKID;
		WWW www = new WWW (url);
		yield return www;
		if (www != null && string.IsNullOrEmpty (www.error)) {
			Hashtable resDataHT= new Hashtable ();				
			PListManager.ParseJSONText (www.text, ref resDataHT);
			string ip = resDataHT["ip"] as string;
			if (callback != null)
				callback (ip);
		}
	}
	
	#endregion
	
	#region ONLINE STATUS 
	
	/// <summary>
	/// The status integer goes into the query unchanged; the default is 0.
	/// </summary>
	public IEnumerator SetUserOnlineStatus (int status = 0)
	{
		string url = MainDriver.Instance ().getSKURL () + "users/toggleUserStatus.json?username=" + SessionManager.Instance ().getUser () + "&status=" + status.ToString ();
		WWW www = new WWW (url);
		yield return www;
		if (www != null && string.IsNullOrEmpty (www.error)) {
			Hashtable resDataHT= new Hashtable ();				
			PListManager.ParseJSONText (www.text, ref resDataHT);
		}
	}

	
	public IEnumerator GetUserOnlineStatus (Action<int> callback=null)
	{
		string url = MainDriver.Instance ().getSKURL () + "users/checkuserstatus.json?username=" + SessionManager.Instance ().getUser ();
		WWW www = new WWW (url);
		yield return www;
		if (www != null && string.IsNullOrEmpty (www.error)) {
			Hashtable resDataHT= new Hashtable ();				
			PListManager.ParseJSONText (www.text, ref resDataHT);
			// "status" must be a numeric string: int.Parse throws on null or non-digits, and then
			// the callback is never reached.
			string status = resDataHT["status"] as string;
			if (callback != null){
				callback (int.Parse (status));
			}
		}
		
	}
		
	#endregion
	#region GLOBAL_LEADERBOARD
	/// <summary>
	/// Builds the leaderboard rows from "list" and always makes sure the current session user
	/// appears in the result.
	/// </summary>
	public IEnumerator GetTop50UserWorldwide (Action<List<PlayerPVpRankInfo>> callback=null)
	{
		string url = MainDriver.Instance ().getSKURL () + "users/globalleaderboard.json?username=" + SessionManager.Instance ().getUser ();
		WWW www = new WWW (url);
		yield return www;
		
		if (www != null && string.IsNullOrEmpty (www.error)) {
			List<PlayerPVpRankInfo> playerRankList = new List<PlayerPVpRankInfo> ();
			
			Hashtable resDataHT = new Hashtable ();
			PListManager.ParseJSONText (www.text, ref resDataHT);
			ArrayList leaderBoardData = resDataHT["list"] as ArrayList;
			// "usersRank" is the current user's rank as text; it is parsed into Hud._publicRank in
			// both the matched and the appended-user paths.
			string currentUserRank=resDataHT ["usersRank"].ToString ();			
			bool isCurrentPlayerFound=false;
			for (int i = 0; i < leaderBoardData.Count; i++)
			{
				Hashtable record = leaderBoardData [i] as Hashtable;
				PlayerPVpRankInfo playerRankInfo=new PlayerPVpRankInfo();
				playerRankInfo.playerAvatarSprite = ResourceDatabase.Instance().GetSprite( record["activeOfficer"].ToString());
				
				if(record["username"] != null){
					playerRankInfo.id = record ["username"].ToString ();
					// A row whose username matches the session user is flagged here, before the
					// shipname check, so it counts as found even if the empty-name rule below
					// drops it.
					if (playerRankInfo.id == SessionManager.Instance ().getUser ()) {
						isCurrentPlayerFound=true;
						playerRankInfo.isCurrentPlayer = true;
						Hud.Instance ()._publicRank = int.Parse (currentUserRank);
						playerRankInfo.playerRank = currentUserRank;
					}
				}
				
				if(record["shipname"] != null){
					
					// Rows with an empty ship name are skipped entirely; a row with no "shipname"
					// key is still kept.
					if (!string.IsNullOrEmpty (record ["shipname"].ToString ())) {
						playerRankInfo.playerName = record ["shipname"].ToString ();
					} else {
						continue;
					}
				}
				// An empty level becomes "0"; a missing "level" key leaves playerLevel at its
				// default.
				if(record["level"] != null){
					if (!string.IsNullOrEmpty (record ["level"].ToString ())) {
						playerRankInfo.playerLevel = record ["level"].ToString ();
					} else {
						playerRankInfo.playerLevel = "0";
					}						
				}
				// Missing points become "0"; for the current user, the server value also
				// overwrites Hud._rankPoints.
				if(record["points"] != null){
					playerRankInfo.playerRankPoint = record ["points"].ToString ();
					if (playerRankInfo.id == SessionManager.Instance ().getUser ())
						Hud.Instance ()._rankPoints = int.Parse (playerRankInfo.playerRankPoint);
				}else{
					playerRankInfo.playerRankPoint = "0";
				}
				
				playerRankList.Add (playerRankInfo);
				
				
			}
			// When the user is not among the returned rows, an entry built from Hud values is
			// appended at the end. For example, 50 rows with the user ranked 120 yield 51 entries,
			// the last flagged isCurrentPlayer.
			if(!isCurrentPlayerFound){
				PlayerPVpRankInfo currentPlayerRankInfo=new PlayerPVpRankInfo();
				currentPlayerRankInfo.id= SessionManager.Instance ().getUser ();
				currentPlayerRankInfo.playerAvatarSprite=Hud.Instance()._avatarImage.sprite;
				currentPlayerRankInfo.playerLevel=Hud.Instance ()._currentLevel.ToString ();
				currentPlayerRankInfo.playerName=Hud.Instance ().GetProfileName ();
				currentPlayerRankInfo.playerRankPoint=Hud.Instance()._rankPoints.ToString ();
				currentPlayerRankInfo.isCurrentPlayer=true;
				Hud.Instance ()._publicRank = int.Parse (currentUserRank);
				currentPlayerRankInfo.playerRank=Hud.Instance()._publicRank.ToString ();
				if(!playerRankList.Contains (currentPlayerRankInfo))
					playerRankList.Add(currentPlayerRankInfo);
			
			}
			if (callback != null)
				callback (playerRankList);
		}
		
		
	}

	/// <summary>
	/// Sends points and level as query values; the reply is not inspected, so callers get no
	/// result.
	/// </summary>
	public IEnumerator UpdateUserRankPoints (int rankPoints, int currentLelevel = 1)
	{
		string url = MainDriver.Instance ().getSKURL () + "users/savescore.json?username=" + SessionManager.Instance ().getUser () + "&points=" + rankPoints.ToString () + "&level=" + currentLelevel.ToString ();
		WWW www = new WWW (url);
		yield return www;
		if (www != null && string.IsNullOrEmpty (www.error)) {
		}
	}
	#endregion

	/// <summary>
	/// Returns the live list rather than a copy, so later GetFBFriendVisit calls change what the
	/// caller holds.
	/// </summary>
	public List<string> GetFriendVisitList(){
		return friendVisitIDList;
	}
	
	
	#region headquardIPAddress

	public string GetIPAddress(){
		return "OfflineMode";
	}
	#endregion	

	/// <summary>
	/// Checks connectivity first; when offline it shows the alert and reports false right away
	/// without starting the request.
	/// </summary>
	public void SendSupportMail(string emailId, string subject, string description, int complainType = 0,  Action<bool> callBack = null)
	{
		if (Utility.IsInternetAvailable ())
		{
			StartCoroutine (SendingSupportMail (emailId, subject, description, complainType, callBack));
		}
		else 
		{
			PopUp.Instance ().CreateAlertWithOneButton ("ALERT_TITLE", "NO_INTERNET", "COMMON_OK", null, false);
			if (callBack != null)
				callBack (false);
		}
	}
	
	/// <summary>
	/// Collects profile, device and Hud collectible values into one GET request and reports true
	/// only when the server answers with status "success".
	/// </summary>
	public IEnumerator SendingSupportMail(string emailId, string subject, string description, int complainType = 0,  Action<bool> callBack = null)
	{		

		string countryName = Hud.Instance ().countryCode;
		// An empty Hud.countryCode, for example when GetUserCountry has not stored one, is
		// replaced by "US".
		if (string.IsNullOrEmpty(countryName))
		{
			countryName = "US";
		}

		string gameVersion = string.Empty;
		gameVersion = Application.version;
		
		string devOS  = SystemInfo.operatingSystem.ToString ();
		if (string.IsNullOrEmpty (devOS))
		{
			devOS = "Android";
		}

		string deviceName  = SystemInfo.deviceName;

		// Some platforms report "<unknown>" as the device name, so the device model is used
		// instead.
		if (string.IsNullOrEmpty(deviceName) || deviceName.Equals("<unknown>")) {
			deviceName = SystemInfo.deviceModel;
		}
		
		// Free-text fields are URL-escaped, while udid, appVersion, countryName and the numeric
		// values are appended as they are; subject is escaped only when it is non-empty.
		string url = MainDriver.Instance().getSKURL() + "support/send.json?username=" + WWW.EscapeURL(SessionManager.Instance().getUser()) +
			"&udid=" + SessionManager.Instance().UniqueUserSKUdid() +
			"&name=" +  WWW.EscapeURL(Hud.Instance().GetProfileName()) +
			"&email=" + WWW.EscapeURL(emailId) + 
			"&deviceOS=" + WWW.EscapeURL(devOS) + 
			"&topicId=" + complainType + 
			"&subject=" + (string.IsNullOrEmpty(subject) ? subject : WWW.EscapeURL(subject)) +
			"&description=" + WWW.EscapeURL(description) +
			"&appVersion=" + gameVersion +
			"&level=" + Hud.Instance()._currentLevel + 
			"&countryName=" + countryName + 
			"&deviceType=" + WWW.EscapeURL(SystemInfo.deviceModel) +
			"&displayName=" + WWW.EscapeURL(deviceName) + 
			"&score=1&coins=1&cash=1&dilithium=" + Hud.Instance()._CollectibleDilithium +
			"&command=" + Hud.Instance()._CollectibleCommand +
			"&research=" + Hud.Instance()._CollectibleResearch +
			"&power=" + Hud.Instance()._CollectiblePower +
			"&rankpoints=" + Hud.Instance()._rankPoints;
	
		WWW www = new WWW(url);
		yield return www;
		// Every completed request ends in exactly one callback: true for a successful status,
		// false for a failed status or a transport error.
		if (www != null) {
			if (string.IsNullOrEmpty(www.error))
			{		
				// we need to check jsons status... do it
				if (isSuccess(www.text)) {
					if (callBack != null)
					{
						callBack (true);						
					}
				} else {
					if (callBack != null)
					{
						callBack (false);
					}					
				}	
			} else {	
				if (callBack != null)
				{
					callBack (false);
				}
			}
			www.Dispose();
			www = null;
		}
		
	}
	/// <summary>
	/// Stores the server's "country" value in Hud.countryCode, which SendingSupportMail later
	/// reads; a missing or non-string value stores null.
	/// </summary>
	public IEnumerator GetUserCountry()
	{
		string url = MainDriver.Instance ().getSKURL() + "users/getUserCountry.json";
		WWW www = new WWW(url);
		yield return www;
		if (www != null && string.IsNullOrEmpty(www.error))
		{
			Hashtable resDataHT = new Hashtable();  
			PListManager.ParseJSONText(www.text, ref resDataHT);  
			string country = resDataHT["country"] as string;
			Hud.Instance().countryCode = country;
		}
	}
	
	/// <summary>
	/// Starts the upload on this component, so callers need not run a coroutine themselves.
	/// </summary>
	public void UpdateAnalyticsDataToServer(string url, byte[] data, Action<bool> callback = null) 
	{
		StartCoroutine (SendAnalyticsDataToServer (url, data, callback));
	}

	private IEnumerator SendAnalyticsDataToServer(string url, byte[] data, Action<bool> callback = null) 
	{
		// Passing a body makes WWW send a POST with the given bytes rather than a GET.
		WWW www = new WWW(url, data);		
		yield return www;
		// Success needs both no transport error and a "success" status in the reply, as checked by
		// isSuccess.
		if(www.error == null) 
		{
			if(isSuccess(www.text)) {
				if(callback != null){						
					callback (true);
				}
			} else {
				if(callback != null){
					callback (false);						
				}					
			}	
		} else {
			if(callback != null){
				callback (false);
			}
		}
	}
	#region globalRank
	/// <summary>
	/// Only "usersRank" changes state here: it is parsed into Hud._publicRank, and int.Parse throws
	/// if it is not numeric.
	/// </summary>
	public IEnumerator GetUserGlobalRank ()
	{
		
		string url = MainDriver.Instance ().getSKURL () + "users/getUserGlobalRank.json?username=" + SessionManager.Instance ().getUser () ;
		WWW www = new WWW (url);
		yield return www;
		
		if (www != null && string.IsNullOrEmpty (www.error)) {
		
			Hashtable resDataHT = new Hashtable ();
			PListManager.ParseJSONText (www.text, ref resDataHT);
			ArrayList leaderBoardData = resDataHT["list"] as ArrayList;
			string currentUserRank=resDataHT ["usersRank"].ToString ();			
			Hud.Instance ()._publicRank = int.Parse (currentUserRank);
			
		}
		
		
	}
	#endregion

}
