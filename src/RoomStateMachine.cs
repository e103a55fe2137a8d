/*
 * A MonoBehaviour-based state machine for one room on the ship grid. It registers the room's
 * states and starts in RoomStateInit. It also keeps the room's health, its storage bin, its sick
 * bay beds, its hotspots, the overlays for progress, fire and resource readiness, and the rush
 * ("hurry") roll that either finishes the work timer or puts the room into fire alert. A room
 * larger than one cell has one component per cell. Only the cell whose "row,col" equals
 * multiParentRowCol (the parent) stores resources, takes hotspots and sizes its frames to the
 * whole room. The static damage and chance values are shared by all rooms, and every room's Start
 * overwrites them from master values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoomStateMachine : global::Framework.StateMachine.MachineBehaviour 
{
	[SerializeField]
	private List<global::HotSpot> hotspotList;
	[SerializeField]
	private List<global::SickBed> _ptrListSickBedsForSickBay;
	public List<Vector3> _ptrV3RandomPosInRoomList = new List<Vector3>();
	/// <summary>
	/// Default red-alert damage per second. Start replaces it with the "RedAlertDamagePerSecond"
	/// master value, and because it is static, the last room to start sets it for every room.
	/// </summary>
	public static float gs_fDamageForRoom = 5f;
	public static  int MAGIC_NUMBER_DAMAGE = 10;
	/// <summary>
	/// Starts as the default 5 × 1 = 5 and is recomputed in Start. AddStates copies whatever value
	/// it holds at that moment into _damagePerSec.
	/// </summary>
	public static float DAMAGE_PER_SECOND = gs_fDamageForRoom * 1f;
	public float MAX_HEALTH_POINTS = 100f;
	/// <summary>
	/// Percentage points of success lost for each earlier rush, loaded from
	/// "RushSuccessChanceOffset". SuccessCalulatorForRush uses it.
	/// </summary>
	public static int CHANCE_DELTA = 20;
	public string description = string.Empty;
	public int multiRoomHeight = 1;
	public int multiRoomWidth = 1;
	public GameObject fireAlertRoomObj;
	public GameObject roomAnimationGO;
	
	public string workingCrewCode = string.Empty;
	/// <summary>
	/// Number of rushes made in a row. FireAlert uses it before raising it and sets it back to 0
	/// when a rush fails.
	/// </summary>
	public int _iRushCounter = 0;
	public string parentCrew = string.Empty;
	public string assignedCrew = string.Empty;
	public string officerUnderTraining= string.Empty;
	public Timer _hurryTimer = null;
	public bool _hurryActive;
	/// <summary>
	/// Unix time in seconds, taken from GetCurrentTime when FireAlert begins.
	/// </summary>
	[HideInInspector] public int lastTimeHurry = 0; 
	/// <summary>
	/// Seconds read from the "HurryExploitTimer" master value. AddStates falls back to 60 when the
	/// lookup gives 0.
	/// </summary>
	public int hurryExploitTimer = 0;

	public int upgradeCost = 2;
	public int repairCost = 2;
	public int speedupCost = 2;
	/// <summary>
	/// Current health, kept between 0 and MAX_HEALTH_POINTS by SubtractHealth and AddHealth.
	/// </summary>
	public float _health;

	public RoomSelectionType _roomSelectionType = RoomSelectionType.Normal;
	public RoomStateMachine.Floor _floor = RoomStateMachine.Floor.Floor_1;
	public float _damagePerSec;
	public int _fireInstanceCount = 0;
	public SpriteRenderer _spriteRenderer;
	/// <summary>
	/// Chance the last rush had, from 0 to 100. It is saved with the decay data and set to 0 when a
	/// rush fails.
	/// </summary>
	public int _successChancePercentage = 0;
	public int maxSickBedCapacity = 4;
	
	public Sprite _uiSprite;
	public Sprite _emptySprite;
	public GameObject _ptrGOConstruction;
	public Text _textFieldTimer;
	
	public int upgradeLevelCount = 0; // count of levels upgraded, 0 as init upgrade
	/// <summary>
	/// Top of the rush roll and of the chance scale. The success chance is clamped so it never goes
	/// past this value.
	/// </summary>
	public const int MAX_CHANCE = 100;
	public const int MAX_FIRE_COUNT = 12;
	public string[] upgradeUnlockLevels;
	public int probeCounter = 0;
	public bool _isFromInventory = false;
	public bool _placeRoom = false;
	public bool bMoveRoom = false;
	public bool _isRoomStatic = false;
	public SVPlayerStateMachine playerAssigned;
	public List<SVPlayerStateMachine> officersList;
	public List<SVPlayerStateMachine> assignedCharacters; // to be paused and resumed
	/// <summary>
	/// FireAlert does not use these. AssignCharacterToRoomWhenLoading reads each entry as
	/// "charCode,imageIndex", and afterwards the list is cleared and set to null.
	/// </summary>
	public List<string> assignedCharCodes; // to be loaded later
	
	public GameObject _prefabSRParent;
	public GameObject _prefabSRBar;
	public GameObject _prefabSRSilo;
	public GameObject _collectibleIcon;
	public GameObject _skillText;
	public GameObject _roomToMove;
	public GameObject roomplaceIndicator;
	public bool assignCrewOnceForWorkSchedule = false;
	public Timer _timer = null; 
	
	public int imageIndex;
	
	public string code;
	public string categoryCode;
	public string label;
	public ShipView.RoomType roomType;
	public string roomCategory;
	public string resourceType;
	public string associatedTrainingCode;
	public bool isMultipleRoom = false;
	/// <summary>
	/// Parent cell written as "row,col", for example "2,3". The cell whose own _row and _col make
	/// the same string is treated as the parent.
	/// </summary>
	public string multiParentRowCol;
	public int roomIndex; // index in RoomDataList
	public int _index;
	public int _row;
	public int _col;
	
	public int hurryRechargeFinishTime;
	public int finishTime = 0;
	public int advancedTime = 0;
	public int pauseTime = 0;
	public int damageTime = 0;
	
	
	public ShipView.RoomState roomState;
	public ShipView.RoomState roomPrevState;
	public bool _commandRoomFlag;
	public bool _powerRoomFlag;
	public bool _researchRoomFlag;
	public bool _dilithiumRoomFlag;
	public bool _probeRoomFlag;

	public string roomSize;
	
	public Cost roomCost;           //type and amount
	public int unlockLevel = 0;
	public bool isUnlocked = false;
	public bool isAssignable = false;
	public bool isUpgradable = false;
	
	public List<string> parentCrewCodes;

	public bool isInShip = false;
	public int roomID;
	public bool isRewardCollectedRoomTypeUnlock = false;

	//collectible room variables
	public int percentageCommand = 0;
	public int percentageResearch = 0;
	public int percentagePower = 0;
	public int percentageXP = 0;
	public int percentageDilithium = 0;
	public List<string> boostRoomsListConnected;
	
	//storage room variables
	public int totalStorageCapacity = 0;
	public int currentStorageValue = 0;
	GameObject storedResourceInStorageRoom = null;
	/// <summary>
	/// Found on first use under SVRooms_AnimationBar, then cached.
	/// </summary>
	private UnityEngine.UI.Image fillingFrame;

	/// <summary>
	/// Height of the storage bar when the bin is full. The bar's height is the fill fraction
	/// multiplied by this value.
	/// </summary>
	public int fillingFrameHeightOffset = 0;
	public bool isFull = false;
	
	//sick bay vars
	public List<SVPlayerStateMachine> admittedSickOfficersList;
	
	/// <summary>
	/// Target and timing for the floating text. CreateSkillIncreasedText stores them; it does not
	/// move the text itself.
	/// </summary>
	public Vector3 _distanceToReach;
    public float journeyLength;
    public float startTime = 0f;
	
	/// <summary>
	/// The single progress overlay instance. createRoomAnimPrefab reuses it, and
	/// CreateFireAlertRoomSelection destroys it.
	/// </summary>
	public GameObject svroomPrefab = null;
	/// <summary>
	/// Holds the prefab first. CreateRoomAnimation then replaces it with the spawned instance, so
	/// FireAlert's animator speed reset acts on the live object.
	/// </summary>
	public GameObject roomAnimationPrefab = null;

	/// <summary>
	/// Cleared in Start and again when FireAlert finishes.
	/// </summary>
	public bool _rushWaitPeriod = false;
	private GameObject resourceReadyIndicator = null;
	/// <summary>
	/// Seconds FireAlert waits before it rolls the result.
	/// </summary>
	private const float TOTAL_RUSH_TIME = 4f;
	
	public DateTime gameOverTime;

	public float GetHealth()
	{
		return _health;
	}
	/// <summary>
	/// Lowers health. Only when health falls below zero is it clamped to 0 and the yellow damage
	/// frame shown; landing exactly on 0 does not do this. Example: health 3, delta 5 gives -2,
	/// which becomes 0, then the frame appears. Static rooms and empty rooms never show the frame.
	/// </summary>
	public void SubtractHealth(float healthDelta)
	{
		_health -= healthDelta;
		if(_health < 0)
		{
			_health = 0;
			if(!this._isRoomStatic && this.roomType != ShipView.RoomType.EmptyRoom)
			{
				if(isMultipleRoom)
				{
					// In a multi-room only the parent cell shows the frame, sized to the room's
					// full width and height.
					if(getMultiRoomParentRowCol()==this._row.ToString()+","+this._col.ToString())
			             EnableRoomPlaceIndicator(multiRoomWidth,multiRoomHeight,true,true);
				}
				else
			    	EnableRoomPlaceIndicator(1, 1, true, true);
			}
		}
	}

	/// <summary>
	/// Raises health and caps it at MAX_HEALTH_POINTS. Example: 95 + 10 gives 100.
	/// </summary>
	public void AddHealth(float healthDelta)
	{
		_health += healthDelta;
		if(_health >= MAX_HEALTH_POINTS )
		{
			_health = MAX_HEALTH_POINTS;
		}
	}

	/// <summary>
	/// Resets the runtime values (health to maximum, rush counter, fire count, selection type,
	/// hotspots) and registers every room state, with RoomStateInit as the first one.
	/// </summary>
	public override void AddStates()
	{
		this.roomState = ShipView.RoomState.Empty;
		this._iRushCounter = 0;
		this._hurryTimer = null;
		this._hurryActive = true;
		this.lastTimeHurry = 0;
		this._fireInstanceCount = 0;
		this._health = this.MAX_HEALTH_POINTS;
		this._damagePerSec = DAMAGE_PER_SECOND;
		this._roomSelectionType = RoomSelectionType.Normal;
		this._spriteRenderer = new SpriteRenderer();
		this.parentCrewCodes = new List<string>();
		this.hotspotList = new List<global::HotSpot>();
		// A missing master value comes back as 0, so that case is replaced below.
		hurryExploitTimer = MVController.Instance ().getMasterValueBasedOnKey ("HurryExploitTimer");
		if(hurryExploitTimer == 0)
		{
			//in case hurry exploit is not in master values, use default timer 
			 hurryExploitTimer = 60;
		}
		
		this.AddState<RoomStateEmpty>();
		this.AddState<RoomStateIdle>();
		this.AddState<RoomStateConstructing>();
		this.AddState<RoomStateCollection>();
		this.AddState<RoomStateAssisgned>();
		this.AddState<RoomStateUpgrade>();
		this.AddState<RoomStateRepair>();
		this.AddState<RoomStateDamaged>();
		this.AddState<RoomStateDestroy>();
		this.AddState<RoomStateMove>();
		this.AddState<RoomStateTraining>();
		this.AddState<RoomStateInit>();
		this.AddState<RoomStateGenerate>();
		this.AddState<RoomStateDecay>();
		this.AddState<RoomStateInStory>();
		
		// The state machine begins in RoomStateInit, whatever roomState was set to above.
		this.SetInitialState<RoomStateInit>();
	}
	
	public override void Start()
	{
		base.Start();
		// Forces unit scale whatever the room was spawned with.
		this.transform.localScale = Vector3.one;

		//initialize if null
		if(this.assignedCharacters == null)
		{
			this.assignedCharacters = new List<SVPlayerStateMachine>();	
		}
		
		// Runs before the master values are read, and creates the bed lists that the sick bay
		// methods depend on.
		this.InitSickBay();
		//damage value from master values
		gs_fDamageForRoom = MVController.Instance().getMasterValueBasedOnKey("RedAlertDamagePerSecond");
		DAMAGE_PER_SECOND = gs_fDamageForRoom * 1f;
		CHANCE_DELTA = MVController.Instance().getMasterValueBasedOnKey("RushSuccessChanceOffset");
		MAGIC_NUMBER_DAMAGE = MVController.Instance().getMasterValueBasedOnKey("FireAlertMagicNumber");
		_rushWaitPeriod = false;
	}
	
	/// <summary>
	/// True when this cell is the parent of its room. Example: _row 2 and _col 3 give "2,3", which
	/// must equal multiParentRowCol. If multiParentRowCol is null, string.Equals returns false.
	/// </summary>
	public bool IsParentRoom()
	{
		bool isParent = false;
		if(string.Equals(this.getMultiRoomParentRowCol(),this._row.ToString()+ "," + this._col.ToString()))
		{
			isParent = true;
		}
		else
		{
			isParent = false;
		}
		return isParent;
	}
	
	public void InitStoredResourceBarInStorageRoom()
	{
	}
	
	/// <summary>
	/// Sets the height of the storage bar to current/total × fillingFrameHeightOffset, keeping the
	/// width. Example: 30/120 = 0.25 and offset 200 give a height of 50. Room types other than the
	/// three bins get height 0. Non-parent cells and rooms without the bar are left unchanged.
	/// </summary>
	void UpdateStoredResourceBarInStorageRoom()
	{
		if(!this.IsParentRoom() )
		{
			return;
		}
		
		if(this.roomAnimationGO!=null && this.roomAnimationGO.transform.Find("SVRooms_AnimationBar")!=null)
		{
			float currentValue = 0;
			if(roomType == ShipView.RoomType.BinCommandRoom || 
			   roomType == ShipView.RoomType.BinResearchRoom || 
			   roomType == ShipView.RoomType.BinPowerRoom)
			{
				currentValue = (((float)this.currentStorageValue)/((float)this.totalStorageCapacity));
			}
			
			if(this.fillingFrame == null)
			{
				this.fillingFrame = this.roomAnimationGO.transform.Find("SVRooms_AnimationBar").GetComponentInChildren<UnityEngine.UI.Image>();
			}
			this.fillingFrame.rectTransform.sizeDelta = new Vector2(this.fillingFrame.rectTransform.rect.width,currentValue*fillingFrameHeightOffset);
		}
	}
	
	//return remaining resourceAmount
	public int StoreCollectedResourceInStorageRoom(int resourceAmount)
	{
		int remaining = 0;
	
		if(this.IsParentRoom())
		{
			if(this.currentStorageValue < this.totalStorageCapacity)
			{
				if(this.currentStorageValue + resourceAmount <= this.totalStorageCapacity)
				{
					this.currentStorageValue = this.currentStorageValue + resourceAmount;
				}
				else
				{
					remaining = this.currentStorageValue + resourceAmount - this.totalStorageCapacity;
					this.currentStorageValue = this.totalStorageCapacity;
				}
			}
			else
			{
				remaining = resourceAmount;
			}
			this.UpdateStoredResourceBarInStorageRoom();
			
			
			// isFull is only ever set to true here, never cleared.
			if(this.currentStorageValue >= this.totalStorageCapacity)
			{
				this.isFull = true;
			}
		}
		
		return remaining;
		
	}
	
	/// <summary>
	/// Recalculates capacity as the base constant for the bin type × upgradeLevelCount. Example:
	/// level 3 gives 3 × base. Only parent cells and the three bin types change, and the bar is
	/// redrawn to match.
	/// </summary>
	public void ChangeStorageRoomCapacityOnLevelUp()
	{
		if(this.IsParentRoom())
		{
			switch(this.roomType)
			{
			case ShipView.RoomType.BinCommandRoom:
				this.totalStorageCapacity = Const.COMMAND_STORAGE_ROOM_BASE_VALUE * this.upgradeLevelCount;
				break;
			case ShipView.RoomType.BinResearchRoom:
				this.totalStorageCapacity = Const.RESEARCH_STORAGE_ROOM_BASE_VALUE * this.upgradeLevelCount;
				break;
			case ShipView.RoomType.BinPowerRoom:
				this.totalStorageCapacity = Const.POWER_STORAGE_ROOM_BASE_VALUE * this.upgradeLevelCount;
				break;
			}
			this.UpdateStoredResourceBarInStorageRoom();
		}
	}
	
	/// <summary>
	/// Like the level-up version, but takes the base from the given income. It does not check for
	/// the parent cell and does not redraw the bar.
	/// </summary>
	public void UpdateStorageRoomCapacity(Cost income)
	{
		switch(this.roomType)
		{
		case ShipView.RoomType.BinCommandRoom:
			this.totalStorageCapacity = income.command * this.upgradeLevelCount;
			break;
		case ShipView.RoomType.BinResearchRoom:
			this.totalStorageCapacity = income.research * this.upgradeLevelCount;
			break;
		case ShipView.RoomType.BinPowerRoom:
			this.totalStorageCapacity = income.power * this.upgradeLevelCount;
			break;
		}
	}
	
	
	/// <summary>
	/// Every room writes its own maxSickBedCapacity into the shared MainDriver value. The bed and
	/// patient lists are created again, so anything held in them before is dropped. Beds are
	/// spawned only for the parent cell of a sick bay.
	/// </summary>
	private void InitSickBay()
	{
		MainDriver.Instance ().sickBayCapacity = maxSickBedCapacity;
		this._ptrListSickBedsForSickBay = new List<SickBed>();
		this.admittedSickOfficersList = new List<SVPlayerStateMachine>();
		
		if(IsSickbayRoom() && 
		   this.gameObject.Equals(ShipView.Instance().getParentRoom(this.gameObject)))
		{
			InitSickBedInSickBayRoom();
		}
	}
	
	/// <summary>
	/// Spawns maxSickBedCapacity beds as children of the room. Each bed's x is offset.x × (count ×
	/// 1.4) + offset.x, and count equals i because the bed is added after it is placed. That gives
	/// 1, 2.4 and 3.8 times offset.x for i = 0, 1 and 2.
	/// </summary>
	private void InitSickBedInSickBayRoom()
	{
		for(int i=0; i<maxSickBedCapacity; i++)
		{
			GameObject go = (GameObject) UnityEngine.Object.Instantiate((GameObject)UnityEngine.Resources.Load("Prefabs/ShipView/SickBed"));  
			go.name = "BED_" + i;
			SickBed sb = go.GetComponent<SickBed>();
			sb.transform.SetParent(this.transform);
			sb.transform.localScale = new Vector3(0.02f, 0.02f, 1f);
			sb.transform.localPosition = new Vector3((Const.SV_SICKBED_OFFSET.x * ((this._ptrListSickBedsForSickBay.Count * 1.4f))) + (Const.SV_SICKBED_OFFSET.x), Const.SV_SICKBED_OFFSET.y, Const.SV_SICKBED_OFFSET.z);
			
			if(!this._ptrListSickBedsForSickBay.Contains(sb))
			{
				this._ptrListSickBedsForSickBay.Add(sb);
			}
		}
	}

	/// <summary>
	/// Only admits while fewer officers are listed than there are beds. The officer is moved to the
	/// first empty bed, and that bed is recorded on the officer. If no bed is empty, the officer is
	/// still added to the list, with no bed.
	/// </summary>
	public void PlaceSickOfficerInSickBay(SVPlayerStateMachine psm)
	{
		if(admittedSickOfficersList.Count < maxSickBedCapacity)
		{
			for(int i=0; i<this._ptrListSickBedsForSickBay.Count; i++)
			{
				if(this._ptrListSickBedsForSickBay[i].GetComponent<SickBed>().isEmpty)
				{
					psm.transform.position = this._ptrListSickBedsForSickBay[i].transform.position;
					this._ptrListSickBedsForSickBay[i].GetComponent<SickBed>().Occupy(psm);
					psm.allotedSickBed = this._ptrListSickBedsForSickBay[i];
					break;
				}
			}
			
			if(!admittedSickOfficersList.Contains(psm))
			{
				admittedSickOfficersList.Add(psm);
				
				// Keeps the shared occupied-bed count equal to the length of this room's list.
				MainDriver.Instance().sickBayOccupiedBedNumber = admittedSickOfficersList.Count;
			}
		}
	}
	
	/// <summary>
	/// Removes the character given and also updates the room options info panel
	/// </summary>
	/// <param name='psm'>
	/// Psm.
	/// </param>
	public void RemoveOfficerFromAdmittedSickOffiersList(SVPlayerStateMachine psm)
	{
		// Does nothing for an officer who is not in the list. Otherwise it expects the officer to
		// have an allotted bed, since Vacate is called on it.
		if(this.admittedSickOfficersList.Contains(psm))
		{
			psm.allotedSickBed.Vacate();
			psm.allotedSickBed = null;
			this.admittedSickOfficersList.Remove(psm);
			
			// Redraws the sick bay options only while the panel is open, so the list shown matches
			// the one just changed.
			if(Hud.Instance().go_RoomOptionsPanel.activeInHierarchy)
			{
				RoomOptions_v3 roomOption = Hud.Instance().go_RoomOptionsPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>();
				roomOption.ShowSickBayRoomOption(this);
			}
		}
	}
	
	/// <summary>
	/// When shouldShow is true, only occupied beds show the speed-up option; otherwise it is hidden
	/// on every bed.
	/// </summary>
	public void ShowSpeedUpButtoninSickBayRoom(bool shouldShow)
	{
		if(shouldShow)
		{
			for(int i=0; i<this._ptrListSickBedsForSickBay.Count; i++)
			{
				this._ptrListSickBedsForSickBay[i].ShowSpeedUpOption(!this._ptrListSickBedsForSickBay[i].isEmpty);
			}
		}
		else
		{
			for(int i=0; i<this._ptrListSickBedsForSickBay.Count; i++)
			{
				this._ptrListSickBedsForSickBay[i].ShowSpeedUpOption(false);
			}
		}
	}

	public override void Update()
	{
		base.Update();
		 ShipView.Instance().TextUpDown(this, 0.25f);
	}
	
	/// <summary>
	/// Does nothing while the room is under construction, for empty rooms, or when an animation
	/// already exists. In a multi-room only the parent cell spawns it.
	/// </summary>
	public void AddRoomAnimations()
	{
		if (roomState == ShipView.RoomState.Construction) {
			return; }
		
		if(roomType != ShipView.RoomType.EmptyRoom && roomAnimationGO == null)
		{
			if(isMultipleRoom)
			{
				//only for parent room and the room where CreateRoomAnimation is not initialised yet
				if(getMultiRoomParentRowCol() == this._row.ToString()+","+this._col.ToString())
				{
					CreateRoomAnimation(this.gameObject, this);
				}
			}
			else
			{
				//add only if roomAnimationGO is null and the room is not of empty type
				CreateRoomAnimation(this.gameObject, this); 
			}
		}
	}
	
	/// <summary>
	/// Resets the room type to EmptyRoom.
	/// </summary>
	private void ReadCustomRoomProperties() 
	{
		this.roomType = ShipView.RoomType.EmptyRoom;
	}

	public ShipView.RoomState GetRoomState()
	{
		return this.roomState;
	}

	public ShipView.RoomType GetRoomType()
	{
		return this.roomType;
	}

	
	
	/// <summary>
	/// The text is a child of rsm, but it is placed using this room's size: x = 0.5 × width and y =
	/// 1 − 0.5 × height. For a 2×2 room that is (1, 0, 0.5). It is destroyed after 2 seconds.
	/// </summary>
	public void CreateSkillIncreasedText(RoomStateMachine rsm, string skillText, Color color, Vector3 v3)
	{
		this._skillText = (GameObject) UnityEngine.Object.Instantiate((GameObject) Resources.Load("Prefabs/ShipView/LevelTextPrefab", typeof(GameObject)));
		this._skillText.name = skillText;
		this._skillText.tag = "LevelTextPrefab";
		this._skillText.transform.SetParent(rsm.transform);
		this._skillText.GetComponent<Transform>().localScale = v3;
		
		float x = 0.5f*this.multiRoomWidth;
		float y = 1f + (-0.5f*this.multiRoomHeight);
		
		Vector3 v3Local = new Vector3(x, y, 0.5f);
		this._skillText.GetComponent<Transform>().localPosition = v3Local;
		this._skillText.GetComponent<TextMesh>().text = skillText;
		this._skillText.GetComponent<TextMesh>().color = color;

		//move text post spawn
		 Vector3 transStart = this._skillText.GetComponent<Transform>().localPosition;
        // The target is 0.45 above the starting point. Other code moves the text; these fields
        // only hold the values it needs.
        this._distanceToReach = new Vector3(transStart.x, transStart.y + 0.45f, transStart.z);
        this.journeyLength = Vector3.Distance(this._skillText.transform.position, this._distanceToReach);
        this.startTime = Time.time;

		UnityEngine.Object.Destroy(this._skillText, 2.0f);
	}
	
	/// <summary>
	/// Loads the shared overlay once and reuses it, setting its parent, position and scale again on
	/// each call. The frame is sized at 250×206 per cell. Every text child gets the localized task
	/// label and is registered with the LocalizationManager. When playAnim is false the process
	/// animator is turned off instead of playing "RoomProcess".
	/// </summary>
	public GameObject createRoomAnimPrefab(string taskName, Color overlayColor, bool playAnim = true)
	{
		if(svroomPrefab == null)
		{
			svroomPrefab = (GameObject)UnityEngine.Object.Instantiate((GameObject)UnityEngine.Resources.Load("Prefabs/ShipView/SVRooms_Anim"));
		}

		svroomPrefab.transform.parent = this.transform ;
		svroomPrefab.transform.localPosition = new Vector3(0f, 0.825f, 0.5f);
		svroomPrefab.transform.localScale = Vector3.one ;
		
		//set frame size to 1 row and col
		svroomPrefab.GetComponent<SpriteRenderer>().sortingOrder = 1999;
		svroomPrefab.GetComponent<SpriteRenderer>().color = Color.green;
		
		float width = 250f;
		float height = 206f; 
		
		//create frame as per the row and col of a multiroom
		svroomPrefab.transform.Find("Canvas/Frame").GetComponent<RectTransform>().sizeDelta = new Vector2(width * multiRoomWidth,height * multiRoomHeight);
		
		//Change the color of the overlay for the animation to suite different rooms
		svroomPrefab.transform.Find("Canvas/Frame/Overlay").GetComponent<UnityEngine.UI.Image>().color = overlayColor;
		
		//change text in panel according to the task undergoing
		Transform txtpanel = svroomPrefab.transform.Find("Canvas/Frame/Process Bg/Txt panel");
		//change text label
		for(int i=0; i<txtpanel.childCount; i++)
		{
			txtpanel.GetChild(i).GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetText(GetRoomTaskKey(taskName));
			LocalizationManager.Instance.AddText(txtpanel.GetChild(i).GetComponent<UnityEngine.UI.Text>(), GetRoomTaskKey(taskName));
		}

		if(!playAnim) {
			svroomPrefab.transform.Find("Canvas/Frame/Process Bg").GetComponent<Animator>().enabled = false;
		} else {
			svroomPrefab.transform.Find("Canvas/Frame/Process Bg").GetComponent<Animator>().Play("RoomProcess");
		}
		return svroomPrefab;
	}

	/// <summary>
	/// Turns a task name into a localization key. Any name not listed here gives an empty string.
	/// </summary>
	string GetRoomTaskKey(string taskName) {
		string ret = string.Empty;
		switch(taskName)
		{
			case "GENERATING":
				ret = "STATE_GENERATING";
				break;
			
			case "CONSTRUCTING":
				ret = "STATE_CONSTRUCTING";
				break;
			
			case "DAMAGED":
				ret = "STATE_DAMAGED";
				break;
			
			case "FIRE ALERT":
				ret = "STATE_FIRE_ALERT";
				break;
			
			case "PROGRESS":
				ret = "STATE_PROGRESS";
				break;
			
			case "REPAIRING":
				ret = "STATE_REPAIRING";
				break;
			
			case "TRAINING":
				ret = "STATE_TRAINING";
				break;
			
			case "UPGRADING":
				ret = "STATE_UPGRADING";
				break;

			case "MOVE" :	
				ret = "STATE_MOVE";
				break;
		}
		return ret;
	}
	
	#region Room Animation Functions
	
	/// <summary>
	/// Plays the animator state named code + "_lvl" + level, for example code "X" at level 2 plays
	/// "X_lvl2". A room with no animation object does nothing.
	/// </summary>
	public void PlayRoomAnimation(RoomStateMachine instance, string code, int levelNum)
	{
		if(instance.roomAnimationGO!=null)
		{
			Animator anim = instance.roomAnimationGO.GetComponent<Animator>();
			anim.Play(Animator.StringToHash(code+"_lvl"+levelNum));
		}
	}
	
	/// <summary>
	/// Looks up the prefab by the room's code, or by its type name when code is null, and returns
	/// quietly if none is found. Static rooms get an offset that depends on their type. The
	/// instance is stored in roomAnimationGO, added to the ship's animation list, and started on
	/// the clip for this room's upgrade level.
	/// </summary>
	public void CreateRoomAnimation(GameObject roomName, RoomStateMachine roomcode)
	{
		if (roomcode.code != null)
		{
			roomAnimationPrefab = ResourceDatabase.Instance().GetPrefab(roomcode.code);
		}
		else
		{
			roomAnimationPrefab = ResourceDatabase.Instance().GetPrefab(roomcode.roomType.ToString());
		}		
		if(roomAnimationPrefab == null)
		{
			return;
		}
		
		GameObject anim = GameObject.Instantiate<GameObject>(roomAnimationPrefab);
		anim.transform.SetParent(roomName.transform, false);
		
		if(this._isRoomStatic)
		{
			//sets offset room position for empty rooms created during game initialisation
			if(this.IsSickbayRoom())
			{
				anim.transform.localPosition = new Vector3(0.501f,0.416f,0.0f);
			}
			else if(this.roomType == ShipView.RoomType.BridgeRoom)
			{
				anim.transform.localPosition = new Vector3(0.512f,0.415f,0.0f);
			}
			else if(this.roomType == ShipView.RoomType.EngineeringRoom)
			{
				anim.transform.localPosition = new Vector3(0.501f,0.417f,0.0f);
			}
			else if(this.roomType == ShipView.RoomType.TransporterRoom)
			{
				anim.transform.localPosition = new Vector3(0.501f,0.416f,0.0f);
			}
		}
		
		this.roomAnimationGO = anim;
		
		anim.name = "RoomAnimation";
		
		roomAnimationPrefab = anim;
		Ship.Instance()._roomsAnimationsList.Add(anim);
		
		PlayRoomAnimation(this, code, this.upgradeLevelCount);
	}
	
	/// <summary>
	/// Turns on or off the "Lights" child of the spawned animation, if there is one.
	/// </summary>
	public void RoomLightsOffOn(bool on)
	{
		Transform lights = this.transform.Find("RoomAnimation/Lights");
		if(lights != null)
			lights.gameObject.SetActive(on);
	}
	
	#endregion Room Animation Functions
	
	#region MultiRoom
	public void setMultiRoomParentRowCol(string refRowCol)
	{
		this.multiParentRowCol = refRowCol;
	}
	
	public string getMultiRoomParentRowCol()
	{
		return multiParentRowCol;
	}
	
	/// <summary>
	/// Despite the parameter names, row scales the width (250) and col scales the height (206).
	/// SubtractHealth passes width first. Example: (2, 1) gives 500×206 and, for a damage frame,
	/// the sprite "1x2" tinted yellow. Showing or hiding acts on the indicator's grandparent.
	/// </summary>
	public void EnableRoomPlaceIndicator(int row = 1, int col = 1, bool enable = false, bool isDamageFrame = false)
	{
		float width = 250f;
		float height = 206f; 
		
		roomplaceIndicator.GetComponent<RectTransform>().sizeDelta = new Vector2(width * row,height * col);
		roomplaceIndicator.transform.parent.parent.gameObject.SetActive(enable);
		
		if( roomplaceIndicator.gameObject.activeInHierarchy)
		{
			Sprite sp = ResourceDatabase.Instance().GetSprite("move-outline");
			roomplaceIndicator.GetComponent<Image>().sprite = sp;
		}
		if(isDamageFrame)
		{
			UnityEngine.UI.Image img = roomplaceIndicator.GetComponent<Image>();
			Sprite sp =  ResourceDatabase.Instance().GetSprite(col+"x"+row);
			img.sprite = sp;
			img.color = Color.yellow;
		}
		
	}
	
	#endregion MultiRoomEnd
	
	#region WorkCrew
	/// <summary>
	/// Runs only when a finish time is saved, and always works on the parent room. Each saved code
	/// is "charCode,imageIndex", and imageIndex picks the cell to use. A player who cannot be found
	/// puts the room back to idle with no crew. A player who is found is placed in the cell, taken
	/// off their crew room's list, and set to work or training. Afterwards the codes are cleared
	/// and set to null, so a second call skips this part, and the room is saved.
	/// </summary>
	public void AssignCharacterToRoomWhenLoading()
	{	
		if (this.finishTime > 0)
		{ 
		    RoomStateMachine psmCode = ShipView.Instance().getParentRoom(this.transform.gameObject).GetComponent<RoomStateMachine>();
			if(psmCode.assignedCharCodes != null)
			{
				//use case when a room gets destroyed (not attacked but destroyed and not multiroom one) and the loading is done again, finish time remains and need to stopped.
				if(psmCode._timer == null)
		    	{
		      		psmCode.assignedCharCodes.Clear();
		     	}
				 
		   	   	//Checking if there's anyone assigned to the room or not
			   for (int j = 0; j < psmCode.assignedCharCodes.Count; j++) 
			   {
				   // A crew room skips every code unless it is under construction.
				   if (psmCode.roomType == ShipView.RoomType.CrewRoom && psmCode.roomState != ShipView.RoomState.Construction) 
				   { continue; }
					
						string tempString = psmCode.assignedCharCodes[j];
						// Splits on the comma: the first part is the character code and the second
						// is the image index. An empty index counts as 0.
						string[] res = tempString.Split(","[0]);
						string charCode = res[0];
						string strImageIndex = res[1];
						int imageIndex = 0;
						if(!string.IsNullOrEmpty(strImageIndex))
						{
							imageIndex = int.Parse(strImageIndex);
						}
						
						List<RoomStateMachine> multiRoom = ShipView.Instance().getRoomsContainedByMultipleRoom(psmCode);
						
						for(int i=0;i < multiRoom.Count;i++)
						{
							// Only the cell whose imageIndex matches gets this character, and the
							// search stops at the first match.
							if(imageIndex == multiRoom[i].imageIndex)
							{
								SVPlayerStateMachine psm = SVPlayerManager.Instance().getPlayerWhenLoading(charCode,multiRoom[i]);							
								if(psm == null)
								{
									// The character cannot be restored, so the room is reset:
									// collectible icons removed, state set to idle, ready
									// indicator hidden, timer dropped, assignments cleared.
									if(psmCode.transform.Find("collectibleIcons")!=null)
				                    {	
				                        UnityEngine.Object.Destroy(psmCode.transform.Find("collectibleIcons").gameObject);
				                    }
				                   	if(!psmCode.IsCurrentState<RoomStateIdle>())
					                {
					                    psmCode.ChangeState<RoomStateIdle>();
					                }
									
									psmCode.HideIndicatorOnResourceCollection();
									psmCode._timer = null;
									
									psmCode.assignedCharacters.Clear();
									
									multiRoom[i].workingCrewCode = string.Empty;
								}
								else
								{	
									//set player at the right position
									SVPlayerManager.Instance ().MovePlayerDirectlyToRoom(multiRoom[i], psm);
									if(!psmCode.assignedCharacters.Contains(psm))
									{
										psmCode.assignedCharacters.Add(psm);
									}
									
									multiRoom[i].workingCrewCode = psm.code;
									
									RoomStateMachine psmTrainCode = psm._crewRoomParent.GetComponent<RoomStateMachine>();
									
									if(psmTrainCode.assignedCharacters.Contains(psm))
									{
										psmTrainCode.assignedCharacters.Remove(psm) ;
									}
									
									if(psmTrainCode.assignedCharacters.Count <= 0)
									{
										psmTrainCode.assignedCharacters.Clear();
									}
									
									//check for room type Training
									if(psmCode.IsTrainingRoom())
									{
										// An officer in a training room works only while the room
										// is not in Training; otherwise the officer keeps their
										// training state. A non-officer is always put into
										// training.
										if(psm._playerType == SVPlayerManager.PLAYER_TYPE.OFFICER)
										{	
											//selected for code red scenario, if training stopped, psm TrainingState mainitained
											if(psmCode.roomState != ShipView.RoomState.Training)
											{
												psm.ChangeState<SVPlayerStateWork>();	
											}
										}
										else
										{
											psm.ChangeState<SVPlayerStateTraining>();	
										}
									}
									else
									{
										psm.ChangeState<SVPlayerStateWork>();	
									}
								}
								break;
							}	/// matched image index
						}	/// loop multiroom
					
				}	/// assigned char codes
				
				//recalibrate timer to cover the characters assigned during room loading
				if (psmCode._timer != null && psmCode.assignedCharacters.Count >1){
					int remainingTimeVal = psmCode._timer.getRemainingTime();
					int divideBy = psmCode.assignedCharacters.Count;
					psmCode._timer.updateTimer(remainingTimeVal - (remainingTimeVal/divideBy));
			    }
					
					psmCode.assignedCharCodes.Clear();
					psmCode.assignedCharCodes = null;
					
					SessionRoomSavedData.Instance().SaveRoomData(psmCode);
				}
				
			}
		
	}
	#endregion WorkCrew
	
	#region Fire
	/// <summary>
	/// Needs fireAlertRoomObj, which CreateFireAlertRoomSelection creates, and does nothing without
	/// it. Random.Range with ints excludes the upper bound, so single cells get x from 30 to 208
	/// and y from -175 to -146. A multi-room parent uses the wider ranges for 2×2, 2×1 and 1×2.
	/// </summary>
	public void CreateFireObject()
	{
		 if(this.fireAlertRoomObj != null)
		 {
			GameObject parentObj = fireAlertRoomObj.transform.Find("Canvas/Frame").gameObject;
			
			GameObject elementFire = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/ShipView/FireFX"));
			elementFire.name = "FireFX";
			elementFire.transform.SetParent(parentObj.transform,false);

			/*
			//x axis for 1 Row - n(30,209i.e.90px) , for 2Rows - n(30,458ie 220)
			//y axis for 1 Col - n(-175,-145ie 30px) , for 2Cols - n(-378,-328ie 50px)
			*/
			
			int xAxis = UnityEngine.Random.Range(30,209);
			int yAxis = UnityEngine.Random.Range(-175,-145);
			
			// Non-parent cells, and parent sizes other than these three, keep the FireFX where it
			// was when it was given its parent.
			if(isMultipleRoom)
			{
				if(getMultiRoomParentRowCol()==this._row.ToString()+","+this._col.ToString())
				{
			        if(multiRoomHeight == 2 && multiRoomWidth == 2)
		            {
			            xAxis = UnityEngine.Random.Range(30,458);
			            yAxis = UnityEngine.Random.Range(-378,-328);
			            CreateFireElements(elementFire,xAxis,yAxis);
		            }
		            else if(multiRoomHeight == 2 && multiRoomWidth == 1)
		            {
			            xAxis = UnityEngine.Random.Range(30,209);
			            yAxis = UnityEngine.Random.Range(-378,-328);
			            CreateFireElements(elementFire,xAxis,yAxis);
		            }
		            else if(multiRoomHeight == 1 && multiRoomWidth == 2)
		            {
			            xAxis = UnityEngine.Random.Range(30,458);
			            yAxis = UnityEngine.Random.Range(-175,-145);
			            CreateFireElements(elementFire,xAxis,yAxis);
		            }
				}
			}
			else
			{
				
				xAxis = UnityEngine.Random.Range(30,209);
			    yAxis = UnityEngine.Random.Range(-175,-145);
				CreateFireElements(elementFire,xAxis,yAxis);
			}
		 }
	}
	
	private void CreateFireElements(GameObject fireObject,int X,int Y)
	{
		fireObject.transform.localPosition = new Vector3(X,Y,0f); 
		fireObject.transform.localScale = Vector3.one;
	
	}
	#endregion Fire
	
	#region Hotspot
	/// <summary>
	/// Only the parent cell gathers hotspots. List.Contains uses HotSpot's equality to decide which
	/// entries are already present.
	/// </summary>
	public void UpdateHotspots(string[] hotspots)
	{
		if(IsParentRoom())
		{
			for (int i = 0; i <hotspots.Length; i++) 
			{
				HotSpot hs = new HotSpot(hotspots[i]);
				if(!hotspotList.Contains(hs))
				{
					hotspotList.Add(hs);
				}
			}
		}
	}
	
	public List<HotSpot> GetHotspots()
	{
		return hotspotList;
	}
	
	/// <summary>
	/// Marks every hotspot as free without removing any.
	/// </summary>
	public void ResetHotspots()
	{
		for(int i = 0;i < hotspotList.Count; i++)
		{
			HotSpot hs =  hotspotList[i];
			hs._isOccupied = false;
		}
	}
	#endregion Hotspot
	
	#region community goals
	public void EnableDisableRoomAnimationBasedOnAssignedCharacter()
	{
	}
	
	
	#endregion community goals
	
	#region Boost
	public void ResetBoostPercentageValues()
	{
		  percentageDilithium  = percentageCommand = percentageResearch = percentagePower = percentageXP = 0; 		
	}
	#endregion Boost
	
	//start rush animation for characters appending after 1.5 seconds
	public IEnumerator StartRushAnimationForCharacters(){
		
		for(int i=0; i < this.assignedCharacters.Count; i++)
		{
			this.assignedCharacters[i].SetRushWork((i + 1) * 2);
			yield return new WaitForSeconds(1.5f);
		}
		
	}
	
	
	/* Created Indicator on Resource Ready For Collection */
	public void ShowIndicatorForResourceReadyStatus()
	{
		if(this.resourceReadyIndicator!=null)
		{
			UnityEngine.Object.Destroy(this.resourceReadyIndicator);
			this.resourceReadyIndicator = null;
		}
		
		this.resourceReadyIndicator = GameObject.Instantiate<GameObject>(Resources.Load("Prefabs/ShipView/ResourceCollectionFX_Anim") as GameObject);
		this.resourceReadyIndicator.transform.SetParent(this.transform);
		this.resourceReadyIndicator.transform.localPosition = new Vector3(0,0.836f,0.5f);
		this.resourceReadyIndicator.transform.localScale = Vector3.one;
		GameObject go = this.resourceReadyIndicator.transform.Find("Canvas/Frame").gameObject;
		
		Color col = Color.white;

		switch(this.roomType)
		{
		case ShipView.RoomType.CommandGenRoom:
			col = Color.yellow;
			break;
		case ShipView.RoomType.PowerGenRoom:
			col = Color.red;
			break;
		case ShipView.RoomType.ResearchGenRoom:
			col = Color.cyan;
			break;
		}
		UnityEngine.UI.Image img = go.transform.Find("ResourceCollection").GetComponent<UnityEngine.UI.Image>();
		img.color = col;
		
		if(isMultipleRoom)
		{
			if(this.IsParentRoom() && getMultiRoomParentRowCol()==this._row.ToString()+","+this._col.ToString())
			{
				CreateFrame(go, multiRoomWidth,multiRoomHeight);
			}
		}
		else
		{
			CreateFrame(go, 1,1);
		}
	}
	
	//collection done by player
	public void HideIndicatorOnResourceCollection()
	{
		if(this.resourceReadyIndicator!=null)
		{
			// Destroyed at once rather than at the end of the frame, so a later Show in the same
			// frame cannot find the old object.
			UnityEngine.Object.DestroyImmediate(this.resourceReadyIndicator);
			this.resourceReadyIndicator = null;
		}
	}
	
	//set frame size to 1 row and col
	public void CreateFrame(GameObject frame,int row,int col)
	{
		float width = 250f;
		float height = 206f; 
		
		frame.GetComponent<RectTransform>().sizeDelta = new Vector2(width * row,height * col);
		frame.transform.parent.parent.gameObject.SetActive(true);
	}
	
	public bool IsTrainingRoom()
	{
		bool isTrainingRoom = false;
		// Five room types count as training rooms.
		if(GetRoomType() == ShipView.RoomType.Training 	|| 
			GetRoomType() == ShipView.RoomType.TrainingCombat || 
			GetRoomType() == ShipView.RoomType.TrainingDioplomacy || 
			GetRoomType() == ShipView.RoomType.TrainingEngineering || 
			GetRoomType() == ShipView.RoomType.TrainingScience
		)
		{
			isTrainingRoom = true;
		}
		return isTrainingRoom;
	}
	
	public bool IsSickbayRoom()
	{
		return this.GetRoomType() == ShipView.RoomType.SickBayRoom;
	}
	
	public bool IsEmptyRoom()
	{
		return this.GetRoomType() == ShipView.RoomType.EmptyRoom;
	}
	
		//For RESIDUAL DAMAGE MANAGEMENT
	public void CreateFireAlertRoomSelection(bool fire = false)
	{
		// Removes the progress overlay before putting the fire overlay in its place.
		if( svroomPrefab!=null )
		{
			GameObject.DestroyImmediate(svroomPrefab);
		}
				
		fireAlertRoomObj = (GameObject) UnityEngine.Object.Instantiate((GameObject) Resources.Load("Prefabs/ShipView/RoomFireAlert")); 
		fireAlertRoomObj.name = "RoomFireAlert";
		fireAlertRoomObj.transform.SetParent(this.transform, false);
		fireAlertRoomObj.transform.localPosition = new Vector3(0f, 0.825f, 0.5f);
		fireAlertRoomObj.transform.localScale = Vector3.one  ;

		GameObject obj = this.fireAlertRoomObj.transform.Find("Canvas/Frame").gameObject;
		if(isMultipleRoom)
		{
			// In a multi-room only the parent cell sizes its frame to the whole room.
			if(getMultiRoomParentRowCol() == this._row.ToString()+","+this._col.ToString())
			{
				CreateFrame(obj,multiRoomWidth,multiRoomHeight);
			}
		}
		else
		{
				CreateFrame(obj,1,1);
		}
	}
	
	#region Hurry
	public int GetCurrentTime()
	{  
	    // Whole seconds since the Unix epoch in UTC, cast to int.
	    System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
	    int cur_time = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
	    return cur_time;
    }
    
	
	
	
	/// <summary>
	/// Returns 100 − min(count × CHANCE_DELTA, 100). With a delta of 20: count 0 gives 100, 1 gives
	/// 80, 2 gives 60, and 5 or more gives 0.
	/// </summary>
	public int  SuccessCalulatorForRush(int count)
	{
		var success_percentageFromCount = (count * CHANCE_DELTA);
		
		if(success_percentageFromCount > MAX_CHANCE){
					success_percentageFromCount = MAX_CHANCE;
		}		
		
		success_percentageFromCount = MAX_CHANCE - success_percentageFromCount;
		
		return success_percentageFromCount;
	}
	
	
	/// <summary>
	/// The rush coroutine. It records the time, waits 4 s, then rolls 1 to 99 against a chance
	/// worked out from the rush count before that count is raised. The first rush has chance 100,
	/// so every roll succeeds. The second has 80, so rolls 1 to 79 succeed. Success finishes the
	/// work timer; failure starts fire alert.
	/// </summary>
	public IEnumerator FireAlert()
	{	
		lastTimeHurry = GetCurrentTime();	
		yield return new WaitForSeconds(TOTAL_RUSH_TIME);		/* wait for the FA GIF to complete before the results */
		// The upper bound is excluded, so the roll is 1 to 99.
		int successChance = UnityEngine.Random.Range(1, MAX_CHANCE);
		
		//update percentage chance based on the rush count
		_successChancePercentage = SuccessCalulatorForRush(_iRushCounter); 
		
		_iRushCounter++;
		if(successChance < _successChancePercentage)
		{
			if((bool)TutorialSessionSavedData.Instance().GetTutorialData("SHIPVIEWCOMPLETED") == true)
			{
				SoundManager.Instance().playSound (SoundManager.SOUND_ID.LOOP_SV, true, true);
			}
			else
			{
				SoundManager.Instance().playSound (SoundManager.SOUND_ID.LOOP_TUTORIAL_BG, true, true);
			}
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_RUSH_SUCCES);
			//start Eureka animation
			if(this.assignedCharacters != null && this.assignedCharacters.Count > 0)
			{
				for(int i=0; i < this.assignedCharacters.Count; i++)
				{
					this.assignedCharacters[i].currentMoveTypeState = SVPlayerStateMachine.EMoveType.EUREKA;
					this.assignedCharacters[i].m_EurekaTimer = new Timer(4, 45, 0, 0);
				}
			}
			
			//show Popup for round success
			CreateSkillIncreasedText(this, LocalizationManager.Instance.GetText("UI_RUSH_SUCCESS_TITLE"), Color.green, new Vector3(Const.FLOAT_TEXTSCALE,Const.FLOAT_TEXTSCALE,Const.FLOAT_TEXTSCALE));
			
			//skip timer to finish work
			if(this._timer != null)
			{
			    // Marking the timer complete and setting it to 0 makes the work finish straight
			    // away.
			    this._timer.isTimerCompleted = true;
			    this._timer.setTimer(0);
			}
			
			Hud.Instance().UpdateRewardsXP(Hud.XP_RUSH_SUCCESS);
			Dictionary<string, object> dicParams = new Dictionary<string, object>();
			dicParams.Add("Room_name", this.label);
			dicParams.Add("Current_level", Hud.Instance()._currentLevel);
			dicParams.Add("Room_level", this.upgradeLevelCount);
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY,STAnalytics.EVENT_NAME.ROOMS_HURRY_SUCCESS,dicParams);		
			STGameManager.Instance().TriggerEconamyTransactionEvents("Room_Hurry_Success",string.Empty,0,0,0,0,null,this.label);
		}
		else
		{
			if((bool)TutorialSessionSavedData.Instance().GetTutorialData("SHIPVIEWCOMPLETED") == true)
			{
				SoundManager.Instance().playSound (SoundManager.SOUND_ID.LOOP_SV, true, true);
			}
			else
			{
				SoundManager.Instance().playSound (SoundManager.SOUND_ID.LOOP_TUTORIAL_BG, true, true);
			}
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_RUSH_FAIL);
			// On failure the rush chain restarts at chance 100. The room is marked Fire, its timer
			// and finish time are dropped, and the fire overlay is created.
			ShipView.Instance().SetFireAlertMode();
			
			this._iRushCounter = 0;
			this._successChancePercentage = 0;
			_roomSelectionType = RoomSelectionType.Fire;
			
			if(_timer!=null)
			{
				_timer.Destroy();
				_timer = null;
			}
			finishTime = 0;
			CreateFireAlertRoomSelection(true);	
			
			Dictionary<string, object> dicParams = new Dictionary<string, object>();
			dicParams.Add("Room_name", this.label);
			dicParams.Add("Current_level", Hud.Instance()._currentLevel);
			dicParams.Add("Room_level", this.upgradeLevelCount);
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY,STAnalytics.EVENT_NAME.ROOMS_HURRY_FAIL,dicParams);
			STGameManager.Instance().TriggerEconamyTransactionEvents("Room_Hurry_Failed",string.Empty,0,0,0,0,null,this.label);
		}
		
		// Both outcomes end every character's rush work, set the room animation back to normal
		// speed, and clear the wait flag.
		for(int i=0; i < this.assignedCharacters.Count; i++)
		{
			this.assignedCharacters[i].ResetRushWork();
		}
		
		if(this.roomAnimationPrefab != null)
		{
			Animator anim = this.roomAnimationPrefab.GetComponent<Animator>();
			anim.speed = 1;
		}
		
		_rushWaitPeriod = false;
		//updates decay state data on change of decay state
		SessionRoomSavedData.Instance().UpdateDecayStateData(this.code, this.GetHealth(), this._iRushCounter, this._fireInstanceCount, this._successChancePercentage);
	}
	#endregion
	
	public enum Floor
	{
		Floor_1,
		Floor_2,
		Floor_3
	}
	
	/// <summary>
	/// Fire is set when a rush fails; Normal is the default.
	/// </summary>
	public enum RoomSelectionType
	{
		None = -1,
		Normal,
		Fire,
		Red,
		Yellow
	}


}
