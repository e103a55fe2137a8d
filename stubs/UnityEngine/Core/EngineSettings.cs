// Stand-in for the Unity engine: the settings the engine would take from the device and the build,
// read from environment variables (GAME_PERSISTENT_PATH, GAME_DATA_DIR, GAME_SERVER_URL,
// GAME_MATCHMAKER_URL, GAME_APP_VERSION, GAME_FACEBOOK_DIR); the host and tests may also set them directly.
using System;
using System.IO;

namespace UnityEngine
{
	public static class EngineSettings
	{
		static string s_Persistent, s_DataDir, s_ServerUrl, s_MatchmakerUrl, s_Version, s_FacebookDir;

		// Application.persistentDataPath; the folder is created when asked for.
		public static string PersistentDataPath
		{
			get
			{
				if (s_Persistent == null)
					s_Persistent = Env("GAME_PERSISTENT_PATH") ?? Path.Combine(Path.GetTempPath(), "game-persistent");
				Directory.CreateDirectory(s_Persistent);
				return s_Persistent;
			}
			set { s_Persistent = value; }
		}

		// The project's data/ folder.
		public static string DataDir
		{
			get { return s_DataDir ?? (s_DataDir = Env("GAME_DATA_DIR") ?? FindDataDir()); }
			set { s_DataDir = value; }
		}

		// Base URL of the game-server stand-in (ends with '/').
		public static string ServerUrl
		{
			get
			{
				if (s_ServerUrl == null)
				{
					s_ServerUrl = Env("GAME_SERVER_URL") ?? "http://127.0.0.1:5087/";
					if (!s_ServerUrl.EndsWith("/")) s_ServerUrl += "/";
				}
				return s_ServerUrl;
			}
			set { s_ServerUrl = value; }
		}

		// Base URL of the matchmaker of online matches (UNet's NetworkMatch; ends with '/'): the
		// game server's unless set.
		public static string MatchmakerUrl
		{
			get
			{
				string url = s_MatchmakerUrl ?? Env("GAME_MATCHMAKER_URL") ?? ServerUrl;
				return url.EndsWith("/") ? url : url + "/";
			}
			set { s_MatchmakerUrl = value; }
		}

		// Application.version.
		public static string AppVersion
		{
			get { return s_Version ?? (s_Version = Env("GAME_APP_VERSION") ?? "1.0"); }
			set { s_Version = value; }
		}

		// Where the Facebook stand-in keeps the accounts signed in on this machine, which every start
		// on this machine reads (each the friend of the others).
		public static string FacebookDir
		{
			get { return s_FacebookDir ?? (s_FacebookDir = Env("GAME_FACEBOOK_DIR") ?? Path.Combine(Path.GetTempPath(), "game-facebook")); }
			set { s_FacebookDir = value; }
		}

		static string Env(string name)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? null : v;
		}

		static string FindDataDir()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					if (Directory.Exists(Path.Combine(dir.FullName, "data")) && File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj")))
						return Path.Combine(dir.FullName, "data");
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "data");
		}
	}
}
