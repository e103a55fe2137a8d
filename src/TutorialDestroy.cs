/*
 * Entering this state brings the tutorial UI back: it enables the UI panels with the "o2"
 * argument, shows all buttons and clears the HUD's tutorial-button flag.
 */
using UnityEngine;
using Framework.StateMachine;

public class TutorialDestroy : State
{
    private TutorialStateMachine instance;

    public override void Enter()
    {
        instance = GetMachine<TutorialStateMachine>();

        base.Enter();

        instance.EnableDisableUIPanels(true, "o2");

        instance.ShowAllButton(true);

        Hud.Instance().isTutorialBtn = false;
    }

    public override void Execute ()
    {
    }

    public override void Exit()
    {
        base.Exit();
    }
}
