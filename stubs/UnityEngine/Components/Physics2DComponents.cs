// Stand-in for the Unity engine: Collider2D (Box, Circle, Polygon), Rigidbody2D and RaycastHit2D.
// Colliders keep their shape in the object's local space; the world shape follows the Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public bool usedByEffector { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent that has one.</summary>
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>World-space bounds of the shape.</summary>
        public Bounds bounds
        {
            get
            {
                var pts = Physics2D.WorldOutline(this, out Vector2 center, out float radius);
                if (pts == null) return new Bounds(new Vector3(center.x, center.y, transform.position.z), new Vector3(radius * 2f, radius * 2f, 0f));
                Bounds b = new Bounds(new Vector3(pts[0][0].x, pts[0][0].y, transform.position.z), Vector3.zero);
                foreach (var path in pts) foreach (var p in path) b.Encapsulate(new Vector3(p.x, p.y, transform.position.z));
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point) => Physics2D.ShapeContains(this, point);
        /// <summary>
        /// Shapes are tested against their current Transforms when this is called. Unity answers
        /// from the contacts found in the last physics update.
        /// </summary>
        public bool IsTouching(Collider2D collider) => Physics2D.ShapesOverlap(this, collider);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public float edgeRadius { get; set; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]> { DefaultPentagon() };

        static Vector2[] DefaultPentagon()
        {
            var p = new Vector2[5];
            for (int i = 0; i < 5; i++)
            {
                double a = Math.PI / 2 + i * 2 * Math.PI / 5;
                p[i] = new Vector2((float)(Math.Cos(a) * 0.5), (float)(Math.Sin(a) * 0.5));
            }
            return p;
        }

        public int pathCount
        {
            get => paths.Count;
            set
            {
                while (paths.Count < value) paths.Add(new Vector2[0]);
                if (paths.Count > value) paths.RemoveRange(value, paths.Count - value);
            }
        }

        /// <summary>The points of the first path.</summary>
        public Vector2[] points
        {
            get => paths.Count > 0 ? (Vector2[])paths[0].Clone() : new Vector2[0];
            set { paths = new List<Vector2[]> { value == null ? new Vector2[0] : (Vector2[])value.Clone() }; }
        }

        public Vector2[] GetPath(int index)
        {
            if (index < 0 || index >= paths.Count) throw new ArgumentOutOfRangeException(nameof(index), "Path " + index + " does not exist.");
            return (Vector2[])paths[index].Clone();
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index));
            if (index >= paths.Count) pathCount = index + 1;
            paths[index] = points == null ? new Vector2[0] : (Vector2[])points.Clone();
        }

        public int GetTotalPointCount() { int n = 0; foreach (var p in paths) n += p.Length; return n; }

        internal List<Vector2[]> Paths => paths;
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        /// <summary>
        /// No physics step runs, so velocity and gravityScale never move the body. Only position
        /// and MovePosition change where it is.
        /// </summary>
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }

        /// <summary>Moves the body (at once: there is no physics step that would interpolate).</summary>
        public void MovePosition(Vector2 position) { this.position = position; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }
}
