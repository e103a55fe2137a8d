/*
 * Idle state for a collectible; on entry and on each Execute it only caches its owning
 * CollectibleStateMachine and does nothing else.
 */
using UnityEngine;
using Framework.StateMachine;

public class CollectibleStateIdle : State {

	private CollectibleStateMachine instance;
	
	public override void Execute ()
	{	
		instance = this.GetMachine<CollectibleStateMachine> ();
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
