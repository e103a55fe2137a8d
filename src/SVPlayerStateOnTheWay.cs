/*
 * Walks a player along the node path held by the machine's path finder, one node at a time, and
 * then hands control to another state. Enter records the first and last path nodes, sets the
 * facing and starts the walking animation. Execute runs each frame: it moves toward the front node
 * and removes that node once the player is within 0.05 units. When the path is empty, the last
 * node reached is compared by row and column with the crew room parent. A match goes idle and
 * registers the player with that room; any other node binds the player to the path's final object
 * and starts work.
 */
using UnityEngine;

public class SVPlayerStateOnTheWay : Framework.StateMachine.State
{
	private SVPlayerStateMachine _instance;
  public GameObject source;
  public GameObject destinition;
  public Timer timer;
  private float speed = 0.5f;
  private bool check;
  private GameObject obj;
  
  public override void Enter()
	{
		base.Enter();
		
		_instance = GetMachine<SVPlayerStateMachine>();
		
		_instance.playerState = Const.CHARACTER_STATE.ONTHEWAY;

    // source and destinition are read from the path as it stands on entry, because Execute
    // consumes this same list and destinition is still needed after it empties.
    if (_instance._pathFinder.solvedPath.Count > 0)
    {
      source = _instance._pathFinder.solvedPath[0].gameObject;
      destinition = _instance._pathFinder.solvedPath[_instance._pathFinder.solvedPath.Count - 1].gameObject;
    }
    else
    {
      destinition = null;
    }

    // If the path is empty, destinition is null and the default facing is used.
    if (destinition != null && _instance.transform.position.x < destinition.transform.position.x)
    {
      _instance.animDir = -1;
      _instance.playerFlip(true);
    } else
    {
      _instance.animDir = 1;
      _instance.playerFlip(false);
    }
    
    _instance.playAnimation(1);

    check = false;

    timer = new Timer(30, 1);
  }
  
  public override void Execute()
	{
	  // While _isDraggingGhost is set, the whole frame is skipped, so neither movement nor the
	  // arrival handling runs.
	  if (_instance._isDraggingGhost)
    {
	      return;
	  }
    
    if (timer != null && timer.isTimerCompleted) {
      timer.Destroy();
      timer = null;
      timer = new Timer(30, 1);
    }

    // Make sure to following path
    if (_instance._pathFinder.solvedPath.Count > 0)
    {
      // update destination node
      var target = _instance._pathFinder.solvedPath[0].transform.position + Const.SV_PLAYER_OFFSET;
      // obj keeps the node being approached; after the last RemoveAt it is the only record of
      // where the player arrived, and the arrival check below relies on it.
      obj = _instance._pathFinder.solvedPath[0].gameObject;
      if (_instance.transform.position.x > target.x)
      {
        _instance.animDir = -1;
        _instance.playerFlip(true);
      } else
      {
        _instance.animDir = 1;
        _instance.playerFlip(false);
      }

      // MoveTowards never overshoots: at speed 0.5 and a 0.02 s frame the step is at most 0.01
      // units, and the player lands exactly on the target when it is closer than that.
      Vector3 p = Vector3.MoveTowards(_instance.transform.position, target, speed * Time.deltaTime);
      _instance.transform.position = p;

      var distance = Mathf.Abs(Vector3.Distance(_instance.transform.position, target));
      if (distance < 0.05f) {
        if (_instance._pathFinder.solvedPath[0].connections.Count > 2) {
          
        }
        // Removing the reached node makes the next node the target on the following frame.
        _instance._pathFinder.solvedPath.RemoveAt(0);
      }

      // update path
      if (_instance._pathFinder.solvedPath.Count == 0)
      {
        // destination arrived
        if (_instance._crewRoomParent.GetComponent<PathNode>()._row == obj.GetComponent<PathNode>()._row && 
          _instance._crewRoomParent.GetComponent<PathNode>()._col == obj.GetComponent<PathNode>()._col)
        {
          // add to node
          _instance.ChangeState<SVPlayerStateIdle>();
          _instance.UpdateAssociatedRoom(_instance._crewRoomParent, false);

          var roomStateMachine = _instance._crewRoomParent.GetComponent<RoomStateMachine>();
          // The Contains check keeps the room's list free of duplicates if the player arrives at
          // the same room again.
          if (!roomStateMachine.assignedCharacters.Contains(_instance)) {
            roomStateMachine.assignedCharacters.Add(_instance);
          }
        } else {

          // go to keyroom
          _instance.associatedRoom = destinition;
          // Any other arrival binds the player to the object of the path's last node as recorded
          // in Enter.
          _instance.UpdateAssociatedRoom(destinition, false);

          // The check prevents the work state from being re-entered when it is already current.
          if (!_instance.IsCurrentState<SVPlayerStateWork>())
          {
            _instance.ChangeState<SVPlayerStateWork>();
          }
        }
      }
    }
  }
	
	public override void Exit()
	{
		base.Exit();
		check = false;
	}
}
