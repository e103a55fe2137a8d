using System.IO;
using System.Reflection;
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
		// Each start is a new process: the store connection the purchaser keeps in statics from
		// an earlier test is not there yet.
		foreach (string field in new[] { "_storeController", "_storeExtensionProvider" })
			typeof(NorvaDor2.Purchaser).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		SceneRoots.Install();
		SceneManager.LoadScene(nameof(Const.SCENE.PermissionCheck));
	}

	// The same device, the game started again (restart: same folder; reinstall: a new empty one
	// that keeps only the device id).
	static void Restart(string folder)
	{
		// Only the game restarts: the server (which Fresh stops) answers again on its address with its users.
		string server = Path.Combine(EngineSettings.PersistentDataPath, "server");   // as TestWorld.StartServer
		int port = new System.Uri(GameServer.BaseUrl).Port;
		TestWorld.Fresh();
		GameServer.Start(port, EngineSettings.DataDir, server);
		EngineSettings.ServerUrl = GameServer.BaseUrl;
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

	// A new player's first session, ended by an upload: the name (the name panel's Continue), the
	// intro's ship choice (flagship and captain saved; ShipView loads), the end of the intro film,
	// some progress on the HUD; then the session zipped and uploaded, done when the server
	// has taken it (the zip is deleted).
	static void FirstSession(string name, int command, int level)
	{
		Resources.StandInPrefabs["SoundManager"] = EngineLoop.Prefab("SoundManager", go => go.AddComponent<SoundManager>());
		Resources.StandInPrefabs["Prefabs/Loader/IntroCanvas"] = EngineLoop.Prefab("IntroCanvas", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<Animator>();
			go.AddComponent<Intro_Controller>();
			go.AddComponent<DoNotDestroy>();                    // the film goes on in the ship view
		});
		Assert.True(TestWorld.RunUntil(() => Tutorial() != null && Tutorial().IsCurrentState<SelectNameIntroState>(), 900), Logged());
		Tutorial().SetplayerName(name);
		Tutorial().ChangeState<IntroStoryEntryState>();
		EngineLoop.Frame();
		Intro_Controller intro = Tutorial().introStoryPanel.GetComponent<Intro_Controller>();
		intro.BotanyChoice();
		Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.ShipView), 300), Logged());
		intro.IntroFinished();                                  // the film's end

		Hud hud = Hud.Instance();
		hud._CollectibleCommand = command;
		hud._currentLevel = level;
		SessionCommon.Instance().UpdateAllCommonDataToHash();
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
	}

	[Fact]
	public void A_returning_player_on_a_new_install_gets_the_server_copy_and_reaches_the_ship_view()
	{
		string first = TestWorld.Fresh();
		TestWorld.StartServer();
		Boot();
		FirstSession("Kira", 345, 4);

		string second = first + "-reinstalled";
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
		FirstSession("Kira", 100, 2);
		string user = SessionManager.Instance().getUser();
		// Later progress, saved on the device only: resources, a room, a quest.
		Hud.Instance()._CollectibleCommand = 200;
		SessionCommon.Instance().UpdateAllCommonDataToHash();
		SessionRoomSavedData.Instance().saveData();
		QuestSessionSavedData.Instance().saveQuests(true);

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
