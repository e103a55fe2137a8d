using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Meta jobs on the MetaWorld setup: an officer pack bought and opened, an achievement claimed,
/// a level-up with the rate-me prompt, sharing while signed out, the shortage popup and a
/// refused spin video. The popups the code instantiates are handed in as minimal templates.
/// </summary>
public class MetaJobTests
{
	/// <summary>A shop row of the store screen (its prefab is not written) showing the master data's item.</summary>
	static ShopItem Item(string code)
	{
		StructShopDetail detail = GameInfoController.Instance().GetShopStructDetailList().First(d => d.code == code);
		ShopItem item = null;
		EngineLoop.Batch(() =>
		{
			GameObject row = MetaWorld.Child(MetaWorld.Hud.gameObject, "ShopItem", typeof(RectTransform));
			item = row.AddComponent<ShopItem>();
			MetaWorld.FillReferences(item);
			MetaWorld.Path(item.dilithiumButton.gameObject, "Amount", typeof(Text));
			MetaWorld.Path(item.packcostButton.gameObject, "Amount", typeof(Text));
			MetaWorld.Path(item.claimButton.gameObject, "Cost", typeof(Text));
		});
		item.SetData(detail);
		return item;
	}

	/// <summary>The generic one-button alert of PopUp: title, text and buttons under Panel.</summary>
	static void AlertTemplate(string name = "AlertWithOneButton_New")
	{
		Resources.StandInPrefabs["Prefabs/Common/" + name] = EngineLoop.Prefab(name, go =>
		{
			go.AddComponent<RectTransform>();
			MetaWorld.Path(go, "Background");
			foreach (string t in new[] { "Panel/titleText", "Panel/descText", "Panel/Button1/Text", "Panel/Button2/Text", "Panel/Button3/Text" })
				MetaWorld.Path(go, t, typeof(Text));
			foreach (string b in new[] { "Panel/Button1", "Panel/Button2", "Panel/Button3" })
				MetaWorld.Path(go, b, typeof(Button));
		});
	}

	/// <summary>The HUD's side button panel with the buttons its Start looks up.</summary>
	static void SideButtons(Hud hud)
	{
		EngineLoop.Batch(() =>
		{
			GameObject side = MetaWorld.Child(hud.gameObject, "SideButtons", typeof(RectTransform));
			foreach (string b in new[] { "Settings Button ", "Officer Button", "Build Button", "Abort Button", "Ship Button" })
				MetaWorld.Path(MetaWorld.Child(side, b, typeof(RectTransform), typeof(Image), typeof(Button)), "Frame", typeof(Image));
			MetaWorld.Path(side, "Build Button/CounterBg", typeof(Image));
			MetaWorld.Path(side, "Build Button/CounterBg/ShipViewCounter", typeof(Text));
			hud.go_SideButtonPanel = side.AddComponent<HUDSideButtonPanel>();
		});
	}

	// ---- J19 ----

	[Fact]
	public void Buy_an_officer_pack_with_dilithium_and_open_it()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		bool links = false;
		MainDriver.Instance()._downloadManager.UpdateAssetbundleLinks(() => links = true);
		Assert.True(TestWorld.RunUntil(() => links, 200));

		// The HUD parts a pack purchase touches, and the reveal screen the store holds.
		ShopPurchaseController reveal = null;
		EngineLoop.Batch(() =>
		{
			SideButtons(hud);
			hud.specialOfferManager = MetaWorld.Child(hud.gameObject, "SpecialOffer", typeof(RectTransform)).AddComponent<SpecialOfferManager>();
			GameObject screen = MetaWorld.Child(hud.gameObject, "PurchasedOfficers", typeof(RectTransform));
			MetaWorld.Child(screen, "Next", typeof(RectTransform), typeof(Button));
			MetaWorld.Child(screen, "Share", typeof(RectTransform));
			reveal = screen.AddComponent<ShopPurchaseController>();
			reveal.purchaseContent = hud.purchaseContent.transform;
		});
		Resources.StandInPrefabs["Prefabs/Common/OfficerPack"] = EngineLoop.Prefab("OfficerPack", go =>
		{
			go.AddComponent<RectTransform>();
			PackOpen pack = go.AddComponent<PackOpen>();
			MetaWorld.FillReferences(pack);
			pack.anim = go.AddComponent<Animator>();
		});
		EngineLoop.Frame();

		ShopController.shopDataString = hud.shopDatafullString.Split('@'); // as the store's Init reads it
		ShopItem item = Item("o350"); // the medium pack: three officers for dilithium
		item.shopPurchaseController = reveal;
		int cost = int.Parse(item.shopItemDetail.packCost);
		hud._CollectibleDilithium = cost + 7;
		SessionOfficerSavedData officers = SessionOfficerSavedData.Instance();
		List<string> ownedBefore = GameInfoController.Instance().GetOfficerDataDict().Keys.Where(officers.IsPurchased).ToList();

		MetaWorld.UntilPrefab(item.BuyButtonClick);
		Assert.Equal(7, hud._CollectibleDilithium);
		List<string> gained = GameInfoController.Instance().GetOfficerDataDict().Keys.Where(c => officers.IsPurchased(c) && !ownedBefore.Contains(c)).ToList();
		Assert.Equal(3, gained.Count); // a first pack: every officer new

		// The officers' packs are fetched, then the reveal opens with the three of them.
		Assert.True(TestWorld.RunUntil(() => reveal.purchaseContent.GetComponentInChildren<PackOpen>() != null, 300));
		PackOpen opened = reveal.purchaseContent.GetComponentInChildren<PackOpen>();
		List<string> shown = (List<string>)typeof(PackOpen).GetField("officerList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(opened);
		Assert.Equal(gained.OrderBy(c => c), shown.OrderBy(c => c));
		Assert.Equal((Color)Const.COLOR_CODE_MEDIUM_PACK, opened.packName.color);
		Assert.Equal(1, hud.purchasedCount);
	}

	// ---- J21 ----

	[Fact]
	public void Claim_an_achievement_only_past_its_target_and_only_once()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		MetaWorld.Path(hud.gameObject, "BlackBG");
		SideButtons(hud);
		MetaWorld.FillReferences(RoomStore.Instance); // opening a panel resets the store's panels
		RoomStore.Instance.officerStatsList = new List<OfficerStatsItem>();
		EngineLoop.Frame();
		hud._CollectibleCommand = 100;
		Resources.StandInPrefabs["Prefabs/Common/AchievementPanel"] = EngineLoop.Prefab("AchievementPanel", go =>
		{
			go.AddComponent<RectTransform>();
			MetaWorld.Path(go, "TitleParent/Title", typeof(Text));
			MetaWorld.Path(go, "CloseButton", typeof(Button));
			MetaWorld.Path(go, "Scroll View/Viewport/Content");
		});
		Resources.StandInPrefabs["Prefabs/Common/Achievement"] = EngineLoop.Prefab("Achievement", go =>
		{
			go.AddComponent<RectTransform>();
			MetaWorld.Path(go, "ClaimButton", typeof(Button));
			foreach (string t in new[] { "ClaimButton/Text", "AchievementTitle", "AchievementText", "ProgressText" })
				MetaWorld.Path(go, t, typeof(Text));
			MetaWorld.Path(go, "ProgressBg/ProgressBar", typeof(Image));
			AchievementItem item = go.AddComponent<AchievementItem>();
			item.rewards = Enumerable.Range(0, 6).Select(i => MetaWorld.Path(go, "Reward" + i + "/Value", typeof(Text)).transform.parent.gameObject).ToList();
			item.rewards.ForEach(r => r.AddComponent<Image>());
		});
		GameObject room = new GameObject("Room");
		room.SetActive(false);
		RoomStateMachine rsm = room.AddComponent<RoomStateMachine>();
		AchievementManager achievements = AchievementManager.Instance();
		Button Claim() => achievements.AchievementPanel.transform.Find("Scroll View/Viewport/Content/o801/ClaimButton").GetComponent<Button>();

		// "Build a room", first target 1: one room is not yet past it.
		achievements.BuildSpecificRoom(rsm);
		Assert.Equal(0, hud.COUNTER_ACHIEVEMENT);
		hud.ShowAchievements();
		Assert.False(Claim().interactable);
		achievements.CloseAchievementPanel();

		achievements.BuildSpecificRoom(rsm);
		Assert.Equal(1, hud.COUNTER_ACHIEVEMENT);
		hud.ShowAchievements();
		Assert.True(Claim().interactable);
		Claim().onClick.Invoke();
		Assert.Equal(110, hud._CollectibleCommand); // level 1 pays 10 command
		Assert.Equal(1, AchievementSessionSavedData.Instance().GetAchievementTargetIndex("o801"));
		Assert.Equal(0, hud.COUNTER_ACHIEVEMENT);
		Assert.False(Claim().interactable); // 2 rooms are not past the next target, 5

		Claim().onClick.Invoke(); // a second tap on the claimed level: nothing
		Assert.Equal(110, hud._CollectibleCommand);
		Assert.Equal(1, AchievementSessionSavedData.Instance().GetAchievementTargetIndex("o801"));
	}

	// ---- J26 ----

	[Fact]
	public void Reaching_the_level_threshold_levels_up_pays_the_level_and_asks_for_a_rating_at_the_listed_level()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		hud.gameObject.AddComponent<LevelUpUI>();
		hud.go_SocialButton.AddComponent<Button>();
		hud._CollectibleCommand = hud._CollectibleResearch = hud._CollectiblePower = 0;
		hud._CollectibleDilithium = 0;
		Resources.StandInPrefabs["Prefabs/ShipView/LevelUpPopup"] = EngineLoop.Prefab("LevelUpPopup", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Button>();
			foreach (string t in new[] { "PopUpBG/Level/LevelText", "PopUpBG/LevelTitleText", "PopUpBG/CongoText",
				"PopUpBG/Rewards Panel/Command/#count", "PopUpBG/Rewards Panel/Research/#count", "PopUpBG/Rewards Panel/Power/#count" })
				MetaWorld.Path(go, t, typeof(Text));
			MetaWorld.Path(go, "PopUpBG/UnlockedPanel/Scroll View/Viewport/Content");
			MetaWorld.Path(go, "PopUpBG/UnlockedPanel/Scroll View/Viewport/NoUnlockedItemMessage");
			MetaWorld.Path(go, "SharePanel/FBShareButton", typeof(Button));
		});
		Resources.StandInPrefabs["Prefabs/ShipView/unlockedItem"] = EngineLoop.Prefab("unlockedItem", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Image>();
			MetaWorld.Path(go, "Image", typeof(Image));
			MetaWorld.Path(go, "ItemName", typeof(Text));
		});
		Resources.StandInPrefabs["Prefabs/Common/RateMePopup"] = EngineLoop.Prefab("RateMePopup", go =>
		{
			go.AddComponent<RectTransform>();
			MetaWorld.Path(go, "Panel/titleText", typeof(Text));
			MetaWorld.Path(go, "Panel/descText", typeof(Text));
			foreach (string b in new[] { "Panel/Button1", "Panel/Button2", "Panel/Button3", "Panel/Button4", "Panel/Button5" })
				MetaWorld.Path(go, b, typeof(Button));
			MetaWorld.Path(go, "Background");
		});
		LevelDataStruct level1 = STGameManager.Instance().GetLevelData(1);
		LevelDataStruct level2 = STGameManager.Instance().GetLevelData(2);

		hud.UpdateRewardsXP(level1.points + 30); // 30 over the threshold
		Assert.Equal(2, hud._currentLevel);
		Assert.Equal(30, hud._currentXP);
		Assert.Equal(level2.points, hud._currentXPTotal);
		LevelUpUI levelUp = hud.GetComponent<LevelUpUI>();
		Assert.NotNull(levelUp.levelUpPopup);
		Assert.Equal(level1.rewards.command, hud._CollectibleCommand); // the level left pays out
		Assert.Equal(level1.rewards.dilithium, hud._CollectibleDilithium);

		// OK once the animation has ended: the popup closes and, level 2 being listed, the rating prompt opens.
		levelUp.LevelUpAnimationEnded();
		levelUp.levelUpPopup.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(1, hud._rateMeIndex);
		Assert.NotNull(hud.rateMePopup);
		hud.rateMePopup.transform.Find("Panel/Button5").GetComponent<Button>().onClick.Invoke(); // close
		Assert.Equal(1, int.Parse(SessionCommon.Instance().GetValue(SessionCommon.KEY_RATE_ME_INDEX).ToString()));
		Assert.False(hud.IsToShowRatePopUp());
	}

	// ---- J32 ----

	[Fact]
	public void Sharing_while_signed_out_is_refused_and_grants_nothing()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		hud.gameObject.AddComponent<LevelUpUI>();
		AlertTemplate();
		AlertTemplate("AlertWithOneButton_FBLogin");
		QuestManager.Instance().initQuests();
		// An achievement for sharing a PvP result, as the server's gameinfo may hold it.
		GameInfoController.Instance().GetAchievementDataDict()["o802"] = new Achievement(new System.Collections.Hashtable
		{
			{ "code", "o802" }, { "label", "ACH_SHARE" }, { "status", "1" }, { "achievementSystem", AchievementManager.SHARE_PVP_RESULT },
			{ "achievementData", "ACH_SHARE#1#D@1#5#Share a result" }, { "googleplayid", "" },
		});
		AchievementManager.Instance().Init();
		FacebookManager facebook = FacebookManager.Instance;
		Facebook.Unity.FB.Calls.Clear();
		FieldInfo pending = typeof(FacebookManager).GetField("callbackShareGame", BindingFlags.NonPublic | BindingFlags.Instance);

		// Level-up share (1) and PvP share (2): the sign-in alert instead of the share.
		foreach (int kind in new[] { 1, 2 })
		{
			facebook.ShareLinkOnFacebook(kind);
			Assert.Equal(LocalizationManager.Instance.GetText("PLEASE_LOGIN_FB_ALERT"), PopUp.Instance()._popupObject.transform.Find("Panel/descText").GetComponent<Text>().text);
			Assert.NotNull(pending.GetValue(facebook)); // the share waits for a sign-in
			PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>().onClick.Invoke();
			EngineLoop.RunFrames(10);
		}

		// The screenshot share offers a sign-in; the stand-in cancels it and the waiting share is dropped.
		facebook.ShareScreenshotOnFacebook();
		PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>().onClick.Invoke(); // "Login"
		EngineLoop.RunFrames(10);
		Assert.Null(pending.GetValue(facebook));
		Assert.DoesNotContain(Facebook.Unity.FB.Calls, c => c.StartsWith("ShareLink"));
		Assert.Contains("LogInWithReadPermissions", Facebook.Unity.FB.Calls);

		// Twitter: the sign-in fails, so the social counter is not lowered.
		bool? signedIn = null;
		TwitterManager.Instance.onLoginSuccess += s => signedIn = s;
		TwitterManager.Instance.StartLogin();
		Assert.False(signedIn);
		int social = hud.social_counters;
		hud.CheckLoginStatus();
		Assert.Equal(social, hud.social_counters);

		// Nothing that a share grants: no share quest progress, no PvP-share achievement count.
		Assert.Empty(QuestManager.Instance().completedQuestList);
		Assert.Equal(0, AchievementSessionSavedData.Instance().GetAchievedCount("o802"));
		Assert.Equal(0, hud.COUNTER_ACHIEVEMENT);
	}

	// ---- Hud.5.cs:13, shortage popup ----

	[Fact]
	public void The_shortage_popup_asks_only_for_the_shortfall_and_quick_buy_fills_it_for_dilithium()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		Resources.StandInPrefabs["Prefabs/Common/AlertwithResource"] = EngineLoop.Prefab("AlertwithResource", go =>
		{
			go.AddComponent<RectTransform>();
			MetaWorld.Path(go, "Background");
			foreach (string t in new[] { "Panel/titleText", "Panel/descText", "Panel/CostPanel/Text", "Panel/StoreButton/Text", "Panel/StoreButton/Cost/Text" })
				MetaWorld.Path(go, t, typeof(Text));
			foreach (string b in new[] { "Panel/StoreButton", "Panel/Button1", "Panel/Button2" })
				MetaWorld.Path(go, b, typeof(Button));
			foreach (string r in new[] { "command", "research", "power", "dilithium", "xp", "probe" })
				MetaWorld.Path(go, "Panel/CostPanel/Scroll View/Viewport/Content/" + r + "/" + r + "Text", typeof(Text)).transform.parent.gameObject.SetActive(false);
		});
		hud._CollectibleCommand = 320; hud._CollectibleResearch = 300; hud._CollectiblePower = 0; hud._CollectibleDilithium = 1000;

		hud.ShowInsufficientResourcePopup(500, 200, 0, 0);
		Transform content = PopUp.Instance()._popupObject.transform.Find("Panel/CostPanel/Scroll View/Viewport/Content");
		Assert.True(content.Find("command").gameObject.activeSelf);
		Assert.Equal("180", content.Find("command/commandText").GetComponent<Text>().text);
		Assert.False(content.Find("research").gameObject.activeSelf); // 300 held covers 200

		int price = new ResourceToDilithiumConversion().GetDilithiumFromResources(180, 0, 0);
		Assert.True(price > 0);
		PopUp.Instance()._popupObject.transform.Find("Panel/StoreButton").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(500, hud._CollectibleCommand);
		Assert.Equal(1000 - price, hud._CollectibleDilithium);
	}

	// ---- J23/J25, spin for a video ----

	[Fact]
	public void A_refused_spin_video_leaves_no_reward_waiting_once_its_alert_is_closed()
	{
		MetaWorld.Start();
		Hud hud = MetaWorld.Hud;
		AlertTemplate();
		SpinWheel wheel = MetaWorld.SpinWheelObject();
		hud.go_closeButton = wheel.gameObject;
		int quark = hud.COUNTER_QUARK;

		wheel.WatchVideoForfreeSpin(); // the stand-in has no video: "no new videos"
		Assert.Equal(LocalizationManager.Instance.GetText("NO_NEW_VIDEOS_AVAILABLE"), PopUp.Instance()._popupObject.transform.Find("Panel/descText").GetComponent<Text>().text);
		PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(RewardScreenType.NONE, PlacementVideoReward.Instance().sourceType);

		PlacementVideoReward.Instance().CheckAndRewardOnVideoCompleteSuccess(); // a late reward callback
		Assert.Equal(quark, hud.COUNTER_QUARK);
		Assert.False(hud.isBuySpin);
	}
}
