using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start and the session on the game server: the program's own boot from the
/// PermissionCheck scene through MainDriver, with the scene roots the host builds
/// (host/SceneRoots.cs) and the game-server stand-in on loopback.
/// </summary>
public class BootTests
{
	static void Boot() => TestWorld.Boot();

	static void Restart(string folder) => TestWorld.Restart(folder);

	static TutorialStateMachine Tutorial() => TestWorld.Tutorial();

	static bool SessionLoaded() => MainDriver.Instance() != null && MainDriver.Instance().bSessionInitialized && Tutorial() != null;

	static string Logged() => TestWorld.Logged();

	// A new player's first session, as the player plays it: the first minutes (name, the intro's
	// ship choice, the film's end in the ship view); then the player leaves the app, whose pause
	// uploads the session, done when the server has taken it (the zip is deleted).
	static void FirstSession(string name)
	{
		Assert.True(TestWorld.RunUntil(() => TestWorld.NamePanel() != null, 900), Logged());
		TestWorld.FirstMinutes(name);
		EngineLoop.Pause(true);
		string zip = SessionManager.Instance().getSessionUploadFilePath();
		Assert.True(TestWorld.RunUntil(() => !File.Exists(zip), 300), Logged());
		EngineLoop.Pause(false);
	}

	// The player's new name, typed in the profile that the HUD's avatar opens.
	static void Rename(string name)
	{
		Hud.Instance().transform.Find("HudPanel/HUD Info Box/ProfilePanel").GetComponent<Button>().Press();
		EngineLoop.RunFrames(3);
		Transform profile = Hud.Instance().transform.Find("GetPlayerName(Clone)");
		profile.Find("PopUpBG/InputField").GetComponent<InputField>().text = name;
		profile.Find("PopUpBG/Continue").GetComponent<Button>().Press();
		EngineLoop.RunFrames(30);
	}

	[Fact]
	public void A_new_player_names_the_captain_chooses_a_ship_in_the_intro_and_reaches_the_ship_view_tutorial()
	{
		TestWorld.NewPlayer();
		Assert.Equal(nameof(Const.SCENE.Loader), SceneManager.GetActiveScene().name);
		// An empty name is refused: Continue stays hidden.
		Transform panel = TestWorld.NamePanel();
		panel.Find("InputField").GetComponent<InputField>().text = "";
		EngineLoop.Frame();
		Assert.False(panel.Find("Continue").gameObject.activeSelf);

		TestWorld.FirstMinutes("Kira");

		Assert.Equal(nameof(Const.SCENE.ShipView), SceneManager.GetActiveScene().name);
		Assert.Equal("Kira", SessionCommon.Instance().GetValue("playerName"));
		// IntroShipAndCaptains "o116,o3001:o395,o3002": the Botany Bay and its captain.
		Assert.Equal("o395", SessionShipSavedData.Instance().currentFlagShipCode);
		Assert.Contains("o3002", SessionShipSavedData.Instance().getShipData("o395").officersAssigned.ToArray());
		Assert.Equal(SessionShipSavedData.Instance().getShipData("o395").label, SessionOfficerSavedData.Instance().getOfficerData("o3002").shipAssigned);
		Assert.True((bool)TutorialSessionSavedData.Instance().GetTutorialData("INTROVIDEOCOMPLETE"));
		Assert.True(Tutorial().IsCurrentState<TutorialSVPrebuildInstructions>());
		Assert.True(TestWorld.RunUntil(() => MainDriver.Instance().intro_Controller == null, 150));   // the film goes
	}

	[Fact]
	public void A_returning_player_on_a_new_install_gets_the_server_copy_and_reaches_the_ship_view()
	{
		string first = TestWorld.Fresh();
		TestWorld.StartServer();
		Boot();
		FirstSession("Kira");
		var (command, level) = (Hud.Instance()._CollectibleCommand, Hud.Instance()._currentLevel);

		string second = first + "-reinstalled";
		Directory.CreateDirectory(second);
		File.Copy(Path.Combine(first, "device-id.txt"), Path.Combine(second, "device-id.txt"));
		Restart(second);

		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.ShipView), 900), Logged());
		Assert.Equal("Kira", Hud.Instance().GetProfileName());
		Assert.Equal("o395", SessionShipSavedData.Instance().currentFlagShipCode);
		Assert.Equal((command, level), (Hud.Instance()._CollectibleCommand, Hud.Instance()._currentLevel));
	}

	[Fact]
	public void The_local_session_is_kept_unless_the_server_marks_its_copy_as_manually_modified()
	{
		string folder = TestWorld.Fresh();
		TestWorld.StartServer();
		Boot();
		FirstSession("Kira");
		string user = SessionManager.Instance().getUser();
		// Later progress, saved on the device only: a new name.
		Rename("Nova");
		EngineLoop.RunFrames(120);   // the ship's rooms placed (and saved)

		Restart(folder);
		Assert.True(TestWorld.RunUntil(SessionLoaded, 900), Logged());
		Assert.Equal("Nova", SessionCommon.Instance().GetValue("playerName"));

		// The server's copy is marked as changed by hand: the next start takes it, once.
		string record = Path.Combine(folder, "server", "users", user, "user.json");
		JsonObject json = JsonNode.Parse(File.ReadAllText(record)).AsObject();
		json["manuallyModified"] = "1";
		File.WriteAllText(record, json.ToJsonString());
		Restart(folder);
		Assert.True(TestWorld.RunUntil(SessionLoaded, 900), Logged());
		Assert.Equal("Kira", SessionCommon.Instance().GetValue("playerName"));
		Assert.Equal("0", JsonNode.Parse(File.ReadAllText(record))["manuallyModified"].ToString());
	}
}
