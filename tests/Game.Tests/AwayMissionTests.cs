using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The star system and the officers picked for a mission on the booted game: a
/// returning player opens the system with the HUD's button and presses the planets, the probe's
/// alert, the mission panel's slots and buttons. Also the objective records' rule.
/// </summary>
public class AwayMissionTests
{
	// ---- the star system, as the player opens it ----

	/// <summary>
	/// A returning player (TestWorld.Player) in the star system, opened by the HUD's system button:
	/// the planets' bundle loaded, the System scene up with its planets placed and settled in their
	/// saved states.
	/// </summary>
	internal static PSectorManager StarSystem()
	{
		TestWorld.Player();
		// The player presses once the ship view's loading screen is gone.
		Assert.True(TestWorld.RunUntil(() => !MainDriver.Instance().LoadingGO.transform.Find("Panel").gameObject.activeSelf, 300), TestWorld.Logged());
		Hud.Instance().hudBottomPanel.systemButton.GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.System)
			&& GameObject.Find("Canvas") != null && PSectorManager.Instance().planetsPanel != null && Planet("o402") != null, 300), TestWorld.Logged());
		EngineLoop.RunFrames(5);
		return PSectorManager.Instance();
	}

	/// <summary>The planet of the sector map with that code, or null.</summary>
	internal static PSectorStateMachine Planet(string code) =>
		PSectorManager.Instance().planetsPanel.transform.Find(code)?.GetComponent<PSectorStateMachine>();

	/// <summary>Taps a planet of the sector map.</summary>
	internal static void Tap(PSectorStateMachine planet) => planet.GetComponent<Button>().Press();

	/// <summary>
	/// Probes a planet as the player does: the planet tapped, Yes on the probe's question, then the
	/// probing film until the planet stands probed and its new mission's panel is open (the
	/// mission's packs fetched first).
	/// </summary>
	internal static void Probe(PSectorStateMachine planet)
	{
		Tap(planet);
		Assert.True(PopUp.IsPopupExists(), TestWorld.Logged());
		PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => planet.IsCurrentState<PSectorProbingCompleteState>()
			&& PSectorManager.Instance().AwayMissionSelectionPanel.activeSelf, 600), TestWorld.Logged());
		EngineLoop.RunFrames(2);
	}

	/// <summary>
	/// Presses the assign button of the officer's row in the HUD's officer list, which the
	/// mission panel opens beside it.
	/// </summary>
	internal static void Assign(string officer) =>
		RoomStore.Instance.officerStatsList.Find(row => row.currentOfficerData.code == officer).assignButton.GetComponent<Button>().Press();

	[Fact]
	public void Probing_an_idle_planet_takes_a_probe_and_saves_a_new_mission()
	{
		StarSystem();
		PSectorStateMachine planet = Planet("o401");
		Assert.True(planet.IsCurrentState<PSectorIdleState>());
		Hud.Instance()._probeCount = 2;

		Probe(planet);
		Assert.Equal(1, Hud.Instance()._probeCount);
		// The first mission of the planet's list is the one to play, saved with the planet's state.
		PlanetSessionSavedData.Instance().loadData();
		PlanetSessionData saved = PlanetSessionSavedData.Instance().getPlanetData("o401");
		Assert.Equal((int)PSectorManager.SECTOR_STATE_SAVE.SECTOR_PROBE_COMPLETE, saved.planetState);
		Assert.Equal("o501", saved.currentActiveMission);
	}

	[Fact]
	public void A_planet_above_the_players_level_stays_locked_and_refuses_the_probe()
	{
		StarSystem();
		Assert.Equal(1, Hud.Instance()._currentLevel);
		PSectorStateMachine planet = Planet("o402");           // unlocked at level 3
		Assert.True(planet.IsCurrentState<PSectorLockedState>());
		Assert.False(PlanetSessionSavedData.Instance().IsPlanetunlocked("o402"));
		int probes = Hud.Instance()._probeCount;

		// Tapped, it tells the level it needs; no probe is spent, nothing is saved.
		Tap(planet);
		Transform alert = PopUp.Instance()._popupObject.transform;
		Assert.Contains(" 3 ", alert.Find("Panel/descText").GetComponent<Text>().text);
		alert.Find("Panel/Button1").GetComponent<Button>().Press();
		EngineLoop.RunFrames(5);
		Assert.True(planet.IsCurrentState<PSectorLockedState>());
		Assert.Equal(probes, Hud.Instance()._probeCount);
		PlanetSessionSavedData.Instance().loadData();
		Assert.False(PlanetSessionSavedData.Instance().IsPlanetunlocked("o402"));
		Assert.True(PlanetSessionSavedData.Instance().IsPlanetunlocked("o401"));
	}

	[Fact]
	public void Officer_slots_open_with_the_maps_played_and_engage_needs_an_officer()
	{
		PSectorManager sectors = StarSystem();
		SessionOfficerSavedData.Instance().SaveOfficerPurchased("o3001");
		Probe(Planet("o401"));
		GameObject panel = sectors.AwayMissionSelectionPanel;
		AwayMissionInfoManager info = panel.GetComponent<AwayMissionInfoManager>();
		Button engage = panel.transform.Find("AwayMission/NextButton").GetComponent<Button>();
		Button back = panel.transform.Find("AwayMission/BackButton").GetComponent<Button>();

		// Fewer maps played than the master value asks: two slots, none filled, so no engage.
		Assert.Equal(2, info.NumberOfActiveOfficerSlots);
		Assert.False(info.officerSlots[2].activeSelf);
		Assert.Empty(SessionCommon.Instance().GetOfficersAssignedToAM());
		Assert.False(engage.interactable);

		// The officer's row in the officer list beside the panel puts it in the first slot.
		Assign("o3001");
		Assert.Equal("o3001", info.officerSlots[0].GetComponent<OfficerSlot>().occupiedOfficerCode);
		Assert.Equal(new object[] { "o3001" }, SessionCommon.Instance().GetOfficersAssignedToAM().ToArray());
		Assert.True(engage.interactable);

		// Pressed, the slot gives its officer back.
		info.officerSlots[0].GetComponent<Button>().Press();
		Assert.True(info.officerSlots[0].GetComponent<OfficerSlot>().IsEmpty());
		Assert.False(engage.interactable);
		Assert.Empty(SessionCommon.Instance().GetOfficersAssignedToAM());

		// Once the master value's number of maps is played, four slots.
		back.Press();
		Assert.False(panel.activeSelf);
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.TOTAL_MAP_PLAYED, sectors.minMaptoPlayForAllSLot);
		Tap(Planet("o401"));
		Assert.Equal(4, info.NumberOfActiveOfficerSlots);
		Assert.True(info.officerSlots[3].activeSelf);
	}

	// ---- the objective records ----

	[Fact]
	public void Map_records_objectives_parse_as_type_key_count_and_race_or_resource()
	{
		TestWorld.Player();
		foreach (AwayMissionMapStruct map in GameInfoController.Instance().GetAwayMissionDataDict().Values)
			foreach (string entry in map.objectivesList)
			{
				ObjectiveData d = new ObjectiveData(entry);
				// A resource code (above 13) belongs only to a collect-resource objective.
				if (d.resource_type != AMObjective.RESOURCE_TYPE.NONE)
					Assert.Equal(AMObjective.OBJECTIVES.COLLECT_RESOURCE, d.type);
			}
	}
}
