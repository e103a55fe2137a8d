using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using UnityEngine;


/* State_Name : PSectorPVPActiveState
 * Description:  The planet equal to all 6 fleet assists is achieved.
 * Early on in the mission you have to clear the location, this is the first step needed to gain control over the planet, planet captured.
 * Once planet captured, in this state you have get all the six fleets support to captured the planet.
 **/

public class PSectorPVPActiveState : Framework.StateMachine.State
{
    PSectorStateMachine _instance;
    public override void Enter()
    {
        base.Enter();
        _instance = this.GetMachine<PSectorStateMachine>();
		_instance.state = PSectorManager.SECTOR_STATE_SAVE.SECTOR_PVP_ACTIVE;

		var planetData = PlanetSessionSavedData.Instance().getPlanetData(_instance.planetCode);
		_instance.pvpLevel = planetData.pvpLevel;
		// Saved state code 6 means fleet battles in progress.
		planetData.planetState = 6;

		_instance.planetStateLabel.text = LocalizationManager.Instance.GetText("Fleet_Battles");
		LocalizationManager.Instance.AddText(_instance.planetStateLabel, "Fleet_Battles");

		_instance.occupiedPanelObj.SetActive(true);

        // Slots are only built when fewer than the maximum exist, so the board is not duplicated
        // when the state is entered again. The glow count is pvpLevel, so slots already won appear
        // lit.
        if(_instance.fleetsCountContentObj.transform.childCount < Const.PVP_PLANET_MAX_COUNT)
		{
			for(int i = 0; i < Const.PVP_PLANET_MAX_COUNT;i++)
			{
                _instance.addFleetSlots(i, _instance.fleetsCountContentObj, _instance.pvpLevel);
			}
		}

		PlanetSessionSavedData.Instance().UpdatePlanetData(planetData);
        Dictionary<string, System.Object> dict;
        Dictionary<string, System.Object> dictParam = new Dictionary<string, System.Object>();
        dictParam.Add("Planet_name", _instance.label);
        dictParam.Add("Current_level", Hud.Instance()._currentLevel);
        // The battle count reported is the number of slot objects, not the player's pvpLevel.
        dictParam.Add("No.of battles", _instance.fleetsCountContentObj.transform.childCount);
        dict = dictParam;
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.OCCUPIED_PLANET_INPROGRESS, dict, false);
    }

    public override void Execute()
    {
        // This repeats the Enter check every frame, in case the slots were cleared while the state
        // was active.
        if(_instance.fleetsCountContentObj.transform.childCount < Const.PVP_PLANET_MAX_COUNT)
        {
            for(int i = 0; i < Const.PVP_PLANET_MAX_COUNT;i++)
            {
                _instance.addFleetSlots(i, _instance.fleetsCountContentObj, _instance.pvpLevel);
            }
        }

		// Once pvpLevel reaches the maximum, the planet returns to idle.
		if(_instance.pvpLevel >= Const.PVP_PLANET_MAX_COUNT)
		{
			_instance.ChangeState<PSectorIdleState>();
		}
    }

    public override void Exit()
    {
        base.Exit();
    }
}
