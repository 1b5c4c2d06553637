// Stand-in for UnityEngine's 3D physics queries (Physics, RaycastHit, Collider, BoxCollider, MeshCollider; headless, not
// Unity's code). No simulation and no trigger/collision messages: only ray casts, box sweeps and box overlaps, done
// exactly by the separating-axis test against each collider's convex pieces (a box, a convex hull, or the triangles of a
// non-convex mesh, which are one-sided for casts like Unity's default). As in Unity, a cast ignores a piece it already
// overlaps where it starts; triggers are hit unless the query says Ignore.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Collide member is absent. UseGlobal counts triggers, as Unity does while
    /// Physics.queriesHitTriggers is left at its default of true.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore }

    /// <summary>
    /// Only point, normal and distance are filled in. Unlike Unity's RaycastHit, the hit carries no
    /// collider, transform, rigidbody or triangle index to say what was struck.
    /// </summary>
    public struct RaycastHit
    {
        internal RaycastHit(Vector3 point, Vector3 normal, float distance)
        {
            this.point = point; this.normal = normal; this.distance = distance;
        }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(Convex.Box(origin, Vector3.zero, Quaternion.identity), direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// Sweeps the box along direction; the hit's distance is how far the box travels before touching.
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation = default,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(Convex.Box(center, halfExtents, orientation), direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapBox(center, halfExtents, orientation, layerMask, queryTriggerInteraction).Length > 0;

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var box = Convex.Box(center, halfExtents, orientation);
            box.Extent(out var lo, out var hi);
            return Collider.Live(layerMask, queryTriggerInteraction).Where(c => c.Shapes(lo, hi).Any(s => Convex.Overlap(box, s))).ToArray();
        }

        static bool Cast(Convex moving, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = default;
            float length = direction.magnitude;
            if (length < 1e-12f || maxDistance < 0f) return false;
            var dir = direction / length;
            moving.Extent(out var lo, out var hi);
            for (int i = 0; i < 3; i++)
            {
                float reach = dir[i] == 0f ? 0f : dir[i] * maxDistance;
                if (reach < 0f) lo[i] += reach; else hi[i] += reach;
            }
            bool found = false;
            foreach (var c in Collider.Live(layerMask, query))
                foreach (var s in c.Shapes(lo, hi))
                    if ((s.front == Vector3.zero || Vector3.Dot(dir, s.front) < 0f)
                        && Convex.Sweep(moving, s, dir, maxDistance, out float t, out var normal) && (!found || t < hitInfo.distance))
                    {
                        found = true;
                        hitInfo = new RaycastHit(Convex.ContactPoint(moving, s, dir * t, normal), normal, t);
                    }
            return found;
        }
    }

    /// A convex piece for the separating-axis test: its corners, face normals and edge directions.
    internal sealed class Convex
    {
        internal Vector3[] verts, faces, edges;
        /// For a one-sided triangle, the side it can be hit from; zero when every side counts.
        internal Vector3 front;

        /// A box from its centre, half extents and rotation (a point when the extents are zero).
        internal static Convex Box(Vector3 center, Vector3 halfExtents, Quaternion rotation)
        {
            if (rotation.x == 0f && rotation.y == 0f && rotation.z == 0f && rotation.w == 0f) rotation = Quaternion.identity;
            return Box(center, rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward, halfExtents);
        }
        /// A parallelepiped from its centre, axis directions and half lengths along them.
        internal static Convex Box(Vector3 c, Vector3 ax, Vector3 ay, Vector3 az, Vector3 half)
        {
            Vector3 x = ax * half.x, y = ay * half.y, z = az * half.z;
            if (half == Vector3.zero) return new Convex { verts = new[] { c }, faces = new Vector3[0], edges = new Vector3[0] };
            var verts = new Vector3[8];
            for (int i = 0; i < 8; i++) verts[i] = c + ((i & 1) == 0 ? -x : x) + ((i & 2) == 0 ? -y : y) + ((i & 4) == 0 ? -z : z);
            return new Convex { verts = verts, edges = new[] { ax, ay, az }, faces = new[] { Vector3.Cross(ay, az), Vector3.Cross(az, ax), Vector3.Cross(ax, ay) } };
        }
        /// A triangle, front side by Unity's winding (clockwise seen from the front); null when it has no area.
        internal static Convex Triangle(Vector3 a, Vector3 b, Vector3 c, bool oneSided)
        {
            var n = Vector3.Cross(b - a, c - a);
            if (n.sqrMagnitude < 1e-14f) return null;
            return new Convex
            {
                verts = new[] { a, b, c }, edges = new[] { b - a, c - b, a - c },
                faces = new[] { n, Vector3.Cross(n, b - a), Vector3.Cross(n, c - b), Vector3.Cross(n, a - c) },
                front = oneSided ? n : Vector3.zero
            };
        }
        /// The convex hull of a closed convex mesh: its corners, triangle normals and triangle edges.
        internal static Convex Hull(Vector3[] v, int[] tris)
        {
            var faces = new List<Vector3>(); var edges = new List<Vector3>();
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], b = v[tris[i + 1]], c = v[tris[i + 2]];
                faces.Add(Vector3.Cross(b - a, c - a));
                edges.Add(b - a); edges.Add(c - b); edges.Add(a - c);
            }
            return new Convex { verts = v, faces = faces.ToArray(), edges = edges.ToArray() };
        }

        internal void Extent(out Vector3 lo, out Vector3 hi)
        {
            lo = hi = verts[0];
            foreach (var p in verts) { lo = Vector3.Min(lo, p); hi = Vector3.Max(hi, p); }
        }

        static IEnumerable<Vector3> Axes(Convex a, Convex b)
        {
            foreach (var f in a.faces) yield return f;
            foreach (var f in b.faces) yield return f;
            foreach (var ea in a.edges) foreach (var eb in b.edges) yield return Vector3.Cross(ea, eb);
        }

        void Project(Vector3 axis, out float min, out float max)
        {
            min = float.PositiveInfinity; max = float.NegativeInfinity;
            foreach (var p in verts) { float d = Vector3.Dot(p, axis); if (d < min) min = d; if (d > max) max = d; }
        }

        internal static bool Overlap(Convex a, Convex b)
        {
            foreach (var axis in Axes(a, b))
            {
                if (axis.sqrMagnitude < 1e-12f) continue;
                var l = axis.normalized;
                a.Project(l, out float a0, out float a1); b.Project(l, out float b0, out float b1);
                if (a1 < b0 - 1e-5f || a0 > b1 + 1e-5f) return false;
            }
            return true;
        }

        /// First contact of a moving along dir (unit) with b within max; false when none or when they overlap at the start.
        internal static bool Sweep(Convex a, Convex b, Vector3 dir, float max, out float distance, out Vector3 normal)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            distance = 0f; normal = Vector3.zero;
            foreach (var axis in Axes(a, b))
            {
                if (axis.sqrMagnitude < 1e-12f) continue;
                var l = axis.normalized;
                a.Project(l, out float a0, out float a1); b.Project(l, out float b0, out float b1);
                float s = Vector3.Dot(dir, l);
                if (Math.Abs(s) < 1e-7f)
                {
                    if (a1 < b0 || a0 > b1) return false;
                    continue;
                }
                float t0 = (b0 - a1) / s, t1 = (b1 - a0) / s;
                if (t0 > t1) (t0, t1) = (t1, t0);
                if (t0 > enter) { enter = t0; normal = s > 0f ? -l : l; }
                if (t1 < exit) exit = t1;
                if (enter > exit || enter > max || exit < 0f) return false;
            }
            if (enter < -1e-5f) return false;
            distance = Math.Max(enter, 0f);
            return true;
        }

        /// Where a (moved by offset) touches b: the centre of the smaller of the two touching features.
        internal static Vector3 ContactPoint(Convex a, Convex b, Vector3 offset, Vector3 normal)
        {
            var fa = Feature(a.verts.Select(v => v + offset), -normal);
            var fb = Feature(b.verts, normal);
            float sa = Spread(fa), sb = Spread(fb);
            return Math.Abs(sa - sb) < 1e-5f ? (Centre(fa) + Centre(fb)) * 0.5f : Centre(sa < sb ? fa : fb);
        }
        static float Spread(List<Vector3> points)
            => (points.Aggregate(Vector3.Max) - points.Aggregate(Vector3.Min)).magnitude;
        static List<Vector3> Feature(IEnumerable<Vector3> points, Vector3 toward)
        {
            var list = points.ToList();
            float best = list.Max(p => Vector3.Dot(p, toward));
            return list.Where(p => Vector3.Dot(p, toward) >= best - 1e-4f).ToList();
        }
        static Vector3 Centre(List<Vector3> points) => points.Aggregate(Vector3.zero, (s, p) => s + p) / points.Count;
    }

    public abstract class Collider : Component
    {
        static readonly List<Collider> all = new List<Collider>();
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        protected Collider() { all.Add(this); }

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        /// The convex pieces (world space) that may touch the box lo..hi.
        internal abstract IEnumerable<Convex> Shapes(Vector3 lo, Vector3 hi);

        internal static bool Touches(Vector3 lo, Vector3 hi, Vector3 plo, Vector3 phi)
            => plo.x <= hi.x && phi.x >= lo.x && plo.y <= hi.y && phi.y >= lo.y && plo.z <= hi.z && phi.z >= lo.z;

        internal static List<Collider> Live(int layerMask, QueryTriggerInteraction query)
        {
            all.RemoveAll(c => c.destroyed);
            return all.Where(c => c.m_Enabled && c.gameObject != null && c.gameObject.activeInHierarchy
                                  && (layerMask & (1 << c.gameObject.layer)) != 0
                                  && !(c.m_IsTrigger && query == QueryTriggerInteraction.Ignore)).ToList();
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override IEnumerable<Convex> Shapes(Vector3 lo, Vector3 hi)
        {
            // The box is built from the transform as it is at query time, so a move shows in the
            // very next query. Unity, with Physics.autoSyncTransforms off by default, sees the
            // move only after the next simulation step or a call to Physics.SyncTransforms.
            var m = transform.localToWorldMatrix;
            var half = new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)) * 0.5f;
            var box = Convex.Box(m.MultiplyPoint3x4(m_Center), m.MultiplyVector(Vector3.right), m.MultiplyVector(Vector3.up),
                m.MultiplyVector(Vector3.forward), half);
            box.Extent(out var plo, out var phi);
            if (Touches(lo, hi, plo, phi)) yield return box;
        }

        /// Nearest point of the (transformed) box; the position itself when it is inside.
        public Vector3 ClosestPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position) - m_Center;
            var h = new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)) * 0.5f;
            var clamped = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
            return clamped.Equals(local) ? position : transform.TransformPoint(clamped + m_Center);
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_SharedMesh;
        [SerializeField] bool m_Convex;

        public Mesh sharedMesh { get => m_SharedMesh; set => m_SharedMesh = value; }
        public bool convex { get => m_Convex; set => m_Convex = value; }

        internal override IEnumerable<Convex> Shapes(Vector3 lo, Vector3 hi)
        {
            if (!m_SharedMesh) yield break;
            var m = transform.localToWorldMatrix;
            var v = m_SharedMesh.VerticesNoCopy.Select(p => m.MultiplyPoint3x4(p)).ToArray();
            var tris = m_SharedMesh.triangles;
            if (v.Length == 0) yield break;
            if (m_Convex)
            {
                // The mesh's own triangles supply the hull's faces and edges as they stand. Unity
                // instead computes a convex hull from the vertices, limited to 255 triangles.
                var hull = Convex.Hull(v, tris);
                hull.Extent(out var plo, out var phi);
                if (Touches(lo, hi, plo, phi)) yield return hull;
                yield break;
            }
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], b = v[tris[i + 1]], c = v[tris[i + 2]];
                if (!Touches(lo, hi, Vector3.Min(a, Vector3.Min(b, c)), Vector3.Max(a, Vector3.Max(b, c)))) continue;
                var t = Convex.Triangle(a, b, c, true);
                if (t != null) yield return t;
            }
        }
    }
}
