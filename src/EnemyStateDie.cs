/*
 * Tears down an enemy when it dies. Enter always updates achievements and quests, hides its tile
 * animator and selection circle, and drops it from AMManager's combat list. The main teardown runs
 * only while the enemy is still flagged alive and clears that flag itself. It frees the tile,
 * plays a death animation, disables colliders and the health bar, resets all combat, unlinks the
 * enemy from every player and ally list and plays a death sound.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework.StateMachine;
using System;

public class EnemyStateDie : State
{
    EnemyStateMachine _instance;
    AMManager _ammanager;

    public override void Execute()
    {
    }

    public override void Enter()
    {
        base.Enter();
        _ammanager = AMManager.Instance();

        AchievementManager.Instance().CheckDefeatEnemyAchievement();
        QuestManager.Instance().CheckDefeatEnemyQuest();
        _instance = GetMachine<EnemyStateMachine>();

        if (_instance.tilesAnimator != null)
        {
            _instance.tilesAnimator.gameObject.SetActive(false);
        }

        _instance.changeSelectionCircle(false);

        if (_ammanager._combatCharsList.Contains(_instance.gameObject))
        {
            _ammanager.RemovePlayerFromList(_instance.gameObject);
        }

        if (_instance.IsEnemyAlive())
        {
            // Makes the tile walkable and rebuilds the node connections so that pathfinding can
            // route through it again.
            _instance.enemyCurrentTile.tag = Const.WALKABLE;
            _ammanager.setNodeConnection();

            // Injured NPCs play the injured death, hide the orange healing root and are disabled 1
            // second later. Hostile enemies play ANIM_DIE only when the player-side attack target
            // is itself an enemy, and other cases get no death clip here.
            if (_instance._subType == EnemyStateMachine.SubType.InjuredNPC)
            {
                _instance.anim.Play(_instance.ANIM_INJURED_DIE);
                _instance.healingRootOrange.SetActive(false);
                _instance.Invoke("DisableEnemyAfterDeath", 1f);
            }
            else if (_instance._subType == EnemyStateMachine.SubType.Hostile && PlayerManager.Instance()._attackAnimPlayerGO != null)
            {
                if (PlayerManager.Instance()._attackAnimPlayerGO.GetComponent<EnemyStateMachine>() != null)
                {
                    _instance.anim.Play(_instance.ANIM_DIE);
                }
            }

            _instance.SetEnemyAliveStatus(false);
            _instance.SetEnemySectableStatus(false);

            _instance.transform.Find("Collision").GetComponent<CircleCollider2D>().enabled = false;
            _instance._healthBar.gameObject.SetActive(false);

            _instance.transform.Find("healthbarbg").gameObject.SetActive(false);

            _instance.transform.GetComponent<BoxCollider2D>().enabled = false;

            _ammanager.amsm.resetAllCombat(true);


            // An in-range player in combat is unlinked only if this enemy was its last combat
            // enemy (count of 1 or less).
            for (int i = 0; i < _instance.inRangePlayers.Count; i++)
            {
                PlayerStateMachine psm = _instance.inRangePlayers[i];

                if (psm.bIsInCombat)
                {
                    if (psm.combatEnemies.Count <= 1)
                    {
                        ResetPlayer(psm);
                        psm.combatEnemies.Remove(_instance);
                    }
                }
            }

            // Every active player is reset and unlinked regardless of combat count, and every
            // player drops this enemy from its allied-NPC range list.
            for (int i = 0; i < PlayerManager.Instance()._playerList.Count; i++)
            {
                PlayerStateMachine psm = PlayerManager.Instance()._playerList[i].GetComponent<PlayerStateMachine>();
                if (psm.IsPlayerActive())
                {
                    ResetPlayer(psm);
                    psm.combatEnemies.Remove(_instance);
                }

                if (psm.inRangeAlliedNPC.Contains(_instance))
                    psm.inRangeAlliedNPC.Remove(_instance);
            }

            // Allies forget this enemy, and any ally left with no allies in range is removed from
            // AMManager's combat list.
            for (int i = 0; i < _instance.inRangeAlliedEnemies.Count; i++)
            {
                EnemyStateMachine esm = _instance.inRangeAlliedEnemies[i];
                if (esm.inRangeAlliedEnemies.Contains(_instance))
                {
                    esm.inRangeAlliedEnemies.Remove(_instance);
                }

                if (esm.inRangeAlliedEnemies.Count <= 0)
                {
                    esm.inRangeAlliedEnemies.Clear();
                }

                if (esm.inRangeAlliedEnemies.Count <= 0)
                {
                    _ammanager.RemovePlayerFromList(esm.gameObject);
                }

            }

            // Cleared only after the loops above have finished iterating these lists.
            _instance.attackedPlayers.Clear();
            _instance.inRangePlayers.Clear();
            _instance.inRangeAlliedEnemies.Clear();

            if (_instance._enemyRaceType == EnemyStateMachine.RaceType.Lifeform)
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_DEATH_PLANT, false, false, 1f, false);
            }
            else
            {
                // Range with ints excludes the upper bound, so 0, 1 and 2 pick one of the three
                // death sounds with equal chance.
                int random = UnityEngine.Random.Range(0, 3);

                if (random == 0)
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ENEMY_DEAD1, false, false, 1f, false);
                }
                else if (random == 1)
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ENEMY_DEAD2, false, false, 1f, false);
                }
                else
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ENEMY_DEAD3, false, false, 1f, false);
                }
            }
        }
    }

    public override void Exit()
    {
        base.Exit();
    }

    /// <summary>
    /// Hides the player's health bar and removes this enemy from its inRangeEnemies. It turns off
    /// this enemy's base tile animator only when the enemy was in that list.
    /// </summary>
    void ResetPlayer(PlayerStateMachine psm)
    {
        psm.EnableHealthBar(false);

        if (psm.inRangeEnemies.Contains(_instance))
        {
            _instance.EnableBaseTileAnimator(false);
            psm.inRangeEnemies.Remove(_instance);
        }

        if (psm.inRangeEnemies.Count <= 0)
            psm.inRangeEnemies.Clear();
    }
}
