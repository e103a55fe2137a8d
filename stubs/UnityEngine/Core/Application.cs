// Stand-in for the Unity engine: Application (paths from EngineSettings, a plain desktop platform,
// Quit asks the host to stop, LoadLevel loads a scene, OpenURL only logs).
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath => EngineSettings.PersistentDataPath;
		public static string dataPath => EngineSettings.DataDir;
		public static string streamingAssetsPath => Path.Combine(EngineSettings.DataDir, "StreamingAssets");

		public static string temporaryCachePath
		{
			get
			{
				string p = Path.Combine(Path.GetTempPath(), "game-cache");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		/// <summary>
		/// Platform, editor, mobile, reachability and language are fixed values in this stub, while
		/// Unity reports the platform it runs on, the device's network state and the operating
		/// system's language.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static bool isMobilePlatform => false;
		public static bool isPlaying => true;
		public static string version => EngineSettings.AppVersion;
		public static string identifier => "com.example.game";
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage => SystemLanguage.English;

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.QuitRequested = true;
		}

		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

		public static void LoadLevel(string name) => SceneManager.LoadScene(name);
		public static void LoadLevel(int index) => SceneManager.LoadScene(index);
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Unknown = 42
	}
}
