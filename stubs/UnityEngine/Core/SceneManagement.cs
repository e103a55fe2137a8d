// Stand-in for the Unity engine: scenes. SceneManager/Scene/LoadSceneMode, and the engine side:
// a load happens at the start of the next frame (or when its async operation may activate):
// a single load destroys every root not marked DontDestroyOnLoad, then EngineLoop.SceneBuilder(name)
// creates the new scene's root objects, then OnLevelWasLoaded(buildIndex) reaches live scripts.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal sealed class SceneData
	{
		static int s_NextHandle;
		internal readonly int handle = ++s_NextHandle;
		internal string name;
		internal int buildIndex = -1;
		internal bool isLoaded;
		internal bool valid = true;
		internal readonly List<Transform> roots = new List<Transform>();
	}

	internal static class Scenes
	{
		sealed class PendingLoad
		{
			public SceneData scene;
			public LoadSceneMode mode;
			public AsyncOperation op;
		}

		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static SceneData s_Active;
		static SceneData s_DontDestroy;
		static SceneData s_Building;   // the scene a builder is filling (additive loads)

		static Scenes() => Reset();

		internal static void Reset()
		{
			s_Loaded.Clear();
			s_Pending.Clear();
			s_Building = null;
			s_Active = new SceneData { name = "", isLoaded = true };
			s_Loaded.Add(s_Active);
			s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
		}

		internal static SceneData Active => s_Active;
		internal static IEnumerable<SceneData> Loaded => s_Loaded;

		internal static SceneData CreationScene => EngineLoop.BuildingAsset ? null : s_Building ?? s_Active;

		internal static void AddRoot(SceneData scene, Transform t) => scene?.roots.Add(t);
		internal static void RemoveRoot(SceneData scene, Transform t) => scene?.roots.Remove(t);
		internal static List<Transform> RootList(SceneData scene) => scene?.roots ?? new List<Transform>();

		internal static void MoveToDontDestroyOnLoad(GameObject root)
		{
			if (root.m_Scene is null || root.m_Scene == s_DontDestroy) return;
			root.m_Scene.roots.Remove(root.m_Transform);
			root.m_Scene = s_DontDestroy;
			s_DontDestroy.roots.Add(root.m_Transform);
		}

		internal static List<GameObject> AllRoots()
		{
			var list = new List<GameObject>();
			foreach (SceneData s in s_Loaded)
				foreach (Transform t in s.roots) list.Add(t.m_GameObject);
			foreach (Transform t in s_DontDestroy.roots) list.Add(t.m_GameObject);
			return list;
		}

		// Every object of the loaded scenes, depth-first, roots in scene order.
		internal static IEnumerable<GameObject> AllLiveGameObjects()
		{
			foreach (GameObject root in AllRoots())
				foreach (GameObject go in Walk(root)) yield return go;
		}

		static IEnumerable<GameObject> Walk(GameObject go)
		{
			if (go.m_Destroyed) yield break;
			yield return go;
			foreach (Transform c in go.m_Transform.m_Children.ToArray())
				foreach (GameObject g in Walk(c.m_GameObject)) yield return g;
		}

		internal static SceneData Find(string name)
		{
			foreach (SceneData s in s_Loaded) if (s.name == name) return s;
			foreach (PendingLoad p in s_Pending) if (p.scene.name == name) return p.scene;
			return null;
		}

		internal static AsyncOperation RequestLoad(string name, int buildIndex, LoadSceneMode mode)
		{
			string[] names = EngineLoop.SceneNames ?? new string[0];
			if (name == null)
			{
				if (buildIndex < 0 || buildIndex >= names.Length)
				{
					Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
					return null;
				}
				name = names[buildIndex];
			}
			else
			{
				buildIndex = Array.IndexOf(names, name);
				// In this stub, when the list of scene names is empty, any name is accepted and
				// gets build index -1, unlike Unity, which refuses to load a scene that is not in
				// the build settings.
				if (buildIndex < 0 && names.Length > 0)
				{
					Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
					return null;
				}
			}
			var load = new PendingLoad
			{
				scene = new SceneData { name = name, buildIndex = buildIndex },
				mode = mode,
				op = new AsyncOperation()
			};
			s_Pending.Add(load);
			return load.op;
		}

		// Start of a frame: the loads asked for so far, in order, while their operations may activate.
		internal static void ProcessPendingLoads()
		{
			int n = s_Pending.Count;
			for (int i = 0; i < n && s_Pending.Count > 0; i++)
			{
				PendingLoad load = s_Pending[0];
				if (!load.op.allowSceneActivation)
				{
					load.op.m_Progress = 0.9f;
					return;
				}
				s_Pending.RemoveAt(0);
				Load(load);
			}
		}

		static void Load(PendingLoad load)
		{
			SceneData scene = load.scene;
			if (load.mode == LoadSceneMode.Single)
			{
				foreach (SceneData old in s_Loaded.ToArray())
				{
					foreach (Transform t in old.roots.ToArray()) EngineLoop.DestroyNow(t.m_GameObject);
					old.isLoaded = false;
					old.valid = false;
				}
				s_Loaded.Clear();
			}
			s_Loaded.Add(scene);
			if (load.mode == LoadSceneMode.Single) s_Active = scene;
			s_Building = scene;
			try
			{
				EngineLoop.Batch(() =>
				{
					try { EngineLoop.SceneBuilder?.Invoke(scene.name); }
					catch (Exception e) { Debug.LogException(e); }
				});
			}
			finally { s_Building = null; }
			scene.isLoaded = true;
			if (load.mode == LoadSceneMode.Single)
				foreach (Behaviour b in EngineLoop.LiveBehaviours())
					EngineLoop.SendWithArg(b, "OnLevelWasLoaded", scene.buildIndex);
			load.op.Complete();
		}

		internal static bool SetActive(SceneData scene)
		{
			if (scene == null || !scene.isLoaded || !s_Loaded.Contains(scene))
			{
				Debug.LogError("SceneManager.SetActiveScene failed; scene is not loaded.");
				return false;
			}
			s_Active = scene;
			return true;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		internal readonly SceneData m_Data;
		internal Scene(SceneData data) { m_Data = data; }

		public int handle => m_Data?.handle ?? 0;
		public string name => m_Data?.name;
		public int buildIndex => m_Data?.buildIndex ?? -1;
		public bool isLoaded => m_Data != null && m_Data.isLoaded;
		public int rootCount => m_Data?.roots.Count ?? 0;
		public bool IsValid() => m_Data != null && m_Data.valid;

		/// <summary>
		/// In this stub, a scene that is invalid or not loaded gives whatever roots it holds, or an
		/// empty array, unlike Unity, which throws an ArgumentException when the scene is not
		/// loaded.
		/// </summary>
		public GameObject[] GetRootGameObjects()
		{
			var list = new List<GameObject>();
			if (m_Data != null)
				foreach (Transform t in m_Data.roots) list.Add(t.m_GameObject);
			return list.ToArray();
		}

		public static bool operator ==(Scene a, Scene b) => ReferenceEquals(a.m_Data, b.m_Data);
		public static bool operator !=(Scene a, Scene b) => !ReferenceEquals(a.m_Data, b.m_Data);
		public override bool Equals(object other) => other is Scene s && s == this;
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		public static int sceneCount
		{
			get { int n = 0; foreach (SceneData s in Scenes.Loaded) n++; return n; }
		}

		public static Scene GetActiveScene() => new Scene(Scenes.Active);
		public static bool SetActiveScene(Scene scene) => Scenes.SetActive(scene.m_Data);
		public static Scene GetSceneByName(string name) => new Scene(Scenes.Find(name));

		public static void LoadScene(string sceneName) => Scenes.RequestLoad(sceneName, -1, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Scenes.RequestLoad(sceneName, -1, mode);
		public static void LoadScene(int sceneBuildIndex) => Scenes.RequestLoad(null, sceneBuildIndex, LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Scenes.RequestLoad(null, sceneBuildIndex, mode);

		public static AsyncOperation LoadSceneAsync(string sceneName) => Scenes.RequestLoad(sceneName, -1, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Scenes.RequestLoad(sceneName, -1, mode);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Scenes.RequestLoad(null, sceneBuildIndex, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Scenes.RequestLoad(null, sceneBuildIndex, mode);
	}
}
