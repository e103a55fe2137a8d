/*
 * Empty cloaked state; Enter and Exit only run the base State behaviour.
 */
using UnityEngine;
using Framework.StateMachine;

public class CloakedStateActive : State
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
