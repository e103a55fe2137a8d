using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A new player's first minutes: language, name, the intro's ship and captain, the tutorial's
/// steps, and the texts that follow the language. The Loader scene holds what the boot leaves
/// (MainDriver with its loaders, the loading canvas, the HUD); the test runs the boot's steps
/// that these jobs rest on (asset list and language pack from the server stand-in, gameinfo,
/// session files, tutorial manager) and builds the objects the prefabs would hold.
/// </summary>
public class TutorialTests
{
	// ---- the Loader scene for a new player ----

	static MainDriver NewPlayerInLoader(Action beforeTutorial = null)
	{
		TestWorld.Fresh();
		TestWorld.StartServer();
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		EngineLoop.SceneBuilder = null; // the test builds each scene's objects itself
		SceneManager.LoadScene(Const.SCENE.Loader.ToString());
		EngineLoop.Frame();
		Resources.StandInPrefabs["TutorialSM"] = EngineLoop.Prefab("TutorialSM", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Image>();
			go.AddComponent<TutorialStateMachine>();
		});
		Resources.StandInPrefabs["SoundManager"] = EngineLoop.Prefab("SoundManager", go => go.AddComponent<SoundManager>());
		Resources.StandInPrefabs["LocalizeText"] = EngineLoop.Prefab("LocalizeText", go => go.AddComponent<RectTransform>());
		EngineLoop.Batch(() =>
		{
			GameObject driver = new GameObject("MainDriver", typeof(MainDriver), typeof(SessionManager));
			driver.GetComponent<MainDriver>().enabled = false; // the test runs the boot's steps itself
			ShipViewTests.Child(driver, "SkApiHandler").AddComponent<SKApiHandler>();
			new GameObject("LoadingCanvas", typeof(RectTransform), typeof(Canvas), typeof(TweenAnimationManager));
		});
		Hud hud = ShipViewTests.NewHud();
		ShipViewTests.Child(hud.gameObject, "FocusUI").AddComponent<Animator>();
		GameObject alerts = ShipViewTests.Child(hud.gameObject, "InGameAlerts");
		alerts.AddComponent<PopUp>();
		EngineLoop.Frame(); // SessionManager.Start: user and session folders

		MainDriver md = MainDriver.Instance();
		bool links = false, language = false;
		md._downloadManager.UpdateAssetbundleLinks(() => links = true);
		Assert.True(TestWorld.RunUntil(() => links, 200));
		md.localizationAssetDownloader.LoadAssetBundle(new Dictionary<int, object>(), () => language = true);
		Assert.True(TestWorld.RunUntil(() => language, 200));
		GameInfoController.Instance().ReadGameInfo(Path.Combine(EngineSettings.DataDir, "gameinfo.json"));
		SessionManager.Instance().LoadUserSessionFile();
		beforeTutorial?.Invoke();
		md._tutManager.Init();
		md._tutManager.LoadTutorialLastSavedPoint();
		return md;
	}

	static TutorialStateMachine Tutorial => MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();

	static GameObject At(GameObject root, string path, params Type[] components)
	{
		Transform t = root.transform;
		foreach (string part in path.Split('/'))
		{
			Transform next = t.Find(part);
			t = next != null ? next : ShipViewTests.Child(t.gameObject, part).transform;
		}
		foreach (Type c in components) t.gameObject.AddComponent(c);
		return t.gameObject;
	}

	/// <summary>The language panel prefab: the list with its inactive item template, the header, Continue.</summary>
	static GameObject LanguagePanel() => EngineLoop.Prefab("LanguagePanel", go =>
	{
		go.AddComponent<RectTransform>();
		LanguageSelection panel = go.AddComponent<LanguageSelection>();
		panel.header = At(go, "PopUpBG/Header", typeof(Text)).GetComponent<Text>();
		panel.content = At(go, "PopUpBG/Scroll View/Content").transform;
		panel.t_group = At(go, "PopUpBG/Scroll View/Content", typeof(ToggleGroup)).GetComponent<ToggleGroup>();
		panel.languageItem = At(go, "PopUpBG/Scroll View/Content/Item", typeof(Toggle));
		At(panel.languageItem, "Label", typeof(Text));
		panel.languageItem.SetActive(false);
		At(go, "PopUpBG/Continue", typeof(Button));
	});

	// ---- J2 language ----

	[Fact]
	public void Choosing_a_language_saves_it_and_switches_the_texts()
	{
		NewPlayerInLoader();
		Assert.Equal("en", LocalizationManager.Instance.GetCurrentLanguage());
		GameInfoController.Instance().GetMasterValuesHash()["LanguagesSupported"] = "en,fr";

		GameObject panel = UnityEngine.Object.Instantiate(LanguagePanel(), Hud.Instance().transform);
		Text header = panel.GetComponent<LanguageSelection>().header;
		Assert.Equal("UI CHOOSE LANG", header.text);
		Toggle fr = panel.transform.Find("PopUpBG/Scroll View/Content/fr").GetComponent<Toggle>();
		Assert.True(panel.transform.Find("PopUpBG/Scroll View/Content/en").GetComponent<Toggle>().isOn);

		fr.isOn = true;                                         // the preview
		Assert.Equal("CHOISISSEZ LA LANGUE", header.text);
		Assert.False(PlayerPrefs.HasKey("selectLang"));         // only Continue saves
		panel.GetComponent<LanguageSelection>().OnClickOk();

		Assert.Equal("fr", PlayerPrefs.GetString("selectLang"));
		Assert.Equal("fr", SessionCommon.Instance().GetValue("language"));
		// The next start loads the chosen language, not the device's.
		TestWorld.ResetSingletons();
		bool loaded = false;
		MainDriver.Instance().localizationAssetDownloader.LoadAssetBundle(new Dictionary<int, object>(), () => loaded = true);
		Assert.True(TestWorld.RunUntil(() => loaded, 100));
		Assert.Equal("fr", LocalizationManager.Instance.GetCurrentLanguage());
		Assert.Equal("ENTREZ VOTRE NOM", LocalizationManager.Instance.GetText("ENTER_NAME2"));
	}

	// ---- J28 localization at run time ----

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

	// ---- J4 intro: ship and captain ----

	[Fact]
	public void The_intro_choice_sets_the_flagship_and_its_captain_from_master_data_and_a_second_tap_changes_nothing()
	{
		TestWorld.NewPlayer();
		Transform name = TestWorld.NamePanel();
		name.Find("InputField").GetComponent<InputField>().text = "Picard";
		EngineLoop.Frame();
		name.Find("Continue").GetComponent<Button>().onClick.Invoke();
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().intro_Controller != null, 60));
		Transform choice = MainDriver.Instance().intro_Controller.transform.Find("ShipChoice");

		choice.Find("Dominion").GetComponent<Button>().onClick.Invoke();
		choice.Find("Botany").GetComponent<Button>().onClick.Invoke();   // a second tap changes nothing

		// IntroShipAndCaptains "o116,o3001:o395,o3002": the first pair's captain goes with o116.
		Assert.Equal("o116", SessionShipSavedData.Instance().currentFlagShipCode);
		Assert.Contains("o3001", SessionShipSavedData.Instance().getShipData("o116").officersAssigned.ToArray());
		Assert.DoesNotContain("o3002", SessionShipSavedData.Instance().getShipData("o116").officersAssigned.ToArray());
		Assert.Equal(SessionShipSavedData.Instance().getShipData("o116").label, SessionOfficerSavedData.Instance().getOfficerData("o3001").shipAssigned);
		Assert.False(choice.Find("Botany").GetComponent<Button>().interactable);
		Assert.True(TestWorld.RunUntil(() => TestWorld.Tutorial().IsCurrentState<TutorialSVPrebuildInstructions>(), 600), TestWorld.Logged());

		// Saved: a new start reads the same flagship back.
		TestWorld.ResetSingletons();
		SessionManager.Instance().LoadUserSessionFile();
		Assert.Equal("o116", SessionShipSavedData.Instance().currentFlagShipCode);
	}

	// ---- J5 the tutorial's steps ----

	static GameObject SpeechPanel() => EngineLoop.Prefab("TutorialStepTwo", go =>
	{
		go.AddComponent<RectTransform>();
		go.AddComponent<Image>();
		At(go, "PopUpBG/Speech/Title", typeof(Text));
		At(go, "PopUpBG/Speech/Continue", typeof(Button));
		At(go, "PopUpBG/Speech/Continue/Image", typeof(Image));
	});

	[Fact]
	public void The_system_tutorial_walks_its_intro_saves_the_step_and_a_finished_one_is_not_resumed()
	{
		MainDriver md = NewPlayerInLoader(() =>
		{
			Resources.StandInPrefabs["TutorialStepTwo"] = SpeechPanel();
			Resources.StandInPrefabs["HandGestures"] = EngineLoop.Prefab("HandGestures", go => go.AddComponent<RectTransform>());
			// The player has finished the ship view and fleet setup.
			TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_SHIPVIEW_COMPLETED, true);
			TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_FLEETSETUP_COMPLETED, true);
		});
		Hud hud = Hud.Instance();
		foreach (GameObject b in new[] { hud.go_AchievementsButton, hud.go_QuestButton, hud.go_SocialButton })
			At(b, "Text", typeof(Text)).transform.parent.gameObject.AddComponent<Button>();
		hud.probeButtonObject.AddComponent<Button>();
		Assert.Equal(Const.TUTORIAL_FLEETSETUP_COMPLETED, md._tutManager.tutorialLastCompletedForSystem);

		SceneManager.LoadScene(Const.SCENE.System.ToString());
		EngineLoop.Frame();
		PSectorManager sector = null;
		EngineLoop.Batch(() =>
		{
			sector = new GameObject("Canvas", typeof(RectTransform)).AddComponent<PSectorManager>();
			ShipViewTests.Fill(sector);
			At(sector.SectorMap, "RiftButton", typeof(Button));
			foreach (string planet in new[] { "o74", "o75" })
				At(sector.planetsPanel, planet, typeof(Button));
		});
		sector.StartSystemTutorial();
		Assert.True(Tutorial.IsCurrentState<TutorialSystemIntroduction>());

		for (int step = 0; step < 3 && Tutorial.IsCurrentState<TutorialSystemIntroduction>(); step++)
			Tutorial.TutorialNextButton.onClick.Invoke();
		Assert.False(Tutorial.IsCurrentState<TutorialSystemIntroduction>());
		Assert.Equal(Const.TUTORIAL_STEP_SYSINTRO, TutorialSessionSavedData.Instance().GetTutorialData(Const.TUTORIAL_LAST_STEP_SY));

		// A restart resumes the system tutorial at the saved step ...
		TutorialSessionSavedData.Instance().LoadTutorialData(false);
		md._tutManager.LoadTutorialLastSavedPoint();
		Assert.Equal(Const.TUTORIAL_STEP_SYSINTRO, md._tutManager.tutorialLastCompletedForSystem);
		// ... and once finished, it is not started again.
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_SYS_COMPLETED, true);
		Tutorial.ChangeState<TutorialIdle>();
		sector.StartSystemTutorial();
		Assert.True(Tutorial.IsCurrentState<TutorialIdle>());
	}
}
