// The start: what the engine's player does and no more. It sets the settings (data folder,
// persistent folder, server address on 127.0.0.1), starts the game-server stand-in on loopback,
// loads the first scene and runs frames at about real time, printing the log and each scene as it
// loads, until Application.Quit or the given number of frames or seconds.
//
//   dotnet run --project host -- [--frames N] [--seconds S] [--scene NAME] [--port P] [--persistent DIR]
//
// Without --frames or --seconds it runs until the game quits. The server keeps its users and
// sessions in "<persistent folder>-server".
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
				default:
					Console.Error.WriteLine("usage: host [--frames N] [--seconds S] [--scene NAME] [--port P] [--persistent DIR]");
					return 2;
			}
		}

		// ---- settings ----
		if (persistent != null) EngineSettings.PersistentDataPath = Path.GetFullPath(persistent);
		persistent = EngineSettings.PersistentDataPath;
		string data = EngineSettings.DataDir;
		if (port == 0) port = FreePort();
		EngineSettings.ServerUrl = "http://127.0.0.1:" + port + "/";
		GameServer.Start(port, data, persistent.TrimEnd('/', '\\') + "-server");
		Say("data " + data + ", persistent " + persistent + ", server " + EngineSettings.ServerUrl);

		SceneRoots.Install();
		EngineLoop.SceneBuilder = name => { Say("frame " + Time.frameCount + ": scene " + name); SceneRoots.Build(name); };
		if (Array.IndexOf(EngineLoop.SceneNames, scene) < 0)
		{
			Console.Error.WriteLine("unknown scene " + scene + "; scenes: " + string.Join(", ", EngineLoop.SceneNames));
			GameServer.Stop();
			return 2;
		}
		SceneManager.LoadScene(scene);

		// ---- frames ----
		var clock = Stopwatch.StartNew();
		double frameMs = EngineLoop.FrameTime * 1000.0;
		int frame = 0;
		while ((frames <= 0 || frame < frames) && (seconds <= 0 || clock.Elapsed.TotalSeconds < seconds))
		{
			EngineLoop.Frame();
			frame++;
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
