using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Mission won: every objective is done and the player beams out, or the last officer fell with
/// the objectives done. The result screen (WinLoosePopUp) shows the rewards; its exit beams the
/// team out (AMStateQuit), its continue closes it and play goes on in AMStateIdle.
/// </summary>
public class AMStateMissionSuccess : State
{
	private GameObject resultPopup;

	public override void Enter()
	{
		base.Enter();

		AMManager am = AMManager.Instance();
		am.isMissionCompletedSuccessfully = true;
		am.showWinLoosePopup = true;
		am.isRewardsPopupShown = true;
		am.StopReattackTimer(true);
		am.enableDirectionalArrowObj(false);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_AWAYMISSION_SUCCESS, false, false, 1f, false);

		resultPopup = GetMachine<AMStateMachine>().ShowResultScreen(LocalizationManager.Instance.GetText("MISSION_COMPLETED"), true);
	}

	public override void Execute()
	{
		// The result screen destroys itself when closed; continuing plays on.
		if (resultPopup == null && AMManager.Instance().isRewardsPopupShown)
		{
			AMManager.Instance().isRewardsPopupShown = false;
			if (!AMManager.Instance().IsBeamOutFromAM())
			{
				GetMachine<AMStateMachine>().ChangeState<AMStateIdle>();
			}
		}
	}

	public override void Exit()
	{
		base.Exit();
	}
}
