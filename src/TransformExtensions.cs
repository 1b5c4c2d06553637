/*
 * Blends a transform between two others: world position, rotation and local scale all move by the
 * same t, which Unity's Lerp functions clamp to 0..1.
 */
using UnityEngine;

public static class TransformExtensions 
{
    public static void Lerp(this Transform source, Transform a, Transform b, float t)
    {
        source.position = Vector3.Lerp(a.position, b.position, t);
        source.localScale = Vector3.Lerp(a.localScale, b.localScale, t);
        source.rotation = Quaternion.Lerp(a.rotation, b.rotation, t);
    }   
}
