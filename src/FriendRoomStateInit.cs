/*
 * Prepares a room when its machine starts, caching the SpriteRenderer and setting default data
 * before moving on. Rooms without one of the seven fixed tags remember their current sprite as the
 * empty sprite, then go to Idle or Empty depending on the saved roomState. Rooms with one of those
 * tags always go to Idle.
 */
using UnityEngine;

using Framework;

public class FriendRoomStateInit : Framework.StateMachine.State
{
	private FriendRoomStateMachine _instance;
	
	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<FriendRoomStateMachine> ();
		_instance._spriteRenderer = _instance.gameObject.GetComponent<SpriteRenderer> ();
		if (_instance.gameObject.tag != "sickbayroom" && _instance.gameObject.tag != "engineeringroom" && _instance.gameObject.tag != "shuttlebay" 
		    && _instance.gameObject.tag != "cargobay" && _instance.gameObject.tag != "bridgeroom" && _instance.gameObject.tag != "conferenceroom" && _instance.gameObject.tag != "transporterroom")
		{
			_instance._emptySprite = _instance._spriteRenderer.sprite;
			initializeData(_instance);
			if (_instance.roomState == FriendShipView.FriendRoomState.Idle) {
				_instance.ChangeState<FriendRoomStateIdle> ();
			} else {			
				_instance.ChangeState<FriendRoomStateEmpty> ();
			}
		}
		else
		{
			initializeData(_instance);
			_instance.ChangeState<FriendRoomStateIdle>();
		}
	}
	
	public void initializeData(FriendRoomStateMachine rsm)
	{
		// Turns the placement flag off and starts the upgrade level at 1.
		rsm._placeRoom = false;
		rsm.upgradeLevelCount = 1;
	}
	
	public override void Execute()
	{
	}

	public override void Exit()
	{
		base.Exit();
	}
}
