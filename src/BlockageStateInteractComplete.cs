/*
 * Resolves a player's combat or engineering attempt on a blockage and plays out the outcome over a
 * timer. Enter rolls success from the player's skill against the action's skill points, starts a
 * timer (5 for combat, 3 for engineering) and records failure flags and analytics. Execute polls
 * the timer each update. When the remaining time is one less than the length, it runs the
 * outcome's effects once, guarded by characterFlag. When the timer completes, it shows text and a
 * popup, advances the barrier objective on success and returns the blockage and the player to
 * idle. Exit restores the HUD, volume and per-attempt fields so the state can be entered again.
 */
using Framework.StateMachine;
using UnityEngine;

public class BlockageStateInteractComplete : State
{
    /// <summary>
    /// Created in Enter and destroyed on completion in Execute or in Exit. Execute does nothing
    /// while it is null.
    /// </summary>
    public Timer timer;
    private BlockageStateMachine instance;
    /// <summary>
    /// Holds the result of checkRandom. Only 1 counts as success, and any other value takes the
    /// failure branches. It is reset to 0 in Exit.
    /// </summary>
    private int resultSuccess = 0;
    /// <summary>
    /// Timer lengths per outcome. The one-time effects fire when the remaining time equals the
    /// length minus one, so at 4 for combat and at 2 for engineering.
    /// </summary>
    private int MAX_TIME_COMBAT = 5;
    private int MAX_TIME_ENGINEERING_SUCCESS = 3;
    private int MAX_TIME_ENGINEERING_FAILURE = 3;
    GameObject character = null;
    /// <summary>
    /// Set once the one-time effects have run, so the further updates that still read the same
    /// remaining time don't repeat them.
    /// </summary>
    bool characterFlag = false;
    public BlockageStateInteractComplete() { }
    public override void Execute()
    {
        if (timer != null)
        {
            if (instance.actionType == ActionType.Combat)
            {
                if (resultSuccess == 1)
                {
                    // Combat success clears the blockage at 4 remaining, not at completion. The
                    // tile becomes walkable, the range trigger and popup are hidden, the node
                    // connections of both tiles are refreshed, and isCombatDone and isActive are
                    // set.
                    if (timer.getRemainingTime() == MAX_TIME_COMBAT - 1 && !characterFlag)
                    {
                        PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_SUCCESSFUL_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);
                        AMManager.Instance().enableAbortAndSkipTurnButtons(false);
                        AMManager.Instance().enableDirectionalArrowObj(false);
                        AMManager.Instance().SetNodeConnectionOnStateChange(instance.playerInterected.playerCurrentTile, null);
                        instance.anim.Play("CombatSuccess");
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_IO_EXPLOSION);
                        instance.isCombatDone = true;
                        instance.isActive = true;
                        instance.getTileRangeGO().SetActive(false);
                        instance.getPopupActionObject().SetActive(false);
                        // The tile is tagged walkable before its node connections are refreshed on
                        // the next line.
                        instance.currentTile.tag = Const.WALKABLE;
                        AMManager.Instance().SetNodeConnectionOnStateChange(instance.currentTile, null);
                        AMManager.Instance().SetNodeConnectionOnStateChange(instance.playerInterected.playerCurrentTile, null);
                        AMManager.Instance().enableDirectionalArrowObj(false);
                        AMManager.Instance().enableAbortAndSkipTurnButtons(false);
                        characterFlag = true;
                        characterFlag = true;
                    }
                    // On completion the blockage goes to idle before the player does. The success
                    // sting plays, flying green text and the combat popup show, and the barrier
                    // objective advances by one.
                    if (timer.isTimerCompleted)
                    {
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_AWAYMISSION_SUCCESS);
                        timer.Destroy();
                        timer = null;
                        instance.ChangeState<BlockageStateIdle>();
                        instance.playerInterected.ChangeState<PlayerStateIdle>();
                        Utility.CreateFlyingText(instance.playerInterected.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_SUCCESS"), Color.green, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);
                        AMManager.Instance().ShowPopUpMsg("POPUP_OBSTACLE_COMBAT_SUCCESS");
                        AMObjective.Instance().UpdateBarrierObjective(1);
                    }
                }
                else
                {
                    // Combat failure plays the fail sound and the CombatFailure animation once at
                    // 4 remaining. The tile stays blocked, and isCombatFailed was already set in
                    // Enter.
                    if (timer.getRemainingTime() == MAX_TIME_COMBAT - 1 && !characterFlag)
                    {
                        PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_FAILS_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);
                        AMManager.Instance().enableAbortAndSkipTurnButtons(false);
                        AMManager.Instance().enableDirectionalArrowObj(false);
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL);
                        instance.anim.Play("CombatFailure");
                        characterFlag = true;
                    }
                    // The flag is cleared again at 2 remaining. The one-time block above matches
                    // only at 4 remaining, which is already behind.
                    if (timer.getRemainingTime() == (MAX_TIME_COMBAT - 3))
                    {
                        characterFlag = false;
                    }
                    // Unlike success, the failure popup is shown with an extra true argument, and
                    // no objective is updated.
                    if (timer.isTimerCompleted)
                    {
                        timer.Destroy();
                        timer = null;
                        instance.ChangeState<BlockageStateIdle>();
                        instance.playerInterected.ChangeState<PlayerStateIdle>();
                        Utility.CreateFlyingText(instance.playerInterected.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_FAILED"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);
                        AMManager.Instance().ShowPopUpMsg("POPUP_OBSTACLE_COMBAT_FAILURE", true);
                    }
                }
            }
            else if (instance.actionType == ActionType.Engineering)
            {
                // Engineering success fires at 2 remaining (3 minus one). It clears the blockage
                // like combat success does, but it plays its success sting here rather than at
                // completion.
                if (resultSuccess == 1)
                {
                    if (timer.getRemainingTime() == (MAX_TIME_ENGINEERING_SUCCESS - 1) && !characterFlag)
                    {
                        instance.playerInterected.playAnimation(0);
                        instance.anim.Play("EngineeringSuccess");
                        instance.isEngineeringDone = true;
                        instance.isActive = true;
                        instance.getTileRangeGO().SetActive(false);
                        instance.getPopupActionObject().SetActive(false);
                        instance.currentTile.tag = Const.WALKABLE;
                        AMManager.Instance().SetNodeConnectionOnStateChange(instance.currentTile, null);
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_AWAYMISSION_SUCCESS);
                        instance.anim.Play("EngineeringSuccess");
                        AMManager.Instance().SetNodeConnectionOnStateChange(instance.playerInterected.playerCurrentTile, null);
                        AMManager.Instance().enableDirectionalArrowObj(false);
                        AMManager.Instance().enableAbortAndSkipTurnButtons(false);
                        characterFlag = true;
                    }
                    // The completion step differs from combat success only in the popup key, and
                    // it also advances the barrier objective by one.
                    if (timer.isTimerCompleted)
                    {
                        timer.Destroy();
                        timer = null;
                        instance.ChangeState<BlockageStateIdle>();
                        instance.playerInterected.ChangeState<PlayerStateIdle>();
                        Utility.CreateFlyingText(instance.playerInterected.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_SUCCESS"), Color.green, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);
                        AMManager.Instance().ShowPopUpMsg("POPUP_BLOCKAGE_ENGG_SUCCESS");
                        AMObjective.Instance().UpdateBarrierObjective(1);
                    }
                }
                else
                {
                    // Engineering failure shows only the red failed text at 2 remaining. The
                    // popup, the fail sound and the EngineeringFailure animation wait until the
                    // timer completes.
                    if (timer.getRemainingTime() == (MAX_TIME_ENGINEERING_FAILURE - 1) && !characterFlag)
                    {
                        Utility.CreateFlyingText(instance.playerInterected.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_FAILED"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0, 0.5f, 0), 0.75f);
                        characterFlag = true;
                    }
                    if (timer.isTimerCompleted)
                    {
                        // The timer is destroyed and nulled before the state change, so Exit finds
                        // nothing to destroy.
                        timer.Destroy();
                        timer = null;
                        AMManager.Instance().ShowPopUpMsg("POPUP_BLOCKAGE_ENGG_FAILURE", true);
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL);
                        instance.anim.Play("EngineeringFailure");
                        instance.ChangeState<BlockageStateIdle>();
                        instance.playerInterected.ChangeState<PlayerStateIdle>();
                    }
                }
            }
        }
    }

    public override void Enter()
    {
        base.Enter();
        // characterFlag is reset here as well as in Exit, so a fresh attempt gets its one-time
        // effects.
        characterFlag = false;
        instance = GetMachine<BlockageStateMachine>();
        // Engineering rolls engineeringSkills against action2SkillPoints, and combat rolls
        // combatSkills against action1SkillPoints. For any other action type, resultSuccess keeps
        // its value, which is 0 after an Exit.
        if (instance.actionType == ActionType.Engineering)
        {
            resultSuccess = AMManager.Instance().checkRandom(AMManager.Instance().skillCheck(instance.playerInterected.engineeringSkills, instance.action2SkillPoints));
        }
        else if (instance.actionType == ActionType.Combat)
        {
            resultSuccess = AMManager.Instance().checkRandom(AMManager.Instance().skillCheck(instance.playerInterected.combatSkills, instance.action1SkillPoints));
        }
        // Combat uses one length whatever the roll. Engineering picks its length by result, though
        // both engineering constants are 3.
        if (instance.actionType == ActionType.Combat)
        {
            timer = new Timer(MAX_TIME_COMBAT, MainDriver.Instance().universalTimerID);
        }
        else
        {
            if (resultSuccess == 1)
            {
                timer = new Timer(MAX_TIME_ENGINEERING_SUCCESS, MainDriver.Instance().universalTimerID);
            }
            else
            {
                timer = new Timer(MAX_TIME_ENGINEERING_FAILURE, MainDriver.Instance().universalTimerID);
            }
        }

        // A failure sets isEngineeringFailed or isCombatFailed to match the action. Exit does not
        // clear these flags, so they outlast the attempt.
        if (resultSuccess == 1)
            AMManager.Instance().TriggerInteractableAnalyticsEvent(instance.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_SUCEESS);
        else
        {
            if (instance.actionType == ActionType.Engineering)
            {
                instance.isEngineeringFailed = true;
            }
            else if (instance.actionType == ActionType.Combat)
            {
                instance.isCombatFailed = true;
            }
            AMManager.Instance().TriggerInteractableAnalyticsEvent(instance.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_FAIL);
        }
    }
    public override void Exit()
    {
        base.Exit();
        // Exit runs after either outcome. It hides the player's health bar, turns the abort/skip
        // buttons and directional arrows back on, clears isInteracting and sets actionType back to
        // None for the next attempt.
        instance.playerInterected.EnableHealthBar(false);
        AMManager.Instance().enableAbortAndSkipTurnButtons(true);
        AMManager.Instance().enableDirectionalArrowObj(true);
        AMManager.Instance().isInteracting = false;
        instance.actionType = ActionType.None;
        characterFlag = false;
        resultSuccess = 0;
        // The timer still exists only if the state is left before completion. Destroying it here
        // stops it outliving the state.
        if (timer != null)
        {
            timer.Destroy();
            timer = null;
        }
        // Restores volume to 1. The action-button handlers in TriggerAlienTransponder lower it to
        // 0.4 while an interaction plays.
        SoundManager.Instance().HandleVolume(1, 0);
    }
}
