using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The HUD's side buttons: each scene opens the ones it lists, one after another as their opening
/// clips end, and the player presses them.
/// </summary>
public class SideButtonTests
{
	static HUDSideButtonPanel Panel => Hud.Instance().go_SideButtonPanel;

	/// <summary>Waits until exactly the given side buttons stand open for the player.</summary>
	static void Shown(params GameObject[] buttons)
	{
		GameObject[] all = { Panel.settingButtonObject, Panel.officerButtonObject, Panel.buildButtonObject, Panel.abortButtonObject, Panel.shipStoreButtonObject };
		bool Open() => System.Array.TrueForAll(all, b => b.activeInHierarchy == System.Array.IndexOf(buttons, b) >= 0);
		Assert.True(TestWorld.RunUntil(Open, 300), TestWorld.Logged() + "\nopen: "
			+ string.Join(", ", System.Array.ConvertAll(System.Array.FindAll(all, b => b.activeInHierarchy), b => b.name)));
	}

	[Fact]
	public void Ship_view_fleet_setup_and_away_mission_show_their_side_buttons_and_the_abort_ends_the_mission()
	{
		ShipJobTests.Boot();   // at the fleet's level
		Shown(Panel.settingButtonObject, Panel.officerButtonObject, Panel.buildButtonObject);
		Panel.buildButtonObject.GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => RoomStore.Instance._roomsScrollPanel.activeInHierarchy, 60));
		Hud.Instance().storeCloseButton.Press();
		Panel.settingButtonObject.GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => Hud.Instance().go_SettingPanel != null && Hud.Instance().go_SettingPanel.activeInHierarchy, 60));
		Hud.Instance().go_SettingPanel.transform.Find("ContentHolder/Frame/Close").GetComponent<Button>().Press();
		Panel.officerButtonObject.GetComponent<Button>().Press();
		Assert.True(TestWorld.RunUntil(() => RoomStore.Instance._officersScrollPanel.activeInHierarchy, 60));

		ShipCrewJobTests.Fleet();
		Shown(Panel.settingButtonObject, Panel.officerButtonObject, Hud.Instance().GetProperWrenchButton());

		TestWorld.Player();
		EngageTests.Engage("o3001");
		Shown(Panel.settingButtonObject, Panel.abortButtonObject);
		Panel.abortButtonObject.GetComponent<Button>().Press();
		PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>().Press();   // the abort's continue
		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.System), 900), TestWorld.Logged());
	}
}
