// Stand-in for the Unity engine: Transform (hierarchy, sibling order, Find by path, local and world
// position/rotation/scale composed as translate * rotate * scale up the parent chain).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion m_LocalRotation = QMath.Identity;
		internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		protected Transform() { }

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_Parent)) return;
			if (p is not null && p.IsChildOf(this))
			{
				Debug.LogError("Cannot make a transform a child of itself or of its own child.");
				return;
			}
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool wasActive = EngineLoop.Running(m_GameObject);
			SceneData scene = m_GameObject.SceneOfHierarchy;

			if (m_Parent is null) Scenes.RemoveRoot(scene, this);
			else m_Parent.m_Children.Remove(this);

			m_Parent = p;
			if (p is null)
			{
				m_GameObject.m_Scene = scene;
				Scenes.AddRoot(scene, this);
			}
			else p.m_Children.Add(this);

			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p is null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			EngineLoop.HierarchyActiveChanged(m_GameObject, wasActive);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent is not null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount => m_Children.Count;

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.m_Children)
					if (!c.m_Destroyed && c.m_GameObject.name == part) { next = c; break; }
				if (next is null) return null;
				t = next;
			}
			return t;
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t is not null; t = t.m_Parent)
				if (ReferenceEquals(t, p)) return true;
			return false;
		}

		public void DetachChildren()
		{
			foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true);
		}

		List<Transform> Siblings => m_Parent is not null ? m_Parent.m_Children : Scenes.RootList(m_GameObject.SceneOfHierarchy);

		public int GetSiblingIndex() => Siblings.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			List<Transform> s = Siblings;
			s.Remove(this);
			s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
		}

		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i];
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return QMath.ToEuler(m_LocalRotation); }
			set { m_LocalRotation = QMath.Euler(value); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent is null ? m_LocalRotation : QMath.Mul(m_Parent.rotation, m_LocalRotation); }
			set { m_LocalRotation = m_Parent is null ? value : QMath.Mul(QMath.Inverse(m_Parent.rotation), value); }
		}

		public Vector3 eulerAngles
		{
			get { return QMath.ToEuler(rotation); }
			set { rotation = QMath.Euler(value); }
		}

		/// <summary>
		/// This stub multiplies the scales along the parent chain axis by axis and ignores
		/// rotation, unlike Unity, which reads lossyScale from the world matrix. Take a parent
		/// scaled (2,1,1) and a child rotated 90° about z with scale 1: this gives (2,1,1), where
		/// Unity gives about (1,2,1).
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				if (m_Parent is null) return m_LocalScale;
				Vector3 p = m_Parent.lossyScale;
				return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			}
		}

		public Vector3 right => QMath.Rotate(rotation, new Vector3(1f, 0f, 0f));
		public Vector3 up => QMath.Rotate(rotation, new Vector3(0f, 1f, 0f));
		public Vector3 forward => QMath.Rotate(rotation, new Vector3(0f, 0f, 1f));

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			Vector3 r = QMath.Rotate(m_LocalRotation, s);
			Vector3 local = new Vector3(r.x + m_LocalPosition.x, r.y + m_LocalPosition.y, r.z + m_LocalPosition.z);
			return m_Parent is null ? local : m_Parent.TransformPoint(local);
		}

		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

		public Vector3 InverseTransformPoint(Vector3 w)
		{
			if (m_Parent is not null) w = m_Parent.InverseTransformPoint(w);
			Vector3 d = new Vector3(w.x - m_LocalPosition.x, w.y - m_LocalPosition.y, w.z - m_LocalPosition.z);
			Vector3 r = QMath.Rotate(QMath.Inverse(m_LocalRotation), d);
			return new Vector3(Div(r.x, m_LocalScale.x), Div(r.y, m_LocalScale.y), Div(r.z, m_LocalScale.z));
		}

		public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));

		public Vector3 TransformVector(Vector3 v)
		{
			Vector3 a = TransformPoint(v), o = TransformPoint(new Vector3(0f, 0f, 0f));
			return new Vector3(a.x - o.x, a.y - o.y, a.z - o.z);
		}

		public Vector3 TransformDirection(Vector3 d) => QMath.Rotate(rotation, d);

		public void Translate(Vector3 translation)
		{
			Vector3 d = QMath.Rotate(rotation, translation);
			Vector3 p = position;
			position = new Vector3(p.x + d.x, p.y + d.y, p.z + d.z);
		}

		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

		public void Rotate(Vector3 eulers) => m_LocalRotation = QMath.Mul(m_LocalRotation, QMath.Euler(eulers));
		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		// ---- engine ----

		internal virtual void CopyLocalFrom(Transform o)
		{
			m_LocalPosition = o.m_LocalPosition;
			m_LocalRotation = o.m_LocalRotation;
			m_LocalScale = o.m_LocalScale;
		}

		// Adding a RectTransform to a plain object swaps its Transform for one, keeping place and children.
		internal RectTransform ReplaceWithRectTransform()
		{
			GameObject go = m_GameObject;
			var rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
			rt.m_GameObject = go;
			rt.CopyLocalFrom(this);
			rt.m_Parent = m_Parent;
			List<Transform> siblings = Siblings;
			int index = siblings.IndexOf(this);
			if (index >= 0) siblings[index] = rt;
			foreach (Transform c in m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
			m_Children.Clear();
			go.m_Components[go.m_Components.IndexOf(this)] = rt;
			m_Destroyed = true;
			return rt;
		}
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	// Quaternion and Euler arithmetic on plain fields (Unity's Euler order: Z, then X, then Y).
	internal static class QMath
	{
		internal static Quaternion Identity => new Quaternion(0f, 0f, 0f, 1f);

		internal static Quaternion Norm(Quaternion q)
		{
			double n = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (n < 1e-9) return Identity;
			return new Quaternion((float)(q.x / n), (float)(q.y / n), (float)(q.z / n), (float)(q.w / n));
		}

		internal static Quaternion Mul(Quaternion a, Quaternion b)
		{
			a = Norm(a); b = Norm(b);
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		internal static Quaternion Inverse(Quaternion q)
		{
			q = Norm(q);
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		internal static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			q = Norm(q);
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}

		static Quaternion Axis(float deg, float ax, float ay, float az)
		{
			double h = deg * Math.PI / 360.0;
			float s = (float)Math.Sin(h);
			return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(h));
		}

		internal static Quaternion Euler(Vector3 e) =>
			Mul(Axis(e.y, 0f, 1f, 0f), Mul(Axis(e.x, 1f, 0f, 0f), Axis(e.z, 0f, 0f, 1f)));

		internal static Vector3 ToEuler(Quaternion q)
		{
			q = Norm(q);
			double x = q.x, y = q.y, z = q.z, w = q.w;
			double m12 = 2 * (y * z - w * x);
			double ex, ey, ez;
			if (Math.Abs(m12) < 0.999999)
			{
				ex = Math.Asin(-m12);
				ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
			}
			else
			{
				ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
				ey = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
				ez = 0;
			}
			return new Vector3(Deg(ex), Deg(ey), Deg(ez));
		}

		static float Deg(double r)
		{
			double d = r * 180.0 / Math.PI % 360.0;
			if (d < 0) d += 360.0;
			if (d > 359.9999) d = 0;
			return (float)d;
		}
	}
}
