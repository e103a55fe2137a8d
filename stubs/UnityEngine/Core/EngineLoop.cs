// Stand-in for the Unity engine: the player loop. Engine-only hooks for the host and the tests
// (Frame/RunFrames/RunUntil/Reset, SceneNames, SceneBuilder) and the script lifecycle: Awake and
// OnEnable when a component becomes active, Start before its first Update, Update/LateUpdate,
// OnDisable/OnDestroy, messages found by name on the most-derived type, exceptions logged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// ---- settings for the host and tests ----

		public static float FrameTime = 1f / 30f;
		public static string[] SceneNames = new string[0];
		public static Action<string> SceneBuilder;
		public static TextWriter Log = Console.Out;
		public static readonly List<Exception> LoggedExceptions = new List<Exception>();
		public static bool QuitRequested { get; internal set; }
		public static bool InFrame { get; private set; }

		static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
		static readonly List<(Object obj, double due)> s_PendingDestroy = new List<(Object, double)>();
		static int s_BatchDepth;
		static readonly List<Behaviour> s_BatchQueue = new List<Behaviour>();
		static bool s_BuildingAsset;

		// ---- frames ----

		public static void Frame()
		{
			if (InFrame) throw new InvalidOperationException("EngineLoop.Frame called from inside a frame.");
			InFrame = true;
			try { RunFrame(); }
			finally { InFrame = false; }
		}

		static void RunFrame()
		{
			Time.frameCount++;
			Scenes.ProcessPendingLoads();
			RunStarts();
			foreach (Behaviour b in Snapshot()) if (Updating(b)) Send(b, "FixedUpdate");
			try { Physics2D.StepTriggers(); }
			catch (Exception e) { Debug.LogException(e); }
			foreach (Behaviour b in Snapshot()) if (Updating(b)) Send(b, "Update");
			CoroutineRunner.Resume(false);
			Invoker.Run();
			foreach (Behaviour b in Snapshot()) if (Updating(b)) Send(b, "LateUpdate");
			CoroutineRunner.Resume(true);
			ProcessPendingDestroy();
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			Time.Advance();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		public static bool RunUntil(Func<bool> cond, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (cond()) return true;
				Frame();
			}
			return cond();
		}

		// Runs build (creating objects) and only then gives the new components Awake/OnEnable, as the
		// engine does for a loaded scene or an instantiated prefab.
		public static void Batch(Action build)
		{
			s_BatchDepth++;
			try { build(); }
			finally
			{
				if (--s_BatchDepth == 0)
				{
					while (s_BatchQueue.Count > 0)
					{
						Behaviour[] queued = s_BatchQueue.ToArray();
						s_BatchQueue.Clear();
						foreach (Behaviour b in queued)
							if (!b.m_Destroyed && Running(b.gameObject)) Activate(b);
					}
				}
			}
		}

		// Builds an asset object (a prefab): not in any scene, never awake or updated, not found by
		// Find; Object.Instantiate makes live copies of it.
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			bool was = s_BuildingAsset;
			s_BuildingAsset = true;
			try
			{
				var go = new GameObject(name);
				build?.Invoke(go);
				return go;
			}
			finally { s_BuildingAsset = was; }
		}

		/// <summary>True while a prefab is being built (EngineLoop.Prefab): it is in no scene.</summary>
		public static bool BuildingAsset => s_BuildingAsset;

		public static void Pause(bool paused)
		{
			foreach (Behaviour b in Snapshot())
				if (b.m_Awakened && !b.m_Destroyed) SendWithArg(b, "OnApplicationPause", paused);
		}

		// The app's end, as the engine ends it (the player leaves the app and it is closed):
		// OnApplicationPause(true), then OnApplicationQuit, on the live components; then every
		// object is destroyed (OnDisable, OnDestroy). The host's end and the tests' restart use it.
		public static void Quit()
		{
			foreach (Behaviour b in LiveBehaviours().ToArray()) SendWithArg(b, "OnApplicationPause", true);
			foreach (Behaviour b in LiveBehaviours().ToArray()) Send(b, "OnApplicationQuit");
			foreach (GameObject go in Scenes.AllRoots()) DestroyNow(go);
			QuitRequested = true;
		}

		// Clean slate between tests: every object gone, no scene, time 0, no invokes or coroutines.
		public static void Reset()
		{
			foreach (GameObject go in Scenes.AllRoots()) DestroyNow(go);
			foreach (Behaviour b in s_Behaviours) b.m_Destroyed = true;
			s_Behaviours.Clear();
			s_PendingDestroy.Clear();
			s_BatchQueue.Clear();
			s_BatchDepth = 0;
			s_BuildingAsset = false;
			CoroutineRunner.Reset();
			Invoker.Reset();
			Scenes.Reset();
			Time.Reset();
			lock (LoggedExceptions) LoggedExceptions.Clear();
			QuitRequested = false;
			Input.ResetState();
			Physics2D.ResetTriggers();
		}

		// ---- lifecycle ----

		internal static bool Running(GameObject go) => go.IsLive && go.activeInHierarchy;

		static bool Updating(Behaviour b) =>
			!b.m_Destroyed && b.m_Started && b.m_Enabled && b.m_EnableCalled && b.gameObject.activeInHierarchy;

		static Behaviour[] Snapshot() => s_Behaviours.ToArray();

		static void RunStarts()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				bool any = false;
				foreach (Behaviour b in Snapshot())
				{
					if (b.m_Destroyed || b.m_Started || !b.m_EnableCalled || !b.m_Enabled || !b.gameObject.activeInHierarchy) continue;
					b.m_Started = true;
					any = true;
					object r = Send(b, "Start");
					if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
				}
				if (!any) return;
			}
		}

		internal static void Register(Behaviour b)
		{
			s_Behaviours.Add(b);
			if (!b.gameObject.IsLive) return;
			if (s_BatchDepth > 0) s_BatchQueue.Add(b);
			else if (Running(b.gameObject)) Activate(b);
		}

		static bool Pending(Behaviour b) => s_BatchDepth > 0 && s_BatchQueue.Contains(b);

		static void Activate(Behaviour b)
		{
			if (!b.m_Awakened)
			{
				b.m_Awakened = true;
				Send(b, "Awake");
				if (b.m_Destroyed || !Running(b.gameObject)) return;
			}
			if (b.m_Enabled && !b.m_EnableCalled)
			{
				b.m_EnableCalled = true;
				Send(b, "OnEnable");
			}
		}

		static void Deactivate(Behaviour b)
		{
			if (b.m_EnableCalled)
			{
				b.m_EnableCalled = false;
				Send(b, "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_Destroyed || b.gameObject is null || !Running(b.gameObject) || Pending(b)) return;
			if (b.m_Enabled) Activate(b);
			else Deactivate(b);
		}

		// Called after SetActive or SetParent with whether the object was running before.
		internal static void HierarchyActiveChanged(GameObject go, bool wasRunning)
		{
			bool now = Running(go);
			if (now == wasRunning) return;
			if (now) ActivateTree(go);
			else DeactivateTree(go, true);
		}

		static void ActivateTree(GameObject go)
		{
			if (!go.m_ActiveSelf || go.m_Destroyed) return;
			foreach (Component c in go.m_Components.ToArray())
				if (c is Behaviour b && !b.m_Destroyed && !Pending(b) && Running(go)) Activate(b);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				ActivateTree(child.m_GameObject);
		}

		static void DeactivateTree(GameObject go, bool top)
		{
			if (!top && !go.m_ActiveSelf) return;
			foreach (Component c in go.m_Components.ToArray())
				if (c is Behaviour b && !b.m_Destroyed)
				{
					Deactivate(b);
					CoroutineRunner.StopAll(b);
				}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				DeactivateTree(child.m_GameObject, false);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			foreach (var p in s_PendingDestroy)
				if (ReferenceEquals(p.obj, obj)) return;
			s_PendingDestroy.Add((obj, Time.s_Time + t));
		}

		static void ProcessPendingDestroy()
		{
			var due = s_PendingDestroy.FindAll(p => Time.s_Time + 1e-6 >= p.due);
			s_PendingDestroy.RemoveAll(p => Time.s_Time + 1e-6 >= p.due);
			foreach (var p in due) DestroyNow(p.obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNullish(obj)) return;
			switch (obj)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform t:
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					break;
				case Component c:
					if (c is Behaviour b) EndBehaviour(b, true);
					c.gameObject?.m_Components.Remove(c);
					c.m_Destroyed = true;
					break;
				default:
					obj.m_Destroyed = true;
					break;
			}
		}

		static void EndBehaviour(Behaviour b, bool disable)
		{
			if (disable) Deactivate(b);
			if (b.m_Awakened && !b.m_Destroyed) Send(b, "OnDestroy");
			CoroutineRunner.StopAll(b);
			if (b is MonoBehaviour mb) Invoker.Cancel(mb, null);
		}

		static void DestroyGameObject(GameObject go)
		{
			var all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
				if (g.activeInHierarchy)
					foreach (Component c in g.m_Components.ToArray())
						if (c is Behaviour b) Deactivate(b);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
					if (c is Behaviour b) EndBehaviour(b, false);
			Transform t = go.m_Transform;
			if (t.m_Parent is not null) t.m_Parent.m_Children.Remove(t);
			else Scenes.RemoveRoot(go.m_Scene, t);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components) c.m_Destroyed = true;
				g.m_Destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go.m_Transform.m_Children) Collect(c.m_GameObject, into);
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		// The method a message of that name reaches: declared on the most-derived type first, any
		// visibility, with the given parameter count.
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) { found = m; break; }
				if (found != null) break;
			}
			s_Methods[key] = found;
			return found;
		}

		internal static object Send(Behaviour b, string message)
		{
			MethodInfo m = FindMethod(b.GetType(), message, 0);
			return m == null ? null : Call(b, m, null);
		}

		// A message with one argument (or none, if the receiver's method takes none). True if received.
		internal static bool SendWithArg(Behaviour b, string message, object arg)
		{
			MethodInfo m = FindMethod(b.GetType(), message, 1);
			if (m != null && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
			{
				object r = Call(b, m, new[] { arg });
				if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
				return true;
			}
			m = FindMethod(b.GetType(), message, 0);
			if (m == null) return false;
			object r0 = Call(b, m, null);
			if (r0 is IEnumerator e0 && b is MonoBehaviour mb0) mb0.StartCoroutine(e0);
			return true;
		}

		internal static object Call(Object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (Exception e) { Debug.LogException(e, target); }
			return null;
		}

		internal static IEnumerable<Behaviour> LiveBehaviours()
		{
			foreach (Behaviour b in Snapshot())
				if (!b.m_Destroyed && b.m_Awakened && b.gameObject.IsLive && b.gameObject.activeInHierarchy) yield return b;
		}
	}
}
