/*
 * Plain data records for saving a game session: the player, enemies, collectibles, completed
 * objectives and several kinds of interactive devices. Each class is marked System.Serializable,
 * so Unity's serializer can write and read its public fields, and it holds no logic beyond a
 * constructor that sets default values. A fresh instance therefore describes a neutral record
 * until its fields are filled from live game state.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

#region Player
[System.Serializable]
public class SessionAMPlayerData
{
    public int currentState;

    public Vector3 position;
    public int index;
    public int row;
    public int col;

    public bool isInCombat;

    public int actionPoint;
    public int healthPoint;

    public int activePlayerIndex;
    public int currentPlayer;

    public bool isAlive;

    public bool isInEnemyRange;
    public bool isPlayerSelectable;

    public bool isActive;

    /// <summary>
    /// Default Constructor
    /// </summary>
    public SessionAMPlayerData() {
        // Every field starts at zero or false, so an unfilled record reads as a dead, inactive,
        // non-selectable unit at the origin in cell (0,0), out of combat and out of enemy range.
        this.position = Vector3.zero;
        this.currentState = 0;
        this.index = 0;
        this.row = 0;
        this.col = 0;

        this.isInCombat = false;
        this.actionPoint = 0;
        this.healthPoint = 0;

        this.activePlayerIndex = 0;
        this.currentPlayer = 0;

        this.isAlive = false;

        this.isInEnemyRange = false;
        this.isPlayerSelectable = false;

        this.isActive = false;
    }
}
#endregion

#region Enemies
/// <summary>
/// Enemy records share the player's layout but add diplomacy, race, difficulty and friend flags,
/// and drop the active-player fields.
/// </summary>
[System.Serializable]
public class SessionAMEnemyData
{
    public int currentState;

    public Vector3 position;
    public int index;
    public int row;
    public int col;

    public bool isInCombat;
    public bool isInDiplomacy;

    public int actionPoint;
    public int healthPoint;

    public bool isAlive;
    public string enemyRace;

    public int difficultyLevel;

    public bool bIsActive;
    public bool bIsEnemySelectable;
    public bool isFriend;

    /// <summary>
    /// Default Constructor
    /// </summary>
    public SessionAMEnemyData() {
        this.position = Vector3.zero;
        this.currentState = 0;
        this.index = 0;
        this.row = 0;
        this.col = 0;

        this.isInCombat = false;
        this.isInDiplomacy = false;
        this.actionPoint = 0;
        this.healthPoint = 0;

        this.isAlive = false;
        // The race starts as string.Empty rather than null, so a default record still carries a
        // string value.
        this.enemyRace = string.Empty;

        this.difficultyLevel = 0;

        this.bIsActive = false;
        this.bIsEnemySelectable = false;
        this.isFriend = false;
    }
}
#endregion
#region Collectibles
[System.Serializable]
public class SessionAMCollectibleData
{

    public string type;
    public int index;
    public bool collected;
    public int row;
    public int col;
    /// <summary>
    /// Default Constructor
    /// </summary>
    public SessionAMCollectibleData()
    {

        // Unlike the player and enemy records, index, row and col default to -1 rather than 0, so
        // a default collectible can be told apart from one in slot 0 or cell (0,0).
        this.type = string.Empty;
        this.index = -1;
        this.collected = false;
        this.row = -1;
        this.col = -1;

    }
}
#endregion

#region Objectives
[System.Serializable]
public class SessionAMObjectivesData
{
    /// <summary>
    /// A new instance starts with an empty list rather than null, so callers can add entries
    /// without a null check.
    /// </summary>
    public List<int> objectiveCompletedList;
    /// <summary>
    /// Default Constructor
    /// </summary>
    public SessionAMObjectivesData() {
        this.objectiveCompletedList = new List<int>();
    }
}
#endregion

#region Devices
[System.Serializable]
public class SessionAMAlienDeviceData
{
    public int alienDeviceOrder;//pos in list of alien devices
    public bool isInteractedWithPlayer;
    public int index;
    public int deviceState;
    public bool isScienceDone;
    public bool isEngineeringDone;
    public SessionAMAlienDeviceData()
    {
        this.alienDeviceOrder = 0;
        this.isInteractedWithPlayer = false;
        this.isScienceDone = false;
        this.isEngineeringDone = false;
        // deviceState and index start at -1, distinct from a zero-based value, while the order
        // field starts at 0.
        this.deviceState = -1;
        this.index = -1;
    }
}
/// <summary>
/// Same fields as the alien device record, plus an isActive flag that starts false.
/// </summary>
[System.Serializable]
public class SessionAMAlienTransporterData
{
    public int alienTransponderOrder;//pos in list of alien transporter
    public bool isInteractedWithPlayer;
    public int index;
    public int deviceState;
    public bool isScienceDone;
    public bool isEngineeringDone;
    public bool isActive;
    public SessionAMAlienTransporterData()
    {
        this.alienTransponderOrder = 0;
        this.isInteractedWithPlayer = false;
        this.isScienceDone = false;
        this.isEngineeringDone = false;
        this.isActive = false;
        this.deviceState = -1;
        this.index = -1;
    }
}
/// <summary>
/// Unlike the two alien records, a blockage tracks combat instead of science and has no order
/// field.
/// </summary>
[System.Serializable]
public class SessionAMBlockageData
{
    public bool isInteractedWithPlayer;
    public int index;
    public int deviceState;
    public bool isCombatDone;
    public bool isEngineeringDone;
    public bool isActive;
    public SessionAMBlockageData()
    {
        this.isInteractedWithPlayer = false;
        this.isCombatDone = false;
        this.isEngineeringDone = false;
        this.isActive = false;
        this.deviceState = -1;
        this.index = -1;
    }
}
/// <summary>
/// Matches the alien device record except that it has no order field; state and index still default
/// to -1.
/// </summary>
[System.Serializable]
public class SessionAMDilOutData
{
    public bool isInteractedWithPlayer;
    public int index;
    public int deviceState;
    public bool isScienceDone;
    public bool isEngineeringDone;
    public SessionAMDilOutData()
    {
        this.isInteractedWithPlayer = false;
        this.isScienceDone = false;
        this.isEngineeringDone = false;
        this.deviceState = -1;
        this.index = -1;
    }
}
#endregion
