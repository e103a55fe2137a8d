/*
 * Move state for a collectible that, like the idle state, only caches its owning
 * CollectibleStateMachine on entry and on each Execute.
 */
using UnityEngine;
using Framework.StateMachine;

public class CollectibleStateMove : State {
	
	private CollectibleStateMachine instance;
	
	//State execute
	public override void Execute()
	{
		instance 			= this.GetMachine<CollectibleStateMachine> ();
	}
	
	public override void Enter ()
	{
		base.Enter ();
		instance = this.GetMachine<CollectibleStateMachine> ();
	}
	
	public override void Exit ()
	{
		base.Exit ();
	}
}
