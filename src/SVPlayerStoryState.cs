/*
 * Drives an officer through one step of an officer story inside a room. Enter takes the machine's
 * room object, or asks the story manager for the step's room, and places the first target just
 * left of it. Execute makes the officer pace between the left and right offsets, pausing 0 to 4
 * seconds with an action animation at each end. When the story timer set from
 * officerInRoomTimeDelay completes, the room is set idle, the story manager advances, and the
 * officer waits with animation 0.
 */
using UnityEngine;

public class SVPlayerStoryState : Framework.StateMachine.State
{
	private SVPlayerStateMachine _instance;
	private int randomOffset;
	public Vector3 destinitionPos;
  private Timer timer;
  private Timer timerIdividual;
	private float speed = 0.5f;
  private GameObject roomObject;
  private Vector3 originPosition;

  private int idealTime = 3;

  public override void Enter()
	{
		base.Enter();
		
		_instance = GetMachine<SVPlayerStateMachine>();
		
		_instance.playerState = Const.CHARACTER_STATE.IN_STORY;
    _instance.currentMoveTypeState = SVPlayerStateMachine.EMoveType.IN_STORY;
    _instance.patrolState = OfficerPatrolSteps.WALK;

    if (_instance.roomObj) {
      roomObject = _instance.roomObj;
    } else {
      roomObject = SV_OfficerStorymanager.Instance().GetTheRoomObjectassociatedToStep();
    }

    ShipView.Instance()._tileToZoom = null;
    if (roomObject != null)
    {
      UIManager.Instance().filledRoomClicked = roomObject;

      // originPosition keeps the unshifted room point as the centre of the pacing, while
      // destinitionPos starts at its left offset; both have z forced to 0.
      originPosition = destinitionPos = roomObject.transform.position + Const.SV_PLAYER_OFFSET;
      destinitionPos += Const.PATROL_OFFSET_LEFT;

      originPosition.z = destinitionPos.z = 0.0f;
    }
    
    _instance.playAnimation(1);
    
    timer = new Timer(SV_OfficerStorymanager.Instance().officerInRoomTimeDelay, 1);
  }
  
  public override void Execute()
	{
	  if (_instance._isDraggingGhost)
    {
	      return;
	  }

	    // The story timer is checked before the switch, so on the frame it completes the state is
	    // already WAIT and no further movement happens.
	    if (timer != null && timer.isTimerCompleted) {
        if (roomObject) {
          roomObject.transform.GetComponent<RoomStateMachine>().roomState = ShipView.RoomState.Idle;
        }

      SV_OfficerStorymanager.Instance().MoveToNextStep();

      SV_OfficerStorymanager.Instance().StepCompleteMoveToNextStep(_instance);
      _instance.patrolState = OfficerPatrolSteps.WAIT;
      _instance.playAnimation(0);
      
	      timer.Destroy();
	      timer = null;
	    }

	    switch (_instance.patrolState) {
        case OfficerPatrolSteps.WAIT:
          break;
        case OfficerPatrolSteps.ACTION:
          // When the pause ends, the officer resumes walking toward the target chosen on arrival.
          if (timerIdividual != null && timerIdividual.isTimerCompleted) {
            _instance.patrolState = OfficerPatrolSteps.WALK;
            _instance.playAnimation(1);
            timerIdividual.Destroy();
			      timerIdividual = null;
          }
          break;
        case OfficerPatrolSteps.WALK:
        {
					// The officer faces left (animDir -1) while the target lies to its left.
					if (_instance.transform.position.x > destinitionPos.x)
					{
						_instance.animDir = -1;
						_instance.playerFlip(true);
					} else
					{
						_instance.animDir = 1;
						_instance.playerFlip(false);
					}

		      if (_instance.transform.position.y != destinitionPos.y)
		      {
		        _instance.transform.position = new Vector3(_instance.transform.position.x, destinitionPos.y, _instance.transform.position.z);
		      }
					Vector3 targetAux = Vector3.MoveTowards (_instance.transform.position, destinitionPos, speed * Time.deltaTime);
					_instance.transform.position = targetAux;

					float distance = Mathf.Abs (Vector3.Distance (_instance.transform.position, destinitionPos));

				    if (distance < 0.05f) {
						// Arrival starts an ACTION pause of 0 to 4 whole seconds, because the int
						// overload of Random.Range excludes 5.
						timerIdividual = new Timer(Random.Range(0, 5), 1);
						_instance.patrolState = OfficerPatrolSteps.ACTION;
						_instance.playAnimation(19);
						// The next target switches sides: after reaching the left offset the
						// officer heads right, and otherwise left, so it keeps pacing between the
						// two.
						Vector3 tempTarget = originPosition + Const.PATROL_OFFSET_LEFT;
						if (destinitionPos == tempTarget) {
							tempTarget = originPosition + Const.PATROL_OFFSET_RIGHT;
						}
						destinitionPos = tempTarget;
					}
					break;	
        	}
    	default:
    		break;
	    }
  }
	
	public override void Exit()
	{
		base.Exit();
	}
}
