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
/// The Loader scene's objects that the shop and meta screens reach (MainDriver with its session
/// manager, the SK handler, Facebook, the ad objects, the HUD canvas and the alerts object), the
/// master data read as the boot reads it, and a new player's session. The HUD's inspector
/// references (labels, bars, buttons, panels) are given plain objects, as the prefab would.
/// </summary>
static class MetaWorld
{
	public static Hud Hud => global::Hud.Instance();

	public static void Start([System.Runtime.CompilerServices.CallerFilePath] string here = "")
	{
		TestWorld.Fresh();
		// Built outside the tree (own artifacts folder), the data folder is found from this file.
		if (!File.Exists(System.IO.Path.Combine(EngineSettings.DataDir, "gameinfo.json")))
			EngineSettings.DataDir = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(here), "../../data"));
		TestWorld.StartServer();
		EngineLoop.Batch(() =>
		{
			new GameObject("LoadingCanvas", typeof(RectTransform), typeof(Canvas), typeof(TweenAnimationManager));
			GameObject driver = new GameObject("MainDriver", typeof(MainDriver), typeof(SessionManager));
			driver.GetComponent<MainDriver>().enabled = false; // no boot: the test loads what the boot would
			Child(driver, "SkApiHandler", typeof(SKApiHandler));
			Child(driver, "Facebook", typeof(FacebookManager));
			Child(driver, "IronSourceAds", typeof(ShowRewardedVideoScript), typeof(ShowOfferwallScript));
			GameObject hud = new GameObject("CommonHUDCanvas", typeof(RectTransform), typeof(Canvas), typeof(Hud));
			Path(hud, "InGameAlerts", typeof(Image), typeof(PopUp), typeof(StorePopUp));
			Path(hud, "HUD BottomPanel", typeof(HUDBottomPanel));
			foreach (string b in new[] { "UI_SYSTEM", "UI_FLEET", "UI_SHIP", "UI_QUARK", "UI_STORE_TITLE" })
				Path(hud, "HUD BottomPanel/" + b + "/CounterBg");
			Path(hud, "HUD BottomPanel/UI_FLEET/DamagedShipIndicator");
			Path(hud, "StorePanelRoot/StorePanel", typeof(Animator));
			foreach (string t in new[] { "ShipName", "HP/count", "SP/count", "Photons/count", "Phasers/count" })
				Path(hud, "PVP_ShipInfoBox/" + t, typeof(Text));
			Path(hud, "FireAlertPanel");
			Path(hud, "SpinWheelBackground");
			foreach (string r in new[] { "CommandBtn", "PowerBtn", "ResearchBtn" })
				Path(hud, "HudPanel/ResourcePanel/" + r + "/MaxLimitText");
		});
		EngineLoop.Frame(); // SessionManager.Start: session folders and user
		MainDriver.Instance()._dictInAppProductsLocalizedData = new Dictionary<string, string>(); // the store fills it
		// The room store of the HUD's store panel; its rows (prefabs) are not written.
		RoomStore roomStore = Hud.roomStorePanel.AddComponent<RoomStore>();
		roomStore.roomthumbnailDict = new Dictionary<string, RoomThumbnail>();

		Hud._commandTotal = Hud._researchTotal = Hud._powerTotal = 1000; // storage: the shop sizes its packs by it
		// The language texts, as the localization pack registers them.
		ResourceDatabase.Instance().UpdateTextAssetDatabase(Directory.GetFiles(System.IO.Path.Combine(EngineSettings.DataDir, "bundles", "localization"), "*.json")
			.Select(f => new TextAsset(System.IO.Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f))).ToArray());
		GameInfoController.Instance().ReadGameInfo(System.IO.Path.Combine(EngineSettings.DataDir, "gameinfo.json"));
		SessionCommon.Instance().AddDefaultDataToHash();

		// A returning player: every tutorial done.
		TutorialSessionSavedData.Instance().LoadTutorialData(true);
		foreach (string key in new[] { Const.TUTORIAL_SHIPVIEW_COMPLETED, Const.TUTORIAL_FLEETSETUP_COMPLETED, Const.TUTORIAL_SYS_COMPLETED, Const.TUTORIAL_AM_COMPLETED, Const.TUTORIAL_PVP_COMPLETED })
			TutorialSessionSavedData.Instance().SaveTutorialData(key, true);
		// The sound manager prefab of the common pack.
		// The prefabs of the common pack that the code takes from the resource database: the sound
		// manager and the hidden child that carries a label's key for language changes.
		ResourceDatabase.Instance().UpdatePrefabDatabase("Common", new[]
		{
			EngineLoop.Prefab("SoundManager", go => go.AddComponent<SoundManager>().musicClips = new AudioClip[Enum.GetValues(typeof(SoundManager.SOUND_ID)).Length + 1]),
			EngineLoop.Prefab("LocalizeText", null),
		});

		Hud h = Hud;
		FillReferences(h);
		foreach (string counter in new[] { "SystemCounter", "FleetCounter", "ShipViewCounter", "QuarkCounter", "StoreCounter", "QuestCounter", "AchievementCounter", "SocialCounter" })
			Path((GameObject)typeof(Hud).GetField(counter).GetValue(h), counter, typeof(Text));
		Path(h.counterOnBuildBtn, "ShipViewCounter", typeof(Text));
		Path(h.connectingToStoreTextPanel, "Text", typeof(Text), typeof(AddEllipsesScript));
		Path(h.purchaseContent, "purchaseContent");
		foreach (string icon in new[] { "Command", "Power", "Research", "Dilithium", "Probe" })
			Path(h.ShopResourceIcon, icon);
		foreach (GameObject tab in new[] { h.counterOnCommand, h.counterOnResearch, h.counterOnPower, h.counterOnOther })
			Path(tab, "Text", typeof(Text));
		h.mvController = MVController.Instance();
		h.bUpdateStorageValues = true;
		h._currentLevel = 1;
		h._currentXPTotal = STGameManager.Instance().GetLevelData(1).points;
		h.shopDatafullString = MVController.Instance().getStringMasterValueBasedOnKey("Officerpackdata");
		h.officerPackCodes = MVController.Instance().getStringMasterValueBasedOnKey("officerpackcodes");
	}

	/// <summary>Sets a master value for this test, as the server's gameinfo would hold it.</summary>
	public static void Master(string key, string value) => GameInfoController.Instance().GetMasterValuesHash()[key] = value;

	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>The object at the '/' path under root, made where missing; the components go on the last.</summary>
	public static GameObject Path(GameObject root, string path, params Type[] components)
	{
		Transform t = root.transform;
		foreach (string part in path.Split('/'))
		{
			Transform next = t.Find(part);
			if (next == null) next = Child(t.gameObject, part, typeof(RectTransform)).transform;
			t = next;
		}
		foreach (Type c in components)
			if (t.gameObject.GetComponent(c) == null) t.gameObject.AddComponent(c);
		return t.gameObject;
	}

	/// <summary>Every unset public label, image, button, toggle, animator or object field gets a child object holding it.</summary>
	public static void FillReferences(MonoBehaviour owner)
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(owner) is UnityEngine.Object o && o != null) continue;
			Type t = f.FieldType;
			if (t == typeof(GameObject))
				f.SetValue(owner, Child(owner.gameObject, f.Name, typeof(RectTransform)));
			else if (t == typeof(Text) || t == typeof(Image) || t == typeof(Button) || t == typeof(Toggle) || t == typeof(Animator) || t == typeof(Transform))
				f.SetValue(owner, t == typeof(Transform) ? Child(owner.gameObject, f.Name).transform : (object)Child(owner.gameObject, f.Name, typeof(RectTransform), t).GetComponent(t));
			else if (t == typeof(Button) || t == typeof(Toggle))
				continue;
		}
		if (owner is Hud hud && hud.SpinWheelButton.GetComponent<Animator>() == null) hud.SpinWheelButton.gameObject.AddComponent<Animator>();
	}

	/// <summary>
	/// Runs a step of the game up to the first popup or animation it instantiates from Resources:
	/// those prefabs are not written, and the engine refuses to instantiate null. Any other
	/// exception fails the test.
	/// </summary>
	public static void UntilPrefab(Action step)
	{
		Exception e = Record.Exception(step);
		if (e != null && !(e is ArgumentException && e.Message.Contains("instantiate is null"))) throw new Exception("step failed", e);
	}

	/// <summary>The spin wheel object of the Quark window (its prefab is not written).</summary>
	public static SpinWheel SpinWheelObject()
	{
		GameObject go = null;
		EngineLoop.Batch(() =>
		{
			go = Child(Hud.gameObject, "SpinWheel", typeof(RectTransform));
			Path(go, "CostIcon/BuySpinText", typeof(Text));
			Path(go, "Wheel/Controller/Spin/Text", typeof(Text));
			go.AddComponent<SpinWheel>().watchVideoButton = Path(go, "WatchVideo", typeof(Button)).GetComponent<Button>();
		});
		return go.GetComponent<SpinWheel>();
	}
}

public class MetaTests
{
	// ---- rules ----

	[Fact]
	public void Spin_multiplier_is_one_then_first_increment_then_both_and_paid_spins_add_the_bonus()
	{
		MetaWorld.Start();
		MetaWorld.Master("DaboWheelPaidRewardIncrement", "1.5,2");
		MetaWorld.Master("DaboWheelBaseReward", "100,100,100,100,100,100");
		MetaWorld.Master("paidspinbonusmultiplier", "2");
		Hud hud = MetaWorld.Hud;

		int[] expected = { 100, 150, 300, 300 };
		for (int spin = 1; spin <= 4; spin++)
		{
			hud.COUNTER_SPIN = spin;
			hud.isPaidSpin = false;
			hud.SetSpinProbability();
			Assert.Equal(expected[spin - 1], hud.commandBaseValue);
			Assert.Equal(expected[spin - 1].ToString(), hud.commandBaseValueText1.text);
		}
		hud.isPaidSpin = true;
		hud.SetSpinProbability();
		Assert.Equal(600, hud.probeBaseValue);
	}

	[Fact]
	public void Dilithium_cost_is_paid_in_dilithium_alone_otherwise_command_research_and_power_must_all_cover()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		hud._CollectibleCommand = 100; hud._CollectibleResearch = 100; hud._CollectiblePower = 100; hud._CollectibleDilithium = 5;
		Assert.True(hud.HasEnoughResources(999, 999, 999, 5));
		Assert.False(hud.HasEnoughResources(0, 0, 0, 6));
		Assert.True(hud.HasEnoughResources(100, 100, 100, 0));
		Assert.False(hud.HasEnoughResources(100, 101, 100, 0));
		Assert.False(hud.HasEnoughResources(100, 100, 101, -1));
	}

	[Fact]
	public void A_video_reward_for_an_extra_spin_is_granted_once()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		hud.go_closeButton = MetaWorld.SpinWheelObject().gameObject;
		int quark = hud.COUNTER_QUARK;

		PlacementVideoReward.Instance().sourceType = RewardScreenType.SPIN_WHEEL;
		PlacementVideoReward.Instance().CheckAndRewardOnVideoCompleteSuccess();
		Assert.Equal(quark + 1, hud.COUNTER_QUARK);
		Assert.True(hud.isBuySpin);
		Assert.Equal(1, hud.spinWheelCount);
		Assert.Equal(RewardScreenType.NONE, PlacementVideoReward.Instance().sourceType);

		PlacementVideoReward.Instance().CheckAndRewardOnVideoCompleteSuccess();
		Assert.Equal(quark + 1, hud.COUNTER_QUARK);
		Assert.Equal(1, hud.spinWheelCount);
	}

	[Fact]
	public void The_special_offer_counts_as_bought_only_at_exactly_one()
	{
		MetaWorld.Start();
		SessionCommon common = SessionCommon.Instance();
		Assert.False(common.IsSpecialOfferPurchased());
		common.SaveSpecialOfferPurchased();
		Assert.True(common.IsSpecialOfferPurchased());
		Hashtable data = common.GetCommonHashData();
		foreach (object key in new ArrayList(data.Keys))
			if (data[key] is int v && v == 1 && key.ToString().ToLower().Contains("offer")) data[key] = 2;
		Assert.False(common.IsSpecialOfferPurchased());
	}

	// ---- jobs ----

	[Fact]
	public void Spin_the_wheel_free_paid_and_for_a_video()
	{
		MetaWorld.Start();
		MetaWorld.Master("DaboWheelPaidRewardIncrement", "1.5,2");
		MetaWorld.Master("DaboWheelBaseReward", "100,100,100,10,100,1");
		MetaWorld.Master("AdDaboowheel", "1,2");
		Hud hud = MetaWorld.Hud;
		SpinWheel wheel = MetaWorld.SpinWheelObject();
		hud.go_closeButton = wheel.gameObject;
		hud._CollectibleCommand = 100; hud._CollectibleDilithium = 20;

		// free spin: landing on slot 2 pays command at the base value
		hud.COUNTER_SPIN = 1;
		hud.SetSpinProbability();
		wheel.OnFinishSpinning(2);
		Assert.Equal(200, hud._CollectibleCommand);

		// paid spin: the cost in dilithium, and the next landing pays dilithium
		int cost = MVController.Instance().getMasterValueBasedOnKey("DaboWheelPaidSpinCost");
		wheel.BuySpinWheel();
		Assert.Equal(20 - cost, hud._CollectibleDilithium);
		Assert.True(hud.isPaidSpin);
		wheel.OnFinishSpinning(8);
		Assert.Equal(20 - cost + hud.dilithiumBaseValue, hud._CollectibleDilithium);

		// a spin for a video: the ad stand-in has no video, so no spin is granted
		int quark = hud.COUNTER_QUARK;
		MetaWorld.UntilPrefab(() => wheel.WatchVideoForfreeSpin());
		Assert.Equal(quark, hud.COUNTER_QUARK);
		Assert.False(hud.isBuySpin);
		EngineLoop.RunFrames(5);
	}

	[Fact]
	public void Claim_the_daily_reward_once_a_day()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		hud._CollectibleCommand = 100; hud._CollectibleDilithium = 10;
		DailyRewardManager daily = DailyRewardManager.Instance();
		Assert.True(daily.CanPopUp());

		MetaWorld.UntilPrefab(daily.ClaimDailyReward); // day 1: 50 command, 1 dilithium
		Assert.Equal(150, hud._CollectibleCommand);
		Assert.Equal(11, hud._CollectibleDilithium);
		Assert.Equal(1, hud.currentDailyRewardDay);
		Assert.False(daily.CanPopUp());

		MetaWorld.UntilPrefab(daily.ClaimDailyReward); // the same day again: nothing
		Assert.Equal(150, hud._CollectibleCommand);
		Assert.Equal(1, int.Parse(SessionCommon.Instance().GetValue(SessionCommon.KEY_DAILYREWARD_DAY).ToString()));
	}

	[Fact]
	public void Claim_a_finished_quest()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		hud._CollectibleCommand = 100;
		QuestManager quests = QuestManager.Instance();
		quests.initQuests();
		quests.checkRoomConstruct(null); // "build a room": done
		Assert.Contains("o1101", quests.completedQuestList.Cast<string>());

		// The quest panel and its row (prefabs not written).
		QuestItem item = null;
		EngineLoop.Batch(() =>
		{
			GameObject panel = MetaWorld.Child(hud.gameObject, "QuestPanel", typeof(RectTransform), typeof(QuestUIManager));
			MetaWorld.FillReferences(panel.GetComponent<QuestUIManager>());
			quests.questUIManager = panel;
			Transform content = panel.GetComponent<QuestUIManager>().questContentPanel.transform;
			GameObject row = MetaWorld.Child(content.gameObject, "o1101", typeof(RectTransform));
			item = row.AddComponent<QuestItem>();
			MetaWorld.FillReferences(item);
			MetaWorld.Path(item.ClaimButton, "Text", typeof(Text));
			item.ClaimButton.AddComponent<Button>();
			item.rewards = new List<GameObject>();
			for (int i = 0; i < 6; i++)
			{
				GameObject slot = MetaWorld.Child(row, "Reward" + i, typeof(RectTransform), typeof(Image));
				MetaWorld.Path(slot, "Value", typeof(Text));
				item.rewards.Add(slot);
			}
		});
		item.isCompleted = true;
		item.Init(GameInfoController.Instance().GetQuestDataDict()["o1101"]);
		Assert.True(item.ClaimButton.GetComponent<Button>().interactable);

		MetaWorld.UntilPrefab(() => item.ClaimButton.GetComponent<Button>().onClick.Invoke());
		Assert.Equal(150, hud._CollectibleCommand);
		Assert.Contains("o1101", quests.claimedQuestList.Cast<string>());
		Assert.DoesNotContain(quests.getUnclaimedList(), q => q.code == "o1101");
	}

	[Fact]
	public void See_the_leaderboard_from_the_game_server()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		using (var web = new System.Net.Http.HttpClient())
			foreach (var (user, points) in new[] { ("ada", 40), ("bob", 70) })
				web.GetStringAsync(EngineSettings.ServerUrl + "users/savescore.json?username=" + user + "&points=" + points + "&level=3").Wait();
		hud._rankPoints = 55;
		hud.StartCoroutine(SKApiHandler.Instance.UpdateUserRankPoints(hud._rankPoints, 2)); // the player's own score
		TestWorld.RunUntil(() => false, 5);

		ResourceDatabase.Instance().UpdatePrefabDatabase("Leaderboard", new[] { EngineLoop.Prefab("PlayerRankContent", go =>
		{
			PlayerPVPRankItem row = go.AddComponent<PlayerPVPRankItem>();
			MetaWorld.FillReferences(row);
		}) });
		GameObject board = new GameObject("Leaderboard", typeof(RectTransform));
		board.SetActive(false);
		LeaderboardUI ui = board.AddComponent<LeaderboardUI>();
		ui.pvpPlayerRankItemHolder = MetaWorld.Child(board, "Holder", typeof(RectTransform)).transform;
		GameObject heading = MetaWorld.Child(board, "Heading");
		GameObject mine = MetaWorld.Child(board, "Mine", typeof(RectTransform));
		PlayerPVPRankItem mineItem = mine.AddComponent<PlayerPVPRankItem>();
		MetaWorld.FillReferences(mineItem);
		typeof(LeaderboardUI).GetField("loadingIndicator", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ui, MetaWorld.Child(board, "Loading"));
		typeof(LeaderboardUI).GetField("heading", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ui, heading);
		typeof(LeaderboardUI).GetField("currentPlayerInfoBar", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ui, mineItem);

		board.SetActive(true); // OnEnable asks the server
		Assert.True(TestWorld.RunUntil(() => heading.activeSelf, 100));
		Assert.Equal(new[] { "bob", SessionManager.Instance().getUser(), "ada" }, ui.allPlayersPVPRankInfo.Select(p => p.id).ToArray());
		Assert.Equal(2, hud._publicRank);
		Assert.Equal(2, ui.pvpPlayerRankItemHolder.childCount); // the others' rows; the player has the fixed bar
	}

	[Fact]
	public void Change_each_setting_and_the_language()
	{
		MetaWorld.Start();
		GameObject screen = new GameObject("Settings", typeof(RectTransform));
		screen.SetActive(false); // its prefab's panels are not written: the toggles are used as the screen wires them
		Settings settings = screen.AddComponent<Settings>();
		MetaWorld.FillReferences(settings);

		foreach (var (toggle, action, key) in new (Toggle, Action, string)[]
		{
			(settings.vibrationToggle, settings.VibrationToggle, "Vibration"),
			(settings.notificationToggle, settings.NotificationToggle, "Notification"),
			(settings.musicToggle, settings.MusicToggle, "Music"),
			(settings.sfxToggle, settings.SFXToggle, "sfx"),
		})
		{
			toggle.isOn = false; action();
			Assert.Equal(0, PlayerPrefs.GetInt(key));
			toggle.isOn = true; action();
			Assert.Equal(1, PlayerPrefs.GetInt(key));
		}
		settings.vibrationToggle.isOn = false; settings.VibrationToggle();
		settings.notificationToggle.isOn = false; settings.NotificationToggle();
		Assert.False(MainDriver.Instance().isVibrationEnable);
		Assert.False(MainDriver.Instance().isNotificationEnable);

		GameObject panel = new GameObject("LanguagePanel", typeof(RectTransform));
		panel.SetActive(false);
		LanguageSelection language = panel.AddComponent<LanguageSelection>();
		language.OnClickLanguageToggle("fr", panel);
		language.OnClickOk();
		Assert.Equal("fr", PlayerPrefs.GetString("selectLang"));
		Assert.Equal("fr", SessionCommon.Instance().GetValue("language"));
	}

	[Fact]
	public void Analytics_records_are_kept_and_sent_to_the_game_server()
	{
		MetaWorld.Start();
		string name = ((string[])typeof(STAnalytics).GetField("EventNames", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(STAnalytics.Instance()))[(int)STAnalytics.EVENT_NAME.DABOWHEEL_PURCHASE];
		STAnalytics.Instance().OnSessionStart(STAnalytics.ANALYTICS_TYPE.SK);
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.SK, STAnalytics.EVENT_NAME.DABOWHEEL_PURCHASE, new Dictionary<string, object> { { "Dilithium_Cost", 5 } });
		string kept = File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "AnalyticsData", "data.xml"));
		Assert.Contains(name, kept);

		STAnalytics.Instance().OnSessionEnd(STAnalytics.ANALYTICS_TYPE.SK);
		STAnalytics.Instance().OnSessionStart(STAnalytics.ANALYTICS_TYPE.SK); // the next launch sends what was kept
		string inbox = System.IO.Path.Combine(EngineSettings.PersistentDataPath, "server", "analytics");
		Assert.True(TestWorld.RunUntil(() => Directory.Exists(inbox) && Directory.GetFiles(inbox).Length > 0, 100));
		string sent = string.Join("\n", Directory.GetFiles(inbox).Select(File.ReadAllText));
		Assert.Contains(name, sent);
	}
}
