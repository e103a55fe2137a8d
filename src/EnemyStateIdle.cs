/*
 * Idle state for enemies. Enter plays the idle clip that fits the subtype and race, then blocks
 * the enemy's tile for pathfinding; Exit frees it again while the enemy moves or acts. Execute
 * asks HasActionPoints every frame, unless the enemy is inactive, an attack delay or attack
 * animation is running, or a player revive is in progress.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework.StateMachine;

public class EnemyStateIdle : State
{
    EnemyStateMachine _instance;
    List<GameObject> Layer1Objs;

    public override void Execute()
    {
        if (_instance.IsEnemyActive() && !_instance.delayForAttack && !PlayerManager.Instance().isAttackAnimRunning() && !AMManager.Instance().isPlayerRevive)
        {
            _instance.HasActionPoints();
        }
    }

    public override void Enter()
    {
        base.Enter();
        _instance = GetMachine<EnemyStateMachine>();

        if (_instance._subType == EnemyStateMachine.SubType.InjuredNPC)
        {
            _instance.anim.Play(_instance.ANIM_INJURED);
        }
        else if (_instance.IsEnemyActive())
        {
            if (_instance._enemyRaceType == EnemyStateMachine.RaceType.Lifeform)
            {
                _instance.anim.Play("idle");
            }
            else
            {
                _instance.anim.Play(_instance.ANIM_IDLE);
            }
        }


        if (_instance.enemySelection != null && _instance.enemySelection.activeSelf)
        {
        }

        // The tile stays non-walkable only while idle, and node connections must be rebuilt after
        // every tag change to take effect.
        _instance.enemyCurrentTile.tag = Const.NONWALKABLE;
        AMManager.Instance().setNodeConnection();
    }

    public override void Exit()
    {
        base.Exit();
        _instance.enemyCurrentTile.tag = Const.WALKABLE;
        AMManager.Instance().setNodeConnection();
    }

    /// <summary>
    /// Sets the alpha of every layer-1 object in range of the tile to
    /// Const.COLOR_VALUE_TRANSPARENT. Each object needs a SpriteRenderer, and because Color is a
    /// struct the edited copy has to be assigned back.
    /// </summary>
    public void Reveal(GameObject curentTile, int range)
    {
        List<GameObject> Layer1Objs = AMManager.Instance().GetLayer1GameObject(curentTile, range);

        for (int i = 0; i < Layer1Objs.Count; i++)
        {
            Color color = Layer1Objs[i].GetComponent<SpriteRenderer>().color;
            color.a = Const.COLOR_VALUE_TRANSPARENT;
            Layer1Objs[i].GetComponent<SpriteRenderer>().color = color;
        }
    }
}
