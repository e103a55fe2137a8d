/*
 * Runs a timed ship construction on a platform's state machine. Enter builds or resumes a
 * countdown from the ship's construction cost time, stores its finish time in the ship's saved
 * data, saves, and schedules a finish notification. Execute polls the timer each tick until it
 * ends, then grants XP, clears the construction fields, saves, shows the ready popup after a delay
 * and returns to idle. The timer is held on the machine, which passes it to the platform for
 * display.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.StateMachine;

public class FSShipStateConstruct : State
{
	private FSShipStateMachine _instance;
	private ShipSessionData ship;
	private ShipDataStruct shipDataStruct;

	public override void Enter()
	{
		base.Enter ();

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_CONSTRUCT_START);
		
		_instance = GetMachine<FSShipStateMachine>();

		_instance.fs_ShipState = Const.FLEETSETUPSHIP_STATE.CONSTRUCT;

		ship = _instance.GetCurrentShipSessionData();
		shipDataStruct = _instance.GetCurrentShipData();

		// A stored finish time above zero means construction was already under way, so the timer
		// is rebuilt toward that saved time instead of restarting; the cost time is multiplied by
		// 60, so a cost time of 5 passes 300 to the timer.
		if(ship.shipConstructionFinishTime > 0)
		_instance._timer = new Timer((int)shipDataStruct.shipCost.time*60,1,ship.shipConstructionFinishTime,0);
		else
		_instance._timer = new Timer((int)shipDataStruct.shipCost.time*60,1,0,0);
		
		// Writing the finish time back before saving lets a later Enter resume the same countdown.
		ship.shipConstructionFinishTime = _instance._timer.getFinishTime();

		SessionShipSavedData.Instance().SaveFleetShipData(ship.code);
		SessionShipSavedData.Instance().UpdateShipData(ship.code, ship, true);

		_instance.OnStateChanged();
		_instance.GetComponent<PVPShipPlatform>().EnableProgressAnimation();

		Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.SHIP_CONSTRUCTION_FINISHED, _instance._timer.getRemainingTime(),ship.label,ship.code);
	}
	
	public override void Execute()
	{
		if(_instance._timer != null)	
		{
			if (_instance._timer.getRemainingTime () <= 0 || _instance._timer.isTimerCompleted == true) 
			{
				Hud.Instance().UpdateRewardsXP(Hud.XP_SHIP_CONSTRUCTED);
				ship.isShipConstructing = false;
				// Resetting the finish time to zero makes the next construction start a fresh
				// countdown instead of resuming this one.
				ship.shipConstructionFinishTime = 0;
				_instance._timer.Destroy();
				_instance._timer = null;
				SessionShipSavedData.Instance().UpdateShipData(ship.code, ship, false);
				SessionShipSavedData.Instance().SaveFleetShipData(ship.code);
				// The popup coroutine runs on the machine and waits half a second before showing
				// the ready message.
				_instance.StartCoroutine(_instance.OnShipConstructionComplete(ship));
				_instance.ChangeState<FSShipStateIdle>();
			}
			else 
			{
				_instance.UpdateTimerForShip();
			}
		}
	}

	public override void Exit ()
	{
		base.Exit ();
	}
}
