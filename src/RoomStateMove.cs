/*
 * Puts a room into the Move state: on entry it records the room to move on the ship, or takes it
 * from the UI's clicked filled room. On exit it saves the room's session data.
 */
using UnityEngine;
using Framework.StateMachine;

public class RoomStateMove : State
{
	private RoomStateMachine _instance;

	public RoomStateMove()
	{
	}

	public override void Enter()
	{
		base.Enter();
		this._instance = base.GetMachine<RoomStateMachine>();
		this._instance.roomState = ShipView.RoomState.Move;

		if(this._instance.GetRoomType() == ShipView.RoomType.CrewRoom)
		{
			Ship.Instance()._roomToMove = this._instance.gameObject;
		}
		
		if(ShipView.Instance()._uiManager.filledRoomClicked != null)
		{
			this._instance._roomToMove = ShipView.Instance()._uiManager.filledRoomClicked;
		}
	}

	public override void Execute()
	{
	}

	public override void Exit()
	{
        SessionRoomSavedData.Instance().SaveRoomData(this._instance);
        base.Exit();
	}
}
