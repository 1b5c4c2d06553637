using UnityEngine;

/// <summary>
/// Shapes drawn with Gizmos lines, in the current Gizmos color.
/// </summary>
public static class CustomGizmos
{
    const int ConeSegments = 16;

    /// <summary>
    /// A truncated cone from a circle of radiusA around a to one of radiusB around b, both facing
    /// the axis a-b, joined by four side lines.
    /// </summary>
    public static void DrawCone(Vector3 a, float radiusA, Vector3 b, float radiusB)
    {
        Vector3 axis = b - a;
        Vector3 side = Vector3.Cross(axis, Mathf.Abs(axis.normalized.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
        for (int i = 0; i < ConeSegments; i++)
        {
            Vector3 from = Quaternion.AngleAxis(360f * i / ConeSegments, axis) * side;
            Vector3 to = Quaternion.AngleAxis(360f * (i + 1) / ConeSegments, axis) * side;
            Gizmos.DrawLine(a + from * radiusA, a + to * radiusA);
            Gizmos.DrawLine(b + from * radiusB, b + to * radiusB);
            if (i % (ConeSegments / 4) == 0) Gizmos.DrawLine(a + from * radiusA, b + from * radiusB);
        }
    }

    /// <summary>
    /// The closed outline through the points, the last joined back to the first.
    /// </summary>
    public static void DrawWireShape(Vector3[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            Gizmos.DrawLine(points[i], points[(i + 1) % points.Length]);
        }
    }
}

public static class GizmoUtility
{
    /// <summary>
    /// A size that keeps a gizmo at about the same apparent size on screen: the distance from the
    /// main camera to the position, or 1 without a camera.
    /// </summary>
    public static float GetGizmoSize(Vector3 position)
    {
        Camera camera = Camera.main;
        return camera ? Vector3.Distance(camera.transform.position, position) : 1;
    }
}
