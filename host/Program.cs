// The start: what the engine's player does and no more. It sets the settings (data folder,
// persistent folder, server address on 127.0.0.1), starts the game-server stand-in on loopback,
// loads the first scene and runs frames at about real time, printing the log and each scene as it
// loads, until Application.Quit or the given number of frames or seconds.
//
//   dotnet run --project host -- [--frames N] [--seconds S] [--scene NAME] [--bare] [--port P] [--persistent DIR]
//
// --scene NAME (a scene after the Loader): the player's start from PermissionCheck as always, and
// once the game has its master data and session loaded (in the ship view, or in the Loader where a
// new player's tutorial waits), the scene NAME opened by the game's own scene switch
// (MainDriver.LoadSceneByName), as the ship view's buttons do; a friend's ship (FriendShipView) from
// the ship view, once its ship stands, as the player visits it. The frames count from the start.
// With --bare the scene is loaded alone, without the Loader's objects (MainDriver, HUD).
//
// Without --frames or --seconds it runs until the game quits. The server keeps its users and
// sessions in "<persistent folder>-server"; with GAME_SERVER_URL set, the start uses that server
// (another start's) and runs none.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = 0, port = 0;
		double seconds = 0;
		string scene = nameof(Const.SCENE.PermissionCheck), persistent = null;
		bool bare = false;
		for (int i = 0; i < args.Length; i++)
		{
			string value = i + 1 < args.Length ? args[i + 1] : null;
			switch (args[i])
			{
				case "--frames": frames = int.Parse(value); i++; break;
				case "--seconds": seconds = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture); i++; break;
				case "--scene": scene = value; i++; break;
				case "--port": port = int.Parse(value); i++; break;
				case "--persistent": persistent = value; i++; break;
				case "--bare": bare = true; break;
				default:
					Console.Error.WriteLine("usage: host [--frames N] [--seconds S] [--scene NAME] [--bare] [--port P] [--persistent DIR]");
					return 2;
			}
		}

		// ---- settings ----
		if (persistent != null) EngineSettings.PersistentDataPath = Path.GetFullPath(persistent);
		persistent = EngineSettings.PersistentDataPath;
		string data = EngineSettings.DataDir;
		// This start's own server on loopback, unless GAME_SERVER_URL points at another start's (a
		// second device on this machine).
		if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null)
		{
			if (port == 0) port = FreePort();
			EngineSettings.ServerUrl = "http://127.0.0.1:" + port + "/";
			GameServer.Start(port, data, persistent.TrimEnd('/', '\\') + "-server");
		}
		Say("data " + data + ", persistent " + persistent + ", server " + EngineSettings.ServerUrl);

		SceneRoots.Install();
		EngineLoop.SceneBuilder = name => { Say("frame " + Time.frameCount + ": scene " + name); SceneRoots.Build(name); };
		if (Array.IndexOf(EngineLoop.SceneNames, scene) < 0)
		{
			Console.Error.WriteLine("unknown scene " + scene + "; scenes: " + string.Join(", ", EngineLoop.SceneNames));
			GameServer.Stop();
			return 2;
		}
		// An away mission and a fleet battle play what the System scene chose (a planet's mission with
		// its officers, the lobby's match): they are reached from there, not opened by name.
		if (!bare && (scene == nameof(Const.SCENE.AwayMission) || scene == nameof(Const.SCENE.PvP)))
		{
			Console.Error.WriteLine(scene + " is reached from the System scene (--scene System): a planet's mission panel or the fleet battle lobby");
			GameServer.Stop();
			return 2;
		}
		// A scene after the Loader is opened from the running game unless --bare.
		string later = bare || scene == nameof(Const.SCENE.PermissionCheck) || scene == nameof(Const.SCENE.Loader) ? null : scene;
		SceneManager.LoadScene(later == null ? scene : nameof(Const.SCENE.PermissionCheck));
		int loadedAt = -1;

		// ---- frames ----
		var clock = Stopwatch.StartNew();
		double frameMs = EngineLoop.FrameTime * 1000.0;
		int frame = 0;
		while ((frames <= 0 || frame < frames) && (seconds <= 0 || clock.Elapsed.TotalSeconds < seconds))
		{
			EngineLoop.Frame();
			frame++;
			if (later == nameof(Const.SCENE.FriendShipView) && GameLoaded(ref loadedAt, frame) && Ship.Instance() == null)
			{
				// A friend's ship is visited from the ship view, once its ship stands (the room art
				// the friend's ship view reads is the ship view's).
				if (MainDriver.Instance().sceneLoading != nameof(Const.SCENE.ShipView))
				{
					Say("frame " + Time.frameCount + ": the game loaded; opening ShipView, to visit a friend from there");
					MainDriver.Instance().LoadSceneByName(nameof(Const.SCENE.ShipView));
				}
			}
			else if (later != null && GameLoaded(ref loadedAt, frame))
			{
				if (SceneManager.GetActiveScene().name != later)
				{
					Say("frame " + Time.frameCount + ": the game loaded; opening " + later);
					// The System opens as every way into it does: its planets' bundle loaded first.
					if (later == nameof(Const.SCENE.System)) MainDriver.Instance().systemAssetDownloader.LoadAssetBundle(new Dictionary<int, object>());
					else MainDriver.Instance().LoadSceneByName(later);
				}
				later = null;
			}
			if (EngineLoop.QuitRequested)
			{
				Say("frame " + frame + ": Application.Quit");
				break;
			}
			// Web requests run on background tasks: give them time to answer, then keep the frame
			// rate near real time.
			UnityEngine.StandInWeb.WaitIdle(250);
			double wait = frame * frameMs - clock.Elapsed.TotalMilliseconds;
			if (wait > 0) Thread.Sleep(TimeSpan.FromMilliseconds(wait));
		}

		// ---- end: the player quits ----
		EngineLoop.Quit();
		UnityEngine.StandInWeb.WaitIdle(2000);
		GameServer.Stop();
		Say("stopped after " + frame + " frames (" + clock.Elapsed.TotalSeconds.ToString("0.0") + " s), scene " + SceneManager.GetActiveScene().name);
		Summary();
		return 0;
	}

	// The master data and the session are loaded, and the game stands in the ship view or (a new
	// player) has stood a second in the Loader with its tutorial started.
	static bool GameLoaded(ref int loadedAt, int frame)
	{
		MainDriver md = MainDriver.Instance();
		if (md == null || !md.bGameInfoLoaded || !md.bSessionInitialized || Hud.Instance() == null)
			return false;
		string active = SceneManager.GetActiveScene().name;
		if (active == nameof(Const.SCENE.ShipView) && md.sceneLoading == active)
			return true;
		if (active != nameof(Const.SCENE.Loader))
			return false;
		if (loadedAt < 0) loadedAt = frame;
		return frame - loadedAt >= 30;
	}

	static void Say(string text)
	{
		lock (EngineLoop.Log) EngineLoop.Log.WriteLine("[host] " + text);
	}

	// The logged exceptions, grouped by type and the first source line they passed.
	static void Summary()
	{
		List<Exception> all;
		lock (EngineLoop.LoggedExceptions) all = EngineLoop.LoggedExceptions.ToList();
		if (all.Count == 0) return;
		Say(all.Count + " exceptions logged:");
		foreach (var g in all.GroupBy(e => e.GetType().Name + " at " + Where(e)).OrderByDescending(g => g.Count()))
			Say("  " + g.Count() + " x " + g.Key);
	}

	static string Where(Exception e)
	{
		string[] lines = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
		string line = lines.FirstOrDefault(l => l.Contains(".cs:line")) ?? lines.FirstOrDefault() ?? "?";
		return line.StartsWith("at ") ? line.Substring(3) : line;
	}

	static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}
