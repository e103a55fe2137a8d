using UnityEngine;
using System;
using Framework.StateMachine;
using System.Linq;


/// <summary>
/// Sick bay state. Healing progress comes from a timer owned by OfficerHealingManager, looked up by
/// officer code.
/// </summary>
public class SVPlayerStateHealing : State
{

    /*!
     \brief private object variable `_instance` is a refrence to State machine.
     */
    private SVPlayerStateMachine _instance;

    /*!
     \brief private object variable specifies total time it will take to heal officer.
     */
    float requiredTimerToHeal;

    /*!
    \brief private object variable specifies total time of timer duration.
    */
    int totalTimerDuration;

    /*!
    \brief private object variable specifies current time tick.
    */
    int currentTimeTick;

    /*!
    \brief private object variable specifies previous time tick.
    */
    int PrevTimeTick;

    /*!
     \brief This function is called to initialize functions that needs one time execution.
    */
    public override void Enter()
    {
        base.Enter();
        /*! Value of `_instance` is assigned a reference to State machine. */
        _instance = this.GetMachine<SVPlayerStateMachine>();

        /*! Assign a value to playerState */
        _instance.playerState = Const.CHARACTER_STATE.SICK;

        _instance.playAnimationInSickBay();

        SessionOfficerData sessionOfficerData_TempObj = SessionOfficerSavedData.Instance().getOfficerData(_instance.code);

        // GetTimer must return a timer for this code, because the finish time is read from it
        // right away.
        _instance._timer = OfficerHealingManager.Instance().GetTimer(_instance.code);
        //Assign a value to finishHealTime
        _instance.finishHealTime = _instance._timer.getFinishTime();

        SessionOfficerSavedData.Instance().UpdateOfficerData(_instance);
        _instance.allotedSickBed.InitSickBedElements(_instance);
        _instance.EnableOrDisableSickIcon(true);
        currentTimeTick = _instance._timer.getCurrentTime();
        PrevTimeTick = currentTimeTick;
        // The notification is scheduled on every entry using the stored finish time.
        Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.OFFICER_HEALING_FINISHED, _instance.finishHealTime, _instance.label, _instance.code);

    }

    /*!
     \brief This function is called to repeatedly execute update logic after a fixed time interval.
    */
    public override void Execute()
    {
        // This runs before the sick bay check, so _timer must not be null even when the officer is
        // outside sick bay, or it throws.
        currentTimeTick = _instance._timer.getCurrentTime();
        if (_instance.isInSickBay) // Changed this to avoid error when player location is not sick bay
        {
            // When healing completes, the timer is destroyed and nulled. Execute must not run
            // again in this state afterwards, or the read above throws.
            if (_instance._timer != null && _instance._timer.isTimerCompleted)
            {
                Hud.Instance().UpdateRewardsXP(Hud.XP_OFFICER_HEAL, null);
                _instance._timer.Destroy();
                _instance._timer = null;
                _instance.finishHealTime = 0;

                _instance.health = _instance.maxHealth;
                _instance.isInSickBay = false;
                _instance.isHealing = false;
                _instance.jobAssigned = string.Empty;
                _instance.playerState = Const.CHARACTER_STATE.IDLE;
                _instance.associatedRoomParent.GetComponent<RoomStateMachine>().RemoveOfficerFromAdmittedSickOffiersList(_instance);

                // 23 is only a placeholder, because both branches below overwrite it.
                int roomAssignedInt = 23;

                if (ShipView.Instance().shipOfficerManager.officerAssignedToStaticRoom.Contains(_instance.code))
                {
                    // A stored static room is parsed as an integer and cast to RoomType, so the
                    // stored value must be numeric.
                    roomAssignedInt = int.Parse(ShipView.Instance().shipOfficerManager.officerAssignedToStaticRoom[_instance.code].ToString());
                    ShipView.Instance().shipOfficerManager.assigneOfficerToStaticRoom((ShipView.RoomType)roomAssignedInt, _instance);

                }
                else
                {
                    roomAssignedInt = (int)ShipView.Instance().shipOfficerManager.getRandomStaticRoom(false);
                    // The random room is computed, but the officer is always sent to the bridge
                    // room.
                    ShipView.Instance().shipOfficerManager.assigneOfficerToStaticRoom(ShipView.RoomType.BridgeRoom, _instance);
                }

              
                //Update Database.
                SessionOfficerSavedData.Instance().UpdateOfficerData(_instance);
            }
            else
            {
                _instance.EnableOrDisableSickIcon(true);
                // The bar and bed timer are redrawn only when the tick changes. For example, 30
                // remaining out of 120 sets the health bar to 0.75.
                if (currentTimeTick != PrevTimeTick)
                {
                    _instance.UpdatePlayerHealthBar(1f - ((float)_instance._timer.getRemainingTime() / (float)_instance._timer.getDuration()));
                    _instance.allotedSickBed.UpdateTimer(_instance._timer.getRemainingTime());
                }
            }
        }
        // The previous tick is updated even outside sick bay, so a missed change is not drawn
        // later.
        PrevTimeTick = currentTimeTick;
    }

    /*!
         \brief Called when a state is about to exit.
    */
    public override void Exit()
    {
        base.Exit();
        _instance.EnableOrDisableSickIcon(false);
        // Passing false makes the body sprite visible again when healing ends.
        PlaySleepOnBedAnimation(false);
        QuestManager.Instance().CheckHealOfficerQuest();
    }

    /*!
        \brief Called to keep the player invisible. Hold on to this function.
    */
    public void PlaySleepOnBedAnimation(bool shouldPlay)
    {
        var _sickbody = _instance.transform.Find("MaleOfficer_Body").GetComponent<SpriteRenderer>();
        _sickbody.enabled = !shouldPlay;

    }
}
