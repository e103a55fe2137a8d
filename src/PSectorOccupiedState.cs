/*
 * Marks a planet as occupied when its machine enters this state, and notifies quests when it
 * leaves. Enter tags the machine, copies pvpLevel from the saved planet record, sets the record's
 * state to 5, shows a red localized label and the occupied panel, writes the record back, and logs
 * an analytics event with the planet label and current level.
 */
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using UnityEngine;

public class PSectorOccupiedState : Framework.StateMachine.State
{
    public override void Enter()
    {

        base.Enter();

        PSectorStateMachine cPlanet = GetMachine<PSectorStateMachine>();

		cPlanet.state = PSectorManager.SECTOR_STATE_SAVE.SECTOR_OCCUPIED;


		var planetData = PlanetSessionSavedData.Instance().getPlanetData(cPlanet.planetCode);
		planetData.planetState = 5;
        cPlanet.pvpLevel = planetData.pvpLevel;
		cPlanet.planetStateLabel.text = LocalizationManager.Instance.GetText("OCCUPIED");//"Occupied";
		LocalizationManager.Instance.AddText(cPlanet.planetStateLabel, "OCCUPIED");
		cPlanet.planetStateLabel.color = Color.red;

		cPlanet.occupiedPanelObj.SetActive(true);

        PlanetSessionSavedData.Instance().UpdatePlanetData(planetData);

        Dictionary<string, System.Object> dict;
        Dictionary<string, System.Object> dictParam = new Dictionary<string, System.Object>();
        dictParam.Add("Planet_name", cPlanet.label);
        dictParam.Add("Current_level", Hud.Instance()._currentLevel);
        dict = dictParam;
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.PLANET_OCCUPIED, dict, false);

    }

    public override void Execute()
    {

    }

    public override void Exit()
    {
        base.Exit();
        // The quest check runs after base.Exit, each time the planet leaves the occupied state.
        QuestManager.Instance().CheckFreeOccupiedPlanet();
    }
}
