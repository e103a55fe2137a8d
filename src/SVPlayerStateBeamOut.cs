using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// State shown while an officer leaves. After its timer it always returns to beam-in, which
/// repositions the officer from lastStep.
/// </summary>
public class SVPlayerStateBeamOut : State
{

    /*!
     \brief private object variable `_instance` is a refrence to State machine.
     */
    private SVPlayerStateMachine _instance;

    /*!
    \brief private object variable `timer` is a refrence to class Time.
    */
    private Timer timer;

    /*!
     \brief This function is called to initialize functions that needs one time execution.
    */
    public override void Enter()
    {
        base.Enter();

        /*! Value of `_instance` is assigned a reference to State machine. */
        _instance = this.GetMachine<SVPlayerStateMachine>();

        /*! Assign a value to playerState */
        _instance.playerState = Const.CHARACTER_STATE.BEAM_OUT;

        if (_instance.lastStep == OfficerLastStep.IN_STORY)
        {
            // Room options stay blocked for 2.5 seconds while a story officer leaves, which is a
            // little longer than the 2-second beam timer.
            Hud.Instance().AvoidTouchRoomOptionForDelay(2.5f);
        }
        // Patrol is set here so the next beam-in behaves like a patrol or roaming spawn unless
        // lastStep says otherwise.
        _instance.currentMoveTypeState = SVPlayerStateMachine.EMoveType.PATROL;

        /*! Update player animation. */
        _instance.playAnimation(3);

        _instance.playAnimation(0);
        /*! Assign and initialize callback methods. */
        timer = new Timer(2, 5, 0, 0);
    

        _instance.EnableOrDisableSickIcon(true);

    }



    /*!
      \brief This function is called to repeatedly execute update logic after a fixed time interval.
    */
    public override void Execute()
    {
        if (timer != null && timer.isTimerCompleted && !_instance.IsCurrentState<SVPlayerStateBeamIn>())
        {
            _instance.ChangeState<SVPlayerStateBeamIn>();
        }
    }
   

    /*!
       \brief Called when a state is about to exit and followed by reset of timer.
    */
    public override void Exit()
    {
        base.Exit();

        if (timer != null)
        {
            _instance.hotSpotIndex = 0;
            timer.Destroy();
            timer = null;
        }

    }

    /*!
       \brief Get current touch position.
    */
    Vector2 CurrentTouchPosition
    {
        get
        {
            var pos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            return pos;
        }
    }

    /*!
       \brief Called to update player animation.
    */
    public void PlayDragAnimation()
    {
        _instance.playAnimation(33);
    }
}
