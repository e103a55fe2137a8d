/*
 * Idle device state: it does nothing per update and only passes enter and exit to the base.
 */
using UnityEngine;
using Framework.StateMachine;

public class AlienDeviceStateIdle : State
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
