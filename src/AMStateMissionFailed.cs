using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Mission lost: every officer fell before the objectives were done. The mission level is reset
/// and the result screen (WinLoosePopUp) shows the loss; its exit beams out (AMStateQuit).
/// </summary>
public class AMStateMissionFailed : State
{
	public override void Enter()
	{
		base.Enter();

		AMManager am = AMManager.Instance();
		am.isMissionFailed = true;
		am.resetAwayMissionLevel = true;
		am.showWinLoosePopup = true;
		am.isRewardsPopupShown = true;
		am.StopReattackTimer(true);
		am.enableDirectionalArrowObj(false);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL, false, false, 1f, false);

		GetMachine<AMStateMachine>().ShowResultScreen(LocalizationManager.Instance.GetText("MISSION_FAILED"), false);
	}

	public override void Execute()
	{
	}

	public override void Exit()
	{
		base.Exit();
	}
}
