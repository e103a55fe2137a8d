using UnityEngine;
using System;
using Framework.StateMachine;

/// <summary>
/// Idle state. After a random delay of 2 to 4 seconds, it picks patrol, beam-out or a reassignment
/// from the patrol timer and flags.
/// </summary>
public class SVPlayerStateIdle : State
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
      \brief private object variable which keeps track of time to change player animation.
    */
    int timeToChangeAnimation = 6;

    private float dragspeed = 2f;
    public Vector2 touchOffset;
    private Vector3 initialPosition;

    private const float MAX_ROOM_WIDTH = 160f;

    public Vector3 _originPos;
    public Vector3 startMarker;
    public Vector3 endMarker;
    public float _lerpSpeed = 1.5f;
    public float _startTime;
    public float journeyLength;
    public float timeTakenDuringLerp = 1f;
    public Vector3 offset; // Offset just to not overlap with the player and see transition

    public GameObject _canvas;


    /*!
      \brief This function is called to initialize functions that needs one time execution.
    */
    public override void Enter()
    {

        base.Enter();
        _canvas = GameObject.Find("Canvas");
        /*! Value of `_instance` is assigned a reference to State machine. */
        _instance = this.GetMachine<SVPlayerStateMachine>();

        // Deferred healing starts before playerState is set to IDLE, so the assignment below still
        // runs afterwards.
        if(_instance.shouldStopPatrollingAndStartHealing) {
            _instance.StartHealingOfficerOnPatrollingStopped();
        }

        /*! Assign a value to playerState */
        _instance.playerState = Const.CHARACTER_STATE.IDLE;

        initialPosition = _instance.gameObject.transform.position;
        _instance.playAnimation(0);

        // This is consumed once, and the officer is flagged for assignment the next time the idle
        // timer completes.
        if (_instance.lastStep == OfficerLastStep.BEAM_IN_ASSOCIATEROOM)
        {
            _instance.lastStep = OfficerLastStep.NONE;
            _instance.isNewOfficerToassign = true;
        }
        
        /*! Assign and initialize callback methods. */
        timer = new Timer(UnityEngine.Random.Range(2, 5), 11, 0, 0);

        _startTime = Time.time;
        timeTakenDuringLerp = 1f;
        _instance.EnableOrDisableSickIcon(true);
    }

    /*!
      \brief This function is called to repeatedly execute update logic after a fixed time interval.
    */
    public override void Execute()
    {
        // This is checked only for officers. Other player types stay idle, and the timer must be
        // non-null here.
        if (_instance._playerType == SVPlayerManager.PLAYER_TYPE.OFFICER && timer.isTimerCompleted)
        {
            // Returning from patrol with no patrol timer left means the officer leaves.
            if (_instance.officerPatrolTime == null && _instance.lastStep == OfficerLastStep.PATROL)
            {
                if (!_instance.IsCurrentState<SVPlayerStateBeamOut>())
                {
                    _instance.ChangeState<SVPlayerStateBeamOut>();
                }
            }
            else if (_instance.officerPatrolTime != null && !_instance.officerPatrolTime.isTimerCompleted)
            {
                if (MainDriver.Instance().IsInShipView() && !_instance.IsCurrentState<SVPlayerStatePatrol>())
                {
                    _instance.ChangeState<SVPlayerStatePatrol>();
                }
            }
            else if (_instance.officerPatrolTime != null && _instance.officerPatrolTime.isTimerCompleted)
            {
                // An expired patrol timer is destroyed, and lastStep is set so beam-in returns the
                // officer to the associated room.
                _instance.lastStep = OfficerLastStep.PATROL;
                _instance.officerPatrolTime.Destroy();
                _instance.officerPatrolTime = null;

                if (!_instance.IsCurrentState<SVPlayerStateBeamOut>())
                {
                    _instance.ChangeState<SVPlayerStateBeamOut>();
                }
            }
            else if (_instance.isNewOfficerToassign || (_instance.isWaitingTillTutorialComplete && MainDriver.Instance().IsShipViewTutorialCompleted())) 
            {
                if (_instance.isWaitingTillTutorialComplete)
                {
                    _instance.isWaitingTillTutorialComplete = false;
                }

                // Any officer displaced by this assignment is beamed out. The flag is cleared
                // whether or not one was displaced.
                SVPlayerStateMachine removedPlayerFSm = SVPlayerManager.Instance().RemoveAndUpdateOfficerFromAssignAndUnAssignList(_instance);
                if(removedPlayerFSm!=null)
                {
                    removedPlayerFSm.ChangeState<SVPlayerStateBeamOut>();
                }
                
                _instance.isNewOfficerToassign = false;
            }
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
