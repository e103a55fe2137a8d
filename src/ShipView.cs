/*
 * Runs the ship screen. On start it loads the flagship and puts saved or default rooms onto the
 * ship's tile grid. Each frame it then drives the camera zoom on a chosen room and the
 * drag-and-drop room move. A room covering several tiles is found through its parent tile, the one
 * whose own "row,col" equals the parent coordinates stored on it; only that tile carries timers,
 * state and characters. canPlaceRoom and CheckForMultipleRoomAvailableToPlace fill the shared
 * multipleRoomsList, which the placement, indicator and move code read right afterwards. The class
 * also switches alert modes, fills HUD fleet slots and starts officer training after cost checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShipView:MonoBehaviour
{
	/// <summary>
	/// component for camera in ship view
	/// </summary>
	public Camera cameraUniverse;
	public GameObject shellFGRoot;

	/// <summary>
	/// Current alert state. InitMode sets it to Normal on load, and SetFireAlertMode and
	/// SetNormalMode switch it; all three read and write it through Instance(), not through this
	/// object.
	/// </summary>
	public AlertMode _alertMode;
	/// <summary>
	/// HUD child named "FireAlertPanel", looked up in Awake. InitMode, SetFireAlertMode and
	/// SetNormalMode call SetActive on it, so the lookup has to happen before any of them runs.
	/// </summary>
	private GameObject fireAlertPanelGO;

	public bool CreateDefaultCrewOnlyOnce = false;

	public bool canShiftToNewShip = false;

	/// <summary>
	/// Start clears this and createShip at once sets it true again on the singleton, so after Start
	/// it is true once a ship load has been requested.
	/// </summary>
	public bool isShipLoaded = false;
	/// <summary>
	/// Set together with roomIsMoving by startRoomMove and cleared by move and cancelMove.
	/// </summary>
	public bool roomMove=false;//for move delete upgrade purpose
	/// <summary>
	/// The real room tile being moved. On mouse-up, Update replaces it with the parent tile of a
	/// multi-tile room before placing it.
	/// </summary>
	public GameObject tileObjToMove;
	/// <summary>
	/// Temporary drag copy built by createRoomTileToMove that follows the mouse. move and
	/// cancelMove destroy it.
	/// </summary>
	public GameObject tileToMove;
	/// <summary>
	/// Update handles dragging and dropping only while this is true.
	/// </summary>
	public bool roomIsMoving=false;
    /// <summary>
    /// While true, Update stops snapping the drag copy to the mouse, so
    /// MoveTileToItsOriginalPosition can slide it back undisturbed.
    /// </summary>
    public bool shouldRoomMovedBackToOriginalPos = false;

	/// <summary>
	/// these are dynamic parent objec of bin room(storage),these objs are added in Ship object attribute as child.
	/// </summary>
	public GameObject _BinCommmand;                                                    
	public GameObject _BinPower;
	public GameObject _BInResearch;

	public const float COMMAND1_ROOM_MAX_CAP=2000;
	public const float COMMAND2_ROOM_MAX_CAP=2000;
	public const float POWER_ROOM_MAX_CAP=2000;
	public const float RESEARCH_ROOM_MAX_CAP=2000;

	public int _currentLevelIndex;
	public GameObject _prefabParent;
	public GameObject _prefabBar;
	public int _CrewCountTrainRoom;
	private Timer _timer;
	[HideInInspector]
	public List<RoomStateMachine> multipleRoomsList;

	/// <summary>
	/// Static, so its contents are shared by every ShipView and outlive any one of them.
	/// </summary>
	public static List<DynamicRoomInfo> _dynamicRoomInfoList = new List<DynamicRoomInfo>();

	public GameObject _roomInventory;
	public List<GameObject> _inventoryRoomsList = new List<GameObject>();
	public Dictionary<string, string> inventoryRoomsList = new Dictionary<string, string>();
	public GameObject _roomStorePanel;
	public GameObject _roomStoreContentObj;
	public Sprite _emptyRoomSprite;
	/// <summary>
	/// Tile the player clicked for placement. placeRoomFromStoreOrInventory uses it as the target
	/// when it is set and resets it to null when done.
	/// </summary>
	public GameObject _emptyRoomClicked;
	public bool _zoomOnRoom;
	public GameObject _tileToZoom;
	/// <summary>
	/// True while ZoomOnRoom is returning the camera. Both zoom-request methods ignore requests
	/// until it clears.
	/// </summary>
	bool isZoomingOut;
	/// <summary>
	/// Camera size and position saved when a zoom starts; the zoom-out in ZoomOnRoom moves back to
	/// these values.
	/// </summary>
	public float prevOrthoSize;
	public Vector3 prevTilePos;
	/// <summary>
	/// When true and no zoom-in is running, ZoomOnRoom moves the camera back to the saved values
	/// and clears this flag on arrival.
	/// </summary>
	public bool backToNormalPos;
	/// <summary>
	/// Sprites keyed by sprite name. move looks up keys of the form code + "_" + imageIndex here.
	/// </summary>
	public Dictionary<string, Sprite> roomImagesDict;
	public OfficerInShipManager shipOfficerManager;

	public bool _placeRoomsManually = true;

	public GameObject _canvas;
	private GameObject _CrewObj;

	public UIManager _uiManager;

	public List<RoomDataStruct> storeRoomsDataList;

	public bool zoomShipOnLaunch = false;

	/// <summary>
	/// ChangeShip points this at the old ship's room list before the old ship is torn down.
	/// </summary>
	public List< GameObject > _previousRoomsList = new List< GameObject >();
	public List<DataEntity> RoomData = new List<DataEntity>();
	/// <summary>
	/// Codes of the parent tiles of non-empty rooms on the previous ship; each ChangeShip refills
	/// it.
	/// </summary>
	public List<string> previousShipPlaceRoomsCodes = new List<string>();

	/// <summary>
	/// PlaceRoom's default branch reads only index 0, because its loop runs once.
	/// </summary>
	private  string[] defaultRoomCodes = { "o16", "o104"  };

	int defaultRoomIndex;

	/// <summary>
	/// Store entries are mapped onto these values by GetStoreRoomType; any entry it cannot map
	/// resolves to EmptyRoom.
	/// </summary>
	public enum RoomType
	{
		EmptyRoom,
		PowerGenRoom,
		CrewRoom,
		CommandGenRoom,
		ResearchGenRoom,
		ProbeRoom,
		BinPowerRoom,
		BinResearchRoom,
		BinCommandRoom,
		Training,
		TrainingDioplomacy,
		TrainingCombat,
		TrainingEngineering,
		TrainingScience,
		SickBayNonStatic,
		BoostPowerRoom,
		BoostResearchRoom,
		BoostCommandRoom,
		BoostDilithiumRoom,
		BridgeRoom,
		TransporterRoom,
		EngineeringRoom,
		SickBayRoom,
		ShuttleBay,
		ConferenceRoom,
		UnlockRewardRoom,
		Lift,
		Inventory
	}

	public enum RoomState
	{
		Empty,
		Idle,
		Assigned,
		Damaged,
		Repair,
		Construction,
		Collection,
		Training,
		Upgrade,
		Move,
		Generate,
		Decay,
		Story,
		Sale
	};

	/// <summary>
	/// None is -1 and the rest count up from 0 (Engineering 0 through Ap 6). StartTraining stores
	/// the int cast in psm.trainingType, and the analytics event casts it back to get the name.
	/// </summary>
	public enum TrainingType
	{
		None = -1,
		Engineering,
		Diplomacy,
		Combat,
		Science,
		Special,
		Hp,
		Ap
	};

	/// <summary>
	/// COUNT comes after every other member, so its value, 10, equals the number of entries from
	/// NONE to RESOURCE_MULTIPLIER.
	/// </summary>
	public enum RESOURCE
	{
		NONE,
		OFFICERS,
		DILITHIUM,
		COMMAND,
		RESEARCH,
		POWER,
		PROBE,
		OFFICER_AND_DILITHIUM,
		DILITHIUM_RESOURCE_COMBO,
		RESOURCE_MULTIPLIER,
		COUNT
	};

	public enum AlertMode
	{
		Normal = -1,
		Fire = 0, //Always in First position
		Red = 1, // Always in Red Position
		Yellow = 2
	}

	/// <summary>
	/// One room record. Awake writes every field except _roomType to PlayerPrefs.
	/// </summary>
	public struct DataEntity
	{
		public float _positionOfRoomX;
		public float _positionOfRoomY;
		public float _positionOfRoomZ;
		public ShipView.RoomType _roomType;
		public string _textureName;
		public int _spriteIndex;
	}

	public struct DynamicRoomInfo
	{
		public int index;
		public int width;
		public int heigth;
		public int subRoomPos;
	}

	/// <summary>
	/// Cached by Instance() and set back to null by OnDestory.
	/// </summary>
	private static ShipView instance = null;

	/// <summary>
	/// Finds the scene object named "ShipViewSceneObject" on first use and keeps its ShipView. It
	/// returns null while no such object exists and searches again on every later call until one is
	/// found.
	/// </summary>
	public static ShipView Instance()
	{
		if (instance == null && GameObject.Find("ShipViewSceneObject") != null)
			instance = GameObject.Find("ShipViewSceneObject").GetComponent<ShipView>();
		return instance;
	}

	[Header("Temp property for ship load")]
	public string temp_Ship_load = string.Empty;

	/// <summary>
	/// Awake function is used to initialize the Various variables needed for Ship View.
	/// 
	/// </summary>
	private void Awake()
	{
		// If the tutorial's intro story panel exists, its animation resumes. Each link in the
		// chain is null-checked, so the tutorial may be absent.
		if(MainDriver.Instance() != null && MainDriver.Instance()._tutManager != null && MainDriver.Instance()._tutManager._tutorialGO != null)
		{
			TutorialStateMachine tut_state_machine = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
			if(tut_state_machine && tut_state_machine.introStoryPanel != null)
			{
				tut_state_machine.introStoryPanel.GetComponent<Intro_Controller>().ContinueAimation();
			}
		}
	  
		UnloadSplashScreen();
		
		// Stores the count under "RoomDataCount", then each entry under a field name plus its
		// index, for example entry 0 gives "PositionOfRoomX0". With an empty list only the count 0
		// is written and Save is never called.
		PlayerPrefs.SetInt("RoomDataCount", RoomData.Count);
		for(int i = 0; i < RoomData.Count; i++)
		{
			PlayerPrefs.SetFloat("PositionOfRoomX" + i, RoomData[i]._positionOfRoomX);
			PlayerPrefs.SetFloat("PositionOfRoomY" + i, RoomData[i]._positionOfRoomY);
			PlayerPrefs.SetFloat("PositionOfRoomZ" + i, RoomData[i]._positionOfRoomZ);
			PlayerPrefs.SetString("TextureName" + i, RoomData[i]._textureName);
			PlayerPrefs.SetInt("SpriteIndex" + i, RoomData[i]._spriteIndex);
			PlayerPrefs.Save();
		}

		// This lookup must come before InitMode, which calls SetActive on the panel found here.
		if(Hud.Instance().transform.Find("FireAlertPanel")!= null)
		{
			fireAlertPanelGO = Hud.Instance().transform.Find("FireAlertPanel").gameObject;
		}

		InitMode();

		if(Hud.Instance() != null)
		{
			Hud.Instance().UpdatePlayerProfileImageAndName();
		}
	}

	private void UnloadSplashScreen()
	{
		MainDriver.Instance().Unload(MainDriver.Instance().splashScreenCanvas, true, true, 3.0f);
	}

	// Use this for initialization
	void Start()
	{
		// Runs first so _uiManager is set before anything below uses it.
		InitObjects();
		isShipLoaded = false;

        // The loading overlay turned on here is turned off at the end of PlaceRoom, or in
        // placeRoomsAfterDelay after a ship change.
        MainDriver.Instance().enableLoading(true, true, false);

		QuestSessionSavedData.Instance().loadData();

		//load default ship after ship download
		if(SessionShipSavedData.Instance().currentFlagShipCode == string.Empty)
		{
			createShip(Const.SHIP_CODE_o116, true);
		}
		else
		{
			createShip(SessionShipSavedData.Instance().currentFlagShipCode, true);
		}

		_canvas = GameObject.Find("Canvas");

		// The camera depth comes from a server master value: an int stored into the float depth.
		int masterValueFromServer = MVController.Instance().getMasterValueBasedOnKey("MainCameraUniverseSVDepth");
		cameraUniverse.depth = masterValueFromServer;

		// LAUNCHMUSIC is reset to 0 before the first-launch check, so the flag is used up even
		// when no music plays.
		if((bool)TutorialSessionSavedData.Instance().GetTutorialData("SHIPVIEWCOMPLETED") && PlayerPrefs.GetInt("LAUNCHMUSIC") == 1) {  
			PlayerPrefs.SetInt("LAUNCHMUSIC",0);
			if(Hud.Instance().isFirstLaunch)
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.LAUNCH_MUSIC, false, false, 1f, false);
		}

		AchievementManager.Instance().syncAchievementStatusWithSocial();
	}

	public void TutorialStepTwo()
	{
		TutorialStateMachine tut_state_machine = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
		tut_state_machine.ChangeState<TutorialSVPrebuildInstructions>();
	}

	public void StopGeneratingResource(RoomStateMachine rsm)
	{
		// Pending resources are collected first, because collect works through the same
		// "collectibleIcons" child that is destroyed last. Then the room prefab is removed, all
		// five generation flags are cleared, and the timer is zeroed and destroyed.
		CollectResources cr=rsm.transform.Find("collectibleIcons").GetComponent<CollectResources>();
		cr.collect(rsm, rsm.gameObject, true);
		if(rsm.svroomPrefab != null)
		{
			DestroyImmediate(rsm.svroomPrefab);
		}

		rsm._commandRoomFlag = rsm._researchRoomFlag = rsm._powerRoomFlag = rsm._dilithiumRoomFlag = rsm._probeRoomFlag = false;

		if(rsm._timer!=null)
		{
			rsm.finishTime = 0;
			rsm.pauseTime = 0;
			rsm._timer.Destroy();
			rsm._timer = null;
		}
		
		Destroy(rsm.transform.Find("collectibleIcons").gameObject);
	}

	public void PlaceRoom() {
		Utility.DebugLogError("Place room");
		// The saved rooms' states read their data from the room store's thumbnails.
		CreateRoomStore();
		// The current flagship code must be a key in the ships data, or this indexer throws.
		ShipDataStruct shipData = GameInfoController.Instance().GetShipsDataDict()[SessionShipSavedData.Instance().currentFlagShipCode];
		int defaultRoomX=0,defaultroomY=0;
		// Only the first two characters are parsed, each as one digit. For example "34" gives X 3
		// and Y 4, and a non-digit gives 0 through TryParse.
		int.TryParse(shipData.defaultshiproom[0].ToString(), out defaultRoomX);
		int.TryParse(shipData.defaultshiproom[1].ToString(), out defaultroomY);
		Utility.DebugLogError("Place room X = " + defaultRoomX + " Place room Y = " + defaultroomY);

		// There are three paths. Saved rooms with a changed flagship go through bulk re-placement
		// with an overflow message. Other saved rooms are restored one by one. With no saved
		// rooms, the default room is built.
		if(SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip != null &&
			SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip.Count > 0)
		{
			Utility.DebugLogError("roomHashSavedDataCurrentShip.Count > 0 ");
			if(SessionShipSavedData.Instance().GetChangedFlagShipCode() != string.Empty && SessionShipSavedData.Instance().GetChangedFlagShipCode() == SessionShipSavedData.Instance().currentFlagShipCode)
			{
				// The changed code is cleared and saved before re-placement, so the next load
				// takes the ordinary restore path.
				SessionShipSavedData.Instance().changedFlagShipCode = string.Empty;
				SessionShipSavedData.Instance().SaveChangedFlagShipCode();
				Ship.Instance().placeRoomsFromSavedData("Few rooms could not be accommodated in the new flagship and have been moved to inventory. Please rearrange the rooms to make space for them.");
			}
			else
			{
				foreach (string rsdKey in SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip.Keys)
				{
					RoomSessionData rsdFromSavedData = SessionRoomSavedData.Instance().getRoomSavedData(rsdKey);
					// Rooms kept in inventory are not placed on the grid.
					if(!rsdFromSavedData.isInShip)
						continue;
					GameObject roomObjUsingRowCol = Ship.Instance().getRoomObjectUsingRowAndCol(rsdFromSavedData._row, rsdFromSavedData._col);
					// If the saved row and column no longer hold a tile, the room goes to the
					// first empty tile.
					if(roomObjUsingRowCol == null)
						roomObjUsingRowCol = Ship.Instance().GetRoomObjectWithType(ShipView.RoomType.EmptyRoom, false);
					
					RoomStateMachine tempRSM = roomObjUsingRowCol.GetComponent<RoomStateMachine>();
					// The saved fields are copied onto the tile first, because the footprint check
					// below reads multiRoomHeight and multiRoomWidth from it.
					SessionRoomSavedData.Instance().SetRoomDataToStateMachine(tempRSM, rsdFromSavedData);
					RoomDataStruct rds = Utility.getRoomData(tempRSM.code);
					if(tempRSM.isMultipleRoom)
					{
						Utility.DebugLogError("Place room -- multiple room ");
						// isFromSession true skips the occupancy test and only checks that the
						// grid has the tiles. On success, multipleRoomsList holds them and each
						// tile's imageIndex is its position in that list.
						if(CheckForMultipleRoomAvailableToPlace(tempRSM.multiRoomHeight, tempRSM.multiRoomWidth, tempRSM.gameObject, true))
						{
							for(int i = 0; i < multipleRoomsList.Count; i ++)
							{
								string multiRoomParentRowCol = string.Empty;
								if( i == 0)
								{
									multiRoomParentRowCol = string.Format("{0},{1}", tempRSM._row , tempRSM._col);										
								}
								multipleRoomsList[i].imageIndex = i;
								multipleRoomsList[i].setMultiRoomParentRowCol(multiRoomParentRowCol);
								multipleRoomsList[i].isMultipleRoom = true;
								multipleRoomsList[i].multiRoomHeight = rsdFromSavedData.multiRoomHeight;
								multipleRoomsList[i].multiRoomWidth = rsdFromSavedData.multiRoomWidth;
								
								Ship.Instance().placeMultipleRoom(multipleRoomsList[i].gameObject, rds, rsdFromSavedData, true);
							}
						}
					}
					else
					{
						Utility.DebugLogError("Place room else multiple room ");
						Ship.Instance().placeMultipleRoom(roomObjUsingRowCol, rds, rsdFromSavedData, true);
					}
				}
			}
		}
		else
		{
			Utility.DebugLogError("Place room else");
			// The loop runs once. It places defaultRoomCodes[0] at the first spot
			// checkForRoomPlacement finds, and canPlaceRoom then refills multipleRoomsList for
			// that spot.
			for(int i = 0; i < 1; i++)
			{
				defaultRoomX = rowCol[i*2];
				defaultroomY = rowCol[i*2 +1];
				RoomDataStruct defaultRoom = Utility.getRoomData(defaultRoomCodes[i]);
				GameObject roomObjToInstantiate = checkForRoomPlacement(defaultRoom.height, defaultRoom.width);
				Instance().canPlaceRoom(defaultRoom.height, defaultRoom.width, roomObjToInstantiate);
				string multiRoomParentRowCol = string.Empty;
				for(int j = 0; j < Instance().multipleRoomsList.Count; j ++)
				{
					RoomStateMachine rsm = Instance().multipleRoomsList[j];
					if( j == 0)
					{
						multiRoomParentRowCol = string.Format("{0},{1}", rsm._row , rsm._col);										
					}
					rsm.imageIndex = j;
					rsm.setMultiRoomParentRowCol(multiRoomParentRowCol);
					// For example, a 2×2 room gives 4 > 1, so it counts as multiple; a 1×1 room
					// gives false.
					rsm.isMultipleRoom = (defaultRoom.width * defaultRoom.height > 1);
					rsm.multiRoomHeight = defaultRoom.height;
					rsm.multiRoomWidth = defaultRoom.width;

					Ship.Instance().placeMultipleRoom(rsm.gameObject, defaultRoom, ShipView.RoomState.Idle, true, null, false, true, false);

					// Only the parent tile is saved, so each room has one session record.
					if(rsm.IsParentRoom())
					{
						SessionRoomSavedData.Instance().SaveRoomData(rsm);
					}
				}

				SessionRoomSavedData.Instance().saveRoomPurchased(defaultRoom.code);
			}
		}

        MainDriver.Instance().enableLoading(false, true, false);

		// The loading duration is end minus start, reported with a scene-switch label.
		int loadingTime = STGameManager.Instance().loadingEndTime - STGameManager.Instance().loadingStartTime;
		STGameManager.Instance().TriggerLoadingEndEvent(loadingTime, "Scene Switch to ShipView");

		Hud.Instance().enableCommonHudCanvas(true);
		if(SV_OfficerStorymanager.Instance().CheckIfStoryIsAvailable() && SV_OfficerStorymanager.Instance().storyIcon != null)
		{
			SV_OfficerStorymanager.Instance().storyIcon.SetActive(true);
			SV_OfficerStorymanager.Instance().EnableStoryIcon();
			SV_OfficerStorymanager.Instance().CheckAndShowRewardOnstartUp();   
		}

		GameObject[] gameObjectsArray = {Hud.Instance().go_HUDInfoBox, 
			Hud.Instance().go_HUDBottomPanel, 
			Hud.Instance().go_HUDInfoBoxMiddlePanel,
			Hud.Instance().go_ResourcePanel,
			Hud.Instance().go_SocialButton, Hud.Instance().crewButtonObject};
		Hud.Instance().EnableOrDisableGameobjects(gameObjectsArray,true);

		GameObject[] gameObjectsArraytodisable = { Hud.Instance().probeButtonObject };
		Hud.Instance().EnableOrDisableGameobjects(gameObjectsArraytodisable, false);

		// Records the codes of rooms that are currently Damaged or under Repair.
		STGameManager.Instance().damagedRoomCodes = Ship.Instance().GetRoomObjectWithState(ShipView.RoomState.Damaged, ShipView.RoomState.Repair);
		// A fresh manager is added on every load; destroyShip removes the old one.
		shipOfficerManager = Instance().gameObject.AddComponent<OfficerInShipManager>(); // added to initialize every Time while ship Loads.
		shipOfficerManager.initOfficers(true);
		// The storage caps at once: a player who leaves within the second below keeps them.
		UpdateStorageCapacityOfRooms();

		// Invoke calls by method name, so renaming AssignCharactersToRooms would silently stop the
		// call. The one-second delay runs it after the placement above.
		Invoke("AssignCharactersToRooms", 1.0f);
	} 

	private void InitObjects()
	{
		_uiManager = GameObject.Find("UIManager").GetComponent<UIManager>();
	}

	private void createShip(string shipToCreate, bool isFirstTime = true)
	{
		// Sets the flag on the singleton, which need not be this component.
		Instance().isShipLoaded = true;

		//save the current flag ship code for later use
		SessionShipSavedData.Instance().currentFlagShipCode = shipToCreate;
		SessionShipSavedData.Instance().saveCurrentFlagShipCode();

		ShipSessionData currentShipSessionData = SessionShipSavedData.Instance().getShipData(shipToCreate);
		// The downloader receives its arguments in an int-keyed dictionary: 0 is the session data,
		// 1 the ship code, 2 the first-time flag.
		Dictionary<int, object> parameters = new Dictionary<int, object>();
		parameters.Add(0, currentShipSessionData);
		parameters.Add(1, shipToCreate);
		parameters.Add(2, isFirstTime);

		MainDriver.Instance().shipMapAssetDownloader.LoadAssetBundle(parameters, null);
	}

	public void InitializeRoomImageDictionary()
	{
		// Built once and reused by later calls. Dictionary.Add throws if two sprites in the
		// tileset share a name.
		if(roomImagesDict == null)
		{
			roomImagesDict = new Dictionary<string, Sprite>();
			Sprite[] roomSprites = ResourceDatabase.Instance().GetSpriteArray("Dynamic_Tileset_1");
			for(int i = 0; i < roomSprites.Length; i++)
			{
				roomImagesDict.Add(roomSprites[i].name, roomSprites[i]);
			}
		}
		// Runs on every call and throws KeyNotFoundException if no sprite named "0000" exists.
		_emptyRoomSprite = roomImagesDict["0000"];
	} 

	public void ClearRoomImageDictionary()
	{
		if(roomImagesDict != null)
		{
			roomImagesDict.Clear();
			roomImagesDict = null;
		}
	} 
	
	public	void loadNewShip(string ShipToLoad)
	{
		// The old ship is torn down before the new one is requested, and isFirstTime is false.
		ResetOldData();
		createShip(ShipToLoad, false);
	}

	public void unloadShip()
	{
		Transform tempTransform = Ship.Instance().transform;
		Destroy(tempTransform.gameObject);
	}

	public void destroyShip()
	{

		// Teardown order: the ship object, the characters' parent, the officers' ship state, then
		// the OfficerInShipManager component that PlaceRoom adds again.
		unloadShip();

		if(Ship.Instance().gameObject != null)
		{
			Destroy( Ship.Instance().gameObject, 0.3f);
		}

		Destroy(SVPlayerManager.Instance().charactersParent);

		shipOfficerManager.resetOfficersInShip();
		Destroy(this.gameObject.GetComponent<OfficerInShipManager>());
	}

	private void ResetOldData()
	{
		destroyShip();

		// Crew counters drop to zero for the incoming ship.
		Hud.Instance()._crewTotal = 0;
		Hud.Instance()._crewFreeCount = 0;
		Hud.Instance().UpdateCrewCountTotal(0);
	}

	public void ChangeShip(string shipToLoad)
	{
		// The session is saved before the switch, so the old ship's state is not lost.
		SessionShipSavedData.Instance().saveData();

		_previousRoomsList.Clear();
		// Keeps the old ship's room list by reference. Unity's Destroy takes effect at the end of
		// the frame, so the loop below can still read these tiles.
		_previousRoomsList = Ship.Instance()._roomsList;
		loadNewShip(shipToLoad);

		if (previousShipPlaceRoomsCodes.Count > 0)
		{
			previousShipPlaceRoomsCodes.Clear();
		}

		if (_previousRoomsList.Count > 0)
		{
			// remember the codes of the rooms placed in the old ship
			for (int i = 0; i < _previousRoomsList.Count; i++)
			{
				GameObject go = _previousRoomsList[i];
				RoomStateMachine tempRSM = go.GetComponent<RoomStateMachine>();
				// Only the parent tiles of non-empty rooms count, so each multi-tile room adds its
				// code once.
				if (tempRSM.roomType != ShipView.RoomType.EmptyRoom && tempRSM.getMultiRoomParentRowCol() == string.Format( "{0},{1}", tempRSM._row , tempRSM._col ))
				{
					previousShipPlaceRoomsCodes.Add (tempRSM.code);
				}
			}

			// The rooms are placed again two seconds later, by method name.
			Invoke("placeRoomsAfterDelay", 2.0f);
		}

		// Every pending timer is dropped along with the old ship.
		TimerManager.Instance().m_timerList.Clear();
	}

	public void placeRoomsAfterDelay()
	{
		Ship.Instance().placeRoomsFromSavedData("Few rooms could not be accommodated in the new flagship and have been moved to inventory. Please rearrange the rooms to make space for them.");
        MainDriver.Instance().enableLoading(false, true, false);

		int loadingTime = STGameManager.Instance().loadingEndTime - STGameManager.Instance().loadingStartTime;
		STGameManager.Instance().TriggerLoadingEndEvent(loadingTime, "Loading Ship");
	}

	public void CallInvokeForChangeLevelText()
	{
		Invoke ("ChangeLevelText", 2.5f);
	}

	private void SetRoomCount (Text _textCount, int _count)
	{
		_count = 10;
		_textCount.text = _count.ToString ();
	}

	public void AssignShipToFleet(GameObject shipObject)
	{
		// Fills the first free slot of four fleet slots; a slot is free when its ShipImage has no
		// sprite. With all four filled, it shows every slot and changes nothing.
		GameObject fleetHudParentPanel = _uiManager._canvasObj.transform.Find("Hud/HudTopPanel/FleetShipsPanel").gameObject;
		fleetHudParentPanel.SetActive(true);

		// get sprite of all the fleet ships instantiated by the user
		Sprite fleetShip1Sprite = fleetHudParentPanel.transform.Find("FleetShip1/ShipImage").GetComponent<Image>().sprite;
		Sprite fleetShip2Sprite = fleetHudParentPanel.transform.Find("FleetShip2/ShipImage").GetComponent<Image>().sprite;
		Sprite fleetShip3Sprite = fleetHudParentPanel.transform.Find("FleetShip3/ShipImage").GetComponent<Image>().sprite;
		Sprite fleetShip4Sprite = fleetHudParentPanel.transform.Find("FleetShip4/ShipImage").GetComponent<Image>().sprite;

		if(fleetShip1Sprite != null && fleetShip2Sprite != null && fleetShip3Sprite && fleetShip4Sprite)
		{
			EnableAllFleetShips(fleetHudParentPanel, true);

			return;
		}

		// The purchased ship entry must have "Bg/image" and "name" children.
		Sprite purchasedShipSprite = shipObject.transform.Find("Bg/image").GetComponent<Image>().sprite;
		string purschasedShipName = shipObject.transform.Find("name").GetComponent<Text>().text;

		// if fleetship1Sprite has not been set, set the purchased ship sprite to fleetship1
		if(fleetShip1Sprite == null)
		{
			fleetHudParentPanel.transform.Find("FleetShip1").gameObject.SetActive(true);
			fleetHudParentPanel.transform.Find("FleetShip1/ShipImage").GetComponent<Image>().sprite = purchasedShipSprite;
			fleetHudParentPanel.transform.Find("FleetShip1/ShipName").GetComponent<Text>().text = purschasedShipName;
			
			return;
		}

		// if fleetship1sprite has been set, set the purchased ship sprite to fleetship2
		if(fleetShip2Sprite == null)
		{
			fleetHudParentPanel.transform.Find("FleetShip2").gameObject.SetActive(true);
			fleetHudParentPanel.transform.Find("FleetShip2/ShipImage").GetComponent<Image>().sprite = purchasedShipSprite;
			fleetHudParentPanel.transform.Find("FleetShip2/ShipName").GetComponent<Text>().text = purschasedShipName;
			
			return;
		}

		// if fleetship1sprite and fleetship2 sprite has been set, set the purchased ship sprite to fleetship3
		if(fleetShip3Sprite == null)
		{
			fleetHudParentPanel.transform.Find("FleetShip3").gameObject.SetActive(true);
			fleetHudParentPanel.transform.Find("FleetShip3/ShipImage").GetComponent<Image>().sprite = purchasedShipSprite;
			fleetHudParentPanel.transform.Find("FleetShip3/ShipName").GetComponent<Text>().text = purschasedShipName;
			
			return;
		}

		// if fleetship1sprite and fleetship2 sprite and fleetship3sprite has been set, set the purchased ship sprite to fleetship4
		if(fleetShip4Sprite == null)
		{
			fleetHudParentPanel.transform.Find("FleetShip4").gameObject.SetActive(true);
			fleetHudParentPanel.transform.Find("FleetShip4/ShipImage").GetComponent<Image>().sprite = purchasedShipSprite;
			fleetHudParentPanel.transform.Find("FleetShip4/ShipName").GetComponent<Text>().text = purschasedShipName;
			
			return;
		}
	}

	public void EnableAllFleetShips(GameObject shipParentObj, bool enable)
	{
		// Expects the children to be named FleetShip1 up to FleetShipN, where N is the child
		// count.
		for(int i = 0; i < shipParentObj.transform.childCount; i++)
		{
			shipParentObj.transform.Find("FleetShip" + (i + 1)).gameObject.SetActive(enable);
		}
	}

	/// <summary>
	/// Read in pairs by PlaceRoom's default branch; index 0 gives 13 and 4.
	/// </summary>
	private int[] rowCol={13,4,16,8};

	/// <summary>
	/// The tile currently showing the place indicator. It is always cleared before another is
	/// shown, so at most one is visible.
	/// </summary>
	RoomStateMachine prevRSM;
	public void ShowIndicator(int width, int height)
	{
		Vector2 mousePos=  Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		// A raycast with a zero direction returns the Default-layer collider under the pointer.
		RaycastHit2D hit_rec = Physics2D.Raycast(mousePos, Vector2.zero, 1000, 1 << LayerMask.NameToLayer("Default"));
		
		if(hit_rec.collider != null && hit_rec.collider.GetComponent<RoomStateMachine>() != null)
		{
			RoomStateMachine rsm = hit_rec.collider.GetComponent<RoomStateMachine>();

			if(rsm.GetRoomType() == ShipView.RoomType.EmptyRoom){
				if(prevRSM != null)
				{
					prevRSM.EnableRoomPlaceIndicator(1, 1, false);
					prevRSM = null;
				}

				// Note the argument order: height, then width. On success, multipleRoomsList[0] is
				// the footprint's anchor and shows an indicator of width × height.
				if(CheckForMultipleRoomAvailableToPlace(height, width, rsm.gameObject))
				{
					rsm = multipleRoomsList[0];
					rsm.EnableRoomPlaceIndicator(width, height, true);
					prevRSM = rsm;
				}
			}
			else
			{
				if(prevRSM != null)
				{
					prevRSM.EnableRoomPlaceIndicator(1, 1, false);
					prevRSM = null;
				}
			}
		}
		else
		{
			if(prevRSM != null)
			{
				prevRSM.EnableRoomPlaceIndicator(1, 1, false);
				prevRSM = null;
			}
		}
	}

	private void Update()
	{
		// Input is ignored while the pointer is over UI (unless the tutorial button is active) or
		// while the settings panel, shop or purchase content is open.
		if(((!Hud.Instance().isTutorialBtn && STGameManager.Instance().Utility_IsUI(Hud.Instance().gameObject, "UI", true)) || Hud.Instance().go_SettingPanel != null || Hud.Instance().go_Shop.activeInHierarchy || Hud.Instance().purchaseContent.activeInHierarchy))
		{
			return;
		}

		// Zoom runs before the options-panel check, so the camera keeps animating while room
		// options are shown.
		ZoomOnRoom();
        

		if(roomOptionsPanel != null)
		{
			return;
		}

		if(roomIsMoving)
		{
			if(tileObjToMove!= null&& tileToMove != null && !shouldRoomMovedBackToOriginalPos)
			{
				Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// The (-0.5, -0.375) offset places the drag copy under the pointer.
				tileToMove.transform.position = new Vector3(mousePos.x - 0.5f, mousePos.y - 0.375f, 0.0f);
				ShowIndicator(tileObjToMove.GetComponent<RoomStateMachine>().multiRoomWidth, tileObjToMove.GetComponent<RoomStateMachine>().multiRoomHeight);
			}

			// Pressing on any tile flagged bMoveRoom grabs that room. startRoomMove flags every
			// tile of a multi-tile room, so any of its tiles works.
			if(Input.GetMouseButtonDown(0))
			{
				
				Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

				RaycastHit2D hit_rec = Physics2D.Raycast(mousePos, Vector2.zero, 1000, 1 << LayerMask.NameToLayer("Default"));

				if(hit_rec.collider != null && hit_rec.collider.gameObject.GetComponent<RoomStateMachine>() != null)
				{
					RoomStateMachine rsm = hit_rec.collider.gameObject.GetComponent<RoomStateMachine>();

					if(rsm.bMoveRoom)
					{
						tileObjToMove = hit_rec.collider.gameObject;
						createRoomTileToMove(tileObjToMove);
					}
				}
			}
			
			// On release, both the target and the moved tile are resolved to parent tiles. An
			// empty target receives the room. An occupied target or empty space sends the drag
			// copy back, or cancels if there is none. Dropping on the room itself cancels.
			if(Input.GetMouseButtonUp(0))
			{				
				Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				
				RaycastHit2D hit_rec = Physics2D.Raycast(mousePos, Vector2.zero, 1000, 1 << LayerMask.NameToLayer("Default"));

				if(hit_rec.collider != null && hit_rec.collider.gameObject.GetComponent<RoomStateMachine>() != null)
				{
					if(prevRSM != null)
					{
						prevRSM.EnableRoomPlaceIndicator(1, 1, false);
						prevRSM = null;
					}
					RoomStateMachine rsm = hit_rec.collider.gameObject.GetComponent<RoomStateMachine>();

					if(rsm.isMultipleRoom)
					{
						rsm = getParentRoom(rsm.gameObject).GetComponent<RoomStateMachine>();
					}
					if(tileObjToMove.GetComponent<RoomStateMachine>().isMultipleRoom)
					{
						tileObjToMove = getParentRoom(tileObjToMove);
					}
					
					if(rsm.gameObject != tileObjToMove)
					{
						if(rsm.roomType == ShipView.RoomType.EmptyRoom)
						{
							if(tileObjToMove.GetComponent<RoomStateMachine>().isMultipleRoom)
							{
								if(CheckForMultipleRoomAvailableToPlace(tileObjToMove.GetComponent<RoomStateMachine>().multiRoomHeight, tileObjToMove.GetComponent<RoomStateMachine>().multiRoomWidth, rsm.gameObject))
								{
									// Both lists are row-major, so old tile i moves onto new tile
									// i. The parent coordinates taken from the new list's first
									// tile are applied to every new tile.
									List<RoomStateMachine> previousRooms = getRoomsContainedByMultipleRoom(tileObjToMove.GetComponent<RoomStateMachine>());
									string multiRoomParentRowCol = string.Empty;
									for(int i = 0; i < previousRooms.Count; i ++)
									{
										if( i == 0)
										{
											multiRoomParentRowCol = string.Format("{0},{1}", multipleRoomsList[i]._row , multipleRoomsList[i]._col);										
										}
										multipleRoomsList[i].setMultiRoomParentRowCol(multiRoomParentRowCol);
										move(previousRooms[i].gameObject, multipleRoomsList[i].gameObject);
									}
								}
								else
								{
									if(tileToMove != null)
									{
										setValuesToMoveRoomBack();
									}
								}
							}
							else
							{
								// A single tile becomes its own parent at its new position.
								rsm.setMultiRoomParentRowCol(string.Format("{0},{1}", rsm._row, rsm._col));
								move(tileObjToMove, rsm.gameObject);
							}
						}
						else
						{
							if(tileToMove != null)
							{
								setValuesToMoveRoomBack();
							}
							else
							{
								RoomStateMachine r = tileObjToMove.GetComponent<RoomStateMachine>();
								cancelMove(r);
							}
						}
					}
					else
					{
						RoomStateMachine r = tileObjToMove.GetComponent<RoomStateMachine>();
						cancelMove(r);
					}
				}
				else
				{
					if(tileToMove != null)
					{
						setValuesToMoveRoomBack();
					}
					else
					{
						RoomStateMachine r = tileObjToMove.GetComponent<RoomStateMachine>();
						cancelMove(r);
					}
				}
			}
		}
	}

	public void SetFireAlertMode()
	{
		if(Instance()._alertMode == AlertMode.Fire)
		{
			return;
		}

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_ALARM,false, false, 1f, false);
		Instance()._alertMode = AlertMode.Fire;
		fireAlertPanelGO.SetActive(true);
		Hud.Instance().hudBottomPanel.ShowCommonBottomPanel(false);
	}
	
	public void InitMode()
	{
		Instance()._alertMode = AlertMode.Normal;
		fireAlertPanelGO.SetActive(false);
	}

	public void SetNormalMode() {
		if(Instance()._alertMode == AlertMode.Normal)
		{
			return;
		}
		Instance()._alertMode = AlertMode.Normal;
		fireAlertPanelGO.SetActive(false);
		Hud.Instance().hudBottomPanel.ShowCommonBottomPanel(true);
		AchievementManager.Instance().CheckRedAlertCompleteAchievement();
	}

	public void cancelMove (RoomStateMachine r)
	{
		// Works on the parent tile even when a sub-tile was passed.
		r = Instance().getParentRoom(r.gameObject).GetComponent<RoomStateMachine>();

		roomMove = false;
		roomIsMoving = false;

		// Copies the timer's paused and finish times onto the room before its current state is
		// re-entered below. Without a timer both are zero.
		if(r._timer!=null)
		{
			r.pauseTime=r._timer.getPausedTime();
			r.finishTime=r._timer.getFinishTime();
		}
		else
		{
			r.pauseTime=0;
			r.finishTime=0;
		}
		DestroyImmediate(roomMovePanel);
		changeRoomState(r.roomState,r);
		Destroy(tileToMove);
	}

	private void setValuesToMoveRoomBack()
	{
		// Stops Update from snapping the copy to the mouse while it slides back.
		shouldRoomMovedBackToOriginalPos = true;
		Vector3 startPos = tileToMove.transform.position;
		Vector3 endPos = tileObjToMove.transform.position;
		StartCoroutine(MoveTileToItsOriginalPosition(startPos, endPos));
	}

    private IEnumerator MoveTileToItsOriginalPosition(Vector3 startPos, Vector3 endPos)
    {
        // Lerp with deltaTime × 5 approaches the target exponentially. At 60 fps the factor is
        // about 0.083, so each frame covers roughly 8% of the remaining gap. Within 0.1 units the
        // copy snaps into place and the move is cancelled.
        while(Vector3.Distance(tileToMove.transform.position, endPos) > 0.1f)
        {
			tileToMove.transform.position = Vector3.Lerp(tileToMove.transform.position, endPos, Time.deltaTime * 5.0f );
			yield return null;
			
			if(Vector3.Distance(tileToMove.transform.position, endPos) < 0.1f)
			{
				tileToMove.transform.position = endPos;
				RoomStateMachine r = tileObjToMove.GetComponent<RoomStateMachine>();
				r.bMoveRoom = false;
				cancelMove(r);
				shouldRoomMovedBackToOriginalPos = false;
			}
    	}
    }

    #region ZOOM_ON_ROOM
    //zoom on room fields
    public float xOffset;
	public float yOffset;
	float zoomSpeed = 15.0f;
	public float orthoSize = 1f;
    //zoom on room fields

    private void setXandYValues(RoomStateMachine rsm)
    {
        int height = rsm.multiRoomHeight;
        int width = rsm.multiRoomWidth;

        //default
        if (height == 2 && width == 2)
        {
            xOffset = 1f;
            yOffset = 0f;
            orthoSize = 2f;

            if (rsm._isRoomStatic)
            {
                orthoSize = 1.75f;
            }
        }
        else if (height == 2 && width == 1)
        {
            xOffset = 0.5f;
            yOffset = 0f;
            orthoSize = 2f;
        }
        else if (height == 1 && width == 2)
        {
            xOffset = 1f;
            yOffset = 0.4f;

            if (rsm.IsSickbayRoom())
            {
                xOffset = 1.4f;
                orthoSize = 1.6f;
            }
            else if (rsm._isRoomStatic)
            {
                orthoSize = 1.2f;
            }
            else
            {
                orthoSize = 2f;
            }
        }
        else if (height == 1 && width == 3)
        {
            xOffset = 1.5f;
            yOffset = 0.4f;
            orthoSize = 2f;
        }
        else if (height == 3 && width == 1)
        {
            xOffset = 0.5f;
            yOffset = 0.4f;
            orthoSize = 3f;
        }
    }
	
	/// <summary>
	/// Has two phases. While _zoomOnRoom is set, it moves toward the room. Otherwise, if
	/// backToNormalPos is set, it moves back to the camera state saved when the zoom began.
	/// </summary>
	private void ZoomOnRoom()
	{
		if(_zoomOnRoom)
		{
			if(_tileToZoom == null)
			{
				return;
			}

			// Single tiles use offset 0.6 for training rooms and 0.5 for others, all at size 1.
			if(_tileToZoom.GetComponent<RoomStateMachine>().isMultipleRoom)
			{
				setXandYValues(_tileToZoom.GetComponent<RoomStateMachine>());
			}
			else
			{
				RoomStateMachine rsm = _tileToZoom.GetComponent<RoomStateMachine>();
				
				if(rsm.IsTrainingRoom())
				{
					xOffset = 0.6f;
					yOffset = 0.4f;
					orthoSize = 1f;
				}
				else
				{
					xOffset = 0.5f;
					yOffset = 0.4f;
					orthoSize = 1f;
				}
			}

			Vector3 tileToZoomOn = _tileToZoom.transform.position;
			// z = -5 keeps the camera in front of the ship's sprites.
			Vector3 endPos = new Vector3(tileToZoomOn.x + xOffset, tileToZoomOn.y + yOffset, -5);

			// Size and position each move at most deltaTime × zoomSpeed per frame; at speed 15 and
			// 60 fps that is 0.25 units.
			Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, orthoSize, Time.deltaTime* zoomSpeed);				
			Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, endPos, Time.deltaTime* zoomSpeed);

			// MoveTowards lands exactly on its target, so a distance of zero is reached and marks
			// arrival.
			if(Vector3.Distance(Camera.main.transform.position, endPos) <= 0 && Mathf.Approximately(Camera.main.orthographicSize, orthoSize))
			{
                AsteroidMovmentScript.inZoomInState = true;
                _zoomOnRoom = false;
				RoomStateMachine rsm = _tileToZoom.GetComponent<RoomStateMachine>();

				// The sick-bay request set by SetTileToZoomForOfficerServiceRoom is used once: it
				// shows the speed-up button and store tab 1.
				if(shouldShowOfficerListOnZoomComplete)
				{
					shouldShowOfficerListOnZoomComplete = false;
					rsm.ShowSpeedUpButtoninSickBayRoom(true);
					Hud.Instance().ShowStore(1);
				}

				// Empty and Story rooms get no dimming and no options. While the tutorial object
				// exists, options appear only after SHIPVIEWCOMPLETED.
				if(rsm.GetRoomState() != ShipView.RoomState.Empty && rsm.GetRoomState() != ShipView.RoomState.Story)
				{
					BlackoutShip(new Color32(0, 0, 0, 160), rsm);
					if(MainDriver.Instance()._tutManager._tutorialGO != null ){
						if((bool)TutorialSessionSavedData.Instance().GetTutorialData("SHIPVIEWCOMPLETED"))
						{
							Hud.Instance().ShowRoomOptions(true, rsm);
						}
					}
					else
					{
						Hud.Instance().ShowRoomOptions(true, rsm);
					}
				}
			}
		}
		else if (backToNormalPos)
		{
			// Blocks new zoom requests until the camera is back.
			isZoomingOut = true;
			Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, prevOrthoSize, Time.deltaTime* zoomSpeed);
			Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, prevTilePos, Time.deltaTime* zoomSpeed);
			
			// Zoom-out is done once the size has also reached the saved size.
			if(Vector3.Distance(Camera.main.transform.position, prevTilePos) <= 0 && Mathf.Approximately(Camera.main.orthographicSize, prevOrthoSize))
			{
				backToNormalPos = false;
				Hud.Instance().DisableStore();

				if(_tileToZoom != null && _tileToZoom.GetComponent<RoomStateMachine>() != null && _tileToZoom.GetComponent<RoomStateMachine>().IsSickbayRoom()) {
				_tileToZoom.GetComponent<RoomStateMachine>().ShowSpeedUpButtoninSickBayRoom(false);
				}
				_tileToZoom = null;
				isZoomingOut = false;
			}
		}
	}

	/// <summary>
	/// Moves a room's floating skill text toward _distanceToReach, using fraction = (now −
	/// startTime) × speed / journeyLength; for example, speed 0.25, 2 s elapsed and length 1 give
	/// 0.5. Each step lerps from the current position, so the text closes in quickly. Within 0.01
	/// units the text is destroyed and the reference cleared. Nothing happens while the singleton
	/// is unset.
	/// </summary>
	public void TextUpDown(RoomStateMachine _instance, float speed = 0.25f)
	{
		if(_instance._skillText != null)
		{
			if(instance != null) 
			{
				if (_instance._skillText != null)
				{
					if (Vector3.Distance (_instance._skillText.transform.localPosition, _instance._distanceToReach) > 0.01f) {
                        float distCovered = (Time.time - _instance.startTime) * speed;
						float fracJourneyLength = distCovered / _instance.journeyLength;
						_instance._skillText.transform.localPosition = Vector3.Lerp (_instance._skillText.transform.localPosition, _instance._distanceToReach, fracJourneyLength);
					} else {
						Destroy (_instance._skillText);
						_instance._skillText = null;
					}
				}
			}
		}
	}
    #endregion

    private void OnDestory()
	{
		// Quests are saved before the singleton reference is dropped.
		QuestSessionSavedData.Instance().saveQuests(true);
		instance = null;
	}
	
	
	/// <summary>
	///Enable or disable controls in shipview 
	/// </summary>
	/// <param name="_gameobjectsArray">
	/// List of gameobjects to disable.
	/// <see cref="GameObject[]"/>
	/// </param>
	public void EnableOrDisableGameObjects(GameObject[] _gameobjectsArray,bool enable)
	{
		// Every entry must carry a Button component.
		if(_gameobjectsArray!=null && _gameobjectsArray.Length>0)
		{
			for(int index=0;index<_gameobjectsArray.Length;index++)
			{
				_gameobjectsArray[index].GetComponent<Button>().interactable=enable;
			}
		}
	}

	/// <summary>
	/// Matches exact, case-sensitive store strings; any combination not listed returns EmptyRoom.
	/// For example, ("Resource Storage", "Power") gives BinPowerRoom, while ("Resource Farm",
	/// "Other") stays EmptyRoom.
	/// </summary>
	public ShipView.RoomType GetStoreRoomType(string roomType, string resourceType)
	{
		ShipView.RoomType typeOfRoomBuilt = ShipView.RoomType.EmptyRoom;
		
		
		switch(roomType)
		{
		case "Resource Farm":
			if(resourceType == "Command") {
				typeOfRoomBuilt = ShipView.RoomType.CommandGenRoom;
			}
			else if(resourceType == "Research") {
				typeOfRoomBuilt = ShipView.RoomType.ResearchGenRoom;
			}
			else if(resourceType == "Power") {
				typeOfRoomBuilt = ShipView.RoomType.PowerGenRoom;
			}
			break;
		case "Resource Storage":
			if(resourceType == "Command") {
				typeOfRoomBuilt = ShipView.RoomType.BinCommandRoom;
			}
			else if(resourceType == "Research") {
				typeOfRoomBuilt = ShipView.RoomType.BinResearchRoom;
			}
			else if(resourceType == "Power") {
				typeOfRoomBuilt = ShipView.RoomType.BinPowerRoom;
			}
			break;
		case "Crew Room":
			typeOfRoomBuilt = ShipView.RoomType.CrewRoom;
			break;
		case "Training":
			typeOfRoomBuilt = ShipView.RoomType.Training;
			break;
		case "Train Command":
			typeOfRoomBuilt = ShipView.RoomType.TrainingCombat;
			break;
		case "Train Engineerin":
			typeOfRoomBuilt = ShipView.RoomType.TrainingEngineering;
			break;					
		case "Training Science":
			typeOfRoomBuilt = ShipView.RoomType.TrainingScience;
			break;
		case "Training Diploma":
			typeOfRoomBuilt = ShipView.RoomType.TrainingDioplomacy;
			break;
		case "Probe Generator":
			typeOfRoomBuilt = ShipView.RoomType.ProbeRoom;
			break;
		case "Boost":
			if(resourceType == "Command")
			{
				typeOfRoomBuilt = ShipView.RoomType.BoostCommandRoom;
			}
			else if(resourceType == "Research")
			{
				typeOfRoomBuilt = ShipView.RoomType.BoostResearchRoom;
			}
			else if(resourceType == "Power")
			{
				typeOfRoomBuilt = ShipView.RoomType.BoostPowerRoom;
			}
			break;
		case "CaptainQuarter":
			typeOfRoomBuilt = ShipView.RoomType.UnlockRewardRoom;
			break;
		}
		
		return typeOfRoomBuilt;
	}

	public void removeRoomFromShip(GameObject roomObj)
	{
		// Removes the tile from the placed list only; the tile object and its state are left as
		// they are.
		Ship.Instance().placedRoomsList.Remove(roomObj);
	}

	public void setTileToZoom(GameObject tileObj, float speed = 15f)
	{
		// Requests are dropped while zooming out. The current camera size and position are saved
		// so the zoom-out can return to them.
		if(isZoomingOut)
		{
			return;
		}

		zoomSpeed = speed;
		_tileToZoom = tileObj;
		_zoomOnRoom = true;
		prevOrthoSize = Camera.main.orthographicSize;
		prevTilePos = Camera.main.transform.position;
	}

	bool shouldShowOfficerListOnZoomComplete;

	public void SetTileToZoomForOfficerServiceRoom(GameObject tileObj, float speed = 15f, bool isSickBay = false)
	{

		if(isZoomingOut)
		{
			return;
		}
		
		zoomSpeed = speed;
		_tileToZoom = tileObj;
		_zoomOnRoom = true;
		prevOrthoSize = Camera.main.orthographicSize;
		prevTilePos = Camera.main.transform.position;

		// Sick bay defers showing the officer list until the zoom completes; other rooms refresh
		// the assign buttons right away.
		if(isSickBay)
		{
			shouldShowOfficerListOnZoomComplete = true;
		}
		else
		{
			for(int i = 0; i < RoomStore.Instance.officerStatsList.Count; i ++)
			{
				RoomStore.Instance.officerStatsList[i].EnableOrDisableAssignButton();
			}
		}

	}

	public void startRoomMove(GameObject selectedTile)
	{
		// Every tile of a multi-tile room is flagged bMoveRoom, so pressing any of them in Update
		// picks the room up.
		roomMove=true;
		roomIsMoving=true;
		RoomStateMachine rsm = selectedTile.GetComponent<RoomStateMachine> ();
		tileObjToMove = selectedTile;
		rsm.bMoveRoom=true;

		if(rsm.isMultipleRoom)
		{
			List<RoomStateMachine> roomsContainedByMultipleRooms = getRoomsContainedByMultipleRoom(rsm);
			for(int i = 0; i < roomsContainedByMultipleRooms.Count; i ++)
			{
				roomsContainedByMultipleRooms[i].bMoveRoom = true;
			}
		}
		createRoomMovePanel(rsm.multiRoomHeight, rsm.multiRoomWidth, selectedTile);
	}

	public GameObject roomOptionsPanel;
	GameObject roomMovePanel;
	private void createRoomMovePanel(int height = 1, int width = 1, GameObject parentObj = null)
	{
		RoomStateMachine rsm = parentObj.GetComponent<RoomStateMachine> ();
		
		// Only one move panel exists at a time; an earlier one is destroyed first.
		if(roomMovePanel != null)
		{
			Destroy (roomMovePanel);
		}
		
		// Alpha 77 gives a see-through green; Damaged rooms get an opaque green instead.
		Color32 color = new Color32(0, 182, 0, 77);

        if (rsm.GetRoomState() == ShipView.RoomState.Damaged)
        {
            color = Color.green;
        }
		roomMovePanel = rsm.createRoomAnimPrefab("MOVE", color, false);
		
        // The BG and Timer children are hidden and the frame is tinted yellow.
        GameObject timerGO = roomMovePanel.transform.Find("Canvas/Frame/BG").gameObject; //get the BG object in  frame
        timerGO.SetActive(false);

        GameObject bgGO = roomMovePanel.transform.Find("Canvas/Frame/Timer").gameObject; //get the Timer object in  frame
        bgGO.SetActive(false);
        Image frame = roomMovePanel.transform.Find("Canvas/Frame").GetComponent<Image>(); // get the Frame image and set color to yellow
        frame.color = Color.yellow;
	}

	public void createRoomTileToMove(GameObject roomObj = null)
	{
		GameObject tileObjToMove = roomObj;
		
		// The camera's drag link to the old copy is removed before that copy is destroyed.
		if (tileToMove != null)
		{
			//set MoveCameraWithDrag actions as false, before destroying tileToMove
			Camera.main.GetComponent<MoveCameraWithObject>().SetMoveCameraWithDrag(tileToMove, false, false);
			Destroy(tileToMove);
		}
		
		tileToMove = Instantiate(Resources.Load("Prefabs/ShipView/tileToMove")) as GameObject;

		//when creating room for move set MoveCameraWithDrag isMove to true and set the required action
		Camera.main.GetComponent<MoveCameraWithObject>().SetMoveCameraWithDrag(tileToMove, true, false);

		Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		tileToMove.transform.position = new Vector3(mousePos.x - 0.5f, mousePos.y - 0.375f, 0.0f);
		
		RoomStateMachine rsm = roomObj.GetComponent<RoomStateMachine> ();

		// Rooms under construction get no animation copy on the drag tile.
		if(rsm.roomState != ShipView.RoomState.Construction)
		{
			CreateRoomAnimationForMovingRoom(rsm.roomAnimationGO);
		}

		if (rsm.isMultipleRoom)
		{
			List<RoomStateMachine> roomsContainedByMultipleRooms = getRoomsContainedByMultipleRoom(rsm);

			int height = rsm.multiRoomHeight;
				int width = rsm.multiRoomWidth;
				
				//initialization of counter used at runtime.
				int counter=0;
				//loop is height wise
				for (int i = 0; i < height; i++)
				{
					counter++;
					//loop is width wise
					for (int j = 0; j < width; j++)
					{
						// The prefab lays its child tiles out in rows of three, while the sprite
						// source uses the room's own width. For a 2×2 room, children 0, 1, 3 and 4
						// take sprites 0, 1, 2 and 3.
						Transform go = tileToMove.transform.GetChild(j + i * 3);
						
						go.gameObject.SetActive (true);
						go.GetComponent<SpriteRenderer>().sprite = roomsContainedByMultipleRooms[j + i * width].gameObject.GetComponent<SpriteRenderer>().sprite;
					}
				}
				
		}
		else
		{
			// A single tile uses the prefab child "tile_0".
			Transform go = tileToMove.transform.Find("tile_0");
			go.GetComponent<SpriteRenderer>().sprite = roomObj.GetComponent<SpriteRenderer>().sprite;
		}
	}

	private void CreateRoomAnimationForMovingRoom(GameObject animationObj)
	{
		if (animationObj != null)
		{
			// The copy is frozen with its Animator off and drawn on the Foreground sorting layer,
			// so it shows above the ship while dragged.
			GameObject roomAnimationGO = Instantiate(animationObj) as GameObject;
			roomAnimationGO.transform.SetParent(tileToMove.transform);
			roomAnimationGO.transform.localPosition = Vector2.zero;
			
			Animator anim = roomAnimationGO.GetComponent<Animator>();
			anim.enabled = false;
			
			SpriteRenderer[] animObjSR = roomAnimationGO.GetComponentsInChildren<SpriteRenderer>();
			
			for(int j = 0; j < animObjSR.Length; j++)
			{
				animObjSR[j].sortingLayerName = "Foreground";
			}
		}
	}

	/// <summary>
	/// Transfers a room from the first tile to the second. Identity fields are copied for every
	/// tile. Only the parent tile also carries timers, state, storage, fire and characters. The old
	/// tile is then emptied, the placed list and session are updated, and move mode ends.
	/// </summary>
	public void move(GameObject firstTileObj, GameObject secondTileObj)
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_PROBE, false, false, 1f, false);
		RoomStateMachine rsmFirst = firstTileObj.GetComponent<RoomStateMachine>();
		RoomStateMachine rsmSecond = secondTileObj.GetComponent<RoomStateMachine> ();

		// Runs before the copying below, while the first tile still holds its characters.
		setRoomDataBasedOnType(rsmFirst.GetRoomType(), rsmFirst, rsmSecond);

		rsmSecond.code = rsmFirst.code;
		rsmSecond.categoryCode = rsmFirst.categoryCode;
		rsmSecond.label = rsmFirst.label;
		rsmSecond.description = rsmFirst.description;
		rsmSecond.roomType = rsmFirst.roomType;
		rsmSecond.resourceType = rsmFirst.resourceType;
		rsmSecond.roomCategory = rsmFirst.roomCategory;
		rsmSecond.roomID = rsmFirst.roomID;
		rsmSecond.parentCrew = rsmFirst.parentCrew;
		rsmSecond._health = rsmFirst._health;
		rsmSecond._iRushCounter = rsmFirst._iRushCounter;
		rsmSecond.lastTimeHurry = rsmFirst.lastTimeHurry;
		rsmSecond.probeCounter = rsmFirst.probeCounter;
		rsmSecond._successChancePercentage = rsmFirst._successChancePercentage;
		rsmSecond._roomSelectionType = rsmFirst._roomSelectionType;

		rsmSecond._commandRoomFlag = rsmFirst._commandRoomFlag;
		rsmSecond._researchRoomFlag = rsmFirst._researchRoomFlag;
		rsmSecond._powerRoomFlag = rsmFirst._powerRoomFlag;
		rsmSecond._dilithiumRoomFlag = rsmFirst._dilithiumRoomFlag;
		rsmSecond._probeRoomFlag = rsmFirst._probeRoomFlag;
		rsmSecond._hurryActive = rsmFirst._hurryActive;
		rsmSecond._hurryTimer = rsmFirst._hurryTimer;
		// Both tiles leave move mode.
		rsmSecond.bMoveRoom=rsmFirst.bMoveRoom = false;
		
		rsmSecond.parentCrewCodes = rsmFirst.parentCrewCodes;

		rsmSecond.upgradeLevelCount = rsmFirst.upgradeLevelCount;

		rsmSecond.multiRoomHeight = rsmFirst.multiRoomHeight;
		rsmSecond.multiRoomWidth = rsmFirst.multiRoomWidth;
		rsmSecond.isMultipleRoom = rsmFirst.isMultipleRoom;

		rsmSecond.imageIndex = rsmFirst.imageIndex;
		rsmSecond.roomState = rsmFirst.roomState;
		rsmSecond.roomType = rsmFirst.roomType;
		rsmSecond.isInShip = rsmFirst.isInShip;

		// The new tile gets its own animation unless it is under construction.
		if(rsmSecond.roomState != ShipView.RoomState.Construction)
		{
			if(rsmFirst.roomAnimationGO != null)
			{
				rsmSecond.CreateRoomAnimation(rsmSecond.gameObject, rsmSecond);
				rsmSecond.roomAnimationGO.transform.SetParent(rsmSecond.transform);
				rsmSecond.roomAnimationGO.transform.localPosition = Vector2.zero;
			}
		}

		// Construction uses a generic image. Otherwise the key is code + "_" + imageIndex, for
		// example code "o16" at index 2 gives "o16_2"; a missing key falls back to "o1_0".
		if(rsmFirst.roomState == ShipView.RoomState.Construction)
		{
			Ship.Instance().SetGenericImageForRoomConstruction(rsmSecond);
		}
		else
		{
			if(roomImagesDict.ContainsKey(rsmSecond.code + "_" + rsmSecond.imageIndex))
			{
				rsmSecond._uiSprite = roomImagesDict[rsmSecond.code + "_" + rsmSecond.imageIndex];
				rsmSecond._spriteRenderer.sprite = rsmSecond._uiSprite;
			}
			else
			{
				rsmSecond._uiSprite = roomImagesDict["o1_0"]; 
				rsmSecond._spriteRenderer.sprite = rsmSecond._uiSprite;
			}
		}

		string parentRoomCoord = rsmSecond.getMultiRoomParentRowCol();
		// Only the parent tile of the destination footprint receives the room's running state.
		if(parentRoomCoord == string.Format("{0},{1}", rsmSecond._row, rsmSecond._col ))
		{
			//assign health and level variable
			RoomDataStruct rdsFirst = RoomStore.Instance.roomthumbnailDict[rsmFirst.code]._roomData;
			
			// Hotspots are reset on the old tile and rebuilt on the new one from the store's data
			// for this code.
			rsmFirst.ResetHotspots();
			rsmSecond.upgradeUnlockLevels = rsmFirst.upgradeUnlockLevels;
			rsmSecond.UpdateHotspots(rdsFirst.hotspots);
			rsmSecond.officerUnderTraining = rsmFirst.officerUnderTraining;
			
			if(rsmFirst._timer != null)
			{
				rsmSecond.pauseTime = rsmFirst._timer.getPausedTime();
				rsmSecond.finishTime = rsmFirst._timer.getFinishTime();
				rsmSecond.advancedTime = rsmFirst._timer.timeAdded;
			}
			else
			{
				rsmSecond.pauseTime = 0;
				rsmSecond.finishTime = 0;
				rsmSecond.advancedTime = 0;
			}

			// The state changes after the timer values are copied, so the entered state can read
			// them.
			changeRoomState(rsmFirst.roomState, rsmSecond);
			rsmSecond.PlayRoomAnimation(rsmSecond, rsmSecond.code, rsmSecond.upgradeLevelCount);
			DestroyImmediate(rsmFirst.svroomPrefab);
			rsmFirst.svroomPrefab = null;

			rsmSecond.currentStorageValue = rsmFirst.currentStorageValue;

			rsmSecond._fireInstanceCount = rsmFirst._fireInstanceCount;
			// Fire objects are recreated on the new tile, one per recorded instance.
			for(int index=0;index < rsmSecond._fireInstanceCount; index++)
			{
				rsmSecond.CreateFireObject();
			}
			
			//changes added to change C.C characters parent if C.C is moved.
			for(int i = 0;i <rsmFirst.assignedCharacters.Count;i++)
			{
				if(rsmFirst.assignedCharacters[i]!= null)
				{
					SVPlayerStateMachine playerStateMachine = rsmFirst.assignedCharacters[i];
					RoomStateMachine rsmOfPsmObj = playerStateMachine.associatedRoom.GetComponent<RoomStateMachine>();
					
					if(rsmFirst.GetRoomType() == ShipView.RoomType.CrewRoom)
					{
						if(rsmFirst.roomState == ShipView.RoomState.Idle)
						{
							playerStateMachine._crewRoomParent = rsmSecond.gameObject;
						}
					}
					
					if(!rsmSecond.assignedCharacters.Contains(playerStateMachine))
					{
						rsmSecond.assignedCharacters.Add(playerStateMachine);
					}
					
					List<RoomStateMachine> roomsContainedByMultipleRooms = getRoomsContainedByMultipleRoom(rsmSecond);

					for(int j = 0; j < roomsContainedByMultipleRooms.Count; j ++)
					{
						if(rsmOfPsmObj.imageIndex == j)
						{
							SVPlayerManager.Instance().MovePlayerDirectlyToRoom(roomsContainedByMultipleRooms[j], playerStateMachine.name, true, true);
							roomsContainedByMultipleRooms[j].workingCrewCode = playerStateMachine.code;
							break;
						}
					}
				}
			}
			
			
			// An empty crew room still points its owner crew member at the new tile.
			if(rsmSecond.assignedCharacters.Count == 0 && rsmFirst.GetRoomType() == ShipView.RoomType.CrewRoom)
			{
				SVPlayerStateMachine psm = SVPlayerManager.Instance().getPlayer(rsmSecond.parentCrew);
				if(psm!=null)
				{
					psm._crewRoomParent = rsmSecond.gameObject;
				}
			}
		}

		// The old tile is reset to Empty and swapped out of the placed list. Both tiles are saved
		// so the session shows the room only at its new place.
		rsmFirst.assignedCharacters.Clear();
		//change room state of previous m1 into Empy.
		rsmFirst.ChangeState<RoomStateEmpty>();

		Ship.Instance().placedRoomsList.Remove(rsmFirst.gameObject);
		Ship.Instance().placedRoomsList.Add(rsmSecond.gameObject);
		
		SessionRoomSavedData.Instance().SaveRoomData(rsmFirst);
		SessionRoomSavedData.Instance().SaveRoomData(rsmSecond);
		
		roomIsMoving = false;
		roomMove = false;
		Destroy(roomMovePanel);
		Destroy(tileToMove);
	}

	public void disableDoor(RoomStateMachine rsm)
	{
		// The door stays only on the leftmost column. In a 3×2 room, indices 0 and 3 form that
		// column; in a 2×2 room, 0 and 2; in one-row rooms, index 0.
		if(rsm.multiRoomWidth > 2)
		{
			if(rsm.multiRoomHeight > 1)
			{
				if(rsm.imageIndex != 0 && rsm.imageIndex != 3)
				{
					Ship.Instance().enableDoor(rsm._row, rsm._col, false);
				}
			}
			else if(rsm.imageIndex > 0)
			{
				Ship.Instance().enableDoor(rsm._row, rsm._col, false);
			}
		}
		else if(rsm.multiRoomWidth > 1)
		{
			if(rsm.multiRoomHeight > 1)
			{
				if(rsm.imageIndex != 0 && rsm.imageIndex != 2)
				{
					Ship.Instance().enableDoor(rsm._row, rsm._col, false);
				}
			}
			else if(rsm.imageIndex > 0)
			{
				Ship.Instance().enableDoor(rsm._row, rsm._col, false);
			}
		}
	}

	//setting up different types of room here to transfer room details at the time of move
	public void setRoomDataBasedOnType(ShipView.RoomType rt, RoomStateMachine firstRSM, RoomStateMachine secondRSM)
	{
		// Only the resource generator types act, by moving their assigned characters; the other
		// listed types need nothing extra.
		switch(rt)
		{
		case ShipView.RoomType.CrewRoom:
			break;
		case ShipView.RoomType.EmptyRoom:
			break;
		case ShipView.RoomType.PowerGenRoom:
		case ShipView.RoomType.CommandGenRoom:
		case ShipView.RoomType.ResearchGenRoom:
			setResourceRoomData(firstRSM, secondRSM);
			break;
		case ShipView.RoomType.BinPowerRoom:
		case ShipView.RoomType.BinResearchRoom:
		case ShipView.RoomType.BinCommandRoom:
			break;
		case ShipView.RoomType.ProbeRoom:
			break;
		case ShipView.RoomType.Training:
		case ShipView.RoomType.TrainingDioplomacy:
		case ShipView.RoomType.TrainingCombat:
		case ShipView.RoomType.TrainingEngineering:
		case ShipView.RoomType.TrainingScience:
		case ShipView.RoomType.SickBayNonStatic:
			break;
		case ShipView.RoomType.UnlockRewardRoom:
			break;
		}
	}
	
	public void setResourceRoomData(RoomStateMachine firstRSM, RoomStateMachine secondRSM)
	{
		// Assigned characters are placed at the new room's position plus Const.SV_PLAYER_OFFSET.
		for(int i = 0; i < firstRSM.assignedCharacters.Count; i ++)
		{
			if(firstRSM.assignedCharacters[i] != null)
			{
				SVPlayerStateMachine playerStateMachine = firstRSM.assignedCharacters[i];
				playerStateMachine.transform.position = secondRSM.transform.position + Const.SV_PLAYER_OFFSET;
			}
		}
	}

	public void changeRoomState(ShipView.RoomState rs, RoomStateMachine rsm)
	{
		// Generate, Story and Sale have no case here, so those values leave the state unchanged.
		switch (rs)
		{
		case ShipView.RoomState.Empty:
			rsm.ChangeState<RoomStateEmpty>();
			break;
		case ShipView.RoomState.Idle:
			rsm.ChangeState<RoomStateIdle>();
			break;
		case ShipView.RoomState.Construction:
			rsm.ChangeState<RoomStateConstructing>() ;
			break;
		case ShipView.RoomState.Assigned:
			rsm.ChangeState<RoomStateAssisgned>();
			break;
		case ShipView.RoomState.Collection:
			rsm.ChangeState<RoomStateCollection>();
			break;
		case ShipView.RoomState.Upgrade:
			rsm.ChangeState<RoomStateUpgrade>();
			break;
		case ShipView.RoomState.Training:
			rsm.ChangeState<RoomStateTraining>();
			break;
		case ShipView.RoomState.Damaged:
			rsm.ChangeState<RoomStateDamaged>();
			break;
		case ShipView.RoomState.Repair:
			rsm.ChangeState<RoomStateRepair>();
			break;
		case ShipView.RoomState.Move:
			rsm.ChangeState<RoomStateMove>();
			break;
		case ShipView.RoomState.Decay:
			rsm.ChangeState<RoomStateDecay>();
			break;
		}
	}
	
	public GameObject getParentRoom(GameObject roomObj)
	{
		GameObject parentRoom = roomObj;
		
		RoomStateMachine rsm = roomObj.GetComponent<RoomStateMachine>();
		//is multiroom or not
		if (rsm.isMultipleRoom)
		{
			// Parses the stored "row,col", for example "5,2" gives row 5 and col 2, and int.Parse
			// throws on a malformed value. The listed fixed room types are searched in the static
			// grid; all others in the normal grid. A single tile or the parent itself is returned
			// as is.
			string[] tempArray = rsm.getMultiRoomParentRowCol().Split(',');
			
			int rowValue = int.Parse(tempArray[0]);
			int colValue = int.Parse(tempArray[1]);

			if(rsm._row == rowValue && rsm._col == colValue) // check for complete coord as it is the actual room
			{
				return parentRoom;
			}
			else if(rsm.roomType == ShipView.RoomType.BridgeRoom || rsm.roomType == ShipView.RoomType.ConferenceRoom || rsm.roomType == ShipView.RoomType.EngineeringRoom || rsm.roomType == ShipView.RoomType.ShuttleBay||rsm.IsSickbayRoom()|| rsm.roomType == ShipView.RoomType.TransporterRoom)
			{
				parentRoom = Ship.Instance().getStaticRoomObjectUsingRowAndCol(rowValue, colValue);//is multi room. so get the parent room tile
			}
			else
			{
				parentRoom = Ship.Instance().getRoomObjectUsingRowAndCol(rowValue, colValue);//is multi room. so get the parent room tile
			}
		}
		return parentRoom;
	}
	
	public List<RoomStateMachine> getRoomsContainedByMultipleRoom(RoomStateMachine rsm)
	{
		List<RoomStateMachine> listOfRoomsToMove = new List<RoomStateMachine>();
		// The parent is found first, so passing any tile of the room gives the same list.
		rsm = getParentRoom(rsm.gameObject).GetComponent<RoomStateMachine>();

		string[] tempArray = rsm.getMultiRoomParentRowCol().Split(',');

		int rowValue = int.Parse(tempArray[0]);
		int colValue = int.Parse(tempArray[1]);
		
		GameObject firstRoomObject;

		if(rsm._row == rowValue && rsm._col == colValue) // check for complete coord as it is the actual room
		{
			firstRoomObject = rsm.gameObject;
		}
		else if(rsm._isRoomStatic)
		{
			firstRoomObject = Ship.Instance().getStaticRoomObjectUsingRowAndCol(rowValue, colValue);
		}
		else
		{
			firstRoomObject = Ship.Instance().getRoomObjectUsingRowAndCol(rowValue, colValue);
		}

		RoomStateMachine firstRSM = firstRoomObject.GetComponent<RoomStateMachine>();

		rowValue = firstRSM._row;
		colValue = firstRSM._col;

		int height = firstRSM.multiRoomHeight;
		int width = firstRSM.multiRoomWidth;

		RoomStateMachine roomStateMachineTemp = null;
		
		bool isMultiroomError = (height * width > 1);

		//loop is height wise
		for (int i = 0; i < height; i++)
		{
			//loop is width wise
			for (int j = 0; j < width; j++)
			{
				if(firstRSM._isRoomStatic)
				{
					roomStateMachineTemp = Ship.Instance().getStaticRoomObjectUsingRowAndCol(rowValue + j, colValue + i).GetComponent<RoomStateMachine>();
				}
				else
				{
					roomStateMachineTemp = Ship.Instance().getRoomObjectUsingRowAndCol(rowValue + j, colValue + i).GetComponent<RoomStateMachine>();
				}
				// Rewrites the multiple flag and the parent coordinates on every covered tile as
				// it collects them.
				roomStateMachineTemp.isMultipleRoom = isMultiroomError;
				roomStateMachineTemp.setMultiRoomParentRowCol(rsm.getMultiRoomParentRowCol());
				listOfRoomsToMove.Add(roomStateMachineTemp);
			}
		}

		return listOfRoomsToMove;
	}

	public bool canPlaceRoom(int height, int width, GameObject roomObject, bool isFromSession = false)
	{
		RoomStateMachine rsm = roomObject.GetComponent<RoomStateMachine>();
		RoomStateMachine firstRSM = rsm;
		RoomStateMachine rightMostRSM = rsm;
		
		Const.DIRECTIONS direction = Const.DIRECTIONS.CENTER;

		// The list is rebuilt on every call, so earlier contents are lost.
		multipleRoomsList = new List<RoomStateMachine>();
		//loop is height wise
		for (int i = 0; i < height; i++)
		{
			//loop is width wise
			for (int j = 0; j < width; j++)
			{
				// Session restores skip the occupancy test and only need the tiles to exist.
				if (!isFromSession)
				{
					if (firstRSM == null || firstRSM.GetRoomType() != ShipView.RoomType.EmptyRoom)
					{
						return false;
					}
				}

				multipleRoomsList.Add(firstRSM);
				//get number of width and height.
				if(j < width - 1)
				{
					direction = Const.DIRECTIONS.EAST;
					
					PathNode node = Ship.Instance().getAdjacentNode(firstRSM.GetComponent<PathNode>(), direction);
					if(node == null || node.gameObject.GetComponent<RoomStateMachine>() == null)
					{
						// A missing neighbour leaves multipleRoomsList null.
						multipleRoomsList.Clear();
						multipleRoomsList = null;
						return false;
					}
					
					firstRSM = node.gameObject.GetComponent<RoomStateMachine>();
				}
			}

			// Each new row starts south of the first tile of the row just finished, which is what
			// rightMostRSM holds.
			if(i < height - 1)
			{
				direction = Const.DIRECTIONS.SOUTH;
				PathNode rightNode = Ship.Instance().getAdjacentNode(rightMostRSM.GetComponent<PathNode>(), direction);
				if(rightNode == null || rightNode.gameObject.GetComponent<RoomStateMachine>() == null)
					{
						multipleRoomsList.Clear();
						multipleRoomsList = null;
						return false;
					}
				firstRSM = rightNode.gameObject.GetComponent<RoomStateMachine>();
				rightMostRSM = firstRSM;
			}
		}

		return true;
	}

	public bool CheckForMultipleRoomAvailableToPlace(int height, int width, GameObject roomObject, bool isFromSession = false)
	{
		bool returnValue = false;
		// Each candidate anchor is tried in turn. On the first success, multipleRoomsList holds
		// that footprint; if all fail, it holds whatever the last attempt left, possibly null.
		List<RoomStateMachine> listOfRoomsToCheck = getListOfRoomsToCheckMultipleRoomPlacement(height, width, roomObject);

		for(int i = 0; i < listOfRoomsToCheck.Count; i ++ )
		{
			if(canPlaceRoom(height, width, listOfRoomsToCheck[i].gameObject, isFromSession))
			{
				returnValue = true;
				break;
			}
		}

		listOfRoomsToCheck.Clear();
		listOfRoomsToCheck = null;
		return returnValue;
	}

	//to download all room asset bundle
	private IEnumerator LoadRoomAssetBundle(System.Action callback = null)
	{
		// Clears the done flag, starts the bundle load, then polls once per frame until the
		// downloader sets the flag, and finally runs the optional callback.
		MainDriver.Instance().roomAssetDownloader.allRoomAssetLoaded = false;

		MainDriver.Instance().roomAssetDownloader.LoadAssetBundle(new System.Collections.Generic.Dictionary<int, object>(), null);

		while(!MainDriver.Instance().roomAssetDownloader.allRoomAssetLoaded)
		{
			yield return null;
		}

		if(callback != null)
		{
			callback();
		}
	}

	public void addRoomToList(Const.DIRECTIONS dir, RoomStateMachine rsm)
	{
		RoomStateMachine rightmostRoomState = null;
		// Appends the neighbour only when it exists and has a RoomStateMachine. It writes into the
		// shared rsmList, so that list must be created first.
		PathNode rightNode = Ship.Instance().getAdjacentNode(rsm.GetComponent<PathNode>(), dir);
		if(rightNode != null && rightNode.gameObject.GetComponent<RoomStateMachine>() != null)
		{
			rightmostRoomState = rightNode.gameObject.GetComponent<RoomStateMachine>();
			rsmList.Add(rightmostRoomState);
		}
	}

	List<RoomStateMachine> rsmList;

	public List<RoomStateMachine> getListOfRoomsToCheckMultipleRoomPlacement(int height, int width, GameObject roomObj)
	{
		rsmList = new List<RoomStateMachine>();
		RoomStateMachine rsm = roomObj.GetComponent<RoomStateMachine>();

		// The clicked tile is tried first, then neighbours: south and north for vertical shapes,
		// east and west for horizontal ones. For 2×2, the footprint grows east and south from its
		// anchor, so trying the west, north and north-west neighbours lets the clicked tile sit at
		// any of the four corners. Other shapes try only the clicked tile.
		rsmList.Add(rsm);
		if(width == 1 && height == 2 || width == 1 && height == 3)
		{
			addRoomToList(Const.DIRECTIONS.SOUTH, rsm);
			addRoomToList(Const.DIRECTIONS.NORTH, rsm);
		}
		else if(width == 2 && height == 1 || width == 3 && height == 1)
		{
			addRoomToList(Const.DIRECTIONS.EAST, rsm);
			addRoomToList(Const.DIRECTIONS.WEST, rsm);
		}
		else if(width == 2 && height == 2)
		{
			addRoomToList(Const.DIRECTIONS.WEST, rsm);
			addRoomToList(Const.DIRECTIONS.NORTH, rsm);
			addRoomToList(Const.DIRECTIONS.NORTHWEST, rsm);
		}
		return rsmList;
	}

	public void placeRoomFromStoreOrInventory(string code, bool isFromInventory, bool zoom, RoomSessionData rsd = null)
	{
		RoomThumbnail rt = RoomStore.Instance.roomthumbnailDict[code];
		RoomDataStruct rds = rt._roomData;

		// Level-based unlocking applies only to purchases from the store.
		if(!isFromInventory)
		{
			rt.unlockBasedOnLevel();
		}

		GameObject r = ShipView.Instance()._emptyRoomClicked;
		if(r != null)
		{
			if(r.GetComponent<RoomStateMachine>().roomplaceIndicator.activeInHierarchy)
			{
				r.GetComponent<RoomStateMachine>().EnableRoomPlaceIndicator(1, 1, false);
			}
		}

		// Store rooms start under construction; rooms from inventory go straight to Idle.
		ShipView.RoomState roomInitstate = ShipView.RoomState.Construction; 

		if(isFromInventory )
		{
			roomInitstate = ShipView.RoomState.Idle;
		}

		RoomStateMachine rsmToSendForGenericImageChange = null;

		if(rds.height == 1 && rds.width == 1)
		{
			// Without a clicked tile, a single-tile room goes to the first empty tile.
			if (r == null)
			{
			    r = Ship.Instance().GetRoomObjectWithType(ShipView.RoomType.EmptyRoom, false);
			}

			RoomStateMachine rsm = r.GetComponent<RoomStateMachine> ();
			rsmToSendForGenericImageChange = rsm;
			rsm.imageIndex = 0;
			rsm.setMultiRoomParentRowCol(string.Format("{0},{1}", rsm._row , rsm._col ));
			rsm.isMultipleRoom = false;
			rsm.multiRoomHeight = rds.height;
			rsm.multiRoomWidth = rds.width;

			Ship.Instance().placeMultipleRoom(r,rds, roomInitstate, isFromInventory, rsd, zoom, !isFromInventory);
		}
		else
		{
			if(r == null)
			{
				// Without a clicked tile, the first fitting spot is found and canPlaceRoom fills
				// multipleRoomsList for it.
				GameObject placeRoboj = checkForRoomPlacement(rds.height, rds.width);
				Instance().canPlaceRoom(rds.height, rds.width, placeRoboj);				
				string multiRoomParentRowCol = string.Empty;

				for(int j = 0; j < Instance().multipleRoomsList.Count; j ++)
				{
					RoomStateMachine rsm = Instance().multipleRoomsList[j];
					if( j == 0)
					{
						rsmToSendForGenericImageChange = rsm;
						multiRoomParentRowCol = string.Format("{0},{1}", rsm._row , rsm._col );										
					}
					rsm.imageIndex = j;
					rsm.setMultiRoomParentRowCol(multiRoomParentRowCol);
					rsm.isMultipleRoom = true;
					rsm.multiRoomHeight = rds.height;
					rsm.multiRoomWidth = rds.width;

					if(isFromInventory)
					{
						rsm.UpdateStorageRoomCapacity(rds.GetPurchaseCost());
					}

					Ship.Instance().placeMultipleRoom(rsm.gameObject, rds, roomInitstate, isFromInventory, rsd, zoom, !isFromInventory);
				}
			}
			else
			{
				// With a clicked tile, this relies on multipleRoomsList as left by the last
				// successful footprint check.
				string multiRoomParentRowCol = string.Empty;
				
				for(int j = 0; j < Instance().multipleRoomsList.Count; j ++)
				{
					RoomStateMachine rsm = Instance().multipleRoomsList[j];
					if(j == 0)
					{
						rsmToSendForGenericImageChange = rsm;
						multiRoomParentRowCol = string.Format("{0},{1}", rsm._row , rsm._col);										
					}
					rsm.imageIndex = j;
					rsm.setMultiRoomParentRowCol(multiRoomParentRowCol);
					rsm.isMultipleRoom = true;
					rsm.multiRoomHeight = rds.height;
					rsm.multiRoomWidth = rds.width;
					
					Ship.Instance().placeMultipleRoom(rsm.gameObject, rds, roomInitstate, isFromInventory, rsd, zoom,!isFromInventory);
				}
			}
			// The scratch list is released after use.
			multipleRoomsList.Clear();
			multipleRoomsList = null;
		}

		if(isFromInventory)
		{
			// For inventory rooms, the parent's storage capacity is set from income, the HUD
			// totals refresh, and the parent is saved.
			rsmToSendForGenericImageChange.UpdateStorageRoomCapacity(rds.GetIncome());
			Hud.Instance().UpdateAllResourceCapacityOfShipInHUD();

			SessionRoomSavedData.Instance().SaveRoomData(rsmToSendForGenericImageChange);
		}
		
		rsmToSendForGenericImageChange = null;
		_emptyRoomClicked = null;
	}

	/// <summary>
	/// Walks the same footprint as canPlaceRoom but builds no list, and always requires every tile
	/// to be empty.
	/// </summary>
	public bool checkCanPlace(int height, int width, GameObject roomObject)
	{
		RoomStateMachine rsm = roomObject.GetComponent<RoomStateMachine>();
		RoomStateMachine firstRSM = rsm;
		RoomStateMachine rightMostRSM = rsm;
		
		Const.DIRECTIONS direction = Const.DIRECTIONS.CENTER;

		//loop is height wise
		for (int i = 0; i < height; i++)
		{
			//loop is width wise
			for (int j = 0; j < width; j++)
			{
				if (firstRSM == null || firstRSM.GetRoomType() != ShipView.RoomType.EmptyRoom)
				{
					return false;
				}
				
				//get number of width and height.
				if(j < width - 1)
				{
					direction = Const.DIRECTIONS.EAST;
					
					PathNode node = Ship.Instance().getAdjacentNode(firstRSM.GetComponent<PathNode>(), direction);
					if(node == null || node.gameObject.GetComponent<RoomStateMachine>() == null)
					{
						return false;
					}
					
					firstRSM = node.gameObject.GetComponent<RoomStateMachine>();
				}
			}
			
			if(i < height - 1)
			{
				direction = Const.DIRECTIONS.SOUTH;
				PathNode rightNode = Ship.Instance().getAdjacentNode(rightMostRSM.GetComponent<PathNode>(), direction);
				if(rightNode == null || rightNode.gameObject.GetComponent<RoomStateMachine>() == null)
				{
					return false;
				}
				firstRSM = rightNode.gameObject.GetComponent<RoomStateMachine>();
				rightMostRSM = firstRSM;
			}
		}

		return true;
	}

    public GameObject checkForRoomPlacement(int h, int w)
	{
		GameObject rObject = null;
		List<GameObject> temp = Ship.Instance()._roomsList;
		// Returns the first tile, in _roomsList order, whose footprint fits, or null when none
		// does.
		for (int i = 0; i < temp.Count; i++)
        {
            GameObject go = temp[i];
            if (checkCanPlace(h, w, go))
            {
                rObject = go;
                break;
            }
        }

		return rObject;
	}

	#region resource animation

	/// <summary>
	/// used to blackout ship while zooming a specific room,
	/// </summary>
	/// <param name="color">black color with alpha variation from 0 to 1 for transperancy</param>
	/// <param name="rsm">only the room which is to de zoomed remains as is, while every thing blacks out</param>
	public void BlackoutShip(Color color, RoomStateMachine rsm = null)
	{		
		// Does nothing outside ship view or during the HUD's multi-touch delay.
		if(!MainDriver.Instance().IsInShipView() ) {
			return;
		}

		if(Hud.Instance().isMultiTouchForDelay)
		{
			return;
		}

		GameObject shipParent = Ship.Instance().gameObject;
		GameObject[] objs = GameObject.FindGameObjectsWithTag("blackOut");

		for(int i = 0; i < objs.Length; i ++)
		{
			// Every object tagged "blackOut" gets the given color.
			objs[i].GetComponent<SpriteRenderer>().color = color;
		}

		if(rsm != null)
		{
			// The focused room's transparent overlays are cleared, so only it stays visible; for a
			// multi-tile room this covers every tile.
			if(rsm.isMultipleRoom)
			{
				List<RoomStateMachine> rsms = getRoomsContainedByMultipleRoom(rsm);
				for(int i = 0; i < rsms.Count; i ++)
				{
					rsms[i].transform.Find("RoomTransparentImage").GetComponent<SpriteRenderer>().color = Color.clear;
				}
			}
			else
			{
				rsm.transform.Find("RoomTransparentImage").GetComponent<SpriteRenderer>().color = Color.clear;
			}

			// The ship's first child holds the background pieces Default0 up to
			// Default(shipBGCount − 1). They are greyed with a focused room and reset to white
			// without one.
			Transform blackoutTransform = shipParent.transform.GetChild(0);
			for(int i = 0; i < Ship.Instance().shipBGCount ; i++)
			{
				blackoutTransform.Find("Default" + i).GetComponent<SpriteRenderer>().color = new Color32(70,70,70,255);
			}
		}
		else
		{
			//add default
			Transform blackoutTransform = shipParent.transform.GetChild(0);
			for(int i = 0; i < Ship.Instance().shipBGCount ; i++)
			{
				blackoutTransform.Find("Default" + i).GetComponent<SpriteRenderer>().color = Color.white;
			}
		}
	}
    #endregion


	private void CreateRoomStore()
	{
		RoomStore.Instance.createRoomsFor_RoomShopPanel();
	}

	private void UpdateStorageCapacityOfRooms()
	{
		List<GameObject> placedrooms = Ship.Instance().placedRoomsList;
		for(int i = 0; i < placedrooms.Count; i++)
		{
			RoomStateMachine rsm = placedrooms[i].GetComponent<RoomStateMachine>();
			// Only the parent tile counts, so a multi-tile room adds its income to capacity once.
			if(rsm.getMultiRoomParentRowCol() == string.Format( "{0},{1}", rsm._row , rsm._col ))
			{
				RoomDataStruct rdsTemp = RoomStore.Instance.roomthumbnailDict[rsm.code]._roomData;
				rsm.UpdateStorageRoomCapacity(rdsTemp.GetIncome());
			}
		}

		// Switches the HUD into updating its storage values, then refreshes its base values and
		// the ship's total capacity.
		Hud.Instance().bUpdateStorageValues = true;
		Hud.Instance().UpdateResourceStorageBaseValues();
		Hud.Instance().UpdateAllResourceCapacityOfShipInHUD();
	}

	private void AssignCharactersToRooms()
	{
		List<GameObject> placedrooms = Ship.Instance().placedRoomsList;
		for(int i = 0; i < placedrooms.Count; i++)
		{
			RoomStateMachine rsm = placedrooms[i].GetComponent<RoomStateMachine>();
			// Characters are assigned and the matching animations are added for every placed room.
			rsm.AssignCharacterToRoomWhenLoading();

			CreateRoomAnimationOnLoad(rsm);
		}

		//added check to make sure collider are not enabled inorder to open up the room , during tutorial. 
		if(MainDriver.Instance()._tutManager._tutorialGO != null && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("SHIPVIEWCOMPLETED"))
		{
			return;
		}

		Ship.Instance().EnableRoomColliders(true);
		SessionManager.Instance().zipAndUploadFiles(SessionManager.UPLOAD_SESSION.RoomUpdation);
	}

	private void InitPurchasing()
	{
		// An existing localized product dictionary is replaced by an empty one; a null one stays
		// null.
		if(MainDriver.Instance()._dictInAppProductsLocalizedData != null)
		{
			MainDriver.Instance()._dictInAppProductsLocalizedData = new Dictionary<string, string>(); 
		}

		NorvaDor2.Purchaser.Instance.Start();
	}

	private void CreateRoomAnimationOnLoad(RoomStateMachine rsm)
	{
		// Only rooms in Upgrade, Repair, Generate, Assigned, Damaged or Training get animations
		// when loading.
		if((rsm.IsCurrentState<RoomStateUpgrade>() || rsm.IsCurrentState<RoomStateRepair>()) || (rsm.IsCurrentState<RoomStateGenerate>() || rsm.IsCurrentState<RoomStateAssisgned>()) || rsm.IsCurrentState<RoomStateDamaged>() || rsm.IsCurrentState<RoomStateTraining>())
		{
			rsm.AddRoomAnimations();
		}
	}

	public GameObject GetStaticRoomWithType(ShipView.RoomType type)
	{
		// Returns the first static room parent of the given type, or null.
		List<GameObject> objList = Ship.Instance()._staticRoomParentList;
		for(int i = 0; i < objList.Count; i ++)
		{
			if(objList[i].GetComponent<RoomStateMachine>().roomType == type)
			{
				return objList[i];
			}
		}
		return null;
	}

	public RoomStateMachine GetFreeTrainingRoom(ShipView.RoomType roomtype)
	{
		return new RoomStateMachine();
	}

	public void CheckTrainingRoomStatusAndProceed(SVPlayerStateMachine psm, RoomStateMachine rsm)
	{
		// Officers with zero or less health, or already in the training state, are refused with a
		// popup.
		if(psm.health <= 0)
		{
			Hud.Instance().ShowPopUpMsg("SV_ZERO_HEALTH", Const.DEFAULT_MESSAGE_POPUP_TIME , Const.COLOR_ALERT);
			return;
		}

		if(psm.IsCurrentState<RoomStateTraining>())
		{
			Hud.Instance().ShowPopUpMsg("SV_TRAININGROOM_FULL", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
			return;
		}

		TrainingCost trainingCost = new TrainingCost();
		ShipView.TrainingType trainType = ShipView.TrainingType.None;

		// The special training rooms map to their matching skill training. The general Training
		// room costs dilithium as Special training.
		if(rsm.GetRoomType() != ShipView.RoomType.Training)
		{
			if(rsm.GetRoomType() == ShipView.RoomType.TrainingCombat)
			{
				trainType = ShipView.TrainingType.Combat;
			}
			else if(rsm.GetRoomType() == ShipView.RoomType.TrainingDioplomacy)
			{
				trainType = ShipView.TrainingType.Diplomacy;
			}
			else if(rsm.GetRoomType() == ShipView.RoomType.TrainingEngineering)
			{
				trainType = ShipView.TrainingType.Engineering;
			}
			else if(rsm.GetRoomType() == ShipView.RoomType.TrainingScience)
			{
				trainType = ShipView.TrainingType.Science;
			}
			trainingCost = GameInfoController.Instance().GetTrainingCost(trainType);
		}
		else
		{
			trainType = ShipView.TrainingType.Special;
			trainingCost = GameInfoController.Instance().GetTrainingCost(trainType);
			// Dilithium training needs a cost above zero that the player can afford; otherwise the
			// shortfall popup appears.
			if(trainingCost.dilithium <= Hud.Instance()._CollectibleDilithium && trainingCost.dilithium > 0 )
			{
				ConfirmCostAndStartTraining(psm, rsm, trainingCost, true , true);
			}else{
				Hud.Instance().ShowInsufficientResourcePopup(0,0,0, trainingCost.dilithium, null);
			}
			
			return;
		}
		ConfirmCostAndStartTraining(psm, rsm, trainingCost);
		// After the cost step, the room zoom is flagged and the store is hidden.
		_zoomOnRoom = true;
		Hud.Instance().DisableStore();
	}

	RoomStateMachine rsmForStoreLink;
	SVPlayerStateMachine psmForStoreLink;
	TrainingCost cstForStoreLink;

	public void ConfirmCostAndStartTraining(SVPlayerStateMachine psm, RoomStateMachine rsm, TrainingCost cst, bool isdilithium = false, bool askForConfirmation = true)
	{
		// The request is stored so StartTrainingStoreLink can finish it after a resource top-up.
		psmForStoreLink = psm;
		rsmForStoreLink = rsm;
		cstForStoreLink = cst;
		string key = string.Empty;

		// Only command, research and power are checked here; dilithium is passed as 0.
		bool canPlaceConfirm = Hud.Instance().HasEnoughResources(cst.command, cst.research, cst.power, 0);

		if(!canPlaceConfirm)
		{
			// Each shortfall is the cost minus the amount held, floored at zero. For example, a
			// command cost of 500 with 320 held gives 180.
			int cmd = (cst.command - Hud.Instance()._CollectibleCommand > 0) ? (cst.command - Hud.Instance()._CollectibleCommand) : 0 ;
			int rsch = (cst.research - Hud.Instance()._CollectibleResearch > 0) ? (cst.research - Hud.Instance()._CollectibleResearch) : 0 ;
			int pwr = (cst.power - Hud.Instance()._CollectiblePower > 0) ? (cst.power - Hud.Instance()._CollectiblePower) : 0 ;
			PopUp.Instance().CreateResourcePopUp("COMMON_RESOURCE_SHORAGE",cmd,rsch,pwr, 0, true, string.Empty, 0 , 0, StartTrainingStoreLink);
		}
		else
		{

			if(askForConfirmation)
			{
				key = LocalizationManager.Instance.GetText("TRAIN_MESSAGE") + " " + psm.label + "?";
			
				if(isdilithium)
				{
					PopUp.Instance().CreateResourcePopUp(key, 0, 0, 0, cst.dilithium, false,string.Empty, 0 , 0 , null);
				}
				else
				{
					PopUp.Instance().CreateResourcePopUp(key,cst.command,cst.research,cst.power, 0, false,string.Empty, 0 , 0 , null);
				}
					
					GameObject ageObject = PopUp.Instance()._popupObject;
					Button yesButton=ageObject.transform.Find("Panel/Button1").GetComponent<Button>();
					Button noButton=ageObject.transform.Find("Panel/Button2").GetComponent<Button>();
					
					// Listeners are removed first, so a reused popup button does not stack
					// handlers from earlier requests.
					yesButton.onClick.RemoveAllListeners ();
					yesButton.onClick.AddListener (delegate() {
						Hud.Instance().DisableStore();
						Hud.Instance().HideOfficerTrainingWindow();
						StartTraining (psm, rsm.gameObject, cst);
						UIManager.Instance().filledRoomClicked = rsm.gameObject;
						SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1f, false);
						TweenAnimationManager.Instance().ButtonFeedback(yesButton.transform, Vector3.one, Vector3.one*0.8f);
						PopUp.Instance().Destroy(0f, null);
					});
					
					noButton.onClick.RemoveAllListeners ();
					noButton.onClick.AddListener (delegate() { 
						SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1f, false);
						TweenAnimationManager.Instance().ButtonFeedback(noButton.transform, Vector3.one, Vector3.one*0.8f);
						PopUp.Instance().Destroy(0f, null);
					});
					PopUp.Instance().negativeActionButton = noButton;
			}
			else
			{
				// Without confirmation, training starts at once.
				Hud.Instance().HideOfficerTrainingWindow();
				StartTraining (psm, rsm.gameObject, cst);
				UIManager.Instance().filledRoomClicked = rsm.gameObject;
			}
		}
	}

	public void StartTrainingStoreLink()
	{
		Hud.Instance().HideOfficerTrainingWindow();
		UIManager.Instance().filledRoomClicked = rsmForStoreLink.gameObject;
		StartTraining (psmForStoreLink, rsmForStoreLink.gameObject, cstForStoreLink);
	}

	public void StartTraining(SVPlayerStateMachine psm, GameObject roomObj, TrainingCost cst)
	{
		RoomStateMachine rsm = roomObj.GetComponent<RoomStateMachine>();
		// Only training rooms not already training can start a session.
		if(rsm.IsTrainingRoom() && !rsm.IsCurrentState<RoomStateTraining>())
		{
			SVPlayerManager.Instance().updateCharacter(psm, rsm, true);
			rsm.officerUnderTraining = psm.code;

			psm.isUnderTraining = true;
			psm.UpdateAvailableStatus(false, false);
			psm.jobAssigned = string.Empty + rsm.label;
			psm.shipAssigned = string.Empty;

			if(rsm.GetRoomType() == ShipView.RoomType.TrainingCombat)
			{
				psm.trainingType = (int)ShipView.TrainingType.Combat;
			} 
			else if(rsm.GetRoomType() == ShipView.RoomType.TrainingDioplomacy)
			{
				psm.trainingType = (int)ShipView.TrainingType.Diplomacy;
			}
			else if(rsm.GetRoomType() == ShipView.RoomType.TrainingEngineering)
			{
				psm.trainingType = (int)ShipView.TrainingType.Engineering;
			}
			else if(rsm.GetRoomType() == ShipView.RoomType.TrainingScience)
			{
				psm.trainingType = (int)ShipView.TrainingType.Science;
			}
			else if(rsm.GetRoomType() == ShipView.RoomType.Training)
			{
				psm.trainingType = (int)ShipView.TrainingType.Special;
			}
			
			// cst.time is multiplied by 60 before being added to the current time; for example, 30
			// adds 1800.
			psm.finishTrainTime = MainDriver.Instance().globalTimer.getCurrentTime() + (cst.time * 60);
			psm.playerState = Const.CHARACTER_STATE.TRAINING;
			
			SessionOfficerSavedData.Instance().UpdateOfficerData(psm);
			SessionCommon.Instance().RemoveOfficerFromFlagShip(psm.code);
			SessionCommon.Instance().UpdateAMAssignedOfficer(psm.code, MISSION_OFFICER.REMOVE);
			Instance().setTileToZoom(roomObj, 15f);
			// The training cost is taken from the player's resources before the room switches to
			// training.
			Hud.Instance().UpdateResources(cst.command, cst.research, cst.power, cst.dilithium, true, false, false, true, true);
			rsm.ChangeState<RoomStateTraining>();

			Dictionary<string, object> custom = new Dictionary<string, object>();
			custom.Add("Officer_name", psm.label);
			custom.Add("Current_level", Hud.Instance()._currentLevel);
			custom.Add("Dilithium_Cost", cst.dilithium);
			custom.Add("Command", cst.command);
			custom.Add("Research", cst.research);
			custom.Add("Power", cst.power);
			custom.Add("Training_type", ((ShipView.TrainingType)psm.trainingType).ToString());
			
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.OFFICER_TRAIN, custom, false);
			// The economy event records each amount negated, as resources spent.
			STGameManager.Instance().TriggerEconamyTransactionEvents("Officer_Train", "Train officer to increase skills", -cst.dilithium, -cst.command, -cst.research, -cst.power,null,psm.label);
		}
	}
}
