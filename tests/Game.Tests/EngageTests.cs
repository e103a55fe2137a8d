using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Officers picked for an away mission on the System scene and the mission engaged: the
/// planet probed, its mission panel opened (its map packs fetched from the server stand-in), the
/// officers in the panel's slots, engage, the warp cut scene and the AwayMission scene, where the
/// officers beam in.
/// </summary>
public class EngageTests
{
	/// <summary>
	/// A returning player who owns the officers given probes planet o401, puts the officers in the
	/// mission panel's slots from the officer list and engages the mission (o501): the warp plays until its clip ends, the
	/// AwayMission scene loads its packs and the officers beam in. Returns once it is the first
	/// officer's turn.
	/// </summary>
	internal static AMManager Engage(params string[] officers) => EngageOn("o401", officers);

	/// <summary>Engage, on the planet given.</summary>
	internal static AMManager EngageOn(string planet, params string[] officers)
	{
		PSectorManager sectors = AwayMissionTests.StarSystem();
		foreach (string officer in officers)
			SessionOfficerSavedData.Instance().SaveOfficerPurchased(officer);
		AwayMissionTests.Probe(AwayMissionTests.Planet(planet));
		foreach (string officer in officers)
			AwayMissionTests.Assign(officer);
		sectors.AwayMissionSelectionPanel.transform.Find("AwayMission/NextButton").GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.AwayMission)
			&& PlayerManager.Instance().currentPlayerGO != null
			&& PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().IsCurrentState<PlayerStateIdle>(), 900), TestWorld.Logged());
		return AMManager.Instance();
	}

	[Fact]
	public void Officers_in_the_slots_are_saved_and_engage_warps_to_the_away_mission()
	{
		AMManager am = Engage("o3001", "o3002");

		Assert.Equal(nameof(Const.SCENE.AwayMission), MainDriver.Instance().sceneLoading);
		Assert.Equal("o501", am.mapCode);
		Assert.Equal((int)PSectorManager.SECTOR_STATE_SAVE.SECTOR_MISSION_ACTIVE, PlanetSessionSavedData.Instance().getPlanetData("o401").planetState);
		// The officers of the slots beam in, in slot order, and stay saved for the mission on disk.
		Assert.Equal(new[] { "o3001", "o3002" }, PlayerManager.Instance()._playerList.ConvertAll(p => p.GetComponent<PlayerStateMachine>().officerCode).ToArray());
		SessionCommon.Instance().ClearSavedData();
		SessionCommon.Instance().LoadDataToHashtable();
		ArrayList assigned = SessionCommon.Instance().GetOfficersAssignedToAM();
		Assert.Equal(new object[] { "o3001", "o3002" }, assigned.ToArray());
	}

	[Fact]
	public void The_mission_of_planet_o74_loads_its_map_from_the_planets_bundle()
	{
		AMManager am = EngageOn("o74", "o3001");
		Assert.Equal("o504", am.mapCode);
		Assert.Equal("MAP_o504", am.currentAMMapObject.name.Replace("(Clone)", ""));
		Assert.Equal((int)PSectorManager.SECTOR_STATE_SAVE.SECTOR_MISSION_ACTIVE, PlanetSessionSavedData.Instance().getPlanetData("o74").planetState);
	}
}
