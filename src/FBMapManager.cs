/*
 * Builds and runs the tile grid for a fleet battle. Start finds the canvas HUD pieces, rewires the
 * side abort button, asks for the map asset bundle and schedules startGame 3.2 seconds later. Once
 * _fbMapObject holds the loaded map, OnMapCreationComplete turns each background tile into a path
 * node with a row, a column and a flat index, then links walkable neighbours through
 * setNodeConnection. getNode and the getAdjacentNode variants look nodes up by row and column in
 * that tile list. startGame leads to Init, which spawns the ships and fills the turn-order list,
 * and three seconds later to the gameplay handler's Init. The turn methods advance, insert into
 * and remove from that list while keeping _currentCharIndex on the same ship.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using X_UniTMX;

public class FBMapManager : MonoBehaviour {

	#region VARIABLES
	/// <summary>
	/// Set lazily by Instance from the GameplayManager object and cleared by Destroy, so the next
	/// Instance call searches the scene again.
	/// </summary>
	private static FBMapManager _instance;

	public static int MAX_HEALTH_POINTS=100;
	public static int DAMAGE_PLAYER_BULLET= 50;
	public static int DAMAGE_ENEMY_BULLET = 20;
	public static int DAMAGE_AMPLIFIER=2;

	public GameObject _fbMapObject;

	/// <summary>
	/// Holds one entry per BG1 tile, in child order, appended by OnMapCreationComplete; getNode and
	/// setNodeConnection walk this list.
	/// </summary>
	public List<GameObject> _mapTileObjs = new List<GameObject>();

	public int currentLevel;
	public int missionLevelData;

	private GameObject _turnText;
	private GameObject _turnBanner;

	[HideInInspector]	
	public float DEFAULT_ORTHO_SIZE=3f;

	[HideInInspector]
	public Button skipTurnBtn;
	[HideInInspector]
	public Button abortBtn;

	public bool isNodeConnectionsSet;
	public int range=1;

	public bool _diplomacyStart;
	public bool _scienceStart;

	/// <summary>
	/// Turn order of the battle; _currentCharIndex points at the entry whose turn it is.
	/// </summary>
	public List<GameObject> _combatCharsList;
	public Dictionary<string, bool> _enemyraceList;
	public int _currentCharIndex;
	/// <summary>
	/// Kept equal to _combatCharsList.Count by Init, AddCharacterToList and RemovePlayerFromList.
	/// </summary>
	public int _charactersTotalCount;

	public bool showWinLoosePopup;
	public bool isRewardsPopupShown;

	public GameObject _fbCanvasGO;
	public bool isMissionFailed;
	public bool isInteracting;

	public GameObject _directionBtnnPanel;
	public enum DIRECTIONS_ARROWS 
	{
		UP,
		DOWN,
		LEFT,
		RIGHT
	};

	public Vector2[] _edgeCollidersPoints = new Vector2[5];
	FBOnlineGameplayHandler fbogHandler;

	/// <summary>
	/// Read from the Tiled map in OnMapCreationComplete and zero until then, so getNode returns
	/// null for any input before the map is built.
	/// </summary>
	int MAX_COL;
	int MAX_ROW;

	public bool isDiplomacyAnimRunning;
	public GameObject abortButton;

	public string _mapName = "FleetBattlesWarBase";
	public const string AM_MAP_PREFIX = "GameMaps/IsoMap";
	#endregion

	#region INITIALIZATION
	/// <summary>
	/// Searches the scene on each call while the cached value is null.
	/// </summary>
	public static FBMapManager Instance(){
		if(_instance==null){
			_instance = GameObject.Find("GameplayManager").GetComponent<FBMapManager>();
		}
		return _instance;
	}

	void Start(){
		DEFAULT_ORTHO_SIZE=3f;
		fbogHandler = FBOnlineGameplayHandler.Instance();

		_fbCanvasGO = GameObject.Find("FleetBattleCanvas").gameObject;
		_turnBanner 		=	_fbCanvasGO.transform.Find("Banner").gameObject;
		_directionBtnnPanel	=	_fbCanvasGO.transform.Find("DirectionButtonPanel").gameObject;
		skipTurnBtn 		= 	_fbCanvasGO.transform.Find("EndTurnButton").GetComponent<Button>();
		abortBtn 			= 	_fbCanvasGO.transform.Find("AbortButton").GetComponent<Button>();
		// The HUD's side Abort (shown in the battle) quits the battle as the canvas' Abort does.
		Button sideAbort = Hud.Instance().go_SideButtonPanel.abortButtonObject.GetComponent<Button>();
		// Removing listeners first leaves Quit as the only handler, and a second Start cannot
		// stack a duplicate.
		sideAbort.onClick.RemoveAllListeners();
		sideAbort.onClick.AddListener(FleetBattleHudUI.Instance().Quit);

		InitCurrentMap();
		FleetBattleHudUI.Instance()._screenInputMode=true;
		// Invoked by name, so renaming startGame silently stops the battle from starting.
		Invoke("startGame",3.2f);
	}

	public void InitCurrentMap()
	{
		showWinLoosePopup = false;
		isMissionFailed = false;

		Dictionary<int, object> _mapData = new Dictionary<int, object>();
		// The downloader receives the map name under key 0.
		_mapData.Add(0,_mapName);
		MainDriver.Instance().pvpMapAssetDownloader.LoadAssetBundle(_mapData,null);
	}

	public void OnMapCreationComplete()
	{
		MAX_COL = _fbMapObject.GetComponent<TiledMapComponent>().TiledMap.Width;
		MAX_ROW = _fbMapObject.GetComponent<TiledMapComponent>().TiledMap.Height;
		// The offsets shift the outline so its points are (0.5,0), (0,0.25), (0.5,0.5), (1,0.25)
		// and (0.5,0): a diamond one unit wide and half a unit tall, with the first point repeated
		// to close it.
		float x = -14f;
		float y =3.75f;
		_edgeCollidersPoints[0] = new Vector2(14.5f+x,-3.75f+y);
		_edgeCollidersPoints[1] = new Vector2(14f+x,-3.5f+y);
		_edgeCollidersPoints[2] = new Vector2(14.5f+x,-3.25f+y);
		_edgeCollidersPoints[3] = new Vector2(15f+x,-3.5f+y);
		_edgeCollidersPoints[4] = new Vector2(14.5f+x,-3.75f+y);

		Transform firstChild=_fbMapObject.transform.GetChild(0).Find("Default").transform;
		firstChild.gameObject.SetActive(false);

		Transform bg1 = _fbMapObject.transform.GetChild(0).Find("BG1").transform;
		Transform bg = _fbMapObject.transform.GetChild(0).Find("BG").transform;

		for(int i=0;i<bg1.childCount;i++){
			// Tags are copied by child position, so BG and BG1 must list their tiles in the same
			// order and BG needs at least as many children as BG1.
			bg1.GetChild(i).tag = bg.GetChild(i).tag;
		}

		// DestroyImmediate removes BG at once rather than at the end of the frame, after its tags
		// have been copied.
		DestroyImmediate(bg.gameObject);

		for(int i=0;i<bg1.childCount;i++){
			if(bg1.GetChild(i).tag == Const.NONWALKABLE){
				bg1.GetChild(i).GetComponent<SpriteRenderer>().enabled = false;
			}
			else{
				// Walkable tiles are drawn in dark grey, 60 of 255 on each colour channel;
				// non-walkable ones keep their renderer but are hidden.
				bg1.GetChild(i).GetComponent<SpriteRenderer>().color = new Color(0.23529412f,0.23529412f,0.23529412f,1f);
			}
			PathNode pn = bg1.GetChild(i).gameObject.AddComponent<PathNode>();
			pn.gameObject.AddComponent<FBTile>();
			pn.GetComponent<FBTile>().InitTileState();
			PolygonCollider2D bc = bg1.GetChild(i).gameObject.AddComponent<PolygonCollider2D>();
			bc.points = _edgeCollidersPoints;
			bc.isTrigger = true;
			// The row and column come from the tile's object name. A result of "3, 7" gives row 3
			// and column 7, and with MAX_COL 10 the index is 3*10+7 = 37.
			string[] rowCol = (Utility.getRowCol(bg1.GetChild(i).gameObject.name)).Split(new char[]{','});
			pn._row = int.Parse((rowCol[0].Trim()).ToString());
			pn._col =  int.Parse((rowCol[1].Trim()).ToString());
			pn._index = (pn._row*MAX_COL) + pn._col;
			bg1.GetChild(i).gameObject.layer = 17;
			_mapTileObjs.Add(bg1.GetChild(i).gameObject);
		}
		// Connections are built only after every tile has its node, since getNode looks neighbours
		// up in the complete list.
		setNodeConnection();
	}
	#endregion

	#region BATTLE_PHASE FUNCTIONS
	/// <summary>
	/// Keeps tiles with row in (row-range, row] and column in (col-range, col]. For example, tile
	/// (4,5) with range 2 gives rows 3–4 and columns 4–5, four tiles; a range of 0 or less gives an
	/// empty list. A name missing from Layer 1 makes Find return null and the .gameObject access
	/// throw.
	/// </summary>
	public List<GameObject> GetLayer1GameObject(GameObject CurrentTileEnemy,int range,bool isforEnemy)
	{
		if(CurrentTileEnemy==null){
			return null;
		}
		PathNode pn = CurrentTileEnemy.GetComponent<PathNode>();
		int row = pn._row;
		int col = pn._col;

		List<GameObject> list = new List<GameObject>();
		GameObject _layerForMove= _fbMapObject.transform.GetChild(0).Find("Layer 1").gameObject;
		
		for(int x=0;x<Const.MAP_WIDTH;x++){
			for(int z=0;z<Const.MAP_HEIGHT;z++){
				if(x<=row && z<=col && x>(row-range) && z>(col-range)){
					string _layerMove = "Layer 1["+x+", "+z+"]";
					if(!list.Contains(_layerForMove.transform.Find(_layerMove).gameObject)){
						list.Add(_layerForMove.transform.Find(_layerMove).gameObject);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Fades up to range Layer 1 tiles, starting at the tile itself. EAST raises the row, WEST
	/// lowers it, SOUTH raises the column and NORTH lowers it, the same axes that getAdjacentNode
	/// uses. Tile (2,3) with range 3 EAST touches (2,3), (3,3) and (4,3). Missing tiles are
	/// skipped, and alpha is only lowered to 0.5, never raised.
	/// </summary>
	public void getDirectionalTile(GameObject currentInteractibleTile,int range,Const.DIRECTIONS direction)
	{
		if(currentInteractibleTile==null){
			return ;
		}
		PathNode pn = currentInteractibleTile.GetComponent<PathNode>();
		int row = pn._row;
		int col = pn._col;

		GameObject _layerForMove= _fbMapObject.transform.GetChild(0).Find("Layer 1").gameObject;
		if(direction== Const.DIRECTIONS.EAST){
			for(int i=0;i<range;i++){
				string _layerMove = "Layer 1["+(row+i)+", "+col+"]";
				Transform childT=_layerForMove.transform.Find(_layerMove);
				if(childT==null)continue;
				GameObject child=childT.gameObject;
				Color _tmpColor = child.GetComponent<SpriteRenderer>().color;
				if(_tmpColor.a>0.5f){
					_tmpColor.a=0.5f;
					child.GetComponent<SpriteRenderer>().color = _tmpColor;
				}
			}
		}
		else if(direction== Const.DIRECTIONS.WEST){
			for(int i=0;i<range;i++){
				string _layerMove = "Layer 1["+(row-i)+", "+col+"]";
				Transform childT=_layerForMove.transform.Find(_layerMove);
				if(childT==null)continue;
				GameObject child=childT.gameObject;
				Color _tmpColor = child.GetComponent<SpriteRenderer>().color;
				if(_tmpColor.a>0.5f){
					_tmpColor.a=0.5f;
					child.GetComponent<SpriteRenderer>().color = _tmpColor;
				}
			}
		}
		else if(direction== Const.DIRECTIONS.SOUTH){
			for(int i=0;i<range;i++){
				string _layerMove = "Layer 1["+row+", "+(col+i)+"]";
				Transform childT=_layerForMove.transform.Find(_layerMove);
				if(childT==null)continue;
				GameObject child=childT.gameObject;
				Color _tmpColor = child.GetComponent<SpriteRenderer>().color;
				if(_tmpColor.a>0.5f){
					_tmpColor.a=0.5f;
					child.GetComponent<SpriteRenderer>().color = _tmpColor;
				}
			}
		}
		else if(direction== Const.DIRECTIONS.NORTH){
			for(int i=0;i<range;i++){
				string _layerMove = "Layer 1["+row+", "+(col-i)+"]";
				Transform childT=_layerForMove.transform.Find(_layerMove);
				if(childT==null)continue;
				GameObject child=childT.gameObject;
				Color _tmpColor = child.GetComponent<SpriteRenderer>().color;
				if(_tmpColor.a>0.5f){
					_tmpColor.a=0.5f;
					child.GetComponent<SpriteRenderer>().color = _tmpColor;
				}
			}
		}
	}

	/// <summary>
	/// Range 0 returns just the tile itself, found by scanning the children by name. Otherwise it
	/// returns a square window clamped to the map. Tile (0,5) with range 1 on a map with 8 rows and
	/// 10 columns covers rows 0–1 and columns 4–6, six tiles.
	/// </summary>
	public List<GameObject> GetLayer1GameObject(GameObject CurrentTilePlayer,int range)
	{
		if(CurrentTilePlayer==null){
			return null;
		}

		PathNode pn = CurrentTilePlayer.GetComponent<PathNode>();
		int row = pn._row;
		int col = pn._col;
		List<GameObject> list = new List<GameObject>();
		GameObject _layerForMove= _fbMapObject.transform.GetChild(0).Find("Layer 1").gameObject;

		if(range==0){
			for(int i=0;i<_layerForMove.transform.childCount;i++){
					string _layerMove = "Layer 1["+row+", "+col+"]";
					if(_layerForMove.transform.GetChild(i).name==_layerMove)
					{
						list.Add(_layerForMove.transform.GetChild(i).gameObject);
						break;
					}
			}
		}
		else{
			int x_min = row-range;
			if(x_min<0)x_min=0;

			int x_max = row+range+1;
			if(x_max>MAX_ROW)x_max=MAX_ROW;

			int y_min = col-range;
			if(y_min<0)y_min=0;

			int y_max = col+range+1;
			if(y_max>MAX_COL)y_max=MAX_COL;

			for(int x=x_min;x<x_max;x++){
				for(int z=y_min;z<y_max;z++){
					string _layerMove = "Layer 1["+x+", "+z+"]";
					list.Add(_layerForMove.transform.Find(_layerMove).gameObject);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Rebuilds the four-way links, in the order west, east, north, south, for each walkable tile.
	/// Non-walkable tiles are skipped, so their old connections are left as they were. Because both
	/// walkable ends of an edge add each other, the links come out symmetric.
	/// </summary>
	public void setNodeConnection()
	{
		for(int i=0;i<_mapTileObjs.Count;i++)
		{
			if (_mapTileObjs[i].tag == Const.NONWALKABLE)
				continue;

			_mapTileObjs[i].GetComponent<PathNode>().connections.Clear();

			PathNode temp = getAdjacentNode(_mapTileObjs[i].GetComponent<PathNode>(), Const.DIRECTIONS.WEST);
			if (temp != null)
			{
				if (temp.gameObject.tag != Const.NONWALKABLE)
					_mapTileObjs[i].GetComponent<PathNode>().connections.Add(temp.GetComponent<PathNode>());
			}
			temp = getAdjacentNode(_mapTileObjs[i].GetComponent<PathNode>(), Const.DIRECTIONS.EAST);
			if (temp != null)
			{
				if (temp.gameObject.tag != Const.NONWALKABLE)
					_mapTileObjs[i].GetComponent<PathNode>().connections.Add(temp.GetComponent<PathNode>());
			}
			temp = getAdjacentNode(_mapTileObjs[i].GetComponent<PathNode>(), Const.DIRECTIONS.NORTH);
			if (temp != null)
			{
				if (temp.gameObject.tag != Const.NONWALKABLE)
					_mapTileObjs[i].GetComponent<PathNode>().connections.Add(temp.GetComponent<PathNode>());
			}
			temp = getAdjacentNode(_mapTileObjs[i].GetComponent<PathNode>(), Const.DIRECTIONS.SOUTH);
			if (temp != null)
			{
				if (temp.gameObject.tag != Const.NONWALKABLE)
					_mapTileObjs[i].GetComponent<PathNode>().connections.Add(temp.GetComponent<PathNode>());
			}
		}
	}

	/// <summary>
	/// Moves tiles steps along one axis. From (2,5), NORTH with 2 tiles asks for (2,3); any result
	/// off the map is null.
	/// </summary>
	public PathNode getAdjacentNode(PathNode referenceNode, Const.DIRECTIONS direction, int tiles)
	{
		switch (direction)
		{
		case Const.DIRECTIONS.CENTER: 		return referenceNode;
		case Const.DIRECTIONS.NORTH:		return getNode(referenceNode._row, referenceNode._col-tiles);
		case Const.DIRECTIONS.EAST: 		return getNode(referenceNode._row+tiles, referenceNode._col);
		case Const.DIRECTIONS.SOUTH: 		return getNode(referenceNode._row, referenceNode._col+tiles);
		case Const.DIRECTIONS.WEST: 		return getNode(referenceNode._row-tiles, referenceNode._col);
		default: 							return null;
		}
	}

	/// <summary>
	/// The one-step form that setNodeConnection uses.
	/// </summary>
	public PathNode getAdjacentNode(PathNode referenceNode, Const.DIRECTIONS direction)
	{
		switch (direction)
		{
		case Const.DIRECTIONS.CENTER: 		return referenceNode;
		case Const.DIRECTIONS.NORTH:		return getNode(referenceNode._row, referenceNode._col-1);
		case Const.DIRECTIONS.EAST: 		return getNode(referenceNode._row+1, referenceNode._col);
		case Const.DIRECTIONS.SOUTH: 		return getNode(referenceNode._row, referenceNode._col+1);
		case Const.DIRECTIONS.WEST: 		return getNode(referenceNode._row-1, referenceNode._col);
		default: 							return null;
		}
	}

	/// <summary>
	/// Diagonals change both axes by one. NORTHEAST from (2,5) asks for (3,4).
	/// </summary>
	public PathNode getAdjacentNodeDiagonal(PathNode referenceNode, Const.DIRECTIONS direction)
	{
		switch (direction)
		{
		case Const.DIRECTIONS.CENTER: 		return referenceNode;
		case Const.DIRECTIONS.NORTHEAST: 	return getNode(referenceNode._row+1, referenceNode._col-1);
		case Const.DIRECTIONS.NORTHWEST: 	return getNode(referenceNode._row-1, referenceNode._col-1);
		case Const.DIRECTIONS.SOUTHEAST: 	return getNode(referenceNode._row+1, referenceNode._col+1);
		case Const.DIRECTIONS.SOUTHWEST: 	return getNode(referenceNode._row-1, referenceNode._col+1);
		default: 							return null;
		}
	}

	public PathNode getNode(int row, int col)
	{
		// A row or column outside the map returns null, since the index alone would wrap. For
		// example with MAX_COL 10, (1, -1) gives 9, which is the same
		// as (0, 9).
		if(row<0 || col<0 || row>=MAX_ROW || col>=MAX_COL){
			return null;
		}
		// Stored indices are matched by a linear scan of every tile, and null is returned when no
		// tile has the index.
		int _index = (row*MAX_COL )+ col;
		for(int i=0;i<_mapTileObjs.Count;i++)
		{
			PathNode pn = _mapTileObjs[i].GetComponent<PathNode>();
			if (pn._index == _index)
			{
				return pn;
			}
		}
		return null;
	}
	#endregion
	/// <summary>
	/// Reached through Invoke 3.2 seconds after Start. A pending waiting timer, if any, is
	/// destroyed here.
	/// </summary>
	public void startGame(){
		enableFadeLoad();
		if(FBOnlineGameplayHandler.Instance().waitingForYouTimer!=null){
			FBOnlineGameplayHandler.Instance().waitingForYouTimer.Destroy();
		}
	}

	public void enableFadeLoad(){
		MainDriver.Instance().enableLoading(true,true,false);
		// Ships and the turn list are set up at once, and the gameplay handler starts 3 seconds
		// later, again by method name.
		Init();
		Invoke("InitGameHandle",3f);
	}

	public void InitGameHandle()
	{
		if(PSectorManager.isOnlineBattleMode)
		{
			FBGameplayHandler.Instance().Init(FBGameplayHandler.BattleMode.ONLINE_MODE);
		}
		else
		{
			FBGameplayHandler.Instance().Init(FBGameplayHandler.BattleMode.BOTS_MODE);
		}
	}

	#region AFTER_INITIALIZATION_&_ONUPDATE
	void Update(){
		// The ship manager is driven from this Update, so it advances only while this component is
		// active.
		FBShipManager.Instance().Update();
		if(_turnText!=null){
			_turnText.GetComponent<Text>().color = Color32.Lerp(Color.white,Color.black,Time.deltaTime*1.5f);
		}
	}

	void OnApplicationQuit()
	{
	}
	#endregion

	/// <summary>
	/// In online mode, spawning and naming run only on a non-local server player object or a local
	/// client one; in bot mode they always run. Server data is always passed before client data.
	/// </summary>
	public void Init(){
		if(FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
		{
			FBNetworkPlayer thisPlayer = FBNetworkManager.Instance.m_NetPlayer;
			if(thisPlayer.isServer)
			{
				if(!thisPlayer.isLocalPlayer)
				{
					FBShipManager.Instance().SpwanFBPlayerShips(fbogHandler.serverPlayerData.shipsList, fbogHandler.clientPlayerData.shipsList);
					FBUIManager.Instance().setNames(fbogHandler.serverPlayerData.playerName, fbogHandler.clientPlayerData.playerName);
					FBUIManager.Instance().SetPlayerProfilePictures(fbogHandler.serverPlayerData.playerProfileImgCode, fbogHandler.clientPlayerData.playerProfileImgCode);
				}
			}
			else
			{
				if(thisPlayer.isLocalPlayer)
				{
					FBShipManager.Instance().SpwanFBPlayerShips(fbogHandler.serverPlayerData.shipsList, fbogHandler.clientPlayerData.shipsList);
					FBUIManager.Instance().setNames(fbogHandler.serverPlayerData.playerName, fbogHandler.clientPlayerData.playerName);
					FBUIManager.Instance().SetPlayerProfilePictures(fbogHandler.serverPlayerData.playerProfileImgCode, fbogHandler.clientPlayerData.playerProfileImgCode);
				}
			}
		}
		else
		{
			FBShipManager.Instance().SpwanFBPlayerShips(fbogHandler.serverPlayerData.shipsList, fbogHandler.clientPlayerData.shipsList);
			FBUIManager.Instance().setNames(fbogHandler.serverPlayerData.playerName, fbogHandler.clientPlayerData.playerName);
			FBUIManager.Instance().SetPlayerProfilePictures(fbogHandler.serverPlayerData.playerProfileImgCode, fbogHandler.clientPlayerData.playerProfileImgCode);
		}

		// Fresh collections replace any earlier ones, and the turn restarts at the first ship in
		// _playerList order.
		_combatCharsList 	= new List<GameObject>();
		_enemyraceList 		= new Dictionary<string, bool>();
		_currentCharIndex 	= 0;

		if(FBShipManager.Instance()._playerList!=null){
			for(int i=0;i<FBShipManager.Instance()._playerList.Count;i++){
				_combatCharsList.Add(FBShipManager.Instance()._playerList[i]);
			}
		}

		_charactersTotalCount 	= _combatCharsList.Count;
	}

	/// <summary>
	/// Shows the child named animName and calls the method named animToDisable on the ship after 2
	/// seconds. When returnToSystem is true, it also sets the ShipView scene and loads the system
	/// bundle with empty data.
	/// </summary>
	void OkButtonAction(FBShipStateMachine esm, string animName, string animToDisable, bool returnToSystem)
	{
		esm.transform.Find(animName).gameObject.SetActive(true);
		esm.Invoke(animToDisable,2f);
		PopUp.Instance().Destroy(0f, null);
		PopUp.Instance().SetPopupExistsStatus(false);
		if(returnToSystem){
			MainDriver.Instance().sceneLoading = Const.SCENE.ShipView.ToString();
			Hud.Instance().enableCommonHudCanvas(true);				
			MainDriver.Instance().setLoadingHint(2);

			MainDriver.Instance().systemAssetDownloader.LoadAssetBundle(new Dictionary<int, object>(), null);
		}
	}

	#region TURN_RELATED_FUNCTIONS
	/// <summary>
	/// The index wraps to 0 once per full round, and only then are all ships reset. With 3 entries,
	/// index 2 becomes 3, wraps to 0 and triggers the reset.
	/// </summary>
	public void UpdateCharsIndex(){
		_currentCharIndex ++;

		if(_currentCharIndex >= _combatCharsList.Count){
			_currentCharIndex = 0;
			ResetAllPlayerData();
		}
	}

	public int getCurrentCharIndex(){
		return _currentCharIndex;
	}

	public void SetTotalCharsCount(int index){
		_charactersTotalCount = index;
	}

	public int getTotalCharsCount(){
		return _charactersTotalCount;
	}

	/// <summary>
	/// An empty list makes the index lookup throw here and in PlayerChance and EnemyChance.
	/// </summary>
	public bool isPlayerChance(){
		if(_combatCharsList[getCurrentCharIndex()].GetComponent<FBShipStateMachine>()!=null){
			return true;
		}
		return false;
	}

	public void SwitchChars()
	{
		if(FBShipManager.Instance().GetAlivePlayersCount() <= 0){
			return;
		}
	}

	public void PlayerChance()
	{
		if(_combatCharsList[getCurrentCharIndex()].GetComponent<FBShipStateMachine>()!=null){
			// On a ship's turn the abort and skip buttons are enabled; EnemyChance disables them.
			enableAbortAndSkipTurnButtons(true);
			FBShipManager.Instance().playerObjToCenter = null;
			FBShipStateMachine psm = _combatCharsList[getCurrentCharIndex()].GetComponent<FBShipStateMachine>();
		}
	}

	public void EnemyChance()
	{
		if(_combatCharsList[getCurrentCharIndex()].GetComponent<FBShipStateMachine>()!=null){
			enableButtons(false);
			FBShipManager.Instance().playerObjToCenter = null;
			FBShipStateMachine esm = _combatCharsList[getCurrentCharIndex()].GetComponent<FBShipStateMachine>();
		}
	}

	public void ResetAllPlayerData(){
		for(int i=0;i<_combatCharsList.Count; i++){
			if(_combatCharsList[i].GetComponent<FBShipStateMachine>()!=null){
				ResetPlayerData(_combatCharsList[i].GetComponent<FBShipStateMachine>());
			}
			else{
				ResetEnemyData(_combatCharsList[i].GetComponent<FBShipStateMachine>());
			}
		}
	}

	/// <summary>
	/// Marks the ship's tile non-walkable and rebuilds every connection, so neighbouring tiles drop
	/// their links to the occupied tile.
	/// </summary>
	public void ResetPlayerData(FBShipStateMachine psm){
		if(psm!=null){
			psm._currentTile.tag = Const.NONWALKABLE;
			setNodeConnection();
		}
	}

	public void ResetEnemyData(FBShipStateMachine esm){
	}
	#endregion

	#region CHARACTER_LIST_FUNCTIONS
	/// <summary>
	/// Places go right after the current entry, so it acts next. With [A,B,C,D], current index 1
	/// and new E: temp becomes [E,C,D], the list shrinks to [A,B] and ends as [A,B,E,C,D]. An
	/// object already in the list is ignored.
	/// </summary>
	public void AddCharacterToList(GameObject go)
	{
		if(_combatCharsList.Contains(go))return;

		int currentCharIndex = getCurrentCharIndex();

		List<GameObject> temp = new List<GameObject>();
		temp.Add(go);

		// The i-- undoes the increment after RemoveAt, so the shifted entry is not skipped.
		for(int i=0;i<_combatCharsList.Count;i++){
			if(i<= currentCharIndex){
				continue;
			}
			temp.Add(_combatCharsList[i]);
			_combatCharsList.RemoveAt(i);
			i--;
		}

		for(int i=0;i<temp.Count;i++){
			_combatCharsList.Add(temp[i]);
		}
		temp.Clear ();
		SetTotalCharsCount(_combatCharsList.Count);
	}

	/// <summary>
	/// Removing an entry before the current index moves the index back by one, so the current turn
	/// stays the same.
	/// </summary>
	public void RemovePlayerFromList(GameObject diedObject, GameObject enemyObjToRemove = null){
		// With [A,B,C] and the current index 2 on C, removing A lowers the index to 1, still on C.
		// Removing the current entry leaves the index alone, so the following entry takes its
		// place.
		int diedIndex = _combatCharsList.IndexOf(diedObject);
		if(diedIndex>=0 && diedIndex<_currentCharIndex)_currentCharIndex--;
		_combatCharsList.Remove(diedObject);
		if(enemyObjToRemove!=null){
			int enemyIndex = _combatCharsList.IndexOf(enemyObjToRemove);
			if(enemyIndex>=0 && enemyIndex<_currentCharIndex)_currentCharIndex--;
			_combatCharsList.Remove(enemyObjToRemove);
		}
		SetTotalCharsCount(_combatCharsList.Count);
	}
	#endregion

	/// <summary>
	/// The lists are nulled, so methods that use them fail until Init runs again.
	/// </summary>
	public void Destroy() 
	{
		_combatCharsList.Clear();
		_combatCharsList 			= 	null;

		_enemyraceList.Clear();
		_enemyraceList 				= 	null;

		FBShipManager.Instance().Destroy();
		_instance 		= 	null;
	}

	/// <summary>
	/// Any earlier text is replaced. The prefab is loaded from Resources, placed 180 units above
	/// the canvas centre and destroyed after 2 seconds, after which Unity's null check in Update
	/// treats the field as null.
	/// </summary>
	public void showTurnText(string textToShow=""){
		if(_turnText!=null){
			Destroy(_turnText);
		}
		_turnText = Instantiate(Resources.Load("Prefabs/Common/turnInfoText")) as GameObject;
		_turnText.transform.parent = _fbCanvasGO.transform;
		_turnText.transform.localPosition = new Vector3(0f,180f,0f);
		_turnText.transform.localScale = Vector3.one;
		_turnText.GetComponent<Text>().text = textToShow;
		_turnText.GetComponent<Text>().color = Color.white;
		Destroy(_turnText,2f);
	}

	public void showTurnBanner(string textToShow, Sprite playerFace, Color32 bannerColor){
		if(_turnBanner.activeInHierarchy){
			// Cancelling the pending hide keeps an earlier timer from closing the new banner
			// early.
			CancelInvoke("disableBanner");
			_turnBanner.SetActive(false);
		}
		
		_turnBanner.SetActive(true);
		_turnBanner.transform.Find("Text").GetComponent<Text>().text = textToShow;

		if(playerFace!=null){
			_turnBanner.transform.Find("Image").gameObject.SetActive(true);
			_turnBanner.transform.Find("Image").GetComponent<Image>().sprite = playerFace;
		}
		else if(_turnBanner.transform.Find("Image").GetComponent<Image>().sprite!=null){
			_turnBanner.transform.Find("Image").gameObject.SetActive(true);
		}
		else{
			_turnBanner.transform.Find("Image").gameObject.SetActive(false);
		}
		
		_turnBanner.transform.Find("Text").GetComponent<Text>().color = bannerColor;
		Invoke("disableBanner",2f);
	}

	void disableBanner(){
		_turnBanner.SetActive(false);
	}

	public void enableDirectionalButtons(bool enable){
		_directionBtnnPanel.SetActive(enable);
	}

	public void enableSkipButton(bool enable)
	{
		// Each of the three button methods does nothing until the PVPCOMPLETED tutorial flag is
		// true.
		if(!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED")){
			return;
		}
		skipTurnBtn.interactable = enable;
	}

	public void enableButtons(bool enable)
	{
		if(!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED")){
			return;
		}
		skipTurnBtn.interactable = enable;
		abortBtn.interactable = enable;
	}

	//FOR ENABLING ABORT & SKIP TURN BUTTONS
	public void enableAbortAndSkipTurnButtons(bool enable)
	{
		if(!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED")){
			return;
		}
		skipTurnBtn.interactable = enable;
		abortBtn.interactable = enable;
	}

	public Sprite getCurrentTileSprite(GameObject currentTile)
	{
		int row = currentTile.GetComponent<PathNode>()._row;
		int col = currentTile.GetComponent<PathNode>()._col;
		
		// The sprite comes from the BG1 tile with the same row and column, found two levels up
		// under a name such as "BG1[3, 7]".
		Sprite sp = currentTile.transform.parent.parent.Find("BG1/BG1["+row+", "+col+"]").GetComponent<SpriteRenderer>().sprite;
		return sp;
	}
}
