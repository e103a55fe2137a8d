/*
 * Waits through a short timer before resolving a transponder interaction. Enter stores a new timer
 * on the machine, and each Execute hides the transponder popup while that timer runs. On
 * completion it destroys and nulls the timer before switching to InteractComplete, whose Enter
 * creates its own.
 */
using UnityEngine;
using Framework.StateMachine;
using UnityEngine.UI;

public class AlienTransponderStateInteracting : State
{
    AlienTransponderStateMachine instance;
    bool changePlayerstate = false;

    public override void Execute()
    {
        if (instance.timer != null)
        {
            instance.EnableAlienTransponderPopUp(false);
            if (instance.timer.isTimerCompleted)
            {
                instance.timer.Destroy();
                instance.timer = null;
                instance.ChangeState<AlienTransponderStateInteractComplete>();
            }
        }
    }

    public override void Enter()
    {
        base.Enter();
        changePlayerstate = false;
        instance = GetMachine<AlienTransponderStateMachine>();
        instance.timer = new Timer(2, 3, Const.ZERO, Const.ZERO);
    }

    public override void Exit()
    {
        base.Exit();
        changePlayerstate = false;

    }

}
