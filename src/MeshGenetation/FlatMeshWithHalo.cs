/*
 * Builds an outer halo outline around a FlatShape by pushing each point outward along a per-vertex
 * normal, scaled by extrusion and by separate up, down, left and right factors. OuterShape clones
 * the inner shape and offsets each point using PointNormal. PointNormal averages the normals of
 * the two segments that meet at a point, wrapping around at the ends so the points form a closed
 * loop. UvData names which bounding-box corners of the inner, outer or combined shapes map to UV
 * zero and one. OnDrawGizmosSelected draws both outlines.
 */
using System;
using UnityEngine;

namespace MeshGenetation {
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class FlatMeshWithHalo : MonoBehaviour {
        [Serializable]
        public class UvData {

            [Serializable]
            public struct CornerData {
                public enum SourceShape {
                    All,
                    Inner,
                    Outer,
                }

                public enum Corner {
                    TopLeft,
                    TopRight,
                    BottomLeft,
                    BotomRight,
                }

                public CornerData(SourceShape sourceShape, Corner corner) {
                    this.sourceShape = sourceShape;
                    this.corner = corner;
                }

                public SourceShape sourceShape;
                public Corner corner;

                /// <summary>
                /// Picks a bounding box from the source shape and returns the requested corner of
                /// it. Inner uses the inner bounds by default, Outer uses the outer bounds, and All
                /// uses the union of both boxes through component-wise Min and Max. Example: inner
                /// (0,0)-(2,1) and outer (-1,-1)-(3,2) with All and TopLeft gives (-1,2). A corner
                /// value outside the four cases returns Vector2.zero.
                /// </summary>
                public Vector2 GetCorner(Vector2 innerMin, Vector2 innerMax, Vector2 outerMin, Vector2 outerMax) {
                    var min = innerMin;
                    var max = innerMax;

                    switch(sourceShape) {
                        case SourceShape.All:
                            min = Vector2.Min(innerMin, outerMin);
                            max = Vector2.Max(innerMax, outerMax);
                            break;
                        case SourceShape.Outer:
                            min = outerMin;
                            max = outerMax;
                            break;
                    }

                    switch(corner) {
                        case Corner.TopLeft:
                            return new(min.x, max.y);
                        case Corner.TopRight:
                            return new(max.x, max.y);
                        case Corner.BottomLeft:
                            return new(min.x, min.y);
                        case Corner.BotomRight:
                            return new(max.x, min.y);
                    }

                    return Vector2.zero;
                }
            }

            /// <summary>
            /// By default UV zero maps to the bottom-left and UV one to the top-right of the
            /// combined bounds of both shapes.
            /// </summary>
            public CornerData zero = new(CornerData.SourceShape.All, CornerData.Corner.BottomLeft);
            public CornerData one = new(CornerData.SourceShape.All, CornerData.Corner.TopRight);
        }

        public FlatShape shape;

        public float extrusion = 1;

        public float up = 2;
        public float left = 0.5f;
        public float right = 0.5f;
        public float down = 0.5f;
        public float uvScale = 1;

        public UvData uv1Data;
        public UvData uv2Data;
        public UvData uv3Data;

        public Color innerColor = new Color(1, 1, 1, 1);
        public Color outerColor = new Color(0, 0, 0, 1);

        public FlatShape OuterShape() {
            // Point i of the copy moves by PointNormal(i) times extrusion, so with extrusion 0 the
            // outer points sit on the inner ones.
            var output = shape.Clone();

            for(int i = 0; i < shape.points.Count; i++) {
                output.points[i] += PointNormal(i) * extrusion;
            }

            return output;
        }

        Vector2 SegmentNormal(Vector2 start, Vector2 end) {
            // Rotates the unit segment direction by 90 degrees, so which side the normal faces
            // depends on the winding order of the points; a zero-length segment gives a zero
            // normal.
            return (end - start).normalized.Rotate(90);
        }

        /// <summary>
        /// Neighbor indices wrap, so index 0 uses the last point as its predecessor and the last
        /// point uses index 0 as its successor. Example: with 4 points, index 0 gives indexA 3 and
        /// indexB 1.
        /// </summary>
        Vector2 PointNormal(int index) {
            var indexA = index - 1;
            if(indexA < 0) {
                indexA = shape.points.Count - 1;
            }
            
            var indexB = index + 1;
            if(indexB > shape.points.Count - 1) {
                indexB = 0;
            }

            var pointA = shape.points[indexA];
            var pointO = shape.points[index];
            var pointB = shape.points[indexB];

            var normalA = SegmentNormal(pointA, pointO);
            var normalB = SegmentNormal(pointO, pointB);

            // The normalized sum of the two segment normals bisects the corner. Each axis is then
            // scaled on its own: positive x by right, zero or negative x by left, positive y by
            // up, otherwise by down. Example: (0.6,0.8) with the default factors becomes
            // (0.3,1.6).
            var normal = (normalA + normalB).normalized;

            if(normal.x > 0) {
                normal.x *= right;
            }
            else {
                normal.x *= left;
            }

            if(normal.y > 0) {
                normal.y *= up;
            }
            else {
                normal.y *= down;
            }

            return normal;
        }

        /// <summary>
        /// Draws the inner outline, then an outer outline that is rebuilt by OuterShape on every
        /// gizmo draw.
        /// </summary>
        void OnDrawGizmosSelected() {
            shape.GizmosInstructions(transform);
            var outerShape = OuterShape();
            outerShape.GizmosInstructions(transform);
        }
    }
}
