// Stand-in for the Unity engine: GameObject (components, activation, tags, lookups by name/tag,
// SendMessage, the scene it lives in).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal SceneData m_Scene;   // kept on roots; null for an asset (prefab) object
		string m_Tag = "Untagged";

		/// <summary>
		/// In this stub, layer is a plain field that takes any int, unlike Unity, whose layer
		/// property rejects values outside 0 to 31 with a logged error.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			m_Name = name;
			m_Scene = Scenes.CreationScene;
			m_Transform = (Transform)NewComponent(typeof(Transform));
			Scenes.AddRoot(m_Scene, m_Transform);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			EngineLoop.Batch(() =>
			{
				foreach (Type t in components) AddComponent(t);
			});
		}

		// Bare object for Instantiate: no transform yet, not placed anywhere.
		internal GameObject(string name, SceneData scene, bool bare)
		{
			m_Name = name;
			m_Scene = scene;
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;

		public Scene scene => new Scene(SceneOfHierarchy);
		internal SceneData SceneOfHierarchy => m_Transform.root.gameObject.m_Scene;
		internal bool IsLive => !m_Destroyed && SceneOfHierarchy != null;

		public bool activeSelf => m_ActiveSelf;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t is not null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = EngineLoop.Running(this);
			m_ActiveSelf = value;
			EngineLoop.HierarchyActiveChanged(this, was);
		}

		public string tag
		{
			get { return m_Tag; }
			// In this stub, any string is kept as the tag and null becomes Untagged, unlike Unity,
			// which throws a UnityException when assigned a tag that is not defined in the tag
			// manager.
			set { m_Tag = value ?? "Untagged"; }
		}

		public bool CompareTag(string tag) => m_Tag == tag;

		// ---- components ----

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
					m_Transform = m_Transform.ReplaceWithRectTransform();
				return m_Transform;
			}
			for (Type t = componentType; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				if (t.IsDefined(typeof(DisallowMultipleComponent), false) && GetComponent(t) is not null)
				{
					Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
					return null;
				}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (need != null && GetComponent(need) is null) AddComponent(need);
			Component c = NewComponent(componentType);
			if (c is Behaviour b) EngineLoop.Register(b);
			return c;
		}

		internal Component NewComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T t) return t;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			// The object itself is always searched, active or not (the engine's rule); its children
			// only when active or includeInactive.
			T own = GetComponent<T>();
			if (own != null) return own;
			if (!includeInactive && !activeInHierarchy) return default;
			foreach (Transform child in m_Transform.m_Children)
			{
				T found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T t) list.Add(t);
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.CollectInChildren(list, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t is not null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default;
		}

		// ---- messages ----

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (c.m_Destroyed || !(c is MonoBehaviour mb)) continue;
				if (EngineLoop.SendWithArg(mb, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- lookups ----

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				bool fromRoot = name.StartsWith("/");
				string[] parts = name.TrimStart('/').Split('/');
				string rest = string.Join("/", parts, 1, parts.Length - 1);
				foreach (GameObject go in Scenes.AllLiveGameObjects())
				{
					if (go.name != parts[0] || (fromRoot && go.m_Transform.m_Parent is not null)) continue;
					Transform t = rest.Length == 0 ? go.m_Transform : go.m_Transform.Find(rest);
					if (t is not null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (GameObject go in Scenes.AllLiveGameObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

		/// <summary>
		/// In this stub, a tag that is not defined simply matches no object and gives null, unlike
		/// Unity, which throws a UnityException for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Scenes.AllLiveGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// In this stub, an undefined tag gives an empty array here, unlike Unity, which throws for
		/// it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject go in Scenes.AllLiveGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
