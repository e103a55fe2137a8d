/*
 * Builds a ship's room grid from its scene objects and answers questions about it. LoadShip reads
 * the ship's data record, positions the camera, background and foreground layers, and reads the
 * map bounds. It then adds RoomStateMachine, PathNode and BoxCollider2D components to every child
 * of the Rooms and StaticRooms containers, filling _roomsList and _staticRoomsList. Each cell's
 * position is parsed from its object name and stored as a flat index (row * MAX_COL + col), which
 * getNode and getRSM search to find neighbours. setNodeConnection links neighbouring cells and
 * groups multi-cell static rooms under a parent row,col, and saved rooms are restored onto empty
 * cells. The query helpers count or find rooms by type, state or code, checking the parent row,col
 * so a multi-cell room counts once.
 */
#pragma warning disable 0219
#pragma warning disable 0414
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Ship : MonoBehaviour
{
	/// <summary>
	/// Cells from the Rooms container. LoadShip makes each one an EmptyRoom, and placed rooms later
	/// take these cells over. Most query helpers and both getNode and getRSM search this list
	/// first.
	/// </summary>
	public System.Collections.Generic.List<GameObject> _roomsList = new System.Collections.Generic.List<GameObject>();
	/// <summary>
	/// Cells from the StaticRooms container, including lift cells that have a PathNode but no
	/// RoomStateMachine. getNode and getRSM search this list after _roomsList.
	/// </summary>
	public System.Collections.Generic.List<GameObject> _staticRoomsList = new System.Collections.Generic.List<GameObject>();
	// Stores the list of rooms placed by player
	public System.Collections.Generic.List<GameObject> placedRoomsList = new System.Collections.Generic.List<GameObject>();

	/// <summary>
	/// Recreated empty in Awake; nothing in this class adds to it.
	/// </summary>
	public System.Collections.Generic.List<GameObject> _roomsAnimationsList;

	/// <summary>
	/// Assigned in Awake, so Instance() returns null until some Ship has woken, and a later Ship
	/// replaces an earlier one.
	/// </summary>
	private static Ship instance = null;
	private string _shipName;
	private string _shipDesc;
	private int _NoOfRooms;

	public GameObject _roomToMove;


	/// <summary>
	/// Static bounds taken from the MapLimits marker positions in LoadShip and shared by every Ship
	/// instance.
	/// </summary>
	public static float MIN_X;
	public static float MAX_X;
	public static float MIN_Y;
	public static float MAX_Y;
	/// <summary>
	/// Length of the map diagonal between (MIN_X, MIN_Y) and (MAX_X, MAX_Y); for example, corners
	/// (0,0) and (3,4) give 5.
	/// </summary>
	public float orthoSize = 0.0f;

	public string _shipCode;
	private const float OFFSET_DOOR_ROOT_X = -0.065f;

	/// <summary>
	/// Filled by checkRoom and checkRoom2x2 while setNodeConnection runs, and read by
	/// UpdateStaticRoomHotspots.
	/// </summary>
	public System.Collections.Generic.List<GameObject> _staticRoomParentList = new System.Collections.Generic.List<GameObject>(); // consists of single room object per mutliple room object

	/// <summary>
	/// Keyed by a node's _col. Each value holds the PathNodes sharing that col, in the order
	/// LoadShip visits them until FloorWiseRoomSorting sorts them.
	/// </summary>
	public Dictionary<int, List<PathNode>> floorWiseRoomDict = new Dictionary<int, List<PathNode>>();

	/// <summary>
	/// Tiled map width from setMapSize, used as the row multiplier in every flat index. With
	/// MAX_COL 10, row 2 col 3 gives index 23. It must be set before any index is computed or
	/// searched.
	/// </summary>
	private int MAX_COL = 0;
	private int MAX_ROW = 0;

	/// <summary>
	/// Set by the IsShipLoaded coroutine after its delay; Update runs the launch zoom only once
	/// this is true.
	/// </summary>
	private bool isShipLoaded = false;
	/// <summary>
	/// Current orthographic size during the launch zoom. LoadShip seeds it and Update lowers it
	/// each frame.
	/// </summary>
	private float maxZoom = 0.0f;

	/// <summary>
	/// Set to 70% of the starting orthographic size when the launch zoom is scheduled; for an
	/// orthographic size of 20 it becomes 14.
	/// </summary>
	private float zoomLimitOnLoad;
	public const string FG_LAYER_NAME = "Foreground";
	public int shipBGCount = 0;

	public System.Collections.Generic.List<BoxCollider2D> roomsBoxColliders = new System.Collections.Generic.List<BoxCollider2D>();
	public bool isNodeConnectionsSet = false;

	/// <summary>
	/// Counts saved rooms that found no free space while being restored. placeRoomsFromSavedData
	/// shows one alert if it is above zero and then resets it.
	/// </summary>
	private int roomsMovedToInventory;
	/// <summary>
	/// Checked and reset by ShowRoomMoveText, which only acts when it is above zero.
	/// </summary>
	private int roomsMovedToInventoryCount;
	/// <summary>
	/// Session index of the last parent cell registered by placeMultipleRoom with addTosession. Its
	/// other cells use it with codeMulti to find the same record.
	/// </summary>
	private int index;

	/// <summary>
	/// Room code of that parent cell; codeMulti + "_" + index is the key the remaining cells of the
	/// room look up.
	/// </summary>
	string codeMulti = string.Empty;
	private void Awake()
	{
		// The last Ship to run Awake becomes the one all static Instance() callers see.
		instance = this;
		_roomsAnimationsList = new System.Collections.Generic.List<GameObject> ();
	}

	public static Ship Instance()
	{
		return instance;
	}

	/// <summary>
	/// Only the two cell lists and the player manager's crew list are emptied. placedRoomsList,
	/// roomsBoxColliders, _staticRoomParentList and floorWiseRoomDict keep their contents across
	/// calls.
	/// </summary>
	public void clearListData()
	{
		_roomsList.Clear ();
		_staticRoomsList.Clear ();
		// The crew list is cleared only when the player manager has one.
		if (SVPlayerManager.Instance()._crewList != null) {
			SVPlayerManager.Instance()._crewList.Clear ();
		}
	}

	public void setMapSize()
	{
		// Reads the grid size from the tiled map component on this object. It must run before any
		// PathNode index is built, because MAX_COL is the multiplier.
		MAX_COL = this.GetComponent<X_UniTMX.TiledMapComponent>().TiledMap.Width;
		MAX_ROW = GetComponent<X_UniTMX.TiledMapComponent>().TiledMap.Height;
	}

	public void setStaticRoomData(GameObject staticRoomObj)
	{
		// Chooses a tag from the cell's sprite name. Names not listed leave the tag as it was,
		// which is how a lift cell keeps the "lift" tag that LoadShip checks right after this
		// call.
		switch (staticRoomObj.GetComponent<SpriteRenderer> ().sprite.name) {
		case "3":
		case "4":
			{
				staticRoomObj.tag = "sickbayroom";
			}
			break;
		case "9":
		case "10":
		case "13":
		case "14":
			{
				staticRoomObj.tag = "engineeringroom";
			}
			break;
		case "1":
		case "2":
			{
				staticRoomObj.tag = "bridgeroom";
			}
			break;
		case "7":
		case "8":
			{
				staticRoomObj.tag = "conferenceroom";
			}
			break;
		case "5":
		case "6":
			{
				staticRoomObj.tag = "transporterroom";
			}
			break;
		}
	}

	public void SetValuesForChangingShip()
	{
		// Zeroes the player manager's crew counters so the crew for the new ship is numbered from
		// the start.
		SVPlayerManager.Instance().crewIndexes = 0;
		SVPlayerManager.Instance().crewNumber = 0;
	}

	/// <summary>
	/// Creates the room place indicator.
	/// </summary>
	/// <returns>The room place indicator.</returns>
	/// <param name="parentObj">Parent object.</param>
	private GameObject CreateRoomPlaceIndicator(GameObject parentObj)
	{
		// Loads the prefab from Resources and parents it without keeping its world position. It is
		// placed at local (0, 0.825, 0.5) above the cell and starts inactive, and the method
		// returns its nested Canvas/Frame child, not the root.
		GameObject  staticPlacingAlphaObj = null;
		staticPlacingAlphaObj = Instantiate(Resources.Load("Prefabs/ShipView/RoomPlaceIndicator")) as GameObject;
		staticPlacingAlphaObj.name = "RoomPlaceIndicator";
		staticPlacingAlphaObj.transform.SetParent(parentObj.transform, false);
		staticPlacingAlphaObj.transform.localPosition = new Vector3(0.0f, 0.825f, 0.5f);
		staticPlacingAlphaObj.transform.localScale = Vector3.one;
		staticPlacingAlphaObj.SetActive(false);
		GameObject frame = staticPlacingAlphaObj.transform.Find("Canvas/Frame").gameObject;
		return frame;
	}

	private void CreateTransparentLayer(GameObject parentObj)
	{
		GameObject  roomImageTransparentObj = null;
		// Adds the transparent overlay prefab as a child of the cell. No reference is stored, so
		// other code can reach it only through the hierarchy by its name.
		roomImageTransparentObj = Instantiate(Resources.Load("Prefabs/ShipView/RoomTransparentImage")) as GameObject;
		roomImageTransparentObj.name = "RoomTransparentImage";
		roomImageTransparentObj.transform.SetParent(parentObj.transform, false);
	}

	/// <summary>
	/// Loads the ship.
	/// </summary>
	/// <param name="shipCode">Ship code.</param>
	public void LoadShip (string shipCode, bool isFirstTime = true)
	{
		// The order below matters. Crew counters and lists are reset before the loop refills them,
		// and setMapSize runs before any index is computed from MAX_COL.
		Hud.Instance ().bUpdateStorageValues = false;
		string roomName=string.Empty;
		_shipCode=shipCode;
		SetValuesForChangingShip ();
		
		clearListData();
		
		// ADD ZOOM SCRIPT HERE
		var zoomScript = this.gameObject.AddComponent<Zoom>();

		setMapSize();


		// The dictionary indexer throws KeyNotFoundException if shipCode has no ship data entry.
		ShipDataStruct shipData = GameInfoController.Instance ().GetShipsDataDict () [shipCode];
		shipBGCount = shipData.shipbgcount;

		float shipViewCamPosX = 0;
		// Each entry is turned into a string before parsing. A value that fails to parse leaves
		// the coordinate at 0 instead of stopping the load.
		float.TryParse (shipData.shipviewcampos [0] + "", out shipViewCamPosX);
		float shipViewCamPosY = 0;
		float.TryParse (shipData.shipviewcampos [1] + "", out shipViewCamPosY);
		
		// Transform.Find returns null for a missing path, so a ship prefab without a Rooms
		// container makes this line throw.
		Transform rooms = this.transform.Find (shipCode + "_xml/Rooms").transform;
		Camera.main.transform.localPosition = new Vector3 (shipViewCamPosX, shipViewCamPosY, -5);
		
		Transform staticRooms = this.transform.Find (shipCode + "_xml/StaticRooms");
		// Moves the static rooms to z -3, nearer the camera (placed at z -5) than the background
		// layers at z 0.
		staticRooms.transform.localPosition = new Vector3 (0, 0, -3);
		
		// defaultlayeroffsets holds two entries per background layer, X at 2i and Y at 2i+1, so
		// layer 1 reads entries 2 and 3.
		Transform[] defaultLayers = new Transform[shipBGCount];
		for (int applyBGPositon = 0; applyBGPositon < shipBGCount; applyBGPositon++) {
			defaultLayers [applyBGPositon] = this.transform.Find (shipCode + "_xml/Default" + applyBGPositon);
			float defaultLayerPosX = 0;
			float.TryParse (shipData.defaultlayeroffsets [applyBGPositon*2] + "", out defaultLayerPosX);
			float defaultLayerPosY = 0;
			float.TryParse (shipData.defaultlayeroffsets [applyBGPositon*2+1] + "", out defaultLayerPosY);
			defaultLayers [applyBGPositon].transform.localPosition = new Vector3 (defaultLayerPosX, defaultLayerPosY, 0);
		}
		
		
		Transform tempFG = this.transform.Find (shipCode + "_xml/Foreground");
		tempFG.SetParent (ShipView.Instance ().shellFGRoot.transform); //FG layer should be the child of ShipBuildingRootObj
		// A sorting order of 30000 draws the foreground over sprites with lower orders in the same
		// sorting layer.
		tempFG.GetComponent<SpriteRenderer> ().sortingOrder = 30000;
		float FGPosX = 0;
		// foregroundlayerposandscale holds X, Y and one uniform scale. A scale that fails to parse
		// becomes 0, which shrinks the layer to nothing.
		float.TryParse (shipData.foregroundlayerposandscale [0] + "", out FGPosX);
		float FGPosY = 0;
		float.TryParse (shipData.foregroundlayerposandscale [1] + "", out FGPosY);
		float FGScale = 0;
		float.TryParse (shipData.foregroundlayerposandscale [2] + "", out FGScale);
		tempFG.transform.localPosition = new Vector3 (FGPosX, FGPosY, 0);
		tempFG.transform.localScale = new Vector3 (FGScale, FGScale, 1.0f);
		//get SpriteRenderer Components
		SpriteRenderer[] bgRenderers = new SpriteRenderer[shipBGCount];
		for (int i = 0; i < shipBGCount; i++) {
			bgRenderers [i] = Instance ().transform.Find (shipCode + "_xml/Default" + i).GetComponent<SpriteRenderer> ();
		}
		
		// These point at the same containers as rooms and staticRooms. Loop index i below a Rooms
		// child count selects a Rooms child, and higher values select StaticRooms child i minus
		// that count.
		Transform _rooms = this.transform.Find(shipCode+"_xml/Rooms").transform;
		Transform _static = this.transform.Find(shipCode+"_xml/StaticRooms").transform;
		
		int count = _rooms.childCount + _static.childCount;
		
		// The marker sprites under the first child's MapLimits are hidden. Child 1 supplies the
		// top-left corner (MIN_X, MAX_Y), child 0 the bottom-right (MAX_X, MIN_Y), and any further
		// children are only hidden.
		GameObject mapLimits = this.transform.GetChild (0).Find ("MapLimits").gameObject;
		for (int i = 0; i < mapLimits.transform.childCount; i++) {
			mapLimits.transform.GetChild (i).GetComponent<SpriteRenderer> ().enabled = false;
			if (i == 1) {
				MIN_X = mapLimits.transform.GetChild (i).transform.position.x;
				MAX_Y = mapLimits.transform.GetChild (i).transform.position.y;
			} else if (i == 0) {
				MAX_X = mapLimits.transform.GetChild (i).transform.position.x;
				MIN_Y = mapLimits.transform.GetChild (i).transform.position.y;
			}
		}

		// Vector2.Distance accepts the Vector3 arguments through implicit conversion, so only x
		// and y count.
		orthoSize = Vector2.Distance (new Vector3 (MIN_X, MIN_Y), new Vector3 (MAX_X, MAX_Y));

		float shipMinZoomSize = 0;
		float.TryParse (shipData.minmaxzoomsize [0] + "", out shipMinZoomSize);
		float shipMaxZoomSize = 0;
		float.TryParse (shipData.minmaxzoomsize [1] + "", out shipMaxZoomSize);
		
		// The parsed floats are cast to int, so a zoom size of 12.7 becomes 12. The max zoom value
		// is passed twice, as max zoom and as max ortho.
		zoomScript.SetZoomData((int) shipMaxZoomSize, (int) shipMinZoomSize, (int) shipMaxZoomSize, shipBGCount);	// Data is in the format : maxZoom, minZoom, maxOrtho
		
		for (int i = 0; i < count; i++) {
			// Lift cells get no RoomStateMachine component. For them rsm stays this instance, and
			// the _row/_col writes below go to it, not to any scene object.
			RoomStateMachine rsm = new RoomStateMachine ();
			PathNode pNode = new PathNode ();
			// Cells from Rooms become empty, selectable slots, each with a collider, a placement
			// indicator and a transparent overlay.
			if (i < _rooms.childCount) {
				rsm = _rooms.GetChild (i).gameObject.AddComponent<RoomStateMachine> ();
				pNode = _rooms.GetChild (i).gameObject.AddComponent<PathNode> ();
				roomsBoxColliders.Add (_rooms.GetChild (i).gameObject.AddComponent<BoxCollider2D> ());
				rsm.roomType = ShipView.RoomType.EmptyRoom;
				roomName = _rooms.GetChild(i).gameObject.name;

				rsm.roomplaceIndicator = CreateRoomPlaceIndicator(rsm.gameObject);

				CreateTransparentLayer(rsm.gameObject);
			} else {
				// The tag is set from the sprite before the lift test, so only cells still tagged
				// "lift" skip the state machine.
				pNode = _static.GetChild (i - _rooms.childCount).gameObject.AddComponent<PathNode> ();
				setStaticRoomData (pNode.gameObject);
				if (_static.GetChild (i - _rooms.childCount).gameObject.tag != "lift") {
					rsm = _static.GetChild (i - _rooms.childCount).gameObject.AddComponent<RoomStateMachine> ();
					rsm.roomplaceIndicator = CreateRoomPlaceIndicator(rsm.gameObject);

					CreateTransparentLayer(rsm.gameObject);
					
					// Each tag fixes the footprint (width 2, height 1 or 2) and the label. The
					// parent row,col is cleared here and filled in later when setNodeConnection
					// groups neighbouring cells with the same tag.
					if (pNode.gameObject.tag == "sickbayroom") {				//2X1	
						rsm.roomType = ShipView.RoomType.SickBayRoom;
						rsm.multiRoomHeight = 1;
						rsm.multiRoomWidth = 2;
						rsm.setMultiRoomParentRowCol(string.Empty);
						rsm.label = "Sickbay";
						rsm.isMultipleRoom = true;							
						rsm._isRoomStatic = true;
					} else if (pNode.gameObject.tag == "engineeringroom") {			//2x2						
						rsm.multiRoomHeight = 2;
						rsm.multiRoomWidth = 2;
						rsm.setMultiRoomParentRowCol(string.Empty);
						rsm.roomType = ShipView.RoomType.EngineeringRoom;
						rsm.label = "Main Engineering";
						rsm.isMultipleRoom = true;			
						rsm._isRoomStatic = true;
					} else if (pNode.gameObject.tag == "shuttlebay") {				//2X2
						rsm.multiRoomHeight = 2;
						rsm.multiRoomWidth = 2;
						rsm.setMultiRoomParentRowCol(string.Empty);
						rsm.roomType = ShipView.RoomType.ShuttleBay;
						rsm.label = "Shuttlebay";
						rsm.isMultipleRoom = true;	
						rsm._isRoomStatic = true;
					} else if (pNode.gameObject.tag == "cargobay") {				//2X2
						rsm.multiRoomHeight = 2;
						rsm.multiRoomWidth = 2;
						rsm.setMultiRoomParentRowCol(string.Empty);
						rsm.roomType = ShipView.RoomType.ShuttleBay;
						rsm.label = "Cargobay";
						rsm.isMultipleRoom = true;			
						rsm._isRoomStatic = true;
					} else if (pNode.gameObject.tag == "bridgeroom") {			//2X1
						rsm.multiRoomHeight = 1;
						rsm.multiRoomWidth = 2;
						rsm.setMultiRoomParentRowCol(string.Empty);
						rsm.roomType = ShipView.RoomType.BridgeRoom;
						rsm.label = "Bridge Room";
						rsm.isMultipleRoom = true;		
						rsm._isRoomStatic = true;
					} else if (pNode.gameObject.tag == "conferenceroom") {			//2X1
						rsm.multiRoomHeight = 1;
						rsm.multiRoomWidth = 2;
						rsm.setMultiRoomParentRowCol(string.Empty);
						rsm.roomType = ShipView.RoomType.ConferenceRoom;
						rsm.label = "Conference Room";
						rsm.isMultipleRoom = true;					
						rsm._isRoomStatic = true;
					} else if (pNode.gameObject.tag == "transporterroom") {			//2X1
						rsm.multiRoomHeight = 1;
						rsm.multiRoomWidth = 2;
						rsm.setMultiRoomParentRowCol(string.Empty);
						rsm.roomType = ShipView.RoomType.TransporterRoom;
						rsm.label = "Transporter Room";
						rsm.isMultipleRoom = true;	
						rsm._isRoomStatic = true;
					}
				}
				// Every static cell gets a collider, lifts included, so EnableRoomColliders finds
				// one on each loaded cell.
				roomsBoxColliders.Add (_static.GetChild (i - _rooms.childCount).gameObject.AddComponent<BoxCollider2D> ());
				roomName = _static.GetChild(i - _rooms.childCount).gameObject.name;

			}

			// Utility.getRowCol must yield "row,col" from the object name, and int.Parse throws
			// FormatException otherwise. For example, row 2 and col 3 with MAX_COL 10 give _index
			// 23.
			string[] rowCol = Utility.getRowCol(roomName).Split(',');
			pNode._row = int.Parse(rowCol[0].Trim().ToString());
			pNode._col = int.Parse(rowCol[1].Trim().ToString());
			pNode._index = pNode._row * MAX_COL + pNode._col;
			// The same row and col go to the state machine so that RoomStateMachine-based lookups
			// (getRSM, getAdjacentNode) agree with PathNode-based ones.
			if (i < _rooms.childCount) {
				rsm._row = pNode._row;
				rsm._col = pNode._col;
				_roomsList.Add (_rooms.GetChild (i).gameObject);
			} else {
				rsm._row = pNode._row;
				rsm._col = pNode._col;
				_staticRoomsList.Add (_static.GetChild (i - _rooms.childCount).gameObject);
			}
			// Files the node under its col so floorWiseRoomDict lists every cell per col.
			AddRoomToListFloorWise(pNode);
		}
		// Sorting runs once, after every cell has been filed.
		FloorWiseRoomSorting ();


		// Links are built only after both lists are complete, because getNode searches both lists
		// for neighbours.
		setNodeConnection();

		// The ShipView flag limits this to the first load. Room colliders are switched off, and
		// the timed steps run in order: hotspots at 2 s, ShipView.PlaceRoom at 3 s, the tutorial
		// at 3.5 s. Invoke finds these methods by their string names, so renaming them stops the
		// calls without a compile error.
		if (!ShipView.Instance().CreateDefaultCrewOnlyOnce) {
			ShipView.Instance().CreateDefaultCrewOnlyOnce = true;
			EnableRoomColliders(false);
			Invoke("UpdateStaticRoomHotspots", 2.0f);
			ShipView.Instance().Invoke("PlaceRoom",3.0f);
			Invoke("StartShipViewTutorial", 3.5f);
		}

		// The camera starts fully zoomed out. When the ship-view tutorial is complete, the launch
		// zoom is scheduled: maxZoom starts at this size and Update shrinks it once IsShipLoaded
		// fires.
		Camera.main.GetComponent<Camera> ().orthographicSize = Zoom.MAX_ORTHO;
		// IF IN SHIPVIEW, CHECK FOR TUTORIAL AND ZOOM IF NECCESSARY.
		if ((bool)TutorialSessionSavedData.Instance ().GetTutorialData ("SHIPVIEWCOMPLETED")) {
			StartCoroutine (IsShipLoaded ());
			
			maxZoom = Camera.main.GetComponent<Camera> ().orthographicSize;
			zoomLimitOnLoad = Camera.main.GetComponent<Camera> ().orthographicSize * 0.7f;
		}
	}

	private void AddRoomToListFloorWise(PathNode node)
	{

		// A null node is ignored.
		if(node == null)
		{
			return;
		}
		int col;
		List<PathNode> rooms = new List<PathNode>();
		col = node._col;
		if(floorWiseRoomDict == null)
		{
			floorWiseRoomDict = new Dictionary<int, List<PathNode>>();
		}
		// An existing col reuses its stored list, so the Remove and Add below put back the same
		// list with the node appended. A new col gets a fresh one-item list.
		if(floorWiseRoomDict.ContainsKey(col))
		{
			rooms = floorWiseRoomDict[col];
		}
		rooms.Add(node);

		if(floorWiseRoomDict.ContainsKey(col))
		{
			floorWiseRoomDict.Remove(col);
		}
		floorWiseRoomDict.Add(col,rooms);
	}
	private void FloorWiseRoomSorting()
	{
		// Only keys 1 through Count are visited. With keys {0, 1, 2}, Count is 3, so keys 1 and 2
		// are sorted, key 3 is looked up and not found, and key 0 keeps its insertion order.
		if(floorWiseRoomDict != null && floorWiseRoomDict.Count > 0)
		{
			RoomShortCompare roomShort = new RoomShortCompare();
			List<PathNode> rooms = new List<PathNode>();
			for(int i = 0;i < floorWiseRoomDict.Count;i++)		// Sorting rooms according to row
			{
				rooms = null;
				roomShort = null;
				roomShort = new RoomShortCompare();
				if(floorWiseRoomDict.ContainsKey(i+1))
				{
					rooms = floorWiseRoomDict[i+1];
					// List.Sort sorts in place with RoomShortCompare, so the Remove and Add that
					// follow store the same list object again.
					rooms.Sort(roomShort);
					floorWiseRoomDict.Remove(i+1);
					floorWiseRoomDict.Add( i+1,rooms);
				}
			}
		}
	}
	private IEnumerator IsShipLoaded () {
		// Marks the launch zoom as pending, then waits 6 seconds before letting Update start
		// shrinking the camera.
		ShipView.Instance ().zoomShipOnLaunch = true;
		yield return new WaitForSeconds(6.0f);
		AsteroidMovmentScript.inZoomInState = true;
		isShipLoaded = true;
		// Unity's ScreenCapture saves the current frame as Screenshot.png before the zoom sound
		// plays.
		ScreenCapture.CaptureScreenshot ("Screenshot.png");

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ZOOM);
	}

	void Update() {
		// Each frame sets the camera size to maxZoom, then lowers maxZoom by 3.2 units per second.
		// Going from 20 down to a threshold of 10 takes about 3.1 s, and the last size applied is
		// the final value still above Zoom.MIN_ORTH_TO_HIDE_FOREGROUND.
		if (this.maxZoom > Zoom.MIN_ORTH_TO_HIDE_FOREGROUND && isShipLoaded == true) {
			Camera.main.GetComponent<Camera> ().orthographicSize = this.maxZoom;
			this.maxZoom -= Time.deltaTime * 3.2f;
			ShipView.Instance ().zoomShipOnLaunch = false;
		}
	}

	public void StartShipViewTutorial () {
		// Resets the camera size again, because this runs 3.5 s after LoadShip from Invoke.
		Camera.main.GetComponent<Camera> ().orthographicSize = Zoom.MAX_ORTHO;
		// IF IN SHIPVIEW, CHECK FOR TUTORIAL AND ZOOM IF NECCESSARY.
		if (MainDriver.Instance ().IsInShipView () && MainDriver.Instance ()._tutManager != null && MainDriver.Instance ()._tutManager._tutorialGO != null) {
			TutorialStateMachine tsm = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
			if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("SHIPVIEWCOMPLETED"))
			{
				// The NOSHIP setting on the tutorial state machine marks the ship-view tutorial as
				// finished and shows every button instead of resuming a step.
				if (tsm.tutorialSV_CHEAT == "NOSHIP") {			// FINISH SHIPVIEW TUTORIAL 
					TutorialSessionSavedData.Instance().SaveTutorialData("SHIPVIEWCOMPLETED",true);
					TutorialSessionSavedData.Instance().SaveTutorialData("SVENDED",true);
					tsm.ShowAllButton(true);
					return;
				}
				// While a step is resumed, the buttons are hidden and map zooming is turned off on
				// this object's Zoom component.
				tsm.ShowAllButton(false);
				Instance().transform.GetComponent<Zoom>().canZoomOnMap = false;

				// Picks the tutorial state from the last completed step. The first two cases
				// switch unconditionally, and the rest switch only when that state is not already
				// current. An unknown step leaves the state unchanged.
				switch(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView){
				case "CHOOSESHIPCAP":
					tsm.ChangeState<TutorialSVPrebuildInstructions>();
					break;
				case "PREBUILDINS":
					tsm.ChangeState<TutorialSVBuildRoom>();
					break;
				case "BUYROOM":
					if(!tsm.IsCurrentState<TutorialSVBuildRoom>()){
						tsm.ChangeState<TutorialSVBuildRoom>();
					}
					break;
				case "FINISHROOM":
				case "ASSIGNCREW":
				case "COLLRESOURCE":
				case "RUSHROOM":
					if(!tsm.IsCurrentState<TutorialGenerateCommand>()){
						tsm.ChangeState<TutorialGenerateCommand>();
					}
					break;
				case "CREWUNASSIGNED":
					if(!tsm.IsCurrentState<TutorialSVUnassignCrew>()){
						tsm.ChangeState<TutorialSVUnassignCrew>();
					}
					break;
				case "CRQUARTER":
					if(!tsm.IsCurrentState<TutorialSVFinishCRQR>()){
						tsm.ChangeState<TutorialSVFinishCRQR>();
					}
					break;
				case "FINISHCRQR":
					if(!tsm.IsCurrentState<TutorialSVCollectresource>()){
						tsm.ChangeState<TutorialSVCollectresource>();
					}
					break;
				case "TASKINS":
					if(!tsm.IsCurrentState<TutorialRedirectToSystem>()){
						// This step switches by state name after a 2 s delay, running as a
						// coroutine on the tutorial state machine.
						tsm.StartCoroutine(tsm.changeStateWithDelay("TutorialRedirectToSystem", 2.0f));
					}
					break;
				}
			}
		}
	}

	private void UpdateStaticRoomHotspots ()
	{
		// hotspots is declared outside the loop, so a room type with no key of its own
		// (ShuttleBay, ConferenceRoom and any unlisted type) reuses the previous room's string.
		string hotspots = string.Empty;
		for (int i = 0; i < _staticRoomParentList.Count; i++) {
			RoomStateMachine rsm = _staticRoomParentList [i].GetComponent<RoomStateMachine>();
			switch (rsm.GetRoomType()) {
			case ShipView.RoomType.EngineeringRoom:
				hotspots = MVController.Instance().getStringMasterValueBasedOnKey("MainEngineeringL1Hotspots");
				break;
			case ShipView.RoomType.TransporterRoom:
				hotspots = MVController.Instance().getStringMasterValueBasedOnKey("TransporterRoomHotspots");
				break;
			case ShipView.RoomType.BridgeRoom:
				hotspots = MVController.Instance().getStringMasterValueBasedOnKey("BridgeRoomHotspotValues");
				break;
			case ShipView.RoomType.ShuttleBay:
				break;
			case ShipView.RoomType.ConferenceRoom:
				break;
			}

			string[] temp = hotspots.Split('#');
			// A string with fewer than two '#'-separated parts falls back to the bridge values. An
			// empty string splits into one empty part, so a first room with no key also gets the
			// bridge hotspots.
			if(temp.Length<2){	
				hotspots = MVController.Instance().getStringMasterValueBasedOnKey("BridgeRoomHotspotValues"); // Jus For Setting Some Hotspots For Conf and Sickbay 
				temp = hotspots.Split('#');
			}
			rsm.UpdateHotspots(temp);
		}
	}

	public  void setNodeConnection()
	{
		// The flag is false while links are being built and true only after both lists have been
		// processed.
		isNodeConnectionsSet = false;
		for (int i = 0; i < _roomsList.Count; i++) {
			// getAdjacentNode treats WEST and EAST as row minus 1 and row plus 1, so these are
			// horizontal links. Each cell adds only its own outgoing links, and its neighbour adds
			// the reverse link when its own turn comes.
			PathNode temp = getAdjacentNode (_roomsList [i].GetComponent<PathNode> (), Const.DIRECTIONS.WEST);
			if (temp != null) {
				// Connections are only appended here, never cleared.
				_roomsList [i].GetComponent<PathNode> ().connections.Add (temp.GetComponent<PathNode> ());
			}
			temp = getAdjacentNode (_roomsList [i].GetComponent<PathNode> (), Const.DIRECTIONS.EAST);
			if (temp != null)
			{
				_roomsList [i].GetComponent<PathNode> ().connections.Add (temp.GetComponent<PathNode> ());
			}
		}
		for (int i = 0; i < _staticRoomsList.Count; i++) {
			// Static rooms are functional rooms of ship which have been put into map .ex engineering,sickbay etc
			setPropertiesForStaticRooms (_staticRoomsList [i]);
			PathNode temp = getAdjacentNode (_staticRoomsList [i].GetComponent<PathNode> (), Const.DIRECTIONS.WEST);
			if (temp != null) {
				_staticRoomsList [i].GetComponent<PathNode> ().connections.Add (temp.GetComponent<PathNode> ());
			}
			temp = getAdjacentNode (_staticRoomsList [i].GetComponent<PathNode> (), Const.DIRECTIONS.EAST);
			if (temp != null) {
				_staticRoomsList [i].GetComponent<PathNode> ().connections.Add (temp.GetComponent<PathNode> ());
			}
			// Only lift cells get vertical links (NORTH and SOUTH, col minus 1 and col plus 1), so
			// vertical movement edges start only from lifts.
			if (_staticRoomsList [i].tag == "lift") {
				temp = getAdjacentNode (_staticRoomsList [i].GetComponent<PathNode> (), Const.DIRECTIONS.NORTH);
				if (temp != null)
				{
					_staticRoomsList [i].GetComponent<PathNode> ().connections.Add (temp.GetComponent<PathNode> ());
				}
				temp = getAdjacentNode (_staticRoomsList [i].GetComponent<PathNode> (), Const.DIRECTIONS.SOUTH);
				if (temp != null)
				{
					_staticRoomsList [i].GetComponent<PathNode> ().connections.Add (temp.GetComponent<PathNode> ());
				}
			}
		}
		isNodeConnectionsSet = true;
	}

	/// <summary>
	/// Checks the room.
	/// </summary>
	/// <param name="tag">Tag.</param>
	/// <param name="node">Node.</param>
	public void checkRoom2x2 (string tag, PathNode node)
	{
		// The given node is treated as the top-left cell of a 2x2 group, and its EAST, SOUTH and
		// SOUTHEAST neighbours are checked. For a group covering rows 4-5 and cols 2-3, the call
		// on (4,2) matches all three and stamps "4,2" as the parent on all four cells. The call on
		// (5,2) returns at its east neighbour (6,2) unless that cell is missing or shares the tag.
		List<RoomStateMachine> rsmObj = new List<RoomStateMachine> ();
		RoomStateMachine rsm = null;
		if (node != null) {
			if (node.gameObject.tag == tag) {
				rsm = node.gameObject.GetComponent<RoomStateMachine> ();
				rsmObj.Add (rsm);
			} else {
				return;
			}
		}
		// A neighbour that is missing is skipped instead of ending the check. A neighbour that
		// exists with another tag ends the method before the node is recorded as a parent.
		PathNode temp = getAdjacentNode (node, Const.DIRECTIONS.EAST);
		if (temp != null) {
			if (temp.gameObject.tag == tag) {
				rsm = temp.gameObject.GetComponent<RoomStateMachine> ();
				rsmObj.Add (rsm);
			} else {
				return;
			}
		}
		temp = getAdjacentNode (node, Const.DIRECTIONS.SOUTH);
		if (temp != null) {
			if (temp.gameObject.tag == tag) {
				rsm = temp.gameObject.GetComponent<RoomStateMachine> ();
				rsmObj.Add (rsm);
			} else {
				return;
			}
		}
		temp = getAdjacentNode (node, Const.DIRECTIONS.SOUTHEAST);
		if (temp != null) {
			if (temp.gameObject.tag == tag) {
				rsm = temp.gameObject.GetComponent<RoomStateMachine> ();
				rsmObj.Add (rsm);
			} else {
				return;
			}
		}
		
		// The node is recorded as a parent when it reaches here, but the parent row,col is written
		// only when all four cells matched.
		_staticRoomParentList.Add (node.gameObject);
		if (rsmObj.Count == 4) {
			for (int i = 0; i < rsmObj.Count; i++) {
				rsmObj [i].setMultiRoomParentRowCol(node._row + "," + node._col);
			}
		}
	}


	public void checkRoom (string tag, PathNode node)
	{
		List<RoomStateMachine> rsmObj = new List<RoomStateMachine> ();
		string nodeAccRowCol = string.Empty;
		// Pairs a 2x1 room horizontally, with the WEST neighbour (row minus 1) as parent. For a
		// sickbay at (3,5) and (4,5), the call on (3,5) finds no matching west cell and marks
		// itself "3,5". The call on (4,5) finds (3,5), adds it to the parent list and marks both
		// "3,5". The result is the same in either call order.
		if (node.gameObject.tag == tag) {
			RoomStateMachine rsm = node.gameObject.GetComponent<RoomStateMachine> ();
			nodeAccRowCol = node._row + "," + node._col;
			rsmObj.Add (rsm);
			PathNode temp = getAdjacentNode (node, Const.DIRECTIONS.WEST);
			if (temp != null && temp.gameObject.tag == tag) {
				rsm = temp.gameObject.GetComponent<RoomStateMachine> ();
				rsmObj.Add (rsm);
				// set parent room
				nodeAccRowCol = temp._row + "," + temp._col;
				_staticRoomParentList.Add (temp.gameObject);
			}
			for (int i = 0; i < rsmObj.Count; i++) {
				rsmObj [i].setMultiRoomParentRowCol (nodeAccRowCol);
			}
		}
	}

	/// <summary>
	/// Sends each tagged static cell to the matching grouping check, 2x1 tags to checkRoom and 2x2
	/// tags to checkRoom2x2. Lifts and other tags are left ungrouped.
	/// </summary>
	public void setPropertiesForStaticRooms (GameObject staticRoomObj)
	{
		PathNode node = staticRoomObj.GetComponent<PathNode> ();

		if (node != null) {
			if (node.gameObject.tag == "sickbayroom") {				//2X1				
				checkRoom ("sickbayroom", node);
			}		
		
			if (node.gameObject.tag == "bridgeroom") {				//2X1
				checkRoom ("bridgeroom", node);
			}
		
			if (node.gameObject.tag == "conferenceroom") {				//2X1
				checkRoom ("conferenceroom", node);
			}
			
			if (node.gameObject.tag == "cargobay") {				//2X1
				checkRoom ("cargobay", node);
			}
			
			if (node.gameObject.tag == "transporterroom") {				//2X1
				checkRoom ("transporterroom", node);
			} 
			
			if (node.gameObject.tag == "shuttlebay") {				//2x2
				checkRoom2x2 ("shuttlebay", node);
			} 
			
			if (node.gameObject.tag == "engineeringroom") {				//2x2
				checkRoom2x2 ("engineeringroom", node);
			}
		}
	}

	/// <summary>
	/// Places the rooms from saved data.
	/// </summary>
	public void placeRoomsFromSavedData (string message)
	{
		List<RoomSessionData> list_Of_Sessionrooms = new List<RoomSessionData>();	// Without Allready Constructed rooms
		List<RoomSessionData> rsd = new List<RoomSessionData>();					// With Allready Constructed Rooms.
		List<RoomSessionData> playerRooms = new List<RoomSessionData> ();
		List<RoomSessionData> neutralRooms = new List<RoomSessionData> ();
		// Only rooms flagged isInShip are restored. Rooms elsewhere stay in the saved data
		// untouched.
		foreach (string key in SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip.Keys) {
			RoomSessionData rsData = SessionRoomSavedData.Instance ().getRoomSavedData (key);

			if (rsData.isInShip == false) {
				continue;
			}
			// Saved records are placed in three groups: first those with roomType 2 and roomState
			// 1, then those in the listed states, then the rest. The order matters because 1x1
			// rooms take the first empty cell, and multi-cell rooms take the first space ShipView
			// finds.
			if (rsData.roomType == 2 && rsData.roomState == 1) {
				playerRooms.Add(rsData);
				continue;
			}
			if((rsData.roomState == 2 || rsData.roomState == 6|| rsData.roomState == 5 || rsData.roomState == 11 || rsData.roomState == 10 || rsData.roomState == 4 || rsData.roomState == 7 ||rsData.roomState == 8 || rsData.roomState == 12)){	// for regular situation
				neutralRooms.Add(rsData);
			}
			else{
				rsd.Add(rsData);
			}

		}

		// Concatenating the groups keeps their priority, and within a group the dictionary's
		// enumeration order is kept.
		for (int i = 0; i < playerRooms.Count; i++) {
			list_Of_Sessionrooms.Add (playerRooms [i]);
		}
		for (int i = 0; i < neutralRooms.Count; i++) {
			list_Of_Sessionrooms.Add (neutralRooms [i]);
		}
		for (int i = 0; i < rsd.Count; i++) {
			list_Of_Sessionrooms.Add (rsd [i]);
		}
		for (int i = 0; i < list_Of_Sessionrooms.Count; i++) {
			placeRoomsDirectly (list_Of_Sessionrooms [i]);
		}

		neutralRooms.Clear ();
		neutralRooms = null;
		playerRooms.Clear ();
		playerRooms = null;
		rsd.Clear ();
		rsd = null;
		list_Of_Sessionrooms.Clear ();
		list_Of_Sessionrooms = null;
		// One alert per restore reports every room that went to the inventory, with message as its
		// text.
		if (roomsMovedToInventory > 0) {
			roomsMovedToInventory = 0;
			PopUp.Instance ().CreateAlertWithOneButton ("ALERT_TITLE", message, "OK", null, false);
		}
	}

	/// <summary>
	/// Places the rooms directly.
	/// </summary>
	/// <param name="savedRoomData">Saved room data.</param>
	public void placeRoomsDirectly (RoomSessionData savedRoomData)
	{
		// The room's data is looked up by its saved code; both branches use it.
		RoomDataStruct rd = Utility.getRoomData (savedRoomData.code);



		// A 1x1 room takes the first cell still typed EmptyRoom and becomes its own parent, with
		// image index 0.
		if (savedRoomData.multiRoomHeight == 1 && savedRoomData.multiRoomWidth == 1) {
			GameObject room = GetRoomObjectWithType (ShipView.RoomType.EmptyRoom, false);
			// With no empty cell left, the saved room moves to the inventory and the counter for
			// the restore alert is incremented.
			if (room == null) {
				// Add rooms to inventory
				// show message.
				roomsMovedToInventory ++;
				SessionRoomSavedData.Instance().addRoomInInventary(savedRoomData);
				return;
			}
			RoomStateMachine rsm = room.GetComponent<RoomStateMachine> ();
			rsm.imageIndex = 0;
			rsm.setMultiRoomParentRowCol( rsm._row + "," + rsm._col);
			rsm.isMultipleRoom = false;
			rsm.multiRoomHeight = savedRoomData.multiRoomHeight;
			rsm.multiRoomWidth = savedRoomData.multiRoomWidth;
			placeMultipleRoom (room, rd, (ShipView.RoomState)savedRoomData.roomState, true, savedRoomData, false, false, false);
		} else {
			//is there enough place to place the room 
			GameObject arrivalNodeRoom = ShipView.Instance().checkForRoomPlacement(savedRoomData.multiRoomHeight,savedRoomData.multiRoomWidth);
			if(arrivalNodeRoom!=null){
				/// place the "ghost" so movedRoomsList is populated with it
				ShipView.Instance().canPlaceRoom(savedRoomData.multiRoomHeight,savedRoomData.multiRoomWidth,arrivalNodeRoom,false);
				//go th the list of rsm - multipleRoomsList and assign the values taeken from the room_session_data
				string multiParentRowCol = string.Empty;
				for (int i = 0; i < ShipView.Instance().multipleRoomsList.Count; i++) {
					RoomStateMachine rsm = ShipView.Instance().multipleRoomsList[i];
					if (i == 0)
					{
						multiParentRowCol = rsm._row + "," + rsm._col;
					}
					rsm.imageIndex = i;
					rsm.setMultiRoomParentRowCol(multiParentRowCol);
					rsm.isMultipleRoom = true;
					rsm.multiRoomHeight = savedRoomData.multiRoomHeight;
					rsm.multiRoomWidth = savedRoomData.multiRoomWidth;
					
					// Restored cells go through the saved-data path of placeMultipleRoom, with
					// isFromInventory true, which also lets crew rooms create their crew.
					placeMultipleRoom (rsm.gameObject, rd, (ShipView.RoomState)savedRoomData.roomState, true, savedRoomData, false, false, false);
				}
			}else{
				//put it in the inveroty
				roomsMovedToInventory ++;
				SessionRoomSavedData.Instance().addRoomInInventary(savedRoomData);
			}
		}
	}

	public void ShowRoomMoveText(bool isFromShipLoading)
	{

		// Acts only when some rooms were counted as moved: it refreshes the inventory button,
		// schedules the level text change and resets the count. The alert action is set only when
		// the call comes from ship loading.
		if(roomsMovedToInventoryCount > 0 )
		{
			ShipView.Instance()._uiManager.RoomInventoryButton();
			ShipView.Instance().CallInvokeForChangeLevelText();
			roomsMovedToInventoryCount = 0;
			if (isFromShipLoading)
			{
				ShipView.Instance()._uiManager.SetAlertWithOneButtonAction(isFromShipLoading);
			}
		}
	}

	/// <summary>
	/// Gets the adjacent node point.
	/// </summary>
	/// <returns>The adjacent node point.</returns>
	/// <param name="referenceTile">point</param>
	/// <param name="direction">Dir.</param>
	public RoomStateMachine getAdjacentNode(RoomStateMachine referenceTile, Const.DIRECTIONS direction)
	{
		// Direction offsets treat row as the horizontal axis and col as the vertical one: EAST is
		// row plus 1 and SOUTH is col plus 1. From (3,5), NORTHEAST gives (4,4). A null reference,
		// CENTER or an empty grid position gives null.
		if (referenceTile == null) {
			return null;
		}
		switch(direction) {
		case Const.DIRECTIONS.NORTH:
			return getRSM(referenceTile._row, referenceTile._col-1);
		case Const.DIRECTIONS.NORTHEAST:
			return getRSM(referenceTile._row+1, referenceTile._col-1);
		case Const.DIRECTIONS.EAST:
			return getRSM(referenceTile._row+1, referenceTile._col);
		case Const.DIRECTIONS.SOUTHEAST:
			return getRSM(referenceTile._row+1, referenceTile._col+1);
		case Const.DIRECTIONS.SOUTH:
			return getRSM(referenceTile._row, referenceTile._col+1);
		case Const.DIRECTIONS.SOUTHWEST:
			return getRSM(referenceTile._row-1, referenceTile._col+1);
		case Const.DIRECTIONS.WEST:
			return getRSM(referenceTile._row-1, referenceTile._col);
		case Const.DIRECTIONS.NORTHWEST:
			return getRSM(referenceTile._row-1, referenceTile._col-1);
		}
		return null;
	}
	public PathNode getAdjacentNode(PathNode referenceNode, Const.DIRECTIONS direction)
	{
		// Same offsets for PathNodes, except that CENTER returns the node itself. There is no null
		// check, so a null reference node throws for every direction but CENTER.
		switch(direction) {
		case Const.DIRECTIONS.CENTER:
			return referenceNode;
		case Const.DIRECTIONS.NORTH:
			return getNode(referenceNode._row, referenceNode._col-1);
		case Const.DIRECTIONS.NORTHEAST:
			return getNode(referenceNode._row+1, referenceNode._col-1);
		case Const.DIRECTIONS.EAST:
			return getNode(referenceNode._row+1, referenceNode._col);
		case Const.DIRECTIONS.SOUTHEAST:
			return getNode(referenceNode._row+1, referenceNode._col+1);
		case Const.DIRECTIONS.SOUTH:
			return getNode(referenceNode._row, referenceNode._col+1);
		case Const.DIRECTIONS.SOUTHWEST:
			return getNode(referenceNode._row-1, referenceNode._col+1);
		case Const.DIRECTIONS.WEST:
			return getNode(referenceNode._row-1, referenceNode._col);
		case Const.DIRECTIONS.NORTHWEST:
			return getNode(referenceNode._row-1, referenceNode._col-1);
		}
		return null;
	}

	/// <summary>
	/// Gets the node.
	/// </summary>
	/// <returns>The node.</returns>
	/// <param name="row">Row.</param>
	/// <param name="col">Col.</param>
	public PathNode getNode (int row, int col)
	{
		// A linear search of both lists by flat index. The index is unique only while col stays
		// within 0 to MAX_COL minus 1: with MAX_COL 10, row 2 col -1 gives 19, the same index as
		// row 1 col 9.
		int index = row * MAX_COL + col;

		foreach (GameObject node in _roomsList) {
			if (node.GetComponent<PathNode>()._index == index) {
				return node.GetComponent<PathNode>() ;
			}
		}		
		foreach (GameObject node in _staticRoomsList) {
			if (node.GetComponent<PathNode>()._index == index) {
				return node.GetComponent<PathNode>() ;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Gets the node at row col.
	/// </summary>
	/// <returns>The node at row col.</returns>
	/// <param name="row">Row.</param>
	/// <param name="col">Col.</param>
	public RoomStateMachine getRSM (int row, int col)
	{
		// The same search as getNode, returning the RoomStateMachine instead. Lift cells have
		// none, so a position that holds a lift yields null.
		int index = row * MAX_COL + col;

		foreach (GameObject node in _roomsList) {
			if (node.GetComponent<PathNode>()._index == index) {
				return node.GetComponent<RoomStateMachine>() ;
			}
		}		
		foreach (GameObject node in _staticRoomsList) {
			if (node.GetComponent<PathNode>()._index == index) {
				return node.GetComponent<RoomStateMachine>() ;
			}
		}
		return null;
	}

	public List<RoomStateMachine> GetAllStorageRoomsInShipByType(ShipView.RoomType type)
	{
		// Only cells in _roomsList are considered. Each cell is mapped to its parent room through
		// ShipView.getParentRoom, and duplicates are dropped, so a multi-cell storage room appears
		// once.
		List<RoomStateMachine> rsmList = new List<RoomStateMachine>();
		for(int i = 0 ; i < _roomsList.Count ; i++)
		{
			RoomStateMachine rsm = _roomsList[i].GetComponent<RoomStateMachine>();
			RoomStateMachine parentRoomsm = ShipView.Instance().getParentRoom(rsm.gameObject).GetComponent<RoomStateMachine>();
			if(parentRoomsm!=null)
			{
				if(parentRoomsm.GetRoomType() == type)
				{
					if(!rsmList.Contains(parentRoomsm))
					{
						rsmList.Add(parentRoomsm);	// added parent Room.
					}
				}
			}
		}
		return rsmList;
	}
	public bool CheckRoomAvailableInMapWithType(ShipView.RoomType _rType) {
		    bool roomAvailable = false; 
			// Compares the roomType field of each cell and stops at the first match, so any cell
			// of a multi-cell room is enough.
			for(int i = 0;i < _roomsList.Count;i++)
			{
				if (_roomsList[i].GetComponent<RoomStateMachine>().roomType == _rType) {
					roomAvailable = true;	
					break;
				}	
			}
			return roomAvailable;
	}

	public GameObject getRoomObjectUsingRowAndCol(int row, int col)
	{
		// Returns the first cell in _roomsList with this row and col, or null.
		GameObject roomObject = null;
		for(int i=0;i<_roomsList.Count;i++)
		{
			GameObject room = _roomsList[i];
			if(room.GetComponent<RoomStateMachine>()._row==row && room.GetComponent<RoomStateMachine>()._col==col)
			{
				roomObject=room;
				break;
			}
		}
		return roomObject;
	}
	public GameObject getStaticRoomObjectUsingRowAndCol(int row, int col)
	{
		GameObject roomObject = null;
		for(int i=0;i<_staticRoomsList.Count;i++)
		{
			GameObject room = _staticRoomsList[i];
			// Cells without a RoomStateMachine (lifts) are skipped before their row and col are
			// read.
			if(room.GetComponent<RoomStateMachine>() != null && room.GetComponent<RoomStateMachine>()._row==row && room.GetComponent<RoomStateMachine>()._col==col)
			{
				roomObject=room;
				break;
			}
		}
		return roomObject;
	}

	public RoomStateMachine GetFreeTrainingRoomWithType(ShipView.RoomType _roomType)
	{
		// Collects every cell of the type, so a multi-cell room contributes each of its cells.
		List<RoomStateMachine> trainingRoomsList = new List<RoomStateMachine>();
		RoomStateMachine rsm = null;
		RoomStateMachine trainingRsm = null;
		for(int i=0;i<_roomsList.Count;i++)
		{
			rsm = _roomsList[i].GetComponent<RoomStateMachine>();
			if(rsm.roomType==_roomType && !trainingRoomsList.Contains(rsm))
			{
				trainingRoomsList.Add(rsm);
			}
		}
		
		// Prefers the first Idle cell, falls back to the first cell of the type, and returns null
		// when there is none.
		if(trainingRoomsList.Count>0)
		{
			for(int i=0;i<trainingRoomsList.Count;i++)
			{
				if(trainingRoomsList[i].GetRoomState()==ShipView.RoomState.Idle)
				{
					trainingRsm = trainingRoomsList[i];
					break;
				}
			}
			if(trainingRsm==null)
			{
				trainingRsm = trainingRoomsList[0];
			}
		}else{
			trainingRsm = null;	
		}
		return trainingRsm;
	}

	public GameObject GetRoomObjectWithType(ShipView.RoomType _roomType, bool flag= false)
	{
		GameObject room = null;
		for(int i=0;i<_roomsList.Count;i++)
		{
			GameObject candidate = _roomsList[i];
			if(candidate.GetComponent<RoomStateMachine>().roomType==_roomType)
			{
				room = candidate;
				break;
			}
		}
		// With flag set, the type search is overridden by the middle cell of _roomsList whatever
		// its type; 9 cells give index 4. An empty list throws ArgumentOutOfRangeException here.
		if (flag) {
			room=_roomsList[_roomsList.Count/2];
		}
		return room;
	}

	public List<string> GetRoomObjectWithState(ShipView.RoomState _roomState1, ShipView.RoomState _roomState2)
	{
		List<string> _tempList = new List<string>();
		// Adds a code once per matching cell, so a multi-cell room in one of the states puts its
		// code in the list several times.
		for(int i=0;i<_roomsList.Count;i++)
		{
			GameObject room=_roomsList[i];
			if(room.GetComponent<RoomStateMachine>().roomState==_roomState1
			   ||
			   room.GetComponent<RoomStateMachine>().roomState==_roomState2)
			{
				_tempList.Add(room.GetComponent<RoomStateMachine>().code);
			}
		}
		return _tempList;
	}
	public int GetRoomsCountWithType(ShipView.RoomType _rType) {
		int roomCount = 0;
		
		for (int i=0; i< _roomsList.Count; i++) {
			RoomStateMachine rsm = _roomsList[i].GetComponent<RoomStateMachine>();
			
			// A multi-cell room is counted only at its parent cell, the one whose parent row,col
			// equals its own. For example, a 2x1 room at (3,5) and (4,5) counts once, at (3,5).
			if(rsm.isMultipleRoom){
				if( rsm.getMultiRoomParentRowCol() == (rsm._row+","+rsm._col) &&  rsm.roomType == _rType){
					roomCount++;
				}
			}else{
				if (rsm.GetRoomType() == _rType) {
					roomCount++;
				}
			}
		}
		return roomCount;
	}
	public int GetRoomsCountWithState(ShipView.RoomState _rState) {
		int roomCount = 0;
		
		for (int i=0; i< _roomsList.Count; i++) {
			RoomStateMachine rsm = _roomsList[i].GetComponent<RoomStateMachine>();
			
			if(rsm.isMultipleRoom){
				// Same parent-only rule as the type count, applied to state.
				if(rsm.getMultiRoomParentRowCol() == (rsm._row+","+rsm._col) &&  rsm.GetRoomState() == _rState){
					roomCount++;
				}
			}else{
				if (rsm.GetRoomState() == _rState) {
					roomCount++;
				}
			}
		}
		return roomCount;
	}
	public int GetRoomsCountWithState(ShipView.RoomState _rState1, ShipView.RoomState _rState2) {
		int roomCount = 0;
		
		for (int i=0; i< _roomsList.Count; i++) {
			RoomStateMachine rsm = _roomsList[i].GetComponent<RoomStateMachine>();
			
			if(rsm.isMultipleRoom){
				// Counts a multi-cell room once, at its parent, if it is in either state.
				if( (rsm.getMultiRoomParentRowCol() == (rsm._row+","+rsm._col) && rsm.GetRoomState() == _rState1 )
			  		|| (rsm.getMultiRoomParentRowCol() == (rsm._row+","+rsm._col) &&  rsm.GetRoomState() == _rState2) ){
				
					roomCount++;
				}
			}else{
				if (rsm.GetRoomState() == _rState1 || rsm.GetRoomState() == _rState2) {
					roomCount++;
				}
			}
		}
		return roomCount;
	}
	//for getting how many rooms is placed in the map which is not empty
	public int GetPlacedRoomsCount() {
		int roomCount = 0;
		
		for (int i=0; i< _roomsList.Count; i++) {
			RoomStateMachine rsm = _roomsList[i].GetComponent<RoomStateMachine>();
			
			// A single-cell room is its own parent (placeRoomsDirectly sets that), so it counts.
			// Multi-cell rooms count at their parent cell, and empty slots are excluded by type.
			if( rsm.getMultiRoomParentRowCol() == ( rsm._row+","+rsm._col) && rsm.roomType != ShipView.RoomType.EmptyRoom){
				roomCount++;
			}
		}
		return roomCount;
	}


	/// <summary>
	/// Places the multiple room.
	/// </summary>
	/// <param name="roomObj">Room object.</param>
	/// <param name="storeRoomData">Store room data.</param>
	/// <param name="roomData">Room data.</param>
	public void placeMultipleRoom (GameObject roomObj, RoomDataStruct storeRoomData, RoomSessionData roomData, bool isPlacingParent = false)
	{
	
		RoomStateMachine rsm = roomObj.GetComponent<RoomStateMachine> ();
		// The session record takes the cell's current grid position, so the saved data follows
		// where the room was placed.
		roomData._row = rsm._row;
		roomData._col = rsm._col;
		roomData.roomCategory = roomData.roomCategory;
		roomData.resourceType = roomData.resourceType;

		rsm.upgradeUnlockLevels = storeRoomData.upgradeUnlockLevels;
		rsm.UpdateHotspots (storeRoomData.hotspots);
		rsm.associatedTrainingCode = storeRoomData.associatedTraining;
		// The stored room type is derived from the category and resource type and replaces any
		// earlier value before the record is applied to the state machine.
		roomData.roomType =  (int)ShipView.Instance().GetStoreRoomType(roomData.roomCategory, roomData.resourceType);
		SessionRoomSavedData.Instance ().SetRoomDataToStateMachine (rsm, roomData);
		SetGenericImageForRoomConstruction (rsm);

		// Crew are created only for crew rooms that are past construction and only when placing
		// the parent. The crew list comes from the parent room found through ShipView.
		if (rsm.roomType == ShipView.RoomType.CrewRoom && rsm.roomState != ShipView.RoomState.Construction && isPlacingParent == true) {
			RoomStateMachine parentRoomSm = ShipView.Instance ().getParentRoom (rsm.gameObject).GetComponent<RoomStateMachine> ();

			// With no assigned characters, one crew member is created with an empty code.
			if (parentRoomSm.assignedCharCodes == null ||  parentRoomSm.assignedCharCodes.Count < 1) {

				SVPlayerStateMachine crewSM = SVPlayerManager.Instance ().CreateCrew (roomObj, true, string.Empty, true);
				crewSM._crewRoomParent = rsm.gameObject;
				rsm.parentCrew = crewSM.code;
			} else {
				// Each assigned entry is split on commas and its first field used as the character
				// code. parentCrew ends up holding the code of the last crew member created.
				for (int indx = 0; indx < parentRoomSm.assignedCharCodes.Count; indx++) {
					string[] strArray = parentRoomSm.assignedCharCodes [indx].Split (new char[] { ',' });
					string charCode = strArray [0];

					SVPlayerStateMachine crewSM = SVPlayerManager.Instance ().CreateCrew (roomObj, true, charCode, true);
					crewSM._crewRoomParent = rsm.gameObject;
					rsm.parentCrew = crewSM.code;
				}
			}

		} 
		// Only these states are passed to ShipView.changeRoomState. Any other state stays as the
		// session data set it.
		if(rsm.roomState == ShipView.RoomState.Idle || rsm.roomState == ShipView.RoomState.Assigned || rsm.roomState == ShipView.RoomState.Collection || rsm.roomState == ShipView.RoomState.Damaged || rsm.roomState == ShipView.RoomState.Repair || rsm.roomState == ShipView.RoomState.Training
		   || rsm.roomState == ShipView.RoomState.Upgrade || rsm.roomState == ShipView.RoomState.Construction || rsm.roomState == ShipView.RoomState.Decay) {
			ShipView.Instance().changeRoomState (rsm.roomState, rsm);
		}
		// The list records each room object once, however often it is placed.
		if (!placedRoomsList.Contains (roomObj)) {
			placedRoomsList.Add (roomObj);
		}
	}

	public void SetGenericImageForRoomConstruction(RoomStateMachine rsm)
	{

		// The dictionary indexer throws if the room's code has no room data. Sizes not listed, and
		// image indexes outside a size's range, keep the current _uiSprite, which is still copied
		// to the renderer below.
		switch(GameInfoController.Instance().GetRoomDataDict()[rsm.code].roomSize)
		{
		case ("1x1"):
			{
				rsm._uiSprite = ShipView.Instance().roomImagesDict["o1_0"];
			}
			break;
		case ("1x2"):
			{
				if(rsm.imageIndex == 0)
				{
					rsm._uiSprite = ShipView.Instance().roomImagesDict["o347_0"];
				}
				if(rsm.imageIndex == 1)
				{
					rsm._uiSprite = ShipView.Instance().roomImagesDict["o347_2"];
				}
			}
			break;
		case ("1x3"):
			{
				if(rsm.imageIndex == 0)
				{
					rsm._uiSprite = ShipView.Instance().roomImagesDict["o347_0"];
				}
				if(rsm.imageIndex == 1)
				{
					rsm._uiSprite = ShipView.Instance().roomImagesDict["o347_1"];
				}
				if(rsm.imageIndex == 2)
				{
					rsm._uiSprite = ShipView.Instance().roomImagesDict["o347_2"];
				}
			}
			break;
		case ("2x2"):
			{
				// In a 2x2 room, image indexes 0 and 2 share one sprite and 1 and 3 share the
				// other.
				if (rsm.imageIndex == 0 || rsm.imageIndex == 2) {
					rsm._uiSprite = ShipView.Instance().roomImagesDict["o347_0"];
				}
				if (rsm.imageIndex == 1 || rsm.imageIndex == 3) {
					rsm._uiSprite = ShipView.Instance().roomImagesDict["o347_2"];
				}
			}
			break;
		}
		rsm.GetComponent<SpriteRenderer>().sprite = rsm._uiSprite;
	}
	public void placeMultipleRoom (GameObject roomObj, RoomDataStruct roomData, ShipView.RoomState roomState, bool isFromInventory, RoomSessionData roomSavedData= null, bool zoomOnRoom = false, bool addTosession = false, bool isFromMultipleRoom = false)
	{
		// Session data comes from one of three paths. A new placement (addTosession) registers a
		// record. A restore (roomSavedData) updates the given record. Otherwise a parent cell gets
		// a fresh record that is applied to the state machine but not registered with
		// SessionRoomSavedData here.
		RoomStateMachine rsm = roomObj.GetComponent<RoomStateMachine>();
		RoomSessionData roomSessionData = null;
		if (addTosession) {
			// Only the parent cell registers a new record, under the current indexCount, and it
			// remembers the code and index in codeMulti and index.
			if (rsm.multiParentRowCol == (rsm._row + "," + rsm._col)) {	
				codeMulti = roomData.code;
				index = SessionRoomSavedData.Instance ().indexCount;
				roomSessionData = SessionRoomSavedData.Instance ().addRoomToShip (roomData.code, index);
				roomSessionData._row = rsm._row;
				roomSessionData._col = rsm._col;
				roomSessionData.multiParentRowCol = rsm.multiParentRowCol;
				roomSessionData.multiRoomHeight = rsm.multiRoomHeight;
				roomSessionData.multiRoomWidth = rsm.multiRoomWidth;
				roomSessionData.roomCategory = roomData.roomCategory;
				roomSessionData.resourceType = roomData.resourceType;
				roomSessionData.isInShip = true;
				rsm._index = index;		//Adding for DeploymentCrewAppearing on placed Room
				rsm._placeRoom = true;	//Adding for DeploymentCrewAppearing on placed Room
				rsm._isFromInventory = isFromInventory;		//Adding for DeploymentCrewAppearing on placed Room
				roomSessionData.roomType =  (int)ShipView.Instance().GetStoreRoomType(roomData.roomCategory, roomData.resourceType);
				SessionRoomSavedData.Instance ().SetRoomDataToStateMachine (rsm, roomSessionData);
			} else {
				// Non-parent cells look up the record the parent registered, so the parent must be
				// placed first in the same sequence; otherwise codeMulti and index still hold an
				// earlier room's values.
				roomSessionData = SessionRoomSavedData.Instance().getRoomSavedData(codeMulti + "_" + index);
				roomSessionData._row = rsm._row;
				roomSessionData._col = rsm._col;
				roomSessionData.multiParentRowCol = rsm.multiParentRowCol;
				roomSessionData.multiRoomHeight = rsm.multiRoomHeight;
				roomSessionData.multiRoomWidth = rsm.multiRoomWidth;
				roomSessionData.roomCategory = roomData.roomCategory;
				roomSessionData.resourceType = roomData.resourceType;
				roomSessionData.isInShip = true;
				rsm._placeRoom = true;
				rsm._isFromInventory = isFromInventory;
				roomSessionData.roomType =  (int)ShipView.Instance().GetStoreRoomType(roomData.roomCategory, roomData.resourceType);
				SessionRoomSavedData.Instance().SetRoomDataToStateMachine (rsm, roomSessionData);
			}
			
		}else if(roomSavedData != null){
				
				// A restored record is updated with the cell's current position and footprint and
				// marked as in the ship before it is applied.
				roomSavedData._row = rsm._row;
				roomSavedData._col = rsm._col;
				roomSavedData.multiParentRowCol = rsm.multiParentRowCol;
				roomSavedData.multiRoomHeight = rsm.multiRoomHeight;
				roomSavedData.multiRoomWidth = rsm.multiRoomWidth;
				roomSavedData.isInShip = true;
				SessionRoomSavedData.Instance ().SetRoomDataToStateMachine (rsm, roomSavedData);
		} else if (roomSessionData == null && rsm.multiParentRowCol == (rsm._row + "," + rsm._col)) {
			roomSessionData = new RoomSessionData();
			roomSessionData.label = rsm.label;
			roomSessionData.code = rsm.code;
			roomSessionData.categoryCode = rsm.categoryCode;
			roomSessionData._col = rsm._col;
			roomSessionData._row = rsm._row;
			roomSessionData.multiParentRowCol = rsm.multiParentRowCol;
			roomSessionData.multiRoomHeight = rsm.multiRoomHeight;
			roomSessionData.multiRoomWidth = rsm.multiRoomWidth;
			roomSessionData.roomID = rsm.roomID;
			roomSessionData.roomCategory = roomData.roomCategory;
			roomSessionData.resourceType = roomData.resourceType;
			roomSessionData.isInShip = true;
			rsm._placeRoom = true;
			rsm._isFromInventory = isFromInventory;		//Adding for DeploymentCrewAppearing on placed Room
			roomSessionData.roomType =  (int)ShipView.Instance().GetStoreRoomType(roomData.roomCategory, roomData.resourceType);
			SessionRoomSavedData.Instance ().SetRoomDataToStateMachine (rsm, roomSessionData);
		}

		// These run on every path, including non-parent cells that got no session data.
		rsm.upgradeUnlockLevels = roomData.upgradeUnlockLevels;
		rsm.UpdateHotspots (roomData.hotspots);
		rsm.associatedTrainingCode = roomData.associatedTraining;

		SetGenericImageForRoomConstruction (rsm);

		// Crew creation is the same as in the other overload, but here it is gated on
		// isFromInventory, not on a parent flag, so it runs for each restored crew-room cell that
		// is past construction.
		if (rsm.roomType == ShipView.RoomType.CrewRoom && roomState != ShipView.RoomState.Construction && isFromInventory == true) {
			RoomStateMachine parentRoomSm = ShipView.Instance ().getParentRoom (rsm.gameObject).GetComponent<RoomStateMachine> ();
			if (parentRoomSm.assignedCharCodes == null ||  parentRoomSm.assignedCharCodes.Count < 1) {

				SVPlayerStateMachine crewSM = SVPlayerManager.Instance ().CreateCrew (roomObj, true, string.Empty, true);
				crewSM._crewRoomParent = rsm.gameObject;
				rsm.parentCrew = crewSM.code;
			} else {
				for (int indx = 0; indx < parentRoomSm.assignedCharCodes.Count; indx++) {
					string[] strArray = parentRoomSm.assignedCharCodes [indx].Split (new char[] { ',' });
					string charCode = strArray [0];

					SVPlayerStateMachine crewSM = SVPlayerManager.Instance ().CreateCrew (roomObj, true, charCode, true);
					crewSM._crewRoomParent = rsm.gameObject;
					rsm.parentCrew = crewSM.code;
				}
			}

		} 


		if(roomState == ShipView.RoomState.Idle || roomState == ShipView.RoomState.Assigned || roomState == ShipView.RoomState.Collection || roomState == ShipView.RoomState.Damaged || roomState == ShipView.RoomState.Repair || roomState == ShipView.RoomState.Training
		   || roomState == ShipView.RoomState.Upgrade || roomState == ShipView.RoomState.Construction || roomState == ShipView.RoomState.Decay) {
			ShipView.Instance().changeRoomState (roomState, rsm);
		}


		if (!placedRoomsList.Contains (roomObj)) {
			placedRoomsList.Add (roomObj);
		}
		// Each placed cell hides its door through ShipView.
		ShipView.Instance().disableDoor(rsm);
		// The camera zooms, to size 15, only when placing the parent cell with zoomOnRoom set, and
		// the parent room is recorded as the clicked room.
		if (zoomOnRoom && rsm.getMultiRoomParentRowCol () == (rsm._row + "," + rsm._col)) {
			ShipView.Instance ()._uiManager.filledRoomClicked = ShipView.Instance ().getParentRoom (rsm.gameObject);
			ShipView.Instance ().setTileToZoom(rsm.gameObject,15f);
		}
	}

	public void enableDoor(int row, int col, bool enable)
	{

		// The door path uses MainDriver's shipToLoad, not _shipCode, with a space after the comma:
		// row 3 col 5 gives "Door[3, 5]". A missing door is ignored.
		string doorObjString = MainDriver.Instance().shipToLoad + "_xml/Door/Door[" + row +", " + col+"]";
		
		if (transform.Find (doorObjString) != null && transform.Find (doorObjString).gameObject != null) {
			GameObject doorObj = transform.Find (doorObjString).gameObject;
			doorObj.SetActive (enable);
		}
	}
	
	
	public void calculatePercentage(RoomStateMachine rsm, RoomStateMachine resGeneratorRSM) {
		RoomDataStruct storeRoomData = Utility.getRoomData (rsm.code);		
		// Adds the room's boostPercentage to the generator's matching total. Two adjacent
		// BoostPowerRoom rooms with 10 each add 20. Other room types add nothing.
		switch(rsm.roomType) {
		case ShipView.RoomType.BoostDilithiumRoom:
			{		
					resGeneratorRSM.percentageDilithium += storeRoomData.boostPercentage;
			}
			break;
		case ShipView.RoomType.BoostCommandRoom:
			{
					resGeneratorRSM.percentageCommand += storeRoomData.boostPercentage;
			}
			break;
		case ShipView.RoomType.BoostResearchRoom:
			{
					resGeneratorRSM.percentageResearch += storeRoomData.boostPercentage;
			}
			break;
		case ShipView.RoomType.BoostPowerRoom:
			{
					resGeneratorRSM.percentagePower += storeRoomData.boostPercentage;
			}
			break;
		}
	}
	
	
	public void getBoostPercentage(RoomStateMachine parentRSM) {
		
		// Totals are reset first, so each call recomputes them from the current neighbours instead
		// of adding to old values.
		parentRSM.ResetBoostPercentageValues();
		List<RoomStateMachine> adjecentRmsObjs = getAdjecentRooms (parentRSM);
		
		for (int i = 0; i < adjecentRmsObjs.Count; i++) {
			
			calculatePercentage (adjecentRmsObjs [i], parentRSM);
		}
		
	}
	
	public bool isBoostRoom(RoomStateMachine rsm) {
		
		// BoostDilithiumRoom is not in this set, so getAdjecentRooms never returns one and
		// calculatePercentage's dilithium case is not reached through getBoostPercentage.
		return rsm.roomType == ShipView.RoomType.BoostCommandRoom || rsm.roomType == ShipView.RoomType.BoostResearchRoom || rsm.roomType == ShipView.RoomType.BoostPowerRoom;
	}
	
	
	private bool canAddRoom(RoomStateMachine rsm) {
		
		return rsm != null && isBoostRoom (rsm);
	}
	
	private static Dictionary<string, int> csh;
	private static Dictionary<string, int> csi;
	/// <summary>
	/// One shared buffer. getAdjecentRooms returns this same object, so a later call clears and
	/// refills the list an earlier caller still holds.
	/// </summary>
	private List<RoomStateMachine> adjecentRoom;
	
	private void UpdateAdjacentRoomList (RoomStateMachine prsm, Const.DIRECTIONS direction)
	{
		// The neighbour cell is mapped to its parent room, so every cell of a multi-cell boost
		// room leads to one entry. Rooms under construction and rooms already listed are skipped.
		RoomStateMachine arrivalNode = Instance ().getAdjacentNode (prsm, direction);
		if (arrivalNode != null) {
			RoomStateMachine rsm = ShipView.Instance ().getParentRoom (arrivalNode.gameObject).GetComponent<RoomStateMachine> ();

			if(rsm.GetRoomState() != ShipView.RoomState.Construction && canAddRoom(rsm) && !adjecentRoom.Contains(rsm)){
				adjecentRoom.Add(rsm);
			} 
		}
	}

	public List<RoomStateMachine> getAdjecentRooms (RoomStateMachine parentRSM) {
		if (adjecentRoom != null) {
			adjecentRoom.Clear ();		
		} else {
			adjecentRoom = new List<RoomStateMachine> ();
		}
		RoomStateMachine nextRoom = null;
		if (parentRSM.isMultipleRoom == false) {
			// Single-cell rooms try the even enum values 0, 2, 4 and 6 of Const.DIRECTIONS.
			for (int dir = 0; dir < 8; dir += 2) {
				UpdateAdjacentRoomList (parentRSM, (Const.DIRECTIONS)dir);
			}
		} else if (parentRSM.multiRoomWidth == 2) {
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.NORTH);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.WEST);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.SOUTH);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.NORTHEAST);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.SOUTHEAST);

			nextRoom = Instance ().getAdjacentNode (parentRSM, Const.DIRECTIONS.EAST);
			if (nextRoom != null) {
				UpdateAdjacentRoomList (nextRoom, Const.DIRECTIONS.EAST);
			}
		} else if (parentRSM.multiRoomHeight == 2) {
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.NORTH);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.WEST);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.EAST);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.SOUTHWEST);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.SOUTHEAST);

			nextRoom = Instance ().getAdjacentNode (parentRSM, Const.DIRECTIONS.SOUTH);
			if (nextRoom != null) {
				UpdateAdjacentRoomList (nextRoom, Const.DIRECTIONS.SOUTH);
			}
		} else {
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.NORTH);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.NORTHEAST);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.WEST);
			UpdateAdjacentRoomList (parentRSM, Const.DIRECTIONS.SOUTHWEST);

			nextRoom = Instance ().getAdjacentNode (parentRSM, Const.DIRECTIONS.SOUTH);
			if (nextRoom != null) {
				UpdateAdjacentRoomList (nextRoom, Const.DIRECTIONS.SOUTH);
				UpdateAdjacentRoomList (nextRoom, Const.DIRECTIONS.SOUTHEAST);
			}

			nextRoom = Instance ().getAdjacentNode (parentRSM, Const.DIRECTIONS.EAST);
			if (nextRoom != null) {
				UpdateAdjacentRoomList (nextRoom, Const.DIRECTIONS.EAST);
				UpdateAdjacentRoomList (nextRoom, Const.DIRECTIONS.SOUTHEAST);
			}
		}

		return adjecentRoom;
	}

	public void DistributeResourceAmongAllStorageRooms(int resourceAmount, string type, bool isFromDestroyedRoom = false)
	{
		List<RoomStateMachine> rsmList = null;
		// Only "Command", "Research" and "Power" choose a list. Any other string leaves rsmList
		// null, and the Count check below throws.
		switch(type)
		{
		case "Command":
			rsmList = GetAllStorageRoomsInShipByType(ShipView.RoomType.BinCommandRoom);
			break;
		case "Research":
			rsmList = GetAllStorageRoomsInShipByType(ShipView.RoomType.BinResearchRoom);
			break;
		case "Power":
			rsmList = GetAllStorageRoomsInShipByType(ShipView.RoomType.BinPowerRoom);
			break;
		}
		if(rsmList.Count>0)
		{
		// The share uses integer division over the bin count plus one, or the bin count alone for
		// a destroyed room. For example, 100 over 3 bins gives 25 each, or 33 when
		// isFromDestroyedRoom is set.
		int resourceAmountToDistribute = resourceAmount / (rsmList.Count + (isFromDestroyedRoom == true? 0 : 1));
		int resAmountToStore = 0;
		foreach(RoomStateMachine rsm in rsmList)
		{
			// The value returned by StoreCollectedResourceInStorageRoom is added up here as the
			// amount that did not fit, and the loop below hands it to the bins again.
			resAmountToStore += rsm.StoreCollectedResourceInStorageRoom(resourceAmountToDistribute);
			resourceAmount -= resourceAmountToDistribute - resAmountToStore;
		}
		int resAmount = 0;
			if(resAmountToStore > 0)
			{
				int count = 0;
				while(resAmountToStore != 0)
				{
					foreach(RoomStateMachine rsm in rsmList)
					{
						resAmount = rsm.StoreCollectedResourceInStorageRoom(resAmountToStore);
						// This line reduces to resAmountToStore = resAmount, so after each bin the
						// remainder becomes whatever that bin returned.
						resAmountToStore -= resAmountToStore - resAmount;
						if (rsm.isFull)
						{
							count++;
						}
					}
					// count is not reset between passes, so the loop stops once the number of
					// full-bin sightings reaches the bin count, or when nothing remains to store.
					if (count >= rsmList.Count)
					{
						break;
					}
				}		
			}
		}

	}

	#region Enable/Disable Room Colliders
	public void EnableRoomColliders(bool enable)
	{
		// Every cell loaded by LoadShip got a BoxCollider2D, so both loops find one on each cell.
		for(int i = 0 ; i < _roomsList.Count; i++)
		{
			BoxCollider2D boxCollider = _roomsList[i].GetComponent<BoxCollider2D>();
			boxCollider.enabled = enable;
		}
		for(int i = 0 ; i < _staticRoomsList.Count; i++)
		{
			BoxCollider2D boxCollider = _staticRoomsList[i].GetComponent<BoxCollider2D>();
			boxCollider.enabled = enable;
		}
	}
	#endregion Enable/Disable Room Colliders
	public void UpdateResourceStorageBaseValues()
	{
		// Uses the code stored by LoadShip, so LoadShip must run first. An unknown code throws
		// KeyNotFoundException.
		ShipDataStruct ship =  GameInfoController.Instance().GetShipsDataDict()[_shipCode];
		Hud.Instance().BASE_COMMAND_VALUE = ship.baseStorageCommand;
		Hud.Instance().BASE_RESEARCH_VALUE = ship.baseStorageResearch;
		Hud.Instance().BASE_POWER_VALUE = ship.baseStoragePower;
	}

	public GameObject GetRoomObjectWithCode(string code, bool isStatic = false)
	{
		GameObject roomObject = null;
		List<GameObject> rooms = new List<GameObject>();
		List<GameObject> _GOList = null;
		// isStatic chooses which list is searched.
		if(isStatic)
		{
			_GOList = _staticRoomsList;
		}
		else
		{
			_GOList = _roomsList;
		}
		for(int i=0; i<_GOList.Count;i++)
		{
			GameObject room = _GOList[i];
			RoomStateMachine rsm = room.GetComponent<RoomStateMachine>();
			if(rsm.code.Equals(code) == true)
			{
				rooms.Add(room);
			}
		}
		// Returns the first Idle match. With no Idle match the loop runs to the end, so the last
		// match is returned: for [A Construction, B Idle, C Idle] the result is B, and for [A, C]
		// with neither Idle it is C. It returns null when no cell has the code.
		if(rooms != null && rooms.Count > 0)
		{
			for(int i=0 ; i< rooms.Count ; i ++)
			{
				roomObject = rooms[i];
				RoomStateMachine rsm = roomObject.GetComponent<RoomStateMachine>();
				if(rsm.roomState == ShipView.RoomState.Idle)
				{
					break;
				}
			}
		}
		return roomObject;
	}

}
