using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Normal away-mission play: officers move, interact and end their turns, enemies take theirs.
/// Entering it leaves attack mode: the attack colours go back to normal and, on an officer's turn,
/// the direction buttons work again.
/// </summary>
public class AMStateIdle : State
{
	private AMStateMachine _instance;

	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<AMStateMachine>();

		AMManager am = AMManager.Instance();
		am.AttackModeColorChange(am.colorBlue);
		if (_instance.IsOfficersTurn())
		{
			am.SetDirectionalButtonInteractivity(true);
		}
	}

	public override void Execute()
	{
	}

	public override void Exit()
	{
		base.Exit();
	}
}
