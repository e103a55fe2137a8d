/*
 * Moves an officer to one end of a roaming route and then drops to idle. For officers, Enter
 * builds the route for the current floor on first use and reverses the stored route on later
 * entries. It asks the player manager to plan a path between the route's end nodes, sets the
 * facing and walking animation, and starts a patrol timer of 20 to 59 seconds if none exists.
 * Execute walks straight toward the route's last node, shifted left, centre or right by a random
 * offset. It switches to idle on arrival, in sick bay, during training, or once the timer has
 * expired.
 */
using UnityEngine;
using System.Collections.Generic;

public class SVPlayerStatePatrol : Framework.StateMachine.State
{
	private SVPlayerStateMachine _instance;
	private int randomOffset;
	public GameObject source;
	public GameObject destinition;
	private float speed = 0.5f;

	public override void Enter()
	{
		base.Enter();

		_instance = GetMachine<SVPlayerStateMachine>();

		_instance.playerState = Const.CHARACTER_STATE.PATROL;
		_instance.currentMoveTypeState = SVPlayerStateMachine.EMoveType.PATROL;
		_instance.patrolState = OfficerPatrolSteps.WALK;
		// The int overload of Random.Range excludes the maximum, so randomOffset is 0, 1 or 2,
		// matching the three cases in Execute.
		randomOffset = Random.Range(0, 3);

		if (_instance._playerType == SVPlayerManager.PLAYER_TYPE.OFFICER) {
			if (_instance.pathNode == null || _instance.pathNode.Count == 0) {
				_instance.pathNode = new List<PathNode> (_instance.GetOfficerRoamingPathList (_instance.currentFloor));
			} else {
				// Reversing the kept list in place swaps its ends, so source and destinition trade
				// places and the officer walks back the way it came.
				_instance.pathNode.Reverse();
			}
			if (_instance.pathNode != null && _instance.pathNode.Count > 0) {
				source = _instance.pathNode [0].gameObject;
				destinition = _instance.pathNode [_instance.pathNode.Count - 1].gameObject;

				// make sure to call this only when some condition construct exist to avoid to call this function when the game is exiting
				if (SVPlayerManager.Instance () != null && source != null && destinition != null && _instance != null && source.activeInHierarchy && destinition.activeInHierarchy) {
					SVPlayerManager.Instance ().SetPlayerPath (_instance, source, destinition);
				}
			
			}
		}

		if (destinition != null)
		{
			if (_instance.transform.position.x < destinition.transform.position.x)
			{
				_instance.animDir = -1;
				_instance.playerFlip(true);
			} else
			{
				_instance.animDir = 1;
				_instance.playerFlip(false);
			}
		} else
		{
			_instance.animDir = 1;
			_instance.playerFlip(false);
		}

		_instance.playAnimation(1);

		if (_instance.officerPatrolTime == null) {
			// The timer is stored on the machine rather than on this state, so it persists across
			// re-entries and is only created when none exists.
			_instance.officerPatrolTime = new Timer (Random.Range (20, 60), 1);
		}
  }
  
  public override void Execute()
	{
	  if (_instance._isDraggingGhost)
    {
	      return;
	  }

    // On expiry the timer is cleared and lastStep is recorded; the now-null timer then forces the
    // switch to idle in the distance check below.
    if (_instance.officerPatrolTime != null && _instance.officerPatrolTime.isTimerCompleted) {
      _instance.officerPatrolTime.Destroy();
      _instance.officerPatrolTime = null;
      _instance.lastStep = OfficerLastStep.PATROL;
    }

    // destinition is tested with Unity's object-to-bool conversion, which is also false for a
    // destroyed object; with no destination (for example a non-officer) this state does nothing
    // each frame.
    if (destinition)
    {
      var destination = destinition.transform.position + Const.SV_PLAYER_OFFSET;
			switch (randomOffset)
			{
			  case 0:
					destination += Const.PATROL_OFFSET_LEFT;
					break;
			  case 1:
					break;
				case 2:
					destination += Const.PATROL_OFFSET_RIGHT;
					break;
			}

			if (_instance.transform.position.x > destination.x)
			{
				_instance.animDir = -1;
				_instance.playerFlip(true);
			} else
			{
				_instance.animDir = 1;
				_instance.playerFlip(false);
			}

      // The y coordinate snaps to the destination's at once, so the movement below only closes the
      // x and z gaps.
      if (_instance.transform.position.y != destination.y)
      {
        _instance.transform.position = new Vector3(_instance.transform.position.x, destination.y, _instance.transform.position.z);
      }

			Vector3 targetAux = Vector3.MoveTowards (_instance.transform.position, destination, speed * Time.deltaTime);
			_instance.transform.position = targetAux;

			float distance = Mathf.Abs (Vector3.Distance (_instance.transform.position, destination));
			if (distance < 0.05f || _instance.isInSickBay || _instance.isUnderTraining || _instance.officerPatrolTime == null) {
				_instance.patrolState = OfficerPatrolSteps.WAIT;

				_instance.ChangeState<SVPlayerStateIdle>();
			}
    }
  }
	
	public override void Exit()
	{
		base.Exit();
	}
}
