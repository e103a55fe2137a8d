/*
 * Finishes a cloaked-officer interaction. Enter rolls the diplomacy check against the player's
 * diplomacy skill, logs the outcome and sends the interacting player to idle. Execute waits for a
 * short timer before acting on the result. On success the popup is hidden and CloakedManager
 * receives the officer. On failure, feedback is shown, the tile is made walkable again, the object
 * is destroyed and the objective is marked failed. Exit clears the shared interacting flag and the
 * action type, and restores the sound volume that was lowered when the talk began.
 */
using Framework.StateMachine;
using UnityEngine;

public class CloakedStateInteractComplete : State
{
    CloakedStateMachine instance;
    /// <summary>
    /// A value of 1 means the check passed; any other value is treated as failure.
    /// </summary>
    int success;
    Timer timer;
    PlayerStateMachine psm;

    int MAX_TIME_ENGINEERING = 1;

    public override void Execute()
    {
        // The timer exists only when Enter saw a Diplomacy action, so for any other action Execute
        // does nothing. Nulling the timer afterwards stops the result from being applied twice.
        if (timer != null && timer.isTimerCompleted == true)
        {
            if (instance.actionType == ActionType.Diplomacy)
            {
                if (success == 1)
                {
                    Utility.CreateFlyingText(instance.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_SUCCESS"), Color.green, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);
                    AMManager.Instance().ShowPopUpMsg("CLOAKEDSTRANGER_INTERACTIONSUCCESS_STRANGER", false);
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_AWAYMISSION_SUCCESS, false, false, 1.0f, false);
                    DiplomacySuccess();
                }
                else
                {
                    psm.ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_FAILS_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);
                    Utility.CreateFlyingText(instance.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_FAILED"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);
                    AMManager.Instance().ShowPopUpMsg("CLOAKEDSTRANGER_INTERACTIONFAILURE_STRANGER", false);
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL, false, false, 1.0f, false);
                    AMManager.Instance().isInteracting = false;
                    timer.Destroy();
                    timer = null;
                    instance.currentTile.tag = Const.WALKABLE;
                    AMManager.Instance().SetNodeConnectionOnStateChange(psm.playerCurrentTile, null);
                    psm.ChangeState<PlayerStateIdle>();
                    Object.Destroy(instance.gameObject, 0.5f);
                    // Clearing instance makes the shared cleanup below skip, because this branch
                    // has already set the player idle and destroyed the timer.
                    instance = null;
                    AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.CLOAKOFFICER, EnemyStateMachine.RaceType.All);
                }
            }
            if(instance!=null)
            {
                psm.ChangeState<PlayerStateIdle>();
                timer.Destroy();
                timer = null;
            }
        }
    }

    public override void Enter()
    {
        base.Enter();
        psm = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
        instance = GetMachine<CloakedStateMachine>();
        if (instance.actionType == ActionType.Diplomacy)
        {
            success = AMManager.Instance().checkRandom(AMManager.Instance().skillCheck(psm.diplomacySkills, instance.action1SkillPoints));
            timer = new Timer(MAX_TIME_ENGINEERING, 1, 0, 0);
        }
        // Until the away-mission tutorial is completed, the roll is overridden and the interaction
        // always succeeds.
        if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
        {
            success = 1;
        }
        if (success == 1)
        {
            AMManager.Instance().TriggerInteractableAnalyticsEvent(instance.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_SUCEESS);
        }
        else
        {
            // Setting this flag lets TriggerCloaked log a retry when the player tries again.
            instance.isDiplomacyFailed = true;
            AMManager.Instance().TriggerInteractableAnalyticsEvent(instance.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_FAIL);
            STGameManager.Instance().TriggerMissionAnalyticsEvents(STAnalytics.EVENT_NAME.OFFICER_FOUND_MISSIONFAILED, AMManager.Instance().mapCode);
        }
        instance.playerInteracted.ChangeState<PlayerStateIdle>();
    }

    void DiplomacySuccess()
    {
        instance.EnableCloakedPopUp(false);
        CloakedManager.Instance().getCloakedOfficer(instance);
    }

    public override void Exit()
    {
        base.Exit();
        AMManager.Instance().isInteracting = false;
        instance.actionType = ActionType.None;

        // Undoes the 0.4 volume that TriggerCloaked sets when the talk sound starts.
        SoundManager.Instance().HandleVolume(1.0f, 0);
    }
}
