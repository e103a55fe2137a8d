/// <summary>
/// Resting outcrop state whose ticks do nothing beyond the base Enter and Exit.
/// </summary>
public class DilithiumOutcropStateIdle : Framework.StateMachine.State
{
	public override void Execute()
	{
	}

	public override void Enter()
	{
		base.Enter();
	}

	public override void Exit()
	{
		base.Exit();
	}
}
