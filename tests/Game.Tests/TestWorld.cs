using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// A clean world for each test: the engine stand-in reset, the game's lazy singletons dropped,
/// a fresh persistent folder, and (on request) the game-server stand-in on a free loopback port.
/// </summary>
public static class TestWorld
{
	public static string Fresh()
	{
		EngineLoop.Reset();
		Resources.StandInPrefabs.Clear();
		AssetBundle.StandInPrefabBuilder = null;
		EngineLoop.SceneBuilder = null;
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		ResetSingletons();
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		EngineSettings.PersistentDataPath = dir;
		EngineSettings.DataDir = DataFolder();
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

	public static string StartServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer.Start(port, EngineSettings.DataDir, Path.Combine(EngineSettings.PersistentDataPath, "server"));
		EngineSettings.ServerUrl = GameServer.BaseUrl;
		return GameServer.BaseUrl;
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
