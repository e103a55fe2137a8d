using System;
using Object = UnityEngine.Object;
using UnityEngine;

/* State_Name : PSectorMissionCompleteState
 * Description:  This is the final mission state of the particular planet co-ordinate along the hot rod run.
   Here the player has an option to challenge the higher version of the mission for the current planet, which is the ideal method.
 * POSSIBLE FLOW OF STATES:  "PSectorProbingCompleteState" --> "PSectorMissionActiveState --> "PSectorMissionCompleteState"    
 **/

public class PSectorMissionCompleteState : Framework.StateMachine.State
{
    public override void Enter()
    {
        base.Enter();
        PSectorStateMachine cPlanet = GetMachine<PSectorStateMachine>();
		cPlanet.state = PSectorManager.SECTOR_STATE_SAVE.SECTOR_MISSION_COMPLETE;

		cPlanet.planetStateLabel.text = LocalizationManager.Instance.GetText("MISSION_COMPLETED");//"Mission Completed";
		LocalizationManager.Instance.AddText(cPlanet.planetStateLabel, "MISSION_COMPLETED");
		cPlanet.planetStateLabel.color = Color.grey;
		var planetData = PlanetSessionSavedData.Instance().getPlanetData(cPlanet.planetCode);
		// Saved state code 1 means mission completed.
		planetData.planetState = 1;

        // The selection title is refreshed before saving, so that it reflects the state value just
        // assigned.
        PSectorManager.Instance().setSelectionTitleText();
        PlanetSessionSavedData.Instance().UpdatePlanetData(planetData);
    }

    public override void Execute()
    {

    }

    public override void Exit()
    {
			base.Exit();
    }
}
