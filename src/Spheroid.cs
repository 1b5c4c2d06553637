using UnityEngine;

/// <summary>
/// An axis-aligned ellipsoid given by its center and half-extents (radii along x, y and z).
/// </summary>
public struct Spheroid
{
    public Vector3 center;
    public Vector3 halfExtents;

    public Spheroid(Vector3 center, Vector3 halfExtents)
    {
        this.center = center;
        this.halfExtents = halfExtents;
    }

    /// <summary>
    /// Distance from the point to the surface, measured along the line from the center through the
    /// point: negative inside, 0 on the surface, positive outside. For a sphere it is the exact
    /// distance; between two spheroids of the same center it changes linearly along that line.
    /// </summary>
    public float SignedDistanceToSurface(Vector3 point)
    {
        Vector3 offset = point - center;
        float distance = offset.magnitude;
        // Radius of the surface in that direction is distance / scaled length.
        float scaledLength = new Vector3(offset.x / halfExtents.x, offset.y / halfExtents.y, offset.z / halfExtents.z).magnitude;
        if (scaledLength == 0)
            return -Mathf.Min(halfExtents.x, Mathf.Min(halfExtents.y, halfExtents.z));
        return distance - distance / scaledLength;
    }

    public void DrawWireGizmo()
    {
        Matrix4x4 matrix = Gizmos.matrix;
        Gizmos.matrix = matrix * Matrix4x4.TRS(center, Quaternion.identity, halfExtents);
        Gizmos.DrawWireSphere(Vector3.zero, 1);
        Gizmos.matrix = matrix;
    }
}
