/*
 * Runs the away-mission scene. Start wires the combat canvas, buttons and objectives panel, picks
 * the current mission and loads its map asset bundle; the load callback startGame then schedules
 * InIt, which starts the player and enemy managers and builds tile connections. startAMGame turns
 * the loaded Tiled map's base layer into PathNode tiles with trigger colliders, and clones every
 * base tile into a "Layer 1" fog sprite. The fog helpers fade those clones by alpha and choose
 * edge sprites from the alphas of neighbouring tiles. Combat is turn based over _combatCharsList
 * and _currentCharIndex, which UpdateCharsIndex, SwitchChars, AddCharacterToList and
 * RemovePlayerFromList keep aligned, while Update polls the timer of a running diplomacy or
 * science interaction and settles it through skillCheck and checkRandom. getNode and the fog
 * helpers rely on MAX_ROW, MAX_COL and mapTileObjs, which are valid only after startAMGame has
 * read the map.
 */
#region		NameSpaces
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using X_UniTMX;
using System.Collections.Generic;
#endregion


/// <summary>
/// manager class for Away mission scene
/// class maintains all the main game functions for away mission scene
/// like map initilization, combat initilization, pattrols etc.
/// </summary>
public class AMManager : MonoBehaviour {

	#region	/**	variables	**/
	
	/// <summary>
	/// Indexes both playerDirectionalArrows and directionAnimator: UP, DOWN, LEFT and RIGHT are 0
	/// to 3, matching the four-element arrays below.
	/// </summary>
	public enum DIRECTIONS_ARROWS {
		UP,DOWN,LEFT,RIGHT
	};

	// Result of a skill roll (checkRandom returns 1 on success).
	public enum SUCCESS { NO, YES };

	/// <summary>
	/// Lazily filled singleton: Instance() looks it up on the GameplayManager object the first
	/// time, and Destroy() sets it back to null so the next call looks it up again.
	/// </summary>
	private static AMManager _instance;
	/// <summary>
	/// Not set from the inspector: Start adds a fresh AMStateMachine to GameplayManager.
	/// SwitchChars returns it to AMStateIdle after every turn switch, and CanShowBulb reads its
	/// state.
	/// </summary>
	public AMStateMachine amsm;

	/// <summary>
	/// Cached in ShowObjectiveStartEffect, eight seconds after InitAwayMission, and again in InIt;
	/// code that reads it before either has run sees null.
	/// </summary>
	private EnemyManager enemymanagerInstance;
	/// <summary>
	/// Set only in InIt; enableDirectionalArrowObj returns early while it is still null, and the
	/// other methods that read it assume InIt has already run.
	/// </summary>
	private PlayerManager playermanagerInstance;
	/// <summary>
	/// Filled by UnloadUnusedTexture with the away-mission objects whose names contain the code of
	/// an entity placed on the map; textures of objects not in this list may be unloaded.
	/// </summary>
	private List<UnityEngine.GameObject> usedObjList = new List<UnityEngine.GameObject>();

	// Animation handler class instance
	public AMPhaserAnimationHandler amPhaserAnimHandler;

	// Game start time
	public int playStartTime;

	#region /** Away Mission scene variables **/

	// List of AM maps stored in the root object of scene
	public GameObject [] AMMaps;
	
	//List of AM background maps stored in the root object of scene
	public GameObject [] AMBackgroundMaps;

	// Current selected AM map object (Could be cached after instantiation)
	public GameObject currentAMMapObject;

	// Combat canvas to add hp and band canvasses
	public GameObject _combatCanvasGO;

	// Fow layer root object
	public GameObject fowLayerRootObject;

	/**
	* Objectives currently selected.
	* Taken from GameInfoController
	* @List<string>
	**/
	public List<string> currentObjectivesList;

	/**
	* Experience level of Scene
	* Current level contains only one objective
	* @number
	**/
	public int currentLevel;

	// level of mission based on objectives selected
	public int missionLevelData;

	/// <summary>
	/// colorRed and colorWhite tint the pop-up background in ShowPopUpMsg (red for failures);
	/// colorBlue is what Start passes to AttackModeColorChange.
	/// </summary>
	public Color colorBlue = Color.blue;
	public Color colorRed = Color.red;
	public Color colorWhite = Color.white;

	public SpriteResource objectiveIcon = new SpriteResource();
	public SpriteResource enemyTurnIcon = new SpriteResource();

	/**
	* Map class containing all the map details
	* from Map XML file
	**/
	public List<GameObject> mapTileObjs = new List<GameObject>();

	/// <summary>
	/// Five points forming a closed diamond (the last equals the first); startAMGame fills them and
	/// gives the same array to the PolygonCollider2D of every walkable tile.
	/// </summary>
	public Vector2 [] edgeCollidersPoints = new Vector2 [5];

	// Maximum columns values received using Tiled XML library
	private int MAX_COL;

	// Minimum rows values received using Tiled XML library
	private int MAX_ROW;

	/// <summary>
	/// Indexed by DIRECTIONS_ARROWS; checkForDirectionalArrows toggles each arrow's SpriteRenderer
	/// and returns early if fewer than three entries are present.
	/// </summary>
	public GameObject [] playerDirectionalArrows = new GameObject [4];
	public Animator[] directionAnimator = new Animator[4];

	/// <summary>
	/// False while setNodeConnection rebuilds the graph and true after it;
	/// SetNodeConnectionOnStateChange refreshes the arrows only once this is true.
	/// </summary>
	public bool isNodeConnectionsSet;

	// Map folder prefix to load Map xml file and map assets
	public const string AM_MAP_PREFIX = "GameMaps/IsoMap";

	/// <summary>
	/// Taken from the mission data's label in InitCurrentMap, and sent as the map name to the asset
	/// downloader unless the officer-story panel supplies its own.
	/// </summary>
	public string mapName;

	/// <summary>
	/// Taken from the mission data's code; both analytics events report it as Map_code.
	/// </summary>
	public string mapCode;

	// Planet name of AM
	public string planetName;

	// Planet code of AM
	public string planetCode;

	// Default map ortho size
	[HideInInspector]
	public float DEFAULT_ORTHO_SIZE	= 2f;
	/// <summary>
	/// The most recent object made by showTurnText. It is destroyed two seconds after creation, and
	/// Update recolours its text only while this reference is still alive.
	/// </summary>
	private GameObject _turnText;

	/// <summary>
	/// Looked up under CombatCanvas/AttackHUD in Start; enableButtons switches it on and off
	/// together with skipTurnBtn.
	/// </summary>
	[HideInInspector]
	public  Button attackBtn;

	/// <summary>
	/// Switched together with attackBtn by enableButtons, or alone by enableAbortAndSkipTurnButtons
	/// during a player's turn.
	/// </summary>
	[HideInInspector]
	public  Button skipTurnBtn;

	public GameObject attackHUD;
	// Attack mode images
	public UnityEngine.UI.Image[] attackModeImages;

	// Banner shown at start of enemy/player round
	private GameObject banner;

	// Current loaded mission details
	public AwayMissionMapStruct currentMapData;

	#endregion

	// Diplomacy related variables
	#region /** diplomacy variables **/
	public bool	_diplomacyStart;
	/// <summary>
	/// Set by StartScience; Update tests it before _diplomacyStart, so when both are set the
	/// science interaction is the one resolved.
	/// </summary>
	public bool _scienceStart;

	/// <summary>
	/// The player and target of the interaction in progress, shared by both diplomacy and science;
	/// StartDiplomacy and StartScience each overwrite both fields.
	/// </summary>
	public PlayerStateMachine _psmDiplomacy;
	public EnemyStateMachine _esmDiplomacy;
	#endregion


	/**
	* Characters list is used for combat in away mission the intial value of this list
	* is gets set in InIt() method
	* Instead of updating the characters list after every combat I have created a copy
	* of the list and this list is continuously updated after every combat and
	* removing out the died character from list
	* once all the characters in the copy list is completed a new copy list is created
	* for further combat
	**/
	public List<GameObject> _combatCharsList;

	/**
	*	This list is used to get the alien's race wise subtype. Initial & previous state of 
	*	alien species.
	**/
	public Dictionary<string, bool> _enemyraceList;

	// Current char index in list containing players and enemies
	// The index is incremented once character index is done it's turn
	// We can also say that this index is necessary to play a turn of other character
	public int _currentCharIndex;

	// No of characters in a current combat list
	public int _charactersTotalCount;

	/// <summary>
	/// Cleared in InitCurrentMap; hideObjectivesAtStart sets it the first time all objectives are
	/// complete, so the beam-out pop-up is raised at most once per map.
	/// </summary>
	public bool showWinLoosePopup;

	public bool isRewardsPopupShown;

	/// <summary>
	/// Cleared in InitCurrentMap and set by checkIfObjectiveFailed when a failed objective belongs
	/// to the current mission.
	/// </summary>
	public bool isMissionFailed;

	/// <summary>
	/// True from StartDiplomacy or StartScience until Update sees the interaction timer finish;
	/// CanShowBulb returns false while it is set.
	/// </summary>
	public bool isInteracting;

	public bool isMissionCompletedSuccessfully;

	/// <summary>
	/// CanShowBulb returns false while this is set.
	/// </summary>
	public bool isPlayerRevive;

	// Commands/Cadets, Science & Technology, Power & Starship Dilithium # earned in AM Battle
	public int commandColletedInAMBattle;
	public int researchColletedInAMBattle;
	public int powerColletedInAMBattle;
	public int dilithiumColletedInAMBattle;

	/// <summary>
	/// Content transform inside the objectives panel that Start instantiates; InitCurrentMap
	/// destroys its children before AMObjective rebuilds the list.
	/// </summary>
	public Transform objectiveContent;

	/**
	* @property: to reset the level of away mission 
	* if a player fails the mission and tries again this is going to be helpful
	**/
	public bool resetAwayMissionLevel;


	// Indicator to show which character is active at the moment
	public GameObject directionArrowObj;

	// Animation of indicator that shows the currenlty active character
	public Animator selectionAnimation;

	/// <summary>
	/// Fog sprites from the "FoWTiles" array keyed by sprite name. setLayerTile looks them up with
	/// the decimal string of an index, so names such as "15" must exist; a duplicated sprite name
	/// makes Dictionary.Add throw in startAMGame.
	/// </summary>
	public Dictionary<string,Sprite> fogOfWarSpritesDict;

	/// <summary>
	/// The character that SwitchChars activated last; if the same enemy is picked twice in a row,
	/// SwitchChars skips it once and clears this field.
	/// </summary>
	public GameObject previousSelectedObject;

	public int CENTER;
	public int NORTH;
	public int SOUTH;
	public int EAST;
	public int WEST;
	public int NORTHEAST;
	public int EASTSOUTH;
	public int NORTHWEST;
	public int SOUTHWEST;


	/// <summary>
	/// Fog tile names queued by updateFogOfWar, mapped to their GameObjects. setFogOfWarBoundary
	/// recomputes the edge sprite of each queued tile and then clears the table.
	/// </summary>
	public Hashtable updatedtransparentLayer1Objs_new = new Hashtable();

	/// <summary>
	/// Set true on every frame while an interaction timer is running in Update, and false once it
	/// is resolved.
	/// </summary>
	public bool isDiplomacyAnimRunning;

	/// <summary>
	/// True after PlayerChance activates a player and false after EnemyChance activates an enemy.
	/// </summary>
	public bool isplayerChance;

	/// <summary>
	/// A single shared range object, instantiated the first time CreateRange runs and re-parented
	/// and rescaled by every later call.
	/// </summary>
	public GameObject rangePrefab;

	#endregion

	// Function to create a singleton instance
	public static AMManager Instance() {
		// The bool test uses Unity's object check, so a destroyed component also counts as missing
		// and is looked up again.
		if (!(_instance) ) {
			// GameObject.Find returns null when no active object has that name, and the
			// GetComponent call on it would then throw.
			_instance	= (GameObject.Find ("GameplayManager")).GetComponent(typeof(AMManager)) as AMManager;
		}
		return _instance;
	}

	#region /** Away Mission Scene specific functions **/

	// Start is called before the first frame update
	void Start () {

		// This will be true, if player exits AM scene; otherwise false
		SetBeamOutFromAMStatus( false );

		// Start timestamp of AM scene
		playStartTime = TimerManager.Instance().GetTimeStamp();

		// Setting default map ortho size
		DEFAULT_ORTHO_SIZE 		= 2f;
		
		// The canvas has to be found first, because the banner and both buttons below are looked
		// up under it.
		_combatCanvasGO 		= GameObject.Find ("CombatCanvas").gameObject;
		
		// AddComponent runs on every Start, so each Start attaches a new AMStateMachine rather
		// than reusing one.
		amsm	=	GameObject.Find ("GameplayManager").AddComponent<AMStateMachine> ();

		// The banner is shown by showBanner and hidden by disableBanner two seconds later.
		banner					=	_combatCanvasGO.transform.Find ("Banner").gameObject;

		attackBtn				= 	_combatCanvasGO.transform.Find("AttackHUD/Attack").GetComponent<Button>();
		skipTurnBtn				= 	_combatCanvasGO.transform.Find ("AttackHUD/EndTurnButton").GetComponent<Button> ();

		// Listeners added from script are removed first, so the abort button ends up with exactly
		// one scripted handler: a close sound followed by HUDUI Quit.
		Hud.Instance().go_SideButtonPanel.abortButtonObject.GetComponent <Button> ().onClick.RemoveAllListeners();
		Hud.Instance().go_SideButtonPanel.abortButtonObject.GetComponent <Button> ().onClick.AddListener (delegate() { SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_POPUP_CLOSE,false,false,1f, false); HUDUI.Instance().Quit(); });	

		AttackModeColorChange(colorBlue);

		// Initializing the objective panel
		Hud.Instance().go_objectivePanel = (GameObject)GameObject.Instantiate((UnityEngine.Resources.Load("Prefabs/AwayMission/ObjectivesPanel") as GameObject));
		// worldPositionStays is false, so the panel keeps the prefab's local layout under the HUD.
		Hud.Instance().go_objectivePanel.transform.SetParent (Hud.Instance().transform, false);
		// The panel stays hidden until ShowObjectiveStartEffect opens the objective window.
		Hud.Instance().go_objectivePanel.SetActive (false);
		
		// This must be set before InitAwayMission runs, because InitCurrentMap destroys the
		// children of objectiveContent.
		objectiveContent = Hud.Instance().go_objectivePanel.transform.Find("Scroll View/Viewport/Content").transform;

		InitAwayMission();

		// Check For Dilithium Purchase
		// Enabling the Plus image in the HUD for Dilithium count
		Hud.Instance().CheckAndEnablePlusImageInhudDilithium (1f);
		Hud.Instance().go_SideButtonPanel.SetSideButtonsInteractivity (true);

		// Registering for Quit method
		ExitTheGame.Instance().AddActionToList (new System.Action (HUDUI.Instance().Quit));
	}

	/// <summary>
	/// Loads the mission map now, and eight seconds later opens the objective window and caches the
	/// enemy manager.
	/// </summary>
	public void InitAwayMission() {
		InitCurrentMap();

		// Invoke takes the method name as a string, so renaming ShowObjectiveStartEffect would
		// silently stop this call.
		Invoke ("ShowObjectiveStartEffect", 8.0f);
	}
	/**
	*	AttackModeColorChange (Color color)
	*	Method assigns color to the attack mode images
	* Parameter	:	Color color to be set
	* Returns none
	**/
	public void AttackModeColorChange(Color color){
		/**
		*	As per new requirement colors will not be changed
		*/
	}

	/// <summary>
	/// Stays zero until startAMGame reads the Tiled map's width into MAX_ROW.
	/// </summary>
	public int GetMapMaxRow(){
		return MAX_ROW;
	}

	/// <summary>
	/// Stays zero until startAMGame reads the Tiled map's height into MAX_COL.
	/// </summary>
	public int GetMapMaxCol(){
		return MAX_COL;
	}


	/**
	*	Shows the objectives window and caches the enemy manager instance
	*/
	public void ShowObjectiveStartEffect(){
		HUDUI.Instance().ShowObjectiveWindow(false);
		// The first place enemymanagerInstance is set; InIt sets it again when it starts the
		// managers.
		enemymanagerInstance	=	EnemyManager.Instance ();
	}
	
	/**
	*	Method to check the objectives after the given delay
	*/
	public void hideObjectivePanelAutomatically(float delay=0)
	{
		// The check runs after delay seconds through Invoke by name, not immediately.
		Invoke("hideObjectivesAtStart",delay);
	}
	/// <summary>
	/// Does nothing unless every objective is complete. The flag is set before the tutorial test,
	/// so with the tutorial unfinished it is set and no pop-up appears at all.
	/// </summary>
	private void hideObjectivesAtStart(){

		if(AMObjective.Instance().isAllObjectivesComplete())
		{
			if(showWinLoosePopup == false)
			{
				showWinLoosePopup = true;
				if(MainDriver.Instance().IsAwayMissionTutorialCompleted())
				{
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_SV_OBJECTIVE_COMPLETED,false,false,1f, false);

					HUDUI.Instance().ShowBeamOutPopup();
				}
			}
		}
	}

	private void PlayBeamOutButtonAnim()
	{
		Utility.DebugLog ("=============== PlayBeamOutButtonAnim ===============");
		// Only makes the abort button visible again.
		Hud.Instance().go_SideButtonPanel.abortButtonObject.SetActive (true);
	}

	#region Mission function

	/// <summary>
	/// Loads "Prefabs/AwayMission/InteractableTileRange_" plus rangeType, so rangeType has to match
	/// an existing prefab; otherwise Resources.Load returns null and Instantiate throws.
	/// </summary>
	public GameObject addTileRange(UnityEngine.GameObject interactable, int rangeType, string tag="", float offsetX = 0f, float offsetY = 0f)
	{
		
		GameObject gtemp		= (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/AwayMission/InteractableTileRange_" + rangeType));
		gtemp.name = "InteractableTileRange_" + rangeType.ToString();
		gtemp.transform.SetParent(interactable.transform); 
		// The offsets are local to the interactable, and z is 1 relative to its parent.
		gtemp.transform.localPosition = new Vector3 (offsetX, offsetY, 1);
		gtemp.transform.localScale = new Vector3 (0.94f, 0.94f, 1f); 
		for (int i = 0; i < gtemp.transform.childCount; i++) {
			// Every child must carry a SpriteRenderer. Each is tinted red with alpha 0, so the new
			// range starts invisible until someone raises its alpha.
			gtemp.transform.GetChild (i).GetComponent<SpriteRenderer> ().color = new Color32 (255, 0, 0, 0);
		}
		// An empty or null tag leaves the prefab's tag alone; any other tag has to be defined in
		// Unity's tag list.
		if(!string.IsNullOrEmpty(tag))
			gtemp.tag = tag;

		// The caller owns the returned object, which is parented to the interactable and destroyed
		// with it.
		return gtemp;
	}

	#endregion

	/// <summary>
	/// GameObject.Find only sees active objects, so a hidden button is skipped instead of throwing;
	/// each button is looked up twice, once to test and once to set.
	/// </summary>
	public void SetDirectionalButtonInteractivity(bool enable)
	{
		if (GameObject.Find ("CombatCanvas/DirectionButtonPanel/SE"))
			GameObject.Find ("CombatCanvas/DirectionButtonPanel/SE").GetComponent<Button> ().interactable = enable;
		if (GameObject.Find ("CombatCanvas/DirectionButtonPanel/SW"))
			GameObject.Find ("CombatCanvas/DirectionButtonPanel/SW").GetComponent<Button> ().interactable = enable;
		if (GameObject.Find ("CombatCanvas/DirectionButtonPanel/NE"))
			GameObject.Find ("CombatCanvas/DirectionButtonPanel/NE").GetComponent<Button> ().interactable = enable;
		if (GameObject.Find ("CombatCanvas/DirectionButtonPanel/NW"))
			GameObject.Find ("CombatCanvas/DirectionButtonPanel/NW").GetComponent<Button> ().interactable = enable;

	}
	
	/**
	* Method to enable or disable Sprite renderers
	**/
	public void enableSpriteRenderers(GameObject obj, bool flag )
	{
		// GetComponentsInChildren without arguments skips inactive children, so renderers under
		// hidden objects keep their state.
		SpriteRenderer [] tempRenderer = obj.transform.GetComponentsInChildren<SpriteRenderer >();
		foreach(SpriteRenderer tr in tempRenderer) {
			tr.enabled = flag;
		}
		if (obj.transform.Find ("orderNumber") != null) {
			GameObject orderNum = obj.transform.Find ("orderNumber").gameObject;
			orderNum.SetActive (orderNum.activeInHierarchy);
		}
	}

	/**
	* Method to enable or disable directional arrows
	**/
	public void enableDirectionalArrowObj(bool flag ){
		// Returns before InIt has cached the player manager.
		if (playermanagerInstance == null)
			return;
		if (playermanagerInstance.currentPlayerGO != null) {
			PlayerStateMachine psm = playermanagerInstance.currentPlayerGO.GetComponent<PlayerStateMachine> ();
			int playerSortingOrder = psm.anim_body.GetComponent<SpriteRenderer> ().sortingOrder;
			// One below the body's sorting order, so the selection ring draws under the character.
			directionArrowObj.transform.Find ("Selection/S1").GetComponent<SpriteRenderer> ().sortingOrder = playerSortingOrder - 1;
		}
		directionArrowObj.SetActive (flag);

		if (flag) {
			// The idle animation is restarted only if it isn't already playing, so repeated calls
			// don't reset it mid-loop.
			if (!selectionAnimation.GetCurrentAnimatorStateInfo (0).IsName ("Arrow_idle")) {
				playArrowAnimations ("Arrow_idle");
			}
		}
	}

	/**
	* Method to update directional arrow position
	**/
	public void updateDirectionalArrowPosition(PlayerStateMachine psm )
	{

		// Only the selection animator is switched to "Idle" here; the four arrow animators are
		// handled separately by playArrowAnimations.
		if (!selectionAnimation.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
			selectionAnimation.Play ("Idle");
		}
		// Const.PLAYER_ARRWS_OFFSET is added to the player's world position, so the indicator
		// follows the character without being parented to it.
		directionArrowObj.transform.position = psm.gameObject.transform.position + Const.PLAYER_ARRWS_OFFSET;
		int playerSortingOrder = psm.anim_body.GetComponent<SpriteRenderer> ().sortingOrder;
		directionArrowObj.transform.Find ("Selection/S1").GetComponent<SpriteRenderer> ().sortingOrder = playerSortingOrder - 1;
	}
	
	/**
	* Method will saves arrow in each direction
	* we need seperate addistional conditions to avoid hiding of
	* place holder bug
	* @param PlayerStateMachine the current player
	**/
	public void checkForDirectionalArrows(PlayerStateMachine psm){

		// The indicator is moved before the array check, so it follows an active player even when
		// the arrow array is too short.
		if (psm.IsPlayerActive ()) {
			updateDirectionalArrowPosition (psm);
		}

		if(playerDirectionalArrows == null || playerDirectionalArrows.Length < 3)
			return;

		if (!psm.IsPlayerActive ())
			return;
		
		// The player's current tile must carry a PathNode; a tile tagged non-walkable when
		// startAMGame ran has none, and this line would throw.
		int row = psm.playerCurrentTile.GetComponent <PathNode>()._row;
		int col = psm.playerCurrentTile.GetComponent <PathNode>()._col;
		
		PathNode tempNode;
		
		// Arrows map to the grid as getAdjacentNode does: UP is col - 1 (NORTH), DOWN col + 1
		// (SOUTH), LEFT row + 1 (EAST) and RIGHT row - 1 (WEST). getNode returns null off the map
		// and for tiles that never got a PathNode, and the tag test catches tiles tagged
		// non-walkable later.
		tempNode = getNode (row, col - 1);
		//If top place holder is walkable then set top arrow active
		if (tempNode != null && tempNode.gameObject.tag != Const.NONWALKABLE) {
			playerDirectionalArrows [(int)DIRECTIONS_ARROWS.UP].GetComponent<SpriteRenderer> ().enabled = true;
		} else {
			playerDirectionalArrows [(int)DIRECTIONS_ARROWS.UP].GetComponent<SpriteRenderer> ().enabled = false;
		}
		
		tempNode = getNode(row,col+1);
		//If Down place holder is walkable then set Down arrow active
		if(tempNode != null && tempNode.gameObject.tag != Const.NONWALKABLE)
		{
			playerDirectionalArrows[(int)DIRECTIONS_ARROWS.DOWN].GetComponent<SpriteRenderer>().enabled = true;
		}
		else
		{
			playerDirectionalArrows [(int)DIRECTIONS_ARROWS.DOWN].GetComponent<SpriteRenderer>().enabled = false;
		}
		
		tempNode = getNode(row + 1,col);
		//If next row place holder is walkable then set LEFT arrow ACTIVE
		if(tempNode != null && tempNode.gameObject.tag != Const.NONWALKABLE)
		{
			playerDirectionalArrows [(int)DIRECTIONS_ARROWS.LEFT].GetComponent<SpriteRenderer>().enabled = true;
		}
		else
		{
			playerDirectionalArrows [(int)DIRECTIONS_ARROWS.LEFT].GetComponent<SpriteRenderer>().enabled = false;
		}
		
		tempNode = getNode(row - 1,col);
		//If previous row place holder is walkable then set RIGHT arrow ACTIVE
		if(tempNode != null && tempNode.gameObject.tag != Const.NONWALKABLE)
		{
			playerDirectionalArrows [(int)DIRECTIONS_ARROWS.RIGHT].GetComponent<SpriteRenderer>().enabled = true;
		}
		else
		{
			playerDirectionalArrows [(int)DIRECTIONS_ARROWS.RIGHT].GetComponent<SpriteRenderer>().enabled = false;
		}
		
	}

	/// <summary>
	/// Plays the same state on all four arrow animators, for example "Arrow_idle" from
	/// enableDirectionalArrowObj.
	/// </summary>
	public void playArrowAnimations(string animation){
		directionAnimator [(int)DIRECTIONS_ARROWS.UP].Play (animation);
		directionAnimator [(int)DIRECTIONS_ARROWS.DOWN].Play (animation);
		directionAnimator [(int)DIRECTIONS_ARROWS.LEFT].Play (animation);
		directionAnimator [(int)DIRECTIONS_ARROWS.RIGHT].Play (animation);
	}
	
	/**
	* Method to play directional arrow animation
	* play only the move direction arrow
	**/
	public void playeDirectionalAnimations(){
		
		// inputDirection is compared with Const.DIRECTIONS values cast to int. The chosen arrow
		// plays "Arrow_anim" and the other three fade out; any other value leaves the arrows
		// unchanged, but "Selection" still plays.
		switch (playermanagerInstance.inputDirection) {
		case (int)Const.DIRECTIONS.NORTH : directionAnimator [(int)DIRECTIONS_ARROWS.UP].Play ("Arrow_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.DOWN].Play ("Arrow_FadeOut_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.LEFT].Play ("Arrow_FadeOut_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.RIGHT].Play ("Arrow_FadeOut_anim");
			break;
		case (int)Const.DIRECTIONS.SOUTH : directionAnimator [(int)DIRECTIONS_ARROWS.DOWN].Play ("Arrow_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.UP].Play ("Arrow_FadeOut_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.LEFT].Play ("Arrow_FadeOut_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.RIGHT].Play ("Arrow_FadeOut_anim");
			break;
		case (int)Const.DIRECTIONS.EAST : directionAnimator [(int)DIRECTIONS_ARROWS.LEFT].Play ("Arrow_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.DOWN].Play ("Arrow_FadeOut_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.UP].Play ("Arrow_FadeOut_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.RIGHT].Play ("Arrow_FadeOut_anim");
			break;
		case (int)Const.DIRECTIONS.WEST : directionAnimator [(int)DIRECTIONS_ARROWS.RIGHT].Play ("Arrow_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.DOWN].Play ("Arrow_FadeOut_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.LEFT].Play ("Arrow_FadeOut_anim");
			directionAnimator [(int)DIRECTIONS_ARROWS.UP].Play ("Arrow_FadeOut_anim");
			break;
		}

		selectionAnimation.Play ("Selection");

	}
	
	/**
	* Method initializes the current level for away mission
	* also clears the previous level data
	* Away mission level selects the
	* @objectives. Every level consists of only Objective.
	* once all objectives linked to a particular level are completed then
	* call to complete mission is allowed
	**/
	public void InitCurrentMap(){
		// Both result flags are cleared before the new map is chosen, so a retried mission can
		// raise its pop-up again.
		showWinLoosePopup = false;
		isMissionFailed = false;

		currentMapData = new AwayMissionMapStruct();
		// When the officer-story panel started the mission, its map code picks the data; otherwise
		// the active mission saved for the selected planet does. The dictionary indexer throws
		// KeyNotFoundException if the code is absent.
		if(SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened)
		{
			currentMapData = GameInfoController.Instance().GetAwayMissionDataDict()[SV_OfficerStorymanager.Instance ().GetMapCodeOfAwayMission ()];
		}
		else
		{
			PlanetSessionData planetSessionData = PlanetSessionSavedData.Instance().getPlanetData(GlobalVariable.Instance.planetCodeSelected);
			currentMapData = GameInfoController.Instance().GetAwayMissionDataDict()[planetSessionData.currentActiveMission];
		}

		mapName = currentMapData.label;
		mapCode = currentMapData.code;

		currentObjectivesList = new List<string>();
		// List<string> is a reference type, so this shares the mission data's list instead of
		// copying it.
		currentObjectivesList = currentMapData.objectivesList;

		List<int> objTotalList = new List<int>();
		// Due to some reason the objectiveList is updating at later point
		// This was causing some issue's resulting all the objectives get completed without completing any objective

		for(int i = 0; i < objectiveContent.childCount; i++)
		{
			// Destroy takes effect at the end of the frame, so the children stay in place and
			// indexing up to childCount walks all of them.
			Destroy (objectiveContent.GetChild (i).gameObject);
		}
		// The objectives are rebuilt only after the old entries have been queued for destruction.
		AMObjective.Instance().InitObjectives(currentObjectivesList, currentMapData.missionDescription);


		// Key 0 carries the planet code and key 1 the map name for the asset downloader, taken
		// from the officer-story panel or from the selected planet and mapName.
		Dictionary<int, object> data=new Dictionary<int, object>();
		if(SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened)
		{
			data.Add(0, SV_OfficerStorymanager.Instance ().GetPlanetCodeOfAwayMission ());
			data.Add(1, SV_OfficerStorymanager.Instance ().GetmapnameOfAwayMission ());
		}
		else
		{
			data.Add(0,GlobalVariable.Instance.planetCodeSelected);
			data.Add(1,mapName);
		}
		
		// startGame is the completion callback, so the rest of setup only runs once the bundle has
		// loaded.
		MainDriver.Instance().amMapAssetDownloader.LoadAssetBundle (data,this.startGame);
	}


	/**
	* Method to start away mission game
	* Fetches the current map prefab from resources
	* and initializes map assets then sets current map height and width from tiledmap
	**/
	public void startAMGame()
	{

		// The height becomes MAX_COL and the width becomes MAX_ROW; getNode and the tile index
		// both use row * MAX_COL + col, so the two must stay paired this way.
		MAX_COL = currentAMMapObject.GetComponent<TiledMapComponent>().TiledMap.Height;
		MAX_ROW = currentAMMapObject.GetComponent<TiledMapComponent>().TiledMap.Width;
	
		// Instantiating edge coliders
		float xOffset = -14;
		float yOffset = 3.75f;
		// With xOffset -14 and yOffset 3.75 the points are (0.5, 0), (0, 0.25), (0.5, 0.5), (1,
		// 0.25) and (0.5, 0): a diamond one unit wide and half a unit high that closes on its
		// first point.
		edgeCollidersPoints[0] = new Vector2(14.5f + xOffset, -3.75f + yOffset);
		edgeCollidersPoints[1] = new Vector2(14.0f + xOffset, -3.5f + yOffset);
		edgeCollidersPoints[2] = new Vector2(14.5f + xOffset, -3.25f + yOffset);
		edgeCollidersPoints[3] = new Vector2(15f + xOffset, -3.5f + yOffset);
		edgeCollidersPoints[4] = new Vector2(14.5f + xOffset, -3.75f + yOffset);

		// Rebuilt on every call; the sprites are keyed by their asset names, which setLayerTile
		// later looks up as decimal strings.
		fogOfWarSpritesDict = new Dictionary<string, Sprite> ();
		Sprite[] fowSprites = ResourceDatabase.Instance ().GetSpriteArray ("FoWTiles");
		for (int i = 0; i < fowSprites.Length; i++) {
			fogOfWarSpritesDict.Add (fowSprites [i].name, fowSprites [i]);
		}

		// The new root is parented next to BG under the map's first child, which is where later
		// lookups of GetChild(0).Find("Layer 1") and fowLayerRootObject find it.
		fowLayerRootObject = new GameObject("Layer 1");
		Transform mapBaseRoot = currentAMMapObject.transform.GetChild(0).Find("BG").transform;
		fowLayerRootObject.transform.SetParent (mapBaseRoot.parent);
		for(int i = 0; i < mapBaseRoot.childCount; i++)
		{
			string tag = mapBaseRoot.GetChild(i).tag;

			// Setting the walkable tag to all untagged placeholders
			if(tag.Equals("Untagged")) {

				// Base tiles left untagged in the map become walkable; tiles that already had a
				// tag keep it.
				mapBaseRoot.GetChild (i).tag = Const.WALKABLE;
			}

			Transform interestPlaceholder = mapBaseRoot.GetChild (i);
			// Instantiating the Transform clones the whole base tile, so the fog tile starts with
			// the same sprite renderer, position and tag.
			Transform fowPlaceholder = (Transform)Instantiate(interestPlaceholder);
			fowPlaceholder.SetParent (fowLayerRootObject.transform);
			fowPlaceholder.localScale = new Vector3 (1.015f, 1.015f, 1.015f);
			SpriteRenderer fowSPRenderer = fowPlaceholder.GetComponent<SpriteRenderer> ();
			// Each fog tile starts with sprite "15" and alpha COLOR_VALUE_MID, the value the fog
			// helpers treat as still covered.
			fowSPRenderer.sprite = fogOfWarSpritesDict ["15"];
			fowSPRenderer.sortingLayerName = "Layer 1";
			fowSPRenderer.color = new Color (Const.COLOR_VALUE_TRANSPARENT, Const.COLOR_VALUE_TRANSPARENT, Const.COLOR_VALUE_TRANSPARENT, Const.COLOR_VALUE_MID);
			// The name is split on '[': "BG[3, 7]" gives "3, 7]" at index 1, so the clone becomes
			// "Layer 1[3, 7]". A base name with no '[' throws IndexOutOfRangeException, and every
			// later lookup rebuilds the "row, col" form with its comma and space.
			string[] gameObjectName = interestPlaceholder.name.Split (new char[]{ '[' });
			fowPlaceholder.name = "Layer 1[" + gameObjectName [1];
		}

		// Any tile in Layer 0 not tagged walkable marks the base tile with the same row and column
		// as non-walkable. This runs after the first pass, so it overrides the walkable default
		// given there.
		Transform topLayerRoot = currentAMMapObject.transform.GetChild(0).Find("Layer 0").transform;
		for(int i = 0; i < topLayerRoot.childCount; i++)
		{
			Transform topLayerPlaceholder = topLayerRoot.GetChild(i);
			string[] gameObjectName = topLayerPlaceholder.name.Split (new char[]{ '[' });
			Transform baseLayerPlaceholder = mapBaseRoot.Find ("BG[" + gameObjectName [1]);
			if(baseLayerPlaceholder != null)
			{
				if(topLayerPlaceholder.tag.Equals(Const.WALKABLE)==false) {
					baseLayerPlaceholder.tag = Const.NONWALKABLE;
				}
			}
		}
		
		// Adding path node and polygon colliders to map
		for(int i = 0; i < mapBaseRoot.childCount; i++)
		{
			// Only tiles still walkable get a PathNode, a trigger collider and a place in
			// mapTileObjs, so getNode can only ever return those tiles.
			Transform baseLayerPlaceholder = mapBaseRoot.GetChild(i);
			if(baseLayerPlaceholder.tag.Equals(Const.NONWALKABLE))
				continue;
			
			PathNode tempNode = baseLayerPlaceholder.gameObject.AddComponent <PathNode>();
			PolygonCollider2D edgeCollider = mapBaseRoot.GetChild(i).gameObject.AddComponent <PolygonCollider2D>();
			edgeCollider.points = (Vector2[])edgeCollidersPoints;
			edgeCollider.isTrigger = true;
			
			// The name must yield "row, col"; both parts are trimmed and parsed, and int.Parse
			// throws FormatException on anything else.
			string [] rowCol = Utility.getRowCol(mapBaseRoot.GetChild(i).gameObject.name).Split (new char[]{','});
			
			tempNode._row = int.Parse (rowCol[0].Trim().ToString());
			tempNode._col = int.Parse (rowCol[1].Trim().ToString());
			// With MAX_COL 20, the tile at row 3, column 7 gets index 3 * 20 + 7 = 67, the same
			// formula getNode uses to look it up.
			tempNode._index = (int) (tempNode._row * MAX_COL)  + tempNode._col;
			
			mapBaseRoot.GetChild(i).gameObject.layer = 17;
			// mapTileObjs is the list that getNode and setNodeConnection search.
			mapTileObjs.Add(mapBaseRoot.GetChild(i).gameObject);
		}

		enableDirectionalArrowObj (false);
	}


	IEnumerator UnloadUnusedTexture()
	{
		// The coroutine waits five seconds before collecting, so it runs against whatever entities
		// are present by then.
		yield return new WaitForSeconds(5.0f);

		GameObject entitiesPatent = currentAMMapObject.transform.GetChild(0).Find("Entities").gameObject;
		MainDriver.Instance().UnloadAndDestroyComponent(entitiesPatent);

		List<GameObject> lstobj = ResourceDatabase.Instance().GetAwayMissionObjects();

		// Added the used items in a new list
		EntityInfo[] entityList = entitiesPatent.transform.GetComponentsInChildren <EntityInfo>();
		if(entityList != null && lstobj != null )
		{
			for(int i=0; i < entityList.Length; i++)
			{
				for(int j=0; j < lstobj.Count; j++)
				{
					// Matching is by substring: any listed object whose name contains an entity's
					// code counts as used, and the Contains check keeps it from being listed
					// twice.
					if(lstobj[j].name.Contains(entityList[i]._entityCode) && !usedObjList.Contains(lstobj[j]))
					{
						usedObjList.Add(lstobj[j]);
					}
				}
			}
		}

		// Check the elements from entityInfo and List contianing all objects
		// Get the difference of two lists to get the obejcts required to unload
		// unload the asset
		if (usedObjList != null) {
			// Except gives the distinct objects of lstobj that are not in usedObjList, and only
			// their textures are unloaded.
			List<GameObject> objToUnloadList = lstobj.Except (usedObjList).ToList ();

			for (int k = 0; k < objToUnloadList.Count; k++) {
				GameObject obj = objToUnloadList [k];
				// Objects whose name contains "IO_" keep their sprite on a child named
				// "renderImage", and are skipped when their paired asset is still in use.
				if (obj.name.Contains ("IO_")) {
					if (CheckIfSimilarAssetRequired (obj.name))
						continue;
					Resources.UnloadAsset (obj.transform.Find ("renderImage").GetComponent<SpriteRenderer> ().sprite.texture);
				} else {
					// Other objects are unloaded only if they carry a SpriteRenderer with a
					// sprite.
					if (obj.GetComponent<SpriteRenderer> () != null && obj.GetComponent<SpriteRenderer> ().sprite != null) {
						Resources.UnloadAsset (obj.GetComponent<SpriteRenderer> ().sprite.texture);
					}
				}
			}
		}

	}

	private bool CheckIfSimilarAssetRequired(string entityName)
	{
		bool isFound = false;

		// Four fixed pairs of names; each name counts as still needed when its partner appears in
		// usedObjList, and any name outside the pairs returns false.
		switch (entityName) {
		case "IO_o78":
			if (CheckForUsedAssetNameAvailable ("IO_o156")) {
				isFound = true;
			}
			break;
		case "IO_o156":
			if (CheckForUsedAssetNameAvailable ("IO_o78")) {
				isFound = true;
			}
			break;
		case "IO_o150":
			if (CheckForUsedAssetNameAvailable ("IO_o151")) {
				isFound = true;
			}
			break;
		case "IO_o151":
			if (CheckForUsedAssetNameAvailable ("IO_o150")) {
				isFound = true;
			}
			break;
		case "IO_o152":
			if (CheckForUsedAssetNameAvailable ("IO_o153")) {
				isFound = true;
			}
			break;
		case "IO_o153":
			if (CheckForUsedAssetNameAvailable ("IO_o152")) {
				isFound = true;
			}
			break;
		case "IO_o162":
			if (CheckForUsedAssetNameAvailable ("IO_o200")) {
				isFound = true;
			}
			break;
		case "IO_o200":
			if (CheckForUsedAssetNameAvailable ("IO_o162")) {
				isFound = true;
			}
			break;
		}

		return isFound;
	}

	private bool CheckForUsedAssetNameAvailable(string assetName)
	{
		bool isFound = false;
		// Linear search by substring, so a used object whose name merely contains assetName also
		// counts.
		for(int i=0; i < usedObjList.Count; i++)
		{
			if (usedObjList [i].name.Contains (assetName)) {
				isFound = true;
				break;
			}
		}

		return isFound;
	}

	#region /** Granede attack functions **/
	/**
	*	Method to throw grenade in combat
	* Returns - GameObject used for combat
	**/
	public GameObject throwGranade(){
		
		// A new blink object each call; the caller positions and destroys it.
		return ((GameObject)(Instantiate(ResourceDatabase.Instance().GetPrefab("GrenadeBlink"))));
	}
	
	/**
	*	Medhod called to play explosion effect
	* returns - GameObject representing the explosion effect object
	**/
	public GameObject playExplosion(){
		// The explosion sound plays before the effect is created; the caller owns the returned
		// object.
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_EXPLOSION,false,false,1f,false);

		return ((GameObject)(GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("GrenadeExplosion"))));
	}
	#endregion


		/**
		* Method called to revel interactibles based on the tile on which it is placed
		* Attention - this method iterates thru every child
		**/
		public void revealRangeInteractibles(GameObject currentObj, GameObject curentTile, int range, bool enable)
		{

			// Clears the fog alpha of the tile itself and of three neighbours: (row - 1, col - 1),
			// (row - 1, col) and (row, col - 1). With enable false only the lookups run. Each Find
			// must succeed, so the tile must not sit on row 0 or column 0.
			GameObject baseObj = currentAMMapObject.transform.GetChild(0).Find("Layer 1").gameObject;
			string [] rowCol = Utility.getRowCol(curentTile.name).Split (new char[]{','});
			
			int row = int.Parse (rowCol[0].Trim().ToString());
			int col = int.Parse (rowCol[1].Trim().ToString());

			// For current base
			string rcolCurrentTile = "Layer 1[" + row.ToString () + ", " + (col).ToString () + "]";
			GameObject ctile = baseObj.transform.Find (rcolCurrentTile).gameObject;
			if (enable) {
				Color c = ctile.GetComponent<SpriteRenderer> ().color;
				c.a = Const.COLOR_VALUE_TRANSPARENT;
				ctile.GetComponent<SpriteRenderer> ().color = c;
			}
			// Reveal upper interectible top diagonal
			rcolCurrentTile = "Layer 1[" + (row - 1).ToString () + ", " + (col - 1).ToString () + "]";
			ctile = baseObj.transform.Find (rcolCurrentTile).gameObject;
			if (enable) {
				Color c = ctile.GetComponent<SpriteRenderer> ().color;
				c.a = Const.COLOR_VALUE_TRANSPARENT;
				ctile.GetComponent<SpriteRenderer> ().color = c;
			}

			// Top left diagonal
			rcolCurrentTile = "Layer 1[" + (row - 1).ToString () + ", " + (col).ToString () + "]";
			ctile = baseObj.transform.Find (rcolCurrentTile).gameObject;
			if (enable) {
			Color c = ctile.GetComponent<SpriteRenderer> ().color;
			c.a = Const.COLOR_VALUE_TRANSPARENT;
			ctile.GetComponent<SpriteRenderer> ().color = c;
			}

			// Top right diagonal
			rcolCurrentTile = "Layer 1[" + (row).ToString () + ", " + (col - 1).ToString () + "]";
			ctile = baseObj.transform.Find (rcolCurrentTile).gameObject;
			if (enable) {
			Color c = ctile.GetComponent<SpriteRenderer> ().color;
			c.a = Const.COLOR_VALUE_TRANSPARENT;
			ctile.GetComponent<SpriteRenderer> ().color = c;
		}
	}


	public void updateFogOfWar(GameObject tileObj, int range)
	{
		List<GameObject> fogTileList = new List<GameObject> ();

		// GetLayer1GameObject gives the square of fog tiles within range. This method changes no
		// alpha itself; it only queues the tiles whose edge sprites need recomputing.
		fogTileList = GetLayer1GameObject(tileObj, range);
		for(int i = 0; i < fogTileList.Count; i++)
		{
			// Queued by name, so a tile already waiting for setFogOfWarBoundary is not added
			// twice.
			if(!updatedtransparentLayer1Objs_new.Contains (fogTileList [i].name)) {
				updatedtransparentLayer1Objs_new.Add(fogTileList[i].name, fogTileList[i]);
			}
		}

		setFogOfWarBoundary ();
	}

	public List<Color> GetColorFogLayer()
	{

		// Returns null before a map is assigned; otherwise one colour per fog tile, in child
		// order.
		if (currentAMMapObject == null)
			return null;
		
		List<Color> objs = new List<Color> ();
		GameObject layer1Root = currentAMMapObject.transform.GetChild(0).Find("Layer 1").gameObject;
		for(int l1cnt = 0; l1cnt < layer1Root.transform.childCount; l1cnt++)
		{
			GameObject placeholder = layer1Root.transform.GetChild (l1cnt).gameObject;
			objs.Add (placeholder.GetComponent<SpriteRenderer> ().color);

		}

		return objs;
	}

	public void setLayerTile(int index, GameObject mapObj)
	{
		// The key is the index as a decimal string; an index with no sprite of that name throws
		// KeyNotFoundException.
		mapObj.GetComponent<SpriteRenderer>().sprite = fogOfWarSpritesDict [index.ToString ()];
	}

	public void setFogOfWarBoundary()
	{
		// Each queued fog tile gets a sprite chosen from the alpha of its eight neighbours. A
		// neighbour missing from the map counts as COLOR_VALUE_MID, so the map edge behaves as
		// fog.
		GameObject baseObj = currentAMMapObject.transform.GetChild(0).Find("Layer 1").gameObject;
		float topleft=0;
		float topcenter=0;
		float topright=0;
		float right=0;
		float bottomright=0;
		float bottomcenter=0;
		float bottomleft=0;
		float left=0;


		foreach (string key in updatedtransparentLayer1Objs_new.Keys) {		
		


			// Tiles that are already fully clear keep their sprite, so only covered tiles get an
			// edge sprite.
			GameObject curentTile = (baseObj.transform.Find (key).gameObject);
			// Skip the unnecessary processing for all the filled alpha tiles
			if (curentTile.GetComponent<SpriteRenderer> ().color.a == Const.COLOR_VALUE_TRANSPARENT)
				continue;

			string [] rowCol = Utility.getRowCol(curentTile.name).Split (new char[]{','});
			
			int row = int.Parse (rowCol[0].Trim().ToString());
			int col = int.Parse (rowCol[1].Trim().ToString());

			// Neighbours are read as: topleft (row - 1, col - 1), topcenter (row, col - 1),
			// topright (row + 1, col - 1), right (row + 1, col), bottomright (row + 1, col + 1),
			// bottomcenter (row, col + 1), bottomleft (row - 1, col + 1) and left (row - 1, col).
			string rcolCurrentTile = "Layer 1[" + (row - 1).ToString () + ", " + (col - 1).ToString () + "]";
			if(baseObj.transform.Find(rcolCurrentTile) == null)
			{
				topleft = Const.COLOR_VALUE_MID;
			}
			else
			{
				topleft = baseObj.transform.Find (rcolCurrentTile).gameObject.GetComponent<SpriteRenderer> ().color.a;
			} 
			
			rcolCurrentTile = "Layer 1[" + (row).ToString () + ", " + (col - 1).ToString () + "]";
			if(baseObj.transform.Find(rcolCurrentTile) == null)
			{
				topcenter = Const.COLOR_VALUE_MID;
			}
			else
			{
				topcenter = baseObj.transform.Find (rcolCurrentTile).gameObject.GetComponent<SpriteRenderer> ().color.a;
			} 
			
			rcolCurrentTile = "Layer 1[" + (row + 1).ToString () + ", " + (col - 1).ToString () + "]";
			if(baseObj.transform.Find(rcolCurrentTile) == null)
			{
				topright = Const.COLOR_VALUE_MID;
			}
			else
			{
				topright = baseObj.transform.Find (rcolCurrentTile).gameObject.GetComponent<SpriteRenderer> ().color.a;
			} 
			
			rcolCurrentTile = "Layer 1[" + (row + 1).ToString () + ", " + (col).ToString () + "]";
			if(baseObj.transform.Find(rcolCurrentTile) == null)
			{
				right = Const.COLOR_VALUE_MID;
			}
			else
			{
				right = baseObj.transform.Find (rcolCurrentTile).gameObject.GetComponent<SpriteRenderer> ().color.a;
			} 
			
			rcolCurrentTile = "Layer 1[" + (row + 1).ToString () + ", " + (col + 1).ToString () + "]";
			if(baseObj.transform.Find(rcolCurrentTile) == null)
			{
				bottomright = Const.COLOR_VALUE_MID;
			}
			else
			{
				bottomright = baseObj.transform.Find (rcolCurrentTile).gameObject.GetComponent<SpriteRenderer> ().color.a;
			} 
			
			rcolCurrentTile = "Layer 1[" + (row).ToString () + ", " + (col + 1).ToString () + "]";
			if(baseObj.transform.Find(rcolCurrentTile) == null)
			{
				bottomcenter = Const.COLOR_VALUE_MID;
			}
			else
			{
				bottomcenter = baseObj.transform.Find (rcolCurrentTile).gameObject.GetComponent<SpriteRenderer> ().color.a;
			} 
			
			rcolCurrentTile = "Layer 1[" + (row - 1).ToString () + ", " + (col + 1).ToString () + "]";
			if(baseObj.transform.Find(rcolCurrentTile) == null)
			{
				bottomleft = Const.COLOR_VALUE_MID;
			}
			else
			{
				bottomleft = baseObj.transform.Find (rcolCurrentTile).gameObject.GetComponent<SpriteRenderer> ().color.a;
			} 
			
			rcolCurrentTile = "Layer 1[" + (row - 1).ToString () + ", " + (col).ToString () + "]";
			if(baseObj.transform.Find(rcolCurrentTile) == null)
			{
				left = Const.COLOR_VALUE_MID;
			}
			else
			{
				left = baseObj.transform.Find (rcolCurrentTile).gameObject.GetComponent<SpriteRenderer> ().color.a;
			} 

			// "Clear" below means alpha equal to COLOR_VALUE_TRANSPARENT and "fogged" means
			// COLOR_VALUE_MID. The first matching branch wins. A neighbour with any other alpha
			// matches no branch, and an unmatched pattern leaves the sprite unchanged.
			if (topleft 	== Const.COLOR_VALUE_MID 	&&
				topcenter 	== Const.COLOR_VALUE_MID 	&&
				topright 	== Const.COLOR_VALUE_MID 	&&
				right 		== Const.COLOR_VALUE_MID 	&&
				bottomright == Const.COLOR_VALUE_MID 	&&
				bottomcenter== Const.COLOR_VALUE_MID 	&&
				bottomleft 	== Const.COLOR_VALUE_MID 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// All eight neighbours fogged: sprite 15, the sprite every fog tile starts with.
				setLayerTile (15, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				// All eight neighbours clear also gives sprite 15.
				setLayerTile (15, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				// Sprite 1 covers four branches: left is clear, topleft and bottomleft may be
				// clear, and the other five neighbours are fogged.
				setLayerTile (1, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (1, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (1, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (1, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT	&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Sprite 2 covers four branches: topcenter is clear, topleft and topright may be
				// clear, and the rest are fogged.
				setLayerTile (2, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT		&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (2, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT		&&
				topright 	== Const.COLOR_VALUE_MID			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (2, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (2, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Sprite 3 covers the branches where right is clear, topright and bottomright may
				// be clear, and the rest are fogged; the right-and-bottomright pattern appears
				// twice, and the first copy always wins.
				setLayerTile (3, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (3, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID		 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (3, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (3, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID		 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (3, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID			 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Sprite 4 covers four branches: bottomcenter is clear, bottomright and bottomleft
				// may be clear, and the rest are fogged.
				setLayerTile (4, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID		 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (4, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_MID		 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (4, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (4, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				// Sprite 5 covers four branches: topleft, topcenter and left are clear, topright
				// and bottomleft may be clear, and right, bottomright and bottomcenter are fogged.
				setLayerTile (5, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Only topleft clear: sprite 18.
				setLayerTile (18, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (5, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (5, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (5, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_MID			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Sprite 6 covers four branches: topcenter, topright and right are clear, topleft
				// and bottomright may be clear, and bottomcenter, bottomleft and left are fogged.
				setLayerTile (6, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Only topright clear: sprite 19.
				setLayerTile (19, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (6, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (6, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (6, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Sprite 7 covers four branches: right, bottomright and bottomcenter are clear,
				// topright and bottomleft may be clear, and the rest are fogged.
				setLayerTile (7, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Only bottomright clear: sprite 20.
				setLayerTile (20, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (7, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID		 	&&
				topcenter 	== Const.COLOR_VALUE_MID			 	&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (7, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (7, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID			&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT	) {
				
				// Sprite 8 covers four branches: bottomcenter, bottomleft and left are clear,
				// topleft and bottomright may be clear, and the rest are fogged.
				setLayerTile (8, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Only bottomleft clear: sprite 17.
				setLayerTile (17, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (8, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (8, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (8, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT	 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				// Sprite 9 covers four branches where bottomcenter is fogged, bottomright and
				// bottomleft may be fogged, and every other neighbour is clear.
				setLayerTile (9, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT		&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (9, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT		&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (9, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT	 	&&
				bottomright == Const.COLOR_VALUE_MID		 	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (9, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Sprite 10 covers four branches where left is fogged, topleft and bottomleft may
				// be fogged, and the rest are clear.
				setLayerTile (10, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (10, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (10, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT		&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (10, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				// Sprite 11 covers four branches where topcenter is fogged, topleft and topright
				// may be fogged, and the rest are clear.
				setLayerTile (11, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (11, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (11, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (11, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				// Sprite 12 covers four branches where right is fogged, topright and bottomright
				// may be fogged, and the rest are clear.
				setLayerTile (12, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT	 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT	 	&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (12, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT	 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_MID			 	&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (12, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (12, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Sprite 13: either only topcenter and bottomcenter are clear, or only right and
				// left are fogged.
				setLayerTile (13, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (13, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_MID 			&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				// Sprite 14: either only right and left are clear, or only topcenter and
				// bottomcenter are fogged.
				setLayerTile (14, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (14, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID		 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Sprite 25: topright, right, bottomright and bottomleft clear with the rest
				// fogged, or the same without topright.
				setLayerTile (25, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_MID 			&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				setLayerTile (25, curentTile);
				
			}
			else if (topleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter 	== Const.COLOR_VALUE_MID 			&&
				topright 	== Const.COLOR_VALUE_MID 			&&
				right 		== Const.COLOR_VALUE_MID 			&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft 	== Const.COLOR_VALUE_TRANSPARENT 	&&
				left 		== Const.COLOR_VALUE_MID) {
				
				// Sprite 26: topleft, bottomcenter and bottomleft clear with the rest fogged, or
				// the same plus bottomright.
				setLayerTile (26, curentTile);
				
			}
			else if (topleft == Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter == Const.COLOR_VALUE_MID 				&&
				topright == Const.COLOR_VALUE_MID 				&&
				right == Const.COLOR_VALUE_MID 					&&
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter== Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomleft == Const.COLOR_VALUE_TRANSPARENT 	&&
				left == Const.COLOR_VALUE_MID) {
				
				setLayerTile (26, curentTile);
				
			}
			else if (topleft == Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter == Const.COLOR_VALUE_MID 				&&
				topright == Const.COLOR_VALUE_TRANSPARENT 		&&
				right == Const.COLOR_VALUE_MID 					&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft == Const.COLOR_VALUE_MID 			&&
				left == Const.COLOR_VALUE_TRANSPARENT) {
				
				// Sprite 27: topleft, topright and left clear with the rest fogged, or the same
				// plus bottomleft.
				setLayerTile (27, curentTile);
				
			}
			else if (topleft == Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter == Const.COLOR_VALUE_MID 				&&
				topright == Const.COLOR_VALUE_TRANSPARENT 		&&
				right == Const.COLOR_VALUE_MID 					&&
				bottomright == Const.COLOR_VALUE_MID 			&&
				bottomcenter== Const.COLOR_VALUE_MID 			&&
				bottomleft == Const.COLOR_VALUE_TRANSPARENT 	&&
				left == Const.COLOR_VALUE_TRANSPARENT) {
				
				setLayerTile (27, curentTile);
				
			}
			else if (topleft == Const.COLOR_VALUE_MID 			&&
				topcenter == Const.COLOR_VALUE_TRANSPARENT 		&&
				topright == Const.COLOR_VALUE_TRANSPARENT 		&&
				right == Const.COLOR_VALUE_MID					&& 
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&&
				bottomcenter == Const.COLOR_VALUE_MID 			&& 
				bottomleft == Const.COLOR_VALUE_MID 			&& 
				left == Const.COLOR_VALUE_MID) {
				
				// Sprite 28: topcenter, topright and bottomright clear with the rest fogged, or
				// the same plus topleft.
				setLayerTile (28, curentTile);
				
			}
			else if (topleft == Const.COLOR_VALUE_TRANSPARENT 	&&
				topcenter == Const.COLOR_VALUE_TRANSPARENT 		&&
				topright == Const.COLOR_VALUE_TRANSPARENT 		&&
				right == Const.COLOR_VALUE_MID 					&& 
				bottomright == Const.COLOR_VALUE_TRANSPARENT 	&& 
				bottomcenter == Const.COLOR_VALUE_MID 			&& 
				bottomleft == Const.COLOR_VALUE_MID 			&& 
				left == Const.COLOR_VALUE_MID) {
				
				setLayerTile (28, curentTile);
				
			}
			
		}

		// The queue is emptied after the pass, so each call handles only the tiles queued since
		// the previous one.
		updatedtransparentLayer1Objs_new.Clear ();
	}

	public List<GameObject> GetTransparentLayerObj()
	{
		List<GameObject> objs = new List<GameObject> ();
		Transform mapBaseRoot = currentAMMapObject.transform.GetChild(0).Find("Layer 1").transform;
		for(int i = 0; i < mapBaseRoot.childCount; i++)
		{
			// The comparison is exact float equality with COLOR_VALUE_TRANSPARENT, so only tiles
			// set to exactly that value are returned.
			if (mapBaseRoot.GetChild (i).gameObject.GetComponent<SpriteRenderer> ().color.a == Const.COLOR_VALUE_TRANSPARENT) {
				objs.Add (mapBaseRoot.GetChild(i).gameObject);
			}
		}

		return objs;
	}

	/**
	* Method to get fog of war layers GameObjects
	* @params CurrentTile is the current->to be used for calculating rows and columns
	* and Range reprsents the max reveal range eg 4 i.e. 1 tile at center, 4 max layers top and left, bottom and right
	* This method returns list of objects equal to the number range and is responsible to just reutrn row and column positions
	* caller has to use the row-col to unrenderd the tiles around.
	**/
	public List<GameObject> GetLayer1GameObject(GameObject CurrentTileEnemy, int range, bool isforEnemy)
	{
		// Returns null for a null tile. Otherwise the tile must carry a PathNode, and every fog
		// tile in the region must exist, or .gameObject on a failed Find throws.
		if (CurrentTileEnemy  == null)
			return null;

		PathNode playerNode = CurrentTileEnemy.GetComponent<PathNode> ();
		int row = playerNode._row;
		int col = playerNode._col;

		List<GameObject> fowBaseLayerObjs = new List<GameObject> ();
		GameObject layer1Root = currentAMMapObject.transform.GetChild(0).Find("Layer 1").gameObject;
		for(int i = 0; i < Const.MAP_WIDTH; i++)
		{
			for(int j = 0; j < Const.MAP_HEIGHT; j++)
			{
				// Keeps rows row - range + 1 through row and columns col - range + 1 through col,
				// a square that ends at the tile. For row 4, col 4 and range 2 that is rows 3 and
				// 4 by columns 3 and 4, four tiles, scanned across the whole Const.MAP_WIDTH by
				// Const.MAP_HEIGHT grid.
				if (i <= row && j <= col &&  i > (row - range) && j > (col - range))
				{
					string rcol = "Layer 1[" + (i).ToString () + ", " + (j).ToString () + "]";
					if (!fowBaseLayerObjs.Contains (layer1Root.transform.Find (rcol).gameObject)) {
						fowBaseLayerObjs.Add (layer1Root.transform.Find (rcol).gameObject);
						
					}
				}
			}
		}
	
		return fowBaseLayerObjs;
	}

	public void getDirectionalTile(GameObject currentInteractibleTile, int range, Const.DIRECTIONS direction)
	{
		// Does nothing for a null tile; otherwise the tile must carry a PathNode.
		if (currentInteractibleTile == null)
			return;
		

			PathNode playerNode = currentInteractibleTile.GetComponent <PathNode>();
			int row = playerNode._row;
			int col = playerNode._col;
			GameObject layer1Root = currentAMMapObject.transform.GetChild(0).Find("Layer 1").gameObject;

			// Walks range tiles starting at the tile itself (i = 0), using the same direction
			// mapping as getAdjacentNode. A fog tile whose alpha is above COLOR_VALUE_MID is
			// lowered to it, and one already at or below is left alone. For EAST with range 3 from
			// (4, 2), the tiles are (4, 2), (5, 2) and (6, 2). A step off the map fails to find a
			// tile and throws.
			if (direction == Const.DIRECTIONS.EAST) {
				for (int i = 0; i < range; i++) {
					// Reveal updated row for layer 1 (east) 
					string tempStr1 = "Layer 1[" + (row + i).ToString () + ", " + (col).ToString () + "]";
					GameObject tempGObj = (layer1Root.transform.Find (tempStr1).gameObject);
					Color color = tempGObj.GetComponent<SpriteRenderer> ().color;
					if (color.a > Const.COLOR_VALUE_MID) {
						color.a = Const.COLOR_VALUE_MID;
						tempGObj.GetComponent<SpriteRenderer> ().color = color;
					}
				}
			} else if (direction == Const.DIRECTIONS.WEST) {
				// Reveal updated row for layer 1 (West) 
				for (int i = 0; i < range; i++) {
					string tempStr1 = "Layer 1[" + (row - i).ToString () + ", " + (col).ToString () + "]";
					GameObject tempGObj = (layer1Root.transform.Find (tempStr1).gameObject);
					Color color = tempGObj.GetComponent<SpriteRenderer> ().color;
					if (color.a > Const.COLOR_VALUE_MID) {
						color.a = Const.COLOR_VALUE_MID;
						tempGObj.GetComponent<SpriteRenderer> ().color = color;
					}
				}
			} else if (direction == Const.DIRECTIONS.SOUTH) {
				// Reveal updated row for layer 1 (South)
				for (int i = 0; i < range; i++) {
					string tempStr1 = "Layer 1[" + (row).ToString () + ", " + (col + i).ToString () + "]";
					GameObject tempGObj = (layer1Root.transform.Find (tempStr1).gameObject);
					Color color = tempGObj.GetComponent<SpriteRenderer> ().color;
					if (color.a > Const.COLOR_VALUE_MID) {
						color.a = Const.COLOR_VALUE_MID;
						tempGObj.GetComponent<SpriteRenderer> ().color = color;
					}
				}
			} else if (direction == Const.DIRECTIONS.NORTH) {
				// Reveal updated row for layer 1 (North)
				for (int i = 0; i < range; i++) {
					string tempStr1 = "Layer 1[" + (row).ToString () + ", " + (col - i).ToString () + "]";
					GameObject tempGObj = (layer1Root.transform.Find (tempStr1).gameObject);
					Color color = tempGObj.GetComponent<SpriteRenderer> ().color;
					if (color.a > Const.COLOR_VALUE_MID) {
						color.a = Const.COLOR_VALUE_MID;
						tempGObj.GetComponent<SpriteRenderer> ().color = color;
					}
				}
			}
		
	}

	/**
	* Method to get fog of war layers GameObjects
	* @params CurrentTile is the current->to be used for calculating rows and columns
	* and Range reprsents the max reveal range eg 4 i.e. 1 tile at center, 4 max layers top and left, bottom and right
	* This method returns list of objects equal to the number range and is responsible to just reutrn row and column positions
	* caller has to use the row-col to unrenderd the tiles around.
	**/
	public List<GameObject> GetLayer1GameObject(GameObject CurrentTilePlayer, int range)
	{

		// Returns null for a null tile; otherwise the tile must carry a PathNode.
		if (CurrentTilePlayer == null)
			return null;

			
			PathNode playerNode = CurrentTilePlayer.GetComponent <PathNode>();
			int row = playerNode._row;
			int col = playerNode._col;

			List<GameObject> fowBaseLayerObjs = new List<GameObject> ();
			GameObject layer1Root = currentAMMapObject.transform.GetChild (0).Find ("Layer 1").gameObject;

			//Set Layer 0 to only current Tile
			if (range == 0) {
				// With range 0 only the tile's own fog twin is returned, found by comparing child
				// names one by one.
				for (int i =0; i < layer1Root.transform.childCount; i++) {
					string rcol = "Layer 1[" + (row).ToString () + ", " + (col).ToString () + "]";
					if(layer1Root.transform.GetChild(i).name == rcol)
					{
						fowBaseLayerObjs.Add (layer1Root.transform.GetChild(i).gameObject);	
						break;
					}
				}
			} else {

			// The square is clamped to the map: for row 2, col 5 and range 3 on a 10 by 10 map,
			// rows run 0 to 5 (start -1 raised to 0, end 6 exclusive) and columns 2 to 8. Missing
			// tiles inside the square are skipped.
			int startRow = row - range;
			if (startRow < 0) {
				startRow = 0;
			}
			int endRow = row + range+1;
			if (endRow > MAX_ROW) {
				endRow = MAX_ROW;
			}

			int startCol = col - range;
			if (startCol < 0) {
				startCol = 0;
			}
			int endCol = col + range+1;
			if (endCol > MAX_COL) {
				endCol = MAX_COL;
			}
			for (int i = startRow; i < endRow; i++) {
				for (int j = startCol; j < endCol; j++) {
					string rcol = "Layer 1[" + (i).ToString () + ", " + (j).ToString () + "]";
					if (layer1Root.transform.Find (rcol) != null) {
						fowBaseLayerObjs.Add (layer1Root.transform.Find (rcol).gameObject);	
					}
				}
			}
		}
		return fowBaseLayerObjs;
	}						
	
	/**

	*	Method to set the node connection for all the walkable tiles
	* Add all the walkable connections to respective tiles, like row -1, row +1, col -1, col +1
	* respectively
	**/
	public void setNodeConnection() {
		// The flag is false during the rebuild, so SetNodeConnectionOnStateChange doesn't refresh
		// the arrows against a half-built graph.
		isNodeConnectionsSet = false;
		
		for (int i = 0; i < mapTileObjs.Count; i++) {
			
			PathNode node = mapTileObjs[i].GetComponent <PathNode>();
			
			// The tag read here is the tile GameObject's tag, so a tile tagged non-walkable after
			// setup keeps its old connections.
			if(node.tag == Const.NONWALKABLE)
				continue;
			
			// Each node's list is rebuilt from scratch; a neighbour is linked when it exists and
			// isn't tagged non-walkable, and Contains prevents duplicates.
			mapTileObjs [i].GetComponent <PathNode>().connections.Clear();
			
			PathNode tempNode;
			//Add left block to the connection pool
			tempNode = getAdjacentNode (node,Const.DIRECTIONS.WEST);
			if (tempNode != null && tempNode.tag != Const.NONWALKABLE && !node.connections.Contains (tempNode)) {
				node.connections.Add (tempNode);
			}
			//Add right block to the connection pool
			tempNode = getAdjacentNode (node,Const.DIRECTIONS.EAST);
			if (tempNode != null  && tempNode.gameObject.tag != Const.NONWALKABLE && !node.connections.Contains (tempNode)) {
				node.connections.Add (tempNode);
			}
			//Add Top  block to the connection pool
			tempNode = getAdjacentNode (node,Const.DIRECTIONS.NORTH);
			if (tempNode != null  && tempNode.gameObject.tag != Const.NONWALKABLE && !node.connections.Contains (tempNode)) {
				node.connections.Add (tempNode);
			}
			//Add Down block to the connection pool
			tempNode = getAdjacentNode (node,Const.DIRECTIONS.SOUTH);
			if (tempNode != null && tempNode.gameObject.tag != Const.NONWALKABLE && !node.connections.Contains (tempNode)) {
				node.connections.Add (tempNode);
			}
			
		}
		isNodeConnectionsSet = true;
		// InIt assigns playermanagerInstance before it calls this, and the arrows are refreshed
		// for the current player once the graph is complete.
		if (isNodeConnectionsSet && playermanagerInstance.currentPlayerGO  != null ) {
			checkForDirectionalArrows (playermanagerInstance.currentPlayerGO.GetComponent<PlayerStateMachine>());
		} 
		
	}


	/// <summary>
	/// Stricter than setNodeConnection: the neighbour must be tagged exactly WALKABLE, so tiles
	/// with other tags are left out.
	/// </summary>
	private void AddAdjacentWalkableTileToConnection(PathNode tile, Const.DIRECTIONS dir)
	{
		PathNode adjecntTile = null;
		adjecntTile = getAdjacentNode (tile, dir);
		if (adjecntTile != null && adjecntTile.gameObject.tag == Const.WALKABLE) {
			tile.connections.Add (adjecntTile);
		}
	}
	/// <summary>
	/// Rebuilds links around a tile whose state changed: the tile's own list is cleared and
	/// refilled, then each linked neighbour has its walkable neighbours appended to its list. The
	/// previous tile is handled the same way, so a character moving between two tiles updates both
	/// ends.
	/// </summary>
	public void SetNodeConnectionOnStateChange(GameObject currentTile = null, GameObject previousTile = null)
	{
		if (currentTile != null) {
			PathNode node = currentTile.GetComponent <PathNode>();

			node.connections.Clear();

			AddAdjacentWalkableTileToConnection(node, Const.DIRECTIONS.WEST);
			AddAdjacentWalkableTileToConnection(node,Const.DIRECTIONS.EAST);
			AddAdjacentWalkableTileToConnection(node,Const.DIRECTIONS.NORTH);
			AddAdjacentWalkableTileToConnection(node,Const.DIRECTIONS.SOUTH);


			// Added noe konection back to track
			for(int j = 0; j < node.connections.Count; j++)
			{
				AddAdjacentWalkableTileToConnection(node.connections[j], Const.DIRECTIONS.WEST);
				AddAdjacentWalkableTileToConnection(node.connections[j],Const.DIRECTIONS.EAST);
				AddAdjacentWalkableTileToConnection(node.connections[j],Const.DIRECTIONS.NORTH);
				AddAdjacentWalkableTileToConnection(node.connections[j],Const.DIRECTIONS.SOUTH);
			}
		}
		
		//Clear the previous node connections
		if (previousTile != null) {
			PathNode node = previousTile.GetComponent <PathNode>();
			
			node.connections.Clear();
			
			AddAdjacentWalkableTileToConnection(node, Const.DIRECTIONS.WEST);
			AddAdjacentWalkableTileToConnection(node,Const.DIRECTIONS.EAST);
			AddAdjacentWalkableTileToConnection(node,Const.DIRECTIONS.NORTH);
			AddAdjacentWalkableTileToConnection(node,Const.DIRECTIONS.SOUTH);

			// Added noe konection back to track
			for(int j = 0; j < node.connections.Count; j++)
			{
				
				AddAdjacentWalkableTileToConnection(node.connections[j], Const.DIRECTIONS.WEST);
				AddAdjacentWalkableTileToConnection(node.connections[j],Const.DIRECTIONS.EAST);
				AddAdjacentWalkableTileToConnection(node.connections[j],Const.DIRECTIONS.NORTH);
				AddAdjacentWalkableTileToConnection(node.connections[j],Const.DIRECTIONS.SOUTH);
			}
		}
		if (isNodeConnectionsSet && playermanagerInstance.currentPlayerGO  != null ) {
			checkForDirectionalArrows (playermanagerInstance.currentPlayerGO.GetComponent<PlayerStateMachine>());
		} 
	}
	
	
	/**
	*	Method to get adjacent nodes in each direction
	*/
	public PathNode getAdjacentNode (PathNode referenceNode , Const.DIRECTIONS direction, int tiles) {
		// Same mapping as the one-step overload, scaled by tiles: from (5, 5), EAST with tiles 2
		// gives (7, 5). Diagonal directions fall through and return null.
		PathNode adjacentNode = null;
		switch (direction) {
		case Const.DIRECTIONS.CENTER:
			adjacentNode = referenceNode;
			break;
		case Const.DIRECTIONS.NORTH:
			adjacentNode = getNode (referenceNode._row, referenceNode._col - tiles); 
			break;
		case Const.DIRECTIONS.EAST:
			adjacentNode = getNode (referenceNode._row + tiles, referenceNode._col);
			break;
		case Const.DIRECTIONS.SOUTH:
			adjacentNode = getNode (referenceNode._row, referenceNode._col + tiles);
			break; 
		case Const.DIRECTIONS.WEST:
			adjacentNode = getNode (referenceNode._row - tiles, referenceNode._col);
			break;
		}	
		return adjacentNode;
	}

	/// <summary>
	/// NORTH is col - 1, SOUTH col + 1, EAST row + 1 and WEST row - 1; CENTER returns the reference
	/// node, and any other direction returns null.
	/// </summary>
	public PathNode getAdjacentNode (PathNode referenceNode , Const.DIRECTIONS direction) {
		PathNode adjacentNode = null;
		switch (direction) {
		case Const.DIRECTIONS.CENTER:
			adjacentNode = referenceNode;
			break;
		case Const.DIRECTIONS.NORTH:
			adjacentNode = getNode (referenceNode._row, referenceNode._col-1); 
			break;
		case Const.DIRECTIONS.EAST:
			adjacentNode = getNode (referenceNode._row+1, referenceNode._col);
			break;
		case Const.DIRECTIONS.SOUTH:
			adjacentNode = getNode (referenceNode._row, referenceNode._col+1);
			break; 
		case Const.DIRECTIONS.WEST:
			adjacentNode = getNode (referenceNode._row-1, referenceNode._col);
			break;
		}	
		return adjacentNode;
	}

	/// <summary>
	/// Diagonals combine the cardinal steps: NORTHEAST is row + 1, col - 1, NORTHWEST row - 1, col
	/// - 1, SOUTHEAST row + 1, col + 1 and SOUTHWEST row - 1, col + 1; other directions return
	/// null, except CENTER, which returns the reference node.
	/// </summary>
	public PathNode getAdjacentNodeDiagonal (PathNode referenceNode , Const.DIRECTIONS direction) {
		
		PathNode adjacentNode = null;
		switch (direction) {
		case Const.DIRECTIONS.CENTER:
			adjacentNode = referenceNode;
			break;
		case Const.DIRECTIONS.NORTHEAST:
			adjacentNode = getNode (referenceNode._row+1, referenceNode._col-1); 
			break;
		case Const.DIRECTIONS.NORTHWEST:
			adjacentNode = getNode (referenceNode._row-1, referenceNode._col-1);
			break;
		case Const.DIRECTIONS.SOUTHEAST:
			adjacentNode = getNode (referenceNode._row+1, referenceNode._col+1);
			break; 
		case Const.DIRECTIONS.SOUTHWEST:
			adjacentNode = getNode (referenceNode._row-1, referenceNode._col+1);
			break;
		}	
		return adjacentNode;
	}
	
	/**
	*	Method to get GameObject at a row and col
	*/
	public PathNode getNode(int row, int col) {
		// Off-map coordinates return null at once. Otherwise mapTileObjs is scanned for the
		// matching _index: on a map with MAX_COL 20, (3, 7) looks for 67. A tile that never got a
		// PathNode is not in the list, so asking for it returns null.
		PathNode node = null;
		if (row < 0 || col < 0 || row >= MAX_ROW || col >= MAX_COL){
			return node;
		}
		int index =( row*MAX_COL + col);
		
		for (int i = 0; i < mapTileObjs.Count; i++) {
			PathNode tempNode = mapTileObjs [i].GetComponent <PathNode>();
			if (tempNode != null) {
				if (tempNode._index == index) {	
					node = tempNode;
					break;
				}
			} else {
				node = tempNode;
				break;
			}
		}
		
		return node;
	}
	

	/**
	*	Method to start game, all the default values will be set,
	*	Invokes the non required loadingpanels
	*/
	public void startGame() {
		// Runs as the asset-bundle callback: it schedules InIt and the loading-screen removal,
		// then hides the bottom panel, quest, achievement and social buttons and shows the info
		// box and objective button.
		enableFadeLoad();
		// Hide unwanted Hud panels
		GameObject[] UnwantedHUDPanels = { Hud.Instance().go_HUDBottomPanel, Hud.Instance().go_QuestButton, Hud.Instance().go_AchievementsButton, Hud.Instance().go_SocialButton };
		Hud.Instance().EnableOrDisableGameobjects (UnwantedHUDPanels, false);
		GameObject[] WantedHUDPanels = { Hud.Instance().go_HUDInfoBoxMiddlePanel, Hud.Instance().go_ObjectiveButton };
		Hud.Instance().EnableOrDisableGameobjects (WantedHUDPanels, true);
	}

	/**
	*	Method Invoked when the game starts, in two seconds Init mehod
	*	gets called to set away mission gameplay
	*/
	public void enableFadeLoad()
	{
		MainDriver.Instance().setLoadingHint(0);

		// InIt runs at two seconds and disableLoad at three; disableLoad reads the managers and
		// player that InIt sets up, so it has to stay later.
		Invoke("InIt",2f);
		Invoke ("disableLoad",3f);
	}

	/**
	*	Method to disable Loading game object,
	*	after 1 sec of delay, this method gets called to hide the
	*	load screen
	*/
	public void disableLoad()
	{
		MainDriver.Instance().enableLoading(false);
		// Fixing the root object fade effect
		MainDriver.Instance().LoadingGO.transform.Find("Panel").gameObject.SetActive(false);
		// The fade panel is put back to alpha 0, target 1 and a two-second duration with no
		// decrease, so the next loading screen fades in from the start.
		MainDriver.Instance().LoadingGO.transform.Find("Panel").GetComponent<Fade>().alpha = 0f;
		MainDriver.Instance().LoadingGO.transform.Find("Panel").GetComponent<Fade>().targetAlpha = 1f;
		MainDriver.Instance().LoadingGO.transform.Find("Panel").GetComponent<Fade>().duration = 2f;
		MainDriver.Instance().LoadingGO.transform.Find("Panel").GetComponent<Fade>().bDecreaseAlpha = false;
		// The loading time is the difference of the two stamps that STGameManager recorded,
		// reported with the scene-switch event.
		int loadingTime = STGameManager.Instance().loadingEndTime - STGameManager.Instance().loadingStartTime;
		STGameManager.Instance().TriggerLoadingEndEvent(loadingTime,"Scene Switch to AwayMission Scene");

		// Reset the visibility of dot enemy graphics
		for (int i = 0; i < enemymanagerInstance._enemyList.Count; i++) {
			EnemyStateMachine currentEnemyInstance = enemymanagerInstance._enemyList [i].GetComponent<EnemyStateMachine> ();
			currentEnemyInstance.EnableBaseTileAnimator (false);
		}

		// Acquire player instance
		PlayerStateMachine psm = playermanagerInstance.currentPlayerGO.GetComponent<PlayerStateMachine> ();
		// Traverse through enemy in Range
		for (int i = 0; i < psm.inRangeEnemies.Count; i++) {
			EnemyStateMachine pRange = psm.inRangeEnemies [i];
			pRange.EnableBaseTileAnimator (true);
		}
		// Loop through injured npc in range
		for (int i = 0; i < psm.inRangeInjuredNPC.Count; i++) {
			EnemyStateMachine pInjuredNPC = psm.inRangeInjuredNPC [i].GetComponent<EnemyStateMachine> ();
			pInjuredNPC.EnableBaseTileAnimator (true);
		}
	}
	/**
	* Method is called for every frame
	* Player and Enemy update is calling so they can check their status
	*/
	void Update() {
		
		// The player and enemy managers are updated from here every frame.
		PlayerManager.Instance().Update();
		EnemyManager.Instance().Update();
		// The science branch is tested first. While the timer runs, the arrows and selection
		// circle stay hidden and the buttons stay off; once it finishes, the result is resolved,
		// the timer and the "timerText" object are destroyed and the buttons come back on.
		if (_scienceStart) {
			if (_esmDiplomacy._timer != null) {
				if (_esmDiplomacy._timer.isTimerCompleted) {
					isInteracting = false;
					int val = _esmDiplomacy.GetComponent<EnemyStateMachine>()._scienceValue;
					enableDirectionalArrowObj (true);
					_esmDiplomacy.changeSelectionCircle (true);
					ScienceWinLoose (val, _esmDiplomacy, _psmDiplomacy);
					_esmDiplomacy.isDiplomacyOnGoing = isDiplomacyAnimRunning = false;

					_psmDiplomacy.playAnimation(0);

					_scienceStart = false;
					_esmDiplomacy._timer.Destroy ();
					_esmDiplomacy._timer = null;
					Destroy (_psmDiplomacy.transform.Find ("timerText").gameObject);
					enableButtons (true);
					
				} else {
					enableDirectionalArrowObj (false);
					_esmDiplomacy.changeSelectionCircle (false);
					string remainingTime = new Time_HHMMSS (_esmDiplomacy._timer.getRemainingTime (), false).formattedTime;
					if (_psmDiplomacy.transform.Find ("timerText") != null) {
						_psmDiplomacy.transform.Find ("timerText").GetComponent<GUIText> ().text = _esmDiplomacy._timer.getRemainingTime ().ToString ();
						_psmDiplomacy.transform.Find ("timerText").GetComponent<GUIText> ().enabled = false;
					}
					_esmDiplomacy.isDiplomacyOnGoing = isDiplomacyAnimRunning = true;
					enableButtons (false);
				}
			}
		} else if (_diplomacyStart) {
			
			// The same cycle for diplomacy; on completion both speech-bubble animators are stopped
			// and the bubbles are hidden before the result is applied.
			if (_esmDiplomacy._timer != null) {	
				if (_esmDiplomacy._timer.isTimerCompleted) {		
					isInteracting = false;
					int val = _esmDiplomacy.GetComponent<EnemyStateMachine> ()._diplomacyValue;
					GameObject playerDipBubbleObj = _psmDiplomacy.transform.Find("speechBubble").gameObject;
					GameObject enemyDipBubbleObj = _esmDiplomacy.transform.Find("speechBubble").gameObject;

					enableDirectionalArrowObj (true);
					_esmDiplomacy.changeSelectionCircle (true);
					DiplomacyAnimation (playerDipBubbleObj, enemyDipBubbleObj,"stop");
					
					playerDipBubbleObj.SetActive (false);
					enemyDipBubbleObj.SetActive (false);

					DiplomacyWinLoose (val, _esmDiplomacy, _psmDiplomacy);
					
					
					_esmDiplomacy.isDiplomacyOnGoing = isDiplomacyAnimRunning = false;
		
					_diplomacyStart = false;
					_esmDiplomacy._timer.Destroy ();
					_esmDiplomacy._timer = null;
					Destroy (_psmDiplomacy.transform.Find ("timerText").gameObject);
					enableButtons (true);

				} else {
					
					enableDirectionalArrowObj (false);
					_esmDiplomacy.changeSelectionCircle (false);
					string remainingTime = new Time_HHMMSS (_esmDiplomacy._timer.getRemainingTime (), false).formattedTime;
					if (_psmDiplomacy.transform.Find ("timerText") != null) {
						_psmDiplomacy.transform.Find ("timerText").GetComponent<GUIText> ().text = _esmDiplomacy._timer.getRemainingTime ().ToString ();
						_psmDiplomacy.transform.Find ("timerText").GetComponent<GUIText> ().enabled = false;
					}
					_esmDiplomacy.isDiplomacyOnGoing = isDiplomacyAnimRunning = true;
					enableButtons (false);
				}
			}

		}
		if (this._turnText != null) {
			// The colour restarts from white every frame rather than accumulating: at 60 frames
			// per second, t is about 0.0167 * 1.5 = 0.025, so the text stays about 97.5 percent
			// white.
			this._turnText.GetComponent<Text> ().color = Color32.Lerp (Color.white, Color.black, Time.deltaTime * (float)1.5);
		}



	}

	IEnumerator DiplomacyCompleted()
	{
		
		yield return new WaitForSeconds(1f); 
		
		_esmDiplomacy.isDiplomacyOnGoing = isDiplomacyAnimRunning = false;
		enableButtons(true);
	}

	/**
	* Methods to show pop up message
	* static message displayed for 4 sec,
	* is a common method for most of the notifications at the momemnt
	*/
	public void ShowPopUpMsg(string textToShow="", bool isFailed=false)
	{
		// The pop-up lives under CombatCanvas as "PopUpMsg", and its child "Text" holds the
		// message.
		GameObject popUp = _combatCanvasGO.transform.Find("PopUpMsg").gameObject;
		popUp.SetActive(true);
		string temp = LocalizationManager.Instance.GetText(textToShow);
		if (string.IsNullOrEmpty (temp)) {
			popUp.transform.Find ("Text").GetComponent<Text> ().text = temp;
		} else {
			Text popUpText = popUp.transform.Find("Text").GetComponent<Text>();
			popUpText.text = LocalizationManager.Instance.GetText(textToShow);
			// The text is registered with LocalizationManager under its key, alongside the text
			// set just above.
			LocalizationManager.Instance.AddText(popUpText, textToShow);
		}
		if(isFailed == true)
		{
			popUp.GetComponent<Image>().color = colorRed;
		}
		else
		{
			popUp.GetComponent<Image>().color = colorWhite;
		}
		// Each call schedules its own hide four seconds later and none is cancelled, so a second
		// message shown soon after the first is hidden when the first timer fires.
		Invoke("DisablePopUpMsg", 4);
	}
	public void DisablePopUpMsg()
	{
		// Hides the pop-up that ShowPopUpMsg opened.
		GameObject popUp = _combatCanvasGO.transform.Find("PopUpMsg").gameObject;
		popUp.SetActive(false);
	}
	void	OnApplicationQuit()
	{
	}

	/**
	*	InIt Function,
	*	Sets the player and enemy away mission play related thing
	*	initializes the Characters List
	*/
	public void	 InIt()
	{
		// The order is required: managers are cached and started, the combat list is seeded with
		// the players only (enemies join later through AddCharacterToList), node connections are
		// built, and only then is the current player's tile marked non-walkable, so the graph was
		// built while the tile still counted as walkable.
		playermanagerInstance	=	PlayerManager.Instance ();
		enemymanagerInstance	=	EnemyManager.Instance ();

		AMObjective.Instance().resetObjectives();
		
		playermanagerInstance.Start ();
		enemymanagerInstance.Start ();
		IOManager.Instance().Start ();
		CollectibleManager.Instance().Start ();
		FloorHazardManager.Instance ().Start ();

		
		_combatCharsList		=	new List<GameObject>();

		_enemyraceList			=	new Dictionary<string, bool> ();
		_currentCharIndex		=	0;
		for(int i=0; i < playermanagerInstance._playerList.Count; i++)
		{
			_combatCharsList.Add (playermanagerInstance._playerList[i]);
		}
		_charactersTotalCount	=	_combatCharsList.Count;
		
		// Setting the nodeconnections, on random levels those going to be changed automaitcally
		setNodeConnection ();

		PlayerStateMachine currPlayerState = playermanagerInstance.currentPlayerGO.GetComponent<PlayerStateMachine> ();

		ShowRange (currPlayerState.playerSightRange, true, currPlayerState, null, null, false);
		currPlayerState.playerCurrentTile.tag = Const.NONWALKABLE;
	}
	/* 
	* StartDiplomacy starts to make allies with other race
	* @params: physical position of entity
	*/
	public void StartDiplomacy(PlayerStateMachine psm, EnemyStateMachine esm, bool diplomacyStart) {
		// The pair is stored for Update, which polls the new timer each frame and settles the
		// result when it completes.
		_psmDiplomacy = psm;
		_esmDiplomacy = esm;
		_diplomacyStart = diplomacyStart;
		
		
		isInteracting = true;
		_esmDiplomacy._timer = new Timer (4, 1, 0, 0);
		
		// Both characters need a child named "speechBubble", as created by AddSpeechBubble;
		// otherwise .gameObject on the failed Find throws.
		GameObject playerDipBubbleObj = _psmDiplomacy.transform.Find("speechBubble").gameObject;
		GameObject enemyDipBubbleObj = _esmDiplomacy.transform.Find("speechBubble").gameObject;

		enableDirectionalArrowObj (false);
		_esmDiplomacy.changeSelectionCircle (false);
		psm.playAnimation (35);
		psm.StartCoroutine(psm.playIdleAnimationAfterInterval(3.0f));
		//Animation Play/Pause occur here 1 argument is Selected player and 2 is Selected enemy
		DiplomacyAnimation (playerDipBubbleObj, enemyDipBubbleObj,"Play");

		Vector3 pt1 = psm.transform.position;
		Vector3 pt2 = esm.transform.position;
		// The midpoint of the two positions: a player at (0, 0, 0) and a target at (2, 4, 0) give
		// (1, 2, 0). ShowInfoText places "timerText" above it, and Update later destroys that
		// object by name.
		Vector3 midpt = new Vector3((pt1.x + pt2.x)/2, (pt1.y + pt2.y)/2, (pt1.z + pt2.z)/2);
		ShowInfoText (psm.transform, midpt, "timerText", "", 1.0f);

	
	}
	/*	
	 * StartScience Starts to help injured NPC
	 * @params: physical position of entity
	 */
	public void StartScience(PlayerStateMachine psm, EnemyStateMachine esm, bool scienceStart) {
		// Same setup as StartDiplomacy, but without speech bubbles or the player's talk animation.
		_scienceStart = scienceStart;
		_psmDiplomacy = psm;
		_esmDiplomacy = esm;
		isInteracting = true;
		_esmDiplomacy._timer = new Timer (4, 1, 0, 0);
		enableDirectionalArrowObj (false);
		_esmDiplomacy.changeSelectionCircle (false);
		Vector3 pt1 = psm.transform.position;
		Vector3 pt2 = esm.transform.position;

		Vector3 midpt = new Vector3((pt1.x + pt2.x)/2, (pt1.y + pt2.y)/2, (pt1.z + pt2.z)/2);
		ShowInfoText (psm.transform, midpt, "timerText", "", 1.0f);
	
	}
	/**
	* DiplomacyAnimation Starts playing animation of current 
	* player and enemy speech bubbles
	* or stops their animators
	*/

	public void DiplomacyAnimation(GameObject playerSpeech, GameObject enemySpeech, string action)
	{
		// Both bubbles are activated first. "Play" or "play" starts the two speech states, "Stop"
		// or "stop" disables both animators, and any other string only activates them.
		playerSpeech.SetActive (true);
		enemySpeech.SetActive (true);
		Animator playerAnim = (Animator)playerSpeech.GetComponent<Animator> ();
		Animator enemyAnim = (Animator)enemySpeech.GetComponent<Animator> ();
		if(action == "Play" || action == "play")
		{
			playerAnim.Play ("playerSpeech"); 
			enemyAnim.Play ("enemySpeech"); 
		}
		else if(action == "Stop" || action =="stop")
		{
			playerAnim.enabled = false; 
			enemyAnim.enabled = false; 
		}
		

	}
	
	
	/**
	* used to set the away mission objective level to fail 
	* and see the level fail pop up
	* whenever player fails an objective , mission is directly failed and level pop up open
	*/
	public void checkIfObjectiveFailed(AMObjective.OBJECTIVES objectiveToCheck)
	{
		for(int i=0; i < currentObjectivesList.Count;i++)
		{
			// Each entry is split on '-' and its second part parsed as an objective number, so an
			// entry such as "name-3" gives 3. An entry without '-' throws
			// IndexOutOfRangeException, and a non-number throws FormatException.
			string[] objectives	=	currentObjectivesList [i].Split (new char[]{'-'});
			int tempObjNo	=	int.Parse (objectives[1]);
			if((int)objectiveToCheck == tempObjNo)
			{
				resetAwayMissionLevel = true;
				isMissionFailed = true;
				break;
			}
		}
	}

	/**
	*	Method checks for the randon number with in the given percentage range.
	* Returns 1 if chance is found within given percentage else 0
	*/
	public int checkRandom(int chance)
	{
		// Chance 100 always succeeds. Otherwise the integer roll is 0 to 99 and succeeds when it
		// is at most chance, so chance 50 wins on 51 of the 100 rolls and chance 1 on 2; a
		// negative chance never wins.
		if(100 == chance)
			return 1;
		//Upper bound excluded hence made it to 100 instead of 99
		int chance2 = (int)Random.Range(0,100);
		
		if(chance2 <=chance)
			return 1; 
		return 0;
	}
	
	/**
	*	Method to calcualte the percentage with
	* the enemy level and player level to get the interatcions for 
	* diplomacy and science
	* Returns percentage for successfull interaction
	**/
	public int skillCheck(int playerSkills,int interactibleSkills)
	{
		// Until fewer than three tutorial maps are left unfinished (the count read here is below
		// 3), every interaction gets 100 percent.
		if(int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString()) < 3)
		{
			return 100;
		}
		else
		{
			float tempSuccessPercent=100;
			// diff is the target's skill minus the player's. For a player at 30 against 60, diff
			// is 30 and the chance is 30 / 60 * 100 = 50; 30 against 70 gives 42.857, truncated to
			// 42. diff of 100 or more gives 1, and diff of 0 or less gives 100, so a target skill
			// of 0 never divides by zero.
			float diff= interactibleSkills -  playerSkills;
			
			if(diff < 100 && diff >0)
			{
				tempSuccessPercent= ((float)(playerSkills) / (float)interactibleSkills)*100.0f;
				tempSuccessPercent		=	Mathf.Abs(tempSuccessPercent);
			}
			if(diff >=100)
			{
				tempSuccessPercent = 1;
				
			}
			
			if(diff <=0)
				tempSuccessPercent = 100;
			
			return (int)tempSuccessPercent;
		}
	}


	/// <summary>
	/// action1 is checked before action2 to find which of the target's skill values matches the
	/// action. A target offering neither action leaves the result at 0, which counts as failure.
	/// </summary>
	public int calculateResult(EnemyStateMachine esm, PlayerStateMachine psm, ActionType action)
	{
		int resultVal1 = 0;
		int resultVal2 = 0;
		
		if(action == ActionType.Diplomacy)
		{
			if(esm.action1 == ActionType.Diplomacy)
			{
				resultVal1 = checkRandom (skillCheck (psm.diplomacySkills, esm.action1SkillPoints));
			}
			else if(esm.action2 == ActionType.Diplomacy)
            {
            	resultVal1 = checkRandom (skillCheck (psm.diplomacySkills, esm.action2SkillPoints));
			}
		}
		else if(action == ActionType.Science)
		{
			if(esm.action1 == ActionType.Science)
			{
				resultVal1 = checkRandom (skillCheck (psm.scienceSkills, esm.action1SkillPoints));
			}
			else if(esm.action2 == ActionType.Science)
			{
				resultVal1 = checkRandom (skillCheck (psm.scienceSkills, esm.action2SkillPoints));
			}
		}
		
		return resultVal1;
	}
	/**
	 * based on the race type of healed npc,
	 * updating objective for heal npc based on race type
	 * 
	 * @params EnemyStateMachine.RaceType raceType
	 * 
	 * @returns none
	 */
	private IEnumerator WaitAndUpdateObjectiveForInjuredNPCHeal(EnemyStateMachine.RaceType raceType){		
		// After a one-second wait, the heal objective for this race, if the mission has one, is
		// incremented. It is marked done once the healed count reaches the goal; a goal of 9999
		// stands for the race's total number of injured NPCs. For example, goal 9999 with 3
		// injured Vulcans is done at the third heal.
		yield return new WaitForSeconds(1.0f);
		if (AMObjective.Instance ().IsObjectiveAvailableInCurrentMission (AMObjective.OBJECTIVES.HEALINJUREDNPC, raceType)) {
			Dictionary<string, ObjectiveData> dict = AMObjective.Instance ().GetMissionObjectivesDict ();
			AMObjective.OBJECTIVES objectiveType = AMObjective.OBJECTIVES.HEALINJUREDNPC;
			// The dictionary key is the objective name, an underscore and the race name, as
			// produced by the enums' ToString.
			ObjectiveData resObj = dict [objectiveType + "_" + raceType];

			EnemyStateMachine.RaceType _raceType = raceType;

			AMObjective.Instance ().UpdateObjectiveRelatedToAliens (1, _raceType, objectiveType);
			int currentCount = 0;
			int actualCount = resObj.objectiveGoalCount;
			// Races missing from this switch leave currentCount at 0, so their objective is marked
			// done only if the goal is 0 or less.
			switch (resObj.raceType) {
			case EnemyStateMachine.RaceType.Andorian:
				currentCount = enemymanagerInstance.healedAndorianCount;
				if (actualCount == 9999) {
					actualCount = enemymanagerInstance.injuredAndorianTotalCount;
				}
				break;
			case EnemyStateMachine.RaceType.APU:
				currentCount = enemymanagerInstance.healedAPUCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.injuredAPUTotalCount;
				}
				break;
			case EnemyStateMachine.RaceType.Bajoran:
				currentCount = enemymanagerInstance.healedBajoranCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.injuredBajoranTotalCount;
				}
				break;
			case EnemyStateMachine.RaceType.Borg:
				currentCount = enemymanagerInstance.healedBorgCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.injuredBorgTotalCount;
				}
				break;
			case EnemyStateMachine.RaceType.Ferengi:
				currentCount = enemymanagerInstance.healedFerengiCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.injuredFerengiTotalCount;
				}
				break;
			case EnemyStateMachine.RaceType.Klingon:
				currentCount = enemymanagerInstance.healedKlingonCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.injuredKlingonTotalCount;
				}
				break;
			case EnemyStateMachine.RaceType.Talosian:
				currentCount = enemymanagerInstance.healedTalosianCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.injuredTalosianTotalCount;
				}
				break;
			case EnemyStateMachine.RaceType.Vulcan:
				currentCount = enemymanagerInstance.healedVulcanCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.injuredVulcanTotalCount;
				}
				break;
			case EnemyStateMachine.RaceType.Qualari:
				currentCount = enemymanagerInstance.healedQualariCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.injuredQualariTotalCount;
				}
				break;
			case EnemyStateMachine.RaceType.Orion:
				currentCount = enemymanagerInstance.healedOrionCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.injuredOrionTotalCount;
				}
				break;
			case EnemyStateMachine.RaceType.Gorn:
				currentCount = enemymanagerInstance.healedGornCount;

				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.injuredGornTotalCount;
				}
				break;
			}
			if (actualCount <= currentCount) {
				AMObjective.Instance().SetObjectiveIsDone(objectiveType, raceType, true);				
			}

		}
	}
	/**
	 * Method to update the make friend with alien objectives
	 * accordingly to updateed _racetype of the enemy
	 * the corresponding objectiv wil be updated in the session view with 
	 * success
	 * 
	 * @params EnemyStateMachine.RaceType _racetype
	 * @returns none
	 * 
	 */
	public void UpdateMakeAlienFriendObjective(EnemyStateMachine.RaceType _racetype){
		// Nothing is counted once the defeat-aliens objective for this race has failed.
		if ( AMObjective.Instance ().IsObjectiveFailed (
			AMObjective.OBJECTIVES.DEFEATALIENS, _racetype ) )
			return;
		if (AMObjective.Instance ().IsObjectiveAvailableInCurrentMission (AMObjective.OBJECTIVES.MAKEALIENFRIEND, _racetype)) {
			
			Dictionary<string, ObjectiveData> dict = AMObjective.Instance ().GetMissionObjectivesDict ();
			AMObjective.OBJECTIVES objectiveType = AMObjective.OBJECTIVES.MAKEALIENFRIEND;
			ObjectiveData resObj = dict [objectiveType + "_" + _racetype];

			EnemyStateMachine.RaceType _caceType = _racetype;

			// The objective is incremented first, then the friend count is compared with the goal,
			// where 9999 again means the race's total; a Lifeform is counted by
			// lifeformNeutraliseCount.
			AMObjective.Instance ().UpdateObjectiveRelatedToAliens (1, _caceType, objectiveType);
			int currentCount = 0;
			int actualCount = resObj.objectiveGoalCount;
			
			switch (resObj.raceType) {
			case EnemyStateMachine.RaceType.Andorian:
				currentCount = enemymanagerInstance.andorianFriendCount;

				if (actualCount == 9999) {
					actualCount = enemymanagerInstance.andorianTotalCount;
				}
				
				
				break;
			case EnemyStateMachine.RaceType.APU:
				currentCount = enemymanagerInstance.apuFriendCount;
			
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.apuTotalCount;
				}

				break;
			case EnemyStateMachine.RaceType.Bajoran:
				currentCount = enemymanagerInstance.bajoranFriendCount;
				
				
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.bajoranTotalCount;
				}

				break;
			case EnemyStateMachine.RaceType.Borg:
				currentCount = enemymanagerInstance.borgFriendCount;
				
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.borgTotalCount;
				}

				break;
			case EnemyStateMachine.RaceType.Ferengi:
				currentCount = enemymanagerInstance.ferengiFriendCount;
				
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.ferengiTotalCount;
				}

				break;
			case EnemyStateMachine.RaceType.Klingon:
				currentCount = enemymanagerInstance.klingonFriendCount;
				
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.klingonTotalCount;
				}

				break;
			case EnemyStateMachine.RaceType.Talosian:
				currentCount = enemymanagerInstance.talosianFriendCount;

				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.talosianTotalCount;
				}
			

				break;
			case EnemyStateMachine.RaceType.Vulcan:
				currentCount = enemymanagerInstance.vulcanFriendCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.vulcanTotalCount;
				}

				break;
			case EnemyStateMachine.RaceType.Lifeform:
				currentCount = enemymanagerInstance.lifeformNeutraliseCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.lifeformTotalCount;
				}

				break;
			case EnemyStateMachine.RaceType.Orion:
				currentCount = enemymanagerInstance.orionFriendCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.orionTotalCount;
				}

				break;
			case EnemyStateMachine.RaceType.Qualari:
				currentCount = enemymanagerInstance.qualariFriendCount;
				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.qualariTotalCount;
				}

				break;
			case EnemyStateMachine.RaceType.Gorn:
				currentCount = enemymanagerInstance.gornFriendCount;

				if (actualCount == 9999)
				{
					actualCount = enemymanagerInstance.gornTotalCount;
				}
				break;
			}
			
			if (actualCount <= currentCount) {
				AMObjective.Instance().SetObjectiveIsDone(objectiveType, _caceType, true);
			}

		}
	}
	/**
	 * Method to update the objective related to neutralize plant
	 * after 1 second of the science interaction with plant is successful
	 * 
	 * @params EnemyStateMachine esm
	 **/
	private IEnumerator UpdateNeutralizePlantObjective(EnemyStateMachine esm){
		// The one-second wait spaces this friend-count update from the success pop-up shown just
		// before.
		yield return new WaitForSeconds(1.0f);
		enemymanagerInstance.UpdateAlienFriendCount (esm);
	}
	/* 
	* private ScienceWinLoose
	* Completes the science interaction
	* updates the away mission windows
	* or failes the interaction
	* some times injured npc get angry and attacks the player
	* if the npc was hostile earlier then he will remain hostile
	*/
	public void ScienceWinLoose(int enemyVal, EnemyStateMachine esm, PlayerStateMachine psm)
	{
		Utility.DebugLog ("ScienceWinLoose");
		// enemyVal is not read; the outcome comes only from calculateResult's roll on the science
		// skills.
		int resultVal1 = calculateResult (esm, psm, ActionType.Science);
		
		if(resultVal1 == 1)
		{
			// On success, three cases: a Lifeform is neutralised and made afraid; an injured NPC
			// is healed and joins the enemy or ally list according to its race's new subtype; any
			// other target gets subtype None and goes idle.
			if(esm._enemyRaceType == EnemyStateMachine.RaceType.Lifeform){
				esm.SetMaxStepCount(2);
				esm._subType = EnemyStateMachine.SubType.Nutralized;
				esm.setAIType(EnemyStateMachine.AIType.Afraid);
				esm.ChangeState<EnemyStateIdle>();
				esm.anim.Play ("idle");
				esm.UpdateBaseColor ();
				psm.inRangeAlliedNPC.Add (esm);
				ShowPopUpMsg("POPUP_LIFEFORM_MSG");
				StartCoroutine(UpdateNeutralizePlantObjective (esm));
				
			}else if(esm._subType == EnemyStateMachine.SubType.InjuredNPC){
				esm.UpdateSubtypeBasedOnRace(esm._enemyRaceType);
				esm.UpdateBaseColor ();
				// A healed NPC whose race subtype becomes hostile or the subtype with value 0 is
				// added to the player's in-range enemies with its base-tile animator on; one that
				// becomes allied joins the allies instead.
				if (esm._subType == EnemyStateMachine.SubType.Hostile || esm._subType == 0) {
					if (!psm.inRangeEnemies.Contains (esm)) {
						esm.EnableBaseTileAnimator(true);
						psm.inRangeEnemies.Add (esm);
					}
				} else {
					if (esm._subType == EnemyStateMachine.SubType.AlliedNPC) {
						if (!psm.inRangeAlliedNPC.Contains (esm)) {
							psm.inRangeAlliedNPC.Add (esm);
						}
					}
				}
				esm.SetMaxStepCount(5);
				esm.healingRootOrange.SetActive(false);
				esm.healingRootGreen.SetActive(true);
				esm.HealingLoader = esm.transform.Find("Canvas_Heal/Heal_Green/Loading_In").GetComponent<Image>();
				esm.HealingLoader.fillAmount = esm.healingPoints;
				esm.healingRate = 0.25f;
				esm.SetEnemyAction(EnemyStateMachine.AIAction.Heal);
				esm.UpdateStepsCount(1);
				esm.HealingLoader.fillAmount = esm.healingPoints = esm.destHealingPoints = 0;
				esm._enemyAction = EnemyStateMachine.AIAction.Idle;
				esm.ChangeState<EnemyStateIdle>();
				esm.anim.Play (esm.ANIM_IDLE);
				esm.healingRootGreen.SetActive(false);
				
				// Counts, achievements and quests are updated at once, while the objective check
				// runs a second later in WaitAndUpdateObjectiveForInjuredNPCHeal.
				enemymanagerInstance.UpdateInjuredNPC_HealedCount(esm._enemyRaceType);
				AchievementManager.Instance().CheckHealnjuredNpcAchievement();
				QuestManager.Instance().CheckHealnjuredNpcQuest();
				
				ShowPopUpMsg("POPUP_INJURED_NPC_SUCCESS");
				StartCoroutine(WaitAndUpdateObjectiveForInjuredNPCHeal(esm._enemyRaceType));
			}else{
				esm._subType = EnemyStateMachine.SubType.None;
				esm.SetMaxStepCount(5);
				esm._enemyAction = EnemyStateMachine.AIAction.Idle;
				esm.ChangeState<EnemyStateIdle>();
				esm.anim.Play (esm.ANIM_IDLE);
				
			}
			
			//PlayerSucceedInteraction
			playermanagerInstance.currentPlayerGO.GetComponent<PlayerStateMachine>().
			ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_SUCCESSFUL_INTERACTING,Const.SPEECH_BUBBLE_VISIBILTY_TIME);
			Utility.CreateFlyingText(psm.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_SUCCESS"), Color.green, 
				new Vector3(Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);			
			
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_AWAYMISSION_SUCCESS,false,false,1f, false);
			
		}
		else
		{
			Utility.CreateFlyingText(psm.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_FAILED"), Color.red, 
				new Vector3(Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);

			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL,false,false,1f, false);
			
			//PlayerFailsInteraction 
			
			playermanagerInstance.currentPlayerGO.GetComponent<PlayerStateMachine>().
			ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_FAILS_INTERACTING,Const.SPEECH_BUBBLE_VISIBILTY_TIME);
			
			// On failure, an injured NPC keeps needing healing with one step, a Lifeform turns
			// hostile, and any other target is sent to the die state. The early returns when an
			// objective has failed also skip the list clean-up below.
			if(esm._subType == EnemyStateMachine.SubType.InjuredNPC){
				esm.SetMaxStepCount(1);
				esm.healingRootOrange.SetActive(true);
				esm.healingRootGreen.SetActive(false);
				esm.bScienceFail = true;
				esm.SetEnemyAction(EnemyStateMachine.AIAction.Heal);
				ShowPopUpMsg("POPUP_INJURED_NPC_FAILURE",true);
				if (AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.HEALINJUREDNPC, esm._enemyRaceType)) {
					return;
				}
				
			}else if(esm._enemyRaceType == EnemyStateMachine.RaceType.Lifeform){
				esm._subType = EnemyStateMachine.SubType.Hostile;
				ShowPopUpMsg("POPUP_FAILED_ATTEMPT");
				esm.UpdateBaseColor ();
				if (AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.MAKEALIENFRIEND, esm._enemyRaceType)) {
					return;
				}
			}else{
				esm.ChangeState<EnemyStateDie>();
			}
		}
		//If the Player has already started action on Injured NPC then action will be removed
		
		if (psm.inRangeInjuredNPC.Count > 0) {
			if (psm.inRangeInjuredNPC.Contains (esm.gameObject)) {
				psm.inRangeInjuredNPC.Remove (esm.gameObject);
			}
			RemovePlayerFromList (esm.gameObject);
		}
		
	}
	/* 
	* private DiplomacyWinLoose
	* Completes the diplomacy interaction
	* updates the away mission windows
	* or failes the interaction
	* in case of diplomacy failure
	* previosuly hostile enemys may attack
	* or previosuly in… continue hostile behaviour
	* in case of diplomacy success, 
	* hostile enemys turn to friends(force field disappears)
	*/
	public void DiplomacyWinLoose(int enemyVal, EnemyStateMachine esm,PlayerStateMachine psm)
	{
		// enemyVal is not read; the outcome comes only from the roll on the diplomacy skills.
		int resultVal1 = calculateResult (esm, psm, ActionType.Diplomacy);
		if(resultVal1 == 1)
		{
			playermanagerInstance.currentPlayerGO.GetComponent<PlayerStateMachine>().
			ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_SUCCESSFUL_INTERACTING,Const.SPEECH_BUBBLE_VISIBILTY_TIME);
			
			// On success, an injured NPC's healingRate becomes 0.2; a target with the subtype of
			// value 0 turns allied and moves from the enemy list to the ally list; a Lifeform
			// subtype counts towards understanding.
			if(esm._subType == EnemyStateMachine.SubType.InjuredNPC){
				esm.healingRate = 0.2f;
				
				Utility.CreateFlyingText(psm.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_SUCCESS"), Color.green, 
					new Vector3(Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_AWAYMISSION_SUCCESS,false,false,1f, false);
				
			}
			else if(esm._subType == 0)
			{
				esm._subType = EnemyStateMachine.SubType.AlliedNPC;
				esm.UpdateBaseColor ();
				enemymanagerInstance.UpdateEnemyRaceSubType (esm);
				
				if (psm.inRangeEnemies.Contains (esm)) {
					psm.inRangeEnemies.Remove (esm);
				}
				if (!psm.inRangeAlliedNPC.Contains (esm)) {
					psm.inRangeAlliedNPC.Add (esm);
				}
				
				Utility.CreateFlyingText(psm.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_SUCCESS"), Color.green, 
					new Vector3(Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);
				
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_AWAYMISSION_SUCCESS,false,false,1f, false);
				ShowPopUpMsg(LocalizationManager.Instance.GetText("POPUP_DIPLOMATIC_SUCCESSFUL") );
				
				// The friend count isn't raised once the defeat-aliens objective for this race has
				// failed.
				if (AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.DEFEATALIENS, esm._enemyRaceType)) {
					return;

				}
				enemymanagerInstance.UpdateAlienFriendCount (esm);
				
			}
			else if(esm._subType == EnemyStateMachine.SubType.Lifeform)
			{
				ShowPopUpMsg("POPUP_LIFEFORM_MSG");
				enemymanagerInstance.UpdateUnderstandingLifeform ();
			}
		}
		else
		{
			playermanagerInstance.currentPlayerGO.GetComponent<PlayerStateMachine>().
			ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_FAILS_INTERACTING,Const.SPEECH_BUBBLE_VISIBILTY_TIME);
			
			// On failure, an injured NPC's healingRate becomes 0.8 with a warning; a target with
			// subtype 0 becomes hostile and joins the turn order if it already has players in
			// range, unless the make-friend objective has failed.
			if(esm._subType == EnemyStateMachine.SubType.InjuredNPC)
			{
				esm.UpdateBaseColor ();
				esm.healingRate = 0.8f;
				
				//Create Text
				Utility.CreateFlyingText(psm.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_FAILED"), Color.red, 
					new Vector3(Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);
				
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL,false,false,1f, false);
				ShowPopUpMsg("POPUP_INJURED_NPC_WARNING");
			}
			else if(esm._subType == 0)
			{	
				//Create Text
				Utility.CreateFlyingText(psm.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_FAILED"), Color.red, 
					new Vector3(Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);
				
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL,false,false,1f, false);
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_ENTER_COMBAT_MODE,false,false,1f, false);
				
				// The message is built from two localised parts with the race name between them.
				ShowPopUpMsg (LocalizationManager.Instance.GetText("POPUP_AM_DIPLOMACY_FAILURE")+ esm._enemyRaceName + LocalizationManager.Instance.GetText("POPUP_AM_DIPLOMACY_TRYAGAIN"));

				if (AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.MAKEALIENFRIEND, esm._enemyRaceType)) {
					return;
				}
				esm._subType = EnemyStateMachine.SubType.Hostile;
				esm.enableTargetIcon(false, false);
				esm.UpdateBaseColor ();
				enemymanagerInstance.UpdateEnemyRaceSubType(esm);

				if(esm.inRangePlayers.Count > 0)
				{
					this.AddCharacterToList(esm.gameObject);

				}
				
				// A failed diplomacy marks the level for reset.
				resetAwayMissionLevel = true;
				
			}
			else if(esm._subType == EnemyStateMachine.SubType.Lifeform)
			{
				ShowPopUpMsg("POPUP_AM_SCI_FAILURE", true);
			}
		}
	}
	/**
	*	Method to get success rate for attack, or to get moves left
	*/
	public int getSuccessRate(int playerSkills,int enemySkills)
	{
		// Same as skillCheck, including the tutorial rule that returns 100.
		int suceessRate = skillCheck(playerSkills,enemySkills);
		return suceessRate;
	}
	
	/**
	*	Method to calculate the damage on the inflecting character
	*	Damage is calculated based on the any thing between 0 to 20%of
	*	the attack percentage
	*/
	public int calculatePercentOnDamage(int value)
	{
		// Half of the COMBAT_PERCENTAGE_DIFF share of value, truncated to an int.
		int percent = (int)((float)value * (float)(Const.COMBAT_PERCENTAGE_DIFF/100))/2;
		//Random
		int sign = -1;
		// Random.Range on ints returns 0 to 9, and five of those ten are even, so each sign has an
		// even chance.
		if(Random.Range(0,10)%2==0)
		{
			sign = 1;       
		}
		// A zero percent is raised to 1, so the result is never 0: at least plus or minus 1.
		if (percent == 0){ 
			percent = 1;
		}
		return percent*sign;
	}
	
	/**
	*	Method to start OK button action
	* Invokes when user taps ok button on popup
	* It clears all the health bars above the characters
	**/
	private void OkButtonAction(EnemyStateMachine esm,string animName,string animToDisable, bool returnToSystem)
	{
		// The child named animName is shown, and the enemy's method named animToDisable is invoked
		// by name two seconds later.
		esm.transform.Find(animName).gameObject.SetActive(true);
		esm.Invoke(animToDisable,2);
		
		PopUp.Instance().Destroy(0);
		PopUp.Instance().SetPopupExistsStatus(false);
		// With returnToSystem, the common HUD returns and the system asset bundle loads with an
		// empty parameter set and no callback.
		if(returnToSystem)
		{
			// Enabling the common footer maneu
			Hud.Instance().enableCommonHudCanvas (true);
			MainDriver.Instance().setLoadingHint(3);
			MainDriver.Instance ().systemAssetDownloader.LoadAssetBundle (new Dictionary<int, System.Object>(), null);
		}
	}
	
	/**
	*	Method to restart the available characters,
	*	Whenever tis methos called it updates the current index Updates the character indexs
	*	This operation is helpful in combat turn wise combat management
	*/
	public void UpdateCharsIndex()
	{		
		// Wraps at the end of the list and starts a new round: with 3 characters, index 2 becomes
		// 3, then 0, and every character is reset.
		_currentCharIndex	+=	1;
		if(_currentCharIndex >= _combatCharsList.Count)
		{
			_currentCharIndex = 0; 
			ResetAllPlayerData();
		}
	}
	/**
	*	Method to get current char index
	*/
	public int getCurrentCharIndex()
	{
		return _currentCharIndex;
	}
	
	/**
	*	Method to set the total available characters in the copy list
	*/
	public void SetTotalCharsCount(int index)
	{
		_charactersTotalCount = index;
	}
	
	/**
	*	Method to get count of characters in list
	*/
	public int getTotalCharsCount()
	{
		return _charactersTotalCount;
	}
	
	/**
	*	Method to know whether the player is having the chance 
	*	or the enemy.
	*/
	public bool isPlayerChance()
	{
		// The current index must lie inside the list; a character without a PlayerStateMachine
		// counts as the enemy's turn.
		if(_combatCharsList[getCurrentCharIndex()].GetComponent<PlayerStateMachine>() != null)
		{
			return true;
		}
		return false;
	}
	
	
	public void SwitchChars()
	{
		// Nothing happens once no player is alive.
		if(playermanagerInstance.GetAlivePlayersCount() <= 0)
			return;

		int index = getCurrentCharIndex();
		// An index past the end is clamped to the last slot: with 3 characters and index 5, the
		// index becomes 2.
		if (_combatCharsList != null && _combatCharsList.Count <= index) {
			index = _combatCharsList.Count - 1;
		}
		Instance()._currentCharIndex = index;

		GameObject selectedGameObject = _combatCharsList [index];
		// Check If the Character playing is already played.. if so skip the updation on same character
		if (selectedGameObject == previousSelectedObject && 
			previousSelectedObject.GetComponent<EnemyStateMachine> () != null) {
			previousSelectedObject = null;
			UpdateCharsIndex ();
			SwitchChars ();
			return;
		}

		

		if(selectedGameObject.GetComponent<PlayerStateMachine> ()) {

			//Getting the last player for the dragging camera to move from one player to another here

			int lastPlayer = getCurrentCharIndex() - 1;

			// The camera pans from the previous slot, wrapping to the last slot when the current
			// index is 0; with only one character there is no pan.
			if(getCurrentCharIndex() <= 0)
				 lastPlayer = _combatCharsList.Count-1;

			Vector3 positionOfLastPlayer = _combatCharsList[lastPlayer].transform.position;
			Vector3 positionOfNextPlayer = _combatCharsList[getCurrentCharIndex()].transform.position;

			//Setting the floor hazards to walkable
			FloorHazardManager.Instance().SetAllFloorHazardTileTag(Const.WALKABLE);

			if (_combatCharsList.Count > 1) {
				CameraFollowPlayer.getInstance ().SetValesToMoveCamera (positionOfLastPlayer, positionOfNextPlayer);
			}

			selectedGameObject.GetComponent<PlayerStateMachine>().SetPlayerStepCount(0);
			PlayerChance();
			AwayMissionPlayerInfoHud.Instance().ActivateCurrentPlayerSelection (true, selectedGameObject.GetComponent<PlayerStateMachine> ().playerIndex);

			previousSelectedObject = selectedGameObject;

		} else {

			EnemyStateMachine esm2 = _combatCharsList [index].GetComponent<EnemyStateMachine>();

			FloorHazardManager.Instance().SetAllFloorHazardTileTag(Const.NONWALKABLE);

			// An enemy on a tile still under fog is dropped from the turn order and skipped by
			// recursion.
			if(!IsTileRevealed(esm2.enemyCurrentTile))
			{
				RemovePlayerFromList(esm2.gameObject);
				UpdateCharsIndex();
				SwitchChars();
				return;
			}

			AwayMissionPlayerInfoHud.Instance().ActivateCurrentPlayerSelection (false, 0);

			EnemyChance();
			previousSelectedObject = selectedGameObject;

		}

		// Check the range for no path nodes for the current active players
		amsm.resetAllCombat(true);
		if (!amsm.IsCurrentState<AMStateIdle> ()) {
			amsm.ChangeState<AMStateIdle> ();
		}
	}

	/**
	*	Method which is called to notify whether the playe having chance or the enemy
	*	based on this the normal or the enemy states are setted
	*/
	public void PlayerChance(){
		// Only acts when the current character is a player: the skip-turn button is enabled,
		// centring targets are cleared, the player is activated and the speech bubble is invoked
		// by name 2.25 seconds later.
		if(_combatCharsList[getCurrentCharIndex()].GetComponent<PlayerStateMachine>() != null)
		{
			enableAbortAndSkipTurnButtons(true);
			playermanagerInstance.playerObjToCenter = null;
			enemymanagerInstance.enemyObjToCenter = null;
			PlayerStateMachine psm	=	_combatCharsList[getCurrentCharIndex()].
			GetComponent<PlayerStateMachine>();
			playermanagerInstance.ActivatePlayer(psm);
			Invoke("ShowSpeechBubbleAfterDelay",2.25f);
			isplayerChance = true;

			AMObjective.Instance().UpdateExploreMapObjective();
		}
	}
	/**
	*	Method which is called to notify whether the playe having chance or the enemy
	*	based on this the normal or the enemy states are setted
	*/
	public void EnemyChance()
	{
		// Only acts when the current character is an enemy: both buttons are disabled and a banner
		// with the enemy's short label and sprite is shown, white for allied NPCs and red
		// otherwise.
		if(_combatCharsList[getCurrentCharIndex()].GetComponent<EnemyStateMachine>() != null)
		{		
			enableButtons(false);
			isplayerChance = false;
			playermanagerInstance.playerObjToCenter = null;
			enemymanagerInstance.enemyObjToCenter = null; 
			EnemyStateMachine esm			=	_combatCharsList[getCurrentCharIndex()].
			GetComponent<EnemyStateMachine>();

			Sprite enemySprite = ResourceDatabase.Instance().GetSprite(esm.code);
			if(esm._subType == EnemyStateMachine.SubType.AlliedNPC)
			{
				showBanner(LocalizationManager.Instance.GetText(esm.labelShort) + "'s " + LocalizationManager.Instance.GetText("UI_TURN"), enemySprite, Color.white);
			}
			else
			{
				showBanner(LocalizationManager.Instance.GetText(esm.labelShort) + "'s " + LocalizationManager.Instance.GetText("UI_TURN"), enemySprite, Color.red);
			}
			
			enemymanagerInstance.ActivateEnemy(esm);
			// An injured NPC not yet revealed in the fog has its renderers turned on and its tile
			// area cleared before it acts.
			if(esm._subType == EnemyStateMachine.SubType.InjuredNPC && !esm.bIsRevealedFOW)
			{
				enableSpriteRenderers(esm.gameObject,true);
				revealRangeInteractibles(esm.gameObject, esm.enemyCurrentTile, 0, true);
			}
		}
	}
	
	/**
	* Reset each player stuffs
	* Like attack stage, health bar flag, and actions points for each player
	*/
	public void ResetAllPlayerData()
	{
		// Every entry without a PlayerStateMachine is treated as an enemy, and ResetEnemyData
		// would throw if it had no EnemyStateMachine either.
		for(int i=0;i<_combatCharsList.Count;i++)
		{			
			if(_combatCharsList[i].GetComponent<PlayerStateMachine>() != null)
			{
				ResetPlayerData(_combatCharsList[i].GetComponent<PlayerStateMachine>());
			}
			else
			{
				ResetEnemyData(_combatCharsList[i].GetComponent<EnemyStateMachine>());
			}
		}
	}
	
	/// <summary>
	/// Does nothing for null. Action points return one second later through Invoke by name, and
	/// only living players become selectable again.
	/// </summary>
	public void ResetPlayerData(PlayerStateMachine psm)
	{
		if(psm != null)
		{
			psm.bIsActive = false;
			psm.Invoke("enableActionPoints",1);
			
			//disable directionalArrow
			enableDirectionalArrowObj(false);
			
			//selectable again
			if(psm.IsPlayerAlive ()) {
				psm.SetIsplayerSelectable(true);
			}
		}
	}
	/**
	* Reset after every round one selected plyer or one enemy
	* is allowed to play its combat
	* number of steps will be resetted to 0. and set the tile rather than enable.
	*/
	public void ResetEnemyData(EnemyStateMachine esm)
	{
		// Queued actions are dropped; a living enemy restarts at 0 steps and becomes selectable,
		// and a dead one is set to its maximum step count and left unselectable.
		esm._enemyActionList.Clear ();
		esm._enemyAction = EnemyStateMachine.AIAction.None;
		if(esm.IsEnemyAlive ()) {
			esm.SetStepCountDefaultOrMax(0);
			esm.SetEnemySectableStatus(true);
		}
		else {
			esm.SetEnemySectableStatus(false);
			esm.SetStepCountDefaultOrMax(esm.GetMaxStepCount());
		}
	}
	
	/**
	* Add Character to current list, this method is very important because 
	* considering the introduction of npc interaction in away mission
	* if player interacts with an enemy, then need to refresh the combat list
	* new added enemy should be available in the current combat list
	* b'cos charactes are loaded once away mission scene is loaded
	* NOTE: this method is supposed to be called while combat is going on
	* if this is called on player's turn, player will feel bugging
	* @params : gameoject  is the character to be added, only supports enemies here
	*/
	public void AddCharacterToList(GameObject go)
	{
		// Duplicates are ignored, and the new character is inserted right after the current one.
		// With [A, B, C, D] and index 1, C and D are moved out, giving [go, C, D], and appended
		// back: [A, B, go, C, D].
		if(_combatCharsList.Contains(go))
			return;
		int currentCharIndex = getCurrentCharIndex();

		List<GameObject> tempList = new List<GameObject>();
		tempList.Add (go);
		for(int i=0;i<_combatCharsList.Count;i++)		
		{
			if (i <= currentCharIndex)
				continue;
			tempList.Add(_combatCharsList[i]);
			// Removing at i and stepping i back keeps the loop on the element that has shifted
			// into slot i.
			_combatCharsList.RemoveAt (i);
			i--;
		}

		for(int j=0;j<tempList.Count;j++)		
		{
			_combatCharsList.Add (tempList[j]);	
		}
		tempList.Clear ();

		SetTotalCharsCount(_combatCharsList.Count);
	}
	
	/**
	* RemovePlayerFromList
	* Method to remove died player from characters list
	*@param: diedObject  is player or enemy going to be removed
	*@param: enemyObjToRemove is non null in case InjuredNPC is healed
	* and next object in characters list to be played gets removed
	*/
	public void RemovePlayerFromList(GameObject diedObject,GameObject enemyObjToRemove=null)
	{
		if(_combatCharsList.Contains(diedObject))
		{
			// One removed before the current character moves the current one down a slot with it.
			if(_combatCharsList.IndexOf(diedObject) < _currentCharIndex)
				_currentCharIndex--;
			//Get current Char index only if its enemy
			if(diedObject.GetComponent<EnemyStateMachine>() != null) //if enemy
			{
				EnemyStateMachine esm = diedObject.GetComponent<EnemyStateMachine>();
				if(esm.IsEnemyActive() == true) //If current, decrement
				{
					// The index is pulled back only when the removed enemy is active and the
					// current index is the second-to-last slot. For example, count 5 and index 3
					// become count 4 and index 2. At index 0 (the characters before it gone) the
					// one left is next anyway; pulled back, the index would stand at -1, where the
					// turn switch of an officer's death on the floor hazard reads it.
					if(_currentCharIndex > 0 && _currentCharIndex+2 == _combatCharsList.Count) //if its last, also removed decrement extra
						_currentCharIndex--;
				}
			}
			_combatCharsList.Remove(diedObject);
		}
		// The extra object is removed without the index adjustments made above.
		if(enemyObjToRemove != null)
			_combatCharsList.Remove(enemyObjToRemove);

		// The stored total always follows the list length after a removal.
		SetTotalCharsCount(_combatCharsList.Count);
	}
	
	/**
	*	Method to destroy
	*	Destroys the player and enemy managers too
	*/
	public void Destroy()
	{
		// InIt must have run, since both collections and both managers are dereferenced; clearing
		// _instance makes the next Instance() look the component up again.
		_combatCharsList.Clear();
		_combatCharsList=null;
		_enemyraceList.Clear();
		_enemyraceList = null;
		playermanagerInstance.Destroy();
		enemymanagerInstance.Destroy();
		
		_instance = null;
	}
	/**
	*	Method to show turn text based on player or enemy's chance
	* Turn text is destroyed after 2 seconds.
	*/
	public void showTurnText(string textToShow="")
	{
		// Only one turn text exists at a time: the previous one is destroyed before a new one is
		// made.
		if(this._turnText != null ){
			Destroy(_turnText);
		}
		_turnText =	(GameObject)Instantiate(Resources.Load("Prefabs/Common/turnInfoText")); 
		_turnText.transform.SetParent(_combatCanvasGO.transform);
		_turnText.transform.localPosition = new Vector3(0, 180f, 0);
		_turnText.transform.localScale = Vector3.one;
		_turnText.GetComponent<Text>().text = textToShow;
		_turnText.GetComponent<Text>().color = Color.white;
		// Destroyed after two seconds; Unity's null check on the field then reports it as gone, so
		// Update stops touching it.
		Destroy(_turnText,2f);
	}


	//Shoes ,ovr the head of entities
	public void ShowInfoText(Transform parent, Vector3 pos, string name, string textToShow, float scaleOffset)
	{
		// The name parameter lets later code find the object, as Update does with "timerText".
		GameObject infoText = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/AwayMission/infoText")); 
		infoText.name = name;
		infoText.transform.SetParent (parent);
		infoText.transform.localScale = Vector3.one * scaleOffset;
		// The world point one unit above pos is converted to viewport coordinates and assigned as
		// the position, the space in which legacy GUIText is placed.
		infoText.transform.position = Camera.main.WorldToViewportPoint(new Vector3(pos.x, pos.y + 1f, pos.z));
	}
	//Shows text over the head of entities
	public void ShowInfoTextThenDestroy(Transform parent, Vector3 pos, string textToShow, float scaleOffset, float duration)
	{
		GameObject infoText = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/AwayMission/infoText")); 
		infoText.name = "infoText";
		infoText.transform.SetParent (parent);
		infoText.transform.localScale = Vector3.one * scaleOffset;
		infoText.transform.position = Camera.main.WorldToViewportPoint(new Vector3(pos.x, pos.y + 1f, pos.z));
		// Unlike ShowInfoText, this version sets the GUIText to the given text.
		infoText.GetComponent<GUIText>().text = textToShow;
	}

	// Shows the text bubble over charactor head basically to show the SAY functionality
	public void AddSpeechBubble(Transform parent)
	{
		// The child is named "speechBubble" because StartDiplomacy and Update find it by that
		// name; it starts hidden until DiplomacyAnimation activates it.
		GameObject speechBubble = (GameObject)GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("speechBubble"));
		speechBubble.name = "speechBubble";
		speechBubble.transform.SetParent(parent);
		speechBubble.transform.localPosition = new Vector3(0.0f, 1.3f, 0);
		speechBubble.transform.localScale = Vector3.one;
		speechBubble.SetActive(false);
	}


	// shows the target for the enemy on selection
	public void AddTargetIcon(Transform parent) {

		// The child is named "targetIcon", sits 0.88 units above the parent and starts hidden.
		GameObject targetIcon = (GameObject)GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("CrossHair"));
		targetIcon.name = "targetIcon";
		targetIcon.transform.SetParent(parent);
		targetIcon.transform.localPosition = new Vector3(0.0f, 0.88f, 0);
		targetIcon.transform.localScale = Vector3.one;
		targetIcon.SetActive(false);
	}
	/**
	*	Method to notify player about action points movement, attack, scipt, end turn,
	*	these will be enabled when player have chance after enemy attack
	*/
	public void enableButtons(bool enable)
	{
		// Both the attack and skip-turn buttons change together.
		attackBtn.interactable = enable;
		skipTurnBtn.interactable = enable;
	}
	public void enableAbortAndSkipTurnButtons(bool enable)
	{
		skipTurnBtn.interactable = enable;
	}
	public void showBanner(string textToShow, Sprite playerFace, Color32 bannerColor)
	{
		// A banner that is already showing has its pending hide cancelled, so the new message gets
		// the full two seconds.
		if(banner.activeInHierarchy)
		{
			CancelInvoke("disableBanner");
			banner.SetActive(false);
		}
		banner.SetActive(true);
		banner.transform.Find("Text").GetComponent<Text>().text = textToShow;
		// A null sprite hides the image and shows the text alone.
		if (playerFace != null) {
			banner.transform.Find ("Image").gameObject.SetActive (true);
			banner.transform.Find ("Image").GetComponent<Image> ().sprite = playerFace;
		} else {
			banner.transform.Find ("Image").gameObject.SetActive (false);
		}
		banner.transform.Find("Text").GetComponent<Text>().color = bannerColor;
		
		Invoke("disableBanner",2f);
		
	}
	
	/**
	*	Method to slide banner out of stage and make it in-visible
	*/
	private void disableBanner()
	{
		banner.SetActive(false);
	}
	
	/**
	*	Method to get the current tile based on the sprite
	*/
	public Sprite getCurrentTileSprite(GameObject currentTile)
	{
		int row = currentTile.GetComponent<PathNode>()._row;
		int col = currentTile.GetComponent<PathNode>()._col;
		// Goes two parents up from the tile to the map root and finds the base tile in BG by the
		// same "row, col" naming.
		Sprite returnBaseTileSprite		=	currentTile.transform.parent.parent.Find("BG/BG["+row+", "+col+"]").GetComponent<SpriteRenderer>().sprite;
		return returnBaseTileSprite;
	}
	
	/**
	*	Method to return if the map is completely explored
	*/
	public bool MapExploredCompletely(bool cheat=false)
	{
		cheat = false;
		// True only when every Layer 1 tile has alpha exactly 0; the loop stops at the first tile
		// that still has any alpha.
		bool alllayerCovered = true;
		Transform mapBaseRoot = currentAMMapObject.transform.GetChild(0).Find("Layer 1").transform;
		for(int i = 0; i < mapBaseRoot.childCount; i++)
		{
			Transform currentTileObj = mapBaseRoot.GetChild(i);
			if (cheat) {
				Color placholderColor = currentTileObj.GetComponent<SpriteRenderer> ().color;
				placholderColor.a = Const.COLOR_VALUE_TRANSPARENT;
				currentTileObj.GetComponent<SpriteRenderer> ().color = placholderColor;
			}
			if(currentTileObj.GetComponent<SpriteRenderer>().color.a != 0)
			{
				alllayerCovered = false;
				break;
			}	
		}
		return alllayerCovered;
	}

	public bool CanShowBulb()
	{
		// A hint is offered only when no interaction, revive or pop-up is in progress and the
		// scene state machine is idle.
		if(isInteracting == true || !amsm.IsCurrentState<AMStateIdle>() || isPlayerRevive == true || PopUp.IsPopupExists())
		{
			return false;
		}
		return true;
	}

	public void CheckForSameRaceUpdateSubtype(EnemyStateMachine.RaceType racetype, EnemyStateMachine.SubType updatedSubtype)
	{
		
	}

	public void TriggerInteractableAnalyticsEvent(string  interactableName, STAnalytics.EVENT_NAME eventName)
	{
		// Missions started from the officer-story panel log no event.
		if (!SV_OfficerStorymanager.Instance ().isAwayMissionPanelOpened) {
			Dictionary<string, object> evParams = new Dictionary<string, object> () {
				{ "Object_name" , interactableName },
				{ "Map_code", mapCode },
				{ "Planet_name" , GlobalVariable.Instance.selectedPlanetName },
				{ "Current_level" , Hud.Instance ()._currentLevel }
			};

			STAnalytics.Instance ().OnLogEvent (STAnalytics.ANALYTICS_TYPE.ALL, eventName, evParams);
		}
	}

	/**
	* Method to trigger analytics for space mission
	* @params EnemyStateMachine.SubType is the subtype of the enemy that interaction is being made on
	*/
	public void TriggerMissionAnalyticEvent(STAnalytics.EVENT_NAME eventName, EnemyStateMachine.SubType enemyType)
	{
		if (!SV_OfficerStorymanager.Instance ().isAwayMissionPanelOpened) {
			// The planet label comes from the saved data for the selected planet code, and the
			// enemy subtype is logged as the enum value.
			PlanetSessionData cp = PlanetSessionSavedData.Instance().getPlanetData(GlobalVariable.Instance.planetCodeSelected);
			Dictionary<string, object> evParams = new Dictionary<string, object> () {
				{ "Map_code", mapCode },
				{ "Planet_name" , cp.label },
				{ "Current_level" , Hud.Instance ()._currentLevel },
				{ "Enemy_Type" , enemyType} 
			};

			STAnalytics.Instance ().OnLogEvent (STAnalytics.ANALYTICS_TYPE.ALL, eventName, evParams);
		}
	}



	/// <summary>
	/// At most one re-attack timer exists; StartReattackTimer only creates one while this is null.
	/// </summary>
	private Timer reattackTimer = null;

	public void StartReattackTimer(){
		if (reattackTimer == null) {
			int randomValue = 2;
			// The duration is the "AMRepeatAttackTimer" master value times 2; during the tutorial
			// the timer starts paused.
			reattackTimer = new Timer (MVController.Instance().getMasterValueBasedOnKey("AMRepeatAttackTimer") * randomValue, 1, 0, 0);
			StartCoroutine(CheckIfReattackTimerIsComplete());

			if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
			{
				//For tutorial pause the timer, so that the user can read the summary screen contents
				reattackTimer.Pause ();
			}
		}

	}

	public void StopReattackTimer(bool isReattackStarted = false){
		if (reattackTimer != null) {
			// With isReattackStarted the timer is torn down at once; once reattackTimer is null,
			// the coroutine's loop and completion branch both see null and do nothing more.
			if (isReattackStarted) {
				StopCoroutine ("CheckIfReattackTimerIsComplete");
				reattackTimer.Destroy ();
				reattackTimer = null;
				HUDUI.Instance().HideReattackTimer();
				if (IsInvoking ("FireTutorialEventForReattackTextDisplayed")) {
					CancelInvoke ("FireTutorialEventForReattackTextDisplayed");
				}
			} else {
				// Otherwise the timer is only marked complete, so the coroutine leaves its loop on
				// the next frame and runs its completion branch.
				reattackTimer.isTimerCompleted = true;
			}
		}
	}

	/**
	* Method to provide a delay to calculate the time of the player attack
	* this will not be called during beam out or combat on end
	* @retruns IEnumerator type
	**/
	IEnumerator CheckIfReattackTimerIsComplete(){
		// Runs once per frame, showing the remaining time until the timer is marked complete or
		// reaches zero.
		while (reattackTimer != null && (!reattackTimer.isTimerCompleted && reattackTimer.getRemainingTime () > 0)) {
			string remainingTime = new Time_HHMMSS (reattackTimer.getRemainingTime (), true).formattedTime;
			HUDUI.Instance().DisplayReattackTimer(remainingTime);

			yield return null;
		}

		if (reattackTimer != null) {
			reattackTimer.Destroy ();
			reattackTimer = null;
			HUDUI.Instance().HideReattackTimer();

			// Attacking is allowed again; the attack screen fades only after the tutorial is
			// finished.
			playermanagerInstance.isAttackOver = false;
			if (MainDriver.Instance().IsAwayMissionTutorialCompleted())
			{
				//Enable player attak only if the tutorial is completed
				playermanagerInstance.FadeOutAttackScreenIfTappedOutSide();
			}
		}


	}
	
	
	/**
	* Method to show the tutorial text after a delay when the re-attack
	* text is shown after 8 secs 
	* @retruns FireTutorialEventForReattackTextDisplayed
	**/
	private void FireTutorialEventForReattackTextDisplayed()
	{
		// Invoked by name, and cancelled in StopReattackTimer when a re-attack starts.
		MainDriver.Instance()._tutManager.FireEvent("REATTACKTEXTDISPLAYED");
	}



	/**
	* Method used to store the status of if the player is beaming out
	* after exiting the away mission
	**/
	bool bIsBeamOut = false;
	/// <summary>
	/// Start resets this to false each time the scene starts.
	/// </summary>
	public void SetBeamOutFromAMStatus(bool beamout)
	{
		bIsBeamOut = beamout;
	}

	public bool IsBeamOutFromAM()
	{
		return bIsBeamOut;
	}

	/// <summary>
	/// The tile must carry a PathNode and have a fog twin under fowLayerRootObject. It counts as
	/// revealed only when that twin's alpha is exactly 0.
	/// </summary>
	public bool IsTileRevealed(GameObject tileObj)
	{

		bool ret = false;
		PathNode enemyCurrentTileNode = tileObj.GetComponent <PathNode>();
		int enemyrow = enemyCurrentTileNode._row;
		int enemycol = enemyCurrentTileNode._col;
		Transform tempTile = fowLayerRootObject.transform.Find ("Layer 1[" + enemyrow + ", " + enemycol + "]");
		if (tempTile.GetComponent<SpriteRenderer>().color.a == 0) {
			ret = true;
		} 
		return ret;
	}

	/**
	* Method to used to create range
	**/
	public void CreateRange(Transform root, int range, bool show, bool isPlayer){

		// The range object is created once and reused, so every call moves the same instance under
		// the new root.
		if (rangePrefab == null) {
			rangePrefab = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/AwayMission/AMRange")); 
		}
		Color red = new Color (1, 0, 0, 0.1f);
		Color green = new Color (0, 1, 0, 0.1f);
		if (isPlayer) {
			rangePrefab.GetComponent<Renderer> ().material.SetColor ("_Color", green);
		} else {
			rangePrefab.GetComponent<Renderer> ().material.SetColor ("_Color", red);
		}
		rangePrefab.transform.SetParent (root, false);
		// The diameter is (2 * range + 1) * 16: range 2 gives 5 * 16 = 80.
		rangePrefab.transform.localScale = Vector3.one * (2 * range + 1) * 16; //formula for Range circle diameter
		rangePrefab.SetActive (show);
	}

	public void ShowRange(int longRange, bool isPlayer, PlayerStateMachine psm = null, EnemyStateMachine esm = null, PathNode pnode = null, bool isIO = false)
	{
	}
	

	// HEALTH
	// Maximum health points of all characters
	public static int MAX_HEALTH_POINTS = 100;
	
	// DAMAGE
	// Minimum hit points of a player entity
	public static int DAMAGE_PLAYER_BULLET = 50;
	
	// Minimum hit points of a enemy entity
	public static int DAMAGE_ENEMY_BULLET = 50;
	
	// AMPLIFIER ( for damage points calculation )
	// Damage amplifier multiplier value
	public static int DAMAGE_AMPLIFIER = 2;

	#endregion

}
