/*
 * Resolves a reveal attempt on a timer. Enter computes the result once and starts the machine's
 * timer. Execute acts at fixed remaining times, revealing all transponders on success; at
 * completion it handles failure before returning the machine to idle.
 */
using UnityEngine;
using Framework.StateMachine;

public class AlienTransponderStateRevealed : State
{
    AlienTransponderStateMachine instance;
    int result;

    public override void Enter()
    {
        base.Enter();
        instance = GetMachine<AlienTransponderStateMachine>();
        // A result of 1 triggers the reveal at remaining time 3 and a result of 0 triggers the
        // failure branch; any other value triggers neither.
        result = IOManager.Instance().calculateResult(instance, instance.playerInterected, 3);
        instance.timer = new Timer(5, 11, Const.ZERO, Const.ZERO);
    }

    public override void Execute()
    {
        if (instance.timer != null)
        {
            // The player returns to idle at remaining time 1 for either result, before the timer
            // completes.
            if (instance.timer.getRemainingTime() == 1)
            {
                PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().ChangeState<PlayerStateIdle>();
            }

            if (instance.timer.getRemainingTime() == 3 && result == 1)
            {
                AMManager.Instance().ShowPopUpMsg("POPUP_TRANSPONDER_STATE_REVEALED", false);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_AWAYMISSION_SUCCESS, false, false, 1f, false);
                AlienTransponderManager.Instance().revealAllTransponders();

                AMObjective.Instance().SetObjectiveIsDone(AMObjective.OBJECTIVES.REVEALALLTRANSPONDERS, EnemyStateMachine.RaceType.All, true, AMObjective.RESOURCE_TYPE.NONE);
            }

            if (instance.timer.isTimerCompleted)
            {
                instance.timer.Destroy();
                instance.timer = null;
                // Failure clears isScienceDone and turns every enemy in the manager's list
                // hostile, not only those near this transponder.
                if (result == 0)
                {
                    instance.isScienceDone = false;
                    AMManager.Instance().ShowPopUpMsg("POPUP_TRANSPONDER_REVEAL_FAILURE", true);
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL, false, false, 1f, false);

                    // alien trans are now 'hostile'
                    for (int i = Const.ZERO; i < EnemyManager.Instance()._enemyList.Count; i++)
                    {
                        EnemyStateMachine aESM = EnemyManager.Instance()._enemyList[i].GetComponent<EnemyStateMachine>();
                        aESM._subType = EnemyStateMachine.SubType.Hostile;
                    }
                }

                instance.ChangeState<AlienTransponderStateIdle>();
            }
        }
    }

    public override void Exit()
    {
        base.Exit();
        AMManager.Instance().isInteracting = false;
        instance.actionType = ActionType.None;
    }

}
