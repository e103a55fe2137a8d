/*
 * Set-up state for a blockage. Enter builds the tile-range trigger and a hidden action popup,
 * starts the idle animation and restores combat and engineering progress from the away-mission
 * session data. The first Execute then moves the machine on to BlockageStateIdle.
 */
using UnityEngine;
using System.Linq;
using Framework.StateMachine;

public class BlockageStateInit : State
{
    BlockageStateMachine instance;

    public BlockageStateInit() { }

    public override void Enter()
    {
        base.Enter();

        instance = GetMachine<BlockageStateMachine>();
        // The range-2 tile range is the one kept on the machine, tagged "blockage" and given
        // TriggerBlockage. The range-0 "blockageSR" range added next keeps no reference.
        GameObject tileRange = AMManager.Instance().addTileRange(instance.gameObject, 2, string.Empty, 0.0f, 0.0f);
        instance.setTileRangeGO(tileRange);
        instance.getTileRangeGO().tag = "blockage";
        AMManager.Instance().addTileRange(instance.gameObject, 0, "blockageSR", 0.0f, 0.0f);
        instance.getTileRangeGO().AddComponent<TriggerBlockage>();
        instance.addPopupActionButton(instance.gameObject); // for creating canvas on action object
        instance.getPopupActionObject().SetActive(false);

        instance.anim.Play("Idle");

        // Getting the interacted blockage from session
        SessionAMBlockageData sessionBlockage = null;
        // The session list is read at position instance.ID only when it exists and is non-empty.
        // The entry is used only if its own index equals the ID.
        if ((SessionAwayMissionData.getSessionAwayMissionData().sessionBlockageList != null) && (SessionAwayMissionData.getSessionAwayMissionData().sessionBlockageList.Count > 0))
            sessionBlockage = SessionAwayMissionData.getSessionAwayMissionData().sessionBlockageList[instance.ID];

        // Update if blockage was performed
        if ((sessionBlockage != null) && (sessionBlockage.index == instance.ID))
        {
            instance.isEngineeringDone = sessionBlockage.isEngineeringDone;
            instance.isCombatDone = sessionBlockage.isCombatDone;
            instance.isActive = sessionBlockage.isActive;
            // isActive is what BlockageStateInteractComplete sets when an action succeeds, so a
            // restored active blockage gets a walkable tile and the Disable animation instead of
            // staying blocked.
            if (instance.isActive)
            {
                instance.currentTile.tag = Const.WALKABLE;
                instance.anim.Play("Disable");
            }
        }
    }

    public override void Execute()
    {
        // No wait is needed here, because all set-up happened in Enter, so the first Execute hands
        // over to idle.
        instance.ChangeState<BlockageStateIdle>();
    }

    public override void Exit()
    {
        base.Exit();
    }
}
