/*
 * Runs one room cell of a friend's ship view as a state machine. AddStates resets the room's
 * fields, registers the room states and starts in the init state; Start then passes a saved-value
 * constant to InitStorageRoomValue, but only for the parent cell of a Bin command, research or
 * power room. A room that spans several cells has one instance per cell, and most storage,
 * hotspot, sick-bay and crew work runs only on the parent instance. The parent is found either by
 * comparing the cell's own "row,col" with multiParentRowCol or by asking FriendShipView for the
 * parent GameObject. Storage keeps currentStorageValue within totalStorageCapacity and resizes a
 * fill bar to match. Crew loading reads saved "code,imageIndex" entries, places each officer in
 * the matching cell, splits the running timer among the crew and saves the room.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework;
using UnityEngine.UI;
using RoomType = FriendShipView.RoomType;
using FriendRoomState = FriendShipView.FriendRoomState;

public class FriendRoomStateMachine : Framework.StateMachine.MachineBehaviour
{

    /// <summary>
    /// Emptied in AddStates and filled by UpdateHotspots on the parent room only, skipping any
    /// entry that Contains reports as already present.
    /// </summary>
    [SerializeField]
    private List<HotSpot> hotspotList;

    public List<SickBed> sickBedList;

    /// <summary>
    /// Set to MAX_HEALTH_POINTS in AddStates and capped at that value by AddHealth; no lower bound
    /// is applied here.
    /// </summary>
    public float _health;

    public float MAX_HEALTH_POINTS = 100.0f;

    public GameObject roomAnimationGO;

    public SpriteRenderer _spriteRenderer;
    public Sprite _uiSprite;
    public Sprite _emptySprite;

    public Text timerText;

    /// <summary>
    /// Multiplies the per-type base value in ChangeStorageRoomCapacityOnLevelUp and gives the
    /// "_lvl" suffix of the clip played by CreateRoomAnimation.
    /// </summary>
    public int upgradeLevelCount;

    public string[] upgradeUnlockLevels;

    public bool _placeRoom;

    public bool bMoveRoom = false;

    public bool _isRoomStatic = false;

    public List<Vector3> randomPosInRoom = new List<Vector3>();

    public SVPlayerStateMachine playerAssigned;

    public List<SVPlayerStateMachine> officersList;

    /// <summary>
    /// Crew working in this room. Start creates the list if it is null,
    /// AssignCharacterToRoomWhenLoading fills it on the parent room, and its count divides the
    /// remaining timer.
    /// </summary>
    public List<SVPlayerStateMachine> assignedCharacters;

    /// <summary>
    /// Saved entries of the form "playerCode,imageIndex". AssignCharacterToRoomWhenLoading reads
    /// them once and then sets the list to null.
    /// </summary>
    public List<string> assignedCharCodes;

    public GameObject _prefabSRParent;

    public GameObject _prefabSRBar;

    public GameObject _prefabSRSilo;

    public GameObject _collectibleIcon;

    public GameObject _skillText;

    public GameObject _roomToMove;

    public GameObject roomplaceIndicator;

    public bool assignCrewOnceForWorkSchedule = false;

    /// <summary>
    /// If this is null when crew are loaded, the saved crew codes are dropped instead of placed.
    /// </summary>
    public Timer _timer;

    /// <summary>
    /// Compared with the index part of each saved crew entry to choose which cell an officer is
    /// placed in.
    /// </summary>
    public int imageIndex;

    public string code;

    public string categoryCode;

    public string label;

    public string description;

    public FriendShipView.RoomType roomType;

    public string roomCategory;

    public string resourceType;

    public bool isMultipleRoom;

    /// <summary>
    /// "row,col" of the parent cell of a multi-cell room. A cell is the parent when its own _row +
    /// "," + _col equals this string.
    /// </summary>
    public string multiParentRowCol;

    public int roomIndex;

    public int multiRoomHeight = 1, multiRoomWidth = 1;

    public int _index;

    public int _row;

    public int _col;

    public int hurryRechargeFinishTime;

    /// <summary>
    /// AssignCharacterToRoomWhenLoading does nothing unless this value is above zero.
    /// </summary>
    public int finishTime;

    public int advancedTime;

    public int pauseTime;

    public int damageTime;

    public string hotspots = string.Empty;

    /// <summary>
    /// Set to the code of the officer placed into this cell while crew are loaded.
    /// </summary>
    public string workingCrewCode = string.Empty;

    public FriendShipView.FriendRoomState roomState;

    public FriendShipView.FriendRoomState roomPrevState;

    public bool _commandRoomFlag;

    public bool _powerRoomFlag;

    public bool _researchRoomFlag;

    public bool _dilithiumRoomFlag;

    public bool _probeRoomFlag;

    public int boostPercentage;

    public string roomSize;

    public Cost roomCost;

    public int unlockLevel;
    public bool isUnlocked;
    public bool isAssignable;
    public bool isUpgradable;

    public string parentCrew = string.Empty;

    public List<string> parentCrewCodes;

    public bool isInShip;
    public int roomID;

    public bool isRewardCollectedRoomTypeUnlock;

    public string assignedCrew = string.Empty;
    public string officerUnderTraining = string.Empty;

    public int upgradeCost = 2;
    public int repairCost = 2;
    public int speedupCost = 2;

    public int percentageCommand;

    public int percentageResearch;

    public int percentagePower;

    public int percentageXP;

    public int percentageDilithium;

    public List<string> boostRoomsListConnected;

    /// <summary>
    /// Set to the base value times upgradeLevelCount for Bin storage rooms. It is also the
    /// denominator of the fill-bar fraction.
    /// </summary>
    public int totalStorageCapacity;

    /// <summary>
    /// Kept between its current value and totalStorageCapacity by
    /// StoreCollectedResourceInStorageRoom.
    /// </summary>
    public int currentStorageValue;


    private GameObject storedResourceInStorageRoom;


    /// <summary>
    /// Number of beds built in a sick bay, and the limit on admitted officers.
    /// </summary>
    public int maxSickBedCapacity = 4;
    /// <summary>
    /// Cached Image from under SVRooms_AnimationBar. It is looked up on the first bar update that
    /// finds the bar.
    /// </summary>
    private Image fillingFrame;
    /// <summary>
    /// Full height of the fill bar. The shown height is the stored fraction times this value.
    /// </summary>
    public int fillingFrameHeightOffset;

    /// <summary>
    /// Set when storage reaches or passes capacity after a store attempt.
    /// </summary>
    public bool isFull;
    public List<SVPlayerStateMachine> admittedSickOfficersList;
    /// <summary>
    /// Target position, distance and start time for the floating skill text; all three are set by
    /// CreateSkillIncreasedText.
    /// </summary>
    public Vector3 _distanceToReach;
    public float journeyLength;
    public float startTime;

    /// <summary>
    /// svroomPrefab holds one overlay instance that createRoomAnimPrefab reuses.
    /// roomAnimationPrefab holds the last prefab looked up by CreateRoomAnimation.
    /// </summary>
    public GameObject svroomPrefab, roomAnimationPrefab;

    public float GetHealth()
    {
        return _health;
    }

    /// <summary>
    /// Adds the delta, then clamps at MAX_HEALTH_POINTS. For example, 95 + 10 gives 100, while 40 -
    /// 10 gives 30 with no clamp.
    /// </summary>
    public void AddHealth(float healthDelta)
    {
        _health += healthDelta;
        if (_health >= MAX_HEALTH_POINTS)
        {
            _health = MAX_HEALTH_POINTS;
        }
    }



    /// <summary>
    /// Resets state, health and hotspot fields, then registers ten state types. FriendRoomStateInit
    /// becomes the initial state, even though roomState is set to Empty here.
    /// </summary>
    public override void AddStates()
    {
        roomState = FriendRoomState.Empty;
        _health = MAX_HEALTH_POINTS;
        _spriteRenderer = new SpriteRenderer();
        parentCrewCodes = new List<string>();



        hotspotList = new List<HotSpot>();
        AddState<FriendRoomStateEmpty>();
        AddState<FriendRoomStateIdle>();
        AddState<FriendRoomStateConstructing>();
        AddState<FriendRoomStateCollection>();
        AddState<FriendRoomStateAssisgned>();
        AddState<FriendRoomStateUpgrade>();
        AddState<FriendRoomStateRepair>();
        AddState<FriendRoomStateTraining>();
        AddState<FriendRoomStateInit>();
        AddState<FriendRoomStateGenerate>();
        SetInitialState<FriendRoomStateInit>();
    }
    /// <summary>
    /// Forces unit scale and makes sure assignedCharacters exists before any crew are added.
    /// </summary>
    public override void Start()
    {
        base.Start();
        transform.localScale = Vector3.one;
        if (assignedCharacters == null)
        {
            assignedCharacters = new List<SVPlayerStateMachine>();
        }
        // This check passes only on the parent cell. For a cell at row 2, col 3 the compared
        // string is "2,3". Room types other than the three Bin rooms fall through the switch
        // untouched.
        if (getMultiRoomParentRowCol() == _row + "," + _col)
        {
            switch (GetRoomType())
            {
                case FriendShipView.RoomType.BinCommandRoom:
                    InitStorageRoomValue(Const.COMMAND_STORAGE_ROOM_SAVED_VALUE);
                    break;
                case FriendShipView.RoomType.BinResearchRoom:
                    InitStorageRoomValue(Const.RESEARCH_STORAGE_ROOM_SAVED_VALUE);
                    break;
                case FriendShipView.RoomType.BinPowerRoom:
                    InitStorageRoomValue(Const.POWER_STORAGE_ROOM_SAVED_VALUE);
                    break;
            }
        }
    }

    /// <summary>
    /// Asks FriendShipView for the parent GameObject of this cell and returns true only when that
    /// object is this cell's own GameObject.
    /// </summary>
    public bool IsParentRoom()
    {
        bool _result = false;
        GameObject parentRoom = (GameObject)FriendShipView.Instance().getParentRoom(gameObject);
        if (parentRoom.Equals(gameObject))
        {
            _result = true;
        }
        else
        {
            _result = false;
        }
        return _result;
    }

    public void InitStorageRoomValue(int _currentStorageValue)
    {
    }

    public void InitStoredResourceBarInStorageRoom()
    {
    }

    /// <summary>
    /// Resizes the fill image to match the stored fraction. It works only on the parent room, and
    /// only when the animation object has an SVRooms_AnimationBar child.
    /// </summary>
    void UpdateStoredResourceBarInStorageRoom()
    {
        if (!IsParentRoom()) { return; }

        if (roomAnimationGO != null && roomAnimationGO.transform.Find("SVRooms_AnimationBar") != null)
        {
            // The cast to float keeps a partial fill from being cut to 0 by integer division.
            // Non-Bin rooms keep a factor of 0, so their bar has zero height. For example, 30 of
            // 120 stored gives 0.25, and with fillingFrameHeightOffset 200 the bar is 50 high.
            float percentBarFactor = 0.0f;
            if (roomType == RoomType.BinCommandRoom || roomType == RoomType.BinResearchRoom || roomType == RoomType.BinPowerRoom)
            {
                percentBarFactor = (float)currentStorageValue / totalStorageCapacity;
            }
            if (fillingFrame == null)
            {
                fillingFrame = roomAnimationGO.transform.Find("SVRooms_AnimationBar").GetComponentInChildren<Image>();
            }
            // Only the height changes. The width is carried over from the image's current rect.
            fillingFrame.rectTransform.sizeDelta = new Vector2(fillingFrame.rectTransform.rect.width, percentBarFactor * fillingFrameHeightOffset);
        }
    }

    /// <summary>
    /// Adds resources up to capacity and returns the amount that did not fit. Cells that are not
    /// the parent store nothing and return 0.
    /// </summary>
    public int StoreCollectedResourceInStorageRoom(int resourceAmount)
    {
        int restResource = 0;
        if (IsParentRoom())
        {
            if (currentStorageValue < totalStorageCapacity)
            {
                // With 90 of 100 stored, adding 25 takes the else branch: storage becomes 100 and
                // 15 is returned. If storage is already at 100, all 25 are returned unchanged.
                if (currentStorageValue + resourceAmount <= totalStorageCapacity)
                {
                    currentStorageValue += resourceAmount;
                }
                else
                {
                    restResource = (currentStorageValue + resourceAmount) - totalStorageCapacity;
                    currentStorageValue = totalStorageCapacity;
                }
            }
            else
            {
                restResource = resourceAmount;
            }

            // The bar is refreshed after every store attempt on the parent, even when nothing was
            // added.
            UpdateStoredResourceBarInStorageRoom();

            if (currentStorageValue >= totalStorageCapacity)
            {
                isFull = true;
            }
        }
        return restResource;
    }

    /// <summary>
    /// Recomputes capacity as the base value times the level. For example, a base of 500 at level 3
    /// gives 1500. currentStorageValue and isFull are left as they are.
    /// </summary>
    public void ChangeStorageRoomCapacityOnLevelUp()
    {
        if (!IsParentRoom()) { return; }
        switch (roomType)
        {
            case RoomType.BinCommandRoom:
                totalStorageCapacity = Const.COMMAND_STORAGE_ROOM_BASE_VALUE * upgradeLevelCount;
                break;
            case RoomType.BinResearchRoom:
                totalStorageCapacity = Const.RESEARCH_STORAGE_ROOM_BASE_VALUE * upgradeLevelCount;
                break;
            case RoomType.BinPowerRoom:
                totalStorageCapacity = Const.POWER_STORAGE_ROOM_BASE_VALUE * upgradeLevelCount;
                break;
        }
        UpdateStoredResourceBarInStorageRoom();
    }

    /// <summary>
    /// Replaces both sick-bay lists with empty ones every time, then builds beds only when this is
    /// the parent cell of a sick bay.
    /// </summary>
    void InitSickBay()
    {
        sickBedList = new List<SickBed>();
        admittedSickOfficersList = new List<SVPlayerStateMachine>();
        if (roomType == RoomType.SickBayRoom && gameObject.Equals(FriendShipView.Instance().getParentRoom(gameObject)))
        {
            InitSickBedInSickBayRoom();
        }
    }

    /// <summary>
    /// Loads the SickBed prefab maxSickBedCapacity times, names the beds BED_0, BED_1 and so on,
    /// parents them to this room, and lines them up along x.
    /// </summary>
    void InitSickBedInSickBayRoom()
    {
        for (int i = 0; i < maxSickBedCapacity; i++)
        {
            GameObject sickBedGO = (GameObject)Instantiate(Resources.Load("Prefabs/ShipView/SickBed"));
            sickBedGO.name = "BED_" + i;
            SickBed sickBed = sickBedGO.GetComponent<SickBed>();
            sickBed.transform.SetParent(transform);
            sickBed.transform.localScale = new Vector3(0.02f, 0.02f, 1);
            // Uses the bed count before this bed is added, so bed i sits at offset.x * (1 + 1.4
            // i). For example, with offset.x 0.1 the four beds are at 0.1, 0.24, 0.38 and 0.52.
            sickBed.transform.localPosition = new Vector3((Const.SV_SICKBED_OFFSET.x * (sickBedList.Count * 1.4f)) + Const.SV_SICKBED_OFFSET.x, Const.SV_SICKBED_OFFSET.y, Const.SV_SICKBED_OFFSET.z);
            if (!sickBedList.Contains(sickBed))
            {
                sickBedList.Add(sickBed);
            }
        }
    }

    /// <summary>
    /// Moves the officer onto the first empty bed, marks that bed occupied and records it on the
    /// officer. Admission is refused only once the admitted count reaches capacity. If no bed is
    /// empty, the officer is still added to the list, without a bed.
    /// </summary>
    public void PlaceSickOfficerInSickBay(SVPlayerStateMachine psm)
    {
        if (admittedSickOfficersList.Count < maxSickBedCapacity)
        {
            for (int i = 0; i < sickBedList.Count; i++)
            {
                if (sickBedList[i].GetComponent<SickBed>().isEmpty)
                {
                    psm.transform.position = sickBedList[i].transform.position;
                    sickBedList[i].GetComponent<SickBed>().Occupy(psm);
                    psm.allotedSickBed = sickBedList[i];
                    break;
                }
            }
            // The Contains check keeps a single entry per officer when the same officer is placed
            // again.
            if (!admittedSickOfficersList.Contains(psm))
            {
                admittedSickOfficersList.Add(psm);
            }
        }
    }

    /// <summary>
    /// When showing, only occupied beds get the speed-up option. When hiding, it is cleared on
    /// every bed.
    /// </summary>
    public void ShowSpeedUpButtoninSickBayRoom(bool shouldShow)
    {
        if (shouldShow)
        {
            for (int i = 0; i < sickBedList.Count; i++)
            {
                sickBedList[i].ShowSpeedUpOption(!sickBedList[i].isEmpty);
            }
        }
        else
        {
            for (int i = 0; i < sickBedList.Count; i++)
            {
                sickBedList[i].ShowSpeedUpOption(false);
            }
        }
    }

    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Creates the room animation only once, while roomAnimationGO is null, and never for empty
    /// rooms. A multi-cell room gets it only on its parent cell.
    /// </summary>
    public void AddRoomAnimations()
    {
        if (roomType == FriendShipView.RoomType.EmptyRoom)
            return;
        if (roomAnimationGO == null)
        {
            if (isMultipleRoom)
            {
                if (getMultiRoomParentRowCol() == _row + "," + _col)
                {
                    CreateRoomAnimation(gameObject, this);
                }
            }
            else
            {
                CreateRoomAnimation(gameObject, this);
            }
        }

    }

    void ReadCustomRoomProperties()
    {
        roomType = RoomType.EmptyRoom;
    }

    public FriendRoomState GetRoomState()
    {
        return roomState;
    }

    public RoomType GetRoomType()
    {
        return roomType;
    }

    /// <summary>
    /// Spawns floating text under rsm, centred on the room's footprint, and destroys it after 2
    /// seconds.
    /// </summary>
    public void CreateSkillIncreasedText(FriendRoomStateMachine rsm, string skillText, Color color, Vector3 v3)
    {
        _skillText = Instantiate(Resources.Load("Prefabs/ShipView/LevelTextPrefab", typeof(GameObject))) as GameObject;
        _skillText.name = skillText;
        _skillText.tag = "LevelTextPrefab";
        _skillText.transform.SetParent(rsm.transform);
        _skillText.GetComponent<Transform>().localScale = v3;
        // For a room 2 wide and 1 high, x = 1 and y = 1 - 0.5 = 0.5. A room 2 high gives y = 0.
        float xPos = 0.5f * multiRoomWidth;
        float yPos = 1 - 0.5f * multiRoomHeight;
        Vector3 pos = new Vector3(xPos, yPos, 0.5f);
        _skillText.GetComponent<Transform>().localPosition = pos;
        _skillText.GetComponent<TextMesh>().text = skillText;
        _skillText.GetComponent<TextMesh>().color = color;
        Vector3 _currentPos = _skillText.GetComponent<Transform>().localPosition;
        // Records a target 0.45 units above the start, the distance to it and the start time, so
        // later code can move the text.
        _distanceToReach = new Vector3(_currentPos.x, _currentPos.y + 0.45f, _currentPos.z);
        journeyLength = Vector3.Distance(_skillText.transform.position, _distanceToReach);
        startTime = Time.time;
        Destroy(_skillText, 2.0f);
    }

    /// <summary>
    /// Instantiates the overlay on the first call and reuses it after that. Each call re-parents,
    /// repositions and reconfigures the same instance.
    /// </summary>
    public GameObject createRoomAnimPrefab(string taskName, Color overlayColor, bool playAnim = true)
    {
        if (svroomPrefab == null)
            svroomPrefab = Instantiate(Resources.Load("Prefabs/ShipView/SVRooms_Anim")) as GameObject;
        svroomPrefab.transform.parent = transform;
        svroomPrefab.transform.localPosition = new Vector3(0, 0.825f, 0.5f);
        svroomPrefab.transform.localScale = Vector3.one;

        svroomPrefab.GetComponent<SpriteRenderer>().sortingOrder = 1999;
        svroomPrefab.GetComponent<SpriteRenderer>().color = Color.green;

        float width = 250.0f;
        float height = 206.0f;
        // The frame scales with the room's footprint at 250 by 206 per cell, so a room 2 wide and
        // 1 high gets 500 by 206.
        svroomPrefab.transform.Find("Canvas/Frame").GetComponent<RectTransform>().sizeDelta = new Vector2(width * multiRoomWidth, height * multiRoomHeight);

        svroomPrefab.transform.Find("Canvas/Frame/Overlay").GetComponent<Image>().color = overlayColor;
        Transform textParent = svroomPrefab.transform.Find("Canvas/Frame/Process Bg/Txt panel");
        // Every child of the text panel shows the same task name.
        for (int i = 0; i < textParent.childCount; i++)
        {
            textParent.GetChild(i).GetComponent<Text>().text = taskName;
        }
        // When playAnim is false, the process Animator is disabled as a whole instead of a clip
        // being stopped.
        if (!playAnim)
        {
            svroomPrefab.transform.Find("Canvas/Frame/Process Bg").GetComponent<Animator>().enabled = false;
        }
        else
        {
            svroomPrefab.transform.Find("Canvas/Frame/Process Bg").GetComponent<Animator>().Play("RoomProcess");
        }

        return svroomPrefab;
    }

    /// <summary>
    /// Plays the state whose name is code + "_lvl" + level; for code X at level 2 that is "X_lvl2".
    /// It does nothing if the instance has no animation object.
    /// </summary>
    public void PlayRoomAnimation(FriendRoomStateMachine instance, string code, int levelNum)
    {
        if (instance.roomAnimationGO != null)
        {
            Animator animator = instance.roomAnimationGO.GetComponent<Animator>();
            animator.Play(Animator.StringToHash(code + "_lvl" + levelNum));
        }
    }

    /// <summary>
    /// Looks up the prefab by room code, or by the room type's name when the code is null.
    /// </summary>
    public void CreateRoomAnimation(GameObject roomName, FriendRoomStateMachine roomcode)
    {
        if (roomcode.code != null)
        {
            roomAnimationPrefab = ResourceDatabase.Instance().GetPrefab(roomcode.code);
        }
        else
        {
            roomAnimationPrefab = ResourceDatabase.Instance().GetPrefab(roomcode.roomType.ToString());
        }
        // If no prefab is found, a fixed fallback prefab is stored and the method returns without
        // instantiating anything, so roomAnimationGO stays null.
        if (roomAnimationPrefab == null)
        {
            roomAnimationPrefab = ResourceDatabase.Instance().GetPrefab("o163");
            return;
        }

        GameObject tempPrefab = (GameObject)Instantiate(roomAnimationPrefab);
        tempPrefab.transform.SetParent(roomName.transform, false);

        // Static rooms of four types get fixed local offsets. Other static rooms, and all
        // non-static rooms, keep the position set by the prefab.
        if (_isRoomStatic)
        {
            if (roomType == RoomType.SickBayRoom)
            {
                tempPrefab.transform.localPosition = new Vector3(0.501f, 0.416f, 0.0f);
            }
            else if (roomType == RoomType.BridgeRoom)
            {
                tempPrefab.transform.localPosition = new Vector3(0.512f, 0.415f, 0.0f);
            }
            else if (roomType == RoomType.EngineeringRoom)
            {
                tempPrefab.transform.localPosition = new Vector3(0.501f, 0.417f, 0.0f);
            }
            else if (roomType == RoomType.TransporterRoom)
            {
                tempPrefab.transform.localPosition = new Vector3(0.501f, 0.416f, 0.0f);
            }
        }



        roomAnimationGO = tempPrefab;
        tempPrefab.name = "RoomAnimation";
        PlayRoomAnimation(this, code, upgradeLevelCount);

    }

    public void setMultiRoomParentRowCol(string refRowCol)
    {
        multiParentRowCol = refRowCol;
    }

    public string getMultiRoomParentRowCol()
    {
        return multiParentRowCol;
    }

    /// <summary>
    /// Restores crew saved on the parent room while a job is pending. Each saved entry places an
    /// officer into the cell with the matching imageIndex, removes the officer from its previous
    /// room's crew, and sets a training or work state according to the room type.
    /// </summary>
    public void AssignCharacterToRoomWhenLoading()
    {
        if (finishTime > 0)
        {
            FriendRoomStateMachine parentRsm = FriendShipView.Instance().getParentRoom(transform.gameObject).GetComponent<FriendRoomStateMachine>();
            if (parentRsm.assignedCharCodes != null)
            {
                // With no running timer, the saved codes are cleared, so the loop below has
                // nothing to place.
                if (parentRsm._timer == null)
                    parentRsm.assignedCharCodes.Clear();
                for (int i = 0; i < parentRsm.assignedCharCodes.Count; i++)
                {
                    // Entries split into player code and cell index. An empty index part means
                    // cell 0.
                    string[] data = parentRsm.assignedCharCodes[i].Split(',');
                    string playerCode = data[0];
                    string imageIndex = data[1];
                    int index = 0;
                    if (!string.IsNullOrEmpty(imageIndex))
                    {
                        index = int.Parse(imageIndex);
                    }

                    List<FriendRoomStateMachine> roomsList = FriendShipView.Instance().getRoomsContainedByMultipleRoom(parentRsm);
                    for (int j = 0; j < roomsList.Count; j++)
                    {
                        // Only the first matching cell is used for each officer; the break ends
                        // the cell search.
                        if (index == roomsList[j].imageIndex)
                        {
                            SVPlayerStateMachine svPlayer = SVPlayerManager.Instance().getPlayer(playerCode);
                            SVPlayerManager.Instance().MovePlayerDirectlyToRoom(roomsList[j], svPlayer);
                            parentRsm.assignedCharacters.Add(svPlayer);
                            roomsList[j].workingCrewCode = svPlayer.code;

                            FriendRoomStateMachine crewPreviousRoom = svPlayer._crewRoomParent.GetComponent<FriendRoomStateMachine>();
                            if (crewPreviousRoom.assignedCharacters.Contains(svPlayer))
                            {
                                crewPreviousRoom.assignedCharacters.Remove(svPlayer);
                            }

                            if (crewPreviousRoom.assignedCharacters.Count <= 0)
                            {
                                crewPreviousRoom.assignedCharacters.Clear();
                            }
                            if (parentRsm.GetRoomType() == RoomType.Training
                                || parentRsm.GetRoomType() == RoomType.TrainingCombat
                                || parentRsm.GetRoomType() == RoomType.TrainingDioplomacy
                                || parentRsm.GetRoomType() == RoomType.TrainingEngineering
                                || parentRsm.GetRoomType() == RoomType.TrainingScience)
                            {
                                svPlayer.ChangeState<SVPlayerStateTraining>();
                            }
                            else
                            {
                                svPlayer.ChangeState<SVPlayerStateWork>();
                            }
                            break;
                        }
                    }
                }
                // With more than one worker, the remaining time is divided by the crew count using
                // integer division. For example, 100 seconds with 3 workers leaves 33.
                if (parentRsm._timer != null && parentRsm.assignedCharacters.Count > 1)
                {
                    int remainingTime = parentRsm._timer.getRemainingTime();
                    int divisions = parentRsm.assignedCharacters.Count;
                    parentRsm._timer.updateTimer(remainingTime / divisions);
                }

                // Clearing and nulling the codes makes later calls skip the restore.
                parentRsm.assignedCharCodes.Clear();
                parentRsm.assignedCharCodes = null;
                SessionRoomSavedData.Instance().saveRoomData(parentRsm);// to save newly loaded characters in this room
            }
        }
    }

    /// <summary>
    /// Adds a HotSpot for each id string, on the parent room only.
    /// </summary>
    public void UpdateHotspots(string[] hotspots)
    {
        if (IsParentRoom())
        {
            for (int i = 0; i < hotspots.Length; i++)
            {
                HotSpot id = new HotSpot(hotspots[i]);
                if (!hotspotList.Contains(id))
                {
                    hotspotList.Add(id);
                }
            }
        }
    }

    public List<HotSpot> GetHotspots()
    {
        return hotspotList;
    }

    public void ResetHotspots()
    {
        for (int i = 0; i < hotspotList.Count; i++)
        {
            HotSpot hs = hotspotList[i];
            hs._isOccupied = false;
        }
    }
}
