/*
 * Marks the platform's ship as damaged: Enter records the DAMAGED state, lets the machine hide the
 * timer and save the ship, and starts the progress animation, with no per-tick work.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.StateMachine;

public class FSShipStateDamaged : State 
{
	private FSShipStateMachine _instance;

	public override void Enter() 
	{
		base.Enter ();
		_instance = GetMachine<FSShipStateMachine>();

		_instance.fs_ShipState = Const.FLEETSETUPSHIP_STATE.DAMAGED;
		_instance.OnStateChanged();
		_instance.GetComponent<PVPShipPlatform>().EnableProgressAnimation();
	}
	
	public override void Execute() {}
	
	public override void Exit () 
	{
		base.Exit ();
	}


}
