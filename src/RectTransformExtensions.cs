/*
 * Works with a RectTransform through its four world-space corners: WorldSpaceRect returns the
 * axis-aligned x/y box around them, and NearestPoint finds the closest point of the rect's area on
 * its own plane to a world point.
 */
using UnityEngine;
public static class RectTransformExtensions
{
    public static Rect WorldSpaceRect(this RectTransform rectTransform)
    {
        Vector3[] worldCorners = new Vector3[4];
        rectTransform.GetWorldCorners(worldCorners);
        // z is dropped when corners become Vector2, and a rotated rect yields the larger box that
        // holds all four corners.
        Vector2 min = worldCorners[0];
        Vector2 max = worldCorners[0];
        for (int c = 1; c < worldCorners.Length; c++)
        {
            min = Vector2.Min(min, worldCorners[c]);
            max = Vector2.Max(max, worldCorners[c]);
        }
        Vector2 size = max - min;
        size.x = Mathf.Abs(size.x);
        size.y = Mathf.Abs(size.y);

        return new Rect(min, size);
    }
    public static Vector3 NearestPoint(this RectTransform rectTransform, Vector3 point)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners[1] -
        // corners[0] is the rect's up edge; the rotation turns that edge onto world up.
        Quaternion vectorOrientation = Quaternion.FromToRotation((corners[1] - corners[0]).normalized, Vector3.up);
        point = point - corners[0];
        point = vectorOrientation * point;
        // In this frame corner 0 is the origin, width runs along x and height along y, and z = 0
        // puts the point on the rect's plane. Unrotated, with corner 0 at the origin and size 4 by
        // 2, (5,1,3) becomes (4,1,0).
        point.x = Mathf.Clamp(point.x, 0, Vector3.Distance(corners[0], corners[3]));
        point.y = Mathf.Clamp(point.y, 0, Vector3.Distance(corners[0], corners[1]));
        point.z = 0;
        point = Quaternion.Inverse(vectorOrientation) * point;
        point += corners[0];
        return point;
    }
}
