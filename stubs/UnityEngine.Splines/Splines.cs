// Stand-in for the Splines package's SplineContainer, Spline and BezierKnot (headless; not Unity's code). Each pair of
// neighbouring knots bounds a cubic Bezier curve (P0 = knot position, P1 = P0 + rotated TangentOut, P2 = next position
// + its rotated TangentIn, P3 = next position); a spline's t runs 0..1 over its length, as in the package.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    [Serializable]
    public struct BezierKnot : IEquatable<BezierKnot>
    {
        public float3 Position, TangentIn, TangentOut;
        public quaternion Rotation;

        public BezierKnot(float3 position, float3 tangentIn, float3 tangentOut, quaternion rotation)
        {
            Position = position; TangentIn = tangentIn; TangentOut = tangentOut; Rotation = rotation;
        }

        public bool Equals(BezierKnot other)
            => Position.Equals(other.Position) && TangentIn.Equals(other.TangentIn) && TangentOut.Equals(other.TangentOut) && Rotation.Equals(other.Rotation);
        public override bool Equals(object obj) => obj is BezierKnot k && Equals(k);
        public override int GetHashCode() => HashCode.Combine(Position, TangentIn, TangentOut, Rotation);
    }

    [Serializable]
    public class Spline
    {
        const int Resolution = 30;
        [SerializeField] List<BezierKnot> m_Knots = new List<BezierKnot>();
        [SerializeField] bool m_Closed;

        public Spline() { }
        public Spline(Spline spline) { m_Knots.AddRange(spline.m_Knots); m_Closed = spline.m_Closed; }

        public IEnumerable<BezierKnot> Knots => m_Knots;
        public BezierKnot this[int index] { get => m_Knots[index]; set => m_Knots[index] = value; }
        public void Add(BezierKnot item) => m_Knots.Add(item);

        int CurveCount => m_Knots.Count < 2 ? 0 : m_Closed ? m_Knots.Count : m_Knots.Count - 1;

        /// The four control points of a curve, through the matrix.
        Vector3[] Curve(int index, Matrix4x4 m)
        {
            BezierKnot a = m_Knots[index], b = m_Knots[(index + 1) % m_Knots.Count];
            Vector3 p0 = a.Position, p3 = b.Position;
            var points = new[] { p0, p0 + (Quaternion)a.Rotation * a.TangentOut, p3 + (Quaternion)b.Rotation * b.TangentIn, p3 };
            return points.Select(p => m.MultiplyPoint3x4(p)).ToArray();
        }

        static Vector3 Point(Vector3[] c, float u)
        {
            float v = 1f - u;
            return c[0] * (v * v * v) + c[1] * (3f * v * v * u) + c[2] * (3f * v * u * u) + c[3] * (u * u * u);
        }
        static Vector3 Derivative(Vector3[] c, float u)
        {
            float v = 1f - u;
            return (c[1] - c[0]) * (3f * v * v) + (c[2] - c[1]) * (6f * v * u) + (c[3] - c[2]) * (3f * u * u);
        }
        /// Arc length from the curve's start at each of Resolution + 1 even steps of its parameter.
        static float[] Lengths(Vector3[] c)
        {
            var lengths = new float[Resolution + 1];
            var previous = c[0];
            for (int i = 1; i <= Resolution; i++)
            {
                var p = Point(c, (float)i / Resolution);
                lengths[i] = lengths[i - 1] + Vector3.Distance(previous, p);
                previous = p;
            }
            return lengths;
        }

        internal float Length(Matrix4x4 m) => Enumerable.Range(0, CurveCount).Sum(i => Lengths(Curve(i, m))[Resolution]);

        /// Position (or first derivative) at t in 0..1 of the length, the curves taken through the matrix.
        internal Vector3 Evaluate(float t, Matrix4x4 m, bool tangent)
        {
            if (m_Knots.Count == 0) return tangent ? Vector3.zero : m.MultiplyPoint3x4(Vector3.zero);
            if (CurveCount == 0) return tangent ? Vector3.zero : m.MultiplyPoint3x4(m_Knots[0].Position);
            Locate(Mathf.Clamp01(t), out int curve, out float u);
            var c = Curve(curve, m);
            return tangent ? Derivative(c, u) : Point(c, u);
        }

        /// The curve and its parameter at a fraction of the spline's (local) length, inverting each curve's length table.
        void Locate(float t, out int curve, out float u)
        {
            var tables = Enumerable.Range(0, CurveCount).Select(i => Lengths(Curve(i, Matrix4x4.identity))).ToArray();
            float total = tables.Sum(l => l[Resolution]);
            if (total <= 0f)
            {
                curve = Math.Min((int)(t * tables.Length), tables.Length - 1);
                u = t * tables.Length - curve;
                return;
            }
            float d = t * total;
            for (curve = 0; curve < tables.Length - 1 && d > tables[curve][Resolution]; curve++) d -= tables[curve][Resolution];
            var l = tables[curve];
            d = Math.Min(d, l[Resolution]);
            int j = 0;
            while (j < Resolution - 1 && l[j + 1] < d) j++;
            float step = l[j + 1] - l[j];
            u = (j + (step > 0f ? (d - l[j]) / step : 0f)) / Resolution;
        }
    }

    public class SplineContainer : MonoBehaviour
    {
        [SerializeField] Spline m_Spline = new Spline();

        public Spline Spline { get => m_Spline; set => m_Spline = value; }

        /// World-space position at t (0..1 of the spline's length).
        public float3 EvaluatePosition(float t) => m_Spline.Evaluate(t, transform.localToWorldMatrix, false);
        /// World-space first derivative of the curve at t (not normalised).
        public float3 EvaluateTangent(float t) => m_Spline.Evaluate(t, transform.localToWorldMatrix, true);
        /// World-space length of the spline.
        public float CalculateLength() => m_Spline.Length(transform.localToWorldMatrix);
    }
}
