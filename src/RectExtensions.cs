/*
 * Packs a Rect into a Vector4 and back, and finds the point of a rect nearest to a given point and
 * the distance to it.
 */
using UnityEngine;
public static class RectExtensions
{
    public static Vector4 ToVector(this Rect rect)
    {
        // Order is x, y, width, height, the same order ToRect reads back.
        return new Vector4(rect.position.x, rect.position.y, rect.size.x, rect.size.y);
    }
    public static Rect ToRect(this Vector4 vector)
    {
        return new Rect(vector.x, vector.y, vector.z, vector.w);
    }

    public static Vector2 NearestPoint(this Rect rect, Vector2 point)
    {
        // Clamping each axis into the rect gives the closest point, and a point inside comes back
        // unchanged. Rect (0,0,2,2) and point (3,1) give (2,1), so Distance is 1.
        point.x = Mathf.Clamp(point.x, rect.xMin, rect.xMax);
        point.y = Mathf.Clamp(point.y, rect.yMin, rect.yMax);
        return point;
    }

    public static float Distance(this Rect rect, Vector2 point)
    {
        var nearestPoint = rect.NearestPoint(point);
        return Vector2.Distance(point, nearestPoint);
    }
}
