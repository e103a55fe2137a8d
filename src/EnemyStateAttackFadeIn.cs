/*
 * Opens an enemy attack. Enter locks the side buttons, flags that an attack has started, fades the
 * screen in, spawns a battle particle effect beside the enemy, doubles game speed and starts the
 * combat loop sound. Execute waits for the fade to finish and for PlayerManager's attack animation
 * to be running with neither start flag set, then hands over to EnemyStateAttack.
 */
using UnityEngine;
using Framework.StateMachine;

public class EnemyStateAttackFadeIn : State
{
    EnemyStateMachine _instance;

    public override void Enter()
    {
        base.Enter();
        _instance = GetMachine<EnemyStateMachine>();

        Hud.Instance().go_SideButtonPanel.SetSideButtonsInteractivity(false);
        FloorHazardManager.Instance().isAttackStarted = true;
        Fade.In(PlayerManager.Instance().screenFade, 0.1f, 0.6f);

        if (_instance._subType == EnemyStateMachine.SubType.AlliedNPC)
        {
            // Allied NPCs use the plain BattleParticleSystem prefab and the others the _Enemy
            // variant, both placed 2 units to the right. It is kept on the machine so that
            // EnemyStateAttackFadeOut can destroy it.
            _instance._battleEffectPS = Instantiate(Resources.Load("Prefabs/AwayMission/BattleParticleSystem")) as GameObject;
            _instance._battleEffectPS.transform.position = new Vector3(_instance.transform.position.x + 2, _instance.transform.position.y, _instance.transform.position.z);
        }
        else
        {
            _instance._battleEffectPS = Instantiate(Resources.Load("Prefabs/AwayMission/BattleParticleSystem_Enemy")) as GameObject;
            _instance._battleEffectPS.transform.position = new Vector3(_instance.transform.position.x + 2, _instance.transform.position.y, _instance.transform.position.z);
        }

        // Doubled speed lasts until EnemyStateAttack's player hit or EnemyStateAttackFadeOut sets
        // it back to 1.
        Time.timeScale = 2;

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_AM_COMBAT_BEGIN, true, false, 1f, false);
    }

    public override void Execute()
    {
        AMManager.Instance().enableDirectionalArrowObj(false);
        if (Fade.fadeFinished && PlayerManager.Instance().isAttackAnimRunning() && PlayerManager.Instance().bPAnimStart == false &&
            PlayerManager.Instance().bEAnimStart == false)
        {
            // Fade.fadeFinished is a static flag; clearing it here means EnemyStateAttackFadeOut
            // waits for its own fade to set it again.
            Fade.fadeFinished = false;
            _instance.ChangeState<EnemyStateAttack>();
        }
    }

    public override void Exit()
    {
        base.Exit();
    }
}
