using System;
using System.Collections;
using System.Collections.Generic;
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

	/// <summary>The object at path under root, made (with the components asked for) where missing.</summary>
	public static GameObject At(GameObject root, string path, params Type[] components)
	{
		Transform t = root.transform;
		foreach (string name in path.Split('/'))
		{
			Transform child = t.Find(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.SetParent(t, false);
			}
			t = child;
		}
		foreach (Type type in components)
			if (t.gameObject.GetComponent(type) == null) t.gameObject.AddComponent(type);
		return t.gameObject;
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
