/*
 * Another state with no behaviour: Enter only caches the owning EnemyStateMachine, and Execute is
 * empty.
 */
using UnityEngine;
using Framework.StateMachine;

public class EnemyStateBeamOut : State
{
    EnemyStateMachine _instance;

    public override void Execute()
    {
    }

    public override void Enter()
    {
        base.Enter();
        _instance = GetMachine<EnemyStateMachine>();
    }

    public override void Exit()
    {
        base.Exit();
    }
}
