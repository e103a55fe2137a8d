// The prefabs of the windows around the ship (the shop and its officer-pack opening, quests,
// achievements, the daily reward, Quark's bar with its spin wheel, the level-up and the rating
// prompt, the settings, the leaderboard and the friends list) and what those windows hold on the
// HUD canvas, in SceneRoots' notation (see Contents): what the code finds in each by path, the
// components it takes, the links it uses, and the editor's wiring of their buttons, toggles and
// animations. Art stays blank.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneRoots
{
	static void MetaPrefabs()
	{
		// ---- the shop ----

		// A resource pack bought with dilithium: the box opening, its skip button, the coloured
		// parts and the resource icons, each with its animation, that fly to the HUD bar (the first
		// stays, icons 1 to 8 fly from the offsets ShopItem gives them).
		Prefab("Prefabs/Common/Box", new[] { ". : RectTransform, Animator", "SkipButton : Image, Button", "01 : Image", "OL : Image", "Glow : Image",
			"ResourceCommand : Image, Animator" }.Concat(Enumerable.Range(1, 8).Select(i => "ResourceCommand/Icon" + i + " : Image, Animator")).ToArray());
		// The officer-pack opening (PackOpen): the capsule whose clips open it (the capsule's
		// animation event hands over to PackOpen on its parent), the cards it gathers into the
		// final panel, the skip button and OK (OkButtonAction).
		Prefab("Prefabs/Common/OfficerPack", ". : RectTransform, PackOpen",
			"PackName : Text -> PackOpen.packName",
			"Capsule : Animator, AnimationEvent -> PackOpen.Capsule", "Capsule -> PackOpen.anim",
			"Capsule @ CharacterCapsuleBronze: OnOfficerAnimCompleted", "Capsule @ CharacterCapsule: OnOfficerAnimCompleted",
			"Capsule @ CharacterCapsuleGold: OnOfficerAnimCompleted",
			"OfficersScrollView -> PackOpen.scrollViewPanel [hidden]", "OfficersScrollView/Viewport/Content -> PackOpen.officerPanel",
			"SkipButton : Image, Button -> PackOpen.skipAnimationButton",
			"OkButton : Image, Button -> PackOpen.OkButton => PackOpen.OkButtonAction");
		// One officer card of the opening: the officer and, for a duplicate, the copy that brings
		// the skill gain; its move is played by OfficerPurchaseAnimationHandler.
		Prefab("Prefabs/Common/OfficerContent", new[]
		{
			". : RectTransform, Animator, OfficerPurchaseAnimationHandler",
			"mainCharacterHolder -> OfficerPurchaseAnimationHandler.mainCharacter",
			"mainCharacterHolder/Platform : Image", "mainCharacterHolder/Platform/Color : Image",
			"mainCharacterHolder/HeadImage : Image", "mainCharacterHolder/BodyImage  : Image",
			"mainCharacterHolder/InfoPanel -> OfficerPurchaseAnimationHandler.infoPanel",
			"mainCharacterHolder/InfoPanel/OfficerName : Text", "mainCharacterHolder/InfoPanel/OfficerType : Text",
			"mainCharacterHolder/SkillPanel -> OfficerPurchaseAnimationHandler.skillPanelMain",
			"Duplicate -> OfficerPurchaseAnimationHandler.duplicateCharacter",
			"Duplicate/HeadImage (1) : Image", "Duplicate/BodyImage (1) : Image",
			"Duplicate/DuplicateSkillPanel -> OfficerPurchaseAnimationHandler.skillPanelDup",
			"Duplicate_1",
			"RareRays : Image -> OfficerPurchaseAnimationHandler.raysObj",
			"OfficerName : Text -> OfficerPurchaseAnimationHandler.officerNameObj",
			"DuplicateOfficerNametext -> OfficerPurchaseAnimationHandler.dupOfficerFoundTextTrans",
			"DuplicateOfficerNametext/DupOfficerFoundTextTitle : Text", "DuplicateOfficerNametext/DupOfficerFoundText : Text",
		}.Concat(new[] { "Combat/Text", "Science/Text", "Engineering/Text", "Diplomacy/Text " }.SelectMany(skill => new[]
			{ "mainCharacterHolder/SkillPanel/" + skill + " : Text", "Duplicate/DuplicateSkillPanel/" + skill + " : Text",
				"Duplicate/DuplicateSkillPanel/" + skill.Split('/')[0] + "/DuplicateSkill : Text" })).ToArray());
		// The production multiplier's opening, from the gameplay bundle the ship view loads.
		BundlePrefab("ResourceMultiplierFX", null, ". : RectTransform", "Text 2 : Text");

		// ---- quests and achievements ----

		Prefab("Prefabs/Common/QuestPanel", ". : RectTransform, QuestUIManager", "TitleParent/Title : Text",
			"CloseButton : Image, Button -> QuestUIManager.closeButtonObj", "NoQuestText : Text -> QuestUIManager.noQuestText [hidden]",
			"Scroll View/Viewport/Content -> QuestUIManager.questContentPanel");
		// A quest row: its claim button, progress and up to six rewards (an icon and its amount).
		Prefab("Prefabs/Common/Quests", new[]
		{
			". : RectTransform, QuestItem", "Title : Text -> QuestItem.questTitle", "ProgressText : Text -> QuestItem.progressText",
			"ProgressBg/ProgressBar : Image -> QuestItem.progressBar", "ClaimButton : Image, Button -> QuestItem.ClaimButton", "ClaimButton/Text : Text",
		}.Concat(Rewards("QuestItem")).ToArray());
		Prefab("Prefabs/Common/AchievementPanel", ". : RectTransform", "TitleParent/Title : Text", "CloseButton : Image, Button",
			"Scroll View/Viewport/Content");
		// An achievement row; its six reward slots are command, research, power, XP, dilithium, probe.
		Prefab("Prefabs/Common/Achievement", new[]
		{
			". : RectTransform, AchievementItem", "AchievementTitle : Text -> AchievementItem.achievementTitle",
			"AchievementText : Text -> AchievementItem.achievementLevel", "ProgressBg/ProgressBar : Image -> AchievementItem.progressbar",
			"ProgressText : Text -> AchievementItem.progreeText", "ClaimButton : Image, Button -> AchievementItem.ClaimButtonGO", "ClaimButton/Text : Text",
		}.Concat(Rewards("AchievementItem")).ToArray());

		// ---- daily reward and Quark's bar ----

		// The calendar: a slot for each of the seven days of the master data's rewards.
		Prefab("Prefabs/Common/DailyReward", new[] { ". : RectTransform" }
			.Concat(Enumerable.Range(1, 7).SelectMany(day => new[] { "DayText : Text", "RewardText : Text", "Claimed", "Current" }.Select(part => "Days/Day" + day + "/" + part)))
			.Concat(new[] { "ClaimButton : Image, Button", "CloseButton : Image, Button" }).ToArray());
		// Quark's bar (QuarkManager): the spin timer, the two video buttons, the calendar, the
		// table that opens the wheel, and the wheel itself (SpinWheel, closed until opened; the
		// whole wheel is its close button): the buy-spin button with its cost, the free spin for
		// a video, and the spin button of its controller (the controller that turns the wheel and
		// hands the slot it stops on to SpinWheel.OnFinishSpinning is a plug-in src does not hold:
		// WheelSpinner stands in for it; a spin locks the spin and close buttons).
		// The reward labels are QuarkManager's own links.
		Prefab("Prefabs/ShipView/Quark's", ". : RectTransform, QuarkManager",
			"SpinNowTimer : Image -> QuarkManager.timerParentImage", "SpinNowTimer/Timer : Text -> QuarkManager.timer",
			"SpinNowTimer/NextSpin : Text -> QuarkManager.nextSpinObj", "SpinNowTimer/SpinNow : Text -> QuarkManager.tapSpinObj",
			"VideoAd 1 : Image, Button", "VideoAd 1/Text : Text", "VideoAd 2 : Image, Button", "VideoAd 2/Text : Text",
			"Calendar : Image, Button => QuarkManager.ShowCalendar",
			"DaboTable : Image, Button => QuarkManager.ShowSpinWheel",
			"Spin-Wheel : Image, Button, SpinWheel -> QuarkManager.go_spinWheel",
			"Spin-Wheel/CostIcon : Image, Button => SpinWheel.BuySpinWheel", "Spin-Wheel/CostIcon/BuySpinText : Text",
			"Spin-Wheel/CostIcon/Dilithium/Dilithium# : Text",
			"Spin-Wheel/WatchVideo : Image, Button -> SpinWheel.watchVideoButton => SpinWheel.WatchVideoForfreeSpin",
			"Spin-Wheel/WatchVideo/Dilithium/Dilithium# : Text",
			"Spin-Wheel/Wheel/Controller : WheelSpinner => SpinWheel.OnFinishSpinning", "Spin-Wheel/Wheel -> WheelSpinner.wheel",
			"Spin-Wheel/Wheel/Controller/Spin : Image, Button, Animator -> QuarkManager.spinWheelButton => WheelSpinner.Spin",
			"Spin-Wheel/Wheel/Controller/Spin -> WheelSpinner.disabledOnSpin", "Spin-Wheel -> WheelSpinner.disabledOnSpin",
			"Spin-Wheel/Wheel/Controller/Spin/Text : Text",
			"Spin-Wheel [hidden]");
		// The officer a spin or a daily reward brings (OfficerPopUp): its skills and gains, the
		// figure whose head sits on the male or female neck, OK and close.
		Prefab("Prefabs/AwayMission/OfficerFound_DailyReward", new[]
		{
			". : RectTransform, OfficerPopUp", "Panel/titleText : Text", "Panel/descText : Text", "Panel/OfficerName : Text",
			"Panel/Character/Body : Image", "Panel/Character/Body/MaleNeck -> OfficerPopUp.maleOfficerNeckPoint",
			"Panel/Character/Body/FemaleNeck -> OfficerPopUp.femaleOfficerNeckPoint", "Panel/Character/Head : Image -> OfficerPopUp.officerHead",
			"Panel/OkButton : Image, Button -> OfficerPopUp.okButton", "Panel/CloseButton : Image, Button -> OfficerPopUp.closeButton",
		}.Concat(new[] { "Combat", "Science", "Diplomacy", "Engineering" }.SelectMany(skill => new[] { "Text", "Add" }.Select(t => "Panel/SkillsPanel/" + skill + "/" + t + " : Text"))).ToArray());

		// ---- level-up and rating ----

		// The level-up popup, a button as a whole (OK once its animation has ended): its clip
		// turns the level number, starts the unlocked items and ends the animation.
		Prefab("Prefabs/ShipView/LevelUpPopup", ". : RectTransform, Image, Button, Animator, AnimationEvent",
			". @ LevelUp entry after 2: IncreaseLevelNumberDuringAnimationEvent, StartUnlockingLevelUpItems, OnLevelUpAnimationOver",
			"PopUpBG/Level/LevelText : Text", "PopUpBG/LevelTitleText : Text", "PopUpBG/CongoText : Text",
			"PopUpBG/Rewards Panel/Command/#count : Text", "PopUpBG/Rewards Panel/Research/#count : Text", "PopUpBG/Rewards Panel/Power/#count : Text",
			"PopUpBG/UnlockedPanel/Scroll View/Viewport/Content", "PopUpBG/UnlockedPanel/Scroll View/Viewport/NoUnlockedItemMessage : Text",
			"SharePanel/FBShareButton : Image, Button");
		// An item the new level unlocks; its "Unlocked" clip hands over to the next one.
		Prefab("Prefabs/ShipView/unlockedItem", ". : RectTransform, Image, Animator, AnimationEvent",
			". @ Unlocked: LevelUpItemUnlockEvent, LevelUpItemUnlockAnimCompleted", "Image : Image", "ItemName : Text");
		// The rating prompt: yes and later, then review and feedback, and close (Button5).
		Prefab("Prefabs/Common/RateMePopup", ". : RectTransform", "Panel : Image", "Background : Image",
			"Panel/titleText : Text", "Panel/descText : Text", "Panel/Button1 : Image, Button", "Panel/Button2 : Image, Button",
			"Panel/Button3 : Image, Button [hidden]", "Panel/Button4 : Image, Button [hidden]", "Panel/Button5 : Image, Button");

		// ---- settings, leaderboard and friends ----

		// The settings (Settings), opened in front of the HUD's alerts: tabs for options, help,
		// credits and support; the options' toggles and buttons, the connect panel's sign-ins,
		// the support form with its topic list. The labels are Settings' own links.
		Prefab("Prefabs/Common/Settings", go =>
		{
			Transform tabs = go.transform.Find("ContentHolder/Frame/Tabs");
			foreach (Toggle tab in tabs.GetComponentsInChildren<Toggle>(true)) tab.group = tabs.GetComponent<ToggleGroup>();
		},
			". : RectTransform, Settings", "Background : Image", "ContentHolder/Frame/Close : Image, Button",
			"ContentHolder/Frame/Tabs : ToggleGroup",
			"ContentHolder/Frame/Tabs/Options : Toggle => Settings.OnCLickToggle(Options)",
			"ContentHolder/Frame/Tabs/Help : Toggle => Settings.OnCLickToggle(Help)",
			"ContentHolder/Frame/Tabs/Credits : Toggle => Settings.OnCLickToggle(Credits)",
			"ContentHolder/Frame/Tabs/Support : Toggle -> Settings.supportToggle => Settings.OnCLickToggle(Support)",
			"ContentHolder/Frame/Options -> Settings.optionPanel",
			"{optionPanel}/Vibration : Toggle -> Settings.vibrationToggle => Settings.VibrationToggle",
			"{optionPanel}/Notification : Toggle -> Settings.notificationToggle => Settings.NotificationToggle",
			"{optionPanel}/Music : Toggle -> Settings.musicToggle => Settings.MusicToggle",
			"{optionPanel}/Sound : Toggle -> Settings.sfxToggle => Settings.SFXToggle",
			"{optionPanel}/Zoom : Toggle -> Settings.zoomToggle => Settings.ZoomToggle",
			"{optionPanel}/Language : Image, Button -> Settings.changeLanguageButton => Settings.ShowLanguagePanel",
			"{optionPanel}/ResetData : Image, Button -> Settings.resetData", "{optionPanel}/ResetingdataBG [hidden]",
			"{optionPanel}/Privacy : Image, Button -> Settings.privacyButton => Settings.PrivacyPolacyButtonAction",
			"{optionPanel}/Cheat : Image, Button -> Settings.cheatButton => Settings.ShowCheatPanel",
			"ContentHolder/Frame/Connect -> Settings.connectPanel",
			"{connectPanel}/GooglePlay : Image, Button => Settings.GooglePlayButtonAction", "{connectPanel}/GooglePlay/Connected [hidden]",
			"{connectPanel}/FacebookLogin : Image, Button => Settings.FacebookLoginLogout", "{connectPanel}/FacebookLogin/Connected -> Settings.fbConnected",
			"{connectPanel}/TwitterLogin : Image, Button => Settings.TwitterLoginLogout", "{connectPanel}/TwitterLogin/Connected -> Settings.twitterConnected",
			"{connectPanel}/Kongregate : Image, Button => Settings.KongregateButtonAction",
			"ContentHolder/Frame/Help -> Settings.helpPanel [hidden]", "ContentHolder/Frame/Credits -> Settings.creditScreenPanel [hidden]",
			"ContentHolder/Frame/Support -> Settings.supportPanel",
			"{supportPanel}/eMailID InputField : Image, InputField", "{supportPanel}/eMailID InputField/Text : Text",
			"{supportPanel}/eMailID InputField/Checkmark", "{supportPanel}/Topic : Dropdown -> Settings.m_Dropdown => Settings.DropDown_IndexChanged",
			"{supportPanel}/ContactUs : Image, Button -> Settings.contactUsButton => Settings.OnClickSend",
			"{supportPanel}/Inbox : Image, Button -> Settings.inboxButton", "{supportPanel} [hidden]");
		// A row of the leaderboard and a friend of the friends list, from the gameplay bundle.
		BundlePrefab("PlayerRankContent", null, ". : RectTransform, PlayerPVPRankItem");
		BundlePrefab("FriendsContent", null, ". : RectTransform, FacebookFriendsInfo", "ProfileImage/AvtarImage : Image", "PlayerName : Text",
			"Challenge : Image, Button -> FacebookFriendsInfo.challengeButton", "Visit : Image, Button -> FacebookFriendsInfo.visitButton [hidden]");
	}

	// The six reward slots of a quest or achievement row (an icon and its amount), in its rewards list.
	static string[] Rewards(string item) =>
		Enumerable.Range(1, 6).SelectMany(i => new[] { "Rewards/Reward" + i + " : Image -> " + item + ".rewards", "Rewards/Reward" + i + "/Value : Text" }).ToArray();

	// What the meta windows hold on the HUD canvas: the shop (its tabs, each tab's item template
	// that the shop copies into it, with the buy buttons wired), the pack opening's share button,
	// the background the spin wheel moves onto, what of the HUD their rewards use (the short
	// message line, the icons a reward moves to its HUD bar, where they land and the bar's flash),
	// and the social screen's leaderboard and friends.
	static void MetaContents(Hud hud)
	{
		ShopPurchaseController purchase = Contents(hud.purchaseContent, "Share : Image, Button => ShopPurchaseController.ShareButtonAction")
			.GetComponent<ShopPurchaseController>();

		// The shop slides out with its animation (its end calls SlideOut), and shows one tab's
		// content at a time; a tab's items are copied beside the tab's template.
		ShopController shop = hud.go_Shop.GetComponent<ShopController>();
		const string view = "Parent/Panel/Scroll View/Viewport/";
		Contents(shop.gameObject,
			". : Animator -> ShopController.anim @ SlideOut on SlideOut: SlideOut",
			"Parent/Panel/TitleTab/CloseButton : Button => ShopController.CloseButton",
			"Parent/Panel/Tabs/Offers : Toggle -> ShopController.offertab => ShopController.OnStoreToggleClick(offerzone)",
			"Parent/Panel/Tabs/Officers : Toggle -> ShopController.officerTab => ShopController.OnStoreToggleClick(officers)",
			"Parent/Panel/Tabs/Dilithium : Toggle -> ShopController.dilithiumTab => ShopController.OnStoreToggleClick(dilithium)",
			"Parent/Panel/Tabs/Command : Toggle -> ShopController.commandTab => ShopController.OnStoreToggleClick(command)",
			"Parent/Panel/Tabs/Research : Toggle -> ShopController.reserachTab => ShopController.OnStoreToggleClick(research)",
			"Parent/Panel/Tabs/Power : Toggle -> ShopController.powerTab => ShopController.OnStoreToggleClick(power)",
			view + "Offers -> ShopController.offerContent", view + "Officers -> ShopController.officerContent",
			view + "Dilithium -> ShopController.dilithiumcontent", view + "Command -> ShopController.commandContent",
			view + "Research -> ShopController.researchContent", view + "Power -> ShopController.powerContent",
			view + "Officers/OfficerItem : ShopItem -> ShopController.officerItem [hidden]",
			view + "Dilithium/DilithiumItem : ShopItem -> ShopController.dilithiumItem [hidden]",
			view + "Command/CommandItem : ShopItem -> ShopController.commandItem [hidden]",
			view + "Research/ResearchItem : ShopItem -> ShopController.researchItem [hidden]",
			view + "Power/PowerItem : ShopItem -> ShopController.powerItem [hidden]",
			view + "Offers/ComboPackItem : ComboPackItem -> ShopController.comboPackItem [hidden]",
			view + "Offers/MultiplierPackItem : ResourceMultiplierPackItem -> ShopController.multiplierPackItem [hidden]");
		foreach (GameObject item in new[] { shop.officerItem, shop.dilithiumItem, shop.commandItem, shop.researchItem, shop.powerItem })
			ShopItemContents(item.GetComponent<ShopItem>(), purchase, "{dilithiumButton}/Amount : Text", "{packcostButton}/Amount : Text", "{claimButton}/Cost : Text",
				"{dilithiumButton} => ShopItem.BuyButtonClick", "{packcostButton} => ShopItem.BuyButtonClick", "{claimButton} => ShopItem.BuyButtonClick");
		ShopItemContents(shop.comboPackItem.GetComponent<ComboPackItem>(), purchase, "{packCostButton} => ComboPackItem.BuyButton");
		ShopItemContents(shop.multiplierPackItem.GetComponent<ResourceMultiplierPackItem>(), purchase, "{packCostButton} => ResourceMultiplierPackItem.BuyButton");

		// Where on the HUD a reward's icon lands (the resource bars, the dilithium count, the
		// probes) and the flash each bar shows when it is paid.
		Transform resources = hud.transform.Find("HudPanel/ResourcePanel");
		foreach (var (bar, flash) in new[] { (resources.Find("CommandBtn"), "cmd"), (resources.Find("PowerBtn"), "pwr"), (resources.Find("ResearchBtn"), "rsh"),
			(hud.DilithiumCountText.transform.parent, "dil"), (hud.transform.Find("HudPanel/HUD Info Box/Probe Button"), null) })
			foreach (string part in new[] { "flysourcedestinationObj", flash })
				if (part != null && bar.Find(part) == null) Child(bar.gameObject, part, typeof(RectTransform)).SetActive(part == "flysourcedestinationObj");

		// The background the spin wheel moves onto; the HUD's message line, and the icons a reward
		// moves to its bar.
		Contents(hud.gameObject, "SpinWheelBackground [hidden]", "PopUpMsg : Image", "PopUpMsg/Text : Text",
			"{ShopResourceIcon}/Command", "{ShopResourceIcon}/Power", "{ShopResourceIcon}/Research", "{ShopResourceIcon}/Dilithium", "{ShopResourceIcon}/Probe");

		// The social screen (closed until opened): the leaderboard, asked for each time it opens,
		// with the player's own bar; the Facebook friends with sign-in, search and sorting.
		Contents(hud.gameObject, "{socialCloseButton} : Image, Button => Hud.SocialWindowCloseButtonAction",
			"Social/Leaderboard : LeaderboardUI", "Social/Leaderboard/Loading -> LeaderboardUI.loadingIndicator",
			"Social/Leaderboard/Heading -> LeaderboardUI.heading",
			"Social/Leaderboard/Scroll View/Viewport/Content -> LeaderboardUI.pvpPlayerRankItemHolder",
			"Social/Leaderboard/PlayerBar : Image, PlayerPVPRankItem -> LeaderboardUI.currentPlayerInfoBar",
			"Social/Leaderboard/PlayerBar/Avatar : Image -> PlayerPVPRankItem.playerAvatar",
			"Social/Leaderboard/PlayerBar/Name : Text -> PlayerPVPRankItem.playerName",
			"Social/Leaderboard/PlayerBar/Points : Text -> PlayerPVPRankItem.playerRnkPoint",
			"Social/Leaderboard/PlayerBar : Image -> PlayerPVPRankItem.infoPanelBG",
			"Social/Leaderboard/PlayerBar/Rank : Text -> PlayerPVPRankItem.playerRank",
			"Social/Leaderboard/PlayerBar/Level : Text -> PlayerPVPRankItem.playerLevel",
			"Social/Friends : FacebookUI", "Social/Friends/Connected -> FacebookUI.connectedPanel",
			"Social/Friends/Login : Image, Button => FacebookUI.LoginButtonAction", "Social/Friends/Login/Tick -> FacebookUI.connectTick",
			"Social/Friends/Invite : Image, Button => FacebookUI.AppInvite",
			"Social/Friends/Search : Image, InputField -> FacebookUI.searchName => FacebookUI.OnValueChange",
			"Social/Friends/Sort/Name : Image, Button => FacebookUI.SortByName", "Social/Friends/Sort/Rank : Image, Button => FacebookUI.SortByRank",
			"Social/Friends/Sort/Level : Image, Button => FacebookUI.SortByLevel",
			"Social/Friends/Sort/Online : Image, Button => FacebookUI.ShowOnlineFriend",
			"Social/Friends/Scroll View/Viewport/Content -> FacebookUI.friendListContent", "Social [hidden]");
	}
}
