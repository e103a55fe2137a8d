/*
 * Returns the platform to rest: Enter records IDLE, lets the machine hide the timer and put the
 * ship back into the selected fleet list, stops the progress animation and resets the ship image
 * tint to white.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.StateMachine;

public class FSShipStateIdle : State 
{
	private FSShipStateMachine _instance;

	public override void Enter() 
	{
		base.Enter ();
		_instance = GetMachine<FSShipStateMachine>();

		_instance.fs_ShipState = Const.FLEETSETUPSHIP_STATE.IDLE;
		_instance.OnStateChanged();
		_instance.GetComponent<PVPShipPlatform>().DisableProgressAnimation();
		_instance.pvpShipPlatform.shipImage.color = Color.white;
	}
	
	public override void Execute() {}
	
	public override void Exit () 
	{
		base.Exit ();
	}


}
