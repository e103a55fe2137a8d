/*
 * Resets a room to an unbuilt slot. Enter restores the empty-room sprite and blanks every
 * identity, timing, crew, storage and flag field. It also shrinks the room to one cell and
 * destroys any storage, animation, collectible or overlay objects along with the timer. Execute
 * does nothing, so the room stays empty until another state is chosen.
 */
using UnityEngine;
using Framework;

public class FriendRoomStateEmpty : Framework.StateMachine.State
{
	private FriendRoomStateMachine _instance;
	
	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<FriendRoomStateMachine> ();
		_instance.roomState = FriendShipView.FriendRoomState.Empty;
		_instance.roomType = FriendShipView.RoomType.EmptyRoom;
		_instance._spriteRenderer.sprite = FriendShipView.Instance()._emptyRoomSprite;
		
		_instance.code = string.Empty;
		_instance.categoryCode = string.Empty;
		_instance.label = string.Empty;
		_instance.description = string.Empty;
		_instance.roomID = 0;
		_instance.finishTime = 0;	
		_instance.pauseTime = 0;
		// Clearing the parent key and setting the size to 1x1 makes the slot a single independent
		// cell again.
		_instance.setMultiRoomParentRowCol (string.Empty);
		_instance.multiRoomHeight = _instance.multiRoomWidth = 1;
		_instance.imageIndex = 0;
		_instance.isMultipleRoom = false;
		_instance.isInShip = false;
		_instance._commandRoomFlag = false;
		_instance._researchRoomFlag = false;
		_instance._powerRoomFlag = false;
		_instance._dilithiumRoomFlag = false;
		_instance._probeRoomFlag = false;
		
		_instance._placeRoom = false;
		
		_instance.isFull = false;
		
		_instance.parentCrew = _instance.assignedCrew = _instance.workingCrewCode = string.Empty;
		_instance.resourceType = _instance.roomCategory = string.Empty;
		_instance.upgradeLevelCount = 0;
		_instance._health = 0;
		
		_instance.currentStorageValue = 0;
		
		if (_instance._prefabSRParent != null)
			Destroy (_instance._prefabSRParent);
		if (_instance._prefabSRBar != null)
			Destroy (_instance._prefabSRBar);
		if (_instance._prefabSRSilo != null)
			Destroy (_instance._prefabSRSilo);
		if (_instance.roomAnimationGO != null)
			Destroy (_instance.roomAnimationGO);
		
		if (_instance.transform.Find ("RoomAnimation") != null)
		{
			Destroy(_instance.transform.Find ("RoomAnimation").gameObject);
		}
		
		if (_instance.transform.Find ("collectibleIcons") != null)
		{
			Destroy(_instance.transform.Find ("collectibleIcons").gameObject);
		}
		
		if (_instance.svroomPrefab != null)
		{
			// DestroyImmediate followed by null means code later in the same frame sees the
			// overlay gone rather than waiting on a pending destroy.
			DestroyImmediate(_instance.svroomPrefab);		
			_instance.svroomPrefab = null;
		}
		
		if(_instance._timer != null)
		{
			// The timer is destroyed before its reference is dropped, as in the construction
			// state.
			_instance._timer.Destroy();
			_instance._timer = null ;
		}
	}
	
	public override void Execute()
	{
	}
	
	public override void Exit()
	{
		base.Exit();
	}
}
