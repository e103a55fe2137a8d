/*
 * Manages the player's save session against the SK server. Start builds the local download, upload
 * and extract folders, takes the device identifier as the user name, and allocates the user info
 * arrays. readUserInfoServer fills userInfoSK from the server and decides whether to download the
 * session zip, which is then unpacked into ExtractedDownload. zipAndUploadFiles packs whichever
 * known session files exist in that same folder and posts them together with HUD stats. Separate
 * coroutines read the offerwall and flow types from the same endpoint. The _bIsSessionAvailable
 * flag tells the rest of the game whether the extracted files can be loaded, and
 * LoadUserSessionFile loads them.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using SimpleJSON;

public class SessionManager: MonoBehaviour
{
	/// <summary>
	/// Cached by Instance on first use; it stays null until something calls Instance or assigns it.
	/// </summary>
	public static SessionManager sessionManager =null;
	private int inappLevel;
	/// <summary>
	/// Each value is an index into userInfoSK and userInfoLocal, and MAX_USERINFO (11) sets the
	/// length of those arrays.
	/// </summary>
	public enum USER_INFO
	{
		status=0,
		isLogin=1,
		isUserSessionExists=2,
		manuallyModified=3,
		score=4,
		level=5,
		sessionnumber=6,
		updatecount=7,
		udid=8,
		lastIapLevel=9,
		skudid=10,
		MAX_USERINFO=11
	};
	public int m_sessionNumber; // ran on start, 
	public int m_sessionUpdateCount; // saved down when it is updated.

	/// <summary>
	/// The twelve named fields take the values 0 to 11, so PARAM_COUNT equals the number of fields.
	/// </summary>
	public enum USER_DETAILS
	{
		USER_ID = 0,
		USER_NAME=1,
		USER_FACEBOOK_ID,
		USER_EMAILID,
		USER_FIRSTNAME,
		USER_LASTNAME,
		USER_GENDER,
		USER_LINK,
		USER_LOCALE,
		USER_TIMEZONE,
		USER_UPDATEDTIME,
		USER_VERIFIED,
		PARAM_COUNT=12
		
	};
	
	/// <summary>
	/// Set false while a server download is pending and true once the extracted files are usable or
	/// no download is needed.
	/// </summary>
	public bool _bIsSessionAvailable;
	public string[] userInfoSK;  // SK session related stuff
	public string[] userInfoLocal;   // Local session

	public enum UPLOAD_SESSION
	{
		RoomUpdation=0,
		ProbePurchase=1,
		FbLogIn=2,
		FbLogIn_Settings = 3,
		UpdateResources=4,
		LevelUp=5,
		InitHudValues=6,
		AppQuit=7,
		AppPause=8,
		LanguageSelection=9,
		IAP=10
	};
	public string m_uniqueUserID=string.Empty;
	private string m_user = string.Empty; // Username.
	private string m_SK_UDID = string.Empty;


	/// <summary>
	/// Every file that can be uploaded. UpdateSessionFileNames keeps only those that are actually
	/// present in ExtractedDownload.
	/// </summary>
	string[] sessionFileNames = {
		"achievementHashSavedData.json",
		"officerHashSavedData.json",
		"planetHashSavedData.json",
		"questHashSavedData.json",
		"sessionCommonData.json",
		"shipHashSavedData.json",
		"shipViewData.json",
		"tutorialSessionSavedData.json",
        "awayMissionData.json"
	};

   //This is session json file
	Hashtable sessionData= new Hashtable();

    Hashtable awayMissionData = new Hashtable();

    Hashtable characterData = new Hashtable();
	Hashtable commonData = new Hashtable();
	
	/// <summary>
	/// The downloaded zip, the upload zip and the extract folder all sit under
	/// Utility.getDataPath()/Session and are assigned in Start, so they are null before Start runs.
	/// </summary>
	private string zipSessionFile;
	private string exportSessionLocation;
	
	private string zipDownloadedSessionFilePath;
	private string zipToUploadSessionFilePath;
	// does not represent session files. Simply a temporary location
	private string exportDownloadedSessionFilesLocation;

	/// <summary>
	/// Full paths to the session files currently present on disk. The list is rebuilt before each
	/// zip so that files added since Start are included.
	/// </summary>
	private List<string> sessionFilesPathList;

	Hashtable m_SessionDetails;

	private bool m_isUserExists    = false;
	private bool m_sessionExists   = false;
	private bool m_isUserOnline    = false;


	void Start ()
	{		
		m_sessionNumber = Utility.getPersistentIntData(PERSISTENT_KEY.sessionNumberInt);
		// The incremented number stays only in memory until zipAndUploadFiles calls
		// SaveSessionNumber.
		m_sessionNumber++; // does not get saved down yet. 


		zipDownloadedSessionFilePath=Utility.getDataPath()+"/Session/downloaded/session.zip";
		zipToUploadSessionFilePath=Utility.getDataPath()+"/Session/upload/session.zip";
		exportDownloadedSessionFilesLocation=Utility.getDataPath()+"/Session/ExtractedDownload";
		
		// The three folders have to exist before the download is written, the zip is built or the
		// archive is extracted.
		Utility.checkDirectory(Utility.getDataPath()+"/Session/downloaded/");
		Utility.checkDirectory(Utility.getDataPath()+"/Session/upload/");
		Utility.checkDirectory(Utility.getDataPath()+"/Session/ExtractedDownload/");

		
		UpdateSessionFileNames();
		
		// The device identifier serves as the user name in every server request this class makes.
		string device = SystemInfo.deviceUniqueIdentifier ;
		setUser(device) ;
		// The arrays must be allocated before readUserInfoServer writes into userInfoSK.
		initializeUser(); 

	}
	
	/// <summary>
	/// Looks the component up on the GameObject named MainDriver the first time it is requested and
	/// reuses that instance afterwards.
	/// </summary>
	public static SessionManager Instance()
	{
		if(sessionManager == null)
		{
			sessionManager = GameObject.Find("MainDriver").GetComponent<SessionManager>();
		}
		
		return sessionManager;
	}


	public string[] getUserInfoSK()
	{
		return userInfoSK;
	}


	public void initializeUser()
	{
		userInfoSK= new string[(int)USER_INFO.MAX_USERINFO];
		userInfoLocal= new string[(int)USER_INFO.MAX_USERINFO];
	}


	public void CheckIfAnyFriendsHaveVisited()
	{
		// The friend visit window opens only when the returned list is non-null and non-empty.
		StartCoroutine(SKApiHandler.Instance.GetFBFriendVisit(Instance().getUser(), (fbFriendVisitList) => {
			if (fbFriendVisitList!=null && fbFriendVisitList.Count>0)
			{
				Hud.Instance().ShowFriendVisitWindow(true);
			}
			
		})) ;
	}



	public void StartreadUserInfoServerCoroutine(System.Action callback)
	{
		StartCoroutine(readUserInfoServer(Instance().getUser(),callback));
	}
	/// <summary>
	/// Fetches the user's server record, copies its fields into userInfoSK, registers the user if
	/// the server is not logged in, and may start a session download. The idfa, fbid and
	/// gamecenterId parameters are always sent empty.
	/// </summary>
	private IEnumerator readUserInfoServer(string userName,System.Action callback )
	{
		string gamecenterId = string.Empty;
		string facebookId = string.Empty;
		string idfa = string.Empty;

		Utility.LoagLoadingFlow("Loading ======== Start Reading UserInfo");


		string url=  MainDriver.Instance().getSKURL()+"/game-info/latest-version.json"
			+"?username="+  userName   
			+"&country=" + "usa"
			+"&userudid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier)
			+"&useridfa=" + WWW.EscapeURL(idfa)           
			+"&fbid="+ WWW.EscapeURL(facebookId)
			+ "&gamecenterId=" + WWW.EscapeURL(gamecenterId)
			;
		WWW www = new WWW(url);

        // Logs progress each frame until the request is done or its progress reaches 1. The second
        // loop then waits for isDone in case progress reaches 1 first.
        while(!www.isDone && Math.Abs(www.progress-1)>0)
        {
            Utility.LoagLoadingFlow("Loading ======= Upload Progress: "+ www.uploadProgress+" Progress: "+www.progress);
            yield return null;
       }
       while(!www.isDone)
       {
            Utility.LoagLoadingFlow("Loading ======= Read User Info www.isDone");
            yield return null;
       }
       
       Utility.LoagLoadingFlow("Loading ======= Upload Progress: "+ www.uploadProgress+" Progress: "+www.progress);
		yield return www;

		Utility.LoagLoadingFlow("Loading ======== Reading UserInfo After www");
        
		if (www.error != null) 
		{
			Utility.DebugLogError("Error: "+www.error);
			Utility.LoagLoadingFlow("Loading ======== Error Reading UserInfo: "+www.error);
			string title =InGameLocalizationData.LOCALIZATION_KEY.ALERT_TITLE.ToString();
			string message = InGameLocalizationData.LOCALIZATION_KEY.NO_INTERNET.ToString();
			
            // On a network error no user info is stored, and the alert offers a retry from the
            // start or a quit.
            StartCoroutine(MainDriver.Instance().ShowNoNetworkAlert(title,message,MainDriver.RETRY.FromStart, true,"QUIT",null));
            
            
		}
		else
		{
			JSONNode derivedObject = JSONResult.Parse(www.text);

			userInfoSK[(int)USER_INFO.isLogin] = derivedObject["isLogin"].Value;
			userInfoSK[(int)USER_INFO.isUserSessionExists] = derivedObject["isUserSessionExists"].Value;
			userInfoSK[(int)USER_INFO.score] = derivedObject["score"].Value;
			userInfoSK[(int)USER_INFO.level] = derivedObject["level"].Value;
			userInfoSK[(int)USER_INFO.sessionnumber] = derivedObject["sessionnumber"].Value;
			userInfoSK[(int)USER_INFO.updatecount] = derivedObject["updatecount"].Value;
			userInfoSK[(int)USER_INFO.udid] = derivedObject["udid"].Value;
			userInfoSK[(int)USER_INFO.skudid]= derivedObject["skUDID"].Value;
			SetSKUDID(derivedObject["skUDID"].Value);

			

			// An empty lastIapLevel defaults to "1". The value must be an integer string, because
			// int.Parse below throws otherwise.
			if(string.IsNullOrEmpty(derivedObject["lastIapLevel"].Value))
			{
				userInfoSK[(int)USER_INFO.lastIapLevel] = "1";
			}
			else
			{
				userInfoSK[(int)USER_INFO.lastIapLevel] = derivedObject["lastIapLevel"].Value;
			}

			userInfoSK[(int)USER_INFO.manuallyModified] = derivedObject["manuallyModified"].Value;
			inappLevel = int.Parse(userInfoSK[(int)USER_INFO.lastIapLevel]);
			// Only the exact string "false" triggers registration; a missing field yields an empty
			// string and skips it.
			if(derivedObject["isLogin"].Value.Equals("false"))
			{
				AddUserToSK();
			}

			
			
			//If session data is not available locally or need to download
			if(IsNeedToDownloadSessionFromSK())
			{ 
				// downloadUserSession runs as its own coroutine, so the callback below fires
				// before the download finishes; callers can check _bIsSessionAvailable to tell
				// whether the files are ready.
				_bIsSessionAvailable = false;
				downloadUserSession();
			}
			else
			{
				_bIsSessionAvailable = true;
			}
		}

		// The callback runs after both success and error.
		if(callback != null)
		{
			callback();
		}


		www.Dispose();
	}

	public void CheckAndUpdateOWtype(Action<int> callback)
	{
		StartCoroutine(OfferWalTypeSessionRead(Instance().getUser(),callback));
	}

	/// <summary>
	/// Reads ad_id from the user record as the offerwall type. On a network error, a missing field
	/// or a non-numeric value, the type stays 0.
	/// </summary>
	private IEnumerator OfferWalTypeSessionRead(string userName,Action<int> callback )
	{
		int offerwallType = 0;
		
		string gamecenterId = string.Empty;
		string facebookId = string.Empty;
		string idfa = string.Empty;
		
		
		
		string url=  MainDriver.Instance().getSKURL()+"/game-info/latest-version.json"
			+"?username="+  userName   
			+"&country=" + "usa"
			+"&userudid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier)
			+"&useridfa=" + WWW.EscapeURL(idfa)           
			+"&fbid="+ WWW.EscapeURL(facebookId)
			+ "&gamecenterId=" + WWW.EscapeURL(gamecenterId)
			;
		WWW www = new WWW(url);
		yield return www;
		
		if (www.error != null) 
		{
			Utility.DebugLogError("Error: "+www.error);
		}
		else
		{
			JSONNode derivedObject = JSONResult.Parse(www.text);
			
			string offerWallTypeFromServer = "0";
			
			if(derivedObject["ad_id"]!=null)
			{
				offerWallTypeFromServer = derivedObject["ad_id"].Value;
			}
			
			
			int.TryParse(offerWallTypeFromServer, out offerwallType);
	
		}
		
		// A positive type goes straight to the callback. Any other result passes the same user and
		// callback to SKApiHandler.CheckForAlreadyExistingUser.
		if(offerwallType>0)
		{
			if(callback != null)
			{
				callback(offerwallType);
			}
		}
		else
		{

			StartCoroutine(SKApiHandler.Instance.CheckForAlreadyExistingUser(userName,callback));
			
		}
		
		
		www.Dispose();
	}

	public void CheckAndUpdateFlowtype(Action<int> callback)
	{
		StartCoroutine(FlowTypeSessionRead(Instance().getUser(),callback));
	}
	
	/// <summary>
	/// Reads flow_id the same way as the offerwall type. The callback receives only a positive
	/// value and is never called otherwise.
	/// </summary>
	private IEnumerator FlowTypeSessionRead(string userName,Action<int> callback )
	{

		int flowType = 0;
		
		string gamecenterId = string.Empty;
		string facebookId = string.Empty;
		string idfa = string.Empty;
		
		
		
		string url=  MainDriver.Instance().getSKURL()+"/game-info/latest-version.json"
			+"?username="+  userName   
			+"&country=" + "usa"
			+"&userudid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier)
			+"&useridfa=" + WWW.EscapeURL(idfa)           
			+"&fbid="+ WWW.EscapeURL(facebookId)
			+ "&gamecenterId=" + WWW.EscapeURL(gamecenterId)
			;
	WWW www = new WWW(url);
		yield return www;
		
		if (www.error != null) 
		{
			Utility.DebugLogError("Error: "+www.error);
		}
		else
		{
			JSONNode derivedObject = JSONResult.Parse(www.text);

				string flow = "0";
			
			if(derivedObject["flow_id"]!=null)
			{
                    flow = derivedObject["flow_id"].Value;
			}

				int.TryParse(flow, out flowType);

		
		}
		
		if (flowType>0)
		{
			if (callback != null)
			{
				callback(flowType);
			}
		}
	
		
		
		www.Dispose();
	}

	




	// Get File Names
	private void UpdateSessionFileNames()
	{
		// Rebuilt from scratch on every call, so files that have been deleted drop out and newly
		// extracted ones are added.
		sessionFilesPathList = new List<string>();

		for(int i=0;i<sessionFileNames.Length;i++)
		{
			if(System.IO.File.Exists(Utility.getDataPath()+"/Session/ExtractedDownload/"+sessionFileNames[i]))
			{
				sessionFilesPathList.Add(Utility.getDataPath()+"/Session/ExtractedDownload/"+sessionFileNames[i]);
			}
		}

	}

	/// <summary>
	/// A download is needed when manuallyModified is 1, or when the server holds a session but some
	/// local extracted file is missing. manuallyModified must parse as an integer, because
	/// Int32.Parse throws on empty or non-numeric text.
	/// </summary>
	private bool IsNeedToDownloadSessionFromSK()
	{
		
		 if(Int32.Parse(userInfoSK[(int)USER_INFO.manuallyModified]) == 1 )
			{
				return true ;
			}

		 else if(userInfoSK[(int)USER_INFO.isUserSessionExists].Equals("true"))
			{
				if(!CheckSessionExists())
				{
					return true ;
				}
				else
				{
				Utility.DebugLog("Local session available.");
				}
			}

		 // This point is also reached when the server reports no session, so a player with no
		 // remote save never downloads.
		 return false ;
	}


	// Load Session Data

	void setDefaultData()
	{
		// Builds default away mission data. Hashtable.Add throws on a duplicate key, and the
		// target tables are fields, so a second call on the same instance throws.
		Hashtable PlayerFleet = new Hashtable();
		Hashtable EnemyFleet = new Hashtable();
		Hashtable InteractableData = new Hashtable();

		List<int>mapgrid = new List<int>();
		
		// Fills a 20 by 20 list with 400 values; the integer overload of Random.Range excludes its
		// upper bound, so each value falls between 0 and 255.
		for(int i=0; i<20; i++)
		{
			for(int j=0; j<20; j++)
			{
				mapgrid.Add(UnityEngine.Random.Range(0,256));
			}
		}
		// Ship i gets health 10+2i and actionPoints 3+i, so ships 0 to 3 get health 10, 12, 14, 16
		// and points 3, 4, 5, 6. The player fleet is built identically.
		for(int i=0; i<4; i++)
		{
			Hashtable shipData = new Hashtable();
			shipData.Add("health", 10+i*2);
			shipData.Add("actionPoints", 3+i);
			shipData.Add("state", 1);
			shipData.Add("index",i);
			
		    EnemyFleet.Add("Enemy" + i,shipData);
		}
		
		for(int i=0; i<4; i++)
		{
			Hashtable shipData = new Hashtable();
			shipData.Add("health", 10+i*2);
			shipData.Add("actionPoints", 3+i);
			shipData.Add("state", 1);
			shipData.Add("index",i);
			
		    PlayerFleet.Add("Player" + i,shipData);
		}

		
		awayMissionData.Add("players", PlayerFleet);
		awayMissionData.Add("enemies", EnemyFleet);
		awayMissionData.Add("interactable", InteractableData);

		sessionData.Add("awayMissionData", awayMissionData);

		sessionData.Add("CharacterData", characterData);
		sessionData.Add("CommonData", commonData);
	}
    
    public string UniqueUserSKUdid(){
		return userInfoSK[(int)USER_INFO.skudid] ;
    }
	public void AddUserToSK()
	{
		StartCoroutine(AddUser());
	}

    /// <summary>
    /// Registers the device user on the server. Nothing happens on a network error; on a successful
    /// response the skUDID from userDet is stored.
    /// </summary>
    IEnumerator AddUser()
    {
       
	        string deveiceType = SystemInfo.deviceName;
	        deveiceType= SystemInfo.deviceModel.ToString();
		
			 string url = MainDriver.Instance().getSKURL()+"users/login.json"
			 +"?username="+getUser()
			 +"&deviceType="+WWW.EscapeURL(deveiceType)	;
				
	        WWW www = new WWW( url );
	        
	        yield return www;
	        
	        if (www.error != null) 
	        {
				//no network
	        }
	        else if(Utility.isSuccess(www.text))
	        {
	        	JSONNode mNode = JSONResult.Parse(www.text);
				JSONClass userDetails = mNode["userDet"].AsObject;
				SetSKUDID(userDetails["skUDID"].Value);
	        }
	        
    }


	public void downloadUserSession()
	{
		StartCoroutine(downloadSession(getUser()));
	} 

	/// <summary>
	/// Writes the raw response to the downloaded zip path and extracts it into ExtractedDownload,
	/// which overwrites the local session files.
	/// </summary>
	private IEnumerator downloadSession( string userName, Action callback = null)
	{

		string url = MainDriver.Instance().getSKURL()+"users/get-static-session.json"
			+"?username=" + userName;	
		WWW www = new WWW( url);
		yield return www;

		if (www.error != null) 
		{
			Utility.DebugLogError("Download Failed: "+www.error);
		}
		else
		{

			File.WriteAllBytes(getDownloadedSessionZipFilePath(),www.bytes);

			unZipFiles();

			// The availability flag is only raised three seconds after extraction is requested.
			yield return new WaitForSeconds(3f);

			_bIsSessionAvailable=true;
		}

		// The callback runs even when the download has failed.
		if(callback != null)
		{
			callback();
		}

		www.Dispose();
		www = null;
	}

	// Upload Session Data

	public void uploadUserSession()
	{
		// The upload is skipped when no zip has been built.
		if(File.Exists(zipToUploadSessionFilePath))
		{
			StartCoroutine(uploadSession(zipToUploadSessionFilePath));

		}
	}
	
	
	private IEnumerator uploadSession(string filePath)
	{	
		WWWForm form = new WWWForm();
		
		if(File.Exists(filePath))
		{
			FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			
			BinaryReader buffer = new BinaryReader(file);
			
			// The whole zip is read into memory and sent as the form field staticFile under the
			// name session.zip.
			form.AddBinaryData("staticFile", buffer.ReadBytes((int)buffer.BaseStream.Length), "session.zip");
			
			file.Close();
		}		
		
		// Yielding a plain object only delays the coroutine by one frame before the post starts.
		yield return form;
		StartCoroutine(addSessionFile(form));
		
	}

	private  IEnumerator addSessionFile(WWWForm form) 
	{	
		string versionKey="Androidversion";
		string versionNumber=MVController.Instance().getStringMasterValueBasedOnKey(versionKey);
		

		// Sends the zip along with the current HUD stats, device details, advertiser id, session
		// number and update count as query parameters.
		string url= MainDriver.Instance().getSKURL()+"users/add-static-session.json"
			+"?username=" + UnityEngine.WWW.EscapeURL(getUser()) 
			+ "&name="  + WWW.EscapeURL(SystemInfo.deviceModel) 
			+ "&displayName=" + UnityEngine.WWW.EscapeURL(SystemInfo.deviceName) 
			+ "&score=" + Hud.Instance()._currentXP 
			+ "&level=" + Hud.Instance()._currentLevel
			+ "&value=" + Hud.Instance()._currentXP
			+"&command=" + Hud.Instance()._CollectibleCommand 
			+ "&dilithium=" + Hud.Instance()._CollectibleDilithium
			+ "&crew=" + Hud.Instance()._crewTotal
			+ "&xp=" + Hud.Instance()._currentXP 
			+ "&power=" + Hud.Instance()._CollectiblePower
			+ "&research=" + Hud.Instance()._CollectibleResearch
			+ "&probes=" + Hud.Instance()._probeCount
			+ "&rankPoints=" + Hud.Instance()._rankPoints 
			+ "&shipName=" + WWW.EscapeURL(Hud.Instance().GetProfileName())
			+ "&activeOfficer=" + WWW.EscapeURL(Hud.Instance().GetProfileCode())
			+ "&udid="+ WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier.ToString()) 
		+ "&idfa="+ WWW.EscapeURL(IronSource.Agent.getAdvertiserId())
		+ "&sessionnumber=" + m_sessionNumber
		+ "&updatecount=" + m_sessionUpdateCount
  		+ "&appVersion="+ UnityEngine.WWW.EscapeURL(versionNumber)
 		+"&deviceDisplayName="+WWW.EscapeURL(SystemInfo.deviceName.ToString())
		+"&facebookId="+UnityEngine.WWW.EscapeURL(FacebookManager.Instance.playerFBID)
			;
			WWW www = new WWW(url, form);			
			yield return www;			
			
			if (www.error != null)
			{
				
			} 
			else if(Utility.isSuccess(www.text))
			{
				// The zip is deleted and the update count increased only when the server reports
				// success; after a failure the zip stays on disk and can be sent by a later
				// uploadUserSession.
				deletSessionZipUploadedFile();
				m_sessionUpdateCount++;
			}
		
		www.Dispose();
	}
	public void deletSessionZipUploadedFile()
	{
		File.Delete(zipToUploadSessionFilePath);
	}
	
	
	// Zip Unzip
	
	public void zipAndUploadFiles(UPLOAD_SESSION uploadSessionFrom)
	{
		// Before Start runs the path is null, so the call returns without doing anything.
		if(string.IsNullOrEmpty(zipToUploadSessionFilePath)){
			return;
		}

		UpdateSessionFileNames();
		
		// This is the point where the session number incremented in Start is persisted.
		SaveSessionNumber(m_sessionNumber);

		string[] fileNames = new string[sessionFilesPathList.Count];

		for(int i=0;i<sessionFilesPathList.Count;i++)
		{

			Utility.DebugLog("*****************************"+sessionFilesPathList[i]);

			fileNames[i]=sessionFilesPathList[i];


		}
		
		// The archive contains only the known session files found in ExtractedDownload, the same
		// folder that downloads extract into.
		ZipUtil.Zip(zipToUploadSessionFilePath, fileNames);
		uploadUserSession();
		
		
	}
	
	
	/// <summary>
	/// Extracts the downloaded zip into ExtractedDownload; downloadSession calls it after writing
	/// the zip.
	/// </summary>
	public void unZipFiles()
	{
		ZipUtil.Unzip(zipDownloadedSessionFilePath, exportDownloadedSessionFilesLocation);
	}


	public string getDownloadedSessionZipFilePath()
	{
		return zipDownloadedSessionFilePath;
	}

	public string getDownloadedSessionExtractedFilesPath()
	{
		return exportDownloadedSessionFilesLocation;
	}

	public string getsessionFilePathToUpload()
	{
		return zipToUploadSessionFilePath;
	}
	
	public string getSessionUploadFilePath()
	{
		return zipToUploadSessionFilePath;
	}
	

	public string GetDeviceUniqueIdentifier()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}




	public string getUser()
	{
		return m_user;
	}

	/// <summary>
	/// Also triggers MainDriver.ShowUserId, so setting the user has a visible side effect.
	/// </summary>
	public void setUser(string user)
	{
		m_user = user;
		MainDriver.Instance().ShowUserId();
	}

	public string GetSKUDID()
	{
		return m_SK_UDID;
	}

	public void SetSKUDID(string skudid)
	{
		m_SK_UDID = skudid;
	}


	public void SaveSessionNumber(int num)
	{
		Utility.savePersistentData(PERSISTENT_KEY.sessionNumberInt, num );
		
	}



	void OnApplicationQuit(){
	}
	
	/// <summary>
	/// Loads every session subsystem from the extracted files and only then marks the session as
	/// initialized on MainDriver.
	/// </summary>
	public void LoadUserSessionFile()
	{
		TutorialSessionSavedData.Instance().LoadTutorialData(false);
		SessionCommon.Instance().LoadDataToHashtable(true);
        SessionAwayMissionData.getSessionAwayMissionData().LoadDataToHashtable();
		AchievementSessionSavedData.Instance().LoadAchievements(false);
		QuestSessionSavedData.Instance().loadData();
		SessionOfficerSavedData.Instance().loadData();
		SessionRoomSavedData.Instance().loadData();
		SessionShipSavedData.Instance().loadData();
		PlanetSessionSavedData.Instance().loadData();
		SV_OfficerStorymanager.Instance().LoadData();
		MainDriver.Instance().bSessionInitialized = true;

	}

	
	/// <summary>
	/// Returns true only when all seven files checked below exist in ExtractedDownload; a single
	/// missing file makes IsNeedToDownloadSessionFromSK request a download.
	/// </summary>
	public bool CheckSessionExists()
	{
		bool bResult = true ;

		string dataPath = MainDriver.Instance().GetDataPath();

		bool shipDataExists  	= File.Exists(dataPath+"/Session/ExtractedDownload/shipHashSavedData.json");
		bool achievementExists  = File.Exists(dataPath+"/Session/ExtractedDownload/shipViewData.json");
		bool officerDataExists  = File.Exists(dataPath+"/Session/ExtractedDownload/officerHashSavedData.json");
		bool planetDataExists  = File.Exists(dataPath+"/Session/ExtractedDownload/sessionCommonData.json");
		bool questDataExists  	= File.Exists(dataPath+"/Session/ExtractedDownload/questHashSavedData.json");
		bool tutorialDataExists = File.Exists(dataPath+"/Session/ExtractedDownload/tutorialSessionSavedData.json");
        bool awayDataExists = File.Exists(dataPath + "/Session/ExtractedDownload/planetHashSavedData.json");

		if( !shipDataExists
		   || !achievementExists
		   || !officerDataExists
		   || !planetDataExists
		   || !questDataExists
		   || !tutorialDataExists
           || !awayDataExists
		  )
		{			
			bResult = false ;
		}
	
		return bResult;
	}
}
