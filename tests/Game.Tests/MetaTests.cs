using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The windows around the ship in a game booted through SceneRoots (a returning player in the ship
/// view), opened and used with the HUD's and the windows' own buttons as the player does.
/// </summary>
static class Meta
{
	public static Hud Hud => global::Hud.Instance();

	/// <summary>A button of the HUD canvas, by its path.</summary>
	public static Button HudButton(string path) => Hud.transform.Find(path).GetComponent<Button>();

	public const string Quests = "HudPanel/HUD Info Box/HUD Info Box Middle/UI_QUEST";
	public const string Achievements = "HudPanel/HUD Info Box/HUD Info Box Middle/UI_ACHIEVEMENT";
	public const string Social = "HudPanel/HUD Info Box/HUD Info Box Middle/UI_SOCIAL";
	public const string Quark = "HUD BottomPanel/UI_QUARK";
	public const string Store = "HUD BottomPanel/UI_STORE_TITLE";

	/// <summary>The HUD's support button: it opens the settings at the support tab.</summary>
	public static Button Settings => Hud.go_HUD_SupportButton.GetComponent<Button>();

	public static Button Find(GameObject root, string path) => root.transform.Find(path).GetComponent<Button>();

	/// <summary>
	/// A returning player in the ship view once its ship has placed its rooms (3 s after it stands),
	/// the launch's daily reward calendar closed; what the boot logged is dropped.
	/// </summary>
	public static Hud Player()
	{
		TestWorld.Player();
		TestWorld.RunUntil(() => false, 120);
		GameObject daily = DailyRewardManager.Instance().dailyRewardPopup;
		if (daily != null) Find(daily, "CloseButton").Press();
		EngineLoop.RunFrames(30);
		lock (EngineLoop.LoggedExceptions) EngineLoop.LoggedExceptions.Clear();
		return Hud;
	}

	/// <summary>The player raised by XP to the level that shows the social button, each level-up window closed.</summary>
	public static void UpToSocial(Hud hud)
	{
		while (hud._currentLevel < hud.MIN_LVL_FOR_SOCIAL_BUTTON)
		{
			hud.UpdateRewardsXP(STGameManager.Instance().GetLevelData(hud._currentLevel).points - hud._currentXP);
			Run();
			hud.GetComponent<LevelUpUI>().levelUpPopup.GetComponent<Button>().Press();
			Run();
			if (hud.rateMePopup != null) Find(hud.rateMePopup, "Panel/Button5").Press();
		}
	}

	/// <summary>What was logged since the last check (an exception in a callback does not stop the game).</summary>
	public static string Logged()
	{
		lock (EngineLoop.LoggedExceptions)
		{
			string all = string.Join("\n", EngineLoop.LoggedExceptions);
			EngineLoop.LoggedExceptions.Clear();
			return all;
		}
	}

	/// <summary>Runs frames, letting web requests finish; fails on an exception logged meanwhile.</summary>
	public static void Run(int frames = 30)
	{
		TestWorld.RunUntil(() => false, frames);
		string logged = Logged();
		Assert.True(logged.Length == 0, logged);
	}
}

public class MetaTests
{
	// ---- Quark's bar: the spin wheel ----

	static SpinWheel OpenWheel(Hud hud)
	{
		Meta.HudButton(Meta.Quark).Press();
		Meta.Run();
		Assert.NotNull(hud.quarkPrefab);
		Meta.Find(hud.quarkPrefab, "DaboTable").Press();
		Meta.Run();
		SpinWheel wheel = hud.quarkPrefab.GetComponent<QuarkManager>().go_spinWheel.GetComponent<SpinWheel>();
		Assert.True(wheel.gameObject.activeInHierarchy);
		return wheel;
	}

	/// <summary>
	/// The player's spin, with the random draw set so that the wheel's controller stops on one of
	/// slots; runs until the wheel has stopped and the reward is paid.
	/// </summary>
	static void Spin(Hud hud, params int[] slots)
	{
		int seed = Enumerable.Range(0, 1000).First(s => { UnityEngine.Random.InitState(s); return slots.Contains(UnityEngine.Random.Range(0, 11)); });
		UnityEngine.Random.InitState(seed);
		hud.SpinWheelButton.Press();
		Assert.False(hud.SpinWheelButton.interactable || hud.go_closeButton.GetComponent<Button>().interactable);   // turning
		Meta.Run(150);
	}

	[Fact]
	public void Spin_the_wheel_free_then_for_dilithium()
	{
		Hud hud = Meta.Player();
		hud._commandTotal = 10000; hud._CollectibleCommand = 100; hud._CollectibleDilithium = 20;
		SpinWheel wheel = OpenWheel(hud);

		// The first visit's spin is free: the wheel's spin button is live, no price shown.
		Assert.True(hud.SpinWheelButton.interactable);
		Assert.False(hud.spinCostObject.activeSelf);
		Spin(hud, 2, 10); // the wheel stops on a command slot: command at the base value
		Assert.Equal(100 + hud.commandBaseValue, hud._CollectibleCommand);
		// Spun: the next free spin waits for the wheel's timer, the price and the video offer show
		// and the spin button waits for a spin bought or earned.
		Assert.True(hud.SPINWHEEL_RESET_TIME > TimerManager.Instance().GetTimeStamp());
		Assert.True(hud.spinCostObject.activeSelf && hud.watchVideoToSpin.activeSelf);
		Assert.False(hud.SpinWheelButton.interactable);

		// A spin bought with dilithium; the next landing pays dilithium at the paid rate.
		int cost = MVController.Instance().getMasterValueBasedOnKey("DaboWheelPaidSpinCost");
		Meta.Find(wheel.gameObject, "CostIcon").Press();
		Assert.Equal(20 - cost, hud._CollectibleDilithium);
		Assert.True(hud.isPaidSpin && hud.SpinWheelButton.interactable);
		Spin(hud, 8);
		Assert.True(hud.dilithiumBaseValue > 0);
		Assert.Equal(20 - cost + hud.dilithiumBaseValue, hud._CollectibleDilithium);
		Assert.False(hud.isBuySpin);

		// Closed by tapping the wheel; the ship button leaves Quark's.
		wheel.GetComponent<Button>().Press();
		Assert.False(wheel.gameObject.activeSelf);
		Meta.HudButton("HUD BottomPanel/UI_SHIP").Press();
		Meta.Run();
		Assert.Equal(0, hud.go_QuarkObject.transform.childCount);
	}

	[Fact]
	public void A_spin_landing_on_the_officer_slot_brings_a_new_officer_and_shows_who_was_found()
	{
		Hud hud = Meta.Player();
		SpinWheel wheel = OpenWheel(hud);
		List<string> owned = GameInfoController.Instance().GetOfficerDataDict().Keys.Where(SessionOfficerSavedData.Instance().IsPurchased).ToList();

		Spin(hud, 5); // the officer slot: a basic or medium officer, one not owned yet
		OfficerPopUp found = hud.GetComponentInChildren<OfficerPopUp>();
		Assert.NotNull(found);
		string officer = GameInfoController.Instance().GetOfficerDataDict().Keys.Single(c => SessionOfficerSavedData.Instance().IsPurchased(c) && !owned.Contains(c));
		Assert.Equal(GameInfoController.Instance().GetOfficerDataDict()[officer].label, found.transform.Find("Panel/OfficerName").GetComponent<Text>().text);
		Assert.Equal(LocalizationManager.Instance.GetText("NEW_OFFICER_FOUND"), found.transform.Find("Panel/descText").GetComponent<Text>().text);
		Meta.Run(60); // the officer's bundle fetched, the officer placed in a room of the ship

		found.okButton.Press();
		Meta.Run();
		Assert.Null(hud.GetComponentInChildren<OfficerPopUp>());
	}

	[Fact]
	public void A_video_watched_for_a_free_spin_gives_one_spin_once()
	{
		Hud hud = Meta.Player();
		SpinWheel wheel = OpenWheel(hud);
		Spin(hud, 2, 10); // the free spin spent: the video offer shows
		PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>().Press(); // the reward's OK
		Meta.Run();
		Assert.True(hud.watchVideoToSpin.activeSelf);
		int quark = hud.COUNTER_QUARK, command = hud._CollectibleCommand;

		// The video plays (the ad network's events follow on the next frame): one spin, once.
		IronSource.Calls.Clear();
		Meta.Find(wheel.gameObject, "WatchVideo").Press();
		Meta.Run();
		Assert.Equal("showRewardedVideo DefaultRewardedVideo", Assert.Single(IronSource.Calls));
		Assert.Equal(quark + 1, hud.COUNTER_QUARK);
		Assert.True(hud.isBuySpin && hud.SpinWheelButton.interactable);
		Assert.Equal(1, hud.spinWheelCount);
		Assert.Equal(RewardScreenType.NONE, PlacementVideoReward.Instance().sourceType);
		PlacementVideoReward.Instance().CheckAndRewardOnVideoCompleteSuccess(); // a late reward callback
		Assert.Equal(quark + 1, hud.COUNTER_QUARK);

		Spin(hud, 2, 10);
		Assert.True(hud._CollectibleCommand > command);
		Assert.Equal(quark, hud.COUNTER_QUARK);
		Assert.False(hud.isBuySpin || hud.SpinWheelButton.interactable);
	}

	[Fact]
	public void Quarks_own_video_stops_at_its_daily_cap_with_no_new_videos()
	{
		Hud hud = Meta.Player();
		Meta.UpToSocial(hud); // past the level that shows Quark's video buttons
		Meta.HudButton(Meta.Quark).Press();
		Meta.Run();
		Button video = Meta.Find(hud.quarkPrefab, "VideoAd 1");
		int cap = int.Parse(MVController.Instance().getStringMasterValueBasedOnKey("Adcap").Split(',')[2]); // Quark's: 2 a day
		IronSource.Calls.Clear();

		for (int press = 0; press < cap; press++)
		{
			video.Press();
			System.Threading.Thread.Sleep(1100); // the video plays for a while; its reward is paid when it ends
			Meta.Run();
			PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>().Press(); // the reward's OK (or the alert's)
			Meta.Run();
		}
		// The same day, once more: no video, the alert.
		video.Press();
		Meta.Run();
		Assert.Equal(LocalizationManager.Instance.GetText("NO_NEW_VIDEOS_AVAILABLE"), PopUp.Instance()._popupObject.transform.Find("Panel/descText").GetComponent<Text>().text);
		Assert.Equal(cap, IronSource.Calls.Count(c => c.StartsWith("showRewardedVideo")));
	}

	[Fact]
	public void Spin_multiplier_is_one_then_first_increment_then_both_and_paid_spins_add_the_bonus()
	{
		Hud hud = Meta.Player();
		OpenWheel(hud); // the wheel's reward labels are handed to the HUD
		float bonus = MVController.Instance().getFloatValueBasedOnKey("paidspinbonusmultiplier");
		string[] increments = MVController.Instance().getStringMasterValueBasedOnKey("DaboWheelPaidRewardIncrement").Split(',');
		float first = float.Parse(increments[0], System.Globalization.CultureInfo.InvariantCulture), second = float.Parse(increments[1], System.Globalization.CultureInfo.InvariantCulture);
		int command = int.Parse(MVController.Instance().getStringMasterValueBasedOnKey("DaboWheelBaseReward").Split(',')[0]);

		float[] factor = { 1, first, first * second, first * second };
		for (int spin = 1; spin <= 4; spin++)
		{
			hud.COUNTER_SPIN = spin;
			hud.isPaidSpin = false;
			hud.SetSpinProbability();
			Assert.Equal(Mathf.RoundToInt(command * factor[spin - 1]), hud.commandBaseValue);
			Assert.Equal(hud.commandBaseValue.ToString(), hud.commandBaseValueText1.text);
		}
		hud.isPaidSpin = true;
		hud.SetSpinProbability();
		Assert.Equal(Mathf.RoundToInt(command * first * second * bonus), hud.commandBaseValue);
	}

	// ---- the daily reward ----

	[Fact]
	public void Claim_the_daily_reward_once_a_day()
	{
		TestWorld.Player();
		TestWorld.RunUntil(() => false, 120);
		Hud hud = Meta.Hud;
		hud._commandTotal = 10000; hud._CollectibleCommand = 100; hud._CollectibleDilithium = 10;
		Cost day1 = GameInfoController.Instance().GetDailyRewardDataList()[0].rewards;

		// The launch's first ship view opens the calendar by itself: the first day's reward waits.
		GameObject calendar = DailyRewardManager.Instance().dailyRewardPopup;
		Assert.True(calendar != null && calendar.transform.Find("Days/Day1/Current").gameObject.activeSelf);
		Meta.Logged(); // the boot's (this test waits for the calendar the boot opens)
		Meta.Find(calendar, "ClaimButton").Press();
		Meta.Run();
		Assert.Equal(100 + day1.command, hud._CollectibleCommand);
		Assert.Equal(10 + day1.dilithium, hud._CollectibleDilithium);
		Assert.Equal(1, int.Parse(SessionCommon.Instance().GetValue(SessionCommon.KEY_DAILYREWARD_DAY).ToString()));
		Assert.True(DailyRewardManager.Instance().dailyRewardPopup == null);

		// Again the same day, from Quark's calendar: day 1 shows claimed, the claim button is off.
		Meta.HudButton(Meta.Quark).Press();
		Meta.Find(hud.quarkPrefab, "Calendar").Press();
		calendar = DailyRewardManager.Instance().dailyRewardPopup;
		Assert.True(calendar.transform.Find("Days/Day1/Claimed").gameObject.activeSelf);
		Assert.True(calendar.transform.Find("Days/Day2/Current").gameObject.activeSelf);
		Assert.False(Meta.Find(calendar, "ClaimButton").interactable);
		DailyRewardManager.Instance().ClaimDailyReward(); // even if called: nothing
		Assert.Equal(100 + day1.command, hud._CollectibleCommand);
		Meta.Find(calendar, "CloseButton").Press();
		Meta.Run();
		Assert.True(DailyRewardManager.Instance().dailyRewardPopup == null);
	}

	// ---- quests ----

	[Fact]
	public void Claim_a_finished_quest()
	{
		Hud hud = Meta.Player();
		hud._commandTotal = 10000; hud._CollectibleCommand = 100;
		Quest quest = GameInfoController.Instance().GetQuestDataDict()["o1101"]; // build a room
		QuestManager.Instance().checkRoomConstruct(null); // a room built

		Meta.HudButton(Meta.Quests).Press();
		Meta.Run();
		Transform row = QuestManager.Instance().questPanel.transform.Find("Scroll View/Viewport/Content/o1101");
		Button claim = Meta.Find(row.gameObject, "ClaimButton");
		Assert.True(claim.interactable);
		claim.Press();
		Meta.Run();
		Assert.Equal(100 + quest.rewards.command, hud._CollectibleCommand);
		Assert.Contains("o1101", QuestManager.Instance().claimedQuestList.Cast<string>());
		Assert.DoesNotContain(QuestManager.Instance().getUnclaimedList(), q => q.code == "o1101");
		Assert.Null(QuestManager.Instance().questPanel.transform.Find("Scroll View/Viewport/Content/o1101"));

		Meta.Find(QuestManager.Instance().questPanel, "CloseButton").Press();
		Meta.Run();
		Assert.True(QuestManager.Instance().questPanel == null);
	}

	// ---- the leaderboard ----

	[Fact]
	public void See_the_leaderboard_from_the_game_server()
	{
		Hud hud = Meta.Player();
		using (var web = new System.Net.Http.HttpClient())
			foreach (var (user, points) in new[] { ("ada", 40), ("bob", 70) })
				web.GetStringAsync(EngineSettings.ServerUrl + "users/savescore.json?username=" + user + "&points=" + points + "&level=3").Wait();
		Meta.UpToSocial(hud);
		hud._rankPoints = 55;
		hud.StartCoroutine(SKApiHandler.Instance.UpdateUserRankPoints(hud._rankPoints, 2)); // the player's own score
		Meta.Run(5);

		Meta.HudButton(Meta.Social).Press();
		LeaderboardUI board = hud.socialActivityScreen.GetComponentInChildren<LeaderboardUI>();
		Assert.True(TestWorld.RunUntil(() => board.transform.Find("Heading").gameObject.activeSelf, 100));
		Assert.Equal(new[] { "bob", SessionManager.Instance().getUser(), "ada" }, board.allPlayersPVPRankInfo.Select(p => p.id).ToArray());
		Assert.Equal(2, hud._publicRank);
		// The others' rows; the player has the fixed bar with the rank the server gives.
		Assert.Equal(new[] { "1", "3" }, board.pvpPlayerRankItemHolder.Cast<Transform>().Select(r => r.GetComponent<PlayerPVPRankItem>().playerRank.text));
		Assert.Equal("2", board.transform.Find("PlayerBar/Rank").GetComponent<Text>().text);

		// Closed and opened again: the rows are asked for again, not added twice.
		hud.socialCloseButton.GetComponent<Button>().Press();
		Meta.Run();
		Meta.HudButton(Meta.Social).Press();
		Assert.True(TestWorld.RunUntil(() => board.transform.Find("Heading").gameObject.activeSelf, 100));
		Meta.Run();
		Assert.Equal(2, board.pvpPlayerRankItemHolder.childCount);
	}

	// ---- settings ----

	[Fact]
	public void Change_each_setting_and_the_language()
	{
		Hud hud = Meta.Player();
		Meta.Settings.Press();
		Meta.Run();
		Settings settings = hud.go_SettingPanel.GetComponent<Settings>();
		Assert.True(settings.supportPanel.activeSelf);
		settings.transform.Find("ContentHolder/Frame/Tabs/Options").GetComponent<Toggle>().Flip(true);
		Assert.True(settings.optionPanel.activeSelf && !settings.supportPanel.activeSelf);

		foreach (var (toggle, key) in new[] { (settings.vibrationToggle, "Vibration"), (settings.notificationToggle, "Notification"), (settings.musicToggle, "Music"), (settings.sfxToggle, "sfx") })
		{
			Assert.True(toggle.isOn); // a fresh install: everything on
			toggle.Flip(false);
			Assert.Equal(0, PlayerPrefs.GetInt(key));
			toggle.Flip(true);
			Assert.Equal(1, PlayerPrefs.GetInt(key));
		}
		settings.vibrationToggle.Flip(false);
		settings.notificationToggle.Flip(false);
		settings.musicToggle.Flip(false);
		Assert.False(MainDriver.Instance().isVibrationEnable);
		Assert.False(MainDriver.Instance().isNotificationEnable);
		Meta.Run();

		// The language: the list opens on the HUD, French is picked and Continue keeps it.
		settings.changeLanguageButton.Press();
		Toggle french = settings.languageGO.GetComponentsInChildren<Toggle>().Single(t => t.name == "fr");
		french.Flip(true);
		Assert.Equal("fr", LocalizationManager.Instance.GetCurrentLanguage());
		Meta.Find(settings.languageGO, "PopUpBG/Continue").Press();
		Meta.Run();
		Assert.Equal("fr", PlayerPrefs.GetString("selectLang"));
		Assert.Equal("fr", SessionCommon.Instance().GetValue("language"));
		Assert.Equal(LocalizationManager.Instance.GetNameWithKey("fr"), settings.selectedLang.text);

		// Closed; opened again it shows what was chosen.
		Meta.Find(hud.go_SettingPanel, "ContentHolder/Frame/Close").Press();
		Meta.Run();
		Assert.True(hud.go_SettingPanel == null);
		Meta.Settings.Press();
		settings = hud.go_SettingPanel.GetComponent<Settings>();
		Assert.False(settings.musicToggle.isOn || settings.vibrationToggle.isOn || settings.notificationToggle.isOn);
		Assert.True(settings.sfxToggle.isOn);
		Meta.Run();
	}

	[Fact]
	public void A_new_profile_name_and_avatar_are_kept_when_the_game_is_quit_and_started_again()
	{
		Hud hud = Meta.Player();
		Meta.HudButton("HudPanel/HUD Info Box/ProfilePanel").Press();
		Meta.Run();
		GameObject profile = hud.transform.Find("GetPlayerName(Clone)").gameObject;
		profile.transform.Find("PopUpBG/InputField").GetComponent<InputField>().text = "Nova";
		Button avatar = Meta.Find(profile, "PopUpBG/Scroll View/Viewport/Content/avatar1");
		string code = avatar.GetComponent<Image>().sprite.name;
		avatar.Press();
		Meta.Find(profile, "PopUpBG/Continue").Press();
		Meta.Run();
		Assert.Equal(("Nova", code), (hud.GetProfileName(), hud.GetProfileCode()));

		TestWorld.Restart(EngineSettings.PersistentDataPath);
		ShipJobTests.Stand();
		Assert.Equal(("Nova", code), (Meta.Hud.GetProfileName(), Meta.Hud.GetProfileCode()));
	}

	// ---- rules ----

	[Fact]
	public void Dilithium_cost_is_paid_in_dilithium_alone_otherwise_command_research_and_power_must_all_cover()
	{
		Hud hud = Meta.Player();
		hud._CollectibleCommand = 100; hud._CollectibleResearch = 100; hud._CollectiblePower = 100; hud._CollectibleDilithium = 5;
		Assert.True(hud.HasEnoughResources(999, 999, 999, 5));
		Assert.False(hud.HasEnoughResources(0, 0, 0, 6));
		Assert.True(hud.HasEnoughResources(100, 100, 100, 0));
		Assert.False(hud.HasEnoughResources(100, 101, 100, 0));
		Assert.False(hud.HasEnoughResources(100, 100, 101, -1));
	}

	[Fact]
	public void The_special_offer_counts_as_bought_only_at_exactly_one()
	{
		Meta.Player();
		SessionCommon common = SessionCommon.Instance();
		Assert.False(common.IsSpecialOfferPurchased());
		common.SaveSpecialOfferPurchased();
		Assert.True(common.IsSpecialOfferPurchased());
		Hashtable data = common.GetCommonHashData();
		foreach (object key in new ArrayList(data.Keys))
			if (data[key] is int v && v == 1 && key.ToString().ToLower().Contains("offer")) data[key] = 2;
		Assert.False(common.IsSpecialOfferPurchased());
	}

	[Fact]
	public void Analytics_records_are_kept_and_sent_to_the_game_server()
	{
		Meta.Player();
		string name = ((string[])typeof(STAnalytics).GetField("EventNames", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(STAnalytics.Instance()))[(int)STAnalytics.EVENT_NAME.DABOWHEEL_PURCHASE];
		STAnalytics.Instance().OnSessionStart(STAnalytics.ANALYTICS_TYPE.SK);
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.DABOWHEEL_PURCHASE, new Dictionary<string, object> { { "Dilithium_Cost", 5 } });
		string kept = File.ReadAllText(Path.Combine(Application.persistentDataPath, "AnalyticsData", "data.xml"));
		Assert.Contains(name, kept);

		STAnalytics.Instance().OnSessionEnd(STAnalytics.ANALYTICS_TYPE.SK);
		STAnalytics.Instance().OnSessionStart(STAnalytics.ANALYTICS_TYPE.SK); // the next launch sends what was kept
		string inbox = Path.Combine(EngineSettings.PersistentDataPath, "server", "analytics");
		Assert.True(TestWorld.RunUntil(() => Directory.Exists(inbox) && Directory.GetFiles(inbox).Any(f => File.ReadAllText(f).Contains(name)), 100));
	}
}
