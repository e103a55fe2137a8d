/*
 * Puts a player to work: Enter sets the WORK state, passes false and true to
 * UpdateAvailableStatus, records the start position and leaves animation 19 playing. Execute does
 * nothing each frame.
 */
using UnityEngine;

public class SVPlayerStateWork : Framework.StateMachine.State
{
  int timeToChangeAnimation = 6;
  Timer timer;
  
  private SVPlayerStateMachine _instance;
  private Vector3 initialPosition;
	private const float MAX_ROOM_WIDTH = 160.0f;
	
	public override void Enter()
	{
		base.Enter();
		
		_instance = GetMachine<SVPlayerStateMachine>();
		
		_instance.playerState = Const.CHARACTER_STATE.WORK;

    _instance.playAnimation(0);

    timer = new Timer(timeToChangeAnimation, 10);

    _instance.UpdateAvailableStatus(false, true);
    
    initialPosition = _instance.gameObject.transform.position;

    // Animation 19 is played last, so it replaces the animation 0 started above.
    _instance.playAnimation(19);
  }
  
  public override void Execute()
	{
  }
	
	public override void Exit()
	{
		base.Exit();
	}
}
