using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// J1 the start and J29 the session on the game server: the program's own boot from the
/// PermissionCheck scene through MainDriver, with the scene roots the host builds
/// (host/SceneRoots.cs) and the game-server stand-in on loopback.
/// </summary>
public class BootTests
{
	static void Boot()
	{
		SceneRoots.Install();
		SceneManager.LoadScene(nameof(Const.SCENE.PermissionCheck));
	}

	// The same device, the game started again (restart: same folder; reinstall: a new empty one
	// that keeps only the device id).
	static void Restart(string folder)
	{
		TestWorld.Fresh();
		EngineSettings.PersistentDataPath = folder;
		Boot();
	}

	static TutorialStateMachine Tutorial()
	{
		MainDriver md = MainDriver.Instance();
		if (md == null || md._tutManager == null || md._tutManager._tutorialGO == null) return null;
		return md._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
	}

	static bool SessionLoaded() => MainDriver.Instance() != null && MainDriver.Instance().bSessionInitialized && Tutorial() != null;

	// What went wrong on the way, for a failed wait.
	static string Logged()
	{
		lock (EngineLoop.LoggedExceptions) return string.Join("\n", EngineLoop.LoggedExceptions) + "\nscene " + SceneManager.GetActiveScene().name;
	}

	static int Saved(string key) => int.Parse(SessionCommon.Instance().GetValue(key).ToString());

	// The player's progress as the game keeps it: HUD values into the common store, then the
	// session zipped and uploaded; done when the server has taken it (the zip is deleted).
	static void PlayAndUpload(string name, int command, int level)
	{
		Hud hud = Hud.Instance();
		hud.SetPlayerName(name);
		hud._CollectibleCommand = command;
		hud._currentLevel = level;
		SessionCommon.Instance().UpdateAllCommonDataToHash();
		TutorialSessionSavedData.Instance().SaveTutorialData(Const.INTRO_VIDEO_COMPLETE, true);
		SessionManager.Instance().zipAndUploadFiles(SessionManager.UPLOAD_SESSION.UpdateResources);
		string zip = SessionManager.Instance().getSessionUploadFilePath();
		Assert.True(TestWorld.RunUntil(() => !File.Exists(zip), 300), Logged());
	}

	[Fact]
	public void A_new_player_boots_from_the_permission_check_into_the_loader_and_the_tutorial_starts()
	{
		TestWorld.Fresh();
		TestWorld.StartServer();
		Boot();

		Assert.True(TestWorld.RunUntil(() => Tutorial() != null && !Tutorial().IsCurrentState<TutorialIdle>(), 900), Logged());
		Assert.Equal(nameof(Const.SCENE.Loader), SceneManager.GetActiveScene().name);
		// No language chosen yet: the language step hands over to the name entry.
		Assert.True(Tutorial().IsCurrentState<SelectNameIntroState>());
		Assert.True(Hud.Instance().initSuccess);
		Assert.Same(MainDriver.Instance().LoadingGO.transform, MainDriver.Instance()._tutManager._tutorialGO.transform.parent);
		Assert.Empty(EngineLoop.LoggedExceptions);
	}

	[Fact]
	public void A_returning_player_on_a_new_install_gets_the_server_copy_and_reaches_the_ship_view()
	{
		string first = TestWorld.Fresh();
		TestWorld.StartServer();
		Boot();
		Assert.True(TestWorld.RunUntil(SessionLoaded, 900), Logged());
		PlayAndUpload("Kira", 345, 4);

		string second = Path.Combine(first + "-reinstalled");
		Directory.CreateDirectory(second);
		File.Copy(Path.Combine(first, "device-id.txt"), Path.Combine(second, "device-id.txt"));
		Restart(second);

		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.ShipView), 900), Logged());
		Assert.Equal("Kira", Hud.Instance().GetProfileName());
		Assert.Equal(345, Hud.Instance()._CollectibleCommand);
		Assert.Equal(4, Hud.Instance()._currentLevel);
	}

	[Fact]
	public void The_local_session_is_kept_unless_the_server_marks_its_copy_as_manually_modified()
	{
		string folder = TestWorld.Fresh();
		TestWorld.StartServer();
		Boot();
		Assert.True(TestWorld.RunUntil(SessionLoaded, 900), Logged());
		PlayAndUpload("Kira", 100, 2);
		string user = SessionManager.Instance().getUser();
		Hud.Instance()._CollectibleCommand = 200;                    // later progress, saved on the device only
		SessionCommon.Instance().UpdateAllCommonDataToHash();

		Restart(folder);
		Assert.True(TestWorld.RunUntil(SessionLoaded, 900), Logged());
		Assert.Equal(200, Saved("command"));

		// The server's copy is marked as changed by hand: the next start takes it, once.
		string record = Path.Combine(folder, "server", "users", user, "user.json");
		JsonObject json = JsonNode.Parse(File.ReadAllText(record)).AsObject();
		json["manuallyModified"] = "1";
		File.WriteAllText(record, json.ToJsonString());
		Restart(folder);
		Assert.True(TestWorld.RunUntil(SessionLoaded, 900), Logged());
		Assert.Equal(100, Saved("command"));
		Assert.Equal("0", JsonNode.Parse(File.ReadAllText(record))["manuallyModified"].ToString());
	}
}
