/*
 * Serves as a pass-through step: Enter sets the stored state to 2, copies pvpLevel and colours the
 * label yellow, looks up the saved record by the GameObject's name rather than planetCode, then
 * switches straight to PSectorProbingCompleteState.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;

public class PSectorProbingState : Framework.StateMachine.State 
{
    public override void Enter()
    {
        base.Enter();

        PSectorStateMachine cPlanet = GetMachine<PSectorStateMachine>();

		cPlanet.state = PSectorManager.SECTOR_STATE_SAVE.SECTOR_PROBING;

		var planetData = PlanetSessionSavedData.Instance().getPlanetData(cPlanet.gameObject.name);

		cPlanet.pvpLevel = planetData.pvpLevel;
		planetData.planetState = 2;
		cPlanet.planetStateLabel.color = Color.yellow;

        PSectorManager.Instance().setSelectionTitleText();
		PlanetSessionSavedData.Instance().UpdatePlanetData(planetData);
       
        cPlanet.ChangeState<PSectorProbingCompleteState>();
    }

    public override void Execute()
    {

    }

    public override void Exit()
    {
        base.Exit();

    }
}
