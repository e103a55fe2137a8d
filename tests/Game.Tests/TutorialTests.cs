using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A new player's first minutes and the tutorial's steps on the game booted as the player starts
/// it (host/SceneRoots.cs, the game-server stand-in): the texts that follow the language, the
/// intro's ship and captain, and the star system's tutorial.
/// </summary>
public class TutorialTests
{
	static TutorialStateMachine Tutorial => TestWorld.Tutorial();

	// ---- localization at run time ----

	[Fact]
	public void Registered_texts_follow_the_language_and_a_missing_one_falls_back_to_English()
	{
		TestWorld.NewPlayer();
		// An alert registers its translated texts; its button's key has no French text.
		PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "TAP_TO_ENTER", "ALERT_COMING_SOON");
		Transform panel = PopUp.Instance()._popupObject.transform.Find("Panel");
		Text text = panel.Find("descText").GetComponent<Text>();
		Assert.Equal("TAP TO ENTER", text.text);

		LocalizationManager.Instance.LoadLanguage("fr");
		LocalizationManager.Instance.ChangeLanguage();
		Assert.Equal("TOUCHEZ POUR SAISIR", text.text);
		Assert.Equal("ALERT_COMING_SOON", LocalizationManager.Instance.GetText("ALERT_COMING_SOON")); // not in fr: the key

		LocalizationManager.Instance.LoadLanguage("de");        // no texts for it
		LocalizationManager.Instance.ChangeLanguage();
		Assert.Equal("en", LocalizationManager.Instance.GetCurrentLanguage());
		Assert.Equal("TAP TO ENTER", text.text);

		TestWorld.ResetSingletons();                            // no language pack loaded at all
		LocalizationManager.Instance.LoadLanguage("fr");
		Assert.Equal("TAP_TO_ENTER", LocalizationManager.Instance.GetText("TAP_TO_ENTER"));
	}

	// ---- intro: ship and captain ----

	[Fact]
	public void The_intro_choice_sets_the_flagship_and_its_captain_from_master_data_and_a_second_tap_changes_nothing()
	{
		TestWorld.NewPlayer();
		Transform name = TestWorld.NamePanel();
		name.Find("InputField").GetComponent<InputField>().text = "Picard";
		EngineLoop.Frame();
		name.Find("Continue").GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().intro_Controller != null, 60));
		Transform choice = MainDriver.Instance().intro_Controller.transform.Find("ShipChoice");

		choice.Find("Dominion").GetComponent<Button>().Press();

		// IntroShipAndCaptains "o116,o3001:o395,o3002": the first pair's captain goes with o116.
		Assert.Equal("o116", SessionShipSavedData.Instance().currentFlagShipCode);
		Assert.Contains("o3001", SessionShipSavedData.Instance().getShipData("o116").officersAssigned.ToArray());
		Assert.DoesNotContain("o3002", SessionShipSavedData.Instance().getShipData("o116").officersAssigned.ToArray());
		Assert.Equal(SessionShipSavedData.Instance().getShipData("o116").label, SessionOfficerSavedData.Instance().getOfficerData("o3001").shipAssigned);
		Assert.False(choice.Find("Botany").GetComponent<Button>().interactable);   // no second tap
		Assert.True(TestWorld.RunUntil(() => TestWorld.Tutorial().IsCurrentState<TutorialSVPrebuildInstructions>(), 600), TestWorld.Logged());

		// Saved: a new start reads the same flagship back.
		TestWorld.ResetSingletons();
		SessionManager.Instance().LoadUserSessionFile();
		Assert.Equal("o116", SessionShipSavedData.Instance().currentFlagShipCode);
	}

	// ---- the tutorial's steps ----

	[Fact]
	public void The_system_tutorial_walks_its_intro_saves_the_step_and_a_finished_one_is_not_resumed()
	{
		TestWorld.Player();
		// The player has finished the ship view and fleet setup, not the star system's tutorial.
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_SYS_COMPLETED, false);
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_FLEETSETUP_COMPLETED, true);
		// The system tutorial wants two officers free for its mission.
		SessionOfficerSavedData.Instance().SaveOfficerPurchased("o3001");
		SessionOfficerSavedData.Instance().SaveOfficerPurchased("o3003");
		Assert.Equal(Const.TUTORIAL_FLEETSETUP_COMPLETED, MainDriver.Instance()._tutManager.tutorialLastCompletedForSystem);

		Hud.Instance().hudBottomPanel.systemButton.GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => Tutorial.IsCurrentState<TutorialSystemIntroduction>(), 600), TestWorld.Logged());

		for (int step = 0; step < 3 && Tutorial.IsCurrentState<TutorialSystemIntroduction>(); step++)
			Tutorial.TutorialNextButton.Press();
		Assert.False(Tutorial.IsCurrentState<TutorialSystemIntroduction>());
		Assert.Equal(Const.TUTORIAL_STEP_SYSINTRO, TutorialSessionSavedData.Instance().GetTutorialData(Const.TUTORIAL_LAST_STEP_SY));

		// A restart resumes the system tutorial at the saved step ...
		TutorialSessionSavedData.Instance().LoadTutorialData(false);
		MainDriver.Instance()._tutManager.LoadTutorialLastSavedPoint();
		Assert.Equal(Const.TUTORIAL_STEP_SYSINTRO, MainDriver.Instance()._tutManager.tutorialLastCompletedForSystem);
		// ... and once finished, it is not started again.
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_SYS_COMPLETED, true);
		Tutorial.ChangeState<TutorialIdle>();
		PSectorManager.Instance().StartSystemTutorial();
		Assert.True(Tutorial.IsCurrentState<TutorialIdle>());
	}
}
