using System;
using Object = UnityEngine.Object;
using UnityEngine;


/* State_Name : PSectorMissionActiveState
 * Description:  Having the none challenged mission state, user first become a planet explorer "Probing".
 * Once the planet selected , it enter into the state of "Probing state"  and then this state.
 * In this state after user able to select the mission, he will play it, and can win or losed the mission.
 * **/
 
public class PSectorMissionActiveState : Framework.StateMachine.State
{

    public override void Enter()
    { 
        base.Enter();

        PSectorStateMachine cPlanet = GetMachine<PSectorStateMachine>();
		cPlanet.state = PSectorManager.SECTOR_STATE_SAVE.SECTOR_MISSION_ACTIVE;

		cPlanet.planetStateLabel.text = LocalizationManager.Instance.GetText("MISSION_ACTIVE");
		LocalizationManager.Instance.AddText(cPlanet.planetStateLabel, "MISSION_ACTIVE");
		cPlanet.planetStateLabel.color = Color.green;

		var planetData = PlanetSessionSavedData.Instance().getPlanetData(cPlanet.planetCode);
		// Saved state code 4 means mission active.
		planetData.planetState = 4;

        // The title is refreshed and the data is saved on entry only; Execute does nothing while
        // the mission plays.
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
