/*
 * Resting state of a blockage: entering it turns the abort and skip-turn buttons back on, and its
 * Execute does nothing.
 */
using Framework.StateMachine;
using UnityEngine;

public class BlockageStateIdle : State
{
    public BlockageStateIdle() { }

    public override void Execute() { }

    public override void Enter()
    {
        base.Enter();
        AMManager.Instance().enableAbortAndSkipTurnButtons(true);
    }

    public override void Exit()
    {
        base.Exit();
    }
}
