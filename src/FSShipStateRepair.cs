/*
 * Runs a timed ship repair. Enter builds or resumes a countdown from the repair cost time, saves
 * its finish time, lets the machine hide the ship from the fleet and show the timer, and schedules
 * a notification. On expiry Execute grants XP, heals the ship's assigned officers, restores the
 * ship through OnRepairTimerCompleted and returns to idle; Exit checks repair achievements.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.StateMachine;

public class FSShipStateRepair : State
{
	private FSShipStateMachine _instance;
	private ShipSessionData ship;

	public override void Enter()
	{
		base.Enter ();
		_instance = GetMachine<FSShipStateMachine>();

		_instance.fs_ShipState = Const.FLEETSETUPSHIP_STATE.REPAIR;

		ship = _instance.GetCurrentShipSessionData();
		ShipDataStruct shipDataStruct = _instance.GetCurrentShipData();
		
		// A saved finish time above zero resumes a repair already under way instead of starting a
		// new countdown.
		if(ship.shipRepairFinishTime > 0)
		_instance._timer = new Timer((int)shipDataStruct.repairCost.time*60,1,ship.shipRepairFinishTime,0);
		else
		_instance._timer = new Timer((int)shipDataStruct.repairCost.time*60,1,0,0);
		
		ship.shipRepairFinishTime = _instance._timer.getFinishTime();
		SessionShipSavedData.Instance().UpdateShipData(ship.code,ship,true);

		_instance.OnStateChanged();
		_instance.GetComponent<PVPShipPlatform>().EnableProgressAnimation();
		Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.SHIP_REPAIR_FINISHED, _instance._timer.getRemainingTime(),ship.label,ship.code);
	}
	
	public override void Execute()
	{
		if(_instance._timer != null)
		{
			if (_instance._timer.getRemainingTime () <= 0 || _instance._timer.isTimerCompleted == true) 
			{
				Hud.Instance().UpdateRewardsXP(Hud.XP_SHIP_REPAIR);
				HealAssignedOfficer(ship);
				_instance.OnRepairTimerCompleted();
				_instance.ChangeState<FSShipStateIdle>();
				_instance._timer.Destroy();
			}
			else {
				_instance.UpdateTimerForShip();
			}
		}
	}

	/// <summary>
	/// For each officer code on the ship, restores full health, clears the sick bay and healing
	/// flags, and saves the officer.
	/// </summary>
	private void HealAssignedOfficer(ShipSessionData shipData)
	{
		for(int i = 0; i < shipData.officersAssigned.Count ; i++)
		{
			string officerCode = shipData.officersAssigned[i].ToString();
			SessionOfficerData officerData = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
			officerData.health = officerData.maxHealth;
			officerData.isInSickBay = false;
			officerData.isHealing = false;
			SessionOfficerSavedData.Instance().UpdateOfficerData(officerData);
		}
	}
	
	public override void Exit ()
	{
		AchievementManager.Instance().CheckShipRepair();
		base.Exit ();
	}

}
