/*
 * Damaging phase of a floor hazard. While the machine's state is DAMAGE, Execute starts a Timer;
 * when it completes, and no attack is under way, the player and enemy standing on the tile take
 * random damage. A living player is then pushed in lastdirection and plays the hit animation,
 * while a downed or reviving player hands control to the machine's revive wait. The timer is then
 * dropped, so the next Execute starts a new one while the tile stays in DAMAGE, giving repeated
 * hits.
 */
using UnityEngine;
using Framework.StateMachine;
using System;

public class FloorHazardActiveState : State
{
    private FloorHazardStateMachine instance;
    private Timer timer;

    public override void Enter()
    {
        base.Enter();
        instance = this.GetMachine<FloorHazardStateMachine>();
        instance.actionState = ActionState.ACTIVE;
        // A timer left from an earlier visit is discarded so the first hit waits a full new timer.
        if (timer != null)
        {
            timer.Destroy();
            timer = null;
        }

        // On the player's turn any remembered current enemy is cleared.
        if(AMManager.Instance().isplayerChance && EnemyManager.Instance()._currentEnemy != null)
        {
            EnemyManager.Instance()._currentEnemy = null;
        }
    }

    public override void Execute()
    {
        if (timer!=null)
        {
            if (timer.isTimerCompleted)
            {
                // If an attack is running, this tick deals no damage, but the timer is still
                // dropped below.
                if (!FloorHazardManager.Instance().isAttackStarted)
                {
                    if (instance.CheckIfPlayerCanMove() && instance.currentPsm != null)
                    {
                        instance.currentPsm.isDeductingStep = false;
                        if (FloorHazardManager.Instance().checkIfCurrentSelectedPlayer(instance.currentPsm))
                        {
                            // Unity's int Random.Range excludes the maximum: minDamage 5 and
                            // maxDamage 10 give 5 to 9.
                            instance.currentPsm.reduceHealth(UnityEngine.Random.Range(instance.data.minDamage, instance.data.maxDamage));
                        }
                    }
                    if(instance.currentEsm != null)
                    {
                        instance.currentEsm.ReduceHealth(UnityEngine.Random.Range(instance.data.minDamage, instance.data.maxDamage));
                    }

                    // CheckIfPlayerCanMove returns true for a null player, so this branch only
                    // runs with a player that has no health left or is reviving.
                    if (!instance.CheckIfPlayerCanMove())
                    {
                        instance.HandleOnReviveOfficer();
                        instance.currentPsm.isHitByFH = true;
                    }
                    else if (instance.currentPsm != null) {
                        FloorHazardManager.Instance ().MovePlayer (instance.currentPsm, instance.lastdirection);
                        instance.PlayerAnimationFlowOnDamage ();
                    }
                }
                timer.Destroy();
                timer = null;
            }
        }
        else 
        {
            if (instance.state.Equals(HazardState.DAMAGE)) {
                timer = new Timer(1, 2, 0, 0);
            }
        }
    }

    public override void Exit()
    {
        base.Exit();
    }
}
