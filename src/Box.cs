using System;
using UnityEngine;

/// <summary>
/// An axis-aligned box: center is an offset from the position it is used at, size the full size
/// (half of it on each side of the center). Copied by value, so a copy can be moved freely.
/// </summary>
[Serializable]
public struct Box
{
    public Vector3 center;
    public Vector3 size;

    public Box(Vector3 center, Vector3 size)
    {
        this.center = center;
        this.size = size;
    }

    public Box(Box other) : this(other.center, other.size) { }

    Vector3 Min => center - Extents;
    Vector3 Max => center + Extents;
    Vector3 Extents => new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)) / 2;

    /// <summary>
    /// True when the point lies inside the box or on its faces.
    /// </summary>
    public bool Contains(Vector3 point)
    {
        Vector3 min = Min, max = Max;
        return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y && point.z >= min.z && point.z <= max.z;
    }

    /// <summary>
    /// True when the two boxes overlap or touch.
    /// </summary>
    public bool Intersect(Box other)
    {
        Vector3 distance = center - other.center, reach = Extents + other.Extents;
        return Mathf.Abs(distance.x) <= reach.x && Mathf.Abs(distance.y) <= reach.y && Mathf.Abs(distance.z) <= reach.z;
    }

    /// <summary>
    /// The point of the box nearest to the given one (the point itself when inside).
    /// </summary>
    public Vector3 NearestPoint(Vector3 point)
    {
        Vector3 min = Min, max = Max;
        return new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
    }

    /// <summary>
    /// Same as NearestPoint(point) with the box placed at boxPosition.
    /// </summary>
    public Vector3 NearestPoint(Vector3 boxPosition, Vector3 point) => new Box(center + boxPosition, size).NearestPoint(point);

    /// <summary>
    /// Sweeps the box, placed at origin and turned by rotation, along direction over distance
    /// against the colliders of layerMask; hit tells the first contact.
    /// </summary>
    public bool Cast(Vector3 origin, Vector3 direction, float distance, out RaycastHit hit, LayerMask layerMask, Quaternion rotation)
        => Physics.BoxCast(origin + rotation * center, Extents, direction, out hit, rotation, distance, layerMask);

    /// <summary>
    /// True when the box placed at position overlaps a collider of layerMask.
    /// </summary>
    public bool CheckBox(Vector3 position, LayerMask layerMask)
        => Physics.CheckBox(position + center, Extents, Quaternion.identity, layerMask);

    public void DrawGizmo() => DrawGizmo(Vector3.zero);

    /// <summary>
    /// Wire box in the current gizmo color over a faint solid box.
    /// </summary>
    public void DrawGizmo(Vector3 offset)
    {
        DrawWireGizmo(offset);
        Color color = Gizmos.color;
        Gizmos.color = new Color(color.r, color.g, color.b, color.a * 0.25f);
        DrawSolidGizmo(offset);
        Gizmos.color = color;
    }

    public void DrawWireGizmo() => DrawWireGizmo(Vector3.zero);

    public void DrawWireGizmo(Vector3 offset) => Gizmos.DrawWireCube(offset + center, size);

    public void DrawSolidGizmo(Vector3 offset) => Gizmos.DrawCube(offset + center, size);
}

/// <summary>
/// A 2D box: center is an offset from the position it is used at, size the full size.
/// </summary>
[Serializable]
public struct Box2D
{
    public Vector2 center;
    public Vector2 size;

    public Box2D(Vector2 center, Vector2 size)
    {
        this.center = center;
        this.size = size;
    }

    /// <summary>
    /// Every 2D collider overlapping the box placed at position and turned by angle degrees.
    /// </summary>
    public Collider2D[] OverlapBoxAll(Vector2 position, float angle)
        => Physics2D.OverlapBoxAll(position + (Vector2)(Quaternion.Euler(0, 0, angle) * center), size, angle);

    public void DrawWireGizmo(Vector3 position) => Gizmos.DrawWireCube(position + (Vector3)center, size);
}
