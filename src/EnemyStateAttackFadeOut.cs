/*
 * Closes an enemy attack. Enter unlocks the side buttons unless a player is dying, fades out,
 * resets game speed, stops the camera parent's Animator and destroys the battle effect. Execute
 * waits for the fade and then returns the enemy to idle. Exit restarts music and clears the
 * attack-started flag.
 */
using UnityEngine;
using Framework.StateMachine;

public class EnemyStateAttackFadeOut : State
{
    EnemyStateMachine _instance;

    public override void Enter()
    {
        base.Enter();
        _instance = GetMachine<EnemyStateMachine>();

        if (!PlayerManager.Instance().IsAnyPlayerDying())
        {
            Hud.Instance().go_SideButtonPanel.SetSideButtonsInteractivity(true);
        }

        Fade.Out(PlayerManager.Instance().screenFade, 0.1f);

        Time.timeScale = 1;
        // Relies on EnemyStateAttackFadeIn having created _battleEffectPS; it is deactivated and
        // then destroyed.
        _instance._battleEffectPS.SetActive(false);
        if (Camera.main.transform.parent != null)
            Camera.main.transform.parent.gameObject.GetComponent<Animator>().enabled = false;

        Destroy(_instance._battleEffectPS);
    }

    public override void Execute()
    {
        AMManager.Instance().enableDirectionalArrowObj(false);
        if (Fade.fadeFinished)
        {

            // AMManager's machine returns to idle only while this enemy is active and still has
            // steps left. For example, a maximum of 6 with 6 used gives 0 and skips it.
            if (_instance.IsEnemyActive () && (_instance.GetMaxStepCount () - _instance.GetStepsCount ()) > 0)
                AMManager.Instance().amsm.ChangeState<AMStateIdle>();
            
            Fade.fadeFinished = false;
            _instance.ChangeState<EnemyStateIdle>();

        }
    }

    public override void Exit()
    {
        SoundManager.Instance().PlayRandomAMMusic(false);
        FloorHazardManager.Instance().isAttackStarted = false;
        base.Exit();
    }
}
