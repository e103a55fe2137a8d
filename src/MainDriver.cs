using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game's root object: the component on the object "MainDriver" in the Loader scene, kept
/// across scenes. It runs the boot (session start, server user info and login, asset list and
/// bundles, gameinfo, master values, session files, tutorial, then the ship view or the intro),
/// loads scenes behind the loading screen, hands out the server addresses, owns the pack loaders
/// and the global timer, and answers the scene and tutorial-progress queries.
/// </summary>
public class MainDriver : MonoBehaviour
{
	#region Nested types

	public delegate void CallBack();

	/// <summary>
	/// Where the boot starts again when the player taps retry on the no-network alert.
	/// </summary>
	public enum RETRY
	{
		FromStart,
		FromUnityAssetLinks,
		FromGameInfo,
		FromBundleDownload
	}

	/// <summary>
	/// Keys (cast to int) of the parameter table FriendShipView hands to the friend ship loader.
	/// </summary>
	public enum FRIEND_STATIC_MAP_DATA_KEYS
	{
		_DATA = 0,
		_SHIP_TO_CREATE = 1,
		_IS_FIRST_TIME = 2
	}

	#endregion

	#region Statics

	private static MainDriver _instance = null;

	/// <summary>
	/// Away mission map picked on the cheat panel, "mapCode-planetCode"; empty when none.
	/// </summary>
	public static string AM_CHEAT_MAP_NAME = string.Empty;

	private const string MAIN_DRIVER_NAME = "MainDriver";
	private const string LOADING_CANVAS_NAME = "LoadingCanvas";
	private const string SPLASH_SCREEN_NAME = "SplashScreenCanvas";
	private const string GAMEINFO_FOLDER = "/GameInfo";
	private const string GAMEINFO_FILE = "/gameinfo.json";
	private const float SESSION_DOWNLOAD_WAIT = 30f;
	private const float OFFICER_BUNDLE_WAIT = 30f;

	#endregion

	#region Loaders and managers

	public TutorialManager _tutManager;
	public DownloadManager _downloadManager;
	public LocalizationAssetBundle localizationAssetDownloader;
	public GameSpriteSheetAssetBundle gameSpriteSheetAssetDownloader;
	public OfficerAssetBundle officerAssetDownloader;
	public RoomAssetBundle roomAssetDownloader;
	public SystemAssetBundle systemAssetDownloader;
	public ShipMapAssetBundle shipMapAssetDownloader;
	public AwayMissionAssetBundle amMapAssetDownloader;
	public FriendShipMapAssetBundle friendShipMapAssetDownloader;
	public PVPAssetBundle pvpMapAssetDownloader;

	public Timer globalTimer;

	#endregion

	#region Scene objects

	public GameObject LoadingGO;
	public GameObject splashScreenCanvas;
	public Intro_Controller intro_Controller;
	public Sprite tempImage;

	#endregion

	#region Data

	public Hashtable masterValues = new Hashtable();
	public Dictionary<string, string> _dictInAppProductsLocalizedData;

	public string sceneLoading = string.Empty;
	public string shipToLoad = string.Empty;
	public string playerName = string.Empty;
	public string flowTypeStr = Const.OLD_FLOW;

	#endregion

	#region Flags and counters

	public bool _bdeviceIsIphoneX = false;
	public bool downloadStarted = false;
	public bool bNoNetwork = false;
	public bool bLowNetWork = false;
	public bool isVibrationEnable = true;
	public bool isNotificationEnable = true;
	public bool bGameInfoLoaded = false;
	public bool bAssetBundleLoaded = false;
	public bool bSessionInitialized = false;
	public bool isResetingData = false;

	public int universalTimerID = 0;
	public int numberOfTimesShipViewLoaded = 0;
	public int _iAssetStartTime = 0;
	public int _iLastBundleLoadedIndex = -1;
	public int _iCurrentBundleIndex = 0;
	public int sickBayCapacity = 0;
	public int sickBayOccupiedBedNumber = 0;
	public int adsOWtype = 0;

	private bool purchaseCheatEnabled = false;
	private bool awayMissionCheatEnabled = false;
	private bool hudInitialized = false;
	private bool isShipViewLoadStarted = false;
	private int currentLoadingHint = 2;
	private int downloadBatchCount = 0;
	private float globalTickTime = 0f;
	private Coroutine bootRoutine;

	#endregion

	#region Properties

	/// <summary>
	/// Group A of the tutorial A/B test: every player whose flow type is not the new tutorial flow
	/// (SessionCommon.UpdateFlowData switches it when the server sends a flow id).
	/// </summary>
	public bool IsUserA
	{
		get { return flowTypeStr != Const.NEW_FLOW; }
	}

	public bool AreAllTutorialCompleted
	{
		get
		{
			return IsShipViewTutorialCompleted() && IsFleetSetupTutorialCompleted() && IsSystemTutorialCompleted()
				&& IsAwayMissionTutorialCompleted() && IsPvPTutorialCompleted();
		}
	}

	public bool isTutorialActive
	{
		get { return !AreAllTutorialCompleted; }
	}

	#endregion

	#region Singleton

	/// <summary>
	/// Finds the component on the object "MainDriver" on first use; null while no such object
	/// exists.
	/// </summary>
	public static MainDriver Instance()
	{
		if (_instance == null)
		{
			GameObject driverObject = GameObject.Find(MAIN_DRIVER_NAME);
			if (driverObject != null)
			{
				_instance = driverObject.GetComponent<MainDriver>();
			}
		}
		return _instance;
	}

	#endregion

	#region Unity methods

	void Awake()
	{
		// A second MainDriver (the Loader scene loaded again) leaves the first one in charge.
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);

		isVibrationEnable = !(PlayerPrefs.HasKey("Vibration") && PlayerPrefs.GetInt("Vibration") == 0);
		isNotificationEnable = !(PlayerPrefs.HasKey("Notification") && PlayerPrefs.GetInt("Notification") == 0);

		if (LoadingGO == null)
		{
			LoadingGO = GameObject.Find(LOADING_CANVAS_NAME);
		}
		if (LoadingGO != null && LoadingGO.transform.parent == null)
		{
			DontDestroyOnLoad(LoadingGO);
		}
		if (splashScreenCanvas == null)
		{
			splashScreenCanvas = GameObject.Find(SPLASH_SCREEN_NAME);
		}

		SetUpLoaders();

		globalTimer = new Timer(0, universalTimerID);
	}

	void Start()
	{
		bootRoutine = StartCoroutine(Boot(RETRY.FromStart));
	}

	void Update()
	{
		TimerManager.Instance().Update();

		// The HUD's probe regeneration runs on a one-second global tick once the HUD holds the
		// loaded session values.
		globalTickTime += Time.deltaTime;
		if (globalTickTime >= 1f)
		{
			globalTickTime = 0f;
			if (hudInitialized && bSessionInitialized && Hud.Instance() != null)
			{
				Hud.Instance().OnGlobalTimerTickEvent();
			}
		}
	}

	// The scene before the one just loaded.
	private string previousSceneName = string.Empty;

	void OnLevelWasLoaded(int level)
	{
		if (SceneManager.GetActiveScene().name == sceneLoading)
		{
			isShipViewLoadStarted = false;
		}
		// Back from a friend's ship the stores still hold the friend's session: the player's own
		// is read again before the scene's objects start.
		if (previousSceneName == Const.SCENE.FriendShipView.ToString() && !IsInFriendShipView())
		{
			SessionManager.Instance().LoadUserSessionFile();
		}
		previousSceneName = SceneManager.GetActiveScene().name;
	}

	void OnApplicationPause(bool isPaused)
	{
		if (isPaused && bSessionInitialized && !isResetingData)
		{
			SaveHudToSession();
			SessionManager.Instance().zipAndUploadFiles(SessionManager.UPLOAD_SESSION.AppPause);
		}
	}

	// The HUD's values (XP, resources, name ...) that no save has written yet go into the session
	// files before they are zipped, so the device's session is as current as the upload.
	void SaveHudToSession()
	{
		if (hudInitialized && Hud.Instance() != null)
		{
			SessionCommon.Instance().UpdateAllCommonDataToHash();
		}
	}

	void OnApplicationQuit()
	{
		// A quit that follows "reset game" must not upload the wiped session again.
		if (isResetingData || !bSessionInitialized)
		{
			return;
		}
		STAnalytics.Instance().OnSessionEnd(STAnalytics.ANALYTICS_TYPE.SK);
		SaveHudToSession();
		SessionManager.Instance().zipAndUploadFiles(SessionManager.UPLOAD_SESSION.AppQuit);
	}

	#endregion

	#region Boot

	/// <summary>
	/// The pack loaders and the tutorial manager live on this object. Each one is taken from the
	/// object when it is there, otherwise added.
	/// </summary>
	private void SetUpLoaders()
	{
		if (_downloadManager == null)
		{
			DownloadManager found = GetComponent<DownloadManager>();
			if (found != null && found.GetType() == typeof(DownloadManager))
			{
				_downloadManager = found;
			}
			else
			{
				_downloadManager = gameObject.AddComponent<DownloadManager>();
			}
		}
		localizationAssetDownloader = TakeOrAdd(localizationAssetDownloader);
		gameSpriteSheetAssetDownloader = TakeOrAdd(gameSpriteSheetAssetDownloader);
		officerAssetDownloader = TakeOrAdd(officerAssetDownloader);
		roomAssetDownloader = TakeOrAdd(roomAssetDownloader);
		systemAssetDownloader = TakeOrAdd(systemAssetDownloader);
		shipMapAssetDownloader = TakeOrAdd(shipMapAssetDownloader);
		amMapAssetDownloader = TakeOrAdd(amMapAssetDownloader);
		friendShipMapAssetDownloader = TakeOrAdd(friendShipMapAssetDownloader);
		pvpMapAssetDownloader = TakeOrAdd(pvpMapAssetDownloader);
		_tutManager = TakeOrAdd(_tutManager);
	}

	private T TakeOrAdd<T>(T current) where T : Component
	{
		if (current != null)
		{
			return current;
		}
		T found = GetComponent<T>();
		if (found == null)
		{
			found = gameObject.AddComponent<T>();
		}
		return found;
	}

	/// <summary>
	/// The start of the game, in order: analytics start, server user info and login (with a
	/// session download when the server asks for it), asset list, localization and sprite sheet
	/// packs, gameinfo and master values, session files, officer packs, HUD values and the
	/// analytics session, tutorial, and then the ship view for a player past the intro. A new player stays in the Loader scene, where the
	/// tutorial runs language, name and intro; the intro's ship choice calls
	/// OnShipBundleDownloaded. A network failure shows the retry alert and ends this run; retry
	/// starts it again from the failed step.
	/// </summary>
	private IEnumerator Boot(RETRY from)
	{
		bNoNetwork = false;
		enableLoading(true, true, true);
		setLoadingHint((int)LOADING_SCREEN_TYPE.SHIP_VIEW);

		// Let the components of this scene run their Start (SessionManager sets the user,
		// DownloadManager creates its tables).
		yield return null;
		while (SessionManager.Instance() == null || SessionManager.Instance().getUserInfoSK() == null)
		{
			yield return null;
		}

		if (from == RETRY.FromStart)
		{
			Utility.LoagLoadingFlow("Loading ======== Session start");
			AnalyticsManager.Init();
			AnalyticsManager.StartAnalyticsManager();

			bool userInfoRead = false;
			SessionManager.Instance().StartreadUserInfoServerCoroutine(() => { userInfoRead = true; });
			while (!userInfoRead)
			{
				yield return null;
			}
			// An unanswered latest-version request leaves the user info empty; its retry alert
			// is already up.
			if (SessionManager.Instance().getUserInfoSK()[(int)SessionManager.USER_INFO.isLogin] == null)
			{
				yield break;
			}

			// The server copy of the session is downloaded and unzipped in the background; it is
			// waited for before the session files are read.
			float waited = 0f;
			while (!SessionManager.Instance()._bIsSessionAvailable && waited < SESSION_DOWNLOAD_WAIT)
			{
				waited += Time.deltaTime;
				yield return null;
			}
			from = RETRY.FromUnityAssetLinks;
		}

		if (from == RETRY.FromUnityAssetLinks)
		{
			Utility.LoagLoadingFlow("Loading ======== Asset list");
			bool linksRead = false;
			_downloadManager.UpdateAssetbundleLinks(() => { linksRead = true; });
			while (!linksRead && !bNoNetwork)
			{
				yield return null;
			}
			if (bNoNetwork)
			{
				yield break;
			}

			_iAssetStartTime = (int)Time.time;
			_iLastBundleLoadedIndex = -1;
			_iCurrentBundleIndex = 0;
			downloadBatchCount = 2;

			bool localizationLoaded = false;
			localizationAssetDownloader.LoadAssetBundle(new Dictionary<int, object>(), () => { localizationLoaded = true; });
			while (!localizationLoaded)
			{
				yield return null;
			}
			_iLastBundleLoadedIndex = 0;
			_iCurrentBundleIndex = 1;

			bool spriteSheetsLoaded = false;
			gameSpriteSheetAssetDownloader.LoadAssetBundle(new Dictionary<int, object>(), () => { spriteSheetsLoaded = true; });
			while (!spriteSheetsLoaded)
			{
				yield return null;
			}
			_iLastBundleLoadedIndex = 1;
			from = RETRY.FromGameInfo;
		}

		if (from == RETRY.FromGameInfo)
		{
			Utility.LoagLoadingFlow("Loading ======== Gameinfo");
			string gameInfoPath = GetDataPath() + GAMEINFO_FOLDER + GAMEINFO_FILE;
			bool gameInfoDownloaded = false;
			WWW www = new WWW(GetGameInfoURL() + "game-info/gameinfo.json");
			yield return www;
			if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
			{
				Utility.checkDirectory(GetDataPath() + GAMEINFO_FOLDER);
				PListManager.SaveTextToFile(gameInfoPath, www.text);
				gameInfoDownloaded = true;
			}
			www.Dispose();

			// The copy kept from an earlier start is used when the server cannot be reached.
			if (!gameInfoDownloaded && !File.Exists(gameInfoPath))
			{
				string title = InGameLocalizationData.LOCALIZATION_KEY.ALERT_TITLE.ToString();
				string message = InGameLocalizationData.LOCALIZATION_KEY.NO_INTERNET.ToString();
				StartCoroutine(ShowNoNetworkAlert(title, message, RETRY.FromGameInfo));
				yield break;
			}

			bool gameInfoRead = false;
			GameInfoController.Instance().ReadGameInfo(gameInfoPath, () => { gameInfoRead = true; });
			while (!gameInfoRead)
			{
				yield return null;
			}

			masterValues = GameInfoController.Instance().GetMasterValuesHash();
			if (masterValues == null)
			{
				masterValues = new Hashtable();
			}
			_downloadManager.InitAllAssetBundleInsideFileNames();

			// The cheat toggles saved by the cheat panel count only while the server enables the
			// cheat panel.
			if (MVController.Instance().getMasterValueBasedOnKey("EnableCheat") == 1)
			{
				purchaseCheatEnabled = PlayerPrefs.HasKey("purchaseToggle") && PlayerPrefs.GetInt("purchaseToggle") == 1;
				awayMissionCheatEnabled = PlayerPrefs.HasKey("missionToggle") && PlayerPrefs.GetInt("missionToggle") == 1;
			}
			from = RETRY.FromBundleDownload;
		}

		if (from == RETRY.FromBundleDownload)
		{
			Utility.LoagLoadingFlow("Loading ======== Session files");
			if (!bSessionInitialized)
			{
				SessionManager.Instance().LoadUserSessionFile();
				SessionManager.Instance().CheckAndUpdateFlowtype((flowType) => { SessionCommon.Instance().SaveFlowNetwork(flowType); });
				SessionManager.Instance().CheckAndUpdateOWtype((owType) => { SessionCommon.Instance().SaveOWNetwork(owType); });
				SessionCommon.Instance().UpdateOWData();
			}

			// The officer packs of the owned officers are loaded here, so the first ship view
			// does not load them again (ShipMapAssetBundle counts the first visit).
			officerAssetDownloader.bundleDownloaded = false;
			officerAssetDownloader.LoadAssetBundle(new Dictionary<int, object>());
			float waited = 0f;
			while (!officerAssetDownloader.bundleDownloaded && waited < OFFICER_BUNDLE_WAIT)
			{
				waited += Time.deltaTime;
				yield return null;
			}
			_downloadManager._bBundlesDownloadCompleted = true;

			Utility.LoagLoadingFlow("Loading ======== HUD and tutorial");
			if (Hud.Instance() != null)
			{
				Hud.Instance().initValues();
				// The saved player name goes back on the HUD: the session is saved from the HUD's
				// values (SessionCommon.UpdateAllCommonDataToHash), and nothing else reads it.
				string savedName = SessionCommon.Instance().GetValue("playerName") as string;
				if (!string.IsNullOrEmpty(savedName))
				{
					Hud.Instance().SetPlayerName(savedName);
				}
				hudInitialized = true;
				// The analytics session record carries the player's level and saved ids, so it
				// starts once the session and the HUD values are loaded.
				STAnalytics.Instance().OnSessionStart(STAnalytics.ANALYTICS_TYPE.ALL);
			}
			UpdateOfficerHealth();

			_tutManager.Init();
			_tutManager.LoadTutorialLastSavedPoint();
		}

		bootRoutine = null;

		if (TutorialFlag(Const.INTRO_VIDEO_COMPLETE) || IsShipViewTutorialCompleted())
		{
			StartCoroutine(StartGameAfterGameinfoLoaded());
		}
		else
		{
			// A new player: the tutorial (TutorialIdle in the Loader scene) shows language, name
			// and the intro over the loading screen's canvas.
			enableLoading(false);
		}
	}

	/// <summary>
	/// Opens the ship view once gameinfo and the session are loaded. Runs once per ship-view load,
	/// whichever of the intro's ship choice and the captain picker asks first.
	/// </summary>
	public IEnumerator StartGameAfterGameinfoLoaded()
	{
		while (!bGameInfoLoaded || !bSessionInitialized)
		{
			yield return null;
		}
		if (isShipViewLoadStarted)
		{
			yield break;
		}
		isShipViewLoadStarted = true;
		setLoadingHint((int)LOADING_SCREEN_TYPE.SHIP_VIEW);
		LoadSceneByName(Const.SCENE.ShipView.ToString());
	}

	/// <summary>
	/// The intro's ship is chosen (the intro ships ship with the game, so nothing is left to
	/// download): the game goes on to the ship view.
	/// </summary>
	public void OnShipBundleDownloaded()
	{
		StartCoroutine(StartGameAfterGameinfoLoaded());
	}

	/// <summary>
	/// Shows the no-network alert. Retry runs the boot again from the step named by retryFrom;
	/// with showQuitButton the second button quits the game after the callback.
	/// </summary>
	public IEnumerator ShowNoNetworkAlert(string title, string message, RETRY retryFrom, bool showQuitButton = false, string quitButtonText = "QUIT", Action callback = null)
	{
		bNoNetwork = true;
		enableLoading(false);
		yield return null;

		PopUp popUp = PopUp.Instance();
		if (showQuitButton)
		{
			popUp.CreatePopUp(2, title, message, "RETRY", quitButtonText, string.Empty);
		}
		else
		{
			popUp.CreatePopUp(1, title, message, "RETRY", string.Empty, string.Empty);
		}
		GameObject alert = popUp._popupObject;
		Button retryButton = alert.transform.Find("Panel/Button1").GetComponent<Button>();
		retryButton.onClick.RemoveAllListeners();
		retryButton.onClick.AddListener(() =>
		{
			popUp.Destroy();
			Retry(retryFrom);
		});

		Transform secondButton = alert.transform.Find("Panel/Button2");
		if (secondButton != null)
		{
			secondButton.gameObject.SetActive(showQuitButton);
			Button quitButton = secondButton.GetComponent<Button>();
			quitButton.onClick.RemoveAllListeners();
			quitButton.onClick.AddListener(() =>
			{
				popUp.Destroy();
				if (callback != null)
				{
					callback();
				}
				Application.Quit();
			});
		}
	}

	private void Retry(RETRY retryFrom)
	{
		bNoNetwork = false;
		bLowNetWork = false;
		if (bootRoutine != null)
		{
			StopCoroutine(bootRoutine);
		}
		bootRoutine = StartCoroutine(Boot(retryFrom));
	}

	#endregion

	#region Server addresses and paths

	/// <summary>
	/// Base address of the game server, ending in "/", from the server setting of this machine.
	/// </summary>
	public string getSKURL()
	{
		string url = EngineSettings.ServerUrl;
		if (!url.EndsWith("/"))
		{
			url += "/";
		}
		return url;
	}

	/// <summary>
	/// Base address for gameinfo and the asset list (the same server).
	/// </summary>
	public string GetGameInfoURL()
	{
		return getSKURL();
	}

	/// <summary>
	/// The address the queued analytics records are posted to.
	/// </summary>
	public string GetSKAnalyticsURL()
	{
		return getSKURL() + "analytics/events.json";
	}

	public string GetDataPath()
	{
		return Application.persistentDataPath;
	}

	public void ShowUserId()
	{
		string user = SessionManager.Instance() != null ? SessionManager.Instance().getUser() : string.Empty;
		Utility.DebugLog("User ID: " + user);
		if (LoadingGO != null)
		{
			Transform userIdText = LoadingGO.transform.Find("UserId");
			if (userIdText != null && userIdText.GetComponent<Text>() != null)
			{
				userIdText.GetComponent<Text>().text = user;
			}
		}
	}

	#endregion

	#region Scene queries

	private bool IsActiveScene(Const.SCENE scene)
	{
		return SceneManager.GetActiveScene().name == scene.ToString();
	}

	public bool IsInLoader()
	{
		return IsActiveScene(Const.SCENE.Loader);
	}

	public bool IsInShipView()
	{
		return IsActiveScene(Const.SCENE.ShipView);
	}

	public bool IsInFleetSetUp()
	{
		return IsActiveScene(Const.SCENE.FleetSetup);
	}

	public bool IsInSystem()
	{
		return IsActiveScene(Const.SCENE.System);
	}

	public bool IsInAwayMission()
	{
		return IsActiveScene(Const.SCENE.AwayMission);
	}

	public bool IsInPvP()
	{
		return IsActiveScene(Const.SCENE.PvP);
	}

	public bool IsInFriendShipView()
	{
		return IsActiveScene(Const.SCENE.FriendShipView);
	}

	#endregion

	#region Tutorial queries

	/// <summary>
	/// A saved tutorial flag; a flag that was never saved counts as false.
	/// </summary>
	private bool TutorialFlag(string key)
	{
		object value = TutorialSessionSavedData.Instance().GetTutorialData(key);
		if (value == null)
		{
			return false;
		}
		if (value is bool)
		{
			return (bool)value;
		}
		return value.ToString().ToLower() == "true";
	}

	public bool IsShipViewTutorialCompleted()
	{
		return TutorialFlag(Const.TUTORIAL_SHIPVIEW_COMPLETED);
	}

	public bool IsFleetSetupTutorialCompleted()
	{
		return TutorialFlag(Const.TUTORIAL_FLEETSETUP_COMPLETED);
	}

	public bool IsSystemTutorialCompleted()
	{
		return TutorialFlag(Const.TUTORIAL_SYS_COMPLETED);
	}

	public bool IsAwayMissionTutorialCompleted()
	{
		return TutorialFlag(Const.TUTORIAL_AM_COMPLETED);
	}

	public bool IsPvPTutorialCompleted()
	{
		return TutorialFlag(Const.TUTORIAL_PVP_COMPLETED);
	}

	public bool IsRoomRushDoneInTutorial()
	{
		return TutorialFlag(Const.TUTORIAL_STEP_RUSH_ROOM);
	}

	/// <summary>
	/// The two ships offered in the intro come with the game (StreamingAssets), not as a download.
	/// </summary>
	public bool IsTutorialShip(string shipCode)
	{
		return shipCode == Const.SHIP_CODE_o116 || shipCode == Const.SHIP_CODE_o395;
	}

	#endregion

	#region A/B test and cheats

	public int GetABTestMinLvl()
	{
		return MVController.Instance().getMasterValueBasedOnKey("ABTestMinLevel");
	}

	public int GetABTestRoomConstructionTimer()
	{
		return MVController.Instance().getMasterValueBasedOnKey("ABTestRoomConstructionTimer");
	}

	public bool IsPurchaseCheatEnabled()
	{
		return purchaseCheatEnabled;
	}

	public void SetPurchaseCheatStatus(bool isEnabled)
	{
		purchaseCheatEnabled = isEnabled;
	}

	public bool IsAwayMissionCheatEnabled()
	{
		return awayMissionCheatEnabled;
	}

	public void SetAwayMissionCheatStatus(bool isEnabled)
	{
		awayMissionCheatEnabled = isEnabled;
	}

	#endregion

	#region Officers

	public Sprite[] GetAllOfficerPortraitSpriteArray()
	{
		return ResourceDatabase.Instance().GetSpriteArray("OfficerPortraitsSpriteArray");
	}

	/// <summary>
	/// Counts the officers lying in the sick bay from the saved officer data and lets the healing
	/// timers run again.
	/// </summary>
	public void UpdateOfficerHealth()
	{
		int occupied = 0;
		Hashtable officers = SessionOfficerSavedData.Instance().GetAllOfficersHashtable();
		if (officers != null)
		{
			foreach (string officerCode in officers.Keys)
			{
				SessionOfficerData officerData = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
				if (officerData != null && officerData.isInSickBay)
				{
					occupied++;
				}
			}
		}
		sickBayOccupiedBedNumber = occupied;
		if (OfficerHealingManager.Instance() != null)
		{
			OfficerHealingManager.Instance().ResumeHealingTimer();
		}
	}

	public void UpdateSickBayBedCount(int change)
	{
		sickBayOccupiedBedNumber += change;
		if (sickBayOccupiedBedNumber < 0)
		{
			sickBayOccupiedBedNumber = 0;
		}
	}

	public bool IsSickbayFull()
	{
		return sickBayOccupiedBedNumber >= sickBayCapacity;
	}

	/// <summary>
	/// Beam-out effect: body and head fade out over half a second, stay out for half a second and
	/// get their colour back for the next animation.
	/// </summary>
	public IEnumerator BeamOutBodyAnimation(SpriteRenderer body, SpriteRenderer head)
	{
		Color bodyColor = body != null ? body.color : Color.white;
		Color headColor = head != null ? head.color : Color.white;
		float duration = 0.5f;
		float elapsed = 0f;
		while (elapsed < duration)
		{
			elapsed += Time.deltaTime;
			float alpha = Mathf.Clamp01(1f - elapsed / duration);
			if (body != null)
			{
				body.color = new Color(bodyColor.r, bodyColor.g, bodyColor.b, bodyColor.a * alpha);
			}
			if (head != null)
			{
				head.color = new Color(headColor.r, headColor.g, headColor.b, headColor.a * alpha);
			}
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		if (body != null)
		{
			body.color = bodyColor;
		}
		if (head != null)
		{
			head.color = headColor;
		}
	}

	#endregion

	#region Loading screen

	/// <summary>
	/// Shows or hides the loading screen: its panel (LoadingGO/Panel) and the hint line
	/// (LoadingGO/Panel/Hint). Showing starts the loading-time count that the scenes report when
	/// they hide it again.
	/// </summary>
	public void enableLoading(bool enable = true, bool showPanel = true, bool showHint = true)
	{
		if (enable)
		{
			STGameManager.Instance().loadingStartTime = (int)(Time.realtimeSinceStartup * 1000f);
		}
		else
		{
			STGameManager.Instance().loadingEndTime = (int)(Time.realtimeSinceStartup * 1000f);
		}

		if (LoadingGO == null)
		{
			return;
		}
		Transform panel = LoadingGO.transform.Find("Panel");
		if (panel != null)
		{
			panel.gameObject.SetActive(enable && showPanel);
			Transform hint = panel.Find("Hint");
			if (hint != null)
			{
				hint.gameObject.SetActive(enable && showHint);
			}
		}
	}

	/// <summary>
	/// Picks the hint shown on the loading screen for the scene being entered
	/// (LOADING_SCREEN_TYPE: 0 away mission, 1 PvP, 2 ship view, 3 system, 4 fleet setup).
	/// </summary>
	public void setLoadingHint(int hintType)
	{
		currentLoadingHint = hintType;
		if (LoadingGO == null)
		{
			return;
		}
		Transform hint = LoadingGO.transform.Find("Panel/Hint");
		if (hint != null && hint.GetComponent<Text>() != null)
		{
			hint.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOADING_HINT_" + currentLoadingHint);
		}
	}

	/// <summary>
	/// Keeps the loading screen up for the given seconds after a scene has started, then hides it
	/// and reports the loading time under the given event name.
	/// </summary>
	public void DelayLoading(float delay, string loadingEventName)
	{
		StartCoroutine(HideLoadingAfterDelay(delay, loadingEventName));
	}

	private IEnumerator HideLoadingAfterDelay(float delay, string loadingEventName)
	{
		yield return new WaitForSeconds(delay);
		enableLoading(false);
		int loadingTime = STGameManager.Instance().loadingEndTime - STGameManager.Instance().loadingStartTime;
		STGameManager.Instance().TriggerLoadingEndEvent(loadingTime, loadingEventName);
	}

	/// <summary>
	/// Shows or hides the download panel (LoadingGO/DownloadPanel) with its progress bar.
	/// </summary>
	public void EnableDownloadLoading(bool enable)
	{
		if (LoadingGO == null)
		{
			return;
		}
		Transform downloadPanel = LoadingGO.transform.Find("DownloadPanel");
		if (downloadPanel != null)
		{
			downloadPanel.gameObject.SetActive(enable);
		}
		if (enable)
		{
			SetDownloadProgress(0f);
		}
	}

	private void SetDownloadProgress(float progress)
	{
		if (LoadingGO == null)
		{
			return;
		}
		Transform bar = LoadingGO.transform.Find("DownloadPanel/ProgressBar");
		if (bar != null && bar.GetComponent<Image>() != null)
		{
			bar.GetComponent<Image>().fillAmount = progress;
		}
		Transform text = LoadingGO.transform.Find("DownloadPanel/ProgressText");
		if (text != null && text.GetComponent<Text>() != null)
		{
			text.GetComponent<Text>().text = Mathf.RoundToInt(progress * 100f) + "%";
		}
	}

	/// <summary>
	/// Moves the progress bar with the packs of the running batch until the download manager
	/// reports the batch complete.
	/// </summary>
	public IEnumerator UpdateDownloadProgressBarStatus()
	{
		while (_downloadManager != null && !_downloadManager._bBundlesDownloadCompleted)
		{
			if (downloadBatchCount > 0)
			{
				SetDownloadProgress(Mathf.Clamp01((_iLastBundleLoadedIndex + 1) / (float)downloadBatchCount));
			}
			yield return null;
		}
		SetDownloadProgress(1f);
	}

	#endregion

	#region Scenes

	/// <summary>
	/// Opens a scene by its name behind the loading screen. The name is kept in sceneLoading
	/// until the scene is there.
	/// </summary>
	public void LoadSceneByName(string sceneName)
	{
		sceneLoading = sceneName;
		enableLoading(true, true, true);
		setLoadingHint(currentLoadingHint);
		SceneManager.LoadSceneAsync(sceneName);
	}

	/// <summary>
	/// Frees what an object shows before it goes: the sprites of its images and sprite renderers
	/// are let go, and after the delay (seconds) the object itself is destroyed when destroyObject is
	/// set and unused assets are unloaded when unloadAssets is set.
	/// </summary>
	public void Unload(GameObject target, bool destroyObject, bool unloadAssets, float delay)
	{
		if (target == null)
		{
			return;
		}
		SpriteRenderer[] renderers = target.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].sprite = null;
		}
		Image[] images = target.GetComponentsInChildren<Image>();
		for (int i = 0; i < images.Length; i++)
		{
			images[i].sprite = null;
		}
		if (destroyObject)
		{
			Destroy(target, delay);
		}
		if (unloadAssets)
		{
			StartCoroutine(UnloadUnusedAssetsAfterDelay(delay));
		}
	}

	private IEnumerator UnloadUnusedAssetsAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Takes the sprite renderers off the object and its children (the map placeholders) so their
	/// textures can go; the objects themselves stay.
	/// </summary>
	public void UnloadAndDestroyComponent(GameObject target)
	{
		if (target == null)
		{
			return;
		}
		SpriteRenderer[] renderers = target.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].sprite = null;
			Destroy(renderers[i]);
		}
	}

	#endregion

	#region Pack downloads

	/// <summary>
	/// Downloads the named packs one after another into the download manager's table (packs
	/// already there are skipped), then calls the callback. Only one batch runs at a time
	/// (downloadStarted); losing the connection sets bNoNetwork and ends the batch without the
	/// callback.
	/// </summary>
	public IEnumerator DownloadBundlesData(List<string> bundleNames, Action callback)
	{
		downloadStarted = true;
		bNoNetwork = false;
		downloadBatchCount = bundleNames.Count;
		_downloadManager._bBundlesDownloadCompleted = false;
		StartCoroutine(UpdateDownloadProgressBarStatus());

		for (int i = 0; i < bundleNames.Count; i++)
		{
			_iCurrentBundleIndex = i;
			StructBundle bundleLink = _downloadManager.GetBundleLink(bundleNames[i]);
			if (string.IsNullOrEmpty(bundleLink.bundleName))
			{
				Utility.DebugLogError("No pack named " + bundleNames[i] + " in the asset list");
				_iLastBundleLoadedIndex = i;
				continue;
			}
			if (!_downloadManager.IsBundleDownloaded(bundleLink.bundleName))
			{
				UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(bundleLink.filePath, bundleLink.ts, 0);
				yield return request.SendWebRequest();
				if (!string.IsNullOrEmpty(request.error))
				{
					Utility.DebugLogError("Pack download failed: " + bundleLink.bundleName + " " + request.error);
					request.Dispose();
					// Without a connection the batch stops; a pack the server does not have is
					// left out and the batch goes on.
					if (!Utility.IsInternetAvailable())
					{
						bNoNetwork = true;
						downloadStarted = false;
						_downloadManager._bBundlesDownloadCompleted = true;
						yield break;
					}
					_iLastBundleLoadedIndex = i;
					continue;
				}
				AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
				_downloadManager.UpdateBundleDict(bundleLink, bundle);
				request.Dispose();
			}
			_iLastBundleLoadedIndex = i;
		}

		downloadStarted = false;
		_downloadManager._bBundlesDownloadCompleted = true;
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// One pack: the same as DownloadBundlesData with a list of one.
	/// </summary>
	public IEnumerator DownloadBundleData(string bundleName, Action callback)
	{
		List<string> bundleNames = new List<string>();
		bundleNames.Add(bundleName);
		yield return DownloadBundlesData(bundleNames, callback);
	}

	/// <summary>
	/// Waits for the running batch. When it ended on a network failure the download panel goes
	/// and the callback runs, so the caller can check again and tell the player.
	/// </summary>
	public IEnumerator CheckDownloadComplete(Action callback)
	{
		yield return null;
		while (downloadStarted)
		{
			yield return null;
		}
		if (bNoNetwork || bLowNetWork)
		{
			EnableDownloadLoading(false);
			if (callback != null)
			{
				callback();
			}
		}
	}

	#endregion
}
