using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The ship-view jobs around an officer's own care and story: healing in the sick bay and an
/// officer story, on the ship view ShipRoomJobTests.Scene sets up (officers placed as
/// ShipCrewJobTests places them). Prefabs that are not written are handed in with only the
/// children the code looks up.
/// </summary>
public class ShipStoryTests
{
	static Hud Hud => global::Hud.Instance();
	static int setupErrors;

	/// <summary>A private static helper of another ship test class (its signature unchanged).</summary>
	static object Call(Type owner, string helper, params object[] args) =>
		owner.GetMethod(helper, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

	static Ship Scene()
	{
		GameServer.Stop();
		Ship ship = (Ship)Call(typeof(ShipRoomJobTests), "Scene");
		MainDriver.Instance().gameObject.AddComponent<OfficerHealingManager>();   // the Loader scene's MainDriver carries it
		setupErrors = EngineLoop.LoggedExceptions.Count;
		return ship;
	}

	static string Errors() => string.Join("\n", EngineLoop.LoggedExceptions.Skip(setupErrors).Select(e => string.Join("\n", e.ToString().Split('\n').Take(6))));

	static void NoErrors() => Assert.True(EngineLoop.LoggedExceptions.Count == setupErrors, Errors());

	static SVPlayerStateMachine Officer(string code) => (SVPlayerStateMachine)Call(typeof(ShipCrewJobTests), "Officer", code);

	static Button PopupButton(string name) => PopUp.Instance()._popupObject.transform.Find("Panel/" + name).GetComponent<Button>();

	/// <summary>Lets game time pass on every running timer (the game's timers read the clock).</summary>
	static void Pass(int seconds, int frames = 5)
	{
		foreach (Timer t in TimerManager.Instance().m_timerList.ToArray()) t.updateTimer(seconds);
		EngineLoop.RunFrames(frames);
	}

	// ---- J11 heal an officer in the sick bay ----

	/// <summary>Kira (o3001) back from a mission with the given health, placed in the ship; the healing timers set up as every ship view load does.</summary>
	static SVPlayerStateMachine Wounded(int health)
	{
		SessionOfficerSavedData.Instance().SaveOfficerPurchased("o3001");
		SessionOfficerSavedData.Instance().saveOfficerHealth("o3001", health);
		SVPlayerStateMachine kira = Officer("o3001");
		OfficerHealingManager.Instance().Init();
		return kira;
	}

	/// <summary>The officer card's heal button (to the sick bay), and yes on the healing-cost popup.</summary>
	static void Heal(SVPlayerStateMachine officer)
	{
		SVPlayerManager.Instance().AssignOfficerToSickBayRoom(officer.code);
		PopupButton("Button1").onClick.Invoke();
		EngineLoop.RunFrames(60);
		Assert.True(officer.IsCurrentState<SVPlayerStateHealing>(), Errors());
	}

	[Fact]
	public void A_wounded_officer_pays_the_healing_cost_lies_in_a_sick_bed_and_is_saved_healthy_when_the_time_is_up()
	{
		Scene();
		SVPlayerStateMachine kira = Wounded(0);
		GameObject sickBay = ShipView.Instance().GetStaticRoomWithType(ShipView.RoomType.SickBayRoom);   // map tiles 3 and 4
		Assert.Equal(Const.SICKBAY_MAX_CAP, sickBay.GetComponentsInChildren<SickBed>().Length);
		int command = Hud._CollectibleCommand;

		Heal(kira);
		Assert.Equal(command - 20, Hud._CollectibleCommand);   // o3001 repaircost: 20 command, 30 minutes
		Assert.InRange(OfficerHealingManager.Instance().GetRemainingHealingTimer("o3001"), 1790, 1800);
		SickBed bed = kira.allotedSickBed;
		Assert.False(bed.isEmpty);
		Assert.True(SessionOfficerSavedData.Instance().getOfficerData("o3001").isInSickBay);

		Pass(1800, 60);
		NoErrors();
		SessionOfficerData saved = SessionOfficerSavedData.Instance().getOfficerData("o3001");
		Assert.Equal((100, false, false), (saved.health, saved.isInSickBay, saved.isHealing));
		Assert.Equal(100, kira.health);
		Assert.True(bed.isEmpty);
		Assert.False(kira.IsCurrentState<SVPlayerStateHealing>());
	}

	[Fact]
	public void The_sick_beds_finish_button_takes_a_dilithium_a_minute_left_and_heals_at_once_but_not_without_the_dilithium()
	{
		Scene();
		SVPlayerStateMachine kira = Wounded(0);
		Heal(kira);
		Button finish = kira.allotedSickBed._ptrSpeedUpButton;
		// A dilithium a minute left: 30 for the 1800 s, 29 once a wall-clock second has passed.
		Assert.InRange(int.Parse(kira.allotedSickBed._ptrSpeedUpCostText.text), 29, 30);

		Hud._CollectibleDilithium = 28;
		finish.onClick.Invoke();
		EngineLoop.RunFrames(30);
		Assert.True(kira.IsCurrentState<SVPlayerStateHealing>(), Errors());
		Assert.Equal(28, Hud._CollectibleDilithium);

		Hud._CollectibleDilithium = 100;
		finish.onClick.Invoke();
		EngineLoop.RunFrames(30);
		NoErrors();
		Assert.InRange(Hud._CollectibleDilithium, 70, 71);
		Assert.Equal(100, SessionOfficerSavedData.Instance().getOfficerData("o3001").health);
		Assert.False(kira.IsCurrentState<SVPlayerStateHealing>());
	}

	[Fact]
	public void A_slightly_wounded_officer_heals_by_itself_in_time_for_the_missing_health_and_the_sick_bay_turns_it_away()
	{
		Scene();
		SVPlayerStateMachine kira = Wounded(40);
		// 60 of 100 health missing: 60% of the 30 minutes.
		Assert.InRange(OfficerHealingManager.Instance().GetRemainingHealingTimer("o3001"), 1075, 1080);
		int command = Hud._CollectibleCommand;

		SVPlayerManager.Instance().AssignOfficerToSickBayRoom("o3001");
		EngineLoop.RunFrames(30);
		Assert.Null(PopUp.Instance()._popupObject);   // no healing-cost popup
		Assert.Equal("SV_SICKBAY_HEALING", Hud.popupMsgGO.GetComponentInChildren<Text>().text);
		Assert.False(kira.isInSickBay);

		Pass(1080, 30);
		NoErrors();
		Assert.Equal(100, SessionOfficerSavedData.Instance().getOfficerData("o3001").health);
		Assert.Equal(100, kira.health);
		Assert.Equal(command, Hud._CollectibleCommand);
	}

	// ---- J31 an officer story ----

	static GameObject Part(GameObject parent, string path, params Type[] components) =>
		(GameObject)Call(typeof(ShipCrewJobTests), "Part", parent, path, components);

	[Fact]
	public void A_story_room_step_sends_its_officer_to_work_in_the_room_and_the_last_step_pays_the_reward()
	{
		Scene();
		SVPlayerStateMachine kira = Officer("o3001");   // o1201: Kira's story, from level 1, one room step
		kira.anim_body = kira.transform.Find("MaleOfficer_Body").GetComponent<Animator>();   // the character prefab's wiring
		kira.anim_head = kira.transform.Find("MaleOfficer_Head").GetComponent<Animator>();
		GameObject icon = Part(Hud.gameObject, "StoryIcon", typeof(Image), typeof(Button));
		icon.SetActive(false);
		Resources.StandInPrefabs[SV_OfficerStorymanager.REWARD_POPUP_PREFAB] = EngineLoop.Prefab("OfficerStoryRewardPopUp", go =>
		{
			go.AddComponent<RectTransform>();
			foreach (string t in new[] { "PopUpBG/DoubleFrame/Title", "PopUpBG/DoubleFrame/Continue/Text", "PopUpBG/DoubleFrame/BeamOut/Text" })
				Part(go, t, typeof(Text));
			ShipViewTests.Fill(go.AddComponent<SV_OfficerStoryRewardPopUp>());
		});
		foreach (string r in new[] { "Command", "Power", "Research" })
			Part(Hud.gameObject, "HudPanel/ResourcePanel/" + r + "Btn/MaxLimitText");   // the HUD's storage labels
		foreach (string r in new[] { "Command", "Power", "Research", "Dilithium", "Probe" })
			Part(Hud.ShopResourceIcon, r, typeof(Image));   // the HUD's flying reward icon
		Resources.StandInPrefabs["Prefabs/Common/ResourceFlyXPNew"] = EngineLoop.Prefab("ResourceFlyXPNew", go => go.AddComponent<RectTransform>());
		SV_OfficerStorymanager story = SV_OfficerStorymanager.Instance();

		RoomStore store = RoomStore.Instance;   // the room lists RoomStore.Start begins with (the store panel is not opened)
		(store.listOfCommandRoom, store.listOfResearchRoom, store.listOfPowerRoom, store.listOfOtherRoom) = (new ArrayList(), new ArrayList(), new ArrayList(), new ArrayList());
		store.gameObject.AddComponent<Image>();
		Hud.UpdateResourceStorageBaseValues();   // the flagship's storage, as the HUD sets it up
		ShipView.Instance().PlaceRoom();   // the ship view's load picks the story of the moment
		EngineLoop.RunFrames(3);
		Assert.True(icon.activeSelf, Errors());
		Assert.Equal(("o1201", "o3001", 0), (story.currentStoryCode, story.selectedOfficerCode, story.currentStoryStep));
		Hud._CollectibleCommand = 300;   // under the o116 storage of 500 (a full store takes nothing)
		var before = (Hud._CollectibleCommand, Hud._CollectibleDilithium);

		icon.GetComponent<Button>().onClick.Invoke();
		Assert.False(icon.activeSelf);
		Pass(2);   // beamed out, beamed into the bridge
		RoomStateMachine bridge = ShipView.Instance().GetStaticRoomWithType(ShipView.RoomType.BridgeRoom).GetComponent<RoomStateMachine>();
		Assert.True(bridge.IsCurrentState<RoomStateInStory>(), Errors());
		Pass(2);
		Assert.True(kira.IsCurrentState<SVPlayerStoryState>(), Errors());

		Pass(10, 60);   // the step's 10 seconds in the room
		SV_OfficerStoryRewardPopUp reward = Hud.GetComponentInChildren<SV_OfficerStoryRewardPopUp>();
		Assert.NotNull(reward);
		Assert.Equal(("+100", "+5"), (reward.commandTxt.text, reward.dilithiumTxt.text));
		Assert.Contains("o1201", story.completedStories);
		Assert.Contains("o1201", ((ArrayList)SessionCommon.Instance().GetOfficerStorySessionData()[SessionCommon.KEY_OFFICER_STORY_COMPLETED_STORY]).Cast<string>());
		Assert.Equal(string.Empty, story.currentStoryCode);

		reward.OnClickOkButton();
		EngineLoop.RunFrames(60);
		NoErrors();
		Assert.Equal((before.Item1 + 100, before.Item2 + 5), (Hud._CollectibleCommand, Hud._CollectibleDilithium));
		Assert.False(story.CheckIfStoryIsAvailable());   // done once
	}
}
