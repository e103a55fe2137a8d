using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A clean world for each test: the engine stand-in reset, the game's lazy singletons dropped,
/// a fresh persistent folder, and (on request) the game-server stand-in on a free loopback port.
/// </summary>
public static class TestWorld
{
	public static string Fresh()
	{
		GameServer.Stop();
		EngineLoop.Reset();
		Resources.StandInPrefabs.Clear();
		AssetBundle.StandInPrefabBuilder = null;
		EngineLoop.SceneBuilder = null;
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		UnityEngine.Random.InitState(20240601);                // the same numbers whatever ran before
		RestoreStatics();
		ResetSingletons();
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		EngineSettings.PersistentDataPath = dir;
		EngineSettings.DataDir = DataFolder();
		EngineSettings.FacebookDir = Path.Combine(dir, "facebook");   // this machine's Facebook accounts
		return dir;
	}

	static string DataFolder([CallerFilePath] string file = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "data"));
	}

	/// <summary>Nulls every static field of a game class that holds an instance of that class or an interface.</summary>
	public static void ResetSingletons()
	{
		foreach (Type type in typeof(MainDriver).Assembly.GetTypes())
		{
			if (type.IsGenericTypeDefinition) continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				// The singleton itself, and the store handles that the purchaser keeps in statics.
				if (!field.IsLiteral && !field.IsInitOnly && !type.IsValueType && (field.FieldType == type || field.FieldType.IsInterface))
					field.SetValue(null, null);
			}
		}
	}

	static List<(FieldInfo field, object value)> s_Statics;
	static readonly object s_EmptyCollection = new object();

	/// <summary>
	/// A new process for the game: every static of a game class as it was at the first Fresh (values,
	/// strings, arrays, nulls; collections that were empty emptied again), e.g. the popup flag, the
	/// master values the game copies into Const/Hud/Zoom statics; and the stand-ins' static events
	/// without the handlers of objects from an earlier test.
	/// </summary>
	static void RestoreStatics()
	{
		if (s_Statics == null)
		{
			s_Statics = new List<(FieldInfo, object)>();
			foreach (Assembly assembly in new[] { typeof(MainDriver).Assembly, typeof(EngineLoop).Assembly })
				foreach (Type type in assembly.GetTypes())
				{
					if (type.IsGenericTypeDefinition || type.FullName.Contains("<")) continue;   // no lambda caches
					bool game = assembly == typeof(MainDriver).Assembly;
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (field.IsLiteral) continue;
						object value = field.GetValue(null);
						if (typeof(Delegate).IsAssignableFrom(field.FieldType)) { if (!field.IsInitOnly) s_Statics.Add((field, value)); }
						else if (!game) continue;
						else if (value is Array array) { if (!field.IsInitOnly) s_Statics.Add((field, array.Clone())); }
						else if (value is ICollection collection && (value is IList || value is IDictionary)) { if (collection.Count == 0) s_Statics.Add((field, s_EmptyCollection)); }
						else if (!field.IsInitOnly && (value == null || value is string || value.GetType().IsValueType)) s_Statics.Add((field, value));
					}
				}
		}
		foreach ((FieldInfo field, object value) in s_Statics)
		{
			if (value == s_EmptyCollection)
			{
				object now = field.GetValue(null);
				if (now is IList list) list.Clear();
				else if (now is IDictionary dictionary) dictionary.Clear();
			}
			else field.SetValue(null, value is Array array ? array.Clone() : value);
		}
	}

	static string s_ServerDir;

	public static string StartServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer.Start(port, EngineSettings.DataDir, s_ServerDir = Path.Combine(EngineSettings.PersistentDataPath, "server"));
		EngineSettings.ServerUrl = GameServer.BaseUrl;
		return GameServer.BaseUrl;
	}

	// ---- the game started as the player starts it ----

	/// <summary>
	/// Starts the game as the engine's player does: the scene roots and prefabs of host/SceneRoots,
	/// then PermissionCheck. Each start is a new process: the store connection that the purchaser
	/// keeps in statics from an earlier start is not there yet.
	/// </summary>
	public static void Boot()
	{
		foreach (string field in new[] { "_storeController", "_storeExtensionProvider" })
			typeof(NorvaDor2.Purchaser).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		SceneRoots.Install();
		SceneManager.LoadScene(nameof(Const.SCENE.PermissionCheck));
	}

	/// <summary>
	/// The game quit as the host quits it (EngineLoop.Quit), then started again as a new process on
	/// the device whose storage is folder (the same one for a restart; a new one that keeps only the
	/// device id for a reinstall). Only the game restarts: the server (which Fresh stops) answers
	/// again on its address with its users.
	/// </summary>
	public static void Restart(string folder)
	{
		EngineLoop.Quit();
		StandInWeb.WaitIdle(2000);
		string server = s_ServerDir, facebook = EngineSettings.FacebookDir;
		int port = new Uri(GameServer.BaseUrl).Port;
		Fresh();
		EngineSettings.FacebookDir = facebook;
		GameServer.Start(port, EngineSettings.DataDir, server);
		EngineSettings.ServerUrl = GameServer.BaseUrl;
		EngineSettings.PersistentDataPath = folder;
		Boot();
	}

	/// <summary>The tutorial's state machine, once the tutorial manager has made it.</summary>
	public static TutorialStateMachine Tutorial()
	{
		MainDriver md = MainDriver.Instance();
		if (md == null || md._tutManager == null || md._tutManager._tutorialGO == null) return null;
		return md._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
	}

	/// <summary>What went wrong on the way, for a failed wait.</summary>
	public static string Logged()
	{
		lock (EngineLoop.LoggedExceptions) return string.Join("\n", EngineLoop.LoggedExceptions) + "\nscene " + SceneManager.GetActiveScene().name;
	}

	/// <summary>A new player on a new device: booted until the tutorial asks a name.</summary>
	public static void NewPlayer()
	{
		Fresh();
		StartServer();
		Boot();
		Assert.True(RunUntil(() => Tutorial() != null && Tutorial().IsCurrentState<SelectNameIntroState>() && NamePanel() != null, 900), Logged());
	}

	/// <summary>The name entry the tutorial shows (its input field's panel), or null.</summary>
	public static Transform NamePanel() => Tutorial()?.GetComponentInChildren<InputField>()?.transform.parent;

	/// <summary>
	/// A new player's first minutes, as the player plays them: the name typed and Continue, the intro
	/// film's ship choice (the Botany Bay unless another is named), the film's end in the ship view
	/// where its tutorial starts.
	/// </summary>
	public static void FirstMinutes(string name, string ship = "Botany")
	{
		Transform panel = NamePanel();
		panel.Find("InputField").GetComponent<InputField>().text = name;
		EngineLoop.Frame();
		panel.Find("Continue").GetComponent<Button>().Press();
		Assert.True(RunUntil(() => MainDriver.Instance().intro_Controller != null, 60), Logged());
		EngineLoop.RunFrames(150);                              // the film's opening, up to the choice
		MainDriver.Instance().intro_Controller.transform.Find("ShipChoice/" + ship).GetComponent<Button>().Press();
		Assert.True(RunUntil(() => Tutorial().IsCurrentState<TutorialSVPrebuildInstructions>(), 900), Logged());
	}

	static string s_PlayerTemplate;

	/// <summary>The returning player's name (another for a second game in its own load context).</summary>
	public static string PlayerName = "Kira";

	/// <summary>
	/// A returning player: PlayerName, flagship o395 with its captain, every tutorial finished, booted
	/// from PermissionCheck on the same device until the ship view stands loaded. The first call
	/// plays the first minutes and keeps the device folder (saves, PlayerPrefs, the server's users)
	/// as a template; later calls start from a copy of it.
	/// </summary>
	public static void Player()
	{
		if (s_PlayerTemplate == null)
		{
			NewPlayer();
			FirstMinutes(PlayerName);
			foreach (string done in new[] { Const.TUTORIAL_SHIPVIEW_COMPLETED, "SVENDED", Const.TUTORIAL_FLEETSETUP_COMPLETED,
				Const.TUTORIAL_SYS_COMPLETED, Const.TUTORIAL_PVP_COMPLETED, Const.TUTORIAL_AM_COMPLETED, Const.TUTORIAL_AM_INTRO_DONE })
				TutorialSessionSavedData.Instance().SaveTutorialData(done, true);
			TutorialSessionSavedData.Instance().SaveTutorialData("NOOFTUTMAPFINISHED", 3);
			s_PlayerTemplate = Keep();
		}
		Resume(s_PlayerTemplate);
	}

	/// <summary>
	/// The game quit (the name and resources saved as the game saves them at its end) and a copy of
	/// its device folder (saves, PlayerPrefs, the server's users) kept for Resume.
	/// </summary>
	public static string Keep()
	{
		EngineLoop.Quit();
		string folder = EngineSettings.PersistentDataPath;
		GameServer.Stop();
		EngineLoop.Reset();
		CopyFolder(folder, folder + "-kept");
		return folder + "-kept";
	}

	/// <summary>The game started on a copy of a kept device folder, booted until the ship view stands loaded.</summary>
	public static void Resume(string kept)
	{
		string dir = Fresh();
		CopyFolder(kept, dir);
		StartServer();
		Boot();
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == nameof(Const.SCENE.ShipView)
			&& MainDriver.Instance().sceneLoading == nameof(Const.SCENE.ShipView) && Ship.Instance() != null, 900), Logged());
	}

	/// <summary>Copies the folder's files, less those whose path in it starts with one of leaveOut.</summary>
	internal static void CopyFolder(string from, string to, params string[] leaveOut)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string relative = Path.GetRelativePath(from, file);
			if (Array.Exists(leaveOut, relative.StartsWith)) continue;
			string target = Path.Combine(to, relative);
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target, true);
		}
	}

	/// <summary>
	/// The player's press: fails unless the button is there, active in the hierarchy and
	/// interactable, as the player sees it; then its onClick runs.
	/// </summary>
	public static void Press(this Button button)
	{
		Assert.True(button != null, "no such button\n" + Logged());
		Assert.True(button.gameObject.activeInHierarchy && button.IsInteractable(),
			"the player can't press " + PathOf(button.transform) + (button.gameObject.activeInHierarchy ? " (not interactable)" : " (hidden)"));
		button.onClick.Invoke();
	}

	/// <summary>The player's flip of a toggle, checked as Press checks a button.</summary>
	public static void Flip(this Toggle toggle, bool on)
	{
		Assert.True(toggle != null, "no such toggle\n" + Logged());
		Assert.True(toggle.gameObject.activeInHierarchy && toggle.IsInteractable(),
			"the player can't flip " + PathOf(toggle.transform) + (toggle.gameObject.activeInHierarchy ? " (not interactable)" : " (hidden)"));
		toggle.isOn = on;
	}

	static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

	/// <summary>A tap of the mouse on the screen where the world point is, down one frame and up the next.</summary>
	public static void Tap(Vector3 world)
	{
		Input.SetMousePosition(Camera.main.WorldToScreenPoint(world));
		Input.SetMouseButton(0, true);
		EngineLoop.Frame();
		Input.SetMouseButton(0, false);
		EngineLoop.Frame();
	}

	/// <summary>Runs frames until cond holds, letting web requests finish between frames.</summary>
	public static bool RunUntil(Func<bool> cond, int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (cond()) return true;
			StandInWeb.WaitIdle(200);
			EngineLoop.Frame();
		}
		return cond();
	}
}
