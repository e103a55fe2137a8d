/*
 * Drives one crew member or officer sprite in the ship view as a state machine: it registers the
 * character states, and each frame turns touch input into a tap-and-hold drag of a ghost copy,
 * which is dropped into a room on release and routed through AssignCharacterToRoom. Room
 * membership is shared state: the character keeps associatedRoom and associatedRoomParent, while
 * the parent room's assignedCharacters list and timer change when the character enters
 * (PlaceCrewInRoomAndStartTask) or leaves (ResetAssociatedRoomData), and the session save
 * singletons are updated along the way. Inside a room the character walks between hotspots through
 * the EMoveType cycle: MoveInRoom advances the cycle and Update restarts it when a hotspot timer
 * finishes. Sickbay healing and its resource and dilithium costs, rush-work speed-ups, and patrol
 * floor and path picking are handled here too.
 */
using Framework.StateMachine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SVPlayerStateMachine : MachineBehaviour
{
	public List<object> hotspots = new List<object>();
	public GameObject  	_crewRoomParent;
	public ShipView.TrainingType _trainingType;
    public PathFinder _pathFinder;
	public SVPlayerManager.PLAYER_TYPE _playerType;
	public bool _isActive;
    public bool _freePool;
    public bool _default;
    public bool _isSick;
    public int 	   animDir	= 1;
	public SickBed	allotedSickBed;
	public Animator anim_body;
	public Animator anim_head;
	public Const.CHARACTER_STATE playerState;

    GameObject sickOfficerIcon;

    /// <summary>
    /// True from the moment a ghost copy is created for dragging until Update sees the button
    /// released; while set, DragCharacter moves the ghost instead of raycasting.
    /// </summary>
    public bool _isDraggingGhost;

	/////////////////// officerDatastruct variables start /////////////////       
	public GameObject   associatedRoom;
    public GameObject associatedRoomParent;
    public bool isEngagedInStory = true;

    public string parentRoomRowCol = "0,0";
	public string currentRoomRowCol 	= "0,0";
	public string code;
	public string categoryCode;
	public string label;
	public string labelShort;
	public int    officerType 			= 0;
	public int    health 				= 0;
	public int    maxHealth 			= 0;
	public int    combatSkills 			= 0;
	public int    scienceSkills 		= 0;
	public int    diplomacySkills 		= 0;
	public int    engineeringSkills 	= 0;
	public int    basecombatSkills 		= 0;
	public int    basescienceSkills 	= 0;
	public int    basediplomacySkills 	= 0;
	public int    baseengineeringSkills = 0;
    public int    actionPoints 			= 0;
	public bool   isInSickBay;
 
	public bool   isHealing;
	
    public bool isUnderTraining = false;
	public int  range 					= 0;
	public int  unlockedLevel 			= 0;
	public int  phaserPoints 			= 0;
	public bool isUnlocked 				= false;
	public bool isPurchased 			= false;
	public Cost healingCost;

	public int finishHealTime;
	public int savedHealTime = 0;
	public int finishTrainTime = 0;
	public int trainingType;
    public bool isInFleet;
    public int reviveCost;

    /////////////////// officerDatastruct variables end /////////////////   

    public string gender = ""; 

	public string race = "";

	public string designation = "";

	public string generation = "";

	public string uniformcolor = "";

	public string jobAssigned = "";

	public string shipAssigned = "";

    public GameObject _canvas;

    public List<string> _speechBubbleInitTextList;

    public Timer _timer;

    public OfficerDataStruct officerDataStruct;

	/// <summary>
	/// Offset between the ghost's position and the pointer when the drag began, so the ghost keeps
	/// its grab point instead of snapping its pivot to the finger.
	/// </summary>
	private Vector2 touchOffset;
	/// <summary>
	/// Room whose placement indicator is lit during a drag; it is switched off before another room
	/// is lit, when the pointer leaves all rooms, or on drop, so at most one indicator from this
	/// character is on at a time.
	/// </summary>
	private RoomStateMachine rsmPrev;

	/// <summary>
	/// Accumulates scaled frame time while the pointer is held on this character;
	/// IsTapAndHoldTimerCompleted resets it to 0 when it fires, and it is also reset on release
	/// after a drag.
	/// </summary>
	float tapAndHoldTimer = 0.0f;
	bool tappedOnPlayer = false;
	RoomStateMachine targetRoomForCharacterDropping;

    /// <summary>
    /// Set when a healing request arrives during patrol; the request is deferred and sickbayRoom
    /// holds the room to heal in.
    /// </summary>
    public bool shouldStopPatrollingAndStartHealing = false;
    RoomStateMachine sickbayRoom;

    #region HotSpotRoomOfficer

	/** Destination room for officer */
	Vector2 m_v2RoomHotspotDestination;

	/** speed of officer */
	public float speed = 0.5f;

    /// <summary>
    /// Animation indices handed to playAnimation by playRandomAnimation; each entry must be a valid
    /// index into GlobalVariable.characterAnimations.
    /// </summary>
    int[] randomAnimationListToPlay = { 0,17 };
    
    /** officer room hotspots move index if hotspots count more than 1 in room. */
    private HotSpot m_CurrentTargetHotspot = null;
    /// <summary>
    /// Hotspot the character last settled at; Update frees it when moving on, and its order number
    /// is compared with the next target's to pick the facing direction.
    /// </summary>
    private HotSpot m_PreviousHotspot = null;

    /// <summary>
    /// Room-local walking cycle: ENTERED_ROOM picks a first hotspot, MOVE_BETWEEN_HOTSPOT_IN_ROOM
    /// walks there, STAY_IN_ROOM starts the hotspot timer, and ACTION_AT_HOTSPOT waits for Update
    /// to start the next walk. EUREKA, PATROL and IN_STORY pause the cycle.
    /// </summary>
    public int hotSpotIndex = 0;


    public bool isMoving = false;

	/**To freeze while rush work is going on */
	public bool _rushWorkStarted = false;

	/** Timer for staying at hotspot */
	Timer m_HotSpotTimer = null;

	/** Timer to hold Eureka animation for few seconds */
	public Timer m_EurekaTimer = null;

	/** Officer's current hot spot move to hotspot type in room if more than 1 hotspot available in rooms*/
	public enum EMoveType
	{
		/// <summary>
		/// Numbering starts at 1, so the following members are 2 through 7 in declaration order.
		/// </summary>
		ENTERED_ROOM = 1,
		MOVE_BETWEEN_HOTSPOT_IN_ROOM,
		STAY_IN_ROOM,
		ACTION_AT_HOTSPOT,
		EUREKA,
		PATROL,
		IN_STORY
	};

	/// <summary>
	/// Set through UpdateOfficerHotspotMoveType or directly; MoveInRoom reads it on every call to
	/// decide the next step of the cycle.
	/// </summary>
	public EMoveType currentMoveTypeState = EMoveType.ENTERED_ROOM;
	#endregion

	public GameObject roomObj;

	public List<PathNode> pathNode;
	public bool allowToPatrolling;
	public OfficerPatrolSteps patrolState;

	public OfficerLastStep lastStep;
	public int currentFloor;

	public Timer officerPatrolTime;

	public bool isNewOfficerToassign;

    public bool isWaitingTillTutorialComplete = false;

	/// <summary>
	/// Registers the ten character states; the machine starts in SVPlayerStateInit.
	/// </summary>
	public override void AddStates()
	{
		AddState<SVPlayerStateIdle>();
		AddState<SVPlayerStateWork>();
		AddState<SVPlayerStateHealing>();
		AddState<SVPlayerStateOnTheWay>();
		AddState<SVPlayerStateInit>();
        AddState<SVPlayerStateTraining>();
        AddState<SVPlayerStatePatrol>();
        AddState<SVPlayerStateBeamIn>();

        AddState<SVPlayerStateBeamOut>();
        AddState<SVPlayerStoryState>();
        SetInitialState<SVPlayerStateInit>();
	}

	/// <summary>
	/// Hides the sick icon and creates a fresh PathFinder at startup; the child named
	/// SickIconHolder must exist, since its gameObject is read without a null check.
	/// </summary>
	void Start()
	{
        base.Start ();

        _canvas = GameObject.Find("Canvas");
        sickOfficerIcon = transform.Find ("SickIconHolder").gameObject;
        sickOfficerIcon.SetActive (false);

        // A new PathFinder component is added here, replacing any value assigned to _pathFinder
        // before Start.
        _pathFinder = gameObject.AddComponent<PathFinder>( );
        _pathFinder.Init();

        _isDraggingGhost = false;
	}

	public void InitSpeechBubble()
	{
		SpeechBubbleInit();
	}

	/// <summary>
	/// Pointer position in world space through the main camera; the z component is dropped on
	/// conversion to Vector2.
	/// </summary>
	private  Vector2 CurrentTouchPosition
	{
		get
		{
			Vector2 inputPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			return inputPos;
		}
	}

	public void PlayDragAnimation()
	{
		this.playAnimation (33);
	}

    /// <summary>
    /// Starts a drag from a UI panel without tap-and-hold: the ghost is created at once, tinted
    /// white rather than green, and uses officerCode for its drag animation. It does nothing while
    /// another ghost is already being dragged.
    /// </summary>
    public void DragFromPanel(string officerCode = "o11")
	{
		var pos = CurrentTouchPosition;

		if (SVPlayerManager.Instance().draggedObject == null)
		{
			ShipViewDrag.Instance().isDrag = false;
			_isDraggingGhost = true;
			Hud.Instance().ShowRoomOptions(false);

			// The ghost is built from this character's own code; the parameter only picks its drag
			// animation.
			GameObject go = SVPlayerManager.Instance().CreatePlayerGhost(code, (_playerType == SVPlayerManager.PLAYER_TYPE.CREW), true);
			go.transform.localScale = this.transform.localScale;

			SVPlayerManager.Instance().draggedObject 										= go;
			SVPlayerManager.Instance().draggedObject.GetComponent<GhostPlayer>().PlayDragAnimation (officerCode); 
            SVPlayerManager.Instance ().draggedObject.GetComponent<GhostPlayer>().stateMachine = this;
            (Camera.main).GetComponent<MoveCameraWithObject>().SetMoveCameraWithDrag(SVPlayerManager.Instance().draggedObject, true, true);

			// Stored so DragCharacter can keep the ghost at the same offset from the pointer in
			// later frames.
			touchOffset = (Vector2)SVPlayerManager.Instance().draggedObject.transform.position - pos;

			// Every sprite of the ghost moves to the Foreground layer at order 500 so it draws
			// above the rooms it is dragged over.
			SpriteRenderer[] sprRenderers = SVPlayerManager.Instance().draggedObject.transform.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer spr in sprRenderers)
			{
				spr.sortingLayerName = "Foreground";
				spr.sortingOrder = 500;
				spr.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Called each frame while the button is held. It moves an existing ghost, or else raycasts
	/// under the pointer to light the room under an active ghost and to detect a long press on this
	/// character that should start a drag.
	/// </summary>
	public void DragCharacter()
	{
        // Dragging is blocked until the tutorial marks the ShipView scene finished; the entry is
        // cast to bool, so it must exist in tutorialFinishState when a tutorial object is present.
        if (MainDriver.Instance()._tutManager != null && MainDriver.Instance()._tutManager._tutorialGO != null)
        {
            TutorialStateMachine tM = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
            if (tM != null)
            {
                if (!((bool)tM.tutorialFinishState[Const.SCENE.ShipView.ToString()]))
                {
                    return;
                }
            }
        }

		var pos = CurrentTouchPosition;

		if (_isDraggingGhost)
		{
			if (SVPlayerManager.Instance().draggedObject != null)
			{
				SVPlayerManager.Instance().draggedObject.transform.position = pos + touchOffset;
			}
		}
		else
		{
			int layer = LayerMask.GetMask ("Player");
			int layer2 = LayerMask.GetMask ("Default");
			// A zero-length ray at the pointer acts as a point query over the Player and Default
			// layers.
			var hit1 = Physics2D.Raycast (pos, pos, 0, layer | layer2);

			RaycastHit2D hit = hit1;

			if (hit.transform != null)
			{
                // Room highlighting happens only while some ghost exists, whether it belongs to
                // this character or another one.
                if (SVPlayerManager.Instance().draggedObject != null)
                {
                    if ((hit.collider != null) && (hit.collider.gameObject.GetComponent<RoomStateMachine>() != null))
                    {
                        if (rsmPrev != null)
                        {
                            rsmPrev.EnableRoomPlaceIndicator(1, 1, false);

                            rsmPrev = null;
                        }

                        RoomStateMachine rsm = hit.collider.gameObject.GetComponent<RoomStateMachine>();

                        // The indicator is lit on the parent of a multi-tile room and sized to its
                        // full width and height, not on the tile hit.
                        rsm = ((ShipView.Instance().getParentRoom(rsm.gameObject))).GetComponent<RoomStateMachine>();
                        rsm.EnableRoomPlaceIndicator(rsm.multiRoomWidth, rsm.multiRoomHeight, true);

                        rsmPrev = rsm;
                    }
                    else
                    {
                        if (rsmPrev != null)
                        {
                            rsmPrev.EnableRoomPlaceIndicator(1, 1, false);

                            rsmPrev = null;
                        }
                    }
                }

				// The hit is matched by GameObject name, so another character with the same name
				// would count as this one.
				if (hit.transform.name == transform.name)
				{
					tappedOnPlayer = true;

					// The drag starts only after the hold time runs out and no ghost exists yet;
					// until then each held frame adds to tapAndHoldTimer.
					if (IsTapAndHoldTimerCompleted() && SVPlayerManager.Instance().draggedObject == null)
					{
						ShipViewDrag.Instance().isDrag = false;
						tappedOnPlayer = false;

						_isDraggingGhost = true;
						// Passing true disables both animators, freezing the real character in
						// place while its ghost is dragged.
						StopCharacter(_isDraggingGhost);
						Hud.Instance().ShowRoomOptions(false);

						GameObject go = SVPlayerManager.Instance().CreatePlayerGhost(this.code, (_playerType == SVPlayerManager.PLAYER_TYPE.CREW), true);
						go.transform.localScale = this.transform.localScale;

						SVPlayerManager.Instance().draggedObject = go;
						SVPlayerManager.Instance().draggedObject.GetComponent<GhostPlayer> ().PlayDragAnimation ("o11");
						SVPlayerManager.Instance().draggedObject.GetComponent<GhostPlayer>().stateMachine = this;
						(Camera.main).GetComponent<MoveCameraWithObject>().SetMoveCameraWithDrag(SVPlayerManager.Instance().draggedObject, this.gameObject, true, true);

						touchOffset = (Vector2)SVPlayerManager.Instance().draggedObject.transform.position - pos;

						// The long-press ghost is tinted green, which sets it apart from the white
						// ghost made by DragFromPanel.
						SpriteRenderer[] sprRenderers = SVPlayerManager.Instance().draggedObject.transform.GetComponentsInChildren<SpriteRenderer>();
						foreach (SpriteRenderer spr in sprRenderers)
						{
							spr.sortingLayerName = "Foreground";
							spr.sortingOrder = 500;
							spr.color = Color.green;
						}
					}
				}
			}
			else
			{
				if (rsmPrev != null)
				{
					rsmPrev.EnableRoomPlaceIndicator(1, 1, false);

					rsmPrev = null;
				}
			}
		}
	}

	/// <summary>
	/// Adds five times the frame time on each call and reports completion at 3, which is 0.6
	/// seconds of holding; at 60 frames per second each call adds about 0.083, so the 36th frame
	/// fires.
	/// </summary>
	bool IsTapAndHoldTimerCompleted()
	{
		bool isTapAndHoldTimerCompleted = false;

		tapAndHoldTimer += Time.deltaTime * 5;

		if (tapAndHoldTimer >= 3)
		{
			tapAndHoldTimer = 0.0f;

			isTapAndHoldTimerCompleted = true;
		}

		return isTapAndHoldTimerCompleted;
	}

	/// <summary>
	/// true disables both animators (freeze) and false re-enables them; the name of the parameter
	/// is the opposite of its effect.
	/// </summary>
	public void StopCharacter(bool enableAnim = false)
    {
		anim_body.enabled = !enableAnim;
		anim_head.enabled = !enableAnim;
	}

	/// <summary>
	/// Officers may only be dropped into a sickbay, a training room, the bridge, the conference
	/// room, or a room of any type that is in the Decay state.
	/// </summary>
	bool CanPlaceOfficerInRoom(RoomStateMachine rsm)
	{
		bool canPlaceOfficer = false;

		if (rsm.IsSickbayRoom() ||
			rsm.IsTrainingRoom() ||
			rsm.GetRoomType() == ShipView.RoomType.BridgeRoom ||
			rsm.GetRoomType() == ShipView.RoomType.ConferenceRoom ||
			rsm.GetRoomState() == ShipView.RoomState.Decay)
		{
			canPlaceOfficer = true;
		}

		return canPlaceOfficer;
	}

	/// <summary>
	/// Ends a drag: it clears the indicator, detaches the camera, destroys the ghost and restores
	/// the animators, then resolves the drop target under the pointer. Update clears
	/// _isDraggingGhost before calling, so StopCharacter here re-enables animation.
	/// </summary>
	void DropCharacter()
	{
		if (rsmPrev != null)
		{
			rsmPrev.EnableRoomPlaceIndicator(1, 1, false);

			rsmPrev = null;
		}

        (Camera.main).GetComponent<MoveCameraWithObject>().SetMoveCameraWithDrag(SVPlayerManager.Instance().draggedObject, null);
        Destroy(SVPlayerManager.Instance().draggedObject);
        SVPlayerManager.Instance().draggedObject = null;
		StopCharacter(_isDraggingGhost);

		// Only the Default layer is queried, so a drop is resolved against rooms and never against
		// other characters on the Player layer.
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, Mathf.Infinity, 1 << LayerMask.NameToLayer("Default"));
		if (hit)
		{
			GameObject go = hit.collider.gameObject;
			// Capacity of the target room: 1 for a single tile, width times height for a
			// multi-tile room, and 4 for a multi-tile sickbay.
			int sizelimitation = 1;

			if (go.GetComponent<RoomStateMachine >() != null)
			{
                RoomStateMachine igRsm = go.GetComponent<RoomStateMachine>();
                GameObject goo = ShipView.Instance().getParentRoom(go);

                RoomStateMachine rsm = goo.GetComponent<RoomStateMachine>();
				// Each rejection below returns after the popup, leaving the character where it
				// was.
				if (this._playerType == SVPlayerManager.PLAYER_TYPE.OFFICER && !CanPlaceOfficerInRoom(rsm))
				{
					Hud.Instance().ShowPopUpMsg("SV_OFFICER_ASSIGN_LIMITATION", 5f, Const.COLOR_ALERT);
					return;
				}


                if (_playerType == SVPlayerManager.PLAYER_TYPE.OFFICER && IsCurrentState<SVPlayerStoryState>())
                {
                    Hud.Instance().ShowPopUpMsg("Officer is buzy in Story", 5f, Const.COLOR_ALERT);
                    return;
                }


                RoomStateMachine oldRsm = associatedRoom.GetComponent<RoomStateMachine>(); ;

                // A crew member cannot be moved from one crew room to another.
                if (_playerType == SVPlayerManager.PLAYER_TYPE.CREW && rsm.roomType == ShipView.RoomType.CrewRoom && oldRsm.roomType == ShipView.RoomType.CrewRoom)
                {
                    Hud.Instance().ShowPopUpMsg("SV_CREW_ASSIGN_FAILURE", 5f, Const.COLOR_ALERT);
                    return;
                }

                targetRoomForCharacterDropping = rsm;
				
				if (rsm.roomplaceIndicator.activeInHierarchy)
				{
					rsm.EnableRoomPlaceIndicator(1, 1, false);
				}

				if (targetRoomForCharacterDropping.isMultipleRoom)
				{
					sizelimitation = targetRoomForCharacterDropping.multiRoomHeight * targetRoomForCharacterDropping.multiRoomWidth;
					if (targetRoomForCharacterDropping.IsSickbayRoom())
                    {
						sizelimitation = 4;
                }

				}
				
				// A full sickbay only shows the alert here; it does not return, and the capacity
				// test below then stops the assignment.
				if (targetRoomForCharacterDropping.IsSickbayRoom() && (targetRoomForCharacterDropping.assignedCharacters.Count >= sizelimitation))
				{
                    Hud.Instance().ShowPopUpMsg("SV_SICKBAY_ALERT", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
				}
				// Crew rooms ignore the capacity limit. Example: a 2x1 multi-tile room holding 2
				// characters gives limit 2, so 2 < 2 is false and the drop only zooms to the room.
				if (rsm.GetRoomType() == ShipView.RoomType.CrewRoom || (targetRoomForCharacterDropping.assignedCharacters.Count < sizelimitation))
				{
					if (associatedRoom != targetRoomForCharacterDropping.gameObject)
					{
						// The hit tile's own RoomStateMachine is passed, not the parent's;
						// AssignCharacterToRoom resolves the parent itself and can move on to a
						// free sibling tile.
						this.AssignCharacterToRoom(go.GetComponent<RoomStateMachine>(), ShipView.RoomState.Idle, true);
						return;
					}
				}

                // Reached when the target is full or is already the current room: the view zooms
                // to the room instead of assigning.
                GameObject gObject = ShipView.Instance().getParentRoom(go);
                ShipView.Instance()._uiManager.filledRoomClicked = gObject;
                ShipView.Instance().setTileToZoom(gObject);
			}
		}
	}

	/// <summary>
	/// Runs when the last character leaves a room and settles the room's work by state. Repair,
	/// Construction and Upgrade timers, and a probe room's timer while Assigned, are paused and
	/// their pause and finish times saved; Damaged is left as it is.
	/// </summary>
	private void CompleteTask(RoomStateMachine rsm)
	{
		switch (rsm.GetRoomState())
		{
		case ShipView.RoomState.Assigned:
			if (rsm.GetRoomType() == ShipView.RoomType.ProbeRoom)
			{
				if (rsm._timer != null)
				{
					rsm._timer.Pause();
					rsm.pauseTime = rsm._timer.getPausedTime();
					rsm.finishTime = rsm._timer.getFinishTime();
					
					SessionRoomSavedData.Instance().SaveRoomData(rsm);
				}
			}
			else if (rsm.GetRoomType() == ShipView.RoomType.CommandGenRoom ||
				rsm.GetRoomType() == ShipView.RoomType.ResearchGenRoom ||
				rsm.GetRoomType() == ShipView.RoomType.PowerGenRoom)
			{
				
				// A generator room whose resource is below its storage total is stopped and set
				// idle. When storage is full it is stopped only if its timer is still running,
				// which also shows a message; full storage with a finished timer leaves the room
				// as it is.
				if ( (rsm.GetRoomType() == ShipView.RoomType.CommandGenRoom && Hud.Instance()._CollectibleCommand < Hud.Instance()._commandTotal) ||
					(rsm.GetRoomType() == ShipView.RoomType.ResearchGenRoom && Hud.Instance()._CollectibleResearch < Hud.Instance()._researchTotal) ||
					(rsm.GetRoomType() == ShipView.RoomType.PowerGenRoom && Hud.Instance()._CollectiblePower < Hud.Instance()._powerTotal))
				{
					
					ShipView.Instance().StopGeneratingResource(rsm);
					rsm.advancedTime = 0;
					
					rsm.ChangeState<RoomStateIdle>();
				}
                else if (rsm._timer != null && !rsm._timer.isTimerCompleted)
                {
                    Hud.Instance().ShowPopUpMsg("PLACE_ROOM_DES", 3.0f, Color.red);

                    ShipView.Instance().StopGeneratingResource(rsm);

                    rsm.advancedTime = 0;

                    rsm.ChangeState<RoomStateIdle>();
                }
			}
			else
			{
				rsm.ChangeState<RoomStateIdle>();
			}
			break;
		case ShipView.RoomState.Damaged:

			break;
		case ShipView.RoomState.Repair:
			if (rsm._timer != null)
			{
				rsm._timer.Pause();
				rsm.pauseTime = rsm._timer.getPausedTime();
				rsm.finishTime = rsm._timer.getFinishTime();
				
				SessionRoomSavedData.Instance().SaveRoomData(rsm);
			}
			break;
		case ShipView.RoomState.Construction:
			if (rsm._timer != null)
			{
				rsm._timer.Pause();
				rsm.pauseTime = rsm._timer.getPausedTime();
				rsm.finishTime = rsm._timer.getFinishTime();
				
				SessionRoomSavedData.Instance().SaveRoomData(rsm);
			}
			break;
		case ShipView.RoomState.Upgrade:
			if (rsm._timer != null)
			{
				rsm._timer.Pause();
				rsm.pauseTime = rsm._timer.getPausedTime();
				rsm.finishTime = rsm._timer.getFinishTime();
				
				SessionRoomSavedData.Instance().SaveRoomData(rsm);
			}
			break;
		}
	}

	/// <summary>
	/// Detaches the character from its current room: the tile's working code is cleared, the
	/// character is removed from the parent's list, and either the work is settled through
	/// CompleteTask or the timer of the remaining workers is adjusted. The officer save record is
	/// updated even when there was no room.
	/// </summary>
	private void ResetAssociatedRoomData( )
	{
        if (associatedRoom != null)
        {
            RoomStateMachine old_RSM = associatedRoom.GetComponent<RoomStateMachine>();
            old_RSM.workingCrewCode = string.Empty;

            RoomStateMachine old_RSM_Parent = ShipView.Instance().getParentRoom(associatedRoom).GetComponent<RoomStateMachine>();
            old_RSM_Parent.assignedCharacters.Remove(this);
            // With no one left the room's task is wound down; otherwise the shared timer is
            // adjusted for the smaller team.
            if (old_RSM_Parent.assignedCharacters.Count <= 0)
            {
                CompleteTask(old_RSM_Parent);
            }
            else
            {				
                if (old_RSM_Parent.GetRoomState() != ShipView.RoomState.Decay)
				{					
					if (old_RSM_Parent._timer != null)
					{
						int noOfChars = old_RSM_Parent.assignedCharacters.Count;
						int timeRemaining = old_RSM_Parent._timer.getRemainingTime();
						
						// Count is taken after removal. Example: 120 remaining with 2 characters
						// left passes -60 to updateTimer.
						old_RSM_Parent._timer.updateTimer(-(timeRemaining / (noOfChars)));
					}
                }
                else
				{
					int timeRemaining = old_RSM_Parent._timer.getRemainingTime();
					// Decay rooms divide by one more than the count left. Example: 120 remaining
					// with 2 left gives 40, passed as -40.
					float tr = ((float)timeRemaining / (1 + old_RSM_Parent.assignedCharacters.Count));
					
					old_RSM_Parent._timer.updateTimer(-(int)tr);
				}
            }
        }

        // Saving to local file session
        SessionOfficerSavedData.Instance().UpdateOfficerData(this);
	}

	/// <summary>
	/// Moves the character onto a room tile and joins the parent room's team, after first leaving
	/// the previous room. Order matters: ResetAssociatedRoomData must run while associatedRoom
	/// still points at the old room, before UpdateAssociatedRoom replaces it.
	/// </summary>
	private void PlaceCrewInRoomAndStartTask(GameObject room)
	{
        ResetAssociatedRoomData();
            
        RoomStateMachine rsm = room.GetComponent<RoomStateMachine>();
        GameObject _parentRoom = ShipView.Instance().getParentRoom(room);
        RoomStateMachine _parentRoomRSM = _parentRoom.GetComponent<RoomStateMachine>();
        
        transform.position = room.transform.position + Const.SV_PLAYER_OFFSET;
        
        // Clearing the solved path stops any route that was in progress, since the character is
        // teleported onto the tile.
        this._pathFinder.solvedPath.Clear();
        // Also restarts the hotspot cycle in the new room through ENTERED_ROOM.
        UpdateAssociatedRoom(room);

        rsm.workingCrewCode = this.code;
        if (!_parentRoomRSM.assignedCharacters.Contains(this))
        {
            _parentRoomRSM.assignedCharacters.Add(this);
            // The saved key is the room code and room ID joined by an underscore, and the value is
            // the character code and image index joined by a comma; it is written only the first
            // time the character joins.
            SessionRoomSavedData.Instance().UpdateAssignedCharacterData(rsm.code + "_" + rsm.roomID, code + "," + rsm.imageIndex, true);
        }

        if (_parentRoomRSM.GetRoomState() != ShipView.RoomState.Decay)
		{					
			// A lone worker leaves the timer as it is. From the second worker on, the timer is
			// adjusted by remaining divided by the new count, for example 120 remaining and 2
			// workers pass 60; the mirror of the negative adjustment in ResetAssociatedRoomData.
			if (_parentRoomRSM.assignedCharacters.Count > 1 && _parentRoomRSM._timer != null)
			{
                // Sickbay timers are never adjusted for additional occupants.
                if (_parentRoomRSM.IsSickbayRoom()) return;
				int timeRemaining = _parentRoomRSM._timer.getRemainingTime();
				
				_parentRoomRSM._timer.updateTimer(timeRemaining / (_parentRoomRSM.assignedCharacters.Count));
			}
        }
        else
		{
			int timeRemaining = _parentRoomRSM._timer.getRemainingTime();
			// Decay rooms use remaining divided by one plus the count, the same form as on leaving
			// but with a positive sign.
			float tr = ((float)timeRemaining / (1 + _parentRoomRSM.assignedCharacters.Count));
			
			_parentRoomRSM._timer.updateTimer((int)tr);
		}

	}

	/// <summary>
	/// Outside the sickbay the icon shows exactly when health is below maximum; inside the sickbay
	/// it is always hidden. The argument does not affect the result.
	/// </summary>
	public void EnableOrDisableSickIcon(bool enable){
		if (!isInSickBay) {
			if (sickOfficerIcon != null) {
				sickOfficerIcon.SetActive (health < maxHealth ? true : false);
			}
		} else {
			sickOfficerIcon.SetActive (false);
		}
	}

	public void UpdatePlayerHealthBar(float progressBarLength){
		allotedSickBed.UpdateOfficerHealthbar (progressBarLength, this);
	}

	/// <summary>
	/// Full healing cost keyed by resource name, read from officerDataStruct; StartHealingOfficer
	/// scales it down by remaining health.
	/// </summary>
	public Dictionary<string, int> GetPlayerHealingCost()
	{
		Dictionary<string, int> costData = new Dictionary<string, int>();
		costData.Add("Command", officerDataStruct.healingCost.command);
		costData.Add("Research", officerDataStruct.healingCost.research);
		costData.Add("Power", officerDataStruct.healingCost.power);
		return costData;
	}

	/// <summary>
	/// Dilithium to finish healing now: the time left until finishHealTime divided by 60 with
	/// integer division, with a floor of 1. Example: 150 left gives 2, and 59 left, or no timer,
	/// gives 1.
	/// </summary>
	public int GetPlayerHealingSpeedUpCost()
	{
		int dilithiumCost = 1;
		if (_timer != null)
		{
			if ((finishHealTime - _timer.getCurrentTime()) / 60 >= 1)
			{
				dilithiumCost = ((finishHealTime - _timer.getCurrentTime()) / 60);
			}
		}

		return dilithiumCost;
	}
    
    /// <summary>
    /// Replays the healing request deferred during patrol, using the room saved in sickbayRoom.
    /// </summary>
    public void StartHealingOfficerOnPatrollingStopped()
    {
        StartHealingOfficer(sickbayRoom);
    }

    /// <summary>
    /// Admits a wounded officer to the sickbay, charging a cost that scales with missing health, or
    /// reports that no healing is needed or that healing is already under way. In every branch
    /// except the patrol deferral it then saves the officer and removes it from the flagship and
    /// from mission assignment.
    /// </summary>
    public void StartHealingOfficer(RoomStateMachine rsm)
	{	
        // While patrolling, the patrol timer is destroyed and the request is only recorded;
        // officerPatrolTime must be non-null here.
        if (IsCurrentState<SVPlayerStatePatrol>())
        {
            officerPatrolTime.Destroy();
            officerPatrolTime = null;

            sickbayRoom = rsm;
            shouldStopPatrollingAndStartHealing = true;

            return;
        }

        if (this.health < this.maxHealth && !isInSickBay)
		{
			int commandHealingCost = GetPlayerHealingCost()["Command"];
			int researchHealingCost = GetPlayerHealingCost()["Research"];
			int powerHealingCost = GetPlayerHealingCost()["Power"];

			// Health is cast to float before dividing, so the charged cost scales with missing
			// health.
			float healthPercentage = (float)health / maxHealth;

			// Example: cost 200 at 30 of 100 health gives 200 - (int)60 = 140; at full health the
			// charge would be 0.
			int tempCommandHealingCost = commandHealingCost - (int)((float)commandHealingCost * healthPercentage);
			int tempResearchHealingCost = researchHealingCost - (int)((float)researchHealingCost * healthPercentage);
			int tempPowerHealingCost = powerHealingCost - (int)((float)powerHealingCost * healthPercentage);

			Hud.Instance().UpdateResources(tempCommandHealingCost, tempResearchHealingCost, tempPowerHealingCost, 0, true, false, false, true, true);
			// Closes the healing confirmation popup that leads here.
			PopUp.Instance().Destroy(0, null);

			// Both flags are set before updateCharacter so the rest of the game sees the officer
			// as healing from now on.
			isInSickBay = true;
			isHealing = true;

			SVPlayerManager.Instance().updateCharacter(this, rsm, true);

			jobAssigned 	= rsm.label;
			shipAssigned 	= "";

			Dictionary<string, object> data;

			#region ST Analytic
			data = new Dictionary<string, object>()
			{
				{"Current_level", Hud.Instance()._currentLevel},
				{"Officer_name", label},
				{"Command", tempCommandHealingCost},
				{"Research", tempResearchHealingCost},
				{"Power", tempPowerHealingCost}
			};
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.OFFICER_HEAL, data);
			#endregion

			// The same amounts as charged, logged as negative values in the economy event.
			STGameManager.Instance().TriggerEconamyTransactionEvents("Officer_Heal", "Heal sick officer", 0, -tempCommandHealingCost, -tempResearchHealingCost, -tempPowerHealingCost, null, label);
		}
		else if (health >= maxHealth)
		{
			Hud.Instance().ShowPopUpMsg("SV_SICKBAY_OFFICER_HEALED", 3.0f, Const.COLOR_NORMAL);
		}
		else if (isInSickBay)
		{
			Hud.Instance().ShowPopUpMsg("SV_SICKBAY_HEALING", 3.0f, Const.COLOR_NORMAL);
		}
		
		SessionOfficerSavedData.Instance().UpdateOfficerData(this);

		// The officer is removed from these assignments whether or not healing actually began.
		SessionCommon.Instance().RemoveOfficerFromFlagShip(this.code);
		SessionCommon.Instance().UpdateAMAssignedOfficer(code, MISSION_OFFICER.REMOVE);
	}

	/// <summary>
	/// Finishes healing at once by moving finishHealTime to one before the current time, so it
	/// counts as due, then asking the healing manager to complete this officer's timer.
	/// </summary>
	public void SpeedUpHealingOfficer()
	{
        if (this._timer != null)
        {
            finishHealTime = this._timer.getCurrentTime() - 1;
        }
		OfficerHealingManager.Instance().FinishOfficerTimer(code);

		PopUp.Instance().Destroy(0, null);
	}

	/// <summary>
	/// Restores the right state after spawning, from the parent of the saved room: officers in a
	/// training room resume training and crew there work, sickbay officers resume healing, other
	/// rooms mean work. A sickbay occupant that is not healing keeps its current state.
	/// </summary>
	public void ChangeStateWhileSpawning()
	{
		RoomStateMachine old_RSM = associatedRoom.GetComponent<RoomStateMachine>();
		RoomStateMachine old_RSM_Parent = ShipView.Instance().getParentRoom(associatedRoom).GetComponent<RoomStateMachine>();
		
		if (old_RSM_Parent.IsTrainingRoom())
		{
            if (this._playerType == SVPlayerManager.PLAYER_TYPE.OFFICER)
            {
                this.ChangeState<SVPlayerStateTraining>();
            }
            else
            {
                this.ChangeState<SVPlayerStateWork>();
            }
		}
		else if (old_RSM_Parent.IsSickbayRoom())
		{
            if (this.isInSickBay == true && this.isHealing == true)
			{
				// The healing state needs the manager's timer for this officer, so the switch
				// waits until that timer exists.
				StartCoroutine(PutOfficerInToSickBayAfterSomeDelay());
			}
		}
		else
		{
			this.ChangeState<SVPlayerStateWork>();
		}
	}

	/// <summary>
	/// Polls once per frame until OfficerHealingManager has a timer for this code; if it never
	/// appears the coroutine keeps running.
	/// </summary>
	IEnumerator PutOfficerInToSickBayAfterSomeDelay()
	{
		while (OfficerHealingManager.Instance().GetTimer(this.code) == null)
		{
			yield return null;
		}

		this.ChangeState<SVPlayerStateHealing>();
	}
	/// <summary>
	/// Per-frame driver, active only in the ship view. It ends the Eureka pause, handles tap, drag
	/// and release input, and moves the character between hotspots once its stay timer has
	/// finished.
	/// </summary>
	void Update()
	{
        if (!MainDriver.Instance().IsInShipView())
        {
            return;
        }
        base.Update ();
		// When the Eureka timer ends, the character returns to animation 0 and is put back into
		// walking toward the hotspot set as destination before the pause.
		if (currentMoveTypeState == EMoveType.EUREKA)
		{
			if (m_EurekaTimer != null)
			{
				if(m_EurekaTimer.isTimerCompleted)
				{
					playAnimation(0);
					m_EurekaTimer.Destroy();
					currentMoveTypeState = EMoveType.MOVE_BETWEEN_HOTSPOT_IN_ROOM;
				}
			}
		}

        // Input is ignored while a room is being moved or while a room or crew image is dragged
        // from the store or HUD.
        if (!ShipView.Instance().roomIsMoving)
        {

            if (RoomStore.Instance._currentDragableRoom == null && HUDCrewDragManager.Instance()._currentDraggableCrewImage == null)
            {
                if (_playerType == SVPlayerManager.PLAYER_TYPE.CREW || _playerType == SVPlayerManager.PLAYER_TYPE.OFFICER)
                {
                    if (MainDriver.Instance().IsInShipView())
                    {
                        // Characters that are training or healing cannot be tapped or dragged.
                        if (Input.GetMouseButton(0) && !isUnderTraining && !isHealing && STGameManager.Instance().CanAllowTouch())
                        {
                            RoomStateMachine parentRoomRSM = associatedRoomParent.GetComponent<RoomStateMachine>();
                            // Touches are ignored while the parent room is in its rush wait
                            // period; the return also skips the hotspot logic later in this frame.
                            if (parentRoomRSM._rushWaitPeriod)
                            {
                                return;
                            }
                            // A tap on an officer opens a speech bubble only if none is open
                            // anywhere, the camera is not fully zoomed out, and the room options
                            // panel is closed.
                            if (!SVPlayerManager.Instance().isSpeechBubbleOn && _playerType == SVPlayerManager.PLAYER_TYPE.OFFICER && Camera.main.orthographicSize < Zoom.MAX_ORTHO && !Hud.Instance().go_RoomOptionsPanel.activeSelf)
                            {
                                int layer = LayerMask.GetMask("Player");
                                int layer2 = LayerMask.GetMask("Default");
                                var hit1 = Physics2D.Raycast(CurrentTouchPosition, CurrentTouchPosition, 0, layer);

                                RaycastHit2D hit = hit1;
                                if (hit.transform != null)
                                {
                                    if (hit.transform.name == transform.name)
                                    {
                                        SVPlayerManager.Instance().isSpeechBubbleOn = true;
                                        // Only one bubble exists at a time because the manager
                                        // flag is shared by every character; it is parented to
                                        // this character so it follows it.
                                        SVPlayerManager.Instance().speechBubble = GameObject.Instantiate(SVPlayerManager.Instance().speechBubbleGo, transform, false);
                                        SVPlayerManager.Instance().speechBubble.transform.localScale = new Vector3(0.7f, 0.35f, 1);
                                        SVPlayerManager.Instance().speechBubble.transform.localPosition = new Vector3(0.1f, 0.3f, 0);

                                        if (_speechBubbleInitTextList != null)
                                        {
                                            SVPlayerManager.Instance().speechBubble.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GetSpeechBubbleText();
                                        }
                                        StartCoroutine(DestroySpeechBubble(SVPlayerManager.Instance().speechBubble));
                                    }
                                }
                            }
                            // Runs every held frame, after the bubble check, so a long press can
                            // still become a drag.
                            DragCharacter();
                        }
                        else if (_isDraggingGhost && Input.GetMouseButtonUp(0))
                        {
                            // Cleared before DropCharacter so its StopCharacter call re-enables
                            // the animators.
                            _isDraggingGhost = false;
                            tapAndHoldTimer = 0.0f;
                            DropCharacter();
                        }
                    }
                }
            }
        }
		
		if (Input.GetMouseButtonUp(0))
		{
			// Released anywhere, so a later press must start the hold over again.
			tappedOnPlayer = false;
		}

		/** On Timer Complete get free Hot spot move officer to it
		 *  make current hot spot free for later use */
		if (currentMoveTypeState != EMoveType.IN_STORY && currentMoveTypeState != EMoveType.PATROL && currentMoveTypeState != EMoveType.EUREKA
			&& m_HotSpotTimer != null && m_HotSpotTimer.isTimerCompleted)
		{
			// The timer is destroyed and cleared first so this block runs once per completed stay.
			m_HotSpotTimer.Destroy();
			m_HotSpotTimer = null;

			try 
			{
				// A random hotspot other than the current one is chosen; the previous one is freed
				// and the new one reserved before walking starts.
				m_CurrentTargetHotspot = GetFreeHotSpot();

				// Any exception in this block, such as a null hotspot, is caught and ignored;
				// since the timer is already cleared, the character then stays where it is until
				// its move type is changed elsewhere.
				m_PreviousHotspot._isOccupied = false;
				m_CurrentTargetHotspot._isOccupied = true;
				currentMoveTypeState = EMoveType.MOVE_BETWEEN_HOTSPOT_IN_ROOM;
				m_v2RoomHotspotDestination = getHotSpotToTilePosition(m_CurrentTargetHotspot);

                int previousHotSpotOrder = m_PreviousHotspot._iOrderNumber;
                int currentHotSpotOrder = m_CurrentTargetHotspot._iOrderNumber;

                bool flipDirection = true;

                // Moving to a hotspot with a lower order number flips the sprites and a higher one
                // unflips them; an equal number also unflips.
                if (previousHotSpotOrder > currentHotSpotOrder)
                {
                    flipDirection = true;
                }
                else
                {
                    flipDirection = false;
                }

                playerFlip(flipDirection);

                MoveInRoom();
			}
			catch (System.Exception) 
			{
			}
		}
		else if (currentMoveTypeState == EMoveType.MOVE_BETWEEN_HOTSPOT_IN_ROOM)
		{
			// Advances the walk one step per frame while the character is between hotspots.
			MoveInRoom();
		}
	}

	/// <summary>
	/// Clears the shared bubble through the manager after three seconds; the argument is not used
	/// to find it.
	/// </summary>
	IEnumerator DestroySpeechBubble(GameObject speechBubble)
	{
		yield return new WaitForSeconds(3f);
		SVPlayerManager.Instance().isSpeechBubbleOn = false;
		SVPlayerManager.Instance().DestorySVSpeechBubble();
	}


	void SpeechBubbleInit()
	{
		// Only the string entries of strSBInit are kept.
		_speechBubbleInitTextList = officerDataStruct.strSBInit.OfType<string>().ToList();
	}

	/// <summary>
	/// Random line from the list; Random.Range excludes the upper bound, and the list must hold at
	/// least one entry.
	/// </summary>
	string GetSpeechBubbleText()
	{
		string speechBubbleText = _speechBubbleInitTextList[UnityEngine.Random.Range(0, (_speechBubbleInitTextList.Count))].ToString();
		return speechBubbleText;
	}		

    /// <summary>
    /// Player-facing speed-up for officers in the sickbay: it checks dilithium, charges it and
    /// finishes the healing timer. When dilithium is short the popup is given this method as its
    /// retry callback.
    /// </summary>
    public void SpeedUpHealing()
    {
        if (_playerType == SVPlayerManager.PLAYER_TYPE.OFFICER && isInSickBay)
        {
            int dilCost = GetPlayerHealingSpeedUpCost();

            if (Hud.Instance()._CollectibleDilithium < dilCost)
            {
                Hud.Instance().ShowInsufficientResourcePopup(0, 0, 0, dilCost, this.SpeedUpHealing);
                return;
            }

            // Nothing is charged for an officer already at full health.
            if (health < maxHealth)
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
                Hud.Instance().UpdateResources(0, 0, 0, dilCost, true, false, false, true, true);

                SpeedUpHealingOfficer();
            }
        }
    }

	/// <summary>
	/// true mirrors the body and head sprites, false restores them.
	/// </summary>
	public void playerFlip(bool flipX){
        if (flipX)
        {
            animDir = -1;
            anim_body.gameObject.GetComponent<SpriteRenderer>().flipX = true;
            anim_head.gameObject.GetComponent<SpriteRenderer>().flipX = true;
        }
        else
        {
            animDir = -1;
            anim_head.gameObject.GetComponent<SpriteRenderer>().flipX = false;
            anim_body.gameObject.GetComponent<SpriteRenderer>().flipX = false;
        }
    }

    public void setSpriteLayer(string layerName)
    {
        anim_body.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = layerName;
        anim_head.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = layerName;
    }

	/// <summary>
	/// Plays the same clip on body and head as "Body_" or "Head_" plus the name at this index of
	/// characterAnimations; the index must be in range.
	/// </summary>
	public void playAnimation(int animationID){
		anim_body.Play ("Body_" + GlobalVariable.Instance.characterAnimations [animationID]);
		anim_head.Play ("Head_" + GlobalVariable.Instance.characterAnimations [animationID]);
		// For index 3, non-crew characters whose uniformcolor contains Red or Yellow also get
		// BeamOutBodyAnimation, run as a coroutine on MainDriver.
		if( 3 == animationID )
		{
            if (_playerType == SVPlayerManager.PLAYER_TYPE.CREW) return;
			if( uniformcolor.Contains("Red")|| uniformcolor.Contains("Yellow"))
			{
			MainDriver.Instance().StartCoroutine( 
					                              MainDriver.Instance().BeamOutBodyAnimation( anim_body.GetComponent<SpriteRenderer>(), 
					                                                                          anim_head.GetComponent<SpriteRenderer> () )); 
			}
		}
	}
	/// <summary>
	/// Plays "Body_" and "Head_" plus the given name; both animators must have those states.
	/// </summary>
	public void playAnimation(string animName){
		anim_body.Play ("Body_" + animName);
		anim_head.Play ("Head_" + animName);
	}
	// Set Sprite Alpha for officers body to fully visible
	public void SetBodyOpacityToFull(){
		anim_body.GetComponent<SpriteRenderer> ().material.SetColor ("_Color",new Color (1f, 1f, 1f, 1f));
	}

	/// <summary>
	/// Freezes the head on its idle pose by setting its speed to 0; it stays frozen until something
	/// sets anim_head.speed again, as SetRushWork and ResetRushWork do.
	/// </summary>
	public void playAnimationInSickBay(){
		anim_head.Play ("Head_Idle");
		anim_head.speed = 0;
		anim_body.Play ("Body_BedSickMoan");
	}

	/// <summary>
	/// Sets the free flag and, unless told not to, moves the HUD free-crew count by +1 or -1. The
	/// count moves on every call, even when the flag does not change, so callers must call this
	/// only on real transitions.
	/// </summary>
	public void UpdateAvailableStatus(bool isFree, bool increaseFreeCount = true)
	{
		this._freePool = isFree;
		
		if (increaseFreeCount)
		{
			if (_freePool)
			{
				Hud.Instance().UpdateFreeCrewCount(1);
			}
			else
			{
				Hud.Instance().UpdateFreeCrewCount(-1);
			}
		}
	}

	public bool IsFree()
	{
		return _freePool;
	}

	/// <summary>
	/// Records the room and looks up its parent through the friend ship view or the ship view, then
	/// restarts the hotspot cycle in that room.
	/// </summary>
	public void UpdateAssociatedRoom(GameObject room, bool isFrienshipView = false)
	{
		associatedRoom = room;

		if (isFrienshipView) {
			associatedRoomParent = FriendShipView.Instance().getParentRoom(associatedRoom);
		} else {
            associatedRoomParent = ShipView.Instance().getParentRoom(associatedRoom);
		}

		UpdateOfficerHotspotMoveType(EMoveType.ENTERED_ROOM);
	}

	/// <summary>
	/// Picks a random entry of randomAnimationListToPlay with equal chance.
	/// </summary>
	public void playRandomAnimation()
	{
		int randomAnimID = UnityEngine.Random.Range(0, randomAnimationListToPlay.Length);
		playAnimation(randomAnimationListToPlay[randomAnimID]);
	}

	/// <summary>
	/// Speeds up work by a factor, default 2: animators run at that factor and walking speed
	/// becomes 0.5 times it, so 1.0 for the default.
	/// </summary>
	public void SetRushWork(int speedFactor = 2)
	{
		if (m_HotSpotTimer != null)
		{
			// Forcing the current stay to end makes Update send the character to the next hotspot
			// on the next frame.
			m_HotSpotTimer.isTimerCompleted = true;
		}

		_rushWorkStarted = true;
	    anim_body.speed = speedFactor;
		anim_head.speed = speedFactor;
		speed = 0.5f * speedFactor;
    }

	/// <summary>
	/// Restores normal animator and walking speed and plays the Eureka clip.
	/// </summary>
	public void ResetRushWork()
	{
		_rushWorkStarted = false;
		anim_body.speed = 1f;
		anim_head.speed = 1f;
		speed = 0.5f;
		playAnimation("Eureka");
	}
	/// <summary>
	/// One step of the in-room hotspot cycle, chosen by currentMoveTypeState; some branches change
	/// the state and call themselves once to act on it at once.
	/// </summary>
	void MoveInRoom()
	{
		if (associatedRoom == null)
		{
			return;
		}

        if (MainDriver.Instance().IsInShipView())
        {
            var rsm = associatedRoom.GetComponent<RoomStateMachine>();
            // Characters in a static sickbay room do not walk between hotspots.
            if (rsm._isRoomStatic && rsm.IsSickbayRoom())
            {
                return;
            }
        }

        if (MainDriver.Instance().IsInFriendShipView())
        {
            var fsm = associatedRoom.GetComponent<FriendRoomStateMachine>();
            if (fsm._isRoomStatic && fsm.roomType == FriendShipView.RoomType.SickBayRoom)
            {
                return;
            }
        }

		switch (currentMoveTypeState)
		{
			case EMoveType.ENTERED_ROOM:
			{
				// The ship view room component is checked first; otherwise the friend ship view
				// component is assumed on the parent.
				if (associatedRoom.GetComponent<RoomStateMachine>() != null)
				{
					RoomStateMachine rsmHotspotOfficer = associatedRoomParent.GetComponent<RoomStateMachine>();
					
					
					if (rsmHotspotOfficer.GetHotspots() != null && rsmHotspotOfficer.GetHotspots().Count > 0)
					{
						// The first hotspot is random, and it is both the previous and the current
						// target so that Update has a hotspot to free later.
						int indexOfficer = UnityEngine.Random.Range(0, rsmHotspotOfficer.GetHotspots().Count);
                        m_PreviousHotspot = m_CurrentTargetHotspot = rsmHotspotOfficer.GetHotspots()[indexOfficer];
						m_v2RoomHotspotDestination = getHotSpotToTilePosition(m_CurrentTargetHotspot);

						currentMoveTypeState = EMoveType.MOVE_BETWEEN_HOTSPOT_IN_ROOM;
						
						// With a single hotspot the walk is skipped and the character settles at
						// once; the next time its stay ends, GetRandomHotspot hands back the same
						// hotspot.
						if (rsmHotspotOfficer.GetHotspots().Count == 1)
						{
							currentMoveTypeState = EMoveType.STAY_IN_ROOM;
						}
						// The recursive call takes the walk or settle step in the same frame.
						MoveInRoom();
					}	
				}
                else
                {
                    FriendRoomStateMachine rsmHotspotOfficer = associatedRoomParent.GetComponent<FriendRoomStateMachine>();
                    
                    
                    if (rsmHotspotOfficer.GetHotspots() != null && rsmHotspotOfficer.GetHotspots().Count > 0)
                    {
						int indexOfficer = UnityEngine.Random.Range(0, rsmHotspotOfficer.GetHotspots().Count);
                        m_PreviousHotspot = m_CurrentTargetHotspot = rsmHotspotOfficer.GetHotspots()[indexOfficer];
						m_v2RoomHotspotDestination = getHotSpotToTilePosition(m_CurrentTargetHotspot);
						
						currentMoveTypeState = EMoveType.MOVE_BETWEEN_HOTSPOT_IN_ROOM;
						
						if (rsmHotspotOfficer.GetHotspots().Count == 1)
						{
							currentMoveTypeState = EMoveType.STAY_IN_ROOM;
						}
						MoveInRoom();
                    }
                }
                break;
			}
			case EMoveType.MOVE_BETWEEN_HOTSPOT_IN_ROOM:
			{
				// Animation index 1 plays on every walking step.
				playAnimation(1);
				Vector2 nextPosition = new Vector2(transform.position.x, transform.position.y);

				// The step length is speed times frame time, so at speed 0.5 the character covers
				// 0.5 world units per second.
				nextPosition = Vector2.MoveTowards(transform.position, m_v2RoomHotspotDestination, speed * Time.deltaTime);
				
				/** Fix the height of officer to room position */
				if(nextPosition.y != m_v2RoomHotspotDestination.y)
				{
					// Snapping y to the target makes the walk purely horizontal.
					nextPosition.y = m_v2RoomHotspotDestination.y;
				}

                transform.position = new Vector3(nextPosition.x, nextPosition.y, transform.position.z);

				// Within 0.001 of the target counts as arrived, and the settle step runs in the
				// same frame.
				if ((m_v2RoomHotspotDestination - (Vector2)transform.position).magnitude <= 0.001f)
				{
					currentMoveTypeState = EMoveType.STAY_IN_ROOM;
					MoveInRoom();
				}
				break;
			}
			case EMoveType.STAY_IN_ROOM:
			{
				playAnimation(m_CurrentTargetHotspot._strAnimName);
				// During rush work an idle hotspot waits 0 and an activityfrombehind hotspot waits
				// 1; otherwise the hotspot's own _iTime sets the stay.
				if (_rushWorkStarted && m_CurrentTargetHotspot._strAnimName.ToLower().Equals("idle"))
				{
					m_HotSpotTimer = new Timer(0, 111, 0, 0);	
				}
				else if (_rushWorkStarted && m_CurrentTargetHotspot._strAnimName.ToLower().Contains("activityfrombehind")) {
					m_HotSpotTimer = new Timer(1, 111, 0, 0);
				}
				else
				{
					m_HotSpotTimer = new Timer(m_CurrentTargetHotspot._iTime, 111, 0, 0);
				}

				// The hotspot is reserved and made the previous one, so the next pick in Update
				// frees it and avoids picking it again.
				m_CurrentTargetHotspot._isOccupied = true;
				m_PreviousHotspot = m_CurrentTargetHotspot;
				
				// From here only Update moves the cycle on, when m_HotSpotTimer completes.
				currentMoveTypeState = EMoveType.ACTION_AT_HOTSPOT;
				break;
			}
			case EMoveType.ACTION_AT_HOTSPOT:
				break;
			case EMoveType.PATROL:
				break;
			case EMoveType.IN_STORY:
				break;
		}
	}

	/// <summary>
	/// Sets the cycle state and acts on it immediately; with the default it restarts the cycle in
	/// the current room.
	/// </summary>
	public void UpdateOfficerHotspotMoveType(EMoveType moveType = EMoveType.ENTERED_ROOM)
	{
		currentMoveTypeState = moveType;
		MoveInRoom();
	}

	/// <summary>
	/// Asks the parent room of the current view for a hotspot different from the current one; null
	/// when neither view is active.
	/// </summary>
	private HotSpot GetFreeHotSpot()
	{
		if (MainDriver.Instance().IsInShipView())
		{
			var rsm = associatedRoomParent.GetComponent<RoomStateMachine>();

			return GetRandomHotspot(rsm.GetHotspots());
		}
		
		if(MainDriver.Instance().IsInFriendShipView())
		{
            var fsm = associatedRoomParent.GetComponent<FriendRoomStateMachine>();

			return GetRandomHotspot(fsm.GetHotspots());
		}

		return null;
	}

	/// <summary>
	/// A single hotspot is returned as it is; otherwise random draws repeat until one has an order
	/// number different from the current target's. m_CurrentTargetHotspot must be set when there is
	/// more than one.
	/// </summary>
	private HotSpot GetRandomHotspot(List<HotSpot> hotspots)
	{
		if (hotspots != null)
		{
			if (hotspots.Count == 1)
			{
				return hotspots[0];
			}
			while (true)
			{
				if (hotspots == null || hotspots.Count == 0)
				{
					return null;
				}

				int randIdx = UnityEngine.Random.Range(0, hotspots.Count);
				
				if (hotspots[randIdx]._iOrderNumber != m_CurrentTargetHotspot._iOrderNumber)
				{
					return hotspots[randIdx];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Converts a hotspot's room-local position to world space: start at the parent room's corner
	/// (its position minus half a tile in x and y), then add the hotspot position divided by 1.38
	/// in x and 1.3 in y. Example: a hotspot at (1.38, 2.6) lands 1 right and 2 up from that
	/// corner, at z -5.
	/// </summary>
	public Vector3 getHotSpotToTilePosition(HotSpot _hotSpot)
	{
		HotSpot hotspot = _hotSpot;

		Vector3 bottomPosition = associatedRoomParent.transform.position;
		bottomPosition.x -= Const.TILE_WIDTH / 2;
		bottomPosition.y -= Const.TILE_HEIGHT/2;


		bottomPosition.z = -3;
		
		Vector3 tilePosition = bottomPosition;
		tilePosition.x += hotspot._prtV3Position.x/(1.38f);
		tilePosition.y += hotspot._prtV3Position.y/(1.3f);
		tilePosition.z = -5;

		return tilePosition;
	}

	/// <summary>
	/// Refreshes the destination only while walking, from the hotspot's stored position.
	/// </summary>
	public void UpdateHotspotPosition()
	{
		if (currentMoveTypeState == EMoveType.MOVE_BETWEEN_HOTSPOT_IN_ROOM)
		{
            m_v2RoomHotspotDestination = m_CurrentTargetHotspot._prtV3Position;
		}
	}

	/// <summary>
	/// Puts a character back into the given crew room: it moves there, is marked free (raising the
	/// HUD free count), goes idle and joins the room's list once.
	/// </summary>
	public void ReAssignCharacter(GameObject crewparent)
	{
		transform.position = crewparent.transform.position + Const.SV_PLAYER_OFFSET;
		UpdateAvailableStatus(true);
		SVPlayerManager.Instance().MovePlayerDirectlyToRoom(crewparent.GetComponent<RoomStateMachine>(), this.code, false, false);

		this.ChangeState<SVPlayerStateIdle>();
		UpdateAssociatedRoom(crewparent);
		RoomStateMachine crewParentRSM = crewparent.GetComponent<RoomStateMachine>();
		if (!crewParentRSM.assignedCharacters.Contains(this))
		{
			crewParentRSM.assignedCharacters.Add(this);
		}
	}

	/// <summary>
	/// Places the character into a room for the current room state. If the tile already has a
	/// worker and the room is not a sickbay, it takes the first free sibling tile of the multi-tile
	/// room; otherwise the parent room's state decides whether it heals, trains, works, asks to pay
	/// for repair, or nothing happens.
	/// </summary>
	public void AssignCharacterToRoom(RoomStateMachine rsm, ShipView.RoomState rs = ShipView.RoomState.Idle, bool isFromDrag = false)
	{
		RoomStateMachine parentRSM = ShipView.Instance().getParentRoom(rsm.gameObject).GetComponent<RoomStateMachine>();

		// workingCrewCode is per tile, so a non-empty code means this tile is taken.
		if (!string.IsNullOrEmpty(rsm.workingCrewCode) && !parentRSM.IsSickbayRoom())
		{
			List<RoomStateMachine> childList = ShipView.Instance().getRoomsContainedByMultipleRoom(parentRSM);
			// Only the first free tile is used; when all tiles are taken, nothing happens.
			for (int i = 0; i < childList.Count; i++)
			{
				if (string.IsNullOrEmpty(childList[i].workingCrewCode))
				{
				
					PlaceCrewInRoomAndStartTask(childList[i].gameObject);

					if (isFromDrag)
					{
						UIManager.Instance().filledRoomClicked = rsm.gameObject;
						ShipView.Instance().setTileToZoom(parentRSM.gameObject);
					}
					
					if (childList[i].IsTrainingRoom())
					{	
						
						// The training check reads the parent of the first child in the list,
						// which is the same parent room for every tile.
						if (ShipView.Instance().getParentRoom(childList[0].gameObject).GetComponent<RoomStateMachine>().IsCurrentState<RoomStateTraining>())
						{
							this.ChangeState<SVPlayerStateTraining>();
						}
						else
						{
							this.ChangeState<SVPlayerStateWork>();
						}
					}
					else
					{
						this.ChangeState<SVPlayerStateWork>();
					}
					break;
				}
			}
		}
		else
		{
			if (isFromDrag)
			{
				UIManager.Instance().filledRoomClicked = rsm.gameObject;
				ShipView.Instance().setTileToZoom(parentRSM.gameObject);
			}

			switch (parentRSM.GetRoomState())
			{
			case ShipView.RoomState.Empty:
				break;
			case ShipView.RoomState.Idle:
				// In the Idle state, static rooms accept only officers into a sickbay; crew or
				// other static rooms do nothing.
				if (parentRSM._isRoomStatic)
				{
					if (parentRSM.IsSickbayRoom() && _playerType == SVPlayerManager.PLAYER_TYPE.OFFICER)
					{
						int admittedOfficersCount = parentRSM.admittedSickOfficersList.Count;
						int maxOfficerCount = parentRSM.maxSickBedCapacity;

						// Admission requires a free bed, missing health and no healing already
						// under way; the final step only opens the heal popup, and the actual
						// admission happens later through StartHealingOfficer.
						if (admittedOfficersCount < maxOfficerCount)
						{
							if (this.health < this.maxHealth)
							{
                                if (OfficerHealingManager.Instance().IsThisOfficerAlreadyHealing(this.code))
                                {
                                    Hud.Instance().ShowPopUpMsg("SV_SICKBAY_HEALING", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);

                                    return;
                                }

								Hud.Instance().OfficerHealPopup(this, rsm);
							}
							else
							{
								Hud.Instance().ShowPopUpMsg("SV_OFFICER_HEALTH_FULL_ALERT", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
							}
						}
						else
						{
							Hud.Instance().ShowPopUpMsg("SV_SICKBAY_ALERT", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
						}
					}
				}
				else if (parentRSM.GetRoomType() == ShipView.RoomType.CrewRoom)
				{
					// Dropping onto an idle crew room releases the current room and sends the
					// character to its home crew room, not to the tile that was hit.
					this.ResetAssociatedRoomData();
					
					ReAssignCharacter(this._crewRoomParent);
				}
				else if (parentRSM.IsTrainingRoom())
				{
					if (_playerType == SVPlayerManager.PLAYER_TYPE.OFFICER)
					{
                        ShipView.Instance().CheckTrainingRoomStatusAndProceed(this, parentRSM);
                    }
					else
					{
						Hud.Instance().ShowPopUpMsg("SV_TRAINING_LIMITATION", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
					}
				}
				else
				{
					PlaceCrewInRoomAndStartTask(rsm.gameObject);
					
					// The room moves to the state that matches the requested room state; any other
					// value leaves it unchanged.
					if (rs == ShipView.RoomState.Idle)
					{
						parentRSM.ChangeState<RoomStateAssisgned>();
					}
					else if (rs == ShipView.RoomState.Upgrade)
					{
						parentRSM.ChangeState<RoomStateUpgrade>();
					}
					else if (rs == ShipView.RoomState.Repair)
					{
						parentRSM.ChangeState<RoomStateRepair>();
					}
					this.ChangeState<SVPlayerStateWork>();

					if (isFromDrag)
					{
						UIManager.Instance().filledRoomClicked = rsm.gameObject;
						ShipView.Instance().setTileToZoom(parentRSM.gameObject);
					}
				}
				break;
			case ShipView.RoomState.Repair:
			case ShipView.RoomState.Construction:
			case ShipView.RoomState.Upgrade:
				// Rooms already in progress take the worker and resume their paused timer.
				CrewDrag(rsm, isFromDrag);
				break;
			case ShipView.RoomState.Assigned:
				PlaceCrewInRoomAndStartTask(rsm.gameObject);
				this.ChangeState<SVPlayerStateWork>();
				// Only probe rooms resume a paused timer when rejoined while Assigned, matching
				// the pause done in CompleteTask.
				if (parentRSM.GetRoomType() == ShipView.RoomType.ProbeRoom)
				{
					if (parentRSM._timer != null && parentRSM.pauseTime > 0)
					{
					parentRSM._timer.Resume();
					parentRSM.pauseTime = 0;
					parentRSM.finishTime = parentRSM._timer.getFinishTime();
					}
				}
				
				SessionRoomSavedData.Instance().SaveRoomData(parentRSM);
				break;
			case ShipView.RoomState.Collection:
				break;
			case ShipView.RoomState.Damaged:
				if (isFromDrag)
				{
					// Repair cost is the room's base repair cost adjusted by a percentage tied to
					// its upgrade level; the room code must exist in roomthumbnailDict.
					RoomDataStruct tempRDS = RoomStore.Instance.roomthumbnailDict[parentRSM.code]._roomData;
                    int finalPercentFactor = MVController.Instance().getUpgradedRoomRepairCostsBasedOnLevel(parentRSM.upgradeLevelCount);
                    Cost repairCost = STGameManager.Instance().getCostWithPercentage(tempRDS.roomRepairCost, finalPercentFactor, true);
                    
					// Without enough resources the popup offers no callback and the character
					// stays where it was.
					if (!Hud.Instance().HasEnoughResources(repairCost.command, repairCost.research, repairCost.power, repairCost.dilithium))
					{
						Hud.Instance().ShowInsufficientResourcePopup(repairCost.command, repairCost.research, repairCost.power, repairCost.dilithium, null);
						return;
					}

					// Show end msg
					PopUp.Instance().CreateResourcePopUp(LocalizationManager.Instance.GetText("REPAIR_MESSAGE") + " " + parentRSM.label + "?", repairCost.command, repairCost.research, repairCost.power, 0);

					GameObject popupObject = PopUp.Instance()._popupObject;
					Button okButton = popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
					Button cancelButton = popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
					// Old listeners are removed before adding new ones so a reused popup does not
					// run earlier handlers.
					okButton.onClick.RemoveAllListeners();
					// Resources are charged and the character placed only when OK is pressed;
					// cancel just closes the popup.
					okButton.onClick.AddListener(() => {
						SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
						
						Hud.Instance().UpdateResources(repairCost.command, repairCost.research, repairCost.power, repairCost.dilithium, true, false, false, true, true);
						
						PlaceCrewInRoomAndStartTask(rsm.gameObject);
						parentRSM.ChangeState<RoomStateRepair>();
						this.ChangeState<SVPlayerStateWork>();
						
						if (isFromDrag)
						{
							UIManager.Instance().filledRoomClicked = rsm.gameObject;
							ShipView.Instance().setTileToZoom(parentRSM.gameObject);
						}
						
						PopUp.Instance().Destroy();
					});
					cancelButton.onClick.RemoveAllListeners();
					cancelButton.onClick.AddListener(() => {
						SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
						PopUp.Instance().Destroy();
					});
					
					PopUp.Instance().negativeActionButton = cancelButton;
				}
				else
				{
					// Non-drag assignments to a damaged room start the repair at once without
					// charging anything here.
					PlaceCrewInRoomAndStartTask(rsm.gameObject);
					parentRSM.ChangeState<RoomStateRepair>();
					this.ChangeState<SVPlayerStateWork>();
					
					if (isFromDrag)
					{
						UIManager.Instance().filledRoomClicked = rsm.gameObject;
						ShipView.Instance().setTileToZoom(parentRSM.gameObject);
					}
				}
				
				break;
			case ShipView.RoomState.Decay:
				// Decay rooms accept any number of workers here and log an analytics event and a
				// navigation event for the assignment.
				PlaceCrewInRoomAndStartTask(rsm.gameObject);
				if (isFromDrag)
				{
                    UIManager.Instance().filledRoomClicked = rsm.gameObject;
                    ShipView.Instance().setTileToZoom(parentRSM.gameObject);
				}
				this.ChangeState<SVPlayerStateWork>();


                Dictionary<string, object> data;

				#region ST Analytic
				data = new Dictionary<string, object>()
				{
					{"Room_name", parentRSM.label},
				{"Current_level", Hud.Instance()._currentLevel},
				{"Room_level", parentRSM.upgradeLevelCount},
				{"Max_crew", Hud.Instance()._crewTotal}
				};
				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.ASSIGN_CREW_REDALERT, data);
				#endregion

				STGameManager.Instance().TriggerNavActionsEvent("Room Options", parentRSM.label, "Room Level: " + parentRSM.upgradeLevelCount + " Max Crew: " + Hud.Instance()._crewTotal, "Ship View", "Crew Assigned Room ");

				
				break;
			case ShipView.RoomState.Generate:
				break;
			case ShipView.RoomState.Move:
				break;
			case ShipView.RoomState.Training:
				break;
			}
		}
	}

	/// <summary>
	/// Adds the character to a room that is under repair, construction or upgrade, switches it to
	/// work, resumes the room timer if it was paused, and saves the room.
	/// </summary>
	void CrewDrag(RoomStateMachine rsm, bool isFromDrag)
	{
		RoomStateMachine parentRSM = ShipView.Instance().getParentRoom(rsm.gameObject).GetComponent<RoomStateMachine>();
		PlaceCrewInRoomAndStartTask(rsm.gameObject);
		
		if (isFromDrag)
		{
			UIManager.Instance().filledRoomClicked = rsm.gameObject;
			ShipView.Instance().setTileToZoom(parentRSM.gameObject);
		}
		
		this.ChangeState<SVPlayerStateWork>();
		
		if (parentRSM._timer != null && parentRSM.pauseTime > 0)
		{
		parentRSM._timer.Resume();
		parentRSM.pauseTime = 0;
		parentRSM.finishTime = parentRSM._timer.getFinishTime();
		}
		SessionRoomSavedData.Instance().SaveRoomData(parentRSM);
	}

	/// <summary>
	/// Patrol nodes for one floor from Ship.floorWiseRoomDict; the stored list itself is returned,
	/// not a copy, and an unknown floor gives an empty new list.
	/// </summary>
	public List<PathNode> GetOfficerRoamingPathList(int floorNumber)
	{
		Ship getSpecificFloorData = Ship.Instance();
		List<PathNode> nodeList = new List<PathNode>();
		if (getSpecificFloorData != null)
		{
			if (getSpecificFloorData.floorWiseRoomDict != null && getSpecificFloorData.floorWiseRoomDict.ContainsKey(floorNumber))
			{
				nodeList = getSpecificFloorData.floorWiseRoomDict[floorNumber];
			}
		}
		return nodeList;
	}
	/// <summary>
	/// Picks a random floor key for patrol from Ship.floorWiseRoomDict; Ship.Instance() and its
	/// dictionary must be non-null.
	/// </summary>
	public int GetRandomFloorValue()
	{
		Ship getSpecificFloorData = Ship.Instance();
		List<int> keyList = new List<int>();
		int randomFloor = 0;
		keyList = new List<int>(getSpecificFloorData.floorWiseRoomDict.Keys);
		if (keyList != null && keyList.Count > 0) 
		{
			keyList.Sort();	
		}
        int randomKeyValue = UnityEngine.Random.Range(0, keyList.Count);
		// When the dictionary has no keys the floor stays 0.
		randomFloor = keyList.Count > 0 ? keyList[randomKeyValue] : 0;
		if (keyList.Count != 0 && keyList.Count > 0)
		{
			// Redraws while the pick differs from currentFloor and equals the parent room's _col;
			// a single key is kept as drawn.
			while (keyList.Count > 1 && randomFloor != currentFloor && randomFloor == associatedRoomParent.GetComponent<RoomStateMachine>()._col)
			{  
                randomKeyValue = UnityEngine.Random.Range(0, keyList.Count);
				randomFloor = keyList[randomKeyValue];
			}
		}
		return randomFloor;
	}

	/// <summary>
	/// True when the character stands to the right of its hotspot destination.
	/// </summary>
	public bool CheckIfOnreachingAssociativeRoomOfficerNeedFlip()
	{
        if (transform.position.x > m_v2RoomHotspotDestination.x)
        {
            return true;
        }

		return false;
	}
	/// <summary>
	/// Sorts the nodes in place with RoomShortCompare, then splits them into runs where each node's
	/// _row is one less than the next one's, and returns one run at random. Example: rows 2,3,4,7,8
	/// give [2,3,4] and [7,8]. A null or empty list gives null.
	/// </summary>
	public List<PathNode> FilterPathNodeList(List<PathNode> nodeList)
	{
		List<List<PathNode>> temp = new List<List<PathNode>>();
		if (nodeList != null && nodeList.Count > 0)
		{
			RoomShortCompare roomShortData = new RoomShortCompare();
			// The sort changes the caller's list, which can be the stored list from
			// GetOfficerRoamingPathList.
			nodeList.Sort(roomShortData);
			
			for (int i = 0; i < nodeList.Count; i++)
			{
				List<PathNode> tempList = new List<PathNode>();
				for (int j = i; j < nodeList.Count; j++)
				{
					if (nodeList.Count > (j + 1) && nodeList[j]._row == nodeList[j + 1]._row - 1)
					{
						tempList.Add(nodeList[j]);
					}
					else
					{
						tempList.Add(nodeList[j]);
						
						// The run ends at j; setting i to j lets the outer loop's increment start
						// the next run at j+1.
						i = j;
						break;
					}
				}
				if (tempList != null && tempList.Count > 0)
				{
					temp.Add(tempList);
				}
			}
		}
		if (temp != null && temp.Count > 0)
		{
			// With one run no random draw is made; otherwise each run has an equal chance.
			if (temp.Count == 1)
			{
				return temp[0];
			}
		int randomNodeValue = UnityEngine.Random.Range(0, temp.Count);
			return temp[randomNodeValue];
		}

		return null;
	}
}
