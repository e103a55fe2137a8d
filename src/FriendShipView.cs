/*
 * Runs the view of a friend's ship: it loads the ship map, places that ship's saved rooms on its
 * grid and lets the player take a small, limited number of actions there. Start picks the ship
 * code and asks the asset downloader to load the map; PlaceRoom then restores each saved room
 * (multi-cell rooms through the placement checks), sets up officers and the HUD, and assigns
 * characters a second later. Multi-cell rooms are tracked through an anchor cell whose "row,col"
 * string every cell carries, and most helpers resolve that anchor first. Update drives a camera
 * zoom toward a chosen room and back, using the camera size and position saved when the zoom
 * began.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class FriendShipView : MonoBehaviour
{
    /// <summary>
    /// Values are implicit from EmptyRoom = 0 upward, so inserting a member shifts every later
    /// value.
    /// </summary>
    public enum RoomType
    {
        EmptyRoom = 0,
        PowerGenRoom,
        CrewRoom,
        CommandGenRoom,
        ResearchGenRoom,
        ProbeRoom,
        BinPowerRoom,
        BinResearchRoom,
        BinCommandRoom,
        Training,             //ALL TRAINING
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
        ConferenceRoom,
        ShuttleBay,
        UnlockRewardRoom,
        Lift
    };
    /// <summary>
    /// GetRoomState values, handed to changeRoomState to pick the state class a room machine
    /// switches to.
    /// </summary>
    public enum FriendRoomState
    {
        Empty = 0,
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
        Decay
    }

    // This is our room data.  It describes the coordinates of a room.
    public struct DataEntity
    {
        public float _positionOfRoomX;
		public float _positionOfRoomY;
		public float _positionOfRoomZ;
		/// <summary>
		/// Room type is kept beside the position so a placed entry can be classed without its
		/// GameObject.
		/// </summary>
		public RoomType _roomType;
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
    /// Static, so the list is shared by every instance and keeps its contents across scene loads
    /// for the life of the app.
    /// </summary>
    public static List<DynamicRoomInfo> _dynamicRoomInfoList = new List<DynamicRoomInfo>();
    public Camera cameraUniverse;
    public GameObject shellFGRoot;
    /// <summary>
    /// Actions left in this visit; Start sets both this and totalActionAllowed to 3, and
    /// TakeActionOnFriendShipView counts it down.
    /// </summary>
    int actionRemaining = 0;
    int totalActionAllowed = 0;
    private static FriendShipView instance = null;
    int _noOfDynamicRooms = 0;
    private int[] rowCol = new int[4] { 13, 4, 16, 8 };
    public GameObject tileToMove;
    public bool CreateDefaultCrewOnlyOnce = false;
    public bool canShiftToNewShip = false;
    public bool isShipLoaded = false;
    public bool doNeedToEnableRoomOptions = false;
    public bool roomMove = false;
    public GameObject _BinCommmand;
    public GameObject _BinPower;
    public GameObject _BInResearch;
    public const float COMMAND1_ROOM_MAX_CAP = 2000;
    public const float COMMAND2_ROOM_MAX_CAP = 2000;
    public const float POWER_ROOM_MAX_CAP = 2000;
    public const float RESEARCH_ROOM_MAX_CAP = 2000;
    public int _currentLevelIndex;
    public GameObject _prefabParent;
    public GameObject _prefabBar;
    public int _CrewCountTrainRoom ;
    Timer _timer;
    /// <summary>
    /// Cells found by the last successful canPlaceRoom, in row-major order from the anchor;
    /// PlaceRoom reads it right after CheckForMultipleRoomAvailableToPlace returns true, so nothing
    /// may call canPlaceRoom in between.
    /// </summary>
    public List<FriendRoomStateMachine> multipleRoomsList;
    public GameObject _roomInventory;
    public GameObject _roomStorePanel;
    public GameObject _roomStoreContentObj;
    public Sprite _emptyRoomSprite;
    public GameObject _emptyRoomClicked;
    public string temp_Ship_load = string.Empty;

    private string[] defaultRoomCodes = new string[] { "o16", "o104" };
    private Hashtable json = new Hashtable();
    public List<GameObject> _previousRoomsList = new List<GameObject>();
    public List<GameObject> _inventoryRoomsList = new List<GameObject>();
    public Dictionary<string, string> inventoryRoomsList = new Dictionary<string, string>();
    public bool _placeRoomsManually = true;
    public List<DataEntity> RoomData = new List<DataEntity>();
    public List<string> previousShipPlaceRoomsCodes = new List<string>();
    public bool _zoomOnRoom;
    public GameObject _tileToZoom;
    float zoomSpeed = 15.0f;
    /// <summary>
    /// Target camera size for the current zoom, rewritten each frame by ZoomOnRoom or
    /// setXandYValues.
    /// </summary>
    public float orthoSize = 1.0f;
    /// <summary>
    /// Camera size and position saved when a zoom starts; the backToNormalPos branch of ZoomOnRoom
    /// returns the camera to these.
    /// </summary>
    public float prevOrthoSize;
    public Vector3 prevTilePos;
    public bool backToNormalPos = false;
    /// <summary>
    /// Keys are sprite names; Awake adds each sprite twice, under its name and under its name plus
    /// "_Store".
    /// </summary>
    public Dictionary<string, Sprite> roomImagesDict;
    public OfficerInFriendShipManager shipOfficerManager;
    public GameObject _canvas;
    GameObject _CrewObj;
    public Sprite[] sprites;
    public UIManager _uiManager;
    public List<RoomDataStruct> storeRoomsDataList;
    public Image friendIcon;
    public Text friendName;
    public GameObject roomOptionsPanel;
    FriendRoomStateMachine prevRSM;
    /// <summary>
    /// Lazily finds the component on the scene object named "FriendShipViewSceneObject" on first
    /// call and caches it; if that object is absent, GameObject.Find returns null and the
    /// GetComponent call throws.
    /// </summary>
    public static FriendShipView Instance()
    {
        if (instance == null)
        {
            instance = GameObject.Find("FriendShipViewSceneObject").GetComponent<FriendShipView>();
        }
        return instance;
    }
    /// <summary>
    /// Dictionary.Add throws on a repeated key, so two sprites with the same name in the tileset
    /// would stop Awake.
    /// </summary>
    void Awake()
    {
        roomImagesDict = new Dictionary<string, Sprite>();
        Sprite[] sprites = ResourceDatabase.Instance().GetSpriteArray("Dynamic_Tileset_1");
        for (int _i = 0; _i < sprites.Length; _i++)
        {
            roomImagesDict.Add(sprites[_i].name, sprites[_i]);
        }
        Sprite[] sprites2 = ResourceDatabase.Instance().GetSpriteArray("Dynamic_Tileset_1");
        for (int _i = 0; _i < sprites2.Length; _i++)
        {
            roomImagesDict.Add(sprites2[_i].name+"_Store", sprites2[_i]);
        }
    }
    /// <summary>
    /// Hides the middle info box, bottom panel and social button, leaves only the settings and
    /// abort side buttons active and locks the avatar button, so the HUD only offers what a visitor
    /// may do; SetFriendData then shows the friend's name and picture.
    /// </summary>
    void OnEnable()
    {
        Hud hud = Hud.Instance();
        GameObject[] goArray = new GameObject[] {hud.go_HUDInfoBoxMiddlePanel,hud.go_HUDBottomPanel,hud.go_SocialButton};
        hud.EnableOrDisableGameobjects(goArray, false);
        hud.go_SideButtonPanel.EnableButtons(new GameObject[] { Hud.Instance().go_SideButtonPanel.settingButtonObject, Hud.Instance().go_SideButtonPanel.abortButtonObject});
        hud.go_SideButtonPanel.StartPlayingAnimation();
        hud._avatarButton.interactable = false;
        SetFriendData();
    }
    
    void Start()
    {
        // Each visit starts with three actions; the HUD shows the count before any room is loaded.
        actionRemaining = totalActionAllowed = 3;
        Hud.Instance().ShowFriendActionText(actionRemaining, totalActionAllowed, true);
        Instance().isShipLoaded = false;
        MainDriver.Instance().enableLoading(true, true,false);
        // With no saved flag ship code the default ship code from Const is loaded; otherwise the
        // player's saved flag ship code is used.
        if (SessionShipSavedData.Instance().currentFlagShipCode == string.Empty)
        {
            createShip(Const.SHIP_CODE_o116);
        }
        else //Load saved ship
        {
            createShip(SessionShipSavedData.Instance().currentFlagShipCode);
        }
        // The first sprite of the tileset stands for an empty room.
        sprites = ResourceDatabase.Instance().GetSpriteArray("Dynamic_Tileset_1");
        _emptyRoomSprite = sprites[0];
        _canvas = GameObject.Find("Canvas");
        int depth = MVController.Instance().getMasterValueBasedOnKey("MainCameraUniverseSVDepth");
        cameraUniverse.depth = depth;
        // Existing listeners are removed first so the abort button runs only this handler in this
        // view: save the friend session, play the close sound, then leave.
        Hud.Instance().go_SideButtonPanel.abortButtonObject.GetComponent<Button>().onClick.RemoveAllListeners();
        Hud.Instance().go_SideButtonPanel.abortButtonObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            FriendSessionManager.Instance().SaveFriendSessionOnFriendShipViewQuit();
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
            GoToShipView();           
        });
        // The launch music plays once, only when both preferences are 1, and the flag is then
        // cleared so later visits skip it.
        if (PlayerPrefs.GetInt("LAUNCHMUSIC") == 1 && PlayerPrefs.GetInt("Music") == 1)
        {
            PlayerPrefs.SetInt("LAUNCHMUSIC", 0);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.LAUNCH_MUSIC);
        }
    }
    /// <summary>
    /// Restores every saved room of the current ship whose isInShip is set, then ends loading and
    /// sets up officers and the HUD; with no saved rooms only the second part runs.
    /// </summary>
    public void PlaceRoom()
    {
        if (SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip != null && SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip.Count > 0)
        {
            foreach (string key in SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip.Keys)
            {
                RoomSessionData _roomData = SessionRoomSavedData.Instance().getRoomSavedData(key);
                if (_roomData.isInShip)
                {
                    // The saved row and column pick the grid cell, and the saved data is copied
                    // onto that cell's state machine before its code is looked up.
                    GameObject room = FriendShip.Instance().getRoomObjectUsingRowAndCol(_roomData._row, _roomData._col);
                    FriendRoomStateMachine rsm = room.GetComponent<FriendRoomStateMachine>();
                    SessionRoomSavedData.Instance().SetRoomDataToStateMachine(rsm, _roomData);
                    RoomDataStruct data = Utility.getRoomData(rsm.code);
                    if (rsm.isMultipleRoom == true)
                    {
                        // isFromSession true skips the emptiness test, since the cell was just
                        // given saved room data; on success multipleRoomsList holds every cell of
                        // the footprint.
                        if (CheckForMultipleRoomAvailableToPlace(rsm.multiRoomHeight, rsm.multiRoomWidth, rsm.gameObject, true))
                        {
                            for (int i = 0; i < multipleRoomsList.Count; i++)
                            {
                                string _parentRowCol = rsm._row + "," + rsm._col;
                                // Every cell is given the anchor's "row,col" as its parent
                                // string.
                                multipleRoomsList[i].imageIndex = i;
                                multipleRoomsList[i].setMultiRoomParentRowCol(_parentRowCol);
                                multipleRoomsList[i].isMultipleRoom = true;
                                multipleRoomsList[i].multiRoomHeight = _roomData.multiRoomHeight;
                                multipleRoomsList[i].multiRoomWidth = _roomData.multiRoomWidth;
                                FriendShip.Instance().placeMultipleRoom(multipleRoomsList[i].gameObject, data, _roomData, true);
                            }
                        }
                    }
                    else
                    {
                        // A single-cell room goes through the same placement call with just its
                        // own cell.
                        FriendShip.Instance().placeMultipleRoom(room, data, _roomData, true);
                    }
                }
            }
        }
        MainDriver.Instance().enableLoading(false,true,false);
        // Loading time is end minus start as kept by STGameManager, reported with the scene-switch
        // label.
        int loadingTime = STGameManager.Instance().loadingEndTime - STGameManager.Instance().loadingStartTime;
        STGameManager.Instance().TriggerLoadingEndEvent(loadingTime, "Scene Switch to FriendShipView");

        // The officer manager is added as a component at runtime, so it exists only after rooms
        // are placed.
        Instance().shipOfficerManager = Instance().gameObject.AddComponent<OfficerInFriendShipManager>();
        Instance().shipOfficerManager.initOfficers();
        Hud.Instance().enableCommonHudCanvas(true);
        Hud.Instance().initValues();
        Hud.Instance().UpdateHUDData();
        // Invoke calls the method by name after one second, so renaming AssignCharactersToRooms
        // would silently stop the call.
        Invoke("AssignCharactersToRooms", 1.0f);
    }
    void InitObjects()
    {
        _uiManager = GameObject.Find("UIManager").GetComponent<UIManager>();
    }
    /// <summary>
    /// Marks the ship loaded, saves the code as the current flag ship, and passes the ship data,
    /// code and first-time flag to the map asset downloader in a dictionary keyed by MainDriver's
    /// map data keys.
    /// </summary>
    void createShip(string shipToCreate, bool isFirstTime = true)
    {
        Instance().isShipLoaded = true;
        SessionShipSavedData.Instance().currentFlagShipCode = shipToCreate;
        SessionShipSavedData.Instance().saveCurrentFlagShipCode();
        ShipSessionData _shipData = SessionShipSavedData.Instance().getShipData(shipToCreate);

        Dictionary<int, System.Object> _hashTable = new Dictionary<int, System.Object>();
        _hashTable.Add((int)MainDriver.FRIEND_STATIC_MAP_DATA_KEYS._DATA, _shipData);
        _hashTable.Add((int)MainDriver.FRIEND_STATIC_MAP_DATA_KEYS._SHIP_TO_CREATE, shipToCreate);
        _hashTable.Add((int)MainDriver.FRIEND_STATIC_MAP_DATA_KEYS._IS_FIRST_TIME, isFirstTime);
        MainDriver.Instance().friendShipMapAssetDownloader.LoadAssetBundle(_hashTable, null);
    }    
    /// <summary>
    /// Destroys the whole ship object found through FriendShip.Instance().
    /// </summary>
    public void unloadShip()
    {
        Transform _tempTransform = FriendShip.Instance().transform;
        Destroy(_tempTransform.gameObject);
    }

    /// <summary>
    /// Tears down the ship, the characters' parent object and the officer manager component on this
    /// object.
    /// </summary>
    public void destroyShip()
    {
        unloadShip();
        if (FriendShip.Instance().gameObject != null)
        {
            Destroy(FriendShip.Instance().gameObject, 0.3f);
        }
        UnityEngine.Object.Destroy(SVPlayerManager.Instance().charactersParent);
        Destroy(this.gameObject.GetComponent<OfficerInShipManager>());
    }


    /// <summary>
    /// Calls ChangeLevelText by name after 2.5 seconds.
    /// </summary>
    public void CallInvokeForChangeLevelText()
    {
        Invoke("ChangeLevelText", 2.5f);
    }
    void SetRoomCount(Text _textCount,int _count)
    {
        _count = 10;
        _textCount.text = _count.ToString();

    }

    // Update is called once per frame
    void Update()
    {
        ZoomOnRoom();
    }
    public float xOffset = 0.0f;
    public float yOffset = 0.0f;
    /// <summary>
    /// Chooses camera offsets and size by room footprint: xOffset is half the width (2 wide gives
    /// 1.0, 3 wide gives 1.5) except the sick bay's 1.4, and size grows with the longer side. A
    /// footprint not listed here keeps whatever values were set before.
    /// </summary>
    void setXandYValues(FriendRoomStateMachine rsm)
    {
        int h = rsm.multiRoomHeight;
        int w = rsm.multiRoomWidth;
        // Static 2x2 rooms zoom a little closer, 1.75 instead of 2.0.
        if(h == 2 && w == 2)
        {
            xOffset = 1.0f;
            yOffset = 0.0f;
            orthoSize = 2.0f;
            if (rsm._isRoomStatic)
            {
                orthoSize = 1.75f;
            }
        }
        if (h == 2 && w == 1)
        {
            xOffset = 0.5f;
            yOffset = 0.0f;
            orthoSize = 2.0f;
        }
        if (h == 1 && w == 2)
        {
            xOffset = 1.0f;
            yOffset = 0.4f;
            if(rsm.GetRoomType() == RoomType.SickBayRoom)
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
                orthoSize = 2.0f;

            }
        }
        if (h == 1 && w == 3)
        {
            xOffset = 1.5f;
            yOffset = 0.4f;
            orthoSize = 3.0f;
        }
        if (h == 3 && w == 1)
        {
            xOffset = 0.5f;
            yOffset = 0.4f;
            orthoSize = 3.0f;
        }
    }
    bool shouldShowOfficerListOnZoomComplete = false;

    /// <summary>
    /// While _zoomOnRoom is set, eases camera size and position toward the chosen room at zoomSpeed
    /// units per second; while backToNormalPos is set, eases them back to the values saved when the
    /// zoom began.
    /// </summary>
    void ZoomOnRoom()
    {
        if (_zoomOnRoom)
        {
            if (_tileToZoom.GetComponent<FriendRoomStateMachine>().isMultipleRoom == true)
            {
                setXandYValues(_tileToZoom.GetComponent<FriendRoomStateMachine>());
            }
            else
            {
                // A single tile uses a half-tile x offset, 0.4 up and size 1.
                xOffset = 0.5f;
                yOffset = 0.4f;
                orthoSize = 1.0f;
            }
            Vector3 tilePos = _tileToZoom.transform.position;
            // z is fixed at -5 so the camera stays in front of the tiles.
            Vector3 myPos = new Vector3(tilePos.x + xOffset, tilePos.y + yOffset, -5);
            Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, orthoSize, Time.deltaTime * zoomSpeed);
            Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, myPos, Time.deltaTime * zoomSpeed);
            // MoveTowards lands exactly on its target, so the distance reaches 0 and the zoom ends
            // once the size also matches.
            if (Vector3.Distance(Camera.main.transform.position, myPos) <= 0.0f && Mathf.Approximately(Camera.main.orthographicSize, orthoSize))
            {
                _zoomOnRoom = false;
                FriendRoomStateMachine rsm = _tileToZoom.GetComponent<FriendRoomStateMachine>();
                // Set only by SetTileToZoomForOfficerServiceRoom for the sick bay, and cleared
                // here so the button is shown once per zoom.
                if (shouldShowOfficerListOnZoomComplete)
                {
                    shouldShowOfficerListOnZoomComplete = false;
                    rsm.ShowSpeedUpButtoninSickBayRoom(true);
                }
            }
        }
        else if (backToNormalPos)
        {
            Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, prevOrthoSize, (Time.deltaTime) * zoomSpeed);
            Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, prevTilePos, Time.deltaTime * zoomSpeed);
            if (Vector3.Distance(Camera.main.transform.position, prevTilePos) <= 0)
            {
                // The reset ends only once the size has also reached the saved size.
                if(Mathf.Approximately(Camera.main.orthographicSize, prevOrthoSize))
                {
                    // At the end of the return the sick bay's speed-up button is hidden and the
                    // zoom target cleared, so a later zoom needs a new setTileToZoom call.
                    backToNormalPos = false;
                    if (_tileToZoom != null)
                    {
                        if (_tileToZoom.GetComponent<FriendRoomStateMachine>() != null)
                        {
                            if (_tileToZoom.GetComponent<FriendRoomStateMachine>().GetRoomType() == RoomType.SickBayRoom)
                            {
                                _tileToZoom.GetComponent<FriendRoomStateMachine>().ShowSpeedUpButtoninSickBayRoom(false);
                            }
                        }
                    }
                    _tileToZoom = null;
                }
            }
        }
    }
    /// <summary>
    /// Sets interactable on the Button of each object; a null or empty array does nothing, and
    /// every object must carry a Button.
    /// </summary>
    public void EnableOrDisableGameObjects(GameObject[] _gameobjectsArray,bool enable)
    {
        if (_gameobjectsArray != null && _gameobjectsArray.Length > 0)
        {
            for (int i = 0; i < _gameobjectsArray.Length; i++)
            {
                _gameobjectsArray[i].GetComponent<Button>().interactable = enable;
            }
        }
    }
    /// <summary>
    /// Maps a store room's type and resource strings to a RoomType by exact, case-sensitive match.
    /// Anything unmatched, including a farm, storage or boost with a resource other than Command,
    /// Research or Power, gives EmptyRoom. For example "Boost" with "Research" gives
    /// BoostResearchRoom.
    /// </summary>
    public RoomType GetStoreRoomType(string roomType, string resourceType)
    {
        RoomType _roomType = RoomType.EmptyRoom;
        switch (roomType)
        {
            case "Resource Farm":
                if (resourceType == "Command")
                    _roomType = RoomType.CommandGenRoom;
                else if (resourceType == "Research")
                    _roomType = RoomType.ResearchGenRoom;
                else if (resourceType == "Power")
                    _roomType = RoomType.PowerGenRoom;
                break;
            case "Resource Storage":
                if (resourceType == "Command")
                    _roomType = RoomType.BinCommandRoom;
                else if (resourceType == "Research")
                    _roomType = RoomType.BinResearchRoom;
                else if (resourceType == "Power")
                    _roomType = RoomType.BinPowerRoom;
                break;
            case "Crew Room":
                    _roomType = RoomType.CrewRoom;
                break;
            case "Training":
                    _roomType = RoomType.Training;
                break;
            case "Train Command":
                _roomType = RoomType.TrainingCombat;
                break;
            case "Train Engineerin":
                _roomType = RoomType.TrainingEngineering;
                break;
            case "Training Science":
                _roomType = RoomType.TrainingScience;
                break;
            case "Training Diploma":
                _roomType = RoomType.TrainingDioplomacy;
                break;
            case "Probe Generator":
                _roomType = RoomType.ProbeRoom;
                break;
            case "Boost":
                if (resourceType == "Command")
                    _roomType = RoomType.BoostCommandRoom;
                else if (resourceType == "Research")
                    _roomType = RoomType.BoostResearchRoom;
                else if (resourceType == "Power")
                    _roomType = RoomType.BoostPowerRoom;
                break;
            case "CaptainQuarter":
                _roomType = RoomType.UnlockRewardRoom;
                break;
        }
        return _roomType;
    }
    /// <summary>
    /// Only drops the object from the ship's placed list; the object itself is left in the scene.
    /// </summary>
    public void removeRoomFromShip(GameObject roomObj)
    {
        FriendShip.Instance().placedRoomsList.Remove(roomObj);
    }
    /// <summary>
    /// Starts a zoom toward tileObj and saves the current camera size and position as the point to
    /// return to; speed is in units per second.
    /// </summary>
    public void setTileToZoom(GameObject tileObj, float speed = 15.0f)
    {
        zoomSpeed = speed;
        _tileToZoom = tileObj;
        _zoomOnRoom = true;
        prevOrthoSize = Camera.main.orthographicSize;
        prevTilePos = Camera.main.transform.position;
    }
    public GameObject tileObjToMove;
    public bool roomIsMoving = false;
    /// <summary>
    /// Same start as setTileToZoom; for the sick bay it asks for the speed-up button when the zoom
    /// completes, otherwise it refreshes each officer entry's assign button at once.
    /// </summary>
    public void SetTileToZoomForOfficerServiceRoom(GameObject tileObj, float speed = 15.0f,bool isSickBay = false)
    {
        zoomSpeed = speed;
        _tileToZoom = tileObj;
        _zoomOnRoom = true;
        prevOrthoSize = Camera.main.orthographicSize;
        prevTilePos = Camera.main.transform.position;
        if(isSickBay)
        {
            shouldShowOfficerListOnZoomComplete = true;
        }
        else
        {
            for(int i = 0; i< RoomStore.Instance.officerStatsList.Count; i++)
            {
                RoomStore.Instance.officerStatsList[i].EnableOrDisableAssignButton();
            }
        }
    }
    /// <summary>
    /// Flags the view and the room as moving; for a multi-cell room every cell of the footprint is
    /// flagged, not only the one tapped, before the move panel is drawn.
    /// </summary>
    public void startRoomMove(GameObject selectedTile)
    {
        roomMove = true;
        roomIsMoving = true;
        FriendRoomStateMachine rsm = selectedTile.GetComponent<FriendRoomStateMachine>();
        tileObjToMove = selectedTile;
        rsm.bMoveRoom = true;
        if (rsm.isMultipleRoom == true)
        {
            List<FriendRoomStateMachine> rsmList = getRoomsContainedByMultipleRoom(rsm);
            for (int i = 0; i < rsmList.Count; i++)
            {
                rsmList[i].bMoveRoom = true;
            }
        }
        createRoomMovePanel(rsm.multiRoomHeight, rsm.multiRoomWidth, selectedTile);
    }
    GameObject roomMovePanel;
    /// <summary>
    /// parentObj must be a room with a FriendRoomStateMachine despite the null default. Any earlier
    /// panel is destroyed first so only one shows; the fill is translucent green (alpha 77 of 255),
    /// or opaque green for a damaged room.
    /// </summary>
    void createRoomMovePanel(int height = 1, int width = 1, GameObject parentObj = null)
    {
        FriendRoomStateMachine rsm = parentObj.GetComponent<FriendRoomStateMachine>();
        if (roomMovePanel != null)
        {
            Destroy(roomMovePanel);
        }
        Color32 color = new Color32(0, 182, 0, 77);
        if (rsm.GetRoomState() == FriendRoomState.Damaged)
        {
            color = Color.green;
        }
        roomMovePanel = rsm.createRoomAnimPrefab("MOVE", color, false);
        // The background and timer of the animation prefab are hidden so only the frame shows,
        // tinted yellow.
        GameObject _animBG = roomMovePanel.transform.Find("Canvas/Frame/BG").gameObject;
        _animBG.SetActive(false);
        GameObject _animTimer =  roomMovePanel.transform.Find("Canvas/Frame/Timer").gameObject;
        _animTimer.SetActive(false);
        Image _animImage =  roomMovePanel.transform.Find("Canvas/Frame").GetComponent<Image>();
        _animImage.color = Color.yellow;
    }

    /// <summary>
    /// Replaces any earlier drag ghost, detaching camera drag from it first, then loads a new ghost
    /// that the camera follows while dragged. roomObj must be a room despite the null default.
    /// </summary>
    public void createRoomTileToMove(GameObject roomObj = null)
    {
        GameObject _selectedTile = roomObj;
        if (tileToMove != null)
        {
            Camera.main.GetComponent<MoveCameraWithObject>().SetMoveCameraWithDrag(tileToMove, false);
            Destroy(tileToMove);
        }
        tileToMove = Instantiate(Resources.Load("Prefabs/ShipView/tileToMove")) as GameObject;
        Camera.main.GetComponent<MoveCameraWithObject>().SetMoveCameraWithDrag(tileToMove, true);
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The ghost is offset by half a tile in x and 0.375 in y from the pointer.
        tileToMove.transform.position = new Vector3(pos.x - 0.5f,pos.y - 0.375f, 0.0f);
        FriendRoomStateMachine rsm = roomObj.GetComponent<FriendRoomStateMachine>();
        if (rsm.isMultipleRoom == true)
        {
            List<FriendRoomStateMachine> rsmList = getRoomsContainedByMultipleRoom(rsm);
            int height = rsm.multiRoomHeight;
            int width = rsm.multiRoomWidth;
            int _count = 0;
            for (int i = 0; i < height; i++)
            {
                _count++;
                for (int j = 0; j < width; j++)
                { 
                    // The ghost prefab lays its children in rows of three, so cell (i, j) uses
                    // child j + 3i: in a 2x2 room, cell (1, 1) uses child 4. The sprite comes from
                    // entry i * width + j, matching the order getRoomsContainedByMultipleRoom
                    // builds.
                    Transform _transform = tileToMove.transform.GetChild(j + (i*3));
                    _transform.gameObject.SetActive(true);
                    _transform.GetComponent<SpriteRenderer>().sprite = rsmList[(i * width + j)].gameObject.GetComponent<SpriteRenderer>().sprite;

                }
            }
        }
        else
        {
            // A single room copies its sprite onto the child named "tile_0".
            Transform _transform = tileToMove.transform.Find("tile_0");
            _transform.GetComponent<SpriteRenderer>().sprite = roomObj.GetComponent<SpriteRenderer>().sprite;
        }
    }
    /// <summary>
    /// Switches the room's state machine to the state class for rs; Damaged, Move, Generate and
    /// Decay have no case here and leave the state unchanged.
    /// </summary>
    public void changeRoomState(FriendShipView.FriendRoomState rs, FriendRoomStateMachine rsm)
	{
		switch (rs)
		{
		case FriendShipView.FriendRoomState.Empty:
                rsm.ChangeState<FriendRoomStateEmpty>();
			break;
		case FriendShipView.FriendRoomState.Idle:
                rsm.ChangeState<FriendRoomStateIdle>();
			break;
		case FriendShipView.FriendRoomState.Construction:
                rsm.ChangeState<FriendRoomStateConstructing>();
			break;
		case FriendShipView.FriendRoomState.Assigned:
                rsm.ChangeState<FriendRoomStateAssisgned>();
			break;
		case FriendShipView.FriendRoomState.Collection:
                rsm.ChangeState<FriendRoomStateCollection>();
			break;
		case FriendShipView.FriendRoomState.Upgrade:
                rsm.ChangeState<FriendRoomStateUpgrade>();
			break;
        case FriendShipView.FriendRoomState.Training:
                rsm.ChangeState<FriendRoomStateTraining>();
			break;
        case FriendShipView.FriendRoomState.Repair:
                rsm.ChangeState<FriendRoomStateRepair>();
				break;
		}
	}
    /// <summary>
    /// Returns the anchor cell of a multi-cell room, or the room itself when it is single or is the
    /// anchor. The parent string must be "row,col" or parsing throws. The six static room types are
    /// looked up among static rooms, every other type among regular rooms.
    /// </summary>
    public GameObject getParentRoom(GameObject roomObj)
    {
        GameObject _parentRoom = roomObj;
        FriendRoomStateMachine rsm = roomObj.GetComponent<FriendRoomStateMachine>();
        if (rsm.isMultipleRoom == true)
        {
            string[] _multiRoomParentRowCol = rsm.getMultiRoomParentRowCol().Split(',');
            int _tempRow = int.Parse(_multiRoomParentRowCol[0]);
            int _tempCol = int.Parse(_multiRoomParentRowCol[1]);
            if (rsm._row == _tempRow && rsm._col == _tempCol)
            {
                return _parentRoom;
            }
            else
            {
                if (rsm.roomType == RoomType.BridgeRoom || rsm.roomType == RoomType.ConferenceRoom || rsm.roomType == RoomType.EngineeringRoom ||
                    rsm.roomType == RoomType.ShuttleBay || rsm.roomType == RoomType.SickBayRoom || rsm.roomType == RoomType.TransporterRoom)
                {
                    _parentRoom = FriendShip.Instance().getStaticRoomObjectUsingRowAndCol(_tempRow, _tempCol);
                }
                else
                {
                    _parentRoom = FriendShip.Instance().getRoomObjectUsingRowAndCol(_tempRow, _tempCol);
                }
            }
        }
        return _parentRoom;
    }
    /// <summary>
    /// Builds the list of every cell of a multi-cell room from its anchor and size, in the order
    /// the loops visit them. For an anchor at (3, 5) sized 2x2 the grid lookups are (3,5), (4,5),
    /// (3,6), (4,6), since the row grows with j and the column with i.
    /// </summary>
    public List<FriendRoomStateMachine> getRoomsContainedByMultipleRoom(FriendRoomStateMachine rsm)
    {
        List<FriendRoomStateMachine> _allContainedRooms = new List<FriendRoomStateMachine>();
        GameObject _parentRooms = getParentRoom(rsm.gameObject);
        rsm = _parentRooms.GetComponent<FriendRoomStateMachine>();
        string[] _multiRoomParentRowCol = rsm.getMultiRoomParentRowCol().Split(',');
        int pRow = int.Parse(_multiRoomParentRowCol[0]);
        int pCol = int.Parse(_multiRoomParentRowCol[1]);
        GameObject _parentReference;
        // The anchor is resolved a second time from its own parent string; for an anchor whose
        // string names itself this is just the anchor.
        if (rsm._row == pRow && rsm._col == pCol)
        {
            _parentReference = rsm.gameObject;
        }
        else
        {
            if (rsm._isRoomStatic)
            {
                _parentReference = FriendShip.Instance().getStaticRoomObjectUsingRowAndCol(pRow, pCol);
            }
            else
            {
                _parentReference = FriendShip.Instance().getRoomObjectUsingRowAndCol(pRow, pCol);
            }
        }
        FriendRoomStateMachine _roomStateMachine = _parentReference.GetComponent<FriendRoomStateMachine>();
        pRow = _roomStateMachine._row;
        pCol = _roomStateMachine._col;
        int h = _roomStateMachine.multiRoomHeight;
        int w = _roomStateMachine.multiRoomWidth;
        FriendRoomStateMachine rsmParent = null;
        for (int i = 0; i < h; i++)
        {
            for (int j = 0; j < w; j++)
            {
                // Static anchors use the static room lookup for every cell, regular ones the
                // regular lookup.
                if (_roomStateMachine._isRoomStatic)
                {
                    rsmParent = FriendShip.Instance().getStaticRoomObjectUsingRowAndCol(pRow + j, pCol + i).GetComponent<FriendRoomStateMachine>();
                }
                else
                {
                    rsmParent = FriendShip.Instance().getRoomObjectUsingRowAndCol(pRow + j, pCol + i).GetComponent<FriendRoomStateMachine>();
                }
                _allContainedRooms.Add(rsmParent);
            }
        }
        return _allContainedRooms;
    }
    /// <summary>
    /// Walks the footprint from roomObject: east along each row, and south from the start of the
    /// row (rsmDummy) to begin the next. For a 2x2 from A this visits A, its east neighbour B, A's
    /// south neighbour C, then C's east neighbour D, filling multipleRoomsList with A, B, C, D.
    /// </summary>
    public bool canPlaceRoom(int height, int width, GameObject roomObject, bool isFromSession = false)
    {
        FriendRoomStateMachine rsmAdjacent = roomObject.GetComponent<FriendRoomStateMachine>();
        FriendRoomStateMachine rsm = rsmAdjacent;
        FriendRoomStateMachine rsmDummy = rsmAdjacent;
        Const.DIRECTIONS dir = Const.DIRECTIONS.CENTER;
        multipleRoomsList = new List<FriendRoomStateMachine>();
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Outside session loading every cell must exist and be an EmptyRoom.
                if (!isFromSession)
                {
                    if (rsm == null || rsm.GetRoomType() != RoomType.EmptyRoom)
                        return false;
                }
                multipleRoomsList.Add(rsm);
                if (j < width - 1)
                {
                    dir = Const.DIRECTIONS.EAST;
                    PathNode temp = FriendShip.Instance().getAdjacentNode(rsm.GetComponent<PathNode>(), dir);
                    // A missing neighbour, or one without a room state machine, means the
                    // footprint leaves the grid; the list is cleared and set to null.
                    if (temp == null || temp.gameObject.GetComponent<FriendRoomStateMachine>() == null)
                    {
                        multipleRoomsList.Clear();
                        multipleRoomsList = null;
                        return false;
                    }
                    rsm = temp.gameObject.GetComponent<FriendRoomStateMachine>();
                }
            }
            if (i < height - 1)
            {
                dir = Const.DIRECTIONS.SOUTH;
                PathNode temp = FriendShip.Instance().getAdjacentNode(rsmDummy.GetComponent<PathNode>(), dir);
                if (temp == null || temp.gameObject.GetComponent<FriendRoomStateMachine>() == null)
                {
                    multipleRoomsList.Clear();
                    multipleRoomsList = null;
                    return false;
                }
                rsm = temp.gameObject.GetComponent<FriendRoomStateMachine>();
                rsmDummy = rsm;
            }
        }
        return true;
    }
    /// <summary>
    /// Tries each candidate anchor from getListOfRoomsToCheckMultipleRoomPlacement and stops at the
    /// first that fits, leaving multipleRoomsList filled for that anchor.
    /// </summary>
    public bool CheckForMultipleRoomAvailableToPlace(int height,int width,GameObject roomObject, bool isFromSession = false)
    {
        bool isAvailable = false;
        List<FriendRoomStateMachine> rsmList = getListOfRoomsToCheckMultipleRoomPlacement(height, width, roomObject);
        for (int i = 0; i < rsmList.Count; i++)
        {
            if (canPlaceRoom(height, width, rsmList[i].gameObject, isFromSession))
            {
                isAvailable = true;
                break;
            }
        }
        // The returned list is the same object as the rsmList field, so clearing it here empties
        // that field too.
        rsmList.Clear();
        rsmList = null;
        return isAvailable;
    }
    List<FriendRoomStateMachine> rsmList;
    /// <summary>
    /// Appends the neighbour in dir to the rsmList field when it exists and has a room state
    /// machine; otherwise adds nothing.
    /// </summary>
    public void addRoomToList(Const.DIRECTIONS dir, FriendRoomStateMachine rsm)
    {
        FriendRoomStateMachine _temp4 = null;
        PathNode _tempPath4 = FriendShip.Instance().getAdjacentNode(rsm.GetComponent<PathNode>(), dir);
        if (_tempPath4 != null && _tempPath4.gameObject.GetComponent<FriendRoomStateMachine>() != null)
        {
            _temp4 = _tempPath4.gameObject.GetComponent<FriendRoomStateMachine>();
            rsmList.Add(_temp4);
        }
    }
    //Add rooms adjacent to the room passed on with specific height and width to check for multi room placement 
    public List<FriendRoomStateMachine> getListOfRoomsToCheckMultipleRoomPlacement(int height, int width, GameObject roomObj)
    {
        // Candidates start with the tapped room. Since canPlaceRoom grows east and south,
        // neighbours one step north or west let the footprint cover the tapped cell from another
        // corner; sizes not listed get only the tapped room.
        rsmList = new List<FriendRoomStateMachine>();
        FriendRoomStateMachine rsm = roomObj.GetComponent<FriendRoomStateMachine>();
        rsmList.Add(rsm);
        if ((width == 1 && height == 2) || (width == 1 && height == 3))
        {
            addRoomToList(Const.DIRECTIONS.SOUTH, rsm);
            addRoomToList(Const.DIRECTIONS.NORTH, rsm);
        }
        else if ((width == 2 && height == 1) || (width == 3 && height == 1))
        {
            addRoomToList(Const.DIRECTIONS.EAST, rsm);
            addRoomToList(Const.DIRECTIONS.WEST, rsm);
        }
        else if (width == 2 && height == 2)
        {
            addRoomToList(Const.DIRECTIONS.WEST, rsm);
            addRoomToList(Const.DIRECTIONS.NORTH, rsm);
            addRoomToList(Const.DIRECTIONS.NORTHWEST, rsm);
        }    
        return rsmList;
    }
    /// <summary>
    /// The same east-then-south walk as canPlaceRoom, but it always requires empty cells and
    /// records nothing.
    /// </summary>
    public bool checkCanPlace(int height, int width, GameObject roomObject)
    {

        FriendRoomStateMachine rsmAdjacent = roomObject.GetComponent<FriendRoomStateMachine>();
        FriendRoomStateMachine rsm = rsmAdjacent;
        FriendRoomStateMachine rsmDummy = rsmAdjacent;
        Const.DIRECTIONS dir = Const.DIRECTIONS.CENTER;

        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {

                if (rsm == null || rsm.GetRoomType() != RoomType.EmptyRoom)
                    return false;
                if (j < width - 1)
                {
                    dir = Const.DIRECTIONS.EAST;
                    PathNode temp = FriendShip.Instance().getAdjacentNode(rsm.GetComponent<PathNode>(), dir);
                    if (temp == null || temp.gameObject.GetComponent<FriendRoomStateMachine>() == null)
                    {
                        return false;
                    }
                    rsm = temp.gameObject.GetComponent<FriendRoomStateMachine>();
                }
            }
            if (i < height - 1)
            {
                dir = Const.DIRECTIONS.SOUTH;
                PathNode temp = FriendShip.Instance().getAdjacentNode(rsmDummy.GetComponent<PathNode>(), dir);
                if (temp == null || temp.gameObject.GetComponent<FriendRoomStateMachine>() == null)
                { 
                    return false;
                }
                rsm = temp.gameObject.GetComponent<FriendRoomStateMachine>();
                rsmDummy = rsm;
            }
        }
        return true;
    }
    /// <summary>
    /// Returns the first room in the ship's room list whose footprint of h by w cells is fully
    /// empty, or null when none fits.
    /// </summary>
    public GameObject checkForRoomPlacement(int h, int w)
    {
        GameObject _roomToPlace = null;
        List<GameObject> _list = FriendShip.Instance()._roomsList;

        for (int _i = 0; _i < _list.Count; _i++)
        {
            GameObject _obj = _list[_i];
            if (checkCanPlace(h, w, _obj))
            {
                _roomToPlace = _obj;
                break;
            }
        }
        return _roomToPlace;
    }
    /// <summary>
    /// Tints every object tagged "blackOut" with color. Given a room, its transparent overlay
    /// (every cell of a multi-cell room) is made clear and the ship's Default sprite dimmed to grey
    /// 70, so that room stands out; without one the Default sprite goes back to white.
    /// </summary>
    public void BlackoutShip(Color color, FriendRoomStateMachine rsm = null)
    {
        GameObject ship = FriendShip.Instance().gameObject;
        GameObject[] _gameObjectString = GameObject.FindGameObjectsWithTag("blackOut");
        for (int i = 0; i < _gameObjectString.Length; i++)
        {
            _gameObjectString[i].GetComponent<SpriteRenderer>().color = color;
        }
        if (rsm != null)
        {
            if (rsm.isMultipleRoom == true)
            {

                List<FriendRoomStateMachine> rsmList = getRoomsContainedByMultipleRoom(rsm);
                for (int i = 0; i < rsmList.Count; i++)
                {
                    rsmList[i].transform.Find("RoomTransparentImage").GetComponent<SpriteRenderer>().color = Color.clear;
                }
            }
            else
            {
                rsm.transform.Find("RoomTransparentImage").GetComponent<SpriteRenderer>().color = Color.clear;
            }
            ship.transform.GetChild(0).Find("Default").GetComponent<SpriteRenderer>().color = new Color32(70, 70, 70, 255);
        }
        else
        {
            ship.transform.GetChild(0).Find("Default").GetComponent<SpriteRenderer>().color = Color.white;
        }
    }
    /// <summary>
    /// Linear search of the static room anchors; returns the first of the given type, or null.
    /// </summary>
    public GameObject GetStaticRoomWithType(RoomType type)
    {
        for (int i = 0; i < FriendShip.Instance()._staticRoomParentList.Count; i++)
        {
            if (FriendShip.Instance()._staticRoomParentList[i].GetComponent<FriendRoomStateMachine>().roomType == type)
            {
                return FriendShip.Instance()._staticRoomParentList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Leaves the friend's ship: unloads the map, officer and room asset bundles, loads the
    /// previous scene, turns the HUD panels back on, reloads session data and reinitialises the HUD
    /// after 5 seconds.
    /// </summary>
    public void GoToShipView()
    { 
        MainDriver.Instance().friendShipMapAssetDownloader.UnloadAssetBundle();
        MainDriver.Instance().officerAssetDownloader.UnloadAssetBundle();
        MainDriver.Instance().roomAssetDownloader.UnloadAssetBundle();
        Hud hud = Hud.Instance();
        MainDriver.Instance().setLoadingHint(2);
        MainDriver.Instance().LoadSceneByName(hud.preveousScene);
        GameObject[] goArray = new GameObject[] { hud.go_HUDInfoBox, hud.go_HUDBottomPanel, hud.go_HUDInfoBoxMiddlePanel, hud.go_ResourcePanel, hud.go_SocialButton };
        hud.EnableOrDisableGameobjects(goArray, true);
        hud._avatarButton.interactable = true;
        SessionCommon.Instance().LoadDataToHashtable(true);
        hud.InitvaluesInDelay(5.0f);
    }
    /// <summary>
    /// Shows the friend's name and picture in the HUD and removes the avatar button's listeners so
    /// tapping it does nothing here.
    /// </summary>
    public void SetFriendData()
    {
        ProfileInfo _friendInfo = Hud.Instance().GetFacebookFriendInfo();
        Hud.Instance()._playerNameText.text = _friendInfo.name;
        Hud.Instance()._avatarImage.sprite = _friendInfo.profilePicture;
        Hud.Instance()._avatarButton.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// Called by name from PlaceRoom one second after placement; room colliders are enabled only
    /// after each placed room has its characters.
    /// </summary>
    private void AssignCharactersToRooms()
    {
        List<GameObject> placedRooms = FriendShip.Instance().placedRoomsList;
        for (int _i = 0; _i < placedRooms.Count;_i++)
        {
            FriendRoomStateMachine rsm = placedRooms[_i].GetComponent<FriendRoomStateMachine>();
            rsm.AssignCharacterToRoomWhenLoading();
        }
        FriendShip.Instance().EnableRoomColliders(true);
    }
    /// <summary>
    /// Only upgrading, repairing, generating, assigned and training rooms get their animations on
    /// load.
    /// </summary>
    void CreateRoomAnimationOnLoad(FriendRoomStateMachine rsm)
    {
        if (rsm.IsCurrentState<FriendRoomStateUpgrade>() ||
            rsm.IsCurrentState<FriendRoomStateRepair>() || rsm.IsCurrentState<FriendRoomStateGenerate>() || rsm.IsCurrentState<FriendRoomStateAssisgned>() || rsm.IsCurrentState<FriendRoomStateTraining>())
        {
            rsm.AddRoomAnimations();
        }
    }
    /// <summary>
    /// Each call with actions left uses one and updates the HUD, whatever the key; an unknown key
    /// still uses an action, and once none remain every call is ignored.
    /// </summary>
    public void TakeActionOnFriendShipView(string key, object value,GameObject collectible = null)
    {
        if (actionRemaining > 0)
        {
            --actionRemaining;
            Hud.Instance().ShowFriendActionText(actionRemaining, totalActionAllowed, true);
            switch (key)
            {
                case "ADVTIME":
                    AdvanceRoomTime((FriendRoomStateMachine)value);
                    break;
                case "COLLECT":
                    CollectResource((FriendRoomStateMachine)value, collectible);
                    break;
            }
        }
    }
    /// <summary>
    /// Moves an unfinished room timer on by 60 through updateTimer and adds 60 to advancedTime,
    /// then saves the room; a finished timer is left alone, though the action has already been
    /// counted.
    /// </summary>
    private void AdvanceRoomTime(FriendRoomStateMachine rsm)
    {
        if (!rsm._timer.isTimerCompleted)
        {
            rsm._timer.updateTimer(60);
            rsm.advancedTime += 60;
            SessionRoomSavedData.Instance().saveRoomData(rsm);
        }
    }
    /// <summary>
    /// The collectible must not be null: its position is where the resource icon starts its flight
    /// to the HUD.
    /// </summary>
    private void CollectResource(FriendRoomStateMachine rsm,GameObject collectible)
    {
        Hud.Instance().MoveResourceIconToHUD(rsm.GetRoomType(),collectible.transform.position);
    }
    /// <summary>
    /// COUNT follows the seven real values, so its value is the number of them.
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
        COUNT
    };
    /// <summary>
    /// None is -1 so that Engineering starts at 0.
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
}
