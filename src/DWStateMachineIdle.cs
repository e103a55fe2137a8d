/*
 * Starting state with no per-frame work; it stays until another state is chosen.
 */
using UnityEngine;
using Framework.StateMachine;

public class DWStateMachineIdle : State 
{
	DWStateMachine _instance;
	
	public override void Enter ()
	{
		base.Enter ();
		_instance = GetMachine<DWStateMachine>();
	}
	
	public override void Execute ()
	{
	}
	
	public override void Exit ()
	{
		base.Exit ();
	}
}
