// Stand-in for the Unity engine: UnityEngine.Object (identity, Unity's null rules for destroyed
// objects, Instantiate, Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;

		internal string m_Name;
		internal int m_InstanceID = ++s_NextId;
		internal bool m_Destroyed;

		/// <summary>
		/// In this stub, there is no check for a destroyed object, so its name can still be read
		/// and set, unlike Unity, which throws when the name of a destroyed object is accessed.
		/// </summary>
		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int GetInstanceID() => m_InstanceID;

		internal static bool IsNullish(Object o) => o is null || o.m_Destroyed;

		public static implicit operator bool(Object exists) => !IsNullish(exists);

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNullish(x), yn = IsNullish(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public override bool Equals(object other)
		{
			if (other is null) return IsNullish(this);
			return other is Object o && this == o;
		}

		public override int GetHashCode() => m_InstanceID;

		public override string ToString() => (m_Name ?? "") + " (" + GetType().FullName + ")";

		// ---- Instantiate ----

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, false, position, rotation);

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, position, rotation);

		// ---- Destroy ----

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t)
		{
			if (IsNullish(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		/// <summary>
		/// In this stub, both overloads destroy any object, assets included, and the
		/// allowDestroyingAssets flag is ignored, unlike Unity, which refuses to destroy an asset
		/// unless that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => EngineLoop.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNullish(go)) return;
			Scenes.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Scenes.AllLiveGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in Scenes.AllLiveGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (go is T g) list.Add(g);
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && c is T t) list.Add(t);
			}
			return list.ToArray();
		}

		// Copy of a non-scene object (material, sprite ...): a shallow copy with its own identity.
		internal Object CloneAsset()
		{
			var copy = (Object)MemberwiseClone();
			copy.m_InstanceID = ++s_NextId;
			copy.m_Name = m_Name + "(Clone)";
			return copy;
		}
	}
}
