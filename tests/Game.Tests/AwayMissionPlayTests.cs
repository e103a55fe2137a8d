using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Away-mission play on a mission engaged from the star system (EngageTests.Engage): the map
/// from the planet's bundle, the officers, enemies and interactables of its "Entities" layer placed
/// by PlayerManager / EnemyManager / IOManager, then moves by the direction buttons, fights in
/// attack mode, the interactables' action popups, the end of the mission and the way back to the
/// System scene. The clips' events (the officer's fire frame, the beam's and the shots' ends, the
/// stranger's reveal) come from the animators as the frames run.
/// </summary>
public class AwayMissionPlayTests
{
	// ---- world ----

	static object Get(object target, string field)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return f.GetValue(target);
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>
	/// The mission o501 on planet o401, engaged by a returning player with two officers
	/// (EngageTests.Engage): the officers have beamed in and it is the first officer's turn.
	/// </summary>
	static AMManager Mission() => EngageTests.Engage("o3001", "o3002");

	/// <summary>
	/// Runs frames until cond holds, at most seconds of the game's clock. The game's turn timers
	/// (beam-in, interactions) count the wall clock, so the frames keep pace with it.
	/// </summary>
	static bool Run(Func<bool> cond, float seconds = 6f)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			if (cond()) return true;
			StandInWeb.WaitIdle(50);
			EngineLoop.Frame();
			if (Time.time > clock.Elapsed.TotalSeconds + 0.1) System.Threading.Thread.Sleep(10);
		}
		return cond();
	}

	/// <summary>The exceptions the frames logged, each kind once.</summary>
	static string Logged()
	{
		var seen = new HashSet<string>();
		var text = new System.Text.StringBuilder();
		foreach (Exception e in EngineLoop.LoggedExceptions)
			if (seen.Add(e.GetType().Name + e.StackTrace))
				text.Append("\n----\n").Append(e.GetType().Name).Append(": ").Append(e.Message).Append('\n').Append(string.Join("\n", e.StackTrace.Split('\n'), 0, Math.Min(4, e.StackTrace.Split('\n').Length)));
		return text.ToString();
	}

	// ---- moving ----

	static PlayerStateMachine Current()
	{
		return PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
	}

	static string TileOf(PlayerStateMachine psm)
	{
		PathNode node = psm.playerCurrentTile.GetComponent<PathNode>();
		return node._row + "," + node._col;
	}

	/// <summary>Presses a direction button (NE, NW, SE, SW) and lets the officer walk the tile.</summary>
	static void Press(string direction)
	{
		Button button = GameObject.Find("CombatCanvas/DirectionButtonPanel/" + direction).GetComponent<Button>();
		Assert.True(Run(() => button.IsInteractable()), Logged());   // once the officer's turn lets it be pressed
		button.Press();
		Assert.True(Run(() => Current().IsCurrentState<PlayerStateIdle>()), Logged());
	}

	/// <summary>Presses the attack button (attack mode on, or off again).</summary>
	static void Attack() => GameObject.Find("CombatCanvas/AttackHUD/Attack").GetComponent<Button>().Press();

	[Fact]
	public void Officer_walks_by_the_direction_buttons_and_spends_a_step_a_tile()
	{
		Mission();
		PlayerStateMachine psm = Current();
		// The map of the planet's bundle is the grid: 8 by 8 base tiles less the one under the
		// untagged "Layer 0" tile, which blocks it; the tile tagged walkable there leaves its own.
		AMManager am = AMManager.Instance();
		Assert.Equal(8, am.GetMapMaxRow());
		Assert.Equal(8, am.GetMapMaxCol());
		Assert.Equal(63, am.mapTileObjs.Count);
		Transform bg = am.currentAMMapObject.transform.GetChild(0).Find("BG");
		Assert.Equal(Const.NONWALKABLE, bg.Find("BG[5, 5]").tag);
		Assert.Equal(Const.WALKABLE, bg.Find("BG[6, 1]").tag);
		// The first officer beams in on [2, 2], the second beside it on [3, 2].
		Assert.Equal("2,2", TileOf(psm));
		Assert.Equal(0, psm.GetPlayerStepCount());

		Press("SW");
		Press("SW");
		Assert.Equal("2,4", TileOf(psm));
		Assert.Equal(2, psm.GetPlayerStepCount());
		Text steps = AwayMissionPlayerInfoHud.Instance().player[0].transform.Find("StepCount/stepCount").GetComponent<Text>();
		Assert.Equal("2", steps.text);
		// The tile left is free again; the one stood on is not.
		Assert.Equal(Const.WALKABLE, AMManager.Instance().getNode(2, 2).tag);
		Assert.Equal(Const.NONWALKABLE, psm.playerCurrentTile.tag);

		// Back north-east twice and into the other officer: that tile is taken, nothing moves.
		Press("NE");
		Press("NE");
		Press("SE");
		Assert.Equal("2,2", TileOf(psm));
		Assert.Equal(4, psm.GetPlayerStepCount());
	}

	// ---- fighting ----

	static string StateOf(Framework.StateMachine.MachineBehaviour m)
	{
		return Get(m, "currentState")?.GetType().Name;
	}

	/// <summary>Taps the screen where the object is, as a finger would.</summary>
	static void Tap(GameObject target) => TestWorld.Tap(target.transform.position);

	/// <summary>
	/// The officer's shot in the attack close-up, as its clips play it: the officer's fire frame
	/// (AttackAnim) sends the phaser, whose clip's end (OnPhaserBeamAttackComplete) hits the enemy.
	/// </summary>
	static void Shoot(PlayerStateMachine psm, EnemyStateMachine enemy)
	{
		int health = enemy._health;
		Assert.True(Run(() => enemy._health < health, 10), Logged());
	}

	/// <summary>
	/// Runs an enemy's turn until an officer's turn starts; each shot lands when its clip's event
	/// (EnemyPhaserAttackAnim) fires.
	/// </summary>
	static void EnemyTurn()
	{
		Assert.True(Run(() => AMManager.Instance().isplayerChance && !PlayerManager.Instance().isAttackAnimRunning()
			&& AMManager.Instance().amsm.IsCurrentState<AMStateIdle>(), 20), Logged());
	}

	/// <summary>
	/// The fight of the map: the first officer closes in and shoots, the Klingon shoots back on
	/// its turn, the second officer shoots it dead. Returns the Klingon.
	/// </summary>
	static EnemyStateMachine DefeatKlingon()
	{
		EnemyStateMachine klingon = EnemyManager.Instance()._enemyList[0].GetComponent<EnemyStateMachine>();
		PlayerStateMachine first = Current();
		PlayerStateMachine second = PlayerManager.Instance()._playerList[1].GetComponent<PlayerStateMachine>();
		Press("SW");
		Press("SE");
		Attack();
		Tap(klingon.gameObject);
		Shoot(first, klingon);
		EnemyTurn();
		Attack();
		Tap(klingon.gameObject);
		Shoot(second, klingon);
		Assert.True(Run(() => !klingon.gameObject.activeSelf && AMManager.Instance().amsm.IsCurrentState<AMStateIdle>(), 15), Logged());
		return klingon;
	}

	[Fact]
	public void Officers_shoot_the_klingon_in_attack_mode_until_it_dies()
	{
		AMManager am = Mission();
		EnemyStateMachine klingon = EnemyManager.Instance()._enemyList[0].GetComponent<EnemyStateMachine>();
		PlayerStateMachine first = Current();
		PlayerStateMachine second = PlayerManager.Instance()._playerList[1].GetComponent<PlayerStateMachine>();
		Assert.Equal(20, klingon._health);

		// Two tiles towards it: the officer stands within its sight (two tiles) and the Klingon
		// joins the turns.
		Press("SW");
		Press("SE");
		Assert.Contains(klingon, first.inRangeEnemies);
		Assert.Contains(klingon.gameObject, am._combatCharsList);
		Assert.True(am.attackBtn.interactable);
		Attack();
		Assert.True(am.amsm.IsCurrentState<AMStateAttack>());
		// Attack mode: the Klingon is marked as a target and the officer cannot walk.
		Assert.True(klingon.transform.Find("targetIcon").gameObject.activeSelf);
		Assert.False(GameObject.Find("CombatCanvas/DirectionButtonPanel/NE").GetComponent<Button>().interactable);
		Tap(klingon.gameObject);
		Shoot(first, klingon);
		// 12 phaser points (5 + combat 10, at 80 %), give or take one.
		Assert.Contains(klingon._health, new[] { 7, 9 });
		Assert.Equal(4, first.GetPlayerStepCount());

		// The officer's steps are spent: the Klingon, seen now, acts right after the officer and
		// shoots back.
		int health = first.GetHealthPoints() + second.GetHealthPoints();
		EnemyTurn();
		Assert.True(first.GetHealthPoints() + second.GetHealthPoints() < health);
		Assert.Same(second.gameObject, PlayerManager.Instance().currentPlayerGO);

		// The second officer finishes it from where it stands.
		Assert.Contains(klingon, second.inRangeEnemies);
		Attack();
		Tap(klingon.gameObject);
		Shoot(second, klingon);
		Assert.Equal(0, klingon._health);
		Assert.True(Run(() => klingon.IsCurrentState<EnemyStateDie>()), Logged());
		Assert.False(klingon.IsEnemyAlive());
		Assert.Equal(Const.WALKABLE, klingon.enemyCurrentTile.tag);
		// Once the close-up is over the body is taken away and the defeat counted.
		Assert.True(Run(() => !klingon.gameObject.activeSelf, 15), Logged());
		Assert.Equal(1, EnemyManager.Instance().klingonDefeatCount);
		Assert.True(AMObjective.Instance().IsObjectiveCompleted(AMObjective.OBJECTIVES.DEFEATALIENS, EnemyStateMachine.RaceType.Klingon));
	}

	// ---- the end of the mission ----

	[Fact]
	public void Defeating_the_klingon_and_collecting_the_command_wins_rewards_doubled_for_a_video_and_beams_back_to_the_system()
	{
		AMManager am = Mission();
		DefeatKlingon();
		PlayerStateMachine second = Current();
		Assert.Equal(2, second.GetPlayerStepCount());
		Assert.False(AMObjective.Instance().isAllObjectivesComplete());

		// Two tiles south-east lies the command pick-up: collected, the last objective is done
		// and the command is the player's.
		int command = Hud.Instance()._CollectibleCommand;
		Press("SE");
		Press("SE");
		Assert.Equal(20, am.commandColletedInAMBattle);
		Assert.Equal(command + 20, Hud.Instance()._CollectibleCommand);
		Assert.True(Run(() => AMObjective.Instance().isAllObjectivesComplete()), Logged());

		// The beam-out question comes up; continuing shows the result screen with the rewards.
		Assert.True(Run(() => PopUp.IsPopupExists()), Logged());
		PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>().Press();
		Assert.True(am.amsm.IsCurrentState<AMStateMissionSuccess>(), PopUp.Instance()._popupObject?.name + " " + am.showWinLoosePopup + am.isRewardsPopupShown + StateOf(am.amsm) + Logged());
		WinLoosePopUp result = UnityEngine.Object.FindObjectOfType<WinLoosePopUp>();
		Assert.Equal("+20", result.commandTxt.text);
		Assert.False(result.officerGO.activeInHierarchy);   // no officer found here: its box stays hidden
		int points = int.Parse(result.pointsTxt.text.Substring(1));
		Assert.True(points > 0);
		int xp = Hud.Instance()._currentXP;

		// The Klingon's shot left an officer hurt: the result screen heals the injured for dilithium.
		string hurt = PlayerManager.Instance()._playerList.ConvertAll(p => p.GetComponent<PlayerStateMachine>())
			.Find(p => p.GetHealthPoints() < p.GetMaxHealthPoints()).officerCode;
		Assert.True(result.healButton.activeSelf);
		int cost = int.Parse(result.healButton.transform.Find("Image/Cost").GetComponent<Text>().text);
		Hud.Instance()._CollectibleDilithium = cost + 5;
		result.healButton.GetComponent<Button>().Press();
		Assert.Equal(5, Hud.Instance()._CollectibleDilithium);
		SessionOfficerData healed = SessionOfficerSavedData.Instance().getOfficerData(hurt);
		Assert.Equal(healed.maxHealth, healed.health);

		// A video watched for double rewards: the ad plays, the rewards shown are doubled, once.
		Button video = result.transform.Find("PopUpBG/DoubleFrame/videoButton").GetComponent<Button>();
		video.Press();
		Assert.True(Run(() => result.commandTxt.text == "+40", 30), Logged());
		Assert.Equal("+" + 2 * points, result.pointsTxt.text);
		Assert.False(video.interactable);

		// Beaming out: the doubled XP is granted, the officers beam out and the System scene loads.
		result.transform.Find("PopUpBG/DoubleFrame/BeamOut").GetComponent<Button>().Press();
		Assert.True(Run(() => am == null, 10), Logged());
		Assert.Equal(xp + 2 * points, Hud.Instance()._currentXP);
		Assert.True(Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == nameof(Const.SCENE.System), 10), Logged());

		// The game quit and started again: the XP, the heal and its dilithium are as they were.
		TestWorld.Restart(EngineSettings.PersistentDataPath);
		ShipJobTests.Stand();
		Assert.Equal((xp + 2 * points, 5), (Hud.Instance()._currentXP, Hud.Instance()._CollectibleDilithium));
		healed = SessionOfficerSavedData.Instance().getOfficerData(hurt);
		Assert.Equal(healed.maxHealth, healed.health);
	}

	/// <summary>
	/// Presses End Turn at each officer's turn until an officer falls (the Klingon's shots, the spikes); its
	/// revive offer is left to count down to its end. Before each End Turn the officer's turn plays onTurn, if any.
	/// Returns the fallen officer.
	/// </summary>
	static PlayerStateMachine EndTurnsUntilAnOfficerFalls(Action onTurn = null)
	{
		AMManager am = AMManager.Instance();
		Button end = GameObject.Find("CombatCanvas/AttackHUD/EndTurnButton").GetComponent<Button>();
		Func<PlayerStateMachine> down = () => PlayerManager.Instance()._playerList.ConvertAll(p => p.GetComponent<PlayerStateMachine>())
			.Find(p => p.gameObject.activeSelf && p.GetHealthPoints() == 0);
		// At each new turn of an officer (its steps unspent, End Turn free to press) End Turn.
		while (down() == null)
		{
			Assert.True(Run(() => down() != null || (am.isPlayerChance() && end.IsInteractable()
				&& !PlayerManager.Instance().isAttackAnimRunning() && am.amsm.IsCurrentState<AMStateIdle>() && Current().GetPlayerStepCount() < Current().GetMaxStepCount()), 30), StateOf(am.amsm) + Logged());
			if (down() == null)
			{
				onTurn?.Invoke();
				end.Press();
			}
		}
		// From the fall to the offer the frames run unpaced: the close-up's end waits on a wall-clock
		// timer, so the offer can begin before the close-up ends.
		PlayerStateMachine fallen = down();
		Assert.True(TestWorld.RunUntil(() => fallen.IsCurrentState<PlayerStateRevive>(), 300), Logged());
		Transform offer = PopUp.Instance().transform.Find("RevivePopUp(Clone)");
		Assert.True(Run(() => offer == null && !fallen.gameObject.activeSelf, 20), Logged());
		return fallen;
	}

	[Fact]
	public void An_officer_falling_on_the_spikes_in_the_klingons_turn_leaves_the_turns_and_the_other_wins_the_mission()
	{
		AMManager am = Mission();
		int errors = EngineLoop.LoggedExceptions.Count;
		EnemyStateMachine klingon = EnemyManager.Instance()._enemyList[0].GetComponent<EnemyStateMachine>();
		PlayerStateMachine first = Current();
		PlayerStateMachine second = PlayerManager.Instance()._playerList[1].GetComponent<PlayerStateMachine>();
		// The first officer stands on the spikes beside the Klingon, back on them at each of its
		// turns, so that they strike it in the Klingon's turn; the second walks out of sight.
		Press("SW");
		Press("SW");
		Press("SE");
		GameObject.Find("CombatCanvas/AttackHUD/EndTurnButton").GetComponent<Button>().Press();
		Assert.True(Run(() => Current() == second && second.GetPlayerStepCount() == 0 && am.amsm.IsCurrentState<AMStateIdle>(), 30), Logged());
		Press("NE");
		Press("NE");
		Assert.Same(first, EndTurnsUntilAnOfficerFalls(() =>
		{
			PathNode at = first.playerCurrentTile.GetComponent<PathNode>();
			if (Current() == first && TileOf(first) != "3,4")
				Press(at._row < 3 ? "SE" : at._row > 3 ? "NW" : at._col < 4 ? "SW" : "NE");
		}));

		// The turns go on with the second officer alone: back within sight, it shoots the Klingon
		// dead, collects the command and wins.
		Assert.True(Run(() => Current() == second && second.GetPlayerStepCount() == 0, 30), Logged());
		Press("SW");
		Press("SW");
		Attack();
		Tap(klingon.gameObject);
		Shoot(second, klingon);
		EnemyTurn();
		Attack();
		Tap(klingon.gameObject);
		Shoot(second, klingon);
		Assert.True(Run(() => !klingon.gameObject.activeSelf && am.amsm.IsCurrentState<AMStateIdle>(), 15), Logged());
		Press("SE");
		Press("SE");
		Assert.True(Run(() => PopUp.IsPopupExists()), Logged());
		PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>().Press();
		Assert.True(am.amsm.IsCurrentState<AMStateMissionSuccess>(), StateOf(am.amsm) + Logged());
		Assert.True(EngineLoop.LoggedExceptions.Count == errors, Logged());
	}

	[Fact]
	public void Losing_every_officer_to_the_klingon_fails_the_mission_and_beams_back_to_the_system()
	{
		AMManager am = Mission();
		int errors = EngineLoop.LoggedExceptions.Count;
		EndTurnsUntilAnOfficerFalls();
		EndTurnsUntilAnOfficerFalls();

		Assert.True(Run(() => am.amsm.IsCurrentState<AMStateMissionFailed>()), Logged());
		Assert.Equal(0, PlayerManager.Instance()._alivePlayersCount);
		Assert.True(am.isMissionFailed);
		WinLoosePopUp result = UnityEngine.Object.FindObjectOfType<WinLoosePopUp>();
		Assert.Equal(LocalizationManager.Instance.GetText("MISSION_FAILED").ToUpper(), result.titleTxt.text);
		int xp = Hud.Instance()._currentXP;

		// Beaming out with nothing won.
		result.transform.Find("PopUpBG/DoubleFrame/BeamOut").GetComponent<Button>().Press();
		Assert.True(Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == nameof(Const.SCENE.System), 10), Logged());
		Assert.Equal(xp, Hud.Instance()._currentXP);
		Assert.True(EngineLoop.LoggedExceptions.Count == errors, Logged());
	}

	[Fact]
	public void The_back_button_after_a_revive_offer_ran_out_asks_to_abort_the_mission()
	{
		// An officer falls and its revive offer runs out; then the player presses the device's back
		// button: nothing throws, and with the offer gone it asks whether to abort the mission.
		Mission();
		int errors = EngineLoop.LoggedExceptions.Count;
		EndTurnsUntilAnOfficerFalls();
		Input.SetKey(KeyCode.Escape, true);
		EngineLoop.Frame();
		Input.SetKey(KeyCode.Escape, false);
		EngineLoop.Frame();
		Assert.True(EngineLoop.LoggedExceptions.Count == errors, Logged());
		Assert.True(PopUp.IsPopupExists(), "no abort question");
		Assert.Equal("POPUP_MISSION_ABORT", PopUp.Instance()._popupObject.transform.Find("Panel/descText").GetComponent<Text>().text);
	}

	[Fact]
	public void Aborting_the_mission_from_the_side_panel_beams_back_to_the_system()
	{
		Mission();
		int errors = EngineLoop.LoggedExceptions.Count;
		Button abort = Hud.Instance().go_SideButtonPanel.abortButtonObject.GetComponent<Button>();
		Assert.True(Run(() => abort.gameObject.activeInHierarchy && abort.IsInteractable()), Logged());
		abort.Press();
		// The question's continue (Button2) beams the officers out.
		PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>().Press();
		Assert.True(Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == nameof(Const.SCENE.System)
			&& PSectorManager.Instance() != null, 15), Logged());
		EngineLoop.RunFrames(5);
		Assert.True(EngineLoop.LoggedExceptions.Count == errors, Logged());
		Assert.Equal((int)PSectorManager.SECTOR_STATE_SAVE.SECTOR_MISSION_ACTIVE, PlanetSessionSavedData.Instance().getPlanetData("o401").planetState);
	}

	[Fact]
	public void Aborting_a_second_mission_with_more_officers_and_aliens_saves_one_entry_each()
	{
		// o501 on o401 with one officer (one Klingon there), aborted; then o504 on o74 with two
		// officers (two aliens there), aborted too: the shared saved lists follow the live ones.
		EngageTests.Engage("o3001");
		int errors = EngineLoop.LoggedExceptions.Count;
		Action abort = () =>
		{
			Button button = Hud.Instance().go_SideButtonPanel.abortButtonObject.GetComponent<Button>();
			Assert.True(Run(() => button.gameObject.activeInHierarchy && button.IsInteractable()), Logged());
			button.Press();
			PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>().Press();
			Assert.True(Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == nameof(Const.SCENE.System)
				&& PSectorManager.Instance() != null && AwayMissionTests.Planet("o74") != null, 15), Logged());
			EngineLoop.RunFrames(5);
		};
		abort();
		Assert.Equal(1, SessionAwayMissionData.getSessionAwayMissionData().playerList.Count);

		SessionOfficerSavedData.Instance().SaveOfficerPurchased("o3002");
		AwayMissionTests.Probe(AwayMissionTests.Planet("o74"));
		// The panel keeps o3001 in its slot from the last mission: o3002 joins it.
		AwayMissionTests.Assign("o3002");
		PSectorManager.Instance().AwayMissionSelectionPanel.transform.Find("AwayMission/NextButton").GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == nameof(Const.SCENE.AwayMission)
			&& PlayerManager.Instance().currentPlayerGO != null && Current().IsCurrentState<PlayerStateIdle>(), 900), TestWorld.Logged());
		Assert.Equal("o504", AMManager.Instance().mapCode);
		Assert.Equal((2, 2), (PlayerManager.Instance()._playerList.Count, EnemyManager.Instance()._enemyList.Count));
		abort();
		SessionAwayMissionData saved = SessionAwayMissionData.getSessionAwayMissionData();
		Assert.Equal((2, 2), (saved.playerList.Count, saved.enemyList.Count));
		Assert.True(EngineLoop.LoggedExceptions.Count == errors, Logged());
	}

	[Fact]
	public void Back_from_a_won_mission_the_ship_view_stands_with_its_own_crew()
	{
		Mission();
		int errors = EngineLoop.LoggedExceptions.Count;
		DefeatKlingon();
		Press("SE");
		Press("SE");
		Assert.True(Run(() => PopUp.IsPopupExists()), Logged());
		PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>().Press();
		UnityEngine.Object.FindObjectOfType<WinLoosePopUp>().transform.Find("PopUpBG/DoubleFrame/BeamOut").GetComponent<Button>().Press();
		Assert.True(Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == nameof(Const.SCENE.System), 10), Logged());

		// The HUD's ship button: the ship view again, its crew made from its own character.
		Hud.Instance().hudBottomPanel.shipButton.GetComponent<Button>().Press();
		ShipJobTests.Stand();
		Assert.All(SVPlayerManager.Instance()._crewList, crew => Assert.NotNull(crew.GetComponent<SVPlayerStateMachine>()));
		Assert.True(EngineLoop.LoggedExceptions.Count == errors, Logged());
	}

	// ---- interactables ----

	/// <summary>Taps the bulb over an interactable and presses the action's button in the popup.</summary>
	static void Choose(GameObject bulb, string panel)
	{
		Assert.True(bulb.activeSelf);
		Tap(bulb);
		Assert.True(PopUp.IsPopupExists());
		PopUp.Instance()._popupObject.transform.Find("Panel/" + panel + "/InitiateButton").GetComponent<Button>().Press();
	}

	[Fact]
	public void Engineering_on_the_alien_device_switches_it_on_for_its_steps()
	{
		AMManager am = Mission();
		AlienDeviceStateMachine device = AlienDeviceManager.Instance()._alienDeviceList[0].GetComponent<AlienDeviceStateMachine>();
		PlayerStateMachine psm = Current();
		// One step to the tile beside it; its bulb comes on.
		Press("SW");
		Assert.Contains(device.gameObject, psm.inRangeInteractables);
		// The device stands on its tile: no walking onto it.
		Press("NW");
		Assert.Equal("2,3", TileOf(psm));
		Assert.Equal(1, psm.GetPlayerStepCount());

		// Its science (SubPanel_1) is closed: the last device of the order is only switched on.
		Tap(device.getPopupActionObject());
		Transform choice = PopUp.Instance()._popupObject.transform;
		Assert.False(choice.Find("Panel/SubPanel_1/InitiateButton").GetComponent<Button>().interactable);
		choice.Find("Panel/SubPanel_2/InitiateButton").GetComponent<Button>().Press();
		Assert.Equal(1 + device.action2Points, psm.GetPlayerStepCount());
		Assert.True(Run(() => device.IsCurrentState<AlienDeviceStateIdle>() && device.isEngineeringDone, 15), Logged());
		// Seen and switched on; the only device of the map, so the order is complete.
		Assert.Equal(AlienDeviceStateMachine.DEVICE_STATE.ACTIVE_REVEALED, device.alienDeviceState);
		Assert.True(AlienDeviceManager.Instance().isAllAlienDevicesCompleted());
		Assert.True(psm.IsCurrentState<PlayerStateIdle>());
	}

	[Fact]
	public void Blowing_up_the_blockage_frees_its_tile()
	{
		Mission();
		BlockageStateMachine blockage = BlockageManager.Instance()._blockageList[0].GetComponent<BlockageStateMachine>();
		PlayerStateMachine psm = Current();
		// Beside the first officer, on [2, 1]: in the way.
		Assert.Equal(Const.NONWALKABLE, blockage.currentTile.tag);
		Press("NE");
		Assert.Equal("2,2", TileOf(psm));

		Choose(blockage.getPopupActionObject(), "SubPanel_1");
		Assert.True(Run(() => blockage.isCombatDone && blockage.IsCurrentState<BlockageStateIdle>() && psm.IsCurrentState<PlayerStateIdle>(), 15),
			StateOf(blockage) + " " + StateOf(psm) + " " + blockage.isCombatDone + " " + blockage.actionType + Logged());
		Assert.Equal(Const.WALKABLE, blockage.currentTile.tag);
		Assert.Equal(blockage.action1Points, psm.GetPlayerStepCount());
		Press("NE");
		Assert.Equal("2,1", TileOf(psm));
	}

	[Fact]
	public void Hacking_the_transponder_rolls_the_engineering_skill_and_reveals_it()
	{
		Mission();
		AlienTransponderStateMachine transponder = AlienTransponderManager.Instance()._alienTransponderList[0].GetComponent<AlienTransponderStateMachine>();
		PlayerStateMachine psm = Current();
		// North-west of the first officer, on [1, 2]. The roll: engineering 7 against 5 always
		// succeeds; against far more it has no chance.
		Assert.Equal(ActionType.Engineering, transponder.action2);
		Assert.Equal(100, AMManager.Instance().skillCheck(psm.engineeringSkills, transponder.action2SkillPoints));
		Assert.Equal(1, IOManager.Instance().calculateResult(transponder, psm, (int)ActionType.Engineering));
		Assert.Equal(0, IOManager.Instance().calculateResult(transponder, psm, (int)ActionType.Science));

		Choose(transponder.getPopupActionObject(), "SubPanel_2");
		Assert.True(Run(() => transponder.isEngineeringDone && transponder.IsCurrentState<AlienTransponderStateIdle>() && psm.IsCurrentState<PlayerStateIdle>(), 15),
			StateOf(transponder) + " " + StateOf(psm) + Logged());
		Assert.True(transponder.isRevealed);
		Assert.Equal(transponder.action2Points, psm.GetPlayerStepCount());
	}

	[Fact]
	public void Engineering_on_the_blockage_takes_it_apart_and_frees_its_tile()
	{
		Mission();
		BlockageStateMachine blockage = BlockageManager.Instance()._blockageList[0].GetComponent<BlockageStateMachine>();
		PlayerStateMachine psm = Current();
		Press("NE");

		Choose(blockage.getPopupActionObject(), "SubPanel_2");
		Assert.True(Run(() => blockage.isEngineeringDone && blockage.IsCurrentState<BlockageStateIdle>() && psm.IsCurrentState<PlayerStateIdle>(), 15),
			StateOf(blockage) + " " + StateOf(psm) + " " + blockage.actionType + Logged());
		Assert.Equal(Const.WALKABLE, blockage.currentTile.tag);
		Assert.Equal(blockage.action2Points, psm.GetPlayerStepCount());
	}

	[Fact]
	public void Hailing_the_transponder_rolls_the_diplomacy_skill_and_reveals_it()
	{
		Mission();
		AlienTransponderStateMachine transponder = AlienTransponderManager.Instance()._alienTransponderList[0].GetComponent<AlienTransponderStateMachine>();
		PlayerStateMachine psm = Current();
		// The hail rolls diplomacy against the transponder's first skill value: a sure thing here.
		Assert.Equal(ActionType.Diplomacy, transponder.action1);
		Assert.Equal(100, AMManager.Instance().skillCheck(psm.diplomacySkills, transponder.action1SkillPoints));

		Choose(transponder.getPopupActionObject(), "SubPanel_1");
		Assert.True(Run(() => transponder.isRevealed && transponder.IsCurrentState<AlienTransponderStateIdle>() && psm.IsCurrentState<PlayerStateIdle>(), 15),
			StateOf(transponder) + " " + StateOf(psm) + Logged());
		Assert.False(transponder.isDiplomacyFailed);
		Assert.Equal(LocalizationManager.Instance.GetText("POPUP_ALIENTRANSPONDER_DIPLOMACY_SUCCESS"),
			GameObject.Find("CombatCanvas").transform.Find("PopUpMsg/Text").GetComponent<Text>().text);
		Assert.Equal(transponder.action1Points, psm.GetPlayerStepCount());
	}

	[Fact]
	public void Mining_the_dilithium_outcrop_pays_dilithium_and_clears_the_tile()
	{
		Mission();
		DilithiumOutcropStateMachine outcrop = DilithiumOutcropManager.Instance()._dilOutList[0].GetComponent<DilithiumOutcropStateMachine>();
		// Two steps south-west and the outcrop on [2, 5] is beside the first officer.
		PlayerStateMachine psm = Current();
		Press("SW");
		Press("SW");
		Assert.Equal(Const.NONWALKABLE, outcrop.currentTile.tag);
		int dilithium = Hud.Instance()._CollectibleDilithium;

		Choose(outcrop.getPopupActionObject(), "SubPanel_1");
		Assert.True(Run(() => outcrop.currentTile.tag == Const.WALKABLE && psm.IsCurrentState<PlayerStateIdle>(), 15), StateOf(outcrop) + " " + StateOf(psm) + Logged());
		Assert.Equal(dilithium + 2, Hud.Instance()._CollectibleDilithium);
		Assert.Equal(2 + outcrop.action2Points, psm.GetPlayerStepCount());
	}

	[Fact]
	public void Talking_to_the_cloaked_stranger_finds_the_officer_it_hides()
	{
		Mission();
		CloakedStateMachine stranger = CloakedManager.Instance().cloakedObjects[0].GetComponent<CloakedStateMachine>();
		// Two steps south-west and the stranger on [1, 4] is beside the first officer.
		PlayerStateMachine psm = Current();
		Press("SW");
		Press("SW");

		Choose(stranger.getPopupActionObject(), "SubPanel_1");
		Assert.True(Run(() => stranger.IsCurrentState<CloakedStateActive>(), 15), StateOf(stranger) + " " + StateOf(psm) + Logged());
		// The officer behind the cloak (the map entity's group data) is found.
		Assert.Equal("o3003", CloakedManager.Instance().officerCloaked);
		Assert.True(stranger.isDiplomacyDone);
		Assert.Equal(2 + stranger.action1Points, psm.GetPlayerStepCount());

		// The end of the reveal clip shows who it is; closing that counts the officer as found.
		Assert.True(Run(() => PopUp.Instance()._popupTraining != null), Logged());
		OfficerPopUp found = PopUp.Instance()._popupTraining.GetComponent<OfficerPopUp>();
		Assert.Equal(GameInfoController.Instance().GetOfficerDataDict()["o3003"].label, found.transform.Find("Panel/OfficerName").GetComponent<Text>().text);
		found.okButton.Press();
		Assert.True(Run(() => ((List<CloakedStateMachine>)Get(CloakedManager.Instance(), "foundOfficers")).Contains(stranger)), Logged());
	}

	[Fact]
	public void The_spike_floor_hurts_an_officer_standing_on_it_once_it_strikes()
	{
		Mission();
		FloorHazardStateMachine spikes = FloorHazardManager.Instance().floorHazardList[0];
		PlayerStateMachine psm = Current();
		// On [3, 4]: walkable on an officer's turn, the first one included.
		Press("SW");
		Press("SW");
		int health = psm.GetHealthPoints();
		Press("SE");
		Assert.Equal("3,4", TileOf(psm));
		Assert.True(spikes.IsCurrentState<FloorHazardActiveState>());

		// The spikes come up after their delay: the record's "damage" 2,4 is read as the delay in
		// seconds and its "damageInterval" 5,10 as the damage (FloorHazardData).
		Assert.True(Run(() => psm.GetHealthPoints() < health, 15), StateOf(spikes) + " " + spikes.state + Logged());
		Assert.InRange(health - psm.GetHealthPoints(), 5, 9);
	}

	[Fact]
	public void The_spike_floor_leaves_an_officer_on_the_next_tile_alone()
	{
		Mission();
		FloorHazardStateMachine spikes = FloorHazardManager.Instance().floorHazardList[0];
		PlayerStateMachine psm = Current();
		// On [2, 3] the officer's feet only touch the trigger of the spikes on [3, 4], edge to edge.
		Press("SW");
		int health = psm.GetHealthPoints();
		Assert.False(Run(() => spikes.IsCurrentState<FloorHazardActiveState>() || psm.GetHealthPoints() < health, 5), StateOf(spikes) + Logged());
		Assert.Equal("2,3", TileOf(psm));
	}
}
