/*
 * Runs one enemy shot and its follow-ups. Enter picks the target object from PlayerManager, and
 * CreateBullet plays the shoot animation and the projectile and stores the target's state machine
 * in psm, allyESM or esm. Execute waits for the machine's bBulletReachedDestination flag, applies
 * the damage and charges 2 steps. It then starts one of two timers: the reattack timer re-runs
 * Enter for another shot, and the combat-complete timer ends the attack animation and moves to
 * EnemyStateAttackFadeOut.
 */
using UnityEngine;
using Framework.StateMachine;

public class EnemyStateAttack : State
{
    /// <summary>
    /// Owning machine, fetched in Enter; Execute and CreateBullet depend on Enter having run first.
    /// </summary>
    EnemyStateMachine _instance;

    /// <summary>
    /// Both timers are null while nothing is pending; Execute creates them as new Timer(2, 1) and
    /// destroys and nulls them once they complete.
    /// </summary>
    Timer timeToCompleteCombat;
    Timer timeToStartReattack;

    /// <summary>
    /// Target chosen in Enter; CreateBullet reads its state machine and Execute places the damage
    /// text over it.
    /// </summary>
    GameObject attackedPlayerGO;
    /// <summary>
    /// Of psm, esm and allyESM, each CreateBullet call sets at most one: esm when the attacker is
    /// an AlliedNPC, psm when the target has a PlayerStateMachine, and allyESM otherwise.
    /// </summary>
    PlayerStateMachine psm = null;
    EnemyStateMachine esm;
    EnemyStateMachine allyESM = null;

    public override void Enter()
    {
        base.Enter();
        _instance = GetMachine<EnemyStateMachine>();

        // Cleared on every Enter, including reattacks, so a target from an earlier shot cannot
        // pick Execute's damage branch.
        allyESM = null;
        psm = null;
        if (_instance.IsEnemyActive ())
        {
            // Allied NPCs shoot at PlayerManager's enemy-side attack target; every other subtype
            // shoots at the player-side one.
            if (_instance._subType == EnemyStateMachine.SubType.AlliedNPC)
            {
                attackedPlayerGO = PlayerManager.Instance()._attackAnimEnemyGO;
            }
            else
            {
                attackedPlayerGO = PlayerManager.Instance()._attackAnimPlayerGO;
            }

            if (attackedPlayerGO == null)
            {
                // With no target, a hostile enemy switches to the Move action and hands control
                // back to EnemyManager, and the return skips the tutorial event. Other subtypes
                // drop back to EnemyStateIdle instead.
                if (_instance._subType == EnemyStateMachine.SubType.Hostile)
                {
                    _instance.SetEnemyAction(EnemyStateMachine.AIAction.Move);
					EnemyManager.Instance().EnemyActionState();
                    return;
                }
                else
                {
                    _instance.ChangeState<EnemyStateIdle>();
                    _instance.UpdateStepsCount(_instance.GetMaxStepCount());
                }

            }
            else
                CreateBullet();

            // Fires on every Enter while the away-mission tutorial is incomplete, so a reattack
            // fires it again.
            if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
            {
                STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION2_TUT_11);
            }
        }
    }

    public override void Execute()
    {
        if (timeToCompleteCombat != null)
        {
            // Ends the attack animation in PlayerManager before the fade-out state begins.
            if (timeToCompleteCombat.isTimerCompleted == true)
            {
                timeToCompleteCombat.Destroy();
                timeToCompleteCombat = null;
                PlayerManager.Instance().EndAttackAnim(false);
                _instance.ChangeState<EnemyStateAttackFadeOut>();
            }
        }
        if (timeToStartReattack != null)
        {
            if (timeToStartReattack.isTimerCompleted == true)
            {
                timeToStartReattack.Destroy();
                timeToStartReattack = null;

                // Re-running Enter retargets and fires another shot without leaving this state.
                Enter();
            }
        }

        if (_instance.bBulletReachedDestination)
        {
            // Cleared at once so that each landing applies damage only one time.
            _instance.bBulletReachedDestination = false;
            // Each shot costs 2 steps, which matches the "at least 2 steps left" test that allows
            // another shot.
            _instance.UpdateStepsCount(2);

            // Damage is phaserPoints plus the value calculatePercentOnDamage returns for it,
            // truncated to int. For example, 10 points and a returned 2.5 give 12.
            int random = _instance.phaserPoints + (int)AMManager.Instance().calculatePercentOnDamage(_instance.phaserPoints);
            // Shows text such as "-12" and the localized health label in red, half a unit above
            // the target.
            Utility.CreateFlyingText(attackedPlayerGO.transform, "-" + random + " " +
                LocalizationManager.Instance.GetText("HEALTH_POINTS"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP),
                new Vector3(0, 0.5f, 0), 0.75f);

            // An allied NPC damages its enemy target and fires again only if that target still has
            // health, is alive and at least 2 steps remain. For example, with a maximum of 6 and 4
            // steps used, 6 - 4 = 2 and it reattacks; with 5 used it finishes.
            if (_instance._subType == EnemyStateMachine.SubType.AlliedNPC)
            {
                esm.ReduceHealth(random);

                if ((esm.GetHealth() > 0) && esm.IsEnemyAlive() &&
                    (_instance.GetMaxStepCount() - _instance.GetStepsCount() >= 2))
                {
                    timeToStartReattack = new Timer(2, 1);
                }
                else
                {
                    timeToCompleteCombat = new Timer(2, 1);
                }
            }
            else
            {
                // During the incomplete tutorial, a player target loses only 1 health point
                // instead of the computed damage.
                if (psm != null && !MainDriver.Instance().IsAwayMissionTutorialCompleted())
                {
                    _instance._battleEffectPS.GetComponent<ParticleSystem>().playbackSpeed = 1f;
                    psm.reduceHealth(1);
                }
                else if (allyESM != null)
                {
                    // An allied-NPC target takes the full damage; at zero health it is marked as
                    // killed by an enemy and a combat-fail analytic is sent.
                    allyESM.ReduceHealth(random);
                    if (allyESM.GetHealth() <= 0)
                    {
                        allyESM._isKilledBy = EnemyStateMachine.KILLEDBY.Enemy;
                        //MissionAnalytic
                        AMManager.Instance().TriggerMissionAnalyticEvent(STAnalytics.EVENT_NAME.MISSION_COMBAT_FAIL, _instance._subType);
                    }
                }
                else
                {
                    // Restores normal particle and game speed (EnemyStateAttackFadeIn set
                    // timeScale to 2) before damaging the player.
                    _instance._battleEffectPS.GetComponent<ParticleSystem>().playbackSpeed = 1f;
                    Time.timeScale = 1;
                    psm.reduceHealth(random);

                    if (psm.GetHealthPoints() <= 0)
                    {
                        //MissionAnalytic
                        AMManager.Instance().TriggerMissionAnalyticEvent(STAnalytics.EVENT_NAME.MISSION_COMBAT_FAIL, _instance._subType);
                    }
                }


                // The same reattack rule is applied to whichever target was hit: it needs health,
                // life and at least 2 remaining steps.
                if (allyESM != null)
                {
                    if (allyESM.GetHealth() > 0 && allyESM.IsEnemyAlive() &&
                        (_instance.GetMaxStepCount() - _instance.GetStepsCount() >= 2))
                    {
                        timeToStartReattack = new Timer(2, 1);
                    }
                    else
                    {
                        timeToCompleteCombat = new Timer(2, 1);
                    }
                }
                else
                {
                    if ((psm.GetHealthPoints() > 0) && psm.IsPlayerAlive() &&
                        (_instance.GetMaxStepCount() - _instance.GetStepsCount() >= 2))
                    {
                        timeToStartReattack = new Timer(2, 1);
                    }
                    else
                    {
                        timeToCompleteCombat = new Timer(2, 1);
                    }
                }
            }
        }
    }

    public override void Exit()
    {
        base.Exit();
    }

    /// <summary>
    /// Plays the shoot clip ("shoot" for Lifeform, ANIM_STAND_SHOOT otherwise) and resolves the
    /// target's state machine. It then asks EnemyManager to play the projectile from the enemy's
    /// position.
    /// </summary>
    void CreateBullet()
    {
        if (_instance._enemyRaceType == EnemyStateMachine.RaceType.Lifeform)
        {
            _instance.anim.Play("shoot");
        }
        else
        {
            _instance.anim.Play(_instance.ANIM_STAND_SHOOT);
        }

        if (_instance._subType == EnemyStateMachine.SubType.AlliedNPC)
        {
            esm = attackedPlayerGO.GetComponent<EnemyStateMachine>();
        }
        else if (attackedPlayerGO.GetComponent<PlayerStateMachine>() != null)
        {
            psm = attackedPlayerGO.GetComponent<PlayerStateMachine>();
        }
        else
        {
            allyESM = attackedPlayerGO.GetComponent<EnemyStateMachine>();
        }

        // Lifeform enemies get "AlienPlantprojectile" and the others "BulletAnimation"; both sides
        // of the race-type conditional give the enemy's own race.
        EnemyManager.Instance().playAnimation((_instance._enemyRaceType == EnemyStateMachine.RaceType.Lifeform ? "AlienPlantprojectile" : "BulletAnimation"), (_instance._enemyRaceType == EnemyStateMachine.RaceType.Lifeform ? EnemyStateMachine.RaceType.Lifeform: _instance._enemyRaceType), _instance._subType, _instance.transform.position);
    }
}
