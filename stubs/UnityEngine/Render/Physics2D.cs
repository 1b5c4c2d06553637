// Stand-in for UnityEngine's 2D physics queries (Physics2D, Collider2D, BoxCollider2D; headless, not Unity's code), in
// the XY plane, plus the legacy OnMouseUp message: when mouse button 0 is released, the nearest enabled 2D collider
// under the mouse along Camera.main's ray gets "OnMouseUp" on its GameObject. No physics messages are sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// Every enabled 2D collider overlapping the box of that centre, size and rotation (degrees).
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            var q = Quaternion.AngleAxis(angle, Vector3.forward);
            Vector2 x = q * new Vector3(size.x * 0.5f, 0f, 0f), y = q * new Vector3(0f, size.y * 0.5f, 0f);
            var box = new[] { point - x - y, point + x - y, point + x + y, point - x + y };
            return Collider2D.Live(layerMask).Where(c => Collider2D.Overlap(box, c.Corners())).ToArray();
        }
    }

    public abstract class Collider2D : Behaviour
    {
        static readonly List<Collider2D> all = new List<Collider2D>();
        [SerializeField] Vector2 m_Offset;

        static Collider2D()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Input).TypeHandle);
            EngineHost.BeforeUpdate += SendMouseUp;
        }
        protected Collider2D() { all.Add(this); }

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        /// The collider's outline in world XY, a convex polygon.
        internal abstract Vector2[] Corners();

        public bool OverlapPoint(Vector2 point)
        {
            var c = Corners();
            float sign = 0f;
            for (int i = 0; i < c.Length; i++)
            {
                var e = c[(i + 1) % c.Length] - c[i];
                float cross = e.x * (point.y - c[i].y) - e.y * (point.x - c[i].x);
                if (Math.Abs(cross) < 1e-7f) continue;
                if (sign != 0f && Math.Sign(cross) != Math.Sign(sign)) return false;
                sign = cross;
            }
            return true;
        }

        /// The collider's point nearest to position: position itself when inside.
        public Vector2 ClosestPoint(Vector2 position)
        {
            if (OverlapPoint(position)) return position;
            var c = Corners();
            Vector2 best = c[0];
            for (int i = 0; i < c.Length; i++)
            {
                Vector2 a = c[i], e = c[(i + 1) % c.Length] - a;
                float t = e.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(position - a, e) / e.sqrMagnitude) : 0f;
                var p = a + e * t;
                if ((p - position).sqrMagnitude < (best - position).sqrMagnitude) best = p;
            }
            return best;
        }

        internal static List<Collider2D> Live(int layerMask)
        {
            all.RemoveAll(c => c.destroyed);
            return all.Where(c => c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
        }

        /// Separating-axis test of two convex polygons.
        internal static bool Overlap(Vector2[] a, Vector2[] b)
        {
            foreach (var poly in new[] { a, b })
                for (int i = 0; i < poly.Length; i++)
                {
                    var e = poly[(i + 1) % poly.Length] - poly[i];
                    var axis = new Vector2(-e.y, e.x);
                    float a0 = a.Min(p => Vector2.Dot(p, axis)), a1 = a.Max(p => Vector2.Dot(p, axis));
                    float b0 = b.Min(p => Vector2.Dot(p, axis)), b1 = b.Max(p => Vector2.Dot(p, axis));
                    if (a1 < b0 || b1 < a0) return false;
                }
            return true;
        }

        static void SendMouseUp()
        {
            if (!Input.GetMouseButtonUp(0)) return;
            var cam = Camera.main;
            if (cam == null) return;
            var ray = cam.ScreenPointToRay(Input.mousePosition);
            if (Math.Abs(ray.direction.z) < 1e-7f) return;
            Collider2D top = null;
            float nearest = float.PositiveInfinity;
            foreach (var c in Live(cam.cullingMask & DefaultLayers))
            {
                float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
                if (t >= 0f && t < nearest && c.OverlapPoint(ray.GetPoint(t))) { nearest = t; top = c; }
            }
            // OnMouseUp goes to whatever collider is under the mouse when the button is released,
            // even if the press began elsewhere or over nothing; Unity instead sends it to the
            // collider the button was pressed on, even after the mouse has moved off it, and sends
            // nothing when the press hit no collider.
            if (top != null) top.gameObject.SendMessage("OnMouseUp");
        }
        const int DefaultLayers = Physics2D.DefaultRaycastLayers;
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        internal override Vector2[] Corners()
        {
            Vector2 h = m_Size * 0.5f, o = offset;
            return new[] { o - h, o + new Vector2(h.x, -h.y), o + h, o + new Vector2(-h.x, h.y) }
                .Select(p => (Vector2)transform.TransformPoint(p)).ToArray();
        }
    }
}
