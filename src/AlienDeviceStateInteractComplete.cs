/*
 * Resolves an alien device interaction after a skill roll: Enter rolls success for the engineering
 * or science action and starts a countdown, and Execute polls that countdown on each update.
 * Partway through, a one-time step guarded by checkOnce gives feedback; for science it reveals the
 * next device, and for engineering it records this device as completed. When the countdown ends,
 * Execute applies the outcome to the device, the objectives and the player, returns the device and
 * the player to idle, and drops the timer. Exit restores volume and clears the interacting flag
 * and the chosen action.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Framework.StateMachine;

public class AlienDeviceStateInteractComplete : State
{    
    /// <summary>
    /// Set once the mid-countdown step has run, so that step fires only once per interaction even
    /// if the remaining time reads the same value over several updates.
    /// </summary>
    private bool checkOnce;
    /// <summary>
    /// Outcome of the roll in Enter, compared with AMManager.SUCCESS.YES; any other value is
    /// handled as a failure.
    /// </summary>
    private int success;
    /// <summary>
    /// Countdown created in Enter; it is null before Enter and after the outcome is applied, and
    /// then Execute does nothing.
    /// </summary>
    private Timer timer;

    private AlienDeviceStateMachine instance;
    /// <summary>
    /// Countdown lengths passed to the timer; the success values also decide when the mid-countdown
    /// step fires, at one below the starting value.
    /// </summary>
    private int MAX_TIME_SCIENCE_SUCCESS = 4;
    private int MAX_TIME_SCIENCE_FAILUER = 1;
    private int MAX_TIME_ENGINEERING_SUCCESS = 5;
    private int MAX_TIME_ENGINEERING_FAILURE = 1;
    public override void Execute()
    {
        
        if (timer != null) {
            if (success == (int)AMManager.SUCCESS.YES) {
                if (instance.actionType == ActionType.Science) {
                    // With a success length of 4, this fires when the remaining time reads 3, one
                    // tick after the start; checkOnce stops it from repeating.
                    if (!checkOnce && timer.getRemainingTime() == MAX_TIME_SCIENCE_SUCCESS - 1) {
                        checkOnce = true;
                        // The device is last in the sequence when its order equals the device
                        // count: with three devices, order 3 gets the last-switch message.
                        if (AlienDeviceManager.Instance()._alienDeviceList.Count == instance.alienDeviceOrder)
                        {
                            AMManager.Instance().ShowPopUpMsg("AM_LASTSWITCH_SCIENCEMESSAGE", false);
                        }
                        else {
                            AMManager.Instance().ShowPopUpMsg("POPUP_ALIENDEVICE_SUCCESSFUL", false);
                        }
                        // The next device to reveal becomes the highlighted interactable and the
                        // camera target; it may be null, which the check below handles.
                        IOManager.Instance().interactibleObjToHighLight = AlienDeviceManager.Instance().nextDeviceToReveal(instance);
                        //REVEAL NEXT DEVICE
                        CameraFollowPlayer.getInstance().SetInteractableObj(IOManager.Instance().interactibleObjToHighLight);

                        if (IOManager.Instance().interactibleObjToHighLight != null) {
                            Transform getChildTranform = IOManager.Instance().interactibleObjToHighLight.transform;
                            // Only a device with an orderNumber child shows a badge, and the badge
                            // text is that next device's order.
                            if (getChildTranform.Find("orderNumber") != null) {
                                AlienDeviceStateMachine nextInteractableinstance = getChildTranform.GetComponent<AlienDeviceStateMachine>();
                                SpriteRenderer renderImage = getChildTranform.Find("renderImage").GetComponent<SpriteRenderer>();
                                GameObject renOrderSR = getChildTranform.Find("orderNumber").gameObject;
                                renOrderSR.SetActive(true);
                                SpriteRenderer orderSR = renOrderSR.GetComponent<SpriteRenderer>();
                                // The badge sorts one above the device image and its canvas one
                                // above the badge, so the number draws on top: image order 10
                                // gives badge 11 and canvas 12.
                                orderSR.sortingOrder = (renderImage.sortingOrder + 1);
                                Canvas orderCanvas = getChildTranform.Find("orderNumber/Canvas").GetComponent<Canvas>();
                                orderCanvas.sortingOrder = (orderSR.sortingOrder + 1);
                                Text orderText = getChildTranform.Find("orderNumber/Canvas/orderText").GetComponent<Text>();
                                orderText.text = (nextInteractableinstance.alienDeviceOrder).ToString();
                            }
                        }
                        
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_CONTROL_SWITCH_ACTIVATED, false, false, Const.ONE);                      
                    }
                }
                else if(instance.actionType == ActionType.Engineering) {
                    if (!checkOnce && timer.getRemainingTime() == MAX_TIME_ENGINEERING_SUCCESS - 1) {
                        checkOnce = true;
                        // The completed list is created on first use.
                        if (AlienDeviceManager.Instance().completedAlienDeviceList == null) {
                            AlienDeviceManager.Instance().completedAlienDeviceList = new List<GameObject>();
                        }
                        // This guard keeps a device in the list only once if it is engineered
                        // again.
                        if (!AlienDeviceManager.Instance().completedAlienDeviceList.Contains(instance.gameObject)) {
                            AlienDeviceManager.Instance().completedAlienDeviceList.Add(instance.gameObject);
                        }
                        // Success feedback plays only if the completed list is in the required
                        // order; otherwise the out-of-order case is handled when the countdown
                        // ends.
                        if (AlienDeviceManager.Instance().isAlienDeviceCompletedInOrder()) {
                            
                            AchievementManager.Instance().CheckActivateAlienDeviceAchievement();
                            QuestManager.Instance().CheckActivateAlienDeviceQuest();
                            PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_SUCCESSFUL_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);                           
                            instance.anim.Play("Active_anim");
                            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_CONTROL_SWITCH_ACTIVATED, false, false, Const.ONE);
                            AMManager.Instance().ShowPopUpMsg("POPUP_ALIENDEVICE_ENGG_SUCCESS", false);
                        }                        
                    }
                }
            }
            // When the countdown ends, the outcome is applied once, and then the timer is
            // destroyed below.
            if (timer.isTimerCompleted) {
                // The abort and skip buttons are re-enabled for every outcome.
                AMManager.Instance().enableAbortAndSkipTurnButtons(true);
                if (instance.actionType == ActionType.Engineering) {
                    if (success == (int)AMManager.SUCCESS.YES) {
                        // Order is checked again here; a device finished out of sequence is taken
                        // back out of the completed list instead of being activated.
                        if (AlienDeviceManager.Instance().isAlienDeviceCompletedInOrder()) {
                            // Activation keeps the revealed distinction: INACTIVE becomes ACTIVE
                            // and INACTIVE_REVEALED becomes ACTIVE_REVEALED, and other states are
                            // left as they are.
                            if (instance.alienDeviceState == AlienDeviceStateMachine.DEVICE_STATE.INACTIVE) {
                                instance.alienDeviceState = AlienDeviceStateMachine.DEVICE_STATE.ACTIVE;
                            }
                            else if (instance.alienDeviceState == AlienDeviceStateMachine.DEVICE_STATE.INACTIVE_REVEALED) {
                                instance.alienDeviceState = AlienDeviceStateMachine.DEVICE_STATE.ACTIVE_REVEALED;
                            }

                            // The tutorial event fires only when a tutorial manager exists.
                            if (MainDriver.Instance()._tutManager != null) {
                                MainDriver.Instance()._tutManager.FireEvent("ALIENDEVICEACTIVATED");
                            }
                            
                            instance.isEngineeringDone = true;
                            if (instance.transform.Find("orderNumber") != null) {
                                SpriteRenderer renderImage = instance.transform.Find("renderImage").GetComponent<SpriteRenderer>();
                                GameObject renOrderSR = instance.transform.Find("orderNumber").gameObject;
                                renOrderSR.SetActive(true);
                                SpriteRenderer orderSR = renOrderSR.GetComponent<SpriteRenderer>();
                                orderSR.sortingOrder = (renderImage.sortingOrder + 1);
                                Canvas orderCanvas = instance.transform.Find("orderNumber/Canvas").GetComponent<Canvas>();
                                orderCanvas.sortingOrder = (orderSR.sortingOrder + 1);
                                Text orderText = instance.transform.Find("orderNumber/Canvas/orderText").GetComponent<Text>();
                                orderText.text = (instance.alienDeviceOrder).ToString();
                            }                            
                            
                                    

                            // Each in-order activation adds 1 to the device-order objective.
                            AMObjective.Instance().UpdateDeviceAndTransponderObjective(AMObjective.OBJECTIVES.COMPLETEDEVICEORDER, 1);

                            // Activating this device also marks the previous device in the
                            // sequence as science done; when there is no previous device, nothing
                            // is marked.
                            GameObject PreviousGameObj = AlienDeviceManager.Instance().GetPreviousDevice(instance);
                            if (PreviousGameObj != null) {
                                AlienDeviceStateMachine PreviousDeviceInstance = PreviousGameObj.GetComponent<AlienDeviceStateMachine>();
                                PreviousDeviceInstance.isScienceDone = true;
                            }
                            Utility.CreateFlyingText(instance.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_SUCCESS"), Color.green, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(Const.FLOAT_ZERO, Const.FLOAT_POINTFIVE), 0.75f);
                            
                            // When every device is complete, all of them are finalized and the
                            // device-order objective is marked done.
                            if (AlienDeviceManager.Instance().isAllAlienDevicesCompleted()) {
                                AlienDeviceManager.Instance().completeAllAlienDevices();
                                AMObjective.Instance().SetObjectiveIsDone(AMObjective.OBJECTIVES.COMPLETEDEVICEORDER, EnemyStateMachine.RaceType.All, true, AMObjective.RESOURCE_TYPE.NONE);
                            }
                            instance.ChangeState<AlienDeviceStateIdle>();
                            
                        }
                        else {
                            // This undoes the add made mid-countdown, so an out-of-order device
                            // does not count as completed.
                            if (AlienDeviceManager.Instance().completedAlienDeviceList.Contains(instance.gameObject)) {
                                AlienDeviceManager.Instance().completedAlienDeviceList.Remove(instance.gameObject);
                            }
                            instance.isEngineeringDone = false;
                            AMManager.Instance().ShowPopUpMsg("POPUP_ACTIVATION_ORDER_FAILED", true);
                            instance.ChangeState<AlienDeviceStateIdle>();
                        }
                        // The player returns to idle after both engineering-success paths.
                        PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ChangeState<PlayerStateIdle>();                                                                  
                    }
                    else {
                        // A failed engineering roll clears the done flag and shows failure
                        // feedback; the completed list is not touched on this path.
                        instance.isEngineeringDone = false;
                        Utility.CreateFlyingText(instance.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_FAILED"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(Const.FLOAT_ZERO, Const.FLOAT_POINTFIVE), 0.75f);
                        PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_FAILS_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);
                        AMManager.Instance().ShowPopUpMsg("POPUP_ALIENDEVICE_ENGG_FAILURE", true);
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL, false, false, Const.ONE);
                        instance.ChangeState<AlienDeviceStateIdle>();
                        PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ChangeState<PlayerStateIdle>();
                    }
                }
                else if(instance.actionType == ActionType.Science) {
                    if (success == (int)AMManager.SUCCESS.YES) {
                        PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_SUCCESSFUL_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);                        
                        // Science success marks the device, idles the device and the player, and
                        // clears the highlight and camera target that the mid-countdown step set
                        // on the next device.
                        instance.isScienceDone = true;
                        instance.ChangeState<AlienDeviceStateIdle>();
                        Utility.CreateFlyingText(instance.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_SUCCESS"), Color.green, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(Const.FLOAT_ZERO, Const.FLOAT_POINTFIVE), 0.75f);
                        IOManager.Instance().interactibleObjToHighLight = null;
                        CameraFollowPlayer.getInstance().SetInteractableObj(null);
                        PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ChangeState<PlayerStateIdle>();
                    }
                    else {
                        PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_FAILS_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL, false, false, Const.ONE);
                        Utility.CreateFlyingText(instance.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_FAILED"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(Const.FLOAT_ZERO, Const.FLOAT_POINTFIVE), 0.75f);
                        // Science failure sets the device back to its inactive animation and asks
                        // the manager to reset the last activated device.
                        AMManager.Instance().ShowPopUpMsg("POPUP_ALIENDEVICE_SCI_FAILED", true);
                        instance.isScienceDone = false;
                        instance.anim.Play("Inactive_anim");
                        AlienDeviceManager.Instance().resetLastActivatedDevice();
                        PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ChangeState<PlayerStateIdle>();
                        instance.ChangeState<AlienDeviceStateIdle>();
                    }
                }
                // Destroying and nulling the timer makes later Execute calls return at the null
                // check.
                timer.Destroy();
                timer = null;                
            }
        }
    }

    public override void Enter()
    {
        base.Enter();
        // Reset so the mid-countdown step can fire for this interaction.
        checkOnce = false;
        instance = GetMachine<AlienDeviceStateMachine>();
                
        if (instance.actionType == ActionType.Engineering) {
            // The player's engineering skill is checked against the device's action-2 skill
            // points, and that result feeds the random roll.
            int val = AMManager.Instance().skillCheck(instance.playerInterected.engineeringSkills, instance.action2SkillPoints);
            success = AMManager.Instance().checkRandom(val);
            // Engineering uses the success length for both outcomes, so a failure still waits the
            // full count before it resolves.
            timer = new Timer(MAX_TIME_ENGINEERING_SUCCESS, Const.ONE);
            if (success != (int)AMManager.SUCCESS.YES)
            {
                // The failed attempt is recorded on the machine as soon as it is rolled.
                instance.isFailedEngineering = true;
            }
        } else if(instance.actionType == ActionType.Science) {
            // Science uses the action-1 skill points; its countdown is 4 on success and 1 on
            // failure, so a failure resolves sooner.
            int val = AMManager.Instance().skillCheck(instance.playerInterected.scienceSkills, instance.action1SkillPoints);
            success = AMManager.Instance().checkRandom(val);
            if (success == (int)AMManager.SUCCESS.YES)
            {
                timer = new Timer(MAX_TIME_SCIENCE_SUCCESS, Const.ONE);
            }
            else {
                timer = new Timer(MAX_TIME_SCIENCE_FAILUER, Const.ONE);
                instance.isFailedScience = true;
            }
        }

        // Analytics report the outcome at entry, before the countdown finishes.
        if (success == (int)AMManager.SUCCESS.YES)
        {
            AMManager.Instance().TriggerInteractableAnalyticsEvent(instance.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_SUCEESS);
        }
        else {
            AMManager.Instance().TriggerInteractableAnalyticsEvent(instance.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_FAIL);
        }
    }

    public override void Exit()
    {
        base.Exit();
        SoundManager.Instance().HandleVolume(Const.ONE, Const.ZERO);
        checkOnce = false;
        // Clearing the interacting flag and the action type ends the interaction, so the next
        // interaction must set its action again.
        AMManager.Instance().isInteracting = false;
        instance.actionType = ActionType.None;
    }
}
