using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Attack mode. On an officer's turn (HUDUI attack button) the officer cannot walk, the enemies
/// that can be shot show their target icon and a tap on one of them starts the attack
/// (PlayerManager.Update); pressing the button again goes back to idle. During an enemy's attack
/// (EnemyManager) the mode only keeps the range triggers still. The attack states return to
/// AMStateIdle when the attack has faded out.
/// </summary>
public class AMStateAttack : State
{
	private AMStateMachine _instance;

	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<AMStateMachine>();

		AMManager am = AMManager.Instance();
		am.AttackModeColorChange(am.colorRed);
		if (_instance.IsOfficersTurn() && PlayerManager.Instance().currentPlayerGO != null)
		{
			am.enableDirectionalArrowObj(false);
			am.SetDirectionalButtonInteractivity(false);

			PlayerStateMachine psm = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
			for (int i = 0; i < psm.inRangeEnemies.Count; i++)
			{
				EnemyStateMachine esm = psm.inRangeEnemies[i];
				if (esm.IsEnemyAlive() && esm._subType != EnemyStateMachine.SubType.AlliedNPC && esm._subType != EnemyStateMachine.SubType.Nutralized)
				{
					esm.enableTargetIcon(true);
				}
			}
		}
	}

	public override void Execute()
	{
	}

	public override void Exit()
	{
		base.Exit();

		AMManager am = AMManager.Instance();
		if (_instance.IsOfficersTurn() && PlayerManager.Instance().currentPlayerGO != null)
		{
			PlayerStateMachine psm = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
			for (int i = 0; i < psm.inRangeEnemies.Count; i++)
			{
				EnemyStateMachine esm = psm.inRangeEnemies[i];
				if (esm.IsEnemyAlive())
				{
					esm.transform.Find("targetIcon").gameObject.SetActive(false);
				}
			}
		}
	}
}
