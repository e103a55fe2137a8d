/*
 * Shows a planet whose probe has finished and waits for the player to confirm the probe popup
 * before starting its mission. Enter sets the stored state to 3, shows the green localized
 * new-mission label, refreshes the selection title, writes the record back and logs a probe
 * analytics event; Execute then polls a flag on PSectorManager and calls planetMissionActiveAction
 * with this machine.
 */
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using UnityEngine;

public class PSectorProbingCompleteState : Framework.StateMachine.State 
{
    private bool checkOnce;

    Timer probingTime;
    GameObject probingAnim; // currently not in use.

    public override void Execute() 
    {
        PSectorStateMachine cPlanet = GetMachine<PSectorStateMachine>();
        // The popup flag lives on the manager singleton, so clearing it consumes the click;
        // checkOnce is not cleared anywhere here, so this state instance acts on at most one
        // click.
        if (!checkOnce && PSectorManager.Instance().isProbePoupOkClicked)
        {
            PSectorManager.Instance().isProbePoupOkClicked = false;
            checkOnce = true;

            PSectorManager.Instance().planetMissionActiveAction(cPlanet);
        }
    }

    public override void Enter()
    {
        base.Enter();
        PSectorStateMachine cPlanet = GetMachine<PSectorStateMachine>();
		cPlanet.state = PSectorManager.SECTOR_STATE_SAVE.SECTOR_PROBE_COMPLETE;

		var planetData = PlanetSessionSavedData.Instance().getPlanetData(cPlanet.planetCode);
		planetData.planetState = 3;
		
		cPlanet.planetStateLabel.text = LocalizationManager.Instance.GetText("NEW_MISSION");//"New Mission";
		LocalizationManager.Instance.AddText(cPlanet.planetStateLabel, "NEW_MISSION");
		cPlanet.planetStateLabel.color = Color.green;

        PSectorManager.Instance().setSelectionTitleText();
		PlanetSessionSavedData.Instance().UpdatePlanetData(planetData);
        Dictionary<string, System.Object> dict;
        Dictionary<string, System.Object> dictParam = new Dictionary<string, System.Object>();
        dictParam.Add("Planet_name", cPlanet.label);
        dictParam.Add("Current_level", Hud.Instance()._currentLevel);
        dictParam.Add("Category", Hud.Instance()._CollectibleDilithium);
        dict = dictParam;
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.PLANET_PROBE, dict, false);
    }

    public override void Exit()
    {
            base.Exit();
    }
}
