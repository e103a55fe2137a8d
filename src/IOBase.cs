/*
 * Base for interactable objects on the map: a state machine behaviour carrying shared health,
 * tile, range and action data. Its AddStates is empty, and subclasses such as CloakedStateMachine
 * override it to register their states.
 */
using Framework.StateMachine;
using System.Collections.Generic;
using UnityEngine;

public class IOBase : MachineBehaviour
{
    public int ID { get; set; }
    /// <summary>
    /// Declaring name here hides UnityEngine.Object.name for code typed as IOBase.
    /// </summary>
    public string name { get; set; }
    public int health { get; set; }
    public GameObject healthBar { get; set; }
    public int maxHealth { get; set; }
    public GameObject currentTile { get; set; }
    public IOResults result { get; set; }
    public ActionType actionType { get; set; }

    public IORelationship relationship { get; set; }
    public IOActivity currentActivity { get; set; }
    public int firstTileRange { get; set; }
    public int secondTileRange { get; set; }
    public GameObject tileRangeObject;
    public GameObject crossHair { get; set; }
    public List<PlayerStateMachine> inRangePlayersList;
    public List<EnemyStateMachine> inRangeESMList;

    public override void AddStates()
    {
    }
}
