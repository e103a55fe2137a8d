using UnityEngine;
using System.Collections.Generic;
using Framework.StateMachine;

/// <summary>
/// Leaving the away mission after the beam-out (HUDUI.YesButtonAction). A mission left before it
/// was finished keeps its state in SessionAwayMissionData (the interactables, enemies, officers,
/// turn order and fog), so its objects come back as they were on the next visit to this map; then
/// the mission's managers are torn down and the System scene is loaded.
/// </summary>
public class AMStateQuit : State
{
	public override void Enter()
	{
		base.Enter();

		AMManager am = AMManager.Instance();
		bool won = am.isMissionCompletedSuccessfully;
		SessionAwayMissionData sessionData = SessionAwayMissionData.getSessionAwayMissionData();
		// A finished mission was reset by the result screen and is not saved again.
		if (!am.showWinLoosePopup && !am.isMissionFailed && am._combatCharsList != null)
		{
			sessionData.awayMissionCode = am.mapCode;
			sessionData.saveInteractables();
			sessionData.saveEnemyData();
			sessionData.savePlayerData();
			sessionData.saveMissionData();
			sessionData.awayFogOfwarData = am.GetColorFogLayer();
		}

		am.CancelInvoke();
		am.StopReattackTimer(true);
		if (am._combatCharsList != null)
		{
			// The map (its aliens and their sight) and the officers (theirs) go first, so that no
			// trigger between them reaches the torn-down managers while the System scene loads.
			if (am.currentAMMapObject != null)
				am.currentAMMapObject.SetActive(false);
			foreach (GameObject officer in PlayerManager.Instance()._playerList)
				officer.SetActive(false);
			am.Destroy();
		}

		Hud.Instance().enableCommonHudCanvas(true);
		MainDriver.Instance().setLoadingHint(0);
		MainDriver.Instance().systemAssetDownloader.LoadAssetBundle(new Dictionary<int, object>());

		// Out of a map of the away mission's tutorial its state goes idle; a map won counts as
		// played (the planet's next visit loads the next one), the last (master value
		// TutorialMapsTotalCount) completes the tutorial.
		if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
		{
			MainDriver.Instance()._tutManager.FireEvent("LOADSYSTEM");
			if (won)
			{
				int maps = int.Parse(TutorialSessionSavedData.Instance().GetTutorialData(Const.TUTORIAL_STEP_NO_OF_TUTMAP_FINISHED).ToString()) + 1;
				TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_STEP_NO_OF_TUTMAP_FINISHED, maps);
				if (maps >= MVController.Instance().getMasterValueBasedOnKey(MVController.TUTORLAL_MAPS_TOTAL_COUNT))
					TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_AM_COMPLETED, true);
			}
		}
	}

	public override void Execute()
	{
	}

	public override void Exit()
	{
		base.Exit();
	}
}
