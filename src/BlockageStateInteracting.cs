/*
 * Waiting state between starting a blockage action and its outcome. Enter hides the blockage popup
 * and starts a Timer(1, 3). Once that timer completes, Execute destroys it and switches to
 * BlockageStateInteractComplete, where the success roll is made.
 */
using Framework.StateMachine;
using UnityEngine;

public class BlockageStateInteracting : State
{
    private BlockageStateMachine instance;
    private Timer timer;
    public BlockageStateInteracting() { }

    public override void Execute()
    {
        if (timer != null)
        {
            // Completion is polled every Execute, and the timer is nulled first so the switch
            // happens once.
            if (timer.isTimerCompleted)
            {
                timer.Destroy();
                timer = null;
                calculateResult();
                instance.ChangeState<BlockageStateInteractComplete>();
            }
        }
    }

    public void calculateResult()
    {
    }

    public override void Enter()
    {
        base.Enter();

        instance = GetMachine<BlockageStateMachine>();
        instance.EnableBlockagePopUp(false);
        timer = new Timer(1, 3);
    }

    public override void Exit()
    {
        base.Exit();
    }
}
