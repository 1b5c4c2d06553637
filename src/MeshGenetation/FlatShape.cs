using System;
using System.Collections.Generic;
using UnityEngine;

namespace MeshGenetation {
    /// <summary>
    /// A closed flat polygon, its points in the local space of the object that holds it.
    /// </summary>
    [Serializable]
    public class FlatShape {
        public List<Vector2> points = new();

        /// <summary>
        /// A copy with its own list of points.
        /// </summary>
        public FlatShape Clone() => new() { points = new List<Vector2>(points) };

        public void MultiplyPoints(float factor) {
            for(int i = 0; i < points.Count; i++) {
                points[i] *= factor;
            }
        }

        /// <summary>
        /// Draws the outline, last point joined back to the first, placed by the transform.
        /// </summary>
        public void GizmosInstructions(Transform transform) {
            for(int i = 0; i < points.Count; i++) {
                Gizmos.DrawLine(transform.TransformPoint(points[i]), transform.TransformPoint(points[(i + 1) % points.Count]));
            }
        }
    }
}
