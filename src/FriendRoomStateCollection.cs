/*
 * Holds a room whose produce is waiting to be collected. Execute waits for one of the five
 * collection flags, clears them and the finish time, then sends dilithium and probe rooms to Idle
 * and all others back to Assigned for a new cycle. Exit removes the collectibleIcons child, clears
 * every flag and saves.
 */
using UnityEngine;
using Framework;

public class FriendRoomStateCollection : Framework.StateMachine.State {
	private FriendRoomStateMachine _instance;
	
	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<FriendRoomStateMachine> ();
		_instance.roomState = FriendShipView.FriendRoomState.Collection;
		if (_instance._uiSprite != null)
		{
			_instance._spriteRenderer.sprite = _instance._uiSprite;
		}
	}
	
	public override void Execute()
	{
		if (_instance.isMultipleRoom && (_instance.getMultiRoomParentRowCol () != _instance._row + "," + _instance._col))
		{
			_instance.ChangeState<FriendRoomStateIdle>();
			return;
		}
		
		if(_instance._commandRoomFlag || _instance._powerRoomFlag || _instance._researchRoomFlag || _instance._dilithiumRoomFlag || _instance._probeRoomFlag)
		{
			// Command, power and research flags are cleared up front; dilithium and probe flags
			// are cleared inside their own branches because they decide the next state.
			_instance._commandRoomFlag = false;
			_instance._powerRoomFlag = false;
			_instance._researchRoomFlag = false;
			_instance.finishTime = 0;
			if (_instance._dilithiumRoomFlag) 
			{
				_instance._dilithiumRoomFlag = false;
				_instance.ChangeState<FriendRoomStateIdle> ();
			}
			else if(_instance._probeRoomFlag)
			{
				_instance._probeRoomFlag = false;
				_instance.ChangeState<FriendRoomStateIdle>();
			}
			else
			{
				_instance.ChangeState<FriendRoomStateAssisgned> ();
			}
		}
	}
	
	public override void Exit()
	{
		base.Exit();

		// Non-parent cells of a multi-cell room own no icon, so they skip the cleanup and the
		// save.
		if (_instance.isMultipleRoom && (_instance.getMultiRoomParentRowCol () != _instance._row + "," + _instance._col))
			return;
		
		if (_instance.transform.Find ("collectibleIcons") != null)
		{
			GameObject.Destroy(_instance.transform.Find ("collectibleIcons").gameObject);
		}
		_instance._commandRoomFlag = false;
		_instance._powerRoomFlag = false;
		_instance._researchRoomFlag = false;
		_instance._dilithiumRoomFlag = false;
		_instance._probeRoomFlag = false;
		SessionRoomSavedData.Instance().saveRoomData(_instance);
	}
}
