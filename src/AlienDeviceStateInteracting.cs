/*
 * Runs an alien device's interaction phase: on entry it hides the popup on this device and on
 * every listed device and starts a timer. Once that timer completes, Execute destroys it and moves
 * to the completion state, which rolls the outcome.
 */
using UnityEngine;
using Framework.StateMachine;

public class AlienDeviceStateInteracting : State
{    
    private AlienDeviceStateMachine instance;
    private Timer timer;

    public override void Execute()
    {
        if (timer != null && timer.isTimerCompleted)
        {
            timer.Destroy();
            instance.ChangeState<AlienDeviceStateInteractComplete>();
        }        
    }

    public override void Enter()
    {
        base.Enter();
        instance = GetMachine<AlienDeviceStateMachine>();
        // The timer values come from float constants cast to int, so any fractional part is
        // dropped.
        timer = new Timer((int)Const.FLOAT_FOURSECS, (int)Const.FLOAT_THREE);
        instance.EnableAlienDevicePopUp(false);

        // The loop covers the whole manager list, so no device shows its popup during the
        // interaction.
        for (int i = 0; i < AlienDeviceManager.Instance()._alienDeviceList.Count; i++)
        {
            AlienDeviceStateMachine tmpAlienDevice = AlienDeviceManager.Instance()._alienDeviceList[i].GetComponent<AlienDeviceStateMachine>();
            tmpAlienDevice.EnableAlienDevicePopUp(false);
        }
    }

    public override void Exit()
    {
        base.Exit();
    }
}
