/*
 * Final approach state: it slides the weapon onto the target tile plus a ship offset, then drops
 * the path, flags enemy damage and hands over to Blast.
 */
using UnityEngine;
using Framework.StateMachine;

public class DWStateMachineAttack : State 
{
	DWStateMachine _instance;
	
	public override void Enter ()
	{
		base.Enter ();
		_instance = GetMachine<DWStateMachine>();
	}
	
	public override void Execute ()
	{
		if(_instance.movedTilesCount < _instance.weapon.movementRange)
		{
			Vector3 targetPosition = _instance.weapon.targetTile.transform.position + Const.FB_SHIP_OFFSET;
			Vector3 currentPosition = Vector3.MoveTowards(_instance.transform.position, 
			                                              targetPosition, 
			                                              _instance.weapon.movementSpeed * Time.deltaTime);
			_instance.transform.position = currentPosition;
			
			float distance = Mathf.Abs (Vector3.Distance(_instance.transform.position, targetPosition));
			// Within 0.02 units counts as arrival. The damage flag is set before the change, so
			// Blast finds it when it enters.
			if(distance < 0.02f)
			{
				_instance.weapon._weaponPathFinder.solvedPath.Clear ();
				_instance.weapon._weaponPathFinder.solvedPath = null;
				_instance.shouldDamageEnemyShip = true;
				_instance.ChangeState<DWStateMachineBlast>();
			}
		}
	}
	
	public override void Exit ()
	{
		base.Exit ();
	}
}
