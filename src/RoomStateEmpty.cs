using System.Linq;
using UnityEngine;
using Framework;
using Framework.StateMachine;

/// <summary>
///  Empty state.
/// </summary>
public class RoomStateEmpty : State
{
    private RoomStateMachine _ptrInstance;                                       // pointer to the RoomStateMachine object.                                                                                             
    
    public RoomStateEmpty()
	{

	}//end function RoomStateEmpty

    /// <summary>
    ///  Enter this instance.
    /// </summary>
	public override void Enter()
	{
        base.Enter();

        _ptrInstance = GetMachine<RoomStateMachine>();                           // get the RoomStateMachine object

        // Every field is reset so a new room placed in this cell inherits nothing from the old
        // one.
        _ptrInstance.roomState = ShipView.RoomState.Empty;                       // set the state to EMPTY
        _ptrInstance.roomType = ShipView.RoomType.EmptyRoom;                         // set the roomType to EMPTY
                
        _ptrInstance._spriteRenderer.sprite = ShipView.Instance()._emptyRoomSprite;  // set the sprite 

        _ptrInstance.code = string.Empty;                                            // set the data to empty
        _ptrInstance.categoryCode = string.Empty;                                    // set the data to empty
        _ptrInstance.label = string.Empty;                                           // set the data to empty
        _ptrInstance.description = string.Empty;                                     // set the data to empty
        _ptrInstance.roomID = 0;                                                     // set the roomID to 0
        _ptrInstance.finishTime = 0;                                                 // set the finish time cleared
        _ptrInstance.pauseTime = 0;
        // An empty parent key means this cell belongs to no multi-cell room.
        _ptrInstance.setMultiRoomParentRowCol(string.Empty);                         // no parent room
        _ptrInstance.roomSize = "1x1";                                              // set the size to default
        _ptrInstance.multiRoomHeight = _ptrInstance.multiRoomWidth = 1;              // Set room height and width to default 1x1
        
        _ptrInstance.imageIndex = 0;                                                // set the image index to default (ie., 0)
        _ptrInstance.isMultipleRoom = false;                                        // set the isMultiple flag to false
        _ptrInstance.isInShip = false;
        //Set all rooms false
        _ptrInstance._commandRoomFlag = false;                                      
        _ptrInstance._researchRoomFlag = false;
        _ptrInstance._powerRoomFlag = false;
        _ptrInstance._dilithiumRoomFlag = false;
        _ptrInstance._probeRoomFlag = false;
    
        _ptrInstance._placeRoom = false;                                            // no more need to play the room adding animation
        _ptrInstance._isFromInventory = false;                                      // not coming from inventory.

        _ptrInstance.isFull = false;

        _ptrInstance.parentCrew = _ptrInstance.assignedCrew = _ptrInstance.workingCrewCode = string.Empty;
        _ptrInstance.resourceType = _ptrInstance.roomCategory = string.Empty;
        _ptrInstance.upgradeLevelCount = 0;
        _ptrInstance._iRushCounter = 0;
        _ptrInstance.lastTimeHurry = 0;
        _ptrInstance._health = 0.0f;
        _ptrInstance.probeCounter = 0;
        // The success chance starts back at 100 percent.
        _ptrInstance._successChancePercentage = 100;
        _ptrInstance._roomSelectionType = RoomStateMachine.RoomSelectionType.None;
        _ptrInstance.currentStorageValue = 0;

        _ptrInstance.GetHotspots().Clear();

        if (_ptrInstance._prefabSRParent != null)                                   // destoy the current instance
            GameObject.Destroy(_ptrInstance._prefabSRParent);

        if (_ptrInstance._prefabSRBar != null)                                                                      // destoy the current instance
            GameObject.Destroy(_ptrInstance._prefabSRBar);

        if (_ptrInstance._prefabSRSilo != null)                                                                      // destoy the current instance
            GameObject.Destroy(_ptrInstance._prefabSRSilo);

        if (_ptrInstance.roomAnimationGO != null)
            GameObject.Destroy(_ptrInstance.roomAnimationGO);

        // Animation and collectible children are looked up by name, since other states add them
        // under these names rather than as fields.
        if(_ptrInstance.transform.Find("RoomAnimation") != null)
            GameObject.Destroy(_ptrInstance.transform.Find("RoomAnimation").gameObject);

        if (_ptrInstance.transform.Find("collectibleIcons") != null)
            GameObject.Destroy(_ptrInstance.transform.Find("collectibleIcons").gameObject);

        if (_ptrInstance.fireAlertRoomObj != null)
            GameObject.Destroy(_ptrInstance.fireAlertRoomObj);

        if(_ptrInstance.svroomPrefab != null)
        {
            // This is destroyed at once rather than at frame end so that a new room entering right
            // after does not find the old object.
            GameObject.DestroyImmediate(_ptrInstance.svroomPrefab);
            _ptrInstance.svroomPrefab = null ;
        }

        if (_ptrInstance._timer != null)
        {
            _ptrInstance._timer.Destroy();
            _ptrInstance._timer = null;
        }
        
	}//end function Enter

    /// <summary>
    ///  Continius execution of the instance.
    /// </summary>
	public override void Execute()
	{
        // Only a room placed from the inventory leaves the empty state here; other placements only
        // clear the flag.
        if (_ptrInstance._placeRoom)
        {
            _ptrInstance._placeRoom = false;                                           // play the animation only once.

            if (_ptrInstance._isFromInventory)
            {
                _ptrInstance._isFromInventory = false;

                _ptrInstance.ChangeState<RoomStateIdle>();
            }            
        }
	}//end function Execute

    /// <summary>
    ///  Leave the instance.
    /// </summary>
	public override void Exit()
	{
        base.Exit();
	}//end function Exit
}//end class RoomStateEmpty
