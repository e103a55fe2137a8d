/*
 * Resolves a transponder interaction as a timed sequence on the machine's shared timer. Enter
 * rolls a skill check for the chosen action type and logs a success or failure analytics event.
 * Execute then plays the active animation. At a later tick it shows the outcome popup and sound,
 * reveals this transponder and picks a random inactive one to highlight. When the timer completes,
 * it changes the subtype of nearby enemies. A second timer delays the final step, which returns
 * the player to idle, advances the reveal objective and sends this machine back to idle; Exit then
 * releases the interaction lock.
 */
using UnityEngine;
using Framework.StateMachine;
using UnityEngine.UI;

public class AlienTransponderStateInteractComplete : State
{
    /// <summary>
    /// Length of the outcome timer that Execute derives its tick points from: with 7, the animation
    /// starts at remaining time 5 and the outcome block runs at remaining time 3.
    /// </summary>
    private int MAX_TIME = 7; 
    int result;
    bool checkOnce = false;
    AlienTransponderStateMachine instance;
    /// <summary>
    /// Set only when a random inactive transponder was picked; it makes the final step advance the
    /// objective one extra time, and that step clears it.
    /// </summary>
    GameObject revealedTransponder;
    /// <summary>
    /// Assigned in the outcome block of Execute and used again at timer completion and in the final
    /// step, so those steps rely on the outcome block having run first.
    /// </summary>
    PlayerStateMachine currentPSM;
    /// <summary>
    /// Delay between the end of the outcome timer and the final state change: 2 when a transponder
    /// is highlighted so the camera can move, zero otherwise.
    /// </summary>
    Timer timeToChangeState;

    public override void Enter()
    {
        base.Enter();
        // Cleared on each entry so a transponder picked in an earlier interaction is not counted
        // again.
        revealedTransponder = null;
        checkOnce = false;
        instance = GetMachine<AlienTransponderStateMachine>();

        // Engineering checks against action2SkillPoints while Science and Diplomacy use
        // action1SkillPoints; the skill check feeds checkRandom, and a result of 1 is treated as
        // success, any other value as failure.
        if (instance.actionType == ActionType.Engineering)
        {
            result = AMManager.Instance().checkRandom(AMManager.Instance().skillCheck(instance.playerInterected.engineeringSkills, instance.action2SkillPoints));
        }
        else if (instance.actionType == ActionType.Science)
        {
            result = AMManager.Instance().checkRandom(AMManager.Instance().skillCheck(instance.playerInterected.scienceSkills, instance.action1SkillPoints));
        }
        else if (instance.actionType == ActionType.Diplomacy)
        {
            result = AMManager.Instance().checkRandom(AMManager.Instance().skillCheck(instance.playerInterected.diplomacySkills, instance.action1SkillPoints));
        }

        // Replaces whatever timer the machine held; the Interacting state destroys and nulls its
        // own before switching here.
        instance.timer = new Timer(MAX_TIME, 11, Const.ZERO, Const.ZERO);
        if (result == 1)
        {
            AMManager.Instance().TriggerInteractableAnalyticsEvent(instance.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_SUCEESS);
        }
        else
        {
            // Only Diplomacy and Engineering record a failure flag on the machine; a failed
            // Science check sets neither flag.
            if (instance.actionType == ActionType.Diplomacy)
            {
                instance.isDiplomacyFailed = true;
            }
            else if (instance.actionType == ActionType.Engineering)
            {
                instance.isEngineeringFailed = true;
            }
            AMManager.Instance().TriggerInteractableAnalyticsEvent(instance.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_FAIL);
        }
    }

    public override void Execute()
    {
        if (instance.timer != null)
        {
            if (instance.timer.getRemainingTime() == MAX_TIME - 2)
            {
                instance.anim.Play("Active_anim");
            }

            // checkOnce makes the outcome block run once per interaction; it is reset in Enter.
            if (!checkOnce && instance.timer.getRemainingTime() == MAX_TIME - 4)
            {
                checkOnce = true;
                currentPSM = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
                // This bubble is shown for success and failure alike; the failure bubble follows
                // separately at timer completion.
                currentPSM.ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_SUCCESSFUL_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);

                // Popups and sounds exist only for Diplomacy and Engineering; a Science
                // interaction reaches the reveal steps below without either.
                if (instance.actionType == ActionType.Diplomacy)
                {
                    if (result == 1)
                    {
                        AMManager.Instance().ShowPopUpMsg("POPUP_ALIENTRANSPONDER_DIPLOMACY_SUCCESS", false);
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TRANSPODER_ACTIVATED, false, false, 1f, false);
                    }
                    else
                    {
                        AMManager.Instance().ShowPopUpMsg("POPUP_ALIENTRANSPONDER_DIPLOMACY_FAILURE", true);
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL, false, false, 1f, false);
                    }
                }
                else if (instance.actionType == ActionType.Engineering)
                {
                    if (result == 1)
                    {
                        AMManager.Instance().ShowPopUpMsg("POPUP_ALIENTRANSPONDER_ENGG_SUCCESS", false);
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TRANSPODER_ACTIVATED, false, false, 1f, false);
                    }
                    else
                    {
                        AMManager.Instance().ShowPopUpMsg("POPUP_ALIENTRANSPONDER_ENGG_FAILURE", true);
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL, false, false, 1f, false);
                    }

                }
                //Any transpoder interction will auto reveal a nearby transpoder
                instance.isEngineeringDone = true;
                // Runs for every action type and result, so even a failed check reveals this
                // transponder and marks it revealed and active.
                AlienTransponderManager.Instance().RevealTransponder(instance.gameObject);

                // The picked transponder becomes the highlight target whose nearby enemies the
                // completion step changes and which the camera pans to; with none found the
                // highlight is cleared and those steps are skipped.
                AlienTransponderStateMachine tempTransponder = AlienTransponderManager.Instance().GetRandomInactiveTransponder();
                if (tempTransponder != null)
                {
                    revealedTransponder = tempTransponder.gameObject;
                    IOManager.Instance().interactibleObjToHighLight = tempTransponder.gameObject;
                }
                else
                {
                    IOManager.Instance().interactibleObjToHighLight = null;
                }
                CameraFollowPlayer.getInstance().SetInteractableObj(IOManager.Instance().interactibleObjToHighLight);

                instance.isRevealed = true;
                instance.isActive = true;
            }

            // On completion the timer is destroyed and nulled first, so the tick checks above and
            // this block stop running on later frames.
            if (instance.timer.isTimerCompleted)
            {
                instance.timer.Destroy();
                instance.timer = null;

                if (result == 1)
                {
                    Utility.CreateFlyingText(instance.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_SUCCESS"), Color.green, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0f, 0.5f, 0f), 0.75f);
                    if (instance.actionType == ActionType.Diplomacy)
                    {
                        // Successful diplomacy converts neutral enemies into allies around this
                        // transponder and around the highlighted one.
                        instance.SetInrangeEnemiesSubtype(EnemyStateMachine.SubType.NeturalNPC, EnemyStateMachine.SubType.AlliedNPC);
                        if (IOManager.Instance().interactibleObjToHighLight != null)
                        {
                            AlienTransponderStateMachine tasm = IOManager.Instance().interactibleObjToHighLight.GetComponent<AlienTransponderStateMachine>();
                            tasm.SetInrangeEnemiesSubtype(EnemyStateMachine.SubType.NeturalNPC, EnemyStateMachine.SubType.AlliedNPC);
                        }
                    }
                    else if (instance.actionType == ActionType.Engineering)
                    {
                        if (IOManager.Instance().interactibleObjToHighLight != null)
                        {
                            AlienTransponderStateMachine tasm = IOManager.Instance().interactibleObjToHighLight.GetComponent<AlienTransponderStateMachine>();
                            // Engineering success passes NeturalNPC as both arguments and only for
                            // the highlighted transponder, unlike diplomacy, which converts
                            // enemies around both transponders.
                            tasm.SetInrangeEnemiesSubtype(EnemyStateMachine.SubType.NeturalNPC, EnemyStateMachine.SubType.NeturalNPC);
                        }
                    }

                }
                else
                {
                    Utility.CreateFlyingText(instance.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_FAILED"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0f, 0.5f, 0f), 0.75f);
                    currentPSM.ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_FAILS_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL, false, false, 1f, false);

                    // Failure makes neutral enemies hostile around both transponders; a failed
                    // Science interaction skips this block.
                    if (instance.actionType == ActionType.Diplomacy || instance.actionType == ActionType.Engineering)
                    {
                        instance.SetInrangeEnemiesSubtype(EnemyStateMachine.SubType.NeturalNPC, EnemyStateMachine.SubType.Hostile);
                        if (IOManager.Instance().interactibleObjToHighLight != null)
                        {
                            AlienTransponderStateMachine tasm = IOManager.Instance().interactibleObjToHighLight.GetComponent<AlienTransponderStateMachine>();
                            tasm.SetInrangeEnemiesSubtype(EnemyStateMachine.SubType.NeturalNPC, EnemyStateMachine.SubType.Hostile);

                        }

                    }
                }

                // With a highlight target, the camera is sent toward it from the player and the
                // highlight is then cleared, so the 2-unit delay gives the pan time before control
                // returns.
                if (IOManager.Instance().interactibleObjToHighLight != null)
                {
                    timeToChangeState = new Timer(2, 99, Const.ZERO, Const.ZERO);
                    Vector3 interactableObjPosition = IOManager.Instance().interactibleObjToHighLight.transform.position;
                    Vector3 currentPSMPosition = currentPSM.transform.position;
                    CameraFollowPlayer.getInstance().SetValesToMoveCamera(interactableObjPosition, currentPSMPosition);
                    IOManager.Instance().interactibleObjToHighLight = null;
                    CameraFollowPlayer.getInstance().SetInteractableObj(null);
                }
                else
                {
                    timeToChangeState = new Timer(Const.ZERO, 99, Const.ZERO, Const.ZERO);
                }
            }
        }

        // Sits outside the outcome-timer check because the outcome timer is already null while
        // this delay counts down.
        if (timeToChangeState != null)
        {
            if (timeToChangeState.isTimerCompleted)
            {
                currentPSM.ChangeState<PlayerStateIdle>();
                // The objective advances once for this transponder and, when another was revealed,
                // once more below; after each step the all-activated check may complete the
                // objective.
                AMObjective.Instance().UpdateDeviceAndTransponderObjective(AMObjective.OBJECTIVES.REVEALALLTRANSPONDERS, 1);
                if (AlienTransponderManager.Instance().isAllTransponderActivated())
                {
                    AMObjective.Instance().SetObjectiveIsDone(AMObjective.OBJECTIVES.REVEALALLTRANSPONDERS, EnemyStateMachine.RaceType.All, true, AMObjective.RESOURCE_TYPE.NONE);
                }
                if (revealedTransponder != null)
                {
                    revealedTransponder = null;
                    AMObjective.Instance().UpdateDeviceAndTransponderObjective(AMObjective.OBJECTIVES.REVEALALLTRANSPONDERS, 1);
                    if (AlienTransponderManager.Instance().isAllTransponderActivated())
                    {
                        AMObjective.Instance().SetObjectiveIsDone(AMObjective.OBJECTIVES.REVEALALLTRANSPONDERS, EnemyStateMachine.RaceType.All, true, AMObjective.RESOURCE_TYPE.NONE);
                    }
                    
                }
                // The machine leaves this state only here, after the player is idle and the
                // objectives are updated.
                instance.ChangeState<AlienTransponderStateIdle>();

                timeToChangeState.Destroy();
                timeToChangeState = null;
            }
        }
    }

    public override void Exit()
    {
        base.Exit();
        // Restores sound volume, rechecks the activation quest and clears the interaction lock and
        // action type so a new interaction can start.
        SoundManager.Instance().HandleVolume(1f, Const.ZERO);
        QuestManager.Instance().CheckActivateTransponderQuest();
        AMManager.Instance().isInteracting = false;
        instance.actionType = ActionType.None;
    }


}
