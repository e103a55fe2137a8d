/// <summary>
/// Sets an outcrop up when its machine starts. Enter builds its two tile ranges, attaches the
/// trigger and a hidden popup button, then restores saved progress from the session. The first
/// Execute tick hands over to the idle state.
/// </summary>
public class DilithiumOutcropStateInit : Framework.StateMachine.State
{
	public override void Enter()
	{
		base.Enter();
		DilithiumOutcropStateMachine dilithiumOutcropStateMachine = this.GetMachine<DilithiumOutcropStateMachine>();
		// The range returned here is the one later tagged and given the trigger. The second range,
		// named diloutSR, is created but not kept.
		UnityEngine.GameObject tileRangeGO = AMManager.Instance().addTileRange(dilithiumOutcropStateMachine.gameObject, 1, string.Empty, 0f, -0.45f);
		dilithiumOutcropStateMachine.setTileRangeGO(tileRangeGO);
		dilithiumOutcropStateMachine.getTileRangeGO().tag = "dilout";
		AMManager.Instance().addTileRange(dilithiumOutcropStateMachine.gameObject, 0, "diloutSR", 0f, -0.45f);
		dilithiumOutcropStateMachine.getTileRangeGO().AddComponent<TriggerDilithiumOutcrop>();
		dilithiumOutcropStateMachine.addPopupActionButton(dilithiumOutcropStateMachine.gameObject);
		dilithiumOutcropStateMachine.getPopupActionObject().SetActive(false);
		SessionAMDilOutData sessionAMDilOutData = null;
		// The session list is indexed directly by ID, so a non-empty list must hold an entry at
		// that position. The entry is applied only if its stored index also equals ID; for
		// example, ID 2 needs list[2].index == 2.
		if (SessionAwayMissionData.getSessionAwayMissionData().sessionDilOutList != null && SessionAwayMissionData.getSessionAwayMissionData().sessionDilOutList.Count > 0)
		{
			sessionAMDilOutData = SessionAwayMissionData.getSessionAwayMissionData().sessionDilOutList[dilithiumOutcropStateMachine.ID];
		}
		if (sessionAMDilOutData != null && sessionAMDilOutData.index == dilithiumOutcropStateMachine.ID)
		{
			dilithiumOutcropStateMachine.dilOutState = (DilithiumOutcropStateMachine.DilOutState)sessionAMDilOutData.deviceState;
			dilithiumOutcropStateMachine.isEngineeringDone = sessionAMDilOutData.isEngineeringDone;
			dilithiumOutcropStateMachine.isScienceDone = sessionAMDilOutData.isScienceDone;
			if (dilithiumOutcropStateMachine.dilOutState == DilithiumOutcropStateMachine.DilOutState.USED)
			{
				dilithiumOutcropStateMachine.anim.Play("DilithiumDestroyed");
			}
		}
	}

	public override void Execute()
	{
		DilithiumOutcropStateMachine dilithiumOutcropStateMachine = this.GetMachine<DilithiumOutcropStateMachine>();
		dilithiumOutcropStateMachine.ChangeState<DilithiumOutcropStateIdle>();
	}

	public override void Exit()
	{
		base.Exit();
	}
}
