using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ShipJobTests;

/// <summary>
/// The ship-view jobs around an officer's own care and story: healing in the sick bay, and an
/// officer story with its room step, also after the story officer has trained; on the booted
/// ship view (ShipJobTests), the officer's state saved and the game started again as an officer
/// back from a mission or newly found comes aboard.
/// </summary>
public class ShipStoryTests
{
	static Hud Hud => global::Hud.Instance();

	/// <summary>Lets game time pass on every running timer (the game's timers read the clock).</summary>
	static void PassAll(int seconds, int frames = 5)
	{
		foreach (Timer t in TimerManager.Instance().m_timerList.ToArray()) t.updateTimer(seconds);
		EngineLoop.RunFrames(frames);
	}

	/// <summary>The officer list (the side panel's officer button) and the officer's card button (HEAL, FINISH, TRAIN ...).</summary>
	static void CardButton(string officerCode)
	{
		CloseOptions();
		Press(Hud.go_SideButtonPanel.officerButtonObject.transform);
		EngineLoop.RunFrames(3);
		Press(ShipCrewJobTests.Card(officerCode).assignButton.transform);
	}

	// ---- heal an officer in the sick bay ----

	/// <summary>Kira (o3001) and the other officers join the crew with the given health (back from a mission), and the game starts again.</summary>
	static SVPlayerStateMachine Wounded(int health, params string[] others)
	{
		Boot();
		foreach (string code in others.Append("o3001"))
		{
			SessionOfficerSavedData.Instance().SaveOfficerPurchased(code);
			SessionOfficerSavedData.Instance().saveOfficerHealth(code, health);
		}
		Restart();
		return SVPlayerManager.Instance().getPlayer("o3001");
	}

	[Fact]
	public void A_wounded_officer_pays_the_healing_cost_lies_in_a_sick_bed_and_is_saved_healthy_when_the_time_is_up()
	{
		string[] others = { "o3003", "o3004", "o3005", "o3006" };
		SVPlayerStateMachine kira = Wounded(0, others);
		GameObject sickBay = ShipView.Instance().GetStaticRoomWithType(ShipView.RoomType.SickBayRoom);
		Assert.Equal(Const.SICKBAY_MAX_CAP, sickBay.GetComponentsInChildren<SickBed>().Length);
		int command = Hud._CollectibleCommand;
		// Each officer stands in a room of the ship (bridge, transporter or engineering); the list,
		// opened again for each, shows its HEAL, which asks the cost (no, and the list closed).
		foreach (string code in others.Append("o3001"))
		{
			SVPlayerStateMachine officer = SVPlayerManager.Instance().getPlayer(code);
			Assert.True(officer != null, code + " is not aboard");
			Assert.InRange((int)officer.associatedRoom.GetComponent<RoomStateMachine>().roomType, 19, 21);
		}
		foreach (string code in others)
		{
			CardButton(code);
			Press(Popup("Button2"));
			Press(Hud.storeCloseButton.transform);
			EngineLoop.RunFrames(30);
		}

		CardButton("o3001");   // HEAL
		Press(Popup("Button1"));
		Assert.True(TestWorld.RunUntil(() => kira.IsCurrentState<SVPlayerStateHealing>(), 300), Errors());
		Assert.Equal(command - 20, Hud._CollectibleCommand);   // o3001 repaircost: 20 command, 30 minutes
		Assert.InRange(OfficerHealingManager.Instance().GetRemainingHealingTimer("o3001"), 1790, 1800);
		SickBed bed = kira.allotedSickBed;
		Assert.False(bed.isEmpty);
		Assert.True(SessionOfficerSavedData.Instance().getOfficerData("o3001").isInSickBay);

		PassAll(1800, 60);
		SessionOfficerData saved = SessionOfficerSavedData.Instance().getOfficerData("o3001");
		Assert.Equal((100, false, false), (saved.health, saved.isInSickBay, saved.isHealing));
		Assert.Equal(100, kira.health);
		Assert.True(bed.isEmpty);
		Assert.False(kira.IsCurrentState<SVPlayerStateHealing>());
		NoErrors();
	}

	[Fact]
	public void The_sick_beds_finish_button_takes_a_dilithium_a_minute_left_and_heals_at_once_but_not_without_the_dilithium()
	{
		SVPlayerStateMachine kira = Wounded(0);
		CardButton("o3001");
		Press(Popup("Button1"));
		Assert.True(TestWorld.RunUntil(() => kira.IsCurrentState<SVPlayerStateHealing>(), 300), Errors());
		Button finish = kira.allotedSickBed._ptrSpeedUpButton;
		// A dilithium a minute left: 30 for the 1800 s, 29 once a wall-clock second has passed.
		Assert.InRange(int.Parse(kira.allotedSickBed._ptrSpeedUpCostText.text), 29, 30);

		Hud._CollectibleDilithium = 28;
		finish.Press();
		EngineLoop.RunFrames(30);
		Assert.True(kira.IsCurrentState<SVPlayerStateHealing>(), Errors());
		Assert.Equal(28, Hud._CollectibleDilithium);

		Hud._CollectibleDilithium = 100;
		finish.Press();
		EngineLoop.RunFrames(30);
		Assert.InRange(Hud._CollectibleDilithium, 70, 71);
		Assert.Equal(100, SessionOfficerSavedData.Instance().getOfficerData("o3001").health);
		Assert.False(kira.IsCurrentState<SVPlayerStateHealing>());
		NoErrors();
	}

	[Fact]
	public void A_slightly_wounded_officer_heals_by_itself_in_time_for_the_missing_health_without_paying()
	{
		SVPlayerStateMachine kira = Wounded(40);
		// 60 of 100 health missing: 60% of the 30 minutes.
		Assert.InRange(OfficerHealingManager.Instance().GetRemainingHealingTimer("o3001"), 1075, 1080);
		int command = Hud._CollectibleCommand;

		PassAll(1080, 30);
		Assert.Equal(100, SessionOfficerSavedData.Instance().getOfficerData("o3001").health);
		Assert.Equal(100, kira.health);
		Assert.Equal(command, Hud._CollectibleCommand);
		NoErrors();
	}

	[Fact]
	public void The_system_buttons_no_officer_alert_keeps_the_player_in_the_ship_view_with_the_wounded_officer_healing()
	{
		SVPlayerStateMachine kira = Wounded(40);
		// The system tutorial not played yet, and it wants two free officers: Kira is the only one
		// (the captain commands the flagship).
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TUTORIAL_SYS_COMPLETED, false);

		Press(Hud.hudBottomPanel.systemButton.transform);
		EngineLoop.RunFrames(30);
		Assert.Equal(LocalizationManager.Instance.GetText("POPUP_NO_OFFICER_FOR_SYSTEM_TUTORIAL"), Popup("descText").GetComponent<Text>().text);
		Press(Popup("Button1"));   // OK
		EngineLoop.RunFrames(30);
		Assert.True(MainDriver.Instance().IsInShipView());

		// Kira's 60 missing health still heal in the 18 minutes.
		PassAll(1080, 30);
		Assert.Equal(100, SessionOfficerSavedData.Instance().getOfficerData("o3001").health);
		Assert.Equal(100, kira.health);
		NoErrors();
	}

	// ---- an officer story ----

	/// <summary>Kira (o3001), whose story o1201 (from level 1, one step in the bridge) waits, joins the crew; the game starts again.</summary>
	static SVPlayerStateMachine Kira()
	{
		Boot();
		Hud._CollectibleCommand = 300;   // under the o395 storage of 500 (a full store takes nothing)
		SessionOfficerSavedData.Instance().SaveOfficerPurchased("o3001");
		Restart();
		return SVPlayerManager.Instance().getPlayer("o3001");
	}

	static GameObject StoryIcon() => Hud.GetComponentsInChildren<Transform>(true).First(t => t.name == "StoryIcon").gameObject;

	/// <summary>The story icon pressed: the officer beams into the step's room and works there for its 10 seconds; true when it did.</summary>
	static bool RoomStep(SVPlayerStateMachine officer)
	{
		CloseOptions();
		Press(StoryIcon().transform);
		PassAll(2);   // beamed out, beamed into the bridge
		RoomStateMachine bridge = ShipView.Instance().GetStaticRoomWithType(ShipView.RoomType.BridgeRoom).GetComponent<RoomStateMachine>();
		if (!bridge.IsCurrentState<RoomStateInStory>()) return false;
		PassAll(2);
		Assert.True(officer.IsCurrentState<SVPlayerStoryState>(), Errors());
		PassAll(10);   // the step's 10 seconds in the room; then the officer beams back and the reward shows
		Assert.True(TestWorld.RunUntil(() => Hud.GetComponentInChildren<SV_OfficerStoryRewardPopUp>() != null, 600), Errors());
		return true;
	}

	[Fact]
	public void A_story_room_step_sends_its_officer_to_work_in_the_room_and_the_last_step_pays_the_reward()
	{
		SVPlayerStateMachine kira = Kira();
		SV_OfficerStorymanager story = SV_OfficerStorymanager.Instance();
		Assert.True(StoryIcon().activeSelf, Errors());
		Assert.Equal(("o1201", "o3001", 0), (story.currentStoryCode, story.selectedOfficerCode, story.currentStoryStep));
		var before = (Hud._CollectibleCommand, Hud._CollectibleDilithium);

		Assert.True(RoomStep(kira), Errors());
		Assert.False(StoryIcon().activeSelf);
		SV_OfficerStoryRewardPopUp reward = Hud.GetComponentInChildren<SV_OfficerStoryRewardPopUp>();
		Assert.NotNull(reward);
		Assert.Equal(("+100", "+5"), (reward.commandTxt.text, reward.dilithiumTxt.text));
		Assert.Contains("o1201", story.completedStories);
		Assert.Contains("o1201", ((ArrayList)SessionCommon.Instance().GetOfficerStorySessionData()[SessionCommon.KEY_OFFICER_STORY_COMPLETED_STORY]).Cast<string>());
		Assert.Equal(string.Empty, story.currentStoryCode);

		Press(reward.transform.Find("PopUpBG/DoubleFrame/BeamOut"));   // OK
		EngineLoop.RunFrames(60);
		Assert.Equal((before.Item1 + 100, before.Item2 + 5), (Hud._CollectibleCommand, Hud._CollectibleDilithium));
		Assert.False(story.CheckIfStoryIsAvailable());   // done once
		NoErrors();
	}

	[Fact]
	public void The_story_officer_who_trained_while_the_story_waited_is_free_for_the_room_step_once_the_training_ends()
	{
		SVPlayerStateMachine kira = Kira();
		Assert.True(StoryIcon().activeSelf, Errors());

		RoomStateMachine room = ShipCrewJobTests.Train("o3001");
		Assert.True(kira.isUnderTraining, Errors());
		Pass(room._timer, 3600, 60);
		Assert.False(kira.isUnderTraining);
		Press(Popup("OkButton"));   // the training-complete popup
		EngineLoop.RunFrames(60);   // the officer walks off to a room of the ship

		Assert.True(RoomStep(kira), "refused: " + Hud.popupMsgGO.transform.Find("Text").GetComponent<Text>().text + " free " + SV_OfficerStorymanager.Instance().isOfficerFree + "\n" + Errors());
		Assert.Contains("o1201", SV_OfficerStorymanager.Instance().completedStories);
		NoErrors();
	}
}
