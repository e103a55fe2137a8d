/*
 * Builds and queries the tile grid of a ship view. LoadShip turns the children of a ship's Rooms
 * and StaticRooms nodes into tiles that carry PathNode, FriendRoomStateMachine and BoxCollider2D
 * components. It places the camera and layers from the ship's data record and links neighbouring
 * tiles. Each tile gets a grid index of row * MAX_COL + col, which getNode and getRSM use to find
 * neighbours. Saved rooms are placed largest first, and a multi-tile room shares one parent
 * "row,col" key across its tiles. The other methods count rooms, add boost bonuses from adjacent
 * rooms and share resources among storage rooms, all over the lists LoadShip fills, so LoadShip
 * runs first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the ship's root object. LoadShip searches its children by path, so the ship map named by
/// the code plus "_xml" must be a direct child, the first child must hold MapLimits, and a
/// TiledMapComponent must be on this same object.
/// </summary>
public class FriendShip : MonoBehaviour
{
    private string _shipName;
    private string _shipDesc;
    private int _NoOfRooms;

    public GameObject _roomToMove;
    /// <summary>
    /// Placeable tiles taken from the Rooms node by LoadShip; most lookup and count methods below
    /// search only this list.
    /// </summary>
    public List<GameObject> _roomsList = new List<GameObject>();
    /// <summary>
    /// Tiles from the StaticRooms node, lifts included; getNode and getRSM search it after
    /// _roomsList, so an index found in both lists resolves to the _roomsList tile.
    /// </summary>
    public List<GameObject> _staticRoomsList = new List<GameObject>();
    /// <summary>
    /// Tiles that have received a room through either placeMultipleRoom overload; both overloads
    /// check Contains first, so each tile appears once.
    /// </summary>
    public List<GameObject> placedRoomsList = new List<GameObject>();
    /// <summary>
    /// Parent tiles of static multi-tile rooms, collected by checkRoom and checkRoom2x2 while links
    /// are built; UpdateStaticRoomHotspots walks this list to load each room's hotspot values.
    /// </summary>
    public List<GameObject> _staticRoomParentList = new List<GameObject>();
    /// <summary>
    /// Set in Awake and returned by Instance(); it is null until an object has woken, and the
    /// object that wakes last replaces it.
    /// </summary>
    private static FriendShip instance = null;
    /// <summary>
    /// One BoxCollider2D per tile, appended by LoadShip in the order the tiles are created.
    /// </summary>
    public List<BoxCollider2D> roomsBoxColliders = new List<BoxCollider2D>();
    /// <summary>
    /// Map bounds in world coordinates, read by LoadShip from the MapLimits markers; being static,
    /// they hold the values of the most recently loaded ship.
    /// </summary>
    public static float MIN_X;
    public static float MAX_X;
    public static float MIN_Y;
    public static float MAX_Y;
    /// <summary>
    /// Distance in world units between the two MapLimits corners, computed in LoadShip.
    /// </summary>
    public float orthoSize;

    private const float OFFSET_DOOR_ROOT_X = -0.065f;

    /// <summary>
    /// Column count used to turn (row, col) into a grid index. It is 7 until setMapSize replaces it
    /// with the tiled map's width. Indexes stay distinct only while every col lies in the range 0
    /// to MAX_COL - 1.
    /// </summary>
    private int MAX_COL = 7;

    public const string FG_LAYER_NAME = "Foreground";

    /// <summary>
    /// Number of Default background layers; LoadShip overwrites it from the ship data before using
    /// it as an array size and loop bound.
    /// </summary>
    public int shipBGCount = 1;
    /// <summary>
    /// False while setNodeConnection links tiles, and true once it has finished.
    /// </summary>
    public bool isNodeConnectionsSet = false;

    /// <summary>
    /// codeMulti and index carry the room code and session index from a multi-tile room's parent
    /// tile to the later placeMultipleRoom calls for that room's other tiles.
    /// </summary>
    private string codeMulti = string.Empty; //For Multi Room
    /// <summary>
    /// Counts saved rooms that placeRoomsDirectly could not fit and sent to inventory;
    /// placeRoomsFromSavedData shows its alert when this is above zero.
    /// </summary>
    private int roomsMovedToInventory = 0;
    /// <summary>
    /// Read and reset by ShowRoomMoveText, which acts only when this is above zero.
    /// </summary>
    private int roomsMovedToInventoryCount = 0;
    private int index;

    /// <summary>
    /// Percentage points that one connected boost room adds in calculatePercentage.
    /// </summary>
    private int MAX_TEMP_PERCENTAGE = 10;

    void Awake()
    {
        instance = this;
    }

    public static FriendShip Instance()
    {
        return instance;
    }
    /// <summary>
    /// Empties only the two tile lists; placedRoomsList, _staticRoomParentList and
    /// roomsBoxColliders keep their entries.
    /// </summary>
    public void clearListData() {
        _roomsList.Clear();
        _staticRoomsList.Clear();
    }

    /// <summary>
    /// Needs an X_UniTMX TiledMapComponent on this object. It must run before any grid index is
    /// computed, and LoadShip calls it before building tiles.
    /// </summary>
    public void setMapSize() {
        MAX_COL = GetComponent<X_UniTMX.TiledMapComponent>().TiledMap.Width;
    }

    /// <summary>
    /// Tags a static tile by its sprite's name, so the tag checks in LoadShip and
    /// setPropertiesForStaticRooms see it as a bridge, sickbay, engineering, conference or
    /// transporter room. A sprite name not listed leaves the tag unchanged, so any lift, shuttlebay
    /// or cargobay tag those checks look for must already be on the object.
    /// </summary>
    public void setStaticRoomData(GameObject staticRoomObj) {
        string str = staticRoomObj.GetComponent<SpriteRenderer>().sprite.name;
        switch (staticRoomObj.GetComponent<SpriteRenderer>().sprite.name) {
            case "3":
            case "4":
                staticRoomObj.tag = "sickbayroom";
                break;
            case "9":
            case "10":
            case "13":
            case "14":
                staticRoomObj.tag = "engineeringroom";
                break;
            case "1":
            case "2":
                staticRoomObj.tag = "bridgeroom";
                break;
            case "7":
            case "8":
                staticRoomObj.tag = "conferenceroom";
                break;
            case "5":
            case "6":
                staticRoomObj.tag = "transporterroom";
                break;
        }
    }
    /// <summary>
    /// Resets the player manager's crew index counter; LoadShip calls it first, so each ship load
    /// starts with the counter at zero.
    /// </summary>
    public void SetValuesForChangingShip() {
        SVPlayerManager.Instance().crewIndexes = 0;
    }

    /// <summary>
    /// Instantiates the placement indicator prefab under a tile, hides it, and returns its
    /// Canvas/Frame child, which LoadShip stores as the tile's roomplaceIndicator. SetParent with
    /// false keeps local values, so the position and scale set next are relative to the tile.
    /// </summary>
    private GameObject CreateRoomPlaceIndicator(GameObject parentObj)
    {
        GameObject _roomPlaceFrameImgObj = (GameObject)Instantiate(Resources.Load("Prefabs/ShipView/RoomPlaceIndicator")) as GameObject;
        _roomPlaceFrameImgObj.name = "RoomPlaceIndicator";
        _roomPlaceFrameImgObj.transform.SetParent(parentObj.transform, false);
        _roomPlaceFrameImgObj.transform.localPosition = new Vector3(0, 0.825f, 0.5f);
        _roomPlaceFrameImgObj.transform.localScale = Vector3.one;
        _roomPlaceFrameImgObj.SetActive(false);
        GameObject _returnObj = _roomPlaceFrameImgObj.transform.Find("Canvas/Frame").gameObject;
        return _returnObj;
    }
    /// <summary>
    /// Adds the transparent image prefab as a child of the tile and keeps the prefab's local
    /// transform; this method keeps no reference to it.
    /// </summary>
    private void CreateTransparentLayer(GameObject parentObj) {
        GameObject _roomPlaceFrameImgObj = (GameObject)Instantiate(Resources.Load("Prefabs/ShipView/RoomTransparentImage")) as GameObject;
        _roomPlaceFrameImgObj.name = "RoomTransparentImage";
        _roomPlaceFrameImgObj.transform.SetParent(parentObj.transform, false);
    }
    /// <summary>
    /// Builds the view for shipCode. The order of steps matters: the lists are cleared and MAX_COL
    /// is set before tiles are indexed, and every tile must be in the lists before
    /// setNodeConnection looks up neighbours. The first-load timers start only after the links are
    /// in place.
    /// </summary>
    public void LoadShip(string shipCode, bool isFirstTime = true)
    {
        string str = string.Empty;
        SetValuesForChangingShip();
        clearListData();
        Zoom _zoom = gameObject.AddComponent<Zoom>();
        setMapSize();
        ShipDataStruct _dataStruct = GameInfoController.Instance().GetShipsDataDict()[shipCode];
        shipBGCount = _dataStruct.shipbgcount;

        float x, y;
        // float.TryParse sets x or y to 0 when an entry does not parse, so a bad camera value puts
        // that axis at 0 instead of throwing.
        float.TryParse(_dataStruct.shipviewcampos[0].ToString(), out x);
        float.TryParse(_dataStruct.shipviewcampos[1].ToString(), out y);

        Transform _mapRooms = transform.Find(shipCode + "_xml" + "/Rooms").transform;
        Camera.main.transform.localPosition = new Vector3(x, y, -5);

        Transform _mapStaticRooms = transform.Find(shipCode + "_xml" + "/StaticRooms");
        // Moves static rooms to local z -3, a different depth from the Default layers, which are
        // placed at z 0 below.
        _mapStaticRooms.transform.localPosition = new Vector3(0, 0, -3f);

        // Layer i takes its offset from the pair defaultlayeroffsets[2i] and [2i+1]. With
        // shipBGCount 2, Default0 reads entries 0 and 1 and Default1 reads entries 2 and 3.
        Transform[] _defaultBgArr = new Transform[shipBGCount];
        for (int i = 0; i < shipBGCount; i++)
        {
            _defaultBgArr[i] = transform.Find(shipCode + "_xml" + "/Default" + i);
            float xPosOff, yPosOff;
            float.TryParse(_dataStruct.defaultlayeroffsets[i * 2].ToString(), out xPosOff);
            float.TryParse(_dataStruct.defaultlayeroffsets[(i * 2) + 1].ToString(), out yPosOff);
            _defaultBgArr[i].transform.localPosition = new Vector3(xPosOff, yPosOff, 0);
          

        }
        // Moves the foreground out of the ship map into FriendShipView's shellFGRoot, then sets
        // its position and uniform scale from the three foregroundlayerposandscale values, read as
        // x, y and scale.
        Transform _foreGround = transform.Find(shipCode + "_xml" + "/Foreground");
        _foreGround.SetParent(FriendShipView.Instance().shellFGRoot.transform);

        float fgXpos, fgYpos, fgScale;
        float.TryParse(_dataStruct.foregroundlayerposandscale[0].ToString(), out fgXpos);
        float.TryParse(_dataStruct.foregroundlayerposandscale[1].ToString(), out fgYpos);
        float.TryParse(_dataStruct.foregroundlayerposandscale[2].ToString(), out fgScale);
        _foreGround.transform.localPosition = new Vector3(fgXpos, fgYpos, 0);
        _foreGround.transform.localScale = new Vector3(fgScale,fgScale, 1f);
        

        SpriteRenderer[] _bgSprite = new SpriteRenderer[shipBGCount];
        for (int i = 0; i < shipBGCount; i++) {
            _bgSprite[i] = Instance().transform.Find(shipCode + "_xml" + "/Default"+i).GetComponent<SpriteRenderer>();

        }
        // Finds the same StaticRooms node as _mapStaticRooms again; the tile loop indexes its
        // children after the Rooms children.
        Transform mapRooms = transform.Find(shipCode + "_xml" + "/StaticRooms").transform;

        // One loop covers both nodes. With 5 Rooms children and 3 StaticRooms children, in_child 0
        // to 4 reads Rooms children 0 to 4 and in_child 5 to 7 reads StaticRooms children 0 to 2.
        int _childCount = _mapRooms.childCount + mapRooms.childCount;
        GameObject goMapLimits = transform.GetChild(0).Find("MapLimits").gameObject;

        // Child 1 supplies MIN_X and MAX_Y and child 0 supplies MAX_X and MIN_Y, so child 1 is
        // read as the top-left corner and child 0 as the bottom-right. Every marker's sprite is
        // turned off, and any further children are only hidden.
        for (int i = 0; i < goMapLimits.transform.childCount; i++) {
            goMapLimits.transform.GetChild(i).GetComponent<SpriteRenderer>().enabled = false;

            if (i == 1) {
                MIN_X = goMapLimits.transform.GetChild(i).transform.position.x;
                MAX_Y = goMapLimits.transform.GetChild(i).transform.position.y;
            } else if (i == 0) {
                MAX_X = goMapLimits.transform.GetChild(i).transform.position.x;
                MIN_Y = goMapLimits.transform.GetChild(i).transform.position.y;
            }
        }

        // Diagonal between the corners: for corners (-5, -3) and (5, 3) it is sqrt(10² + 6²),
        // about 11.66.
        orthoSize = Vector2.Distance(new Vector3(MIN_X, MIN_Y), new Vector3(MAX_X, MAX_Y));

        //Setting Max and Min Zoom Levels
        float maxSize = 0;
        float.TryParse(_dataStruct.minmaxzoomsize[0].ToString(), out maxSize);
        float minSize = 0;
        float.TryParse(_dataStruct.minmaxzoomsize[1].ToString(), out minSize);
        _zoom.SetZoomData((int)minSize, (int)maxSize, (int)minSize, shipBGCount);

        for (int in_child = 0; in_child < _childCount; in_child++)
        {
            FriendRoomStateMachine _RSM = new FriendRoomStateMachine();
            PathNode _PN = new PathNode();
            // A tile from the Rooms node starts as an EmptyRoom with a hidden placement indicator
            // and a transparent layer.
            if (in_child < _mapRooms.childCount) {
                _RSM = _mapRooms.GetChild(in_child).gameObject.AddComponent<FriendRoomStateMachine>();
                _PN = _mapRooms.GetChild(in_child).gameObject.AddComponent<PathNode>();
                roomsBoxColliders.Add(_mapRooms.GetChild(in_child).gameObject.AddComponent<BoxCollider2D>());
                _RSM.roomType = FriendShipView.RoomType.EmptyRoom;
                str = _mapRooms.GetChild(in_child).gameObject.name;
                _RSM.roomplaceIndicator = CreateRoomPlaceIndicator(_RSM.gameObject);
                CreateTransparentLayer(_RSM.gameObject);
            } else {
                // Tags the static tile from its sprite name first, so the tag tests that follow
                // see the result.
                _PN = mapRooms.GetChild(in_child - _mapRooms.childCount).gameObject.AddComponent<PathNode>();
                setStaticRoomData(_PN.gameObject);
                // A lift tile gets a PathNode and a collider but no state machine, indicator,
                // label or footprint.
                if (mapRooms.GetChild(in_child - _mapRooms.childCount).gameObject.tag != "lift") {
                    _RSM = mapRooms.GetChild(in_child - _mapRooms.childCount).gameObject.AddComponent<FriendRoomStateMachine>();
                    _RSM.roomplaceIndicator = CreateRoomPlaceIndicator(_RSM.gameObject);
                    CreateTransparentLayer(_RSM.gameObject);
                    // Each static type fixes its footprint (height × width in tiles) and its
                    // label. The parent key given here is the empty string; checkRoom or
                    // checkRoom2x2 set the real key later, during setNodeConnection.
                    if (_PN.gameObject.tag == "sickbayroom") {
                        _RSM.roomType = FriendShipView.RoomType.SickBayRoom;
                        _RSM.multiRoomHeight = 1;
                        _RSM.multiRoomWidth = 2;
                        _RSM.setMultiRoomParentRowCol(string.Empty);
                        _RSM.label = "Sickbay";
                        _RSM.isMultipleRoom = true;
                        _RSM._isRoomStatic = true;
                    } else if (_PN.gameObject.tag == "engineeringroom") {
                        _RSM.multiRoomHeight = 2;
                        _RSM.multiRoomWidth = 2;
                        _RSM.setMultiRoomParentRowCol(string.Empty);
                        _RSM.roomType = FriendShipView.RoomType.EngineeringRoom;
                        _RSM.label = "Main Engineering";
                        _RSM.isMultipleRoom = true;
                        _RSM._isRoomStatic = true;
                    } else if (_PN.gameObject.tag == "shuttlebay") {
                        _RSM.multiRoomHeight = 2;
                        _RSM.multiRoomWidth = 2;
                        _RSM.setMultiRoomParentRowCol(string.Empty);
                        _RSM.roomType = FriendShipView.RoomType.ShuttleBay;
                        _RSM.label = "Shuttlebay";
                        _RSM.isMultipleRoom = true;
                        _RSM._isRoomStatic = true;
                    }else if (_PN.gameObject.tag == "cargobay") {
                        _RSM.multiRoomHeight = 2;
                        _RSM.multiRoomWidth = 2;
                        _RSM.setMultiRoomParentRowCol(string.Empty);
                        _RSM.roomType = FriendShipView.RoomType.ShuttleBay;
                        _RSM.label = "Cargobay";
                        _RSM.isMultipleRoom = true;
                        _RSM._isRoomStatic = true;
                    } else if (_PN.gameObject.tag == "bridgeroom") {
                        _RSM.multiRoomHeight = 1;
                        _RSM.multiRoomWidth = 2;
                        _RSM.setMultiRoomParentRowCol(string.Empty);
                        _RSM.roomType = FriendShipView.RoomType.BridgeRoom;
                        _RSM.label = "Bridge Room";
                        _RSM.isMultipleRoom = true;
                        _RSM._isRoomStatic = true;
                    } else if (_PN.gameObject.tag == "conferenceroom") {
                        _RSM.multiRoomHeight = 1;
                        _RSM.multiRoomWidth = 2;
                        _RSM.setMultiRoomParentRowCol(string.Empty);
                        _RSM.roomType = FriendShipView.RoomType.ConferenceRoom;
                        _RSM.label = "Conference Room";
                        _RSM.isMultipleRoom = true;
                        _RSM._isRoomStatic = true;
                    } else if (_PN.gameObject.tag == "transporterroom") {
                        _RSM.multiRoomHeight = 1;
                        _RSM.multiRoomWidth = 2;
                        _RSM.setMultiRoomParentRowCol(string.Empty);
                        _RSM.roomType = FriendShipView.RoomType.TransporterRoom;
                        _RSM.label = "Transporter Room";

                        _RSM.isMultipleRoom = true;
                        _RSM._isRoomStatic = true;
                    }
                }
               
                roomsBoxColliders.Add(mapRooms.GetChild(in_child - _mapRooms.childCount).gameObject.AddComponent<BoxCollider2D>());
                str = mapRooms.GetChild(in_child - _mapRooms.childCount).gameObject.name;
            }
            // Utility.getRowCol turns the tile's object name into text split on a comma. Both
            // parts must parse as integers or int.Parse throws. With MAX_COL 7, "2,3" gives index
            // 2 * 7 + 3 = 17.
            string[] strArr = Utility.getRowCol(str).Split(new char[] { ',' });
            _PN._row = int.Parse(strArr[0].Trim().ToString());
            _PN._col = int.Parse(strArr[1].Trim().ToString());
            _PN._index = ((_PN._row) * MAX_COL) + _PN._col;
            // Rooms tiles go to _roomsList and static tiles to _staticRoomsList, each in child
            // order.
            if (in_child < _mapRooms.childCount) {
                _RSM._row = _PN._row;
                _RSM._col = _PN._col;
                _roomsList.Add(_mapRooms.GetChild(in_child).gameObject);
            } else {
                _RSM._row = _PN._row;
                _RSM._col = _PN._col;
                _staticRoomsList.Add(mapRooms.GetChild(in_child - _mapRooms.childCount).gameObject);
            }
        }
        // Runs only once every tile is in the two lists, because neighbour lookups search those
        // lists.
        setNodeConnection();


        // CreateDefaultCrewOnlyOnce limits this block to the first load. It turns colliders off,
        // then schedules calls in order: static hotspots at 2 s, FriendShipView.PlaceRoom at 3 s
        // and the tutorial at 3.5 s. Invoke finds these methods by name, so renaming one stops its
        // call from running.
        if (!FriendShipView.Instance().CreateDefaultCrewOnlyOnce) {
            FriendShipView.Instance().CreateDefaultCrewOnlyOnce = true;
            EnableRoomColliders(false);
            Invoke("UpdateStaticRoomHotspots", 2f);
            FriendShipView.Instance().Invoke("PlaceRoom", 3f);
            Invoke("StartShipViewTutorial", 3.5f);
        }

        // Sets the camera to Zoom.MAX_ORTHO after either branch.
        Camera.main.GetComponent<Camera>().orthographicSize = (float)Zoom.MAX_ORTHO;
    }

    /// <summary>
    /// Links each tile to its west and east neighbours. Only lift tiles also link north and south,
    /// so vertical paths must pass through a lift. Static tiles are grouped into multi-tile rooms
    /// here through setPropertiesForStaticRooms. Links are appended to each PathNode's connections,
    /// so every call adds another set.
    /// </summary>
    public void setNodeConnection() {
        isNodeConnectionsSet = false;
        for (int i = 0; i < _roomsList.Count; i++) {
            PathNode nearestNode2 = getAdjacentNode(_roomsList[i].GetComponent<PathNode>(), Const.DIRECTIONS.WEST);
            if (nearestNode2 != null) {
                _roomsList[i].GetComponent<PathNode>().connections.Add(nearestNode2.GetComponent<PathNode>());
            }
            nearestNode2 = getAdjacentNode(_roomsList[i].GetComponent<PathNode>(), Const.DIRECTIONS.EAST);
            if (nearestNode2 != null) {
                _roomsList[i].GetComponent<PathNode>().connections.Add(nearestNode2.GetComponent<PathNode>());
            }
        }
        for (int i = 0; i < _staticRoomsList.Count; i++) {
            setPropertiesForStaticRooms(_staticRoomsList[i]);
            PathNode nearestNode2 = getAdjacentNode(_staticRoomsList[i].GetComponent<PathNode>(), Const.DIRECTIONS.WEST);
            if (nearestNode2 != null) {
                _staticRoomsList[i].GetComponent<PathNode>().connections.Add(nearestNode2.GetComponent<PathNode>());
            }
            nearestNode2 = getAdjacentNode(_staticRoomsList[i].GetComponent<PathNode>(), Const.DIRECTIONS.EAST);
            if (nearestNode2 != null) {
                _staticRoomsList[i].GetComponent<PathNode>().connections.Add(nearestNode2.GetComponent<PathNode>());
            }
            if (_staticRoomsList[i].tag == "lift") {
                nearestNode2 = getAdjacentNode(_staticRoomsList[i].GetComponent<PathNode>(), Const.DIRECTIONS.NORTH);
                if (nearestNode2 != null) {
                    _staticRoomsList[i].GetComponent<PathNode>().connections.Add(nearestNode2.GetComponent<PathNode>());
                }
                nearestNode2 = getAdjacentNode(_staticRoomsList[i].GetComponent<PathNode>(), Const.DIRECTIONS.SOUTH);
                if (nearestNode2 != null) {
                    _staticRoomsList[i].GetComponent<PathNode>().connections.Add(nearestNode2.GetComponent<PathNode>());
                }
            }
        }
        isNodeConnectionsSet = true;
    }
    /// <summary>
    /// Groups a 2×2 static room whose top-left tile is node. The tile, its east, south and
    /// south-east neighbours must carry the same tag. A neighbour with another tag ends the check;
    /// an absent neighbour is skipped. For engineering tiles at (2,4), (3,4), (2,5) and (3,5), the
    /// call on (2,4) gives all four the key "2,4".
    /// </summary>
    public void checkRoom2x2(string tag, PathNode node) {
        List<FriendRoomStateMachine> tempList = new List<FriendRoomStateMachine>();
        FriendRoomStateMachine _RSM = null;
        if (node != null) {
            if (node.gameObject.tag == tag) {
                _RSM = node.gameObject.GetComponent<FriendRoomStateMachine>();
                tempList.Add(_RSM);
            } else
                return;
        }
        PathNode nearestNode2 = getAdjacentNode(node, Const.DIRECTIONS.EAST);
        if (nearestNode2 != null) {
            if (nearestNode2.gameObject.tag == tag) {
                _RSM = nearestNode2.gameObject.GetComponent<FriendRoomStateMachine>();
                tempList.Add(_RSM);
            } else
                return;
        }
        nearestNode2 = getAdjacentNode(node, Const.DIRECTIONS.SOUTH);
        if (nearestNode2 != null) {
            if (nearestNode2.gameObject.tag == tag) {
                _RSM = nearestNode2.gameObject.GetComponent<FriendRoomStateMachine>();
                tempList.Add(_RSM);
            } else
                return;
        }
        nearestNode2 = getAdjacentNode(node, Const.DIRECTIONS.SOUTHEAST);
        if (nearestNode2 != null) {
            if (nearestNode2.gameObject.tag == tag) {
                _RSM = nearestNode2.gameObject.GetComponent<FriendRoomStateMachine>();
                tempList.Add(_RSM);
            } else
                return;
        }
        // Reached whenever no neighbour had a different tag, so node is listed as a parent even
        // when fewer than four tiles were found. Only a full set of four receives the parent key.
        _staticRoomParentList.Add(node.gameObject);
        if (tempList.Count == 4) {
            for (int j = 0; j < tempList.Count; j++) {
                tempList[j].setMultiRoomParentRowCol(node._row + "," + node._col);
            }
        }
    }
    /// <summary>
    /// Groups a 1×2 static room along the row; it does nothing if node's tag differs from tag. For
    /// sickbay tiles at (3,1) and (4,1), the call on (3,1) sets only itself to "3,1". The call on
    /// (4,1) finds (3,1) to the west, sets both to "3,1" and lists (3,1) as the parent, so each
    /// room is listed once.
    /// </summary>
    public void checkRoom(string tag, PathNode node) {
        List<FriendRoomStateMachine> tempList = new List<FriendRoomStateMachine>();
        string _multiParentRowCol = string.Empty;
        if (node.gameObject.tag == tag) {
            FriendRoomStateMachine _RSM = node.gameObject.GetComponent<FriendRoomStateMachine>();
            _multiParentRowCol = node._row + "," + node._col;
            tempList.Add(_RSM);
            PathNode nearestNode2 = getAdjacentNode(node, Const.DIRECTIONS.WEST);

            if (nearestNode2 != null && nearestNode2.gameObject.tag == tag) {
                _RSM = nearestNode2.gameObject.GetComponent<FriendRoomStateMachine>();
                tempList.Add(_RSM);
                _multiParentRowCol = nearestNode2._row + "," + nearestNode2._col;
                _staticRoomParentList.Add(nearestNode2.gameObject);
            }
            for (int j = 0; j < tempList.Count; j++) {
                tempList[j].setMultiRoomParentRowCol(_multiParentRowCol);
            }
        }
    }

    /// <summary>
    /// Sends a static tile to checkRoom for 1×2 room tags, or to checkRoom2x2 for shuttlebay and
    /// engineering tags. Other tags, such as lift, and tiles without a PathNode are left alone.
    /// </summary>
    public void setPropertiesForStaticRooms(GameObject staticRoomObj) {
        PathNode _PN = staticRoomObj.GetComponent<PathNode>();
        if (_PN != null) {
            if (_PN.gameObject.tag == "sickbayroom") {
                checkRoom("sickbayroom", _PN);
            }
            if (_PN.gameObject.tag == "bridgeroom") {
                checkRoom("bridgeroom", _PN);
            }
            if (_PN.gameObject.tag == "conferenceroom") {
                checkRoom("conferenceroom", _PN);
            }
            if (_PN.gameObject.tag == "cargobay") {
                checkRoom("cargobay", _PN);
            }
            if (_PN.gameObject.tag == "transporterroom") {
                checkRoom("transporterroom", _PN);
            }
            if (_PN.gameObject.tag == "shuttlebay") {
                checkRoom2x2("shuttlebay", _PN);
            }
            if (_PN.gameObject.tag == "engineeringroom") {
                checkRoom2x2("engineeringroom", _PN);
            }
        }
    }
    /// <summary>
    /// Places every saved room flagged isInShip, largest footprint first, so 2×2 rooms (area 4)
    /// take space before 1×2 rooms (area 2) and 1×1 rooms (area 1). The message shows in a
    /// one-button alert only if roomsMovedToInventory is above zero afterwards.
    /// </summary>
    public void placeRoomsFromSavedData(string message)
    {
        List<RoomSessionData> _sortingRoomList = new List<RoomSessionData>();
        foreach (string str in SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip.Keys)
        {
            RoomSessionData roomdata = SessionRoomSavedData.Instance().getRoomSavedData(str);
            if (roomdata.isInShip == false)
                continue;
            _sortingRoomList.Add(roomdata);
        }
        //Sorting Room List based Room(height * Width)
        // for larger object place first
        _sortingRoomList.Sort(delegate (RoomSessionData x, RoomSessionData y)
        {
            // Comparing y with x sorts in descending order of width × height.
            return (y.multiRoomWidth * y.multiRoomHeight).CompareTo(x.multiRoomWidth * x.multiRoomHeight);
        });

        for (int i = 0; i < _sortingRoomList.Count; i++)
        {
            placeRoomsDirectly(_sortingRoomList[i]);
        }
        _sortingRoomList.Clear();
        _sortingRoomList = null;

        if (roomsMovedToInventory > 0)
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", message, "OK", null, false);
    }

    /// <summary>
    /// Puts one saved room on the grid, or sends it to inventory when there is no room for it. The
    /// room's code must be a key of RoomStore's roomthumbnailDict. A 1×1 room takes the first
    /// EmptyRoom tile in _roomsList. A larger room asks FriendShipView for a parent tile, runs
    /// canPlaceRoom with its size, and then fills the tiles in FriendShipView.multipleRoomsList in
    /// list order.
    /// </summary>
    public void placeRoomsDirectly(RoomSessionData savedRoomData)
    {
        RoomDataStruct storeRoomData = RoomStore.Instance.roomthumbnailDict[savedRoomData.code]._roomData;

        if (storeRoomData.height == 1 && storeRoomData.width == 1)
        {
            GameObject parentRoomObj = GetRoomObjectWithType(FriendShipView.RoomType.EmptyRoom);
            if (parentRoomObj == null)
            {
                // Each room sent to inventory raises the count that triggers the alert in
                // placeRoomsFromSavedData.
                roomsMovedToInventory++;
                SessionRoomSavedData.Instance().addRoomInInventary(savedRoomData);
                return;
            }

            FriendRoomStateMachine _state = parentRoomObj.GetComponent<FriendRoomStateMachine>();

            // A 1×1 room uses image piece 0 and its own row,col as the parent key, so the count
            // methods treat the tile as a parent.
            _state.imageIndex = 0;
            _state.setMultiRoomParentRowCol(_state._row + "," + _state._col);
            _state.isMultipleRoom = false;
            _state.multiRoomHeight = storeRoomData.height;
            _state.multiRoomWidth = storeRoomData.width;
            placeMultipleRoom(parentRoomObj, storeRoomData, (FriendShipView.FriendRoomState)savedRoomData.roomState, true, savedRoomData);
        }
        else
        {
            GameObject parentRoomObj = FriendShipView.Instance().checkForRoomPlacement(storeRoomData.height, storeRoomData.width);
            // A null result sends the room to inventory below.
            if (parentRoomObj != null)
            {
                FriendShipView.Instance().canPlaceRoom(storeRoomData.height, storeRoomData.width, parentRoomObj, false);
                string _colRowMulti = string.Empty;
                // The first tile in the list sets the parent key for all of them. imageIndex i
                // picks the piece of art each tile shows through the code_imageIndex key in
                // placeMultipleRoom: in a 1×2 room, tile 0 shows piece 0 and tile 1 shows piece 1.
                for (int i = 0; i < FriendShipView.Instance().multipleRoomsList.Count; i++)
                {
                    FriendRoomStateMachine _state = FriendShipView.Instance().multipleRoomsList[i];
                    if (i == 0)
                    {
                        _colRowMulti = _state._row + "," + _state._col;
                    }

                    _state.imageIndex = i;
                    _state.setMultiRoomParentRowCol(_colRowMulti);
                    _state.isMultipleRoom = true;
                    _state.multiRoomHeight = storeRoomData.height;
                    _state.multiRoomWidth = storeRoomData.width;
                    placeMultipleRoom(_state.gameObject, storeRoomData, (FriendShipView.FriendRoomState)savedRoomData.roomState, true, savedRoomData);
                }
            }

            else
            {
                roomsMovedToInventory++;
                SessionRoomSavedData.Instance().addRoomInInventary(savedRoomData);
            }
        }
    }

    /// <summary>
    /// Does nothing unless roomsMovedToInventoryCount is above zero. Otherwise it updates the
    /// inventory button and level text and resets the counter. During ship loading it also sets up
    /// the one-button alert action.
    /// </summary>
    public void ShowRoomMoveText(bool isFromShipLoading)
    {
        if (roomsMovedToInventoryCount > 0) {
            FriendShipView.Instance()._uiManager.RoomInventoryButton();
            FriendShipView.Instance().CallInvokeForChangeLevelText();
            roomsMovedToInventoryCount = 0;
            if (isFromShipLoading) {
                FriendShipView.Instance()._uiManager.SetAlertWithOneButtonAction(isFromShipLoading);
            }
        }
    }

    /// <summary>
    /// Maps a direction to grid coordinates. Row changes for east and west and col for north and
    /// south, so EAST is (row + 1, col) and NORTH is (row, col - 1); from (2,4), NORTHEAST is (3,3)
    /// and SOUTHWEST is (1,5). Returns null for a null tile, a direction with no case, or a spot
    /// with no tile, so chained lookups yield null.
    /// </summary>
    public FriendRoomStateMachine getAdjacentNode(FriendRoomStateMachine referenceTile, Const.DIRECTIONS direction) {
        if (referenceTile == null)
            return null;

        switch (direction) {
            case Const.DIRECTIONS.NORTH:
                return getRSM(referenceTile._row, referenceTile._col - 1);

            case Const.DIRECTIONS.NORTHEAST:
                return getRSM(referenceTile._row + 1, referenceTile._col - 1);

            case Const.DIRECTIONS.EAST:
                return getRSM(referenceTile._row + 1, referenceTile._col);

            case Const.DIRECTIONS.SOUTHEAST:
                return getRSM(referenceTile._row + 1, referenceTile._col + 1);

            case Const.DIRECTIONS.SOUTH:
                return getRSM(referenceTile._row, referenceTile._col + 1);

            case Const.DIRECTIONS.SOUTHWEST:
                return getRSM(referenceTile._row - 1, referenceTile._col + 1);

            case Const.DIRECTIONS.WEST:
                return getRSM(referenceTile._row - 1, referenceTile._col);

            case Const.DIRECTIONS.NORTHWEST:
                return getRSM(referenceTile._row - 1, referenceTile._col - 1);
        }

        return null;
    }
    /// <summary>
    /// Uses the same mapping as the FriendRoomStateMachine overload, plus CENTER, which returns the
    /// node itself. Unlike that overload, it reads referenceNode without a null check.
    /// </summary>
    public PathNode getAdjacentNode(PathNode referenceNode, Const.DIRECTIONS direction) {
        switch (direction) {
            case Const.DIRECTIONS.CENTER:
                return referenceNode;

            case Const.DIRECTIONS.NORTH:
                return getNode(referenceNode._row, referenceNode._col - 1);

            case Const.DIRECTIONS.NORTHEAST:
                return getNode(referenceNode._row + 1, referenceNode._col - 1);

            case Const.DIRECTIONS.EAST:
                return getNode(referenceNode._row + 1, referenceNode._col);

            case Const.DIRECTIONS.SOUTHEAST:
                return getNode(referenceNode._row + 1, referenceNode._col + 1);

            case Const.DIRECTIONS.SOUTH:
                return getNode(referenceNode._row, referenceNode._col + 1);

            case Const.DIRECTIONS.SOUTHWEST:
                return getNode(referenceNode._row - 1, referenceNode._col + 1);

            case Const.DIRECTIONS.WEST:
                return getNode(referenceNode._row - 1, referenceNode._col);

            case Const.DIRECTIONS.NORTHWEST:
                return getNode(referenceNode._row - 1, referenceNode._col - 1);
        }
        return null;
    }

    /// <summary>
    /// Searches by grid index, _roomsList first and then _staticRoomsList, one tile at a time;
    /// returns null when no tile has that index.
    /// </summary>
    public PathNode getNode(int row, int col) {
        int i = (row * MAX_COL) + col;
        foreach (GameObject room in _roomsList) {
            if (room.GetComponent<PathNode>()._index == i) {
                return room.GetComponent<PathNode>();
            }
        }
        foreach (GameObject Room in _staticRoomsList) {
            if (Room.GetComponent<PathNode>()._index == i) {
                return Room.GetComponent<PathNode>();
            }
        }
        return null;
    }
    /// <summary>
    /// Same search as getNode, but returns the tile's FriendRoomStateMachine, which is null for
    /// lift tiles in _staticRoomsList.
    /// </summary>
    public FriendRoomStateMachine getRSM(int row, int col) {
        int i = (row * MAX_COL) + col;

        foreach (GameObject room in _roomsList) {
            if (room.GetComponent<PathNode>()._index == i) {
                return room.GetComponent<FriendRoomStateMachine>();
            }
        }

        foreach (GameObject room in _staticRoomsList) {

            if (room.GetComponent<PathNode>()._index == i) {
                return room.GetComponent<FriendRoomStateMachine>();
            }
        }
        return null;
    }
    /// <summary>
    /// Collects the storage rooms of one type, one entry per room: only parent tiles count, and
    /// Contains keeps a state machine from being added twice.
    /// </summary>
    public List<FriendRoomStateMachine> GetAllStorageRoomsInShipByType(FriendShipView.RoomType type) {
        List<FriendRoomStateMachine> _rsmList = new List<FriendRoomStateMachine>();
        for (int i = 0; i < _roomsList.Count; i++) {
            if(_roomsList[i].GetComponent<FriendRoomStateMachine>() != null && _roomsList[i].GetComponent<FriendRoomStateMachine>().roomType == type && _roomsList[i].GetComponent<FriendRoomStateMachine>().IsParentRoom() && !_rsmList.Contains(_roomsList[i].GetComponent<FriendRoomStateMachine>()))
                _rsmList.Add(_roomsList[i].GetComponent<FriendRoomStateMachine>());
        }
        return _rsmList;
    }
    /// <summary>
    /// True if any tile in _roomsList has this type, whether or not it is a parent tile.
    /// </summary>
    public bool CheckRoomAvailableInMapWithType(FriendShipView.RoomType _rType) {
        bool _isRoomPlaced = false;
        for (int i = 0; i < _roomsList.Count; i++) {
            if (_roomsList[i].GetComponent<FriendRoomStateMachine>().roomType == _rType) {
                _isRoomPlaced = true;
                break;
            }
        }
        return _isRoomPlaced;
    }
   
    /// <summary>
    /// Returns the first tile in _roomsList whose state machine has this row and col, or null.
    /// Static tiles are searched by getStaticRoomObjectUsingRowAndCol instead.
    /// </summary>
    public GameObject getRoomObjectUsingRowAndCol(int row, int col) {
        GameObject _roomObj = null;

        for (int i = 0; i < _roomsList.Count; i++) {
            GameObject _tempGameObject = _roomsList[i];
            if (_tempGameObject.GetComponent<FriendRoomStateMachine>()._row == row && _tempGameObject.GetComponent<FriendRoomStateMachine>()._col == col) {
                _roomObj = _tempGameObject;
                break;
            }
        }
        return _roomObj;
    }
    /// <summary>
    /// Same search over _staticRoomsList, skipping lift tiles, which have no state machine.
    /// </summary>
    public GameObject getStaticRoomObjectUsingRowAndCol(int row, int col) {
        GameObject _roomObj = null;

        for (int i = 0; i < _staticRoomsList.Count; i++) {
            GameObject _tempGameObject = _staticRoomsList[i];
            if (_tempGameObject.GetComponent<FriendRoomStateMachine>() != null && _tempGameObject.GetComponent<FriendRoomStateMachine>()._row == row && _tempGameObject.GetComponent<FriendRoomStateMachine>()._col == col) {
                _roomObj = _tempGameObject;
                break;
            }
        }
        return _roomObj;
    }
    /// <summary>
    /// Returns the first tile of the given type, or null. With flag set, it returns the middle tile
    /// of _roomsList whatever its type, such as index 4 of 9 tiles; on an empty list that path
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public GameObject GetRoomObjectWithType(FriendShipView.RoomType _roomType, bool flag = false) {
        GameObject _roomObj = null;

        for (int i = 0; i < _roomsList.Count; i++) {
            GameObject _tempGameObject = _roomsList[i];
            if (_tempGameObject.GetComponent<FriendRoomStateMachine>().roomType == _roomType) {
                _roomObj = _tempGameObject;
                break;
            }
        }
        if (flag) {
            _roomObj = _roomsList[_roomsList.Count / 2];
        }
        return _roomObj;
    }
    /// <summary>
    /// Returns the code of each tile in either state; a multi-tile room adds its code once per
    /// tile, so codes can repeat.
    /// </summary>
    public List<string> GetRoomObjectWithState(FriendShipView.FriendRoomState _roomState1, FriendShipView.FriendRoomState _roomState2) {
        List<string> _roomStateList = new List<string>();

        for (int i = 0; i < _roomsList.Count; i++) {
            GameObject _tempGameObject = _roomsList[i];
            if (_tempGameObject.GetComponent<FriendRoomStateMachine>().roomState == _roomState1 || _tempGameObject.GetComponent<FriendRoomStateMachine>().roomState == _roomState2) {
                _roomStateList.Add(_tempGameObject.GetComponent<FriendRoomStateMachine>().code);
            }
        }
        return _roomStateList;
    }
    /// <summary>
    /// Counts rooms, not tiles. A multi-tile room counts only on its parent tile, whose parent key
    /// equals its own "row,col": a 1×2 room at (3,1) and (4,1) keyed "3,1" counts once, at (3,1).
    /// Single-tile rooms are tested with GetRoomType() instead of the roomType field.
    /// </summary>
    public int GetRoomsCountWithType(FriendShipView.RoomType _rType) {
        int _count = 0;
        for (int i = 0; i < _roomsList.Count; i++) {
            GameObject _tempGameObject = _roomsList[i];
            FriendRoomStateMachine _rsm = _tempGameObject.GetComponent<FriendRoomStateMachine>();
            if (_rsm.isMultipleRoom) {
                if (_rsm.getMultiRoomParentRowCol() == _rsm._row + "," + _rsm._col && _rsm.roomType == _rType) {
                    _count = _count + 1;
                }
            } else {
                if (_rsm.GetRoomType() == _rType) {
                    _count = _count + 1;
                }
            }
        }
        return _count;
    }
    /// <summary>
    /// Counts rooms in one state, using the same parent-tile rule as GetRoomsCountWithType.
    /// </summary>
    public int GetRoomsCountWithState(FriendShipView.FriendRoomState _rState) {
        int _count = 0;
        for (int i = 0; i < _roomsList.Count; i++) {
            GameObject _tempGameObject = _roomsList[i];
            FriendRoomStateMachine _rsm = _tempGameObject.GetComponent<FriendRoomStateMachine>();
            if (_rsm.isMultipleRoom) {
                if (_rsm.getMultiRoomParentRowCol() == _rsm._row + "," + _rsm._col && _rsm.GetRoomState() == _rState) {
                    _count = _count + 1;
                }
            } else {
                if (_rsm.GetRoomState() == _rState) {
                    _count = _count + 1;
                }
            }
        }
        return _count;
    }
    /// <summary>
    /// Counts rooms in either of two states; under the parent-tile rule each room counts at most
    /// once.
    /// </summary>
    public int GetRoomsCountWithState(FriendShipView.FriendRoomState _rState1, FriendShipView.FriendRoomState _rState2) {
        int _count = 0;
        for (int i = 0; i < _roomsList.Count; i++) {
            GameObject _tempGameObject = _roomsList[i];
            FriendRoomStateMachine _rsm = _tempGameObject.GetComponent<FriendRoomStateMachine>();
            if (_rsm.isMultipleRoom) {
                if ((_rsm.getMultiRoomParentRowCol() == _rsm._row + "," + _rsm._col && _rsm.GetRoomState() == _rState1) || (_rsm.getMultiRoomParentRowCol() == _rsm._row + "," + _rsm._col && _rsm.GetRoomState() == _rState2)) {
                    _count = _count + 1;
                }
            } else {
                if (_rsm.GetRoomState() == _rState1 || _rsm.GetRoomState() == _rState2) {
                    _count = _count + 1;
                }
            }
        }
        return _count;
    }

    /// <summary>
    /// Counts non-empty rooms by their parent tile. A 1×1 room placed by placeRoomsDirectly is its
    /// own parent, so it counts too.
    /// </summary>
    public int GetPlacedRoomsCount() {
        int count = 0;
        for (int i = 0; i < _roomsList.Count; i++) {
            GameObject _tempGameObject = _roomsList[i];
            FriendRoomStateMachine _rsm = _tempGameObject.GetComponent<FriendRoomStateMachine>();
            if (_rsm.getMultiRoomParentRowCol() == _rsm._row + "," + _rsm._col && _rsm.roomType != FriendShipView.RoomType.EmptyRoom) {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Runs 2 s after the first load and picks a master-value key by room type for each static
    /// parent tile. A type with no lookup keeps the string from the previous pass of the loop. If
    /// the string splits on '#' into fewer than two parts, the bridge room values are used; an
    /// empty string splits into one part and also falls back.
    /// </summary>
    private void UpdateStaticRoomHotspots() {
        string _hsString = String.Empty;
        for (int i = 0; i < _staticRoomParentList.Count; i++) {
            FriendRoomStateMachine _roomSM = _staticRoomParentList[i].GetComponent<FriendRoomStateMachine>();

            switch (_roomSM.GetRoomType()) {
                case FriendShipView.RoomType.EngineeringRoom:
                    _hsString = MVController.Instance().getStringMasterValueBasedOnKey("MainEngineeringL1Hotspots");
                    break;

                case FriendShipView.RoomType.TransporterRoom:
                    _hsString = MVController.Instance().getStringMasterValueBasedOnKey("TransporterRoomHotspots");
                    break;

                case FriendShipView.RoomType.BridgeRoom:
                    _hsString = MVController.Instance().getStringMasterValueBasedOnKey("BridgeRoomHotspotValues");
                    break;

                case FriendShipView.RoomType.ShuttleBay:
                    break;

                case FriendShipView.RoomType.ConferenceRoom:
                    break;

            }

            string[] _stringArray = _hsString.Split(new char[] { '#' });
            if (_stringArray.Length < 2) {
                _hsString = MVController.Instance().getStringMasterValueBasedOnKey("BridgeRoomHotspotValues");
                _stringArray = _hsString.Split(new char[] { '#' });
            }
            _roomSM.UpdateHotspots(_stringArray);
        }
    }

    /// <summary>
    /// Applies a saved session record to a tile. It copies the tile's row and col into roomData,
    /// derives roomType from category and resource type, and pushes the record into the state
    /// machine. The sprite comes from roomImagesDict under code_imageIndex, falling back to the
    /// "o1_0" entry. A crew room not under construction gets a crew when isPlacingParent is set and
    /// its parent room has none.
    /// </summary>
    public void placeMultipleRoom(GameObject roomObj, RoomDataStruct storeRoomData, RoomSessionData roomData, bool isPlacingParent = false) {
        FriendRoomStateMachine _roomState = roomObj.GetComponent<FriendRoomStateMachine>();
        roomData._row = _roomState._row;
        roomData._col = _roomState._col;

        roomData.roomCategory = roomData.roomCategory;
        roomData.resourceType = roomData.resourceType;

        roomData.roomType = (int)FriendShipView.Instance().GetStoreRoomType(roomData.roomCategory, roomData.resourceType);
        SessionRoomSavedData.Instance().SetRoomDataToStateMachine(_roomState, roomData);
        _roomState.UpdateHotspots(storeRoomData.hotspots);
        if (FriendShipView.Instance().roomImagesDict.ContainsKey(roomData.code + "_" + _roomState.imageIndex)) {
            _roomState._uiSprite = FriendShipView.Instance().roomImagesDict[roomData.code + "_" + _roomState.imageIndex];
            _roomState.GetComponent<SpriteRenderer>().sprite = _roomState._uiSprite;
        } else {
            _roomState._uiSprite = FriendShipView.Instance().roomImagesDict["o1_0"];
            _roomState.GetComponent<SpriteRenderer>().sprite = _roomState._uiSprite;
        }

        if (_roomState.roomType == FriendShipView.RoomType.CrewRoom && _roomState.roomState != FriendShipView.FriendRoomState.Construction && isPlacingParent) {
            FriendRoomStateMachine _parentRSM = FriendShipView.Instance().getParentRoom(_roomState.gameObject).GetComponent<FriendRoomStateMachine>();
            if (_parentRSM.assignedCharacters.Count < 1) {
                SVPlayerStateMachine _crewObj = SVPlayerManager.Instance().CreateCrewForFriendShip(roomObj, true, string.Empty, true);
                _crewObj._crewRoomParent = _roomState.gameObject;
                _roomState.parentCrew = _crewObj.code;
            }
        }
        // Only states in this set are passed to changeRoomState; any other state skips that call.
        if (_roomState.roomState == FriendShipView.FriendRoomState.Idle || _roomState.roomState == FriendShipView.FriendRoomState.Assigned || _roomState.roomState == FriendShipView.FriendRoomState.Collection || _roomState.roomState == FriendShipView.FriendRoomState.Damaged || _roomState.roomState == FriendShipView.FriendRoomState.Repair || _roomState.roomState == FriendShipView.FriendRoomState.Training || _roomState.roomState == FriendShipView.FriendRoomState.Upgrade || _roomState.roomState == FriendShipView.FriendRoomState.Construction || _roomState.roomState == FriendShipView.FriendRoomState.Decay) {
            FriendShipView.Instance().changeRoomState(_roomState.roomState, _roomState);
        }
        if (!placedRoomsList.Contains(roomObj)) {
            placedRoomsList.Add(roomObj);
        }

    }

    /// <summary>
    /// Fills one tile of a room. With addTosession, the parent tile (parent key equal to its own
    /// row,col) creates a session entry and stores its code and index in codeMulti and index. The
    /// other tiles then read that entry by code_index, so the parent tile must be called first.
    /// With roomSavedData, that record is updated and applied. Otherwise a parent tile builds a
    /// record from its state machine.
    /// </summary>
    public void placeMultipleRoom(GameObject roomObj, RoomDataStruct roomData, FriendShipView.FriendRoomState roomState, bool isFromInventory, RoomSessionData roomSavedData = null, bool zoomOnRoom = false, bool addTosession = false, bool isFromMultipleRoom = false) {

        FriendRoomStateMachine _roomState = roomObj.GetComponent<FriendRoomStateMachine>();
        RoomSessionData _roomData = null;
        if (addTosession) {
            if (_roomState.multiParentRowCol == _roomState._row + "," + _roomState._col) {
                codeMulti = roomData.code;
                // Example: a parent with code X while indexCount is 12 stores codeMulti X and
                // index 12, and each later tile of that room reads the entry keyed "X_12".
                index = SessionRoomSavedData.Instance().indexCount;
                _roomData = SessionRoomSavedData.Instance().addRoomToShip(roomData.code, index);
                _roomData._row = _roomState._row;
                _roomData._col = _roomState._col;
                _roomData.multiParentRowCol = _roomState.multiParentRowCol;
                _roomData.multiRoomHeight = _roomState.multiRoomHeight;
                _roomData.multiRoomWidth = _roomState.multiRoomWidth;

                _roomData.roomCategory = roomData.roomCategory;
                _roomData.resourceType = roomData.resourceType;

                _roomData.isInShip = true;
                _roomState._index = index;
                _roomState._placeRoom = true;
                _roomData.roomType = (int)FriendShipView.Instance().GetStoreRoomType(roomData.roomCategory, roomData.resourceType);
            } else {
                _roomData = SessionRoomSavedData.Instance().getRoomSavedData(codeMulti + "_" + index);
                _roomData._row = _roomState._row;
                _roomData._col = _roomState._col;
                _roomData.multiParentRowCol = _roomState.multiParentRowCol;
                _roomData.multiRoomHeight = _roomState.multiRoomHeight;
                _roomData.multiRoomWidth = _roomState.multiRoomWidth;
                _roomData.roomCategory = roomData.roomCategory;
                _roomData.resourceType = roomData.resourceType;
                _roomData.isInShip = true;
                _roomState._placeRoom = true;
                _roomData.roomType = (int)FriendShipView.Instance().GetStoreRoomType(roomData.roomCategory, roomData.resourceType);
            }
        } else if (roomSavedData != null) {
            roomSavedData._row = _roomState._row;
            roomSavedData._col = _roomState._col;
            roomSavedData.multiParentRowCol = _roomState.multiParentRowCol;
            roomSavedData.multiRoomHeight = _roomState.multiRoomHeight;
            roomSavedData.multiRoomWidth = _roomState.multiRoomWidth;
            roomSavedData.isInShip = true;
            SessionRoomSavedData.Instance().SetRoomDataToStateMachine(_roomState, roomSavedData);
        }
        //Load When app restart
        else if (_roomData == null && _roomState.multiParentRowCol == _roomState._row + "," + _roomState._col) {
            _roomData = new RoomSessionData();
            _roomData.label = _roomState.label;
            _roomData.code = _roomState.code;
            _roomData.categoryCode = _roomState.categoryCode;
            _roomData._col = _roomState._col;
            _roomData._row = _roomState._row;
            _roomData.multiParentRowCol = _roomState.multiParentRowCol;
            _roomData.multiRoomHeight = _roomState.multiRoomHeight;
            _roomData.multiRoomWidth = _roomState.multiRoomWidth;
            _roomData.roomID = _roomState.roomID;
            _roomData.roomCategory = roomData.roomCategory;
            _roomData.resourceType = roomData.resourceType;

            _roomData.isInShip = true;
            _roomState._placeRoom = true;
            _roomData.roomType = (int)ShipView.Instance().GetStoreRoomType(roomData.roomCategory, roomData.resourceType);
        }
        // Hotspots come from the store data; the sprite key is the tile's code plus its
        // imageIndex, with "o1_0" as the fallback.
        _roomState.UpdateHotspots(roomData.hotspots);
        if (FriendShipView.Instance().roomImagesDict.ContainsKey(_roomState.code + "_" + _roomState.imageIndex)) {
            _roomState._uiSprite = FriendShipView.Instance().roomImagesDict[_roomState.code + "_" + _roomState.imageIndex];
            _roomState.GetComponent<SpriteRenderer>().sprite = _roomState._uiSprite;
        } else {
            _roomState._uiSprite = FriendShipView.Instance().roomImagesDict["o1_0"];
            _roomState.GetComponent<SpriteRenderer>().sprite = _roomState._uiSprite;
        }


        // Crew creation tests the roomState argument rather than the tile's own state, and needs
        // isFromInventory. It adds a crew only when the parent room has no assigned characters.
        if (_roomState.roomType == FriendShipView.RoomType.CrewRoom && roomState != FriendShipView.FriendRoomState.Construction && isFromInventory) {
            FriendRoomStateMachine _parentRSM = FriendShipView.Instance().getParentRoom(_roomState.gameObject).GetComponent<FriendRoomStateMachine>();
            if (_parentRSM.assignedCharacters.Count < 1) {
                SVPlayerStateMachine _crewObj = SVPlayerManager.Instance().CreateCrew(roomObj, true, string.Empty, true);
                _crewObj._crewRoomParent = _roomState.gameObject;
                _roomState.parentCrew = _crewObj.code;
            }
        }
        if (roomState == FriendShipView.FriendRoomState.Idle || roomState == FriendShipView.FriendRoomState.Assigned || roomState == FriendShipView.FriendRoomState.Collection || roomState == FriendShipView.FriendRoomState.Damaged || roomState == FriendShipView.FriendRoomState.Repair || roomState == FriendShipView.FriendRoomState.Training || roomState == FriendShipView.FriendRoomState.Upgrade || roomState == FriendShipView.FriendRoomState.Construction || roomState == FriendShipView.FriendRoomState.Decay) {
            FriendShipView.Instance().changeRoomState(roomState, _roomState);
        }
        if (!placedRoomsList.Contains(roomObj)) {
            placedRoomsList.Add(roomObj);
        }
        // Only the parent tile triggers the zoom, so a multi-tile room zooms once. The parent room
        // becomes the clicked room before the zoom to 15.
        if (zoomOnRoom && _roomState.getMultiRoomParentRowCol() == _roomState._row + "," + _roomState._col) {
            FriendShipView.Instance()._uiManager.filledRoomClicked = FriendShipView.Instance().getParentRoom(_roomState.gameObject);
            FriendShipView.Instance().setTileToZoom(_roomState.gameObject, 15);
        }
    }

    /// <summary>
    /// Adds MAX_TEMP_PERCENTAGE (10) to the generator's matching boost percentage. Dilithium is
    /// tested on its own, apart from the command, research and power chain, so each call adds to at
    /// most one of those three.
    /// </summary>
    public void calculatePercentage(FriendRoomStateMachine rsm, FriendRoomStateMachine resGeneratorRSM) {
        if (rsm.roomType == FriendShipView.RoomType.BoostDilithiumRoom) {
            resGeneratorRSM.percentageDilithium += MAX_TEMP_PERCENTAGE;
        }

        if (rsm.roomType == FriendShipView.RoomType.BoostCommandRoom) {
            resGeneratorRSM.percentageCommand += MAX_TEMP_PERCENTAGE;
        } else if (rsm.roomType == FriendShipView.RoomType.BoostResearchRoom) {
            resGeneratorRSM.percentageResearch += MAX_TEMP_PERCENTAGE;
        } else if (rsm.roomType == FriendShipView.RoomType.BoostPowerRoom) {
            resGeneratorRSM.percentagePower += MAX_TEMP_PERCENTAGE;
        }
    }

    /// <summary>
    /// For each adjacent boost room whose "code_index" key is in parentRSM.boostRoomsListConnected,
    /// adds one boost per matching key; two connected power boost rooms add 10 + 10 = 20 to
    /// percentagePower. Percentages only grow here and are never reset.
    /// </summary>
    public void getBoostPercentage(FriendRoomStateMachine parentRSM) {
        List<FriendRoomStateMachine> tileList = getAdjecentRooms(parentRSM);
        for (int j = 0; j < tileList.Count; j++) {
            string code = tileList[j].code + "_" + tileList[j]._index;
            for (int i = 0; i < parentRSM.boostRoomsListConnected.Count; i++) {
                string key = parentRSM.boostRoomsListConnected[i];
                if (key == code) {
                    calculatePercentage(tileList[j], parentRSM);
                }
            }
        }
    }

    /// <summary>
    /// True only for the command, research and power boost types; BoostDilithiumRoom is not among
    /// them.
    /// </summary>
    public bool isBoostRoom(FriendRoomStateMachine rsm) {
        return rsm.roomType == FriendShipView.RoomType.BoostCommandRoom || rsm.roomType == FriendShipView.RoomType.BoostResearchRoom || rsm.roomType == FriendShipView.RoomType.BoostPowerRoom;
    }

    /// <summary>
    /// A neighbour counts only if it exists, is a boost room, and its parent room has at least one
    /// assigned character.
    /// </summary>
    private bool canAddRoom(FriendRoomStateMachine rsm) {
        return (rsm != null && isBoostRoom(rsm) && FriendShipView.Instance().getParentRoom(rsm.gameObject).GetComponent<FriendRoomStateMachine>().assignedCharacters.Count > 0);
    }

    /// <summary>
    /// Lists the qualifying boost rooms around parentRSM's room, working from the parent tile and
    /// the room's footprint. A single tile checks the directions whose enum values are 0, 2, 4 and
    /// 6.
    /// </summary>
    public List<FriendRoomStateMachine> getAdjecentRooms(FriendRoomStateMachine parentRSM) {
        List<FriendRoomStateMachine> tileList = new List<FriendRoomStateMachine>();
        FriendRoomStateMachine _tempRSM = null;
        if (!parentRSM.isMultipleRoom) {
            for (int i = 0; i < 8; i += 2) {
                _tempRSM = Instance().getAdjacentNode(parentRSM, (Const.DIRECTIONS)i);
                if (canAddRoom(_tempRSM)) {
                    tileList.Add(_tempRSM);
                }
            }
        } else if (parentRSM.multiRoomHeight == 1) {
            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.NORTH);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.WEST);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.SOUTH);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.NORTHEAST);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.SOUTHEAST);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.EAST);
            if (_tempRSM != null) {
                _tempRSM = Instance().getAdjacentNode(_tempRSM, Const.DIRECTIONS.EAST);
                if (canAddRoom(_tempRSM)) {
                    tileList.Add(_tempRSM);
                }
            }

        } else if (parentRSM.multiRoomWidth == 1) {
            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.NORTH);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.WEST);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.EAST);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.SOUTHWEST);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.SOUTHEAST);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.SOUTH);
            if (_tempRSM != null) {
                _tempRSM = Instance().getAdjacentNode(_tempRSM, Const.DIRECTIONS.SOUTH);
                if (canAddRoom(_tempRSM)) {
                    tileList.Add(_tempRSM);
                }
            }

        } else {
            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.NORTH);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.NORTHEAST);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.WEST);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }

            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.SOUTHWEST);
            if (canAddRoom(_tempRSM)) {
                tileList.Add(_tempRSM);
            }
            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.SOUTH);
            // If the first step finds no tile, the rest of that chain is skipped; if a later step
            // finds none, the next lookup gets null and returns null.
            if (_tempRSM != null) {
                _tempRSM = Instance().getAdjacentNode(_tempRSM, Const.DIRECTIONS.SOUTH);
                if (canAddRoom(_tempRSM)) {
                    tileList.Add(_tempRSM);
                }
                _tempRSM = Instance().getAdjacentNode(_tempRSM, Const.DIRECTIONS.SOUTHEAST);
                if (canAddRoom(_tempRSM)) {
                    tileList.Add(_tempRSM);
                }
            }
            _tempRSM = Instance().getAdjacentNode(parentRSM, Const.DIRECTIONS.EAST);
            if (_tempRSM != null) {
                _tempRSM = Instance().getAdjacentNode(_tempRSM, Const.DIRECTIONS.EAST);
                if (canAddRoom(_tempRSM)) {
                    tileList.Add(_tempRSM);
                }
                _tempRSM = Instance().getAdjacentNode(_tempRSM, Const.DIRECTIONS.SOUTHEAST);
                if (canAddRoom(_tempRSM)) {
                    tileList.Add(_tempRSM);
                }
            }
        }

        return tileList;
    }

    /// <summary>
    /// Shares resourceAmount among storage rooms of the matching type. Each room first gets amount
    /// / (rooms + 1), or amount / rooms when the resources come from a destroyed room. With 300 and
    /// two rooms, that is 100 each. What remains of resourceAmount goes to the HUD, except for
    /// resources from a destroyed room.
    /// </summary>
    public void DistributeResourceAmongAllStorageRooms(int resourceAmount, string type, bool isFromDestroyedRoom = false) {
        List<FriendRoomStateMachine> _ListStorageRooms = null;
        switch (type) {
            case "Command":
                _ListStorageRooms = GetAllStorageRoomsInShipByType(FriendShipView.RoomType.BinCommandRoom);
                break;
            case "Research":
                _ListStorageRooms = GetAllStorageRoomsInShipByType(FriendShipView.RoomType.BinResearchRoom);
                break;
            case "Power":
                _ListStorageRooms = GetAllStorageRoomsInShipByType(FriendShipView.RoomType.BinPowerRoom);
                break;
        }
        if (_ListStorageRooms.Count > 0) {
            // Integer division: 301 with two rooms still gives 100 each, and the remainder stays
            // in resourceAmount.
            int _itemAmountPerBinRooms = resourceAmount / (_ListStorageRooms.Count  + (isFromDestroyedRoom?0:1));
            int _temp = 0;
            foreach (FriendRoomStateMachine rsm in _ListStorageRooms) {
                // The return value is taken as the part that did not fit. If one room keeps all
                // 100 and the other returns 40, resourceAmount ends at 300 - 100 - 60 = 140 and
                // _temp at 40.
                int _overflow = rsm.StoreCollectedResourceInStorageRoom(_itemAmountPerBinRooms);
                _temp = _temp + _overflow;
                resourceAmount = resourceAmount - (_itemAmountPerBinRooms - _overflow);
            }

            int _temp2 = 0;
            if (_temp > 0) {
                int c = 0;

                // Each pass offers the overflow to every room and carries forward what the room
                // returns. The loop ends when nothing is left or when c, the count of full rooms
                // seen across passes, reaches the number of rooms.
                while (_temp != 0) {
                    foreach (FriendRoomStateMachine rsm in _ListStorageRooms) {
                        _temp2 = rsm.StoreCollectedResourceInStorageRoom(_temp);
                        _temp = _temp - (_temp - _temp2);
                        if (rsm.isFull) {
                            c++;
                        }
                    }
                    if (c >= _ListStorageRooms.Count)
                        break;
                }
            }
        }
        if (!isFromDestroyedRoom) {
            switch (type) {
                case "Command":
                    Hud.Instance().UpdateResources(resourceAmount, 0, 0, 0);
                    break;
                case "Research":
                    Hud.Instance().UpdateResources(0, resourceAmount, 0, 0);
                    break;
                case "Power":
                    Hud.Instance().UpdateResources(0, 0, resourceAmount, 0);
                    break;
            }
        }
    }

    /// <summary>
    /// Turns the colliders on or off for every tile in both lists, lifts included, since LoadShip
    /// gives each tile a BoxCollider2D; LoadShip turns them off on the first load.
    /// </summary>
    public void EnableRoomColliders(bool enable)
    {
        for (int i = 0; i < _roomsList.Count; i++)
        {
            BoxCollider2D boxCollider = _roomsList[i].GetComponent<BoxCollider2D>();
            boxCollider.enabled = enable;
        }

        for (int j = 0; j < _staticRoomsList.Count; j++)
        {
            BoxCollider2D boxCollider2 = _staticRoomsList[j].GetComponent<BoxCollider2D>();
            boxCollider2.enabled = enable;
        }
    }
}
