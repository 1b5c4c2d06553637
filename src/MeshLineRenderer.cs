/*
 * Builds a flat ribbon mesh along points in the XY plane and puts it on meshFilter, in edit mode
 * too. LateUpdate compares every setting with the copies saved by UpdatePreviousValues and
 * rebuilds only on a change or a repaint request. LineMesh sets a row of 2 + edgeLoops vertices
 * across each point, spaced by Directions, and joins neighbouring rows with quads.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class MeshLineRenderer : MonoBehaviour
{
    public MeshFilter meshFilter;

    public enum UvType { repeat, stretch, matchWidth }
    public enum UvDistanceSpace { threeD, twoD }

    public float width = 1;
    public AnimationCurve widthCurve = AnimationCurve.Constant(0, 1, 1);
    public int edgeLoops;
    public float repetion = 1;
    public UvType uvType;
    public UvDistanceSpace uvDistanceSpace;
    public Vector3[] points;
    public Gradient gradient;

    /// <summary>
    /// Snapshots of the settings at the last rebuild; the curve, points and gradient are copies, so
    /// edits made in place still show up as changes.
    /// </summary>
    MeshFilter previousMeshFilter;
    float previousWidth;
    AnimationCurve previousWidthCurve;
    int previousEdgeLoops;
    float previousRepetition;
    UvType previousUvType;
    UvDistanceSpace previousUvDistanceSpace;
    Vector3[] previousPoints;
    Gradient previousGradient = new Gradient();
    bool requestRepaint;
    void UpdatePreviousValues()
    {
        previousMeshFilter = meshFilter;
        previousWidth = width;
        previousWidthCurve = new AnimationCurve(widthCurve.keys);
        previousEdgeLoops = edgeLoops;
        previousRepetition = repetion;
        previousUvType = uvType;
        previousUvDistanceSpace = uvDistanceSpace;
        // A copy, so editing points in place is detected as a change too.
        previousPoints = points.ToArray();
        previousGradient = GradientUtility.Copy(gradient);
    }

    bool ValuesChanged
    {
        get
        {
            // The request is used up by this one check. OnEnable sets it, so the first check
            // returns before the null snapshots are compared.
            if (requestRepaint)
            {
                requestRepaint = false;
                return true;
            }
            if (previousMeshFilter != meshFilter
            || previousWidth != width || !previousWidthCurve.Equals(widthCurve) || previousEdgeLoops != edgeLoops
            || previousRepetition != repetion || previousUvType != uvType || previousUvDistanceSpace != uvDistanceSpace
            || !previousPoints.SequenceEqual(points)
            || !GradientUtility.Match(previousGradient, gradient))
            {
                return true;
            }
            return false;
        }
    }

    public Mesh LineMesh()
    {
        if (points.Length > 1)
        {
            Vector3[] directions = Directions();
            // The two border vertices plus edgeLoops inner ones: points 3 and edgeLoops 1 give 3
            // per row, 9 vertices.
            int pointEdgeLoops = 2 + edgeLoops;
            int vertexCount = points.Length * pointEdgeLoops;
            Vector3[] vertices = new Vector3[vertexCount];
            Vector2[] uvs = new Vector2[vertexCount];
            Color[] vertexColors = new Color[vertexCount];
            float distance = 0;
            for (int i = 0; i < points.Length; i++)
            {
                int index = i * pointEdgeLoops;
                // Goes 0 to 1 from the first point to the last; it drives the width curve and the
                // gradient.
                float lineProgress = (float)i / (points.Length - 1);
                float currentWidth = widthCurve.Evaluate(lineProgress) * width;

                // from and to lie half the width to each side along the point's direction.
                Vector3 from = points[i] + directions[i] * currentWidth / 2;
                Vector3 to = points[i] - directions[i] * currentWidth / 2;
                if (i > 0)
                {
                    switch (uvDistanceSpace)
                    {
                        case UvDistanceSpace.threeD:
                            distance += Vector3.Distance(points[i - 1], points[i]);
                            break;
                        case UvDistanceSpace.twoD:
                            // Vector2 conversion drops z, so only XY travel counts.
                            distance += Vector2.Distance(points[i - 1], points[i]);
                            break;
                    }
                }
                Color vertexColor = gradient.Evaluate(lineProgress);
                for (int j = 0; j < pointEdgeLoops; j++)
                {
                    // 0 on one border, 1 on the other, and v takes the same value.
                    float ratio = (float)j / (pointEdgeLoops - 1);
                    vertices[index + j] = Vector3.Lerp(from, to, ratio);
                    // u is the travelled distance times repetion; each uvType rescales it.
                    Vector2 uv = new Vector2(distance * repetion, ratio);
                    switch (uvType)
                    {
                        case UvType.stretch:
                            // Divided by the whole length below, once it is known.
                            break;
                        case UvType.matchWidth:
                            // One repeat per width of travel: width 2, distance 4 and repetion 1
                            // give u 2.
                            uv.x /= width;
                            break;
                    }
                    uvs[index + j] = uv;
                    vertexColors[index + j] = vertexColor;
                }
            }
            if (uvType == UvType.stretch)
            {
                for (int i = 0; i < uvs.Length; i++)
                {
                    // After this u runs from 0 to repetion over the whole line.
                    uvs[i].x /= distance;
                }
            }
            int[] triangles = new int[(vertexCount - 1) * 2 * (1 + edgeLoops) * 3];
            int trianglesIndex = 0;
            for (int i = 0; i < points.Length - 1; i++)
            {
                int index = i * pointEdgeLoops;
                for (int j = 0; j < pointEdgeLoops - 1; j++)
                {
                    int localIndex = index + j;
                    // Vertex k and its neighbour k + pointEdgeLoops in the next row form two
                    // triangles: (k, k+n, k+1) and (k+1, k+n, k+n+1).
                    triangles[trianglesIndex] = localIndex;
                    trianglesIndex++;
                    triangles[trianglesIndex] = localIndex + pointEdgeLoops;
                    trianglesIndex++;
                    triangles[trianglesIndex] = localIndex + 1;
                    trianglesIndex++;
                    triangles[trianglesIndex] = localIndex + 1;
                    trianglesIndex++;
                    triangles[trianglesIndex] = localIndex + pointEdgeLoops;
                    trianglesIndex++;
                    triangles[trianglesIndex] = localIndex + pointEdgeLoops + 1;
                    trianglesIndex++;
                }
            }
            Mesh mesh = new Mesh
            {
                vertices = vertices,
                uv = uvs,
                triangles = triangles
            };
            // Normals come from the triangles, so the vertices and triangles are assigned first.
            mesh.RecalculateNormals();
            mesh.colors = vertexColors;
            return mesh;
        }

        // Fewer than two points give no mesh.
        return null;
    }


    /// <summary>
    /// Flattens to XY, uses up for coincident points and turns it 90° about forward: A (0,0) to B
    /// (1,0) gives (0,1,0).
    /// </summary>
    public Vector3 PerpendicularDirection(Vector3 pointA, Vector3 pointB)
    {
        var pointsDirection = pointB - pointA;
        pointsDirection.z = 0;
        if (pointsDirection == Vector3.zero)
        {
            pointsDirection = Vector3.up;
        }
        pointsDirection.Normalize();
        return Quaternion.AngleAxis(90, Vector3.forward) * pointsDirection;
    }
    public Vector3[] Directions()
    {
        Vector3[] directions = new Vector3[points.Length];
        for (int i = 0; i < directions.Length; i++)
        {
            if (i == 0)
            {
                // End points use their one segment; this needs at least two points, which LineMesh
                // checks.
                directions[i] = PerpendicularDirection(points[0], points[1]);
            }
            else if (i == directions.Length - 1)
            {
                directions[i] = PerpendicularDirection(points[i - 1], points[i]);
            }
            else
            {
                var directionA = PerpendicularDirection(points[i - 1], points[i]);
                var directionB = PerpendicularDirection(points[i], points[i + 1]);
                // The average is not normalized again: at a right-angle corner (0,1) and (-1,0)
                // average to length ≈ 0.71, so the ribbon is that much narrower there.
                directions[i] = (directionA + directionB) / 2;
            }
        }
        return directions;
    }

    private void OnEnable()
    {
        if (meshFilter != null)
        {
            meshFilter.mesh = null;
        }
        // Forces a rebuild on the next LateUpdate even if nothing changed.
        requestRepaint = true;
    }
    void LateUpdate()
    {
        if (ValuesChanged)
        {
            UpdateMesh();
        }
    }

    void UpdateMesh()
    {
        // Snapshots are taken even without a mesh filter, so the next check sees no change until a
        // setting moves.
        UpdatePreviousValues();
        if (meshFilter != null)
        {
            // The mesh built before is destroyed as the new one replaces it.
            DestroyImmediate(meshFilter.sharedMesh);
            meshFilter.mesh = LineMesh();
        }
    }
}
