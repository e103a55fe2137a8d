using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A new player's tutorials played as the player plays them, each from where the player reaches it to
/// its completion flag: the player presses what the tutorial's hand points at, its Continue, or taps
/// the room its frame is on, and lets the tutorial's own timers run.
/// </summary>
public class TutorialPlayTests
{
	static TutorialStateMachine Tutorial => TestWorld.Tutorial();

	/// <summary>The room that the ship view tutorial builds on the tile its frame is on.</summary>
	static RoomStateMachine Lab => Ship.Instance().getRoomObjectUsingRowAndCol(3, 1).GetComponent<RoomStateMachine>();

	static bool Saved(string flag) => (bool)TutorialSessionSavedData.Instance().GetTutorialData(flag);

	/// <summary>
	/// One move of the player: the speech bubble's Continue, else the button a tutorial hand is on,
	/// else a tap on the room the tutorial frames (its collect icon once it has one); false when
	/// nothing is pointed at yet.
	/// </summary>
	internal static bool Follow()
	{
		Button pointed = Object.FindObjectsOfType<Animator>().Where(a => a.name == "HandGestures(Clone)" && a.gameObject.activeInHierarchy)
			.Select(a => a.transform.parent == null ? null : a.transform.parent.GetComponentInParent<Button>()
				?? a.transform.parent.GetComponentsInChildren<Button>().FirstOrDefault(b => b.enabled))   // the one arrow the tutorial leaves on
			.FirstOrDefault(b => b != null && b.enabled && b.IsInteractable() && b.GetComponent<Image>()?.raycastTarget != false);
		Button next = Tutorial.tutorialpanel != null && Tutorial.tutorialpanel.activeInHierarchy ? Tutorial.TutorialNextButton : null;
		GameObject frame = GameObject.Find("TutorialStepThree(Clone)");
		if (next != null && next.gameObject.activeInHierarchy && next.IsInteractable()) next.Press();
		else if (pointed != null) pointed.Press();
		else if (frame != null)
		{
			RoomStateMachine room = frame.transform.parent.GetComponent<RoomStateMachine>();
			Transform icon = room.transform.Find("collectibleIcons");
			if (room.roomState != ShipView.RoomState.Empty && !icon.gameObject.activeInHierarchy) return false;
			ShipJobTests.TapAt(room.roomState == ShipView.RoomState.Empty ? ShipJobTests.Inside(room) : icon.position);
		}
		else return false;
		return true;
	}

	/// <summary>
	/// Follows the tutorial until done holds, a move every 20 frames (the bubbles' and hands' short
	/// delays); first the test's own move when it makes one.
	/// </summary>
	internal static void FollowUntil(System.Func<bool> done, System.Func<bool> own = null, int moves = 200)
	{
		for (int i = 0; i < moves && !done(); i++)
		{
			if (own == null || !own()) Follow();
			EngineLoop.RunFrames(20);
		}
		Assert.True(done(), TestWorld.Logged());
	}

	// ---- a new player's tutorials, in one run of the game ----

	[Fact]
	public void A_new_player_plays_every_tutorial_in_one_run_from_the_name_to_the_pvp_battle_won()
	{
		ShipViewTutorial("Botany");
		FleetTutorial("o116");
		SystemTutorial();
		AwayMissionTutorial();
		PvpTutorial();
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
	}

	[Fact]
	public void The_dominion_choice_plays_the_fleet_setup_tutorial_buying_the_botany_bay()
	{
		string kept = null;
		After(ref kept, () => { ShipViewTutorial("Dominion"); kept = TestWorld.Keep(); });
		FleetTutorial("o395");
		Assert.True(EngineLoop.LoggedExceptions.Count == 0, TestWorld.Logged());
	}

	/// <summary>The ship view tutorial of a new player whose intro chose ship (its button's name), from the name to its end.</summary>
	static void ShipViewTutorial(string ship)
	{
		TestWorld.NewPlayer();
		TestWorld.FirstMinutes("Picard", ship);
		ShipJobTests.Stand();
		// The captain's log: each line skipped.
		while (Tutorial.IsCurrentState<TutorialSVPrebuildInstructions>() && Tutorial.skipButton.gameObject.activeInHierarchy)
		{
			Tutorial.skipButton.Press();
			EngineLoop.RunFrames(20);
		}
		Assert.True(TestWorld.RunUntil(() => Tutorial.IsCurrentState<TutorialSVBuildRoom>(), 300), TestWorld.Logged());
		// The framed empty tile, the store's research lab, its finish, crew, rush and collect; the
		// crew unassigned, the crew quarters built and finished; the quests.
		FollowUntil(() => Saved(Const.TUTORIAL_SHIPVIEW_COMPLETED));

		Assert.Equal("o2", Lab.code);
		Assert.Equal(2, Ship.Instance()._roomsList.Count(r => r.GetComponent<RoomStateMachine>().code == "o16" && r.GetComponent<RoomStateMachine>().IsParentRoom()));
		// The daily reward's calendar that the tutorial's end shows: closed, its reward left for later.
		Meta.Find(DailyRewardManager.Instance().dailyRewardPopup, "CloseButton").Press();
		EngineLoop.RunFrames(30);
	}

	// ---- the later tutorials, each reached by play from where the one before left the player, after a restart ----

	static string s_ShipView, s_Fleet, s_AwayMission;

	/// <summary>
	/// The game started again on the device folder that the tutorial before left (that tutorial's
	/// test played first when none has yet), until the ship view stands.
	/// </summary>
	static void After(ref string kept, System.Action before)
	{
		if (kept == null) before();
		TestWorld.Resume(kept);
		ShipJobTests.Stand();
	}

	/// <summary>Runs until the level-up window shows, and closes it (and the rating prompt of some levels).</summary>
	static void LevelUp(int level)
	{
		Hud hud = Hud.Instance();
		Assert.True(TestWorld.RunUntil(() => hud.GetComponent<LevelUpUI>().levelUpPopup != null && hud.GetComponent<LevelUpUI>().levelUpPopup.activeInHierarchy, 300), hud._currentXP + "/" + hud._currentXPTotal + TestWorld.Logged());
		Assert.Equal(level, hud._currentLevel);
		// A tap while its clip plays does nothing: tapped until it closes.
		GameObject popup = hud.GetComponent<LevelUpUI>().levelUpPopup;
		Assert.True(TestWorld.RunUntil(() => { if (popup != null) popup.GetComponent<Button>().Press(); return popup == null; }, 600), TestWorld.Logged());
		EngineLoop.RunFrames(30);
		if (hud.rateMePopup != null) Meta.Find(hud.rateMePopup, "Panel/Button5").Press();
		EngineLoop.RunFrames(30);
	}

	[Fact]
	public void The_fleet_setup_tutorial_buys_and_finishes_a_ship_gives_it_an_officer_and_makes_it_the_flagship()
	{
		After(ref s_ShipView, () => { ShipViewTutorial("Botany"); s_ShipView = TestWorld.Keep(); });
		FleetTutorial("o116");
		s_Fleet = TestWorld.Keep();
	}

	/// <summary>The fleet setup tutorial from the ship view at level 1 to its end; ship is the tutorial ship it buys.</summary>
	static void FleetTutorial(string ship)
	{
		Hud hud = Hud.Instance();
		// The store's free officer pack: not at level 1.
		Button close = hud.go_Shop.transform.Find("Parent/Panel/TitleTab/CloseButton").GetComponent<Button>();
		void CloseStore() { Assert.True(TestWorld.RunUntil(close.IsInteractable, 600), TestWorld.Logged()); close.Press(); EngineLoop.RunFrames(60); }
		Assert.False(ShopTests.OpenStoreAt("Offers", "o708").claimButton.IsInteractable());
		CloseStore();
		// Level 2, the fleet's: the quest that the ship view tutorial finished claimed, a command
		// center built with its reward, its construction's time passed, its crew's work rushed.
		Meta.HudButton(Meta.Quests).Press();
		EngineLoop.RunFrames(30);
		Meta.Find(QuestManager.Instance().questPanel, "Scroll View/Viewport/Content/o1101/ClaimButton").Press();
		EngineLoop.RunFrames(30);
		Meta.Find(QuestManager.Instance().questPanel, "CloseButton").Press();
		EngineLoop.RunFrames(30);
		// The center's 75 command: the lab that the ship view tutorial stopped gave its cycle only when
		// stopped in the cycle's first second of the clock; the player lets it work a cycle and collects.
		RoomStateMachine lab = Lab;
		ShipRoomJobTests.Assign(lab);
		ShipJobTests.Pass(lab._timer, 3600);
		Transform icon = lab.transform.Find("collectibleIcons");
		Assert.True(TestWorld.RunUntil(() => icon.gameObject.activeInHierarchy, 300), TestWorld.Logged());
		ShipJobTests.TapAt(icon.position);
		RoomStateMachine center = ShipJobTests.Build("o1");
		ShipJobTests.Pass(center._timer, 600);   // its ten minutes
		Assert.True(TestWorld.RunUntil(() => center.IsCurrentState<RoomStateIdle>() && center.assignedCharacters.Count == 0, 3000), TestWorld.Logged());
		ShipRoomJobTests.Assign(center);
		ShipRoomJobTests.Rush(center);   // the first rush: full chance
		LevelUp(2);

		// The free officer pack that level 2 offers: claimed, its officers shown, the store closed.
		ShopItem free = ShopTests.OpenStoreAt("Offers", "o708");
		free.claimButton.Press();
		Assert.False(free.claimButton.IsInteractable());   // claimed: not again before the next level that offers it
		Assert.EndsWith(": 5", free.superRareOfficerGO.text);   // LevelOfficerPack 2,3: level 2, then every third level
		Transform opening = hud.purchaseContent.transform.Find("purchaseContent");
		Assert.True(TestWorld.RunUntil(() => opening.GetComponentInChildren<PackOpen>()?.skipAnimationButton.gameObject.activeInHierarchy == true, 900), TestWorld.Logged());
		PackOpen pack = opening.GetComponentInChildren<PackOpen>();
		pack.skipAnimationButton.Press();
		// The officers shown, the same button closes the opening.
		Assert.True(TestWorld.RunUntil(() => { if (pack.skipAnimationButton.gameObject.activeInHierarchy && pack.skipAnimationButton.IsInteractable()) pack.skipAnimationButton.Press(); return !hud.purchaseContent.activeSelf; }, 900), TestWorld.Logged());
		CloseStore();
		Assert.Equal(4, GameInfoController.Instance().GetOfficerDataDict().Keys.Count(SessionOfficerSavedData.Instance().IsPurchased));

		hud.hudBottomPanel.fleetButton.GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => Tutorial.IsCurrentState<TutorialFleetIntroduction>(), 900), TestWorld.Logged());

		// The hand on the ship options' flagship button points at the finish button above it.
		Transform options = Hud.Instance().shipOptionpanel.transform;
		FollowUntil(() => Saved(Const.TUTORIAL_FLEETSETUP_COMPLETED), () =>
		{
			Transform hand = options.Find("FlagShipButton/HandGestures(Clone)");
			if (hand == null || !hand.gameObject.activeInHierarchy || options.Find("FlagShipButton").GetComponent<Button>().IsInteractable()) return false;
			options.Find("UpgradeButton").GetComponent<Button>().Press();
			return true;
		});

		Assert.Equal(ship, SessionShipSavedData.Instance().currentFlagShipCode);
		Assert.DoesNotContain(SessionShipSavedData.Instance().getShipData(ship).officersAssigned.Cast<string>().Single(), new[] { "o3001", "o3002" });   // one of the pack's
	}

	static void ThroughTheSystemTutorial()
	{
		After(ref s_Fleet, new TutorialPlayTests().The_fleet_setup_tutorial_buys_and_finishes_a_ship_gives_it_an_officer_and_makes_it_the_flagship);
		SystemTutorial();
	}

	/// <summary>The system tutorial played from the HUD's system button to its engage.</summary>
	static void SystemTutorial()
	{
		Hud.Instance().hudBottomPanel.systemButton.GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => Tutorial.IsCurrentState<TutorialSystemIntroduction>(), 900), TestWorld.Logged());

		// The probe's Continue once the mission panel, which the planet's bundles open, is there.
		GameObject mission = PSectorManager.Instance().AwayMissionSelectionPanel;
		FollowUntil(() => Saved(Const.TUTORIAL_SYS_COMPLETED), () => Tutorial.IsCurrentState<TutorialSystemProbe>()
			&& Tutorial.TutorialNextButton.gameObject.activeInHierarchy && !mission.activeInHierarchy);
	}

	[Fact]
	public void The_system_tutorial_probes_its_planet_fills_the_mission_with_two_officers_and_engages()
	{
		ThroughTheSystemTutorial();

		Assert.Equal(2, AwayMissionInfoManager.Instance().selectedOfficersCount);
		// The away mission it warps to starts the away mission's tutorial.
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().IsInAwayMission() && Tutorial.IsCurrentState<AMTutorialIntroduction>(), 900), TestWorld.Logged());
	}

	[Fact]
	public void The_away_mission_tutorial_plays_its_two_maps_from_the_objectives_to_its_completion()
	{
		ThroughTheSystemTutorial();
		AwayMissionTutorial();
		s_AwayMission = TestWorld.Keep();
	}

	/// <summary>The away mission tutorial from the system tutorial's engage, its two maps, back to the system.</summary>
	static void AwayMissionTutorial()
	{
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().IsInAwayMission() && Tutorial.IsCurrentState<AMTutorialIntroduction>(), 900), TestWorld.Logged());
		Assert.Equal("o504", AMManager.Instance().mapCode);

		// The objectives; the first map's moves, its two Klingons shot, the outcrop cropped; the
		// beam-out and the result screen's: back in the system, one map played.
		FollowUntil(() => MainDriver.Instance().IsInSystem() && PSectorManager.Instance()?.planetsPanel != null && AwayMissionTests.Planet("o74") != null, AwayMove, 300);
		Assert.Equal(1, int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString()));
		Assert.False(Saved(Const.TUTORIAL_AM_COMPLETED));

		// The planet probed again; its mission panel holds the two officers of the first: engage.
		AwayMissionTests.Probe(AwayMissionTests.Planet("o74"));
		PSectorManager.Instance().AwayMissionSelectionPanel.transform.Find("AwayMission/NextButton").GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().IsInAwayMission() && Tutorial.IsCurrentState<AMTutorialStateMap1>(), 900), TestWorld.Logged());
		Assert.Equal("o505", AMManager.Instance().mapCode);

		// The second map: each officer to its alien device, hacked in order; the beam-out.
		FollowUntil(() => Saved(Const.TUTORIAL_AM_COMPLETED), AwayMove, 300);
		Assert.Equal(2, int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString()));
		Assert.True(MainDriver.Instance().IsAwayMissionTutorialCompleted());
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().IsInSystem(), 900), TestWorld.Logged());
	}

	/// <summary>
	/// A move of the away mission's tutorial that Follow does not make: an officer's interaction
	/// waited for (its clock's seconds passed one at a time with the frames), the result screen's beam-out, with no hand and
	/// no line up the action the interactable's popup leaves on or the question's continue; a hand
	/// over the HUD points at the bulb that is on, a hand over the combat canvas at the enemy in the
	/// officer's range.
	/// </summary>
	static bool AwayMove()
	{
		if (!MainDriver.Instance().IsInAwayMission() || PlayerManager.Instance()?.currentPlayerGO == null) return false;
		GameObject hand = Object.FindObjectsOfType<Animator>().FirstOrDefault(a => a.name == "HandGestures(Clone)" && a.gameObject.activeInHierarchy)?.gameObject;
		PlayerStateMachine current = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
		for (int second = 0; current.IsCurrentState<PlayerStateInteracting>() && second < 10; second++)
		{
			// A second of the clock the timers read, added once the real clock's own second has just
			// turned and a frame has seen it: an interaction looks for each second of its timer in turn
			// (==), and a real second turning in the same gap between frames would skip one.
			int stamp = TimerManager.Instance().GetTimeStamp();
			while (TimerManager.Instance().GetTimeStamp() == stamp) System.Threading.Thread.Sleep(5);
			EngineLoop.Frame();
			foreach (Timer t in TimerManager.Instance().m_timerList.ToArray()) t.updateTimer(1);
			EngineLoop.RunFrames(60);
		}
		if (!current.IsCurrentState<PlayerStateIdle>() && !current.IsCurrentState<PlayerStateAttack>()) return true;
		bool speaking = Tutorial.tutorialpanel != null && Tutorial.tutorialpanel.activeInHierarchy && Tutorial.TutorialNextButton.gameObject.activeInHierarchy;
		WinLoosePopUp result = Object.FindObjectOfType<WinLoosePopUp>();
		if (result != null)
		{
			result.transform.Find("PopUpBG/DoubleFrame/BeamOut").GetComponent<Button>().Press();
			return true;
		}
		if (hand == null && !speaking && PopUp.IsPopupExists() && PopUp.Instance()._popupObject != null)
		{
			Button choice = PopUp.Instance()._popupObject.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == "InitiateButton" && b.IsInteractable())
				?? PopUp.Instance()._popupObject.transform.Find("Panel/Button2")?.GetComponent<Button>();
			if (choice == null || !choice.IsInteractable()) return false;
			choice.Press();
			return true;
		}
		if (hand == null || hand.transform.parent == null) return false;
		if (hand.transform.parent == Hud.Instance().transform)
		{
			GameObject bulb = Object.FindObjectsOfType<BoxCollider2D>().Select(b => b.gameObject).FirstOrDefault(b => b.name == "popupAction" && b.activeInHierarchy);
			if (bulb == null) return false;
			TestWorld.Tap(bulb.transform.position);
			return true;
		}
		if (hand.transform.parent.name == "CombatCanvas")
		{
			EnemyStateMachine enemy = current.inRangeEnemies.FirstOrDefault(e => e.IsEnemyAlive());
			if (enemy == null) return false;
			TestWorld.Tap(enemy.transform.position);
			return true;
		}
		return false;
	}

	[Fact]
	public void The_pvp_tutorial_from_the_rift_finds_a_bot_and_wins_the_battle_by_the_moves_and_shots_it_points_at()
	{
		After(ref s_AwayMission, The_away_mission_tutorial_plays_its_two_maps_from_the_objectives_to_its_completion);
		PvpTutorial();
	}

	/// <summary>The PvP tutorial at level 2, from the ship view or the system, to the battle won.</summary>
	static void PvpTutorial()
	{
		// Level 3, the rift's: the daily reward claimed from Quark's calendar, a training room built
		// with it, its construction's time passed.
		Meta.HudButton(Meta.Quark).Press();
		EngineLoop.RunFrames(30);
		Meta.Find(Hud.Instance().quarkPrefab, "Calendar").Press();
		Meta.Find(DailyRewardManager.Instance().dailyRewardPopup, "ClaimButton").Press();
		EngineLoop.RunFrames(30);
		Hud.Instance().hudBottomPanel.shipButton.GetComponent<Button>().Press();
		ShipJobTests.Stand();
		ShipJobTests.Pass(ShipJobTests.Build("o20", "OtherTab")._timer, 600);   // its ten minutes
		LevelUp(3);
		Hud.Instance().hudBottomPanel.systemButton.GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().IsInSystem() && PSectorManager.Instance().SectorMap.activeInHierarchy, 900), TestWorld.Logged());
		FleetBattleUIManager ui = FleetBattleUIManager.Instance();
		FleetBattleTests.Rift().Press();
		Assert.True(TestWorld.RunUntil(() => Tutorial.IsCurrentState<TutorialPVPIntroduction>(), 60), TestWorld.Logged());

		GameObject hand() => Object.FindObjectsOfType<Animator>().FirstOrDefault(a => a.name == "HandGestures(Clone)" && a.gameObject.activeInHierarchy)?.gameObject;
		// The first ship's shots, its move and the second ship's officer ability and shot, as the
		// tutorial points at them; then its Continue on the won battle.
		FollowUntil(() => Saved(Const.TUTORIAL_PVP_COMPLETED), () =>
		{
			if (MainDriver.Instance().IsInSystem())
			{
				// Engage pressed: the bot engages after a few seconds of the real clock.
				if (Tutorial.IsCurrentState<TutorialPVPNewOpponents>() && !ui.readyforBattleButton.IsInteractable())
					return FleetBattleTests.RunSeconds(15, () => MainDriver.Instance().IsInPvP()) || true;
				// The search runs until the bot answers: the game's 10 s for a player to answer pass on its timer.
				Timer bot = FBOnlineGameplayHandler.Instance().botStartTimer;
				if (ui.searchingPanel.activeInHierarchy && bot != null) bot.updateTimer(1);
				return ui.searchingPanel.activeInHierarchy && bot != null;
			}
			if (!MainDriver.Instance().IsInPvP() || FBGameplayHandler.Instance()._currentPlayerGo == null) return false;
			// A ship on its way is waited for; a hand over a ship is a tap on that ship.
			if (FBGameplayHandler.Instance()._currentPlayerGo.GetComponent<FBShipStateMachine>().IsCurrentState<FBShipStateMove>()) return true;
			FBShipStateMachine ship = hand() == null ? null : Object.FindObjectsOfType<FBShipStateMachine>().FirstOrDefault(f => (f.transform.position - hand().transform.position).magnitude < 0.01f);
			if (ship == null) return false;
			TestWorld.Tap(ship.transform.position);
			return true;
		}, 400);

		// Both bots down, the player's two ships still in the battle.
		Assert.Equal(0, FBGameplayHandler.Instance()._opponentCount);
		Assert.Equal(2, Object.FindObjectsOfType<FBShipStateMachine>().Count(f => f._type == FBShipStateMachine.PlayerType.PLAYER && f.GetHealthPoints() > 0));
	}
}
