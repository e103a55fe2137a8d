/*
 * Runs a timed upgrade of one ship part. When no upgrade is recorded, Enter picks the first
 * associated upgrade code not yet used and stores it as recentShipUpgradeCode; its cost time then
 * drives a new or resumed timer, and the ship is saved. On expiry Execute grants XP, applies the
 * upgrade through OnUpgradeTimerCompleted and returns to idle; Exit checks the upgrade quest and
 * whether every associated upgrade is used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Framework.StateMachine;

public class FSShipStateUpgrade : State
{
	private FSShipStateMachine _instance;
	private ShipUpgradeData shipUpgradeData;
	private Cost upgradeCost;
	private ShipSessionData shipData;
	private ShipDataStruct shipDataStruct;
	private int _iUpgradeCount;

	public override void Enter()
	{
		base.Enter ();

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_UPGRADE_START);

		_instance = GetMachine<FSShipStateMachine>();
		
		_instance.fs_ShipState = Const.FLEETSETUPSHIP_STATE.UPGRADE;

		_iUpgradeCount = 0;

		shipData = _instance.GetCurrentShipSessionData();
		shipDataStruct = GameInfoController.Instance().GetShipsDataDict()[shipData.code];

		// An empty code means a fresh upgrade; a saved code means resuming one in progress, so no
		// new code is chosen.
		if(String.IsNullOrEmpty(shipData.recentShipUpgradeCode))
		{
			for(int i=0; i<shipData.usedUpgrades.Count;i++){
				if(shipData.usedUpgrades[i] == null)
				{
					shipData.usedUpgrades.RemoveAt(i);
				}
			}
			
			// Picks the first associated code missing from usedUpgrades: with associated A, B, C
			// and used A, B is chosen and added at once.
			for(int j=0; j<shipDataStruct.associatedUpgrades.Count; j++)
			{
				string code = shipDataStruct.associatedUpgrades[j].ToString();
				
				if(!shipData.usedUpgrades.Contains(code))
				{
					shipData.usedUpgrades.Add(code);
					shipData.recentShipUpgradeCode = code;
					break;
				}
			}
		}

		// The chosen or saved code keys the upgrade definition whose cost time sets the timer.
		shipUpgradeData = GameInfoController.Instance().GetShipUpgradeDataDict()[shipData.recentShipUpgradeCode];
		upgradeCost = shipUpgradeData.upgradeCost;

		if(shipData.shipUpgradeFinishTime > 0)
		_instance._timer = new Timer((int)upgradeCost.time*60,1,shipData.shipUpgradeFinishTime,0);
		else
		_instance._timer = new Timer((int)upgradeCost.time*60,1,0,0);
	
		shipData.shipState = (int)_instance.fs_ShipState;
		shipData.isShipUpgrading = true;
		shipData.shipUpgradeFinishTime = _instance._timer.getFinishTime();
		SessionShipSavedData.Instance().UpdateShipData(shipData.code, shipData, true);

		_instance.OnStateChanged();
		_instance.GetComponent<PVPShipPlatform>().EnableProgressAnimation();
		Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.SHIP_UPGRADE_FINISHED, _instance._timer.getRemainingTime(),shipData.label,shipData.code);
	}
	
	public override void Execute()
	{	
		if(_instance._timer != null)	
		{
			if (_instance._timer.getRemainingTime () <= 0 || _instance._timer.isTimerCompleted == true) 
			{
				Hud.Instance().UpdateRewardsXP(Hud.XP_SHIP_UPGRADE);
				_instance._timer.Destroy();
				_instance._timer = null;
				_instance.OnUpgradeTimerCompleted(shipUpgradeData);
				_instance.ChangeState<FSShipStateIdle>();
			}
			else 
			{
				_instance.UpdateTimerForShipPart();
			}
		}
	}

	public override void Exit()
	{
		base.Exit ();
		QuestManager.Instance().CheckShipUpgradeQuest(shipData);
		
		CheckForFullUpgrade();
	}
	
	/// <summary>
	/// Counts associated upgrades found in usedUpgrades, with the count reset in Enter; with three
	/// associated and all three used, 3 &gt;= 3 triggers the achievement check.
	/// </summary>
	private void CheckForFullUpgrade()
	{	
		ArrayList associatedUpgrades = shipDataStruct.associatedUpgrades;
		
		for(int i=0; i < associatedUpgrades.Count; i++)
		{
			if(shipData.usedUpgrades.Contains(associatedUpgrades[i].ToString()))
			{
				_iUpgradeCount++;
			}
		}
		
		if(_iUpgradeCount >= associatedUpgrades.Count)
		{
			AchievementManager.Instance().CheckShipUpgradeAchievement(shipData);
		}
	}
}
