/*
 * Places an officer on the ship when it beams in, then hands it to the next state once a short
 * timer runs out. Enter reads the machine's lastStep. A story step puts the officer beside the
 * story room and zooms onto it, and a patrol step puts it beside its associated room. Any other
 * step picks a random floor and the first roaming node not already claimed in the manager's shared
 * officersBeamInPos list. Execute polls the timer started in Enter and moves on to the story, idle
 * or patrol state, and Exit destroys that timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Framework.StateMachine;
using System.Linq;

public class SVPlayerStateBeamIn : State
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
        _instance.playerState = Const.CHARACTER_STATE.BEAM_IN;
       
        // Head and body renderers are turned on here because other states can disable them; the
        // healing state, for example, hides the body while the officer is in a sick bed.
        _instance.transform.Find("MaleOfficer_Head").GetComponent<SpriteRenderer>().enabled = true;
        _instance.transform.Find("MaleOfficer_Body").GetComponent<SpriteRenderer>().enabled = true;

        // Only officers are positioned; other player types go straight to the animations and the
        // timer.
        if (_instance._playerType == SVPlayerManager.PLAYER_TYPE.OFFICER)
        {
            if (_instance.lastStep == OfficerLastStep.IN_STORY)
            {
                //Room Avlable Officer Appear Room
                // SetOfficerPosition
                SVPlayerManager.Instance().officersBeamInPos.Clear();

                _instance.roomObj = SV_OfficerStorymanager.Instance().GetTheRoomObjectassociatedToStep();

                SV_OfficerStorymanager.Instance().OnRoomStoryBeginStory += SV_OfficerStorymanager.Instance().CompleteStepAndShowAlertOnLevelLoad;
                
                // With no room object, the officer keeps its current position, but the flip check
                // below still runs.
                if (_instance.roomObj != null)
                {
                    RoomStateMachine roomFsm = _instance.roomObj.transform.GetComponent<RoomStateMachine>();
                    // The room changes state only when it has a RoomStateMachine and is not
                    // already in the story state, so an ongoing story state is not re-entered.
                    if (roomFsm && !roomFsm.IsCurrentState<RoomStateInStory>())
                    	roomFsm.ChangeState<RoomStateInStory>();
                    _instance.roomObj.transform.GetComponent<RoomStateMachine>().roomState = ShipView.RoomState.Story;
                    _instance.transform.position = _instance.roomObj.transform.position + Const.SV_PLAYER_OFFSET;
                    ShipView.Instance().setTileToZoom(_instance.roomObj, 15);                    

                }

                //Check if flip itself
                if (_instance.CheckIfOnreachingAssociativeRoomOfficerNeedFlip())
                {
                    // animDir and the sprite flip are set together so the facing and the animation
                    // direction match.
                    _instance.animDir = -1;
                    _instance.playerFlip(true);
                }
                else
                {
                    _instance.animDir = 1;
                    _instance.playerFlip(false);
                }
            }
            else if (_instance.lastStep == OfficerLastStep.PATROL)
            {
                SVPlayerManager.Instance().officersBeamInPos.Clear();
                _instance.transform.position = _instance.associatedRoomParent.transform.position + Const.SV_PLAYER_OFFSET;
                //Check if flip itself
                if (_instance.CheckIfOnreachingAssociativeRoomOfficerNeedFlip())
                {
                    _instance.animDir = -1;
                    _instance.playerFlip(true);
                }
                else
                {
                    _instance.animDir = 1;
                    _instance.playerFlip(false);
                }
            }    
            else
            {
                _instance.currentMoveTypeState = SVPlayerStateMachine.EMoveType.PATROL;

                //Get Random floor
                _instance.currentFloor = _instance.GetRandomFloorValue();

                //Spawn on roaming path of that floor
                _instance.pathNode = new List<PathNode>(_instance.GetOfficerRoamingPathList(_instance.currentFloor));
                _instance.pathNode = _instance.FilterPathNodeList(_instance.pathNode);

                Vector3 vec = Vector2.zero;
                // Stops at the first node whose offset position is unclaimed. With nodes A, B and
                // C where only A is claimed, vec becomes B. If every node is claimed, vec ends as
                // the last node. If the list is empty, vec stays at zero.
                for (int i = 0; i < _instance.pathNode.Count; i++)
                {
                    vec = _instance.pathNode[i].transform.position + Const.SV_PLAYER_OFFSET;
                    if (SVPlayerManager.Instance().officersBeamInPos != null && SVPlayerManager.Instance().officersBeamInPos.Count > 0
                        && SVPlayerManager.Instance().officersBeamInPos.Contains((Vector2)vec))
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }                
                }

                // The position is appended when the list is non-empty and lacks it. Otherwise the
                // list is replaced by a new one holding only vec. This covers a null or empty
                // list, and also the case where every node was taken, which resets the list to
                // that one position.
                if (SVPlayerManager.Instance().officersBeamInPos != null && SVPlayerManager.Instance().officersBeamInPos.Count > 0 && !SVPlayerManager.Instance().officersBeamInPos.Contains((Vector2)vec))
                {                    
                    SVPlayerManager.Instance().officersBeamInPos.Add((Vector2)vec);
                }
                else
                {
                    SVPlayerManager.Instance().officersBeamInPos = new List<Vector2>();
                    SVPlayerManager.Instance().officersBeamInPos.Add((Vector2)vec);
                }

                _instance.transform.position = vec;
            }
        }

        _instance.playAnimation(2);

        /*! Function call to update player animation. */
        _instance.playAnimation(0);

        /*! Assign and initialize callback methods. */
        timer = new Timer(2, 1, 0, 0);

    }

    /*!
       \brief This function is called to repeatedly execute update logic after a fixed time interval.
     */
    public override void Execute()
    {
        // Nothing happens until the timer from Enter completes; Exit nulls the timer, so a stale
        // one is never polled.
        if(timer != null && timer.isTimerCompleted)
        {
            if (_instance.lastStep == OfficerLastStep.IN_STORY)
            {
                // The IsCurrentState checks stop a transition from re-entering the state it is
                // already in.
                if (!_instance.IsCurrentState<SVPlayerStoryState>())
                {
                    _instance.ChangeState<SVPlayerStoryState>();
                }
            }
            else if (_instance.officerPatrolTime == null && _instance.lastStep == OfficerLastStep.PATROL)
            {
                _instance.currentMoveTypeState = SVPlayerStateMachine.EMoveType.MOVE_BETWEEN_HOTSPOT_IN_ROOM;
                // Idle's Enter turns BEAM_IN_ASSOCIATEROOM into NONE and flags the officer as new
                // to assign, which its Execute then processes.
                _instance.lastStep = OfficerLastStep.BEAM_IN_ASSOCIATEROOM;
                if (!_instance.IsCurrentState<SVPlayerStateIdle>())
                {
                    _instance.ChangeState<SVPlayerStateIdle>();
                }
            }
            else if (MainDriver.Instance().IsInShipView() && 
                     !_instance.IsCurrentState<SVPlayerStatePatrol>())
            {
                _instance.ChangeState<SVPlayerStatePatrol>();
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
            // hotSpotIndex is reset only when a timer exists, that is, on the first Exit after an
            // Enter.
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
            // Converts the mouse's screen position to world space through the main camera and
            // drops the z component.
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
