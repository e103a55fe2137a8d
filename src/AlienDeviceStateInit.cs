/*
 * Sets up an alien device when its machine starts: it builds the tile ranges, trigger and hidden
 * action button, then restores saved progress from the away-mission session data if there is any.
 * Execute then moves the machine straight to idle, so this setup runs once per Enter.
 */
using UnityEngine;
using Framework.StateMachine;

public class AlienDeviceStateInit : State
{
    public override void Enter()
    {
        base.Enter();
        AlienDeviceStateMachine machine = GetMachine<AlienDeviceStateMachine>();

        // The first tile range is the one kept on the machine; it gets the alienDevice tag and the
        // trigger component, while the second range is not stored.
        GameObject tileRangeGO = AMManager.Instance().addTileRange(machine.gameObject, 1, "", 0, 0);
        machine.setTileRangeGO(tileRangeGO);
        machine.getTileRangeGO().tag = "alienDevice";
        AMManager.Instance().addTileRange(machine.gameObject, 0, "alienDeviceSR", 0, 0);
        machine.getTileRangeGO().AddComponent<TriggerAlienDevice>();
        machine.addPopupActionButton(machine.gameObject);
        machine.getPopupActionObject().SetActive(false);

        SessionAMAlienDeviceData data = null;
        if (SessionAwayMissionData.getSessionAwayMissionData().sessionAlienDeviceList != null 
            && SessionAwayMissionData.getSessionAwayMissionData().sessionAlienDeviceList.Count > 0) {
            // The session list is indexed directly by the device ID, so the ID must lie within the
            // list's bounds; the index check below then confirms the entry belongs to this device.
            data = (SessionAMAlienDeviceData)SessionAwayMissionData.getSessionAwayMissionData().sessionAlienDeviceList[machine.ID];
        }
        if (data != null && data.index == machine.ID) {
            machine.alienDeviceState = (AlienDeviceStateMachine.DEVICE_STATE)data.deviceState;
            machine.isEngineeringDone = data.isEngineeringDone;
            machine.isScienceDone = data.isScienceDone;
            machine.alienDeviceOrder = data.alienDeviceOrder;
            // A restored active state also replays the active animation so the visuals match the
            // saved state.
            if (machine.alienDeviceState == AlienDeviceStateMachine.DEVICE_STATE.ACTIVE || machine.alienDeviceState == AlienDeviceStateMachine.DEVICE_STATE.ACTIVE_REVEALED) {
                machine.anim.Play("Active_anim");
            }
        }
    }

    public override void Execute()
    {
        AlienDeviceStateMachine machine = GetMachine<AlienDeviceStateMachine>();
        machine.ChangeState<AlienDeviceStateIdle>();
    }

    public override void Exit()
    {
        base.Exit();
        AlienDeviceStateMachine machine = GetMachine<AlienDeviceStateMachine>();
        

    }
}
