/*
 * Waits on a timer while the cloaked object is being interacted with, hiding its action popup on
 * each frame, then switches to CloakedStateInteractComplete.
 */
using Framework.StateMachine;
using UnityEngine;

public class CloakedStateInteracting : State
{
    Timer timer;

    public override void Execute()
    {
        CloakedStateMachine instance = GetMachine<CloakedStateMachine>();
        instance.EnableCloakedPopUp(false);

        if (timer != null && timer.isTimerCompleted)
        {
            timer.Destroy();
            instance.ChangeState<CloakedStateInteractComplete>();
        }
    }

    public override void Enter()
    {
        base.Enter();
        timer = new Timer(3, 3, 0, 0);
    }

    public override void Exit()
    {
        base.Exit();
    }
}
