// The prefabs of the boot, a new player's first minutes and the popups that every part uses, in
// SceneRoots' notation (see Contents): what the code finds in each by path, the components it takes,
// the links it uses, and the editor's wiring of their buttons and animations. Art stays blank.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneRoots
{
	static void BootPrefabs()
	{
		// The sound player, kept across scenes: one clip per SOUND_ID, at the index of its value.
		Prefab("SoundManager", go =>
		{
			var ids = Enum.GetValues(typeof(SoundManager.SOUND_ID)).Cast<SoundManager.SOUND_ID>().ToArray();
			var clips = new AudioClip[ids.Max(id => (int)id) + 1];
			foreach (SoundManager.SOUND_ID id in ids)
				if (id >= 0) clips[(int)id] = (AudioClip)Resources.CreatePlaceholder(typeof(AudioClip), id.ToString());
			go.GetComponent<SoundManager>().musicClips = clips;
		}, ". : SoundManager, DontDestroyOnLoad");
		// The tutorial's root (TutorialManager): its background and the state machine, with the intro
		// screens' backgrounds and the seconds after which each away mission map's timed line goes on
		// by itself (10, as the away mission's intro).
		Prefab("TutorialSM", go =>
		{
			TutorialStateMachine tutorial = go.GetComponent<TutorialStateMachine>();
			tutorial.introBackgrounds = Enumerable.Range(1, 3).Select(i => Sprite.Placeholder("IntroBackground" + i)).ToArray();
			tutorial.AMMap1SkipTimer = new[] { 10, 10, 10, 10 };
			tutorial.AMMap2SkipTimer = new[] { 10, 10, 10, 10, 10 };
			tutorial.AMMap3SkipTimer = new[] { 10, 10 };
		}, ". : RectTransform, Image, TutorialStateMachine");
		// The hidden key holder LocalizationManager.AddText puts under each translated label.
		Prefab("LocalizeText");

		// ---- a new player: name, intro film with the ship choice, the tutorial's panels ----

		// The name entry (SelectNameIntroState): Continue appears once a name is typed.
		Prefab("Prefabs/Common/TutorialInputNamePanel", ". : RectTransform",
			"PopUpBG/Scroll View/Title : Text", "PopUpBG/Scroll View/Header : Text",
			"PopUpBG/Scroll View/InputField : Image, InputField", "PopUpBG/Scroll View/InputField/Placeholder : Text",
			"PopUpBG/Scroll View/ContinueButton : Image", "PopUpBG/Scroll View/Continue : Image, Button");
		// The intro film, kept into the ship view it opens: its texts, the two ship buttons, and the
		// film's clips: the opening ends at the choice (CheckAndDisableButton, CheckAndContinueIntro,
		// "Auto refresh"), the chosen ship's ending (ContinueAimation's bool) ends the intro.
		Prefab("Prefabs/Loader/IntroCanvas", go =>
		{
			Intro_Controller intro = go.GetComponent<Intro_Controller>();
			intro.textContent = Enumerable.Range(1, 10).Select(i => Child(go, "Text" + i, typeof(RectTransform), typeof(Text)).GetComponent<Text>()).ToArray();
		},
			". : RectTransform, Canvas, Animator, Intro_Controller, DoNotDestroy",
			". @ Intro entry after 4: CheckAndDisableButton, CheckAndContinueIntro",
			". @ Botany on Botany after 3: IntroFinished", ". @ Dominion on Dominion after 3: IntroFinished",
			"ShipChoice/Botany : Image, Button -> Intro_Controller.selectionButtons => Intro_Controller.BotanyChoice",
			"ShipChoice/Botany/Text : Text",
			"ShipChoice/Dominion : Image, Button -> Intro_Controller.selectionButtons => Intro_Controller.DominionChoice",
			"ShipChoice/Dominion/Text : Text");
		// The language list (SelectLanguageIntroState, Settings): a hidden toggle the list is made of.
		Prefab("LanguagePanel", ". : RectTransform, LanguageSelection", "PopUpBG : Image",
			"PopUpBG/Header : Text -> LanguageSelection.header",
			"PopUpBG/Scroll View/Content : ToggleGroup -> LanguageSelection.content",
			"PopUpBG/Scroll View/Content -> LanguageSelection.t_group",
			"PopUpBG/Scroll View/Content/Item : Toggle -> LanguageSelection.languageItem", "PopUpBG/Scroll View/Content/Item/Label : Text",
			"PopUpBG/Scroll View/Content/Item [hidden]", "PopUpBG/Continue : Image, Button");
		// The intro screens (IntroductionOfGame): the background, the texts shown one by one, skip.
		Prefab("Prefabs/Common/IntroPanel", new[] { ". : RectTransform", "Bg_Image : Image",
			"ButtonPanel/SkipButton : Image, Button", "ButtonPanel/SKIPALL : Image, Button" }
			.Concat(Enumerable.Range(1, 12).SelectMany(i => new[] { "AllTextGO/Text" + i + "/Text : Text", "AllTextGO/Text" + i + " [hidden]" })).ToArray());
		// The ship and captain choice (TutorialSVChooseShipCaptain): the name, the cards, Continue.
		Prefab("TutorialStepOne", ". : RectTransform",
			"PopUpBG/Scroll View/Viewport/Content", "PopUpBG/Scroll View/InputField : Image, InputField",
			"PopUpBG/Scroll View/InputField/Placeholder : Text",
			"PopUpBG/Scroll View/ContinueButton : Image", "PopUpBG/Scroll View/Continue : Image, Button");
		Prefab("CapAndShip", ". : RectTransform, Image, Button, Animator", "ShipImage : Image",
			"OfficerImage/HeadImage : Image", "OfficerImage/BodyImage : Image", "ShipName : Text", "OfficerName : Text");
		// The profile: name and avatar (Hud.GetPlayerName, PopUp.CreateInputPlayerName).
		Prefab("Prefabs/Common/GetPlayerName", ". : RectTransform", "BG : Image", "PopUpBG : Image",
			"PopUpBG/Avatar : Text", "PopUpBG/InputField : Image, InputField", "PopUpBG/InputField/Text : Text",
			"PopUpBG/Scroll View/Viewport/Content", "PopUpBG/Continue : Image, Button", "PopUpBG/Close Button : Image, Button",
			"extraSlot : Image", "Continue : Image, Button", "Text : Text [hidden]");
		Prefab("Prefabs/Common/AvatarImage", ". : RectTransform, Image, Button", "Image : Image [hidden]");
		// The tutorial's speech panel, its frame around a room and its pointing hand.
		Prefab("TutorialStepTwo", ". : RectTransform, Image",
			"PopUpBG/Speech/Title : Text", "PopUpBG/Speech/Continue : Image, Button", "PopUpBG/Speech/Continue/Image : Image");
		Prefab("TutorialStepThree", "Canvas : RectTransform, Canvas", "Canvas/Frame : Image");
		Prefab("HandGestures", ". : RectTransform, Image, Animator");
		// The ship's room place frame and transparent layer (Ship.LoadShip), which the new player's
		// first ship view needs.
		Prefab("Prefabs/ShipView/RoomPlaceIndicator", "Canvas : RectTransform, Canvas", "Canvas/Frame : Image");
		Prefab("Prefabs/ShipView/RoomTransparentImage", ". : SpriteRenderer");
		// The ship view tutorial's skip button (TutorialSVPrebuildInstructions).
		Prefab("Prefabs/ShipView/SkipButton", ". : RectTransform, Image, Button", "Text : Text");

		// ---- the popups of PopUp and StorePopUp ----

		foreach (string alert in new[] { "AlertWithOneButton_New", "AlertWithThreeButtons_New", "AlertWithTwoButtonsCombat",
			"AlertWithOneButton_FBLogin", "AlertWithOneButton_StoryStepComplete", "MaintainencePopUp" })
			Prefab("Prefabs/Common/" + alert, Alert());
		// The cost of what is missing, with the quick buy (StoreButton) or a plain OK (Button1).
		Prefab("Prefabs/Common/AlertwithResource", Alert(Amounts("Panel/CostPanel/Scroll View/Viewport/Content",
			"Panel/CostPanel/Text : Text", "Panel/StoreButton : Image, Button", "Panel/StoreButton/Text : RectTransform, Text",
			"Panel/StoreButton/Cost", "Panel/StoreButton/Cost/Text : Text", "Panel/Button1 [hidden]")));
		// The spin wheel's win, with the bonus panel of a paid spin.
		Prefab("Prefabs/Common/RewardsPopup", Alert(Amounts("Panel/RewardsPanelBonus", Amounts("Panel/RewardsPanel",
			"Panel/rewardsTitleText : Text", "Panel/RewardsPanel [hidden]", "Panel/RewardsPanelBonus [hidden]"))));
		// The probe shop: a single probe, a full stock, and the unlimited pack (kept hidden).
		Prefab("Prefabs/Common/ProbePopup", ". : RectTransform, Image, ProbePurchaseScript",
			"Panel1 : Image -> ProbePurchaseScript.probePanels", "Panel2 : Image -> ProbePurchaseScript.probePanels",
			"Panel3 : Image -> ProbePurchaseScript.probePanels",
			"Panel1/BuyButton : Image, Button, Animator -> ProbePurchaseScript.panel1PurchaseButton",
			"Panel2/BuyButton : Image, Button, Animator -> ProbePurchaseScript.panel2PurchaseButton",
			"Panel3/BuyButton : Image, Button, Animator -> ProbePurchaseScript.panel3PurchaseButton",
			"CloseButton : Image, Button -> ProbePurchaseScript.closeButton");
		// One action point of a task's cost.
		Prefab("Prefabs/Common/ActionPointUI", ". : RectTransform, Image");
		// An away-mission object's task choice: one task (Single) or two (New).
		Prefab("Prefabs/Loader/InitiatePanel Single", Initiate("SubPanel_1"));
		Prefab("Prefabs/Loader/InitiatePanel New", Initiate("SubPanel_1", "SubPanel_2"));

		// ---- the HUD's flying icons and the shop's offer wall ----

		foreach (string icon in new[] { "ResourceFlyCommand", "ResourceFlyResearch", "ResourceFlyPower", "ResourceFlyDilithium", "ResourceFlyXPNew", "Probe" })
			Prefab("Prefabs/Common/" + icon, ". : SpriteRenderer");
		Prefab("Prefabs/Shop/OfferWallItem", ". : RectTransform, OfferWallItem", "buyButton : Image, Button", "buyButton/Text : Text");
	}

	// An alert: the dimmed background, then (child 1, the panel the popup tween moves) the title, the
	// text and three buttons with their labels; more entries after.
	static string[] Alert(params string[] more) => new[]
	{
		". : RectTransform, Image", "BG : Image", "Panel : Image", "Panel/titleText : Text", "Panel/descText : Text",
		"Panel/Button1 : Image, Button, Animator", "Panel/Button1/Text : Text",
		"Panel/Button2 : Image, Button, Animator", "Panel/Button2/Text : Text",
		"Panel/Button3 : Image, Button, Animator", "Panel/Button3/Text : Text",
	}.Concat(more).ToArray();

	// The hidden rows of a list of amounts, one per resource ("command" with "commandText" ...).
	static string[] Amounts(string list, params string[] more) =>
		new[] { "command", "research", "power", "dilithium", "xp", "probe" }
			.SelectMany(r => new[] { list + "/" + r + "/" + r + "Text : Text", list + "/" + r + " [hidden]" }).Concat(more).ToArray();

	// The task choice: the object and, per task, its title, text, chance, cost and Initiate button.
	static string[] Initiate(params string[] tasks) => new[]
	{
		". : RectTransform, Image", "BG : Image", "Panel : Image", "Panel/Close : Image, Button",
		"Panel/InteractiveItem/Title : Text", "Panel/InteractiveItem/TopDesc : Text", "Panel/InteractiveItem/Image : Image",
	}.Concat(tasks.SelectMany(t => new[]
	{
		"Panel/" + t + " : Image", "Panel/" + t + "/SubPanelTitle : Image", "Panel/" + t + "/SubPanelTitle/Heading : Text",
		"Panel/" + t + "/Desc : Text", "Panel/" + t + "/SuccessChance : Text",
		"Panel/" + t + "/InitiateButton : Image, Button", "Panel/" + t + "/InitiateButton/text : Text",
		"Panel/" + t + "/Cost/Scroll View/Viewport/Content",
	})).ToArray();
}
