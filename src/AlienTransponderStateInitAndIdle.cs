/*
 * Sets up an alien transponder when its machine starts, then leaves it waiting.
 * AlienTransponderStateInit.Enter builds the range trigger, the bulb and an empty list of in-range
 * enemies, and it restores saved progress from the session data. Its first Execute moves straight
 * to AlienTransponderStateIdle, whose Enter turns the abort and skip-turn buttons back on.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework.StateMachine;

public class AlienTransponderStateInit : State
{
    private AlienTransponderStateMachine instance;
    
    public override void Enter()
    {
        base.Enter();
        instance = GetMachine<AlienTransponderStateMachine>();

        // Only the first range object is stored and tagged alienTransponder, and
        // TriggerAlienTransponder is attached to it; the second call's result is not kept.
        GameObject tileRangeObj = AMManager.Instance().addTileRange(instance.gameObject, 1, string.Empty, 0.0f, 0.0f);
        instance.setTileRangeGO(tileRangeObj);
        instance.getTileRangeGO().tag = "alienTransponder";

        AMManager.Instance().addTileRange(instance.gameObject, 0, "alienTransponderSR", 0.0f, 0.0f);
        instance.getTileRangeGO().AddComponent<TriggerAlienTransponder>();

        // The bulb is created hidden, and the SetActive(false) after it repeats that.
        instance.addPopupActionButton(instance.gameObject);
        instance.getPopupActionObject().SetActive(false);

        instance.inRangeESMList = new List<EnemyStateMachine>();

        SessionAMAlienTransporterData alnTransponderSession = null;

        // Session entries are looked up by position, so the transponder's ID must be a valid index
        // whenever the list is non-empty; the entry is applied only if its stored index also
        // equals the ID.
        if ((SessionAwayMissionData.getSessionAwayMissionData().sessionAlienTransponderList != null) && SessionAwayMissionData.getSessionAwayMissionData().sessionAlienTransponderList.Count > 0)
        {
            alnTransponderSession = SessionAwayMissionData.getSessionAwayMissionData().sessionAlienTransponderList[instance.ID];
        }

        if(alnTransponderSession!=null)
        Utility.DebugLog("INDEX :" + alnTransponderSession.index + " ID : " + instance.ID);

        if (alnTransponderSession != null &&  alnTransponderSession.index == instance.ID)
        {
            instance.isEngineeringDone = alnTransponderSession.isEngineeringDone;
            instance.isScienceDone = alnTransponderSession.isScienceDone;
            instance.IsInteractedWithPlayer = alnTransponderSession.isInteractedWithPlayer;
            instance.alienTransponderOrder = alnTransponderSession.alienTransponderOrder;
            instance.isActive = alnTransponderSession.isActive;


            // A transponder saved as active starts its active animation at once.
            if(instance.isActive)
            {
                instance.anim.Play("Active_anim");
            }
        }

    }

    public override void Execute()
    {
        instance.ChangeState<AlienTransponderStateIdle>();
    }

    public override void Exit()
    {
        base.Exit();
    }

}

public class AlienTransponderStateIdle : State
{
    public int instanceID;
    private AlienTransponderStateMachine instance;

    public override void Execute()
    {
    }

    public override void Enter()
    {
        base.Enter();
        instance = GetMachine<AlienTransponderStateMachine>();
        AMManager.Instance().enableAbortAndSkipTurnButtons(true);
    }

    public override void Exit()
    {
        base.Exit();
    }
}
