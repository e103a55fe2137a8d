// Stand-in for the Unity engine: RectTransform (anchors, pivot, size; anchoredPosition is the
// pivot's offset from the anchor reference point inside the parent's rect, kept in localPosition).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);

		RectTransform() { }

		/// <summary>
		/// These setters only store the value and keep localPosition, so the anchoredPosition
		/// derived from it shifts when anchors or pivot change. Unity keeps anchoredPosition and
		/// sizeDelta instead and moves the rect.
		/// </summary>
		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		Vector2 ParentSize
		{
			get
			{
				var p = m_Parent as RectTransform;
				return p is null ? new Vector2(0f, 0f) : p.Size;
			}
		}

		Vector2 Size
		{
			get
			{
				Vector2 ps = ParentSize;
				return new Vector2(m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * ps.x,
					m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * ps.y);
			}
		}

		// Where anchoredPosition (0,0) lies in the parent's local space.
		Vector2 AnchorReference
		{
			get
			{
				var p = m_Parent as RectTransform;
				if (p is null) return new Vector2(0f, 0f);
				Vector2 ps = p.Size, pp = p.m_Pivot;
				float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
				float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
				return new Vector2((ax - pp.x) * ps.x, (ay - pp.y) * ps.y);
			}
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Vector2 r = AnchorReference;
				return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y);
			}
			set
			{
				Vector2 r = AnchorReference;
				m_LocalPosition = new Vector3(value.x + r.x, value.y + r.y, m_LocalPosition.z);
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 s = Size;
				return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
			}
		}

		public Vector2 offsetMin
		{
			get
			{
				Vector2 a = anchoredPosition;
				return new Vector2(a.x - m_SizeDelta.x * m_Pivot.x, a.y - m_SizeDelta.y * m_Pivot.y);
			}
			set
			{
				Vector2 cur = offsetMin, a = anchoredPosition;
				float dx = value.x - cur.x, dy = value.y - cur.y;
				m_SizeDelta = new Vector2(m_SizeDelta.x - dx, m_SizeDelta.y - dy);
				anchoredPosition = new Vector2(a.x + dx * (1f - m_Pivot.x), a.y + dy * (1f - m_Pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get
			{
				Vector2 a = anchoredPosition;
				return new Vector2(a.x + m_SizeDelta.x * (1f - m_Pivot.x), a.y + m_SizeDelta.y * (1f - m_Pivot.y));
			}
			set
			{
				Vector2 cur = offsetMax, a = anchoredPosition;
				float dx = value.x - cur.x, dy = value.y - cur.y;
				m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
				anchoredPosition = new Vector2(a.x + dx * m_Pivot.x, a.y + dy * m_Pivot.y);
			}
		}

		internal override void CopyLocalFrom(Transform o)
		{
			base.CopyLocalFrom(o);
			if (o is RectTransform r)
			{
				m_AnchorMin = r.m_AnchorMin;
				m_AnchorMax = r.m_AnchorMax;
				m_Pivot = r.m_Pivot;
				m_SizeDelta = r.m_SizeDelta;
			}
		}
	}
}
