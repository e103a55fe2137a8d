/*
 * Walks the weapon tile by tile along the pathfinder's solved path and counts steps against the
 * weapon's movement range. When the current tile is next to the target in the same row or column,
 * it switches to Attack if range is left, otherwise to Blast. Blast also follows when the range
 * runs out or the path has one node or fewer. A null path makes each frame do nothing.
 */
using UnityEngine;
using Framework.StateMachine;

public class DWStateMachineMove : State 
{
	DWStateMachine _instance;
	float waitTimer;
	
	public override void Enter ()
	{
		base.Enter ();
		_instance = GetMachine<DWStateMachine>();
	}
	
	public override void Execute ()
	{
		if(_instance.weapon._weaponPathFinder.solvedPath != null)
		{
			Vector3 targetPosition = Vector3.zero;
			Vector3 currentPosition = Vector3.zero;
			
			if(_instance.weapon._weaponPathFinder.solvedPath.Count > 1)
			{
				// Indexing at movedTilesCount + 1 treats node 0 as the tile already stood on.
				// After two steps the weapon heads for node 3.
				PathNode pNode =  _instance.weapon._weaponPathFinder.solvedPath[_instance.movedTilesCount + 1];
				PathNode currentNode =  _instance.currentTile.GetComponent<PathNode>();
				// Adjacency below is orthogonal only: (3,4) beside (3,5) qualifies, while (2,4)
				// beside (3,5) does not.
				PathNode targetNode =  _instance.weapon.targetTile.GetComponent<PathNode>();
				
				//check object is next to the enemy grid
				if(((Mathf.Abs(currentNode._row - targetNode._row) == 1) && (currentNode._col == targetNode._col)) ||
				   ((Mathf.Abs(currentNode._col - targetNode._col)== 1) && (currentNode._row == targetNode._row)))
				{
					if(_instance.movedTilesCount < _instance.weapon.movementRange)
					{
						if(!_instance.IsCurrentState<DWStateMachineAttack>())
						{
							_instance.ChangeState<DWStateMachineAttack>();
						}
					}
					else if(!_instance.IsCurrentState<DWStateMachineBlast>())
					{
						_instance.ChangeState<DWStateMachineBlast>();
					}
				}
				else if(_instance.movedTilesCount < _instance.weapon.movementRange)
				{
					targetPosition = pNode.transform.position + Const.FB_SHIP_OFFSET;
					currentPosition = Vector3.MoveTowards(_instance.transform.position, 
					                                      targetPosition, 
					                                      _instance.weapon.movementSpeed * Time.deltaTime);
					_instance.transform.position = currentPosition;
				}
				else
				{
					if(!_instance.IsCurrentState<DWStateMachineBlast>())
					{
						_instance.ChangeState<DWStateMachineBlast>();
					}
				}
				
				// Arrival within 0.02 units moves currentTile to the reached node and counts the
				// step. A count that reaches the range ends the walk in Blast.
				float distance = Mathf.Abs (Vector3.Distance(_instance.transform.position, targetPosition));
				if(distance < 0.02f)
				{
					_instance.currentTile = _instance.weapon._weaponPathFinder.solvedPath[_instance.movedTilesCount + 1].gameObject;
					_instance.movedTilesCount++;
					if(_instance.movedTilesCount >= _instance.weapon.movementRange)
					{
						if(!_instance.IsCurrentState<DWStateMachineBlast>())
						{
							_instance.ChangeState<DWStateMachineBlast>();
						}
					}
				}
			}
			else
			{
				if(!_instance.IsCurrentState<DWStateMachineBlast>())
				{
					_instance.ChangeState<DWStateMachineBlast>();
				}
			}
		}
	}
	
	public override void Exit ()
	{
		base.Exit ();
	}
}
