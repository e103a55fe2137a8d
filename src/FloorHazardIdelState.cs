/*
 * Resting state of a floor hazard: on entry it marks the machine's actionState as IDLE, and it
 * does no per-frame work.
 */
using Framework.StateMachine;

public class FloorHazardIdelState : State
{
    private FloorHazardStateMachine instance;

    public override void Enter()
    {
        base.Enter();
        instance = this.GetMachine<FloorHazardStateMachine>();
        instance.actionState = ActionState.IDLE;
    }

    public override void Execute()
    {
       
    }

    public override void Exit()
    {
        base.Exit();
    }
}
