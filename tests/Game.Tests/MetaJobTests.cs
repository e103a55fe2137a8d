using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Meta jobs in a game booted through SceneRoots: an officer pack bought and opened, an
/// achievement claimed, a level-up with the rating prompt, sharing while signed out, the
/// shortage popup; each through the HUD's and the windows' own buttons and animations.
/// </summary>
public class MetaJobTests
{
	// ---- the shop: an officer pack ----

	[Fact]
	public void Buy_an_officer_pack_with_dilithium_and_open_it()
	{
		Hud hud = Meta.Player();
		ShopItem item = ShopTests.OpenStoreAt("Officers", "o350"); // the medium pack: three officers for dilithium
		int cost = int.Parse(item.shopItemDetail.packCost);
		hud._CollectibleDilithium = cost + 7;
		SessionOfficerSavedData officers = SessionOfficerSavedData.Instance();
		List<string> ownedBefore = GameInfoController.Instance().GetOfficerDataDict().Keys.Where(officers.IsPurchased).ToList();

		item.packcostButton.Press();
		Assert.Equal(7, hud._CollectibleDilithium);
		List<string> gained = GameInfoController.Instance().GetOfficerDataDict().Keys.Where(c => officers.IsPurchased(c) && !ownedBefore.Contains(c)).ToList();
		Assert.Equal(3, gained.Count); // a first pack: every officer new
		Assert.Equal(1, hud.purchasedCount);

		// The officers' bundles are fetched, then the opening shows them one by one: the capsule's
		// clip opens, each card moves aside, and at the end the cards stand in the final panel.
		Transform opening = hud.purchaseContent.transform.Find("purchaseContent");
		Assert.True(TestWorld.RunUntil(() => opening.GetComponentInChildren<PackOpen>() != null, 300), TestWorld.Logged());
		PackOpen pack = opening.GetComponentInChildren<PackOpen>();
		Assert.Equal((Color)Const.COLOR_CODE_MEDIUM_PACK, pack.packName.color);
		Assert.True(TestWorld.RunUntil(() => pack.scrollViewPanel.activeSelf && pack.officerPanel.transform.Cast<Transform>().Count(c => c.gameObject.activeSelf) == 3, 900), TestWorld.Logged());
		Assert.Equal(gained.OrderBy(c => c), pack.officerPanel.GetComponentsInChildren<OfficerPurchaseAnimationHandler>()
			.Select(card => card.transform.Find("mainCharacterHolder/InfoPanel/OfficerName").GetComponent<Text>().text)
			.Select(label => gained.Single(c => GameInfoController.Instance().GetOfficerDataDict()[c].label == label)).OrderBy(c => c));
		Meta.Run(60);

		// Now the skip button closes the opening.
		pack.skipAnimationButton.Press();
		Meta.Run();
		Assert.False(hud.purchaseContent.activeSelf);
		Assert.Equal(0, opening.childCount);
	}

	// ---- achievements ----

	[Fact]
	public void Claim_an_achievement_only_past_its_target_and_only_once()
	{
		Hud hud = Meta.Player();
		hud._currentLevel = hud.MIN_LVL_FOR_ACHIEVEMENT_BUTTON; // achievements show from this level on
		hud.AchievementButtonAsPerPlayerLevelRequired();
		Assert.True(hud.go_AchievementsButton.activeSelf);
		hud._commandTotal = 10000; hud._CollectibleCommand = 100;
		RoomStateMachine room = UnityEngine.Object.FindObjectOfType<RoomStateMachine>(); // a room of the ship
		AchievementManager achievements = AchievementManager.Instance();
		Button Claim() => achievements.AchievementPanel.transform.Find("Scroll View/Viewport/Content/o801/ClaimButton").GetComponent<Button>();
		void Open() { Meta.HudButton(Meta.Achievements).Press(); Meta.Run(); }
		void Close() { Meta.Find(achievements.AchievementPanel, "CloseButton").Press(); Meta.Run(); }

		// "Build a room", first target 1: one room is not yet past it.
		achievements.BuildSpecificRoom(room);
		Assert.Equal(0, hud.COUNTER_ACHIEVEMENT);
		Open();
		Assert.False(Claim().interactable);
		Close();

		achievements.BuildSpecificRoom(room);
		Assert.Equal(1, hud.COUNTER_ACHIEVEMENT);
		Open();
		Assert.True(Claim().interactable);
		Claim().Press();
		Assert.Equal(110, hud._CollectibleCommand); // level 1 pays 10 command
		Assert.Equal(1, AchievementSessionSavedData.Instance().GetAchievementTargetIndex("o801"));
		Assert.Equal(0, hud.COUNTER_ACHIEVEMENT);
		Assert.False(Claim().interactable); // 2 rooms are not past the next target, 5

		Meta.Run();
		Close();
		Assert.True(achievements.AchievementPanel == null);
	}

	// ---- level up and rate-me ----

	/// <summary>The player past the XP threshold of the current level: the level-up popup.</summary>
	static GameObject LevelUp(Hud hud)
	{
		hud.UpdateRewardsXP(STGameManager.Instance().GetLevelData(hud._currentLevel).points - hud._currentXP + 30); // 30 over the threshold
		GameObject popup = hud.GetComponent<LevelUpUI>().levelUpPopup;
		Assert.NotNull(popup);
		return popup;
	}

	[Fact]
	public void Reaching_the_level_threshold_levels_up_pays_the_level_and_asks_for_a_rating_at_the_listed_level()
	{
		Hud hud = Meta.Player();
		Assert.Equal(1, hud._currentLevel);
		hud._commandTotal = hud._researchTotal = hud._powerTotal = 10000;
		hud._CollectibleCommand = hud._CollectibleResearch = hud._CollectiblePower = hud._CollectibleDilithium = 0;
		LevelDataStruct level1 = STGameManager.Instance().GetLevelData(1), level2 = STGameManager.Instance().GetLevelData(2);

		GameObject popup = LevelUp(hud);
		Assert.Equal(2, hud._currentLevel);
		Assert.Equal(30, hud._currentXP);
		Assert.Equal(level2.points, hud._currentXPTotal);
		Assert.Equal(level1.rewards.command, hud._CollectibleCommand); // the level left pays out
		Assert.Equal(level1.rewards.dilithium, hud._CollectibleDilithium);
		Text level = popup.transform.Find("PopUpBG/Level/LevelText").GetComponent<Text>();
		Assert.Equal("1", level.text);

		// A tap while the popup's clip plays does nothing; at its end the number turns, the
		// unlocked items play one after the other, and a tap closes it.
		popup.GetComponent<Button>().Press();
		Assert.True(popup != null && hud.rateMePopup == null);
		Meta.Run(150);
		Assert.Equal("2", level.text);
		Transform unlocked = popup.transform.Find("PopUpBG/UnlockedPanel/Scroll View/Viewport/Content");
		Assert.All(unlocked.Cast<Transform>(), item => Assert.True(item.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Unlocked")));
		popup.GetComponent<Button>().Press();
		Assert.True(popup == null);

		// Level 2 is listed for the rating prompt: it opens; closed, the next listed level is awaited.
		Assert.NotNull(hud.rateMePopup);
		Assert.Equal(1, hud._rateMeIndex);
		Meta.Find(hud.rateMePopup, "Panel/Button5").Press();
		Meta.Run();
		Assert.True(hud.rateMePopup == null);
		Assert.Equal(1, int.Parse(SessionCommon.Instance().GetValue(SessionCommon.KEY_RATE_ME_INDEX).ToString()));
		Assert.False(hud.IsToShowRatePopUp());
	}

	// ---- sharing ----

	[Fact]
	public void Sharing_while_signed_out_signs_in_first_then_shares_and_the_settings_sign_out()
	{
		Hud hud = Meta.Player();
		FacebookManager facebook = FacebookManager.Instance;
		Facebook.Unity.FB.Calls.Clear();
		FieldInfo pending = typeof(FacebookManager).GetField("callbackShareGame", BindingFlags.NonPublic | BindingFlags.Instance);
		Text Alert() => PopUp.Instance()._popupObject.transform.Find("Panel/descText").GetComponent<Text>();
		Button AlertButton() => PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();

		// The level-up popup's share button shows after 5 s: the sign-in is offered first; once
		// signed in, the waiting share goes out and the game says so.
		GameObject popup = LevelUp(hud);
		Button share = popup.transform.Find("SharePanel/FBShareButton").GetComponent<Button>();
		Assert.False(share.gameObject.activeSelf);
		Meta.Run(160);
		Assert.True(share.gameObject.activeSelf);
		share.Press();
		Assert.Equal(LocalizationManager.Instance.GetText("PLEASE_LOGIN_FB_ALERT"), Alert().text);
		Assert.NotNull(pending.GetValue(facebook));
		AlertButton().Press(); // "Login"
		Meta.Run();
		Assert.True(Facebook.Unity.FB.IsLoggedIn);
		Assert.Null(pending.GetValue(facebook));
		Assert.Single(Facebook.Unity.FB.Calls, c => c.StartsWith("ShareLink"));
		Assert.Equal(LocalizationManager.Instance.GetText("FB_SHARE_SUCCESS_MSG"), Alert().text);
		AlertButton().Press();
		popup.GetComponent<Button>().Press();
		Meta.Run();
		if (hud.rateMePopup != null) Meta.Find(hud.rateMePopup, "Panel/Button5").Press();

		// The settings show Facebook connected; its button signs out (after the alert's OK).
		// Twitter's sign-in there never signs in.
		Meta.Settings.Press();
		Settings settings = hud.go_SettingPanel.GetComponent<Settings>();
		Assert.True(settings.fbConnected.activeSelf);
		Meta.Find(settings.connectPanel, "FacebookLogin").Press();
		AlertButton().Press();
		Assert.False(Facebook.Unity.FB.IsLoggedIn || settings.fbConnected.activeSelf);
		Meta.Find(settings.connectPanel, "TwitterLogin").Press();
		Assert.False(TwitterManager.Instance.isLogin || settings.twitterConnected.activeSelf);
		Meta.Run();
	}

	// ---- Hud.ShowInsufficientResourcePopup, shortage popup ----

	[Fact]
	public void The_shortage_popup_asks_only_for_the_shortfall_and_quick_buy_fills_it_for_dilithium()
	{
		Hud hud = Meta.Player();
		hud._commandTotal = hud._researchTotal = hud._powerTotal = 10000;
		hud._CollectibleCommand = 320; hud._CollectibleResearch = 300; hud._CollectiblePower = 0; hud._CollectibleDilithium = 1000;

		hud.ShowInsufficientResourcePopup(500, 200, 0, 0);
		Transform content = PopUp.Instance()._popupObject.transform.Find("Panel/CostPanel/Scroll View/Viewport/Content");
		Assert.True(content.Find("command").gameObject.activeSelf);
		Assert.Equal("180", content.Find("command/commandText").GetComponent<Text>().text);
		Assert.False(content.Find("research").gameObject.activeSelf); // 300 held covers 200

		int price = new ResourceToDilithiumConversion().GetDilithiumFromResources(180, 0, 0);
		Assert.True(price > 0);
		PopUp.Instance()._popupObject.transform.Find("Panel/StoreButton").GetComponent<Button>().Press();
		Assert.Equal(500, hud._CollectibleCommand);
		Assert.Equal(1000 - price, hud._CollectibleDilithium);
		Meta.Run();
	}
}
