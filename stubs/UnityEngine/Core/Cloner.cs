// Stand-in for the Unity engine: what Object.Instantiate does. A GameObject is copied with its
// children and components; component fields are copied as the engine's serializer would
// (scripts: public or [SerializeField] fields of serializable types; engine stand-ins: all fields
// except [NonSerialized] ones), lists/arrays/[Serializable] classes copied, and references to
// objects inside the copied hierarchy pointed at their copies. Awake/OnEnable run once it is built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNullish(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source is null) return original.CloneAsset();

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = null;
			EngineLoop.Batch(() =>
			{
				copy = CopyTree(source, map, Scenes.CreationScene);
				copy.m_Name = source.m_Name + "(Clone)";
				foreach (var pair in map)
					if (pair.Key is Component c && !(c is Transform))
						CopyFields(c, pair.Value, c.GetType(), map, 0);
				foreach (var pair in map)
					if (pair.Value is Behaviour b) EngineLoop.Register(b);
				Transform t = copy.m_Transform;
				Scenes.AddRoot(copy.m_Scene, t);
				if (parent is not null)
				{
					if (worldSpace)
					{
						Vector3 wp = source.m_Transform.position;
						Quaternion wr = source.m_Transform.rotation;
						t.SetParent(parent, false);
						t.position = wp;
						t.rotation = wr;
					}
					else t.SetParent(parent, false);
				}
				else if (source.m_Transform.m_Parent is not null)
				{
					t.position = source.m_Transform.position;
					t.rotation = source.m_Transform.rotation;
				}
				if (position.HasValue) t.position = position.Value;
				if (rotation.HasValue) t.rotation = rotation.Value;
			});
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, SceneData scene)
		{
			var go = new GameObject(src.m_Name, scene, true)
			{
				layer = src.layer,
				tag = src.tag,
				m_ActiveSelf = src.m_ActiveSelf
			};
			map[src] = go;
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed) continue;
				Component n = go.NewComponent(c.GetType());
				if (c is Transform st)
				{
					go.m_Transform = (Transform)n;
					go.m_Transform.CopyLocalFrom(st);
				}
				if (c is Behaviour sb) ((Behaviour)n).m_Enabled = sb.m_Enabled;
				map[c] = n;
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				if (child.m_Destroyed) continue;
				GameObject cc = CopyTree(child.m_GameObject, map, null);
				cc.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(cc.m_Transform);
			}
			return go;
		}

		// Copies the fields declared from the object's own type down to (not including) the engine's
		// base classes.
		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool engineType = t.Assembly == s_EngineAssembly && (t.Namespace ?? "").StartsWith("UnityEngine");
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly && !engineType) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engineType && !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if (!engineType && !Serializable(f.FieldType)) continue;
					object value = CopyValue(f.GetValue(from), map, depth);
					if (!ReferenceEquals(value, Skip)) f.SetValue(to, value);
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType && t.Assembly == s_EngineAssembly) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return !t.IsAbstract && !t.IsGenericType && !t.IsInterface && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
		}

		static readonly object Skip = new object();

		// The copy of a field value; Skip when it cannot be copied (the new object keeps its own).
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				// A null field stays null in the copy. Unity's serializer instead gives a null
				// [Serializable] class field a fresh default instance, and a null array or list
				// field an empty one.
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _:
				case Delegate _:
					return v;
				case Array a when a.Rank == 1:
					{
						var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
						for (int i = 0; i < a.Length; i++) copy.SetValue(Or(CopyValue(a.GetValue(i), map, depth + 1), a.GetValue(i)), i);
						return copy;
					}
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t.IsValueType && t.Assembly == s_EngineAssembly) return v;
			// Nested serializable objects stop being copied at depth 7 here, while Unity's
			// serializer goes down ten levels. Past this limit the field keeps whatever value the
			// new object's own constructor gave it.
			if (depth >= 7) return Skip;
			if (v is IList src && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object e in src) list.Add(Or(CopyValue(e, map, depth + 1), e));
				return list;
			}
			if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var d = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict) d[e.Key] = Or(CopyValue(e.Value, map, depth + 1), e.Value);
				return d;
			}
			if (t.IsSerializable && !t.IsGenericType && !(v is IEnumerable))
			{
				object copy = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true)
					: RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, copy, t, map, depth + 1);
				return copy;
			}
			return t.IsValueType ? v : Skip;
		}

		static object Or(object copy, object original) => ReferenceEquals(copy, Skip) ? original : copy;
	}
}
