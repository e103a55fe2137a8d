// Stand-in for the Unity engine: Physics2D queries over the live Collider2D components with plain geometry
// (boxes and polygons as world polygons, circles as circles), and the trigger messages
// (OnTriggerEnter2D / Stay2D / Exit2D) that the frame loop asks for once per frame through StepTriggers().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        const float LongRay = 1e6f;

        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        // ---- which colliders take part ----

        // every collider of the objects in the loaded scenes, in creation order of their objects
        static IEnumerable<Collider2D> AllColliders()
        {
            foreach (GameObject go in Scenes.AllLiveGameObjects())
                foreach (Component c in go.m_Components)
                    if (c is Collider2D col && !col.m_Destroyed) yield return col;
        }

        static bool Live(Collider2D c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        static IEnumerable<Collider2D> Colliders(int layerMask, float minDepth, float maxDepth)
        {
            foreach (Collider2D c in AllColliders())
            {
                if (!Live(c)) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                float z = c.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                yield return c;
            }
        }

        // ---- queries ----

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => Raycast(origin, direction, distance, layerMask, float.NegativeInfinity, float.PositiveInfinity);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth) => Raycast(origin, direction, distance, layerMask, minDepth, float.PositiveInfinity);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            var all = RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth);
            return all.Length > 0 ? all[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction, float.PositiveInfinity);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) => RaycastAll(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask) => RaycastAll(origin, direction, distance, layerMask, float.NegativeInfinity, float.PositiveInfinity);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth) => RaycastAll(origin, direction, distance, layerMask, minDepth, float.PositiveInfinity);

        /// <summary>Hits sorted by distance; at equal distance the collider nearer the camera (lower z) comes first,
        /// then a solid collider before a trigger (a body before the trigger area it stands in).
        /// A zero direction tests the origin point only.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            Vector2 dir = direction.normalized;
            float length = dir == Vector2.zero ? 0f : (float.IsInfinity(distance) || distance > LongRay ? LongRay : Math.Max(0f, distance));
            Vector2 end = origin + dir * length;
            var hits = new List<(RaycastHit2D hit, float z, int order)>();
            int order = 0;
            foreach (Collider2D c in Colliders(layerMask, minDepth, maxDepth))
            {
                order++;
                if (!SegmentHit(c, origin, end, out float t, out Vector2 normal)) continue;
                if (t == 0f && !queriesStartInColliders) continue;
                Vector2 point = origin + (end - origin) * t;
                var h = new RaycastHit2D { collider = c, point = point, normal = normal, centroid = point, distance = length * t, fraction = t };
                hits.Add((h, c.transform.position.z, order));
            }
            return hits.OrderBy(h => h.hit.distance).ThenBy(h => h.z).ThenBy(h => h.hit.collider.isTrigger).ThenBy(h => h.order).Select(h => h.hit).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point) => OverlapPoint(point, DefaultRaycastLayers);
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            var all = OverlapPointAll(point, layerMask);
            return all.Length > 0 ? all[0] : null;
        }
        public static Collider2D[] OverlapPointAll(Vector2 point) => OverlapPointAll(point, DefaultRaycastLayers);
        /// <summary>Colliders that contain the point, sorted by z (nearest the camera first).</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask) =>
            Colliders(layerMask, float.NegativeInfinity, float.PositiveInfinity).Where(c => ShapeContains(c, point)).OrderBy(c => c.transform.position.z).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius) => OverlapCircle(point, radius, DefaultRaycastLayers);
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask, float.NegativeInfinity, float.PositiveInfinity).Where(c => CircleOverlaps(c, point, radius)).OrderBy(c => c.transform.position.z).FirstOrDefault();

        // ---- geometry ----

        /// <summary>World outline of a box or polygon (one array per path), or null for a circle (then center and radius are set).</summary>
        internal static List<Vector2[]> WorldOutline(Collider2D c, out Vector2 center, out float radius)
        {
            Transform t = c.transform;
            center = default(Vector2); radius = 0f;
            if (c is CircleCollider2D circle)
            {
                center = t.TransformPoint(c.offset);
                Vector3 sx = t.TransformVector(Vector3.right), sy = t.TransformVector(Vector3.up);
                radius = Math.Abs(circle.radius) * Math.Max(((Vector2)sx).magnitude, ((Vector2)sy).magnitude);
                return null;
            }
            // Only boxes, polygons and circles get a shape here. Any other Collider2D, such as a
            // capsule or edge collider, keeps an empty outline, so it is never hit, never contains
            // a point and never overlaps anything, whereas Unity tests those shapes too.
            var result = new List<Vector2[]>();
            if (c is BoxCollider2D box)
            {
                Vector2 h = box.size * 0.5f, o = c.offset;
                result.Add(new Vector2[] {
                    t.TransformPoint(o + new Vector2(-h.x, -h.y)), t.TransformPoint(o + new Vector2(h.x, -h.y)),
                    t.TransformPoint(o + new Vector2(h.x, h.y)), t.TransformPoint(o + new Vector2(-h.x, h.y)) });
            }
            else if (c is PolygonCollider2D poly)
            {
                foreach (Vector2[] path in poly.Paths)
                    result.Add(path.Select(p => (Vector2)t.TransformPoint(p + c.offset)).ToArray());
            }
            return result;
        }

        internal static bool ShapeContains(Collider2D c, Vector2 p)
        {
            var outline = WorldOutline(c, out Vector2 center, out float radius);
            if (outline == null) return (p - center).sqrMagnitude <= radius * radius;
            return PolygonsContain(outline, p);
        }

        static bool PolygonsContain(List<Vector2[]> paths, Vector2 p)
        {
            // even-odd rule over every path; points on an edge count as inside
            bool inside = false;
            foreach (Vector2[] poly in paths)
                for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                {
                    Vector2 a = poly[i], b = poly[j];
                    if (DistanceToSegment(p, a, b) < 1e-6f) return true;
                    if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
                }
            return inside;
        }

        static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len2 = ab.sqrMagnitude;
            float t = len2 > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len2) : 0f;
            return (p - (a + ab * t)).magnitude;
        }

        // segment p0 -> p1 against the shape: smallest fraction t in [0,1] where it is inside
        static bool SegmentHit(Collider2D c, Vector2 p0, Vector2 p1, out float t, out Vector2 normal)
        {
            t = 0f; normal = Vector2.zero;
            Vector2 d = p1 - p0;
            var outline = WorldOutline(c, out Vector2 center, out float radius);
            if (outline == null)
            {
                Vector2 m = p0 - center;
                if (m.sqrMagnitude <= radius * radius) { normal = -d.normalized; return true; }
                float a = Vector2.Dot(d, d);
                if (a == 0f) return false;
                float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - radius * radius;
                float disc = b * b - a * cc;
                if (disc < 0f) return false;
                float t0 = (-b - (float)Math.Sqrt(disc)) / a;
                if (t0 < 0f || t0 > 1f) return false;
                t = t0;
                normal = ((p0 + d * t0) - center).normalized;
                return true;
            }
            if (PolygonsContain(outline, p0)) { normal = -d.normalized; return true; }
            if (d == Vector2.zero) return false;
            float best = float.MaxValue;
            foreach (Vector2[] poly in outline)
                for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                {
                    if (SegmentsIntersect(p0, d, poly[j], poly[i] - poly[j], out float s) && s < best)
                    {
                        best = s;
                        Vector2 e = poly[i] - poly[j];
                        Vector2 n = new Vector2(e.y, -e.x).normalized;
                        normal = Vector2.Dot(n, d) > 0f ? -n : n;
                    }
                }
            if (best == float.MaxValue) return false;
            t = best;
            return true;
        }

        static bool SegmentsIntersect(Vector2 p, Vector2 r, Vector2 q, Vector2 s, out float t)
        {
            t = 0f;
            float denom = r.x * s.y - r.y * s.x;
            if (Math.Abs(denom) < 1e-12f) return false;
            Vector2 qp = q - p;
            t = (qp.x * s.y - qp.y * s.x) / denom;
            float u = (qp.x * r.y - qp.y * r.x) / denom;
            return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
        }

        static bool CircleOverlaps(Collider2D c, Vector2 center, float r)
        {
            var outline = WorldOutline(c, out Vector2 cc, out float cr);
            if (outline == null) return (center - cc).magnitude < r + cr - Touch;
            return PolygonsCircleOverlap(outline, center, r);
        }

        static bool PolygonsCircleOverlap(List<Vector2[]> paths, Vector2 center, float r)
        {
            if (PolygonsContain(paths, center)) return true;
            foreach (Vector2[] poly in paths)
                for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                    if (DistanceToSegment(center, poly[j], poly[i]) < r - Touch) return true;
            return false;
        }

        // Shapes that only touch (edge to edge, within this distance) do not overlap, as in the engine.
        const float Touch = 1e-4f;

        /// <summary>Whether a line along one of the two outlines' edges parts them, or they only touch there.</summary>
        static bool Separated(Vector2[] pa, Vector2[] pb)
        {
            foreach (Vector2[] p in new[] { pa, pb })
                for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
                {
                    Vector2 n = new Vector2(p[j].y - p[i].y, p[i].x - p[j].x).normalized;
                    if (n == Vector2.zero) continue;
                    float minA = pa.Min(v => Vector2.Dot(v, n)), maxA = pa.Max(v => Vector2.Dot(v, n));
                    float minB = pb.Min(v => Vector2.Dot(v, n)), maxB = pb.Max(v => Vector2.Dot(v, n));
                    if (maxA < minB + Touch || maxB < minA + Touch) return true;
                }
            return false;
        }

        internal static bool ShapesOverlap(Collider2D a, Collider2D b)
        {
            var oa = WorldOutline(a, out Vector2 ca, out float ra);
            var ob = WorldOutline(b, out Vector2 cb, out float rb);
            if (oa == null && ob == null) return (ca - cb).magnitude < ra + rb - Touch;
            if (oa == null) return PolygonsCircleOverlap(ob, ca, ra);
            if (ob == null) return PolygonsCircleOverlap(oa, cb, rb);
            if (oa.All(pa => ob.All(pb => Separated(pa, pb)))) return false;
            foreach (Vector2[] pa in oa)
                foreach (Vector2[] pb in ob)
                {
                    for (int i = 0, j = pa.Length - 1; i < pa.Length; j = i++)
                        for (int k = 0, l = pb.Length - 1; k < pb.Length; l = k++)
                            if (SegmentsIntersect(pa[j], pa[i] - pa[j], pb[l], pb[k] - pb[l], out _)) return true;
                }
            foreach (Vector2[] pa in oa) if (pa.Length > 0 && PolygonsContain(ob, pa[0])) return true;
            foreach (Vector2[] pb in ob) if (pb.Length > 0 && PolygonsContain(oa, pb[0])) return true;
            return false;
        }

        // ---- trigger messages ----

        static readonly Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();

        /// <summary>Called by the frame loop once per frame: sends OnTriggerEnter2D / OnTriggerStay2D / OnTriggerExit2D
        /// for each pair of live colliders that overlap, where at least one is a trigger and at least one has a Rigidbody2D.</summary>
        public static void StepTriggers()
        {
            // This runs once per rendered frame. Unity checks triggers during its physics step,
            // which is FixedUpdate by default, so the number of Enter, Stay and Exit messages per
            // frame can differ from the engine.
            var live = AllColliders().Where(Live).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = Body(a), rb = Body(b);
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    if (!ShapesOverlap(a, b)) continue;
                    var key = touching.ContainsKey((b, a)) ? (b, a) : (a, b);
                    now.Add(key);
                }
            var ended = touching.Keys.Where(k => !now.Contains(k)).ToList();
            foreach (var k in ended)
            {
                touching.Remove(k);
                Send(k.Item1, "OnTriggerExit2D", k.Item2);
                Send(k.Item2, "OnTriggerExit2D", k.Item1);
            }
            foreach (var k in now)
            {
                bool stay = touching.ContainsKey(k);
                touching[k] = true;
                string msg = stay ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                if (Live(k.Item1) && Live(k.Item2)) Send(k.Item1, msg, k.Item2);
                if (Live(k.Item1) && Live(k.Item2)) Send(k.Item2, msg, k.Item1);
            }
        }

        /// <summary>Forgets which pairs touch (between tests, with EngineLoop.Reset).</summary>
        public static void ResetTriggers() { touching.Clear(); }

        static Rigidbody2D Body(Collider2D c)
        {
            Rigidbody2D rb = c.attachedRigidbody;
            return rb != null && rb.simulated ? rb : null;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    var ps = mi.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(typeof(Collider2D)))) { m = mi; break; }
                }
            methods[(type, name)] = m;
            return m;
        }

        // to every script on the collider's object (trigger messages reach disabled scripts too, as in the engine)
        static void Send(Collider2D receiver, string message, Collider2D other)
        {
            if (receiver == null) return;
            // Only scripts on the collider's own object receive the message. When the attached
            // Rigidbody2D sits on a different object, Unity also sends trigger messages to the
            // scripts on that object.
            GameObject go = receiver.gameObject;
            if (go == null || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                MethodInfo m = Find(mb.GetType(), message);
                if (m == null) continue;
                try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { other }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
