/*
 * Drives an enemy's healing meter; healingPoints is mirrored into HealingLoader.fillAmount each
 * frame. Enter sets the rate, the target destHealingPoints and a timer according to which root is
 * shown. With the orange root, points rise until they reach the target, and the enemy then dies
 * and a failure popup appears. With the green root, points drain to zero and the enemy turns into
 * a plain idle enemy. Timer expiry spends 1 step and returns to idle.
 */
using UnityEngine;
using Framework.StateMachine;

public class EnemyStateHeal : State
{
    EnemyStateMachine _instance;
    /// <summary>
    /// Set in Enter to 1 on a science fail and to 6 otherwise; it slows only the orange root's
    /// rise.
    /// </summary>
    int divisor = 1;

    public override void Execute()
    {
        if (_instance.IsEnemyActive())
        {
            if (_instance._healingTimer != null)
            {
                if (_instance._healingTimer.isTimerCompleted == true)
                {
                    // Once the timer completes, the turn costs 1 step and the enemy goes back to
                    // idle.
                    _instance.UpdateStepsCount(1);
                    _instance._healingTimer.Destroy();
                    _instance._healingTimer = null;
                    _instance.ChangeState<EnemyStateIdle>();
                }
            }

            if (_instance._subType == EnemyStateMachine.SubType.InjuredNPC)
            {
                if (_instance.healingRootOrange.activeSelf)
                {
                    if (_instance.healingPoints < _instance.destHealingPoints)
                    {
                        // For example, at rate 0.4 a divisor of 6 rises about 0.067 per second,
                        // while a divisor of 1 fills from 0 to 1 in 2.5 seconds.
                        _instance.HealingLoader.fillAmount = _instance.healingPoints = _instance.healingPoints + Time.deltaTime * (_instance.healingRate / divisor);

                        if (_instance.healingPoints >= 1)
                        {
                            _instance.healingPoints = 1;
                        }
                    }
                    else
                    {
                        _instance.UpdateStepsCount(1);
                        _instance.HealingLoader.fillAmount = _instance.healingPoints = _instance.destHealingPoints;
                        // The guard keeps EnemyStateDie from being entered a second time.
                        if (!_instance.IsCurrentState<EnemyStateDie>())
                        {
                            _instance.ChangeState<EnemyStateDie>();
                        }

                        // Invoke counts 4 seconds of scaled time before checkForActionPoints runs.
                        _instance.Invoke("checkForActionPoints", 4f);

                        AMManager.Instance().ShowPopUpMsg("POPUP_ENEMY_HEAL_FAILURE", true);
                    }
                }
                else if (_instance.healingRootGreen.activeSelf)
                {
                    if (_instance.healingPoints > 0)
                    {
                        // Drains at 0.25 per second, so 0.5 reaches zero in about 2 seconds.
                        _instance.HealingLoader.fillAmount = _instance.healingPoints = _instance.healingPoints - Time.deltaTime * _instance.healingRate;

                        if (_instance.healingPoints <= 0)
                        {
                            _instance.healingPoints = 0;
                        }
                    }
                    else
                    {
                        _instance.UpdateStepsCount(1);
                        _instance.HealingLoader.fillAmount = _instance.healingPoints = _instance.destHealingPoints;
                        // The check above may already have destroyed the timer in the same frame.
                        if (_instance._healingTimer != null)
                        {
                            _instance._healingTimer.Destroy();
                        }
                        _instance._healingTimer = null;
                        // With subtype None, this enemy stops being treated as a healing NPC in
                        // the later subtype checks.
                        _instance._subType = EnemyStateMachine.SubType.None;
                        _instance._enemyAction = EnemyStateMachine.AIAction.Idle;
                        _instance.ChangeState<EnemyStateIdle>();
                        _instance.anim.Play(_instance.ANIM_IDLE);
                        _instance.healingRootGreen.SetActive(false);
                    }
                }
            }
        }
    }

    public override void Enter()
    {
        base.Enter();
        _instance = GetMachine<EnemyStateMachine>();

        _instance.healingRate = 0.4f;

        if (_instance.healingRootOrange.activeInHierarchy)
        {
            if (_instance.bScienceFail)
            {
                // A science fail aims straight for a full meter at the undivided rate.
                _instance.destHealingPoints = 1;
                divisor = 1;
                _instance._healingTimer = new Timer(8, 1);
            }
            else
            {
                // For example, 0.3 gives a target of 0.7, and 0.8 gives 1.2, which is clamped to 1
                // below.
                _instance.destHealingPoints = _instance.healingPoints + _instance.healingRate;
                divisor = 6;
                _instance._healingTimer = new Timer(4, 1);
            }

            if (_instance.destHealingPoints >= 1)
            {
                _instance.destHealingPoints = 1;
            }
        }
        else if (_instance.healingRootGreen.activeSelf)
        {
            _instance.healingRate = 0.25f;
            // For example, 0.2 - 0.25 = -0.05, which is clamped to 0.
            _instance.destHealingPoints = _instance.healingPoints - _instance.healingRate;
            if (_instance.destHealingPoints <= 0)
            {
                _instance.destHealingPoints = 0;
            }
            _instance._healingTimer = new Timer(10, 1);
        }
    }

    public override void Exit()
    {
        base.Exit();
    }
}
