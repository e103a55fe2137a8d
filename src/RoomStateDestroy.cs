/*
 * Tears a room down and leaves it ready to be reused. Enter clears the storage-bar objects and any
 * crew, lowers the stored purchase count, and, for a room placed in the ship, refunds part of its
 * cost and removes it from the ship and the save list. It records the room's stored amount and
 * then switches the machine to RoomStateEmpty. Exit hands that recorded amount to the remaining
 * storage rooms.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;
using Framework.StateMachine;

/// <summary>
///  Destroy room state.
/// </summary>
public class RoomStateDestroy : State
{
    private RoomStateMachine _ptrInstance;                                       // pointer to the RoomStateMachine object.            
    /// <summary>
    /// Set only in Enter, from the storage room's current stored value. It stays 0 for any other
    /// room type.
    /// </summary>
    int _iGeneratedResource = 0;                                                 // resource generated for this room.
 
    public RoomStateDestroy()
	{

	}//end function RoomStateDestroy

    /// <summary>
    /// Add resources for room destroyed (ie., 25% of cost by default).
    /// </summary>
    /// <param name="income">Actual room cost.</param>
    void addResourcesForRoomDestroyed(Cost income)
    {
        if (IsParentRoom())
        {
            // The refund is cost divided by this divisor. A value of 0 counts as unset and falls
            // back to 4, which gives 25%.
            float fCost = MVController.Instance().getFloatValueBasedOnKey("RoomsResaleCost");
            if (0 == fCost)
            {
                fCost = 4f;
            }

            // Each share is truncated by the int cast. For example, 1001 command divided by 4 is
            // 250.25, so 250 is refunded.
            int iCommand = (int)(income.command / fCost);
            int iResearch = (int)(income.research / fCost);
            int iPower = (int)(income.power / fCost);
            int iDilithium = (int)(income.dilithium / fCost);

            Hud.Instance().UpdateResources(iCommand,
                    iResearch,
                    iPower,
                    iDilithium,
                    false, true, false, true, true);

            Hud.Instance().UpdateHUDData();

            // The same truncated amounts that were refunded are logged here, with the room name
            // and levels, as the deconstruction event.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            dictionary.Add("Room_name", _ptrInstance.label);
            dictionary.Add("Current_level", Hud.Instance()._currentLevel);
            dictionary.Add("Room_level", _ptrInstance.upgradeLevelCount);
            dictionary.Add("Dilithium", iDilithium);
            dictionary.Add("Command", iCommand);
            dictionary.Add("Research ", iResearch);
            dictionary.Add("Power", iPower);

            STAnalytics.Instance().OnLogEvent(
                STAnalytics.ANALYTICS_TYPE.FLURRY,
                STAnalytics.EVENT_NAME.ROOM_DECONSTRUCTION,
                dictionary,
                false);

            // The refund is recorded as an economy transaction, with the same four amounts and the
            // room label.
            STGameManager.Instance().TriggerEconamyTransactionEvents("Room_Deconstruction",
                    "Destory room",
                    iDilithium,
                    iCommand,
                    iResearch,
                    iPower,
                    null,
                _ptrInstance.label);
        }

    }//end function addResourcesForRoomDestroyed

    /// <summary>
    /// Distribute resources among all storage rooms accordingly.
    /// </summary>
    private void DistributeResourcesFromDestroyedRoom()
    {
        if (IsParentRoom())
        {
            // Maps the storage room type to the resource name for the amount recorded in Enter.
            // Other room types distribute nothing.
            switch (_ptrInstance.roomType)
            {
                case ShipView.RoomType.BinCommandRoom:
                    Ship.Instance().DistributeResourceAmongAllStorageRooms(_iGeneratedResource, "Command", true);
                    break;
                case ShipView.RoomType.BinPowerRoom:
                    Ship.Instance().DistributeResourceAmongAllStorageRooms(_iGeneratedResource, "Power", true);
                    break;
                case ShipView.RoomType.BinResearchRoom:
                    Ship.Instance().DistributeResourceAmongAllStorageRooms(_iGeneratedResource, "Research", true);
                    break;
            }
            if (_ptrInstance.GetRoomType() == ShipView.RoomType.BinCommandRoom
                || _ptrInstance.GetRoomType() == ShipView.RoomType.BinResearchRoom
                || _ptrInstance.GetRoomType() == ShipView.RoomType.BinPowerRoom)                     // storage room
            {
                // Turning the room empty before the HUD refresh keeps this room's capacity out of
                // the ship totals.
                _ptrInstance.roomType = ShipView.RoomType.EmptyRoom;
                _ptrInstance.roomState = ShipView.RoomState.Empty;
                Hud.Instance().UpdateAllResourceCapacityOfShipInHUD();
            }
        }
    }//end function DistributeResourcesFromDestroyedRoom

    /// <summary>
    /// Check whether current room is parent room or not.
    /// </summary>
    /// <returns>True (if parent room).</returns>
    private bool IsParentRoom()
    {
        // A room counts as the parent only when the stored parent coordinates equal its own
        // "row,col" string, for example "2,3".
        if (_ptrInstance.getMultiRoomParentRowCol() == _ptrInstance._row + "," + _ptrInstance._col)
        {
            return true;
        }
        return false;
    }//end function IsParentRoom

    /// <summary>
    ///  Enter this instance.
    /// </summary>
	public override void Enter()
	{
		base.Enter();
        
       _ptrInstance = GetMachine<RoomStateMachine>();                           // get the pointer to RoomStateMachine

        // re-initialize necessary data items.
        
        _iGeneratedResource = 0;

        // Tags the GameObject while the teardown runs.
        _ptrInstance.tag = "Destroying";

        _ptrInstance._spriteRenderer.sprite = ShipView.Instance()._emptyRoomSprite;

        if (_ptrInstance.GetRoomType() == ShipView.RoomType.BinCommandRoom
            || _ptrInstance.GetRoomType() == ShipView.RoomType.BinPowerRoom
            || _ptrInstance.GetRoomType() == ShipView.RoomType.BinResearchRoom)                     // storage room
        {
            // The bar and silo come from the same storage prefab, so all three are destroyed when
            // the parent exists.
            if (_ptrInstance._prefabSRParent != null)
            {
                GameObject.Destroy(_ptrInstance._prefabSRParent);
                GameObject.Destroy(_ptrInstance._prefabSRBar);
                GameObject.Destroy(_ptrInstance._prefabSRSilo);
            }

            
        }

        if (_ptrInstance.roomType == ShipView.RoomType.CrewRoom)
        {
            // Each crew member's GameObject is destroyed before the list is cleared, so no crew
            // stays linked to the room.
            for (int i = 0; i < _ptrInstance.assignedCharacters.Count; i++)
            {
                SVPlayerManager.Instance().DestroyCrew(_ptrInstance.assignedCharacters[i].gameObject);
            }

            _ptrInstance.assignedCharacters.Clear();
        }

        //Update room status
        RoomThumbnail roomThumbnail = RoomStore.Instance.roomthumbnailDict[_ptrInstance.code];
        int purchasedCount = 0;
        // If no count was ever saved, it reads as 0, and the decrement then stores -1.
        if (PlayerPrefs.HasKey(roomThumbnail.code + "purchasedCount")) //Get Purchased Count
        {
            purchasedCount = PlayerPrefs.GetInt(roomThumbnail.code + "purchasedCount");
        }
        PlayerPrefs.SetInt(roomThumbnail.code + "purchasedCount", purchasedCount - 1);


        // Only a room placed in the ship gets a refund and is removed from the ship layout and the
        // saved room list.
        if (_ptrInstance.isInShip)
        {
            if (_ptrInstance.IsParentRoom())                     // proper room in ship
            {
                // Refreshes the thumbnail's unlock state now that one fewer copy is owned.
                roomThumbnail.updateUnlockLevels(roomThumbnail.getUnlockLevelIndex());
                roomThumbnail.unlockBasedOnLevel();
                addResourcesForRoomDestroyed(roomThumbnail._roomData.roomCost);
            }//end if

            ShipView.Instance().removeRoomFromShip(_ptrInstance.gameObject);            // remove the room
            SessionRoomSavedData.Instance().removeRoomFromList(_ptrInstance);            // remove entry for saved data
        }

        if (_ptrInstance.IsParentRoom())
        { 
            switch (_ptrInstance.roomType)
            {
                case ShipView.RoomType.BinCommandRoom:
                case ShipView.RoomType.BinPowerRoom:
                case ShipView.RoomType.BinResearchRoom:
                    // The stored amount is read here, and Exit then spreads it among the other
                    // storage rooms.
                    _iGeneratedResource = _ptrInstance.currentStorageValue;
                    break;
            }
        }
        // after destroying the instance it should enter the empty state.
        _ptrInstance.ChangeState<RoomStateEmpty>();

	}//end function Enter

    /// <summary>
    ///  Continius execution of this instance.
    /// </summary>
    public override void Execute()
    {

    }//end function Execute

    /// <summary>
    ///  Leave this instance.
    /// </summary>
	public override void Exit()
	{
        base.Exit();

        // Runs after base.Exit and spreads the amount recorded in Enter to the storage rooms that
        // remain.
        DistributeResourcesFromDestroyedRoom();

	}//end function Exit
}//end class RoomStateDestroy
