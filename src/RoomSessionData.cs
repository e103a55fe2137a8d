/*
 * Holds one room's state as public fields with no behaviour of its own; the constructor gives
 * every field a starting value, so a new instance has no null strings and no null list.
 */
using System.Collections;
public class RoomSessionData
{
    /// <summary>
    /// Stage of a room bought from the store (written to roomState by RoomThumbnail).
    /// </summary>
    public enum RoomStatus
    {
        /// <summary>
        /// Only one stage is named here; because the constructor sets roomState to 0, a new
        /// instance does not hold UNPAID until something writes 1 to it.
        /// </summary>
        UNPAID = 1
    }

    public string code;
    public string categoryCode;
    public string label;
    public string resourceType;
    public int roomType;
    public string roomCategory;
    public int boostPercentage;
    public int multiRoomHeight = 1;
    public int multiRoomWidth = 1;
    public bool isMultipleRoom;
    public int _row;
    public int _col;
    public int unlockLevel;
    public bool isUnlocked;
    public int upgradeLevelCount;
    public int hurryRechargeFinishTime;
    public int finishTime;
    public int advancedTime;
    public int pauseTime;
    public string multiParentRowCol;
    public string parentCrew;
    public string assignedCrew;
    /// <summary>
    /// This is an untyped list, so each element comes back as object and must be cast; the
    /// constructor creates it empty, never null.
    /// </summary>
    public ArrayList assignedCrewCodes;
    public bool isInShip;
    public string officerUnderTraining;
    public int roomState, roomPrevState;
    public int roomID;
    public int rushCounter;
    public bool hurryActive;
    public int lastTimeHurry;
    public float health;
    public int roomSelectionType;
    public int fireInstanceCount;
    public int successChancePercentage;
    public bool isAssignable;
    public bool isUpgradable;

    public RoomSessionData()
    {
        code = string.Empty;
        categoryCode = string.Empty;
        label = string.Empty;
        resourceType = string.Empty;
        roomType = 0;
        roomCategory = string.Empty;
        boostPercentage = 0;
        multiRoomHeight = 1;
        multiRoomWidth = 1;
        isMultipleRoom = false;
        _row = 0;
        _col = 0;
        unlockLevel = 0;
        isUnlocked = false;
        upgradeLevelCount = 0;
        finishTime = 0;
        advancedTime = 0;
        pauseTime = 0;
        hurryRechargeFinishTime = 0;
        multiParentRowCol = string.Empty;
        parentCrew = string.Empty;
        assignedCrew = string.Empty;
        assignedCrewCodes = new ArrayList();
        isInShip = false;
        // The chained assignment sets roomState first and then copies that 0 into roomPrevState,
        // so both start equal.
        roomPrevState = roomState = 0;
        roomID = 0;
        officerUnderTraining = string.Empty;
        rushCounter = 0;
        // Unlike the other flags, hurryActive starts true.
        hurryActive = true;
        lastTimeHurry = 0;
        // Health starts at 100.0f.
        health = 100.0f;
        roomSelectionType = 0;
        isAssignable = false;
        isUpgradable = false;
        fireInstanceCount = 0;
        successChancePercentage = 0;

    }
}
