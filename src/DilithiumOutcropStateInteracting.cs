/// <summary>
/// Waiting phase of an interaction: Enter starts a fresh timer, each tick hides the outcrop popup,
/// and when the timer completes it is destroyed and the machine moves to the completion state.
/// </summary>
public class DilithiumOutcropStateInteracting : Framework.StateMachine.State
{
	public override void Execute()
	{
		DilithiumOutcropStateMachine dilithiumOutcropStateMachine = this.GetMachine<DilithiumOutcropStateMachine>();
		dilithiumOutcropStateMachine.EnableDilithiumOutcropPopUp(false);
		if (this.timer != null && this.timer.isTimerCompleted)
		{
			this.timer.Destroy();
			dilithiumOutcropStateMachine.ChangeState<DilithiumOutcropStateInteractComplete>();
		}
	}

	public override void Enter()
	{
		base.Enter();
		DilithiumOutcropStateMachine dilithiumOutcropStateMachine = this.GetMachine<DilithiumOutcropStateMachine>();
		// The timer is created again on every entry, so each interaction waits the full timer.
		this.timer = new Timer(4, 3, 0, 0);
	}

	public override void Exit()
	{
		base.Exit();
		DilithiumOutcropStateMachine dilithiumOutcropStateMachine = this.GetMachine<DilithiumOutcropStateMachine>();
	}

	private Timer timer;
}
