using UnityEngine;

public static class ExtraMath
{
    /// <summary>
    /// Moves current toward target at baseSpeed plus distanceFactor times the remaining distance,
    /// per second (or per call without useDeltaTime), so far values move fast and near ones ease
    /// in. Lands exactly on target once it is within one step.
    /// </summary>
    public static float DistanceBasedMoveToward(float current, float target, float baseSpeed, float distanceFactor, bool useDeltaTime = true)
    {
        float step = baseSpeed + Mathf.Abs(target - current) * distanceFactor;
        return Mathf.MoveTowards(current, target, useDeltaTime ? step * Time.deltaTime : step);
    }

    /// <summary>
    /// Like Mathf.InverseLerp but not clamped to 0..1; 0 when a equals b.
    /// </summary>
    public static float InverseLerpUnclamped(float a, float b, float value)
    {
        return a != b ? (value - a) / (b - a) : 0;
    }

    /// <summary>
    /// Where value projects on the line from a (0) to b (1), not clamped; 0 when a equals b.
    /// </summary>
    public static float Vector3InverseLerp(Vector3 a, Vector3 b, Vector3 value)
    {
        Vector3 ab = b - a;
        float length = Vector3.Dot(ab, ab);
        return length > 0 ? Vector3.Dot(value - a, ab) / length : 0;
    }
}

public static class VectorMathExtensions
{
    /// <summary>
    /// The direction flattened onto the horizontal plane (y dropped) and normalized.
    /// </summary>
    public static Vector3 HorizontalDirection(this Vector3 direction)
    {
        return new Vector3(direction.x, 0, direction.z).normalized;
    }

    /// <summary>
    /// Rotated counter-clockwise by the angle in degrees.
    /// </summary>
    public static Vector2 Rotate(this Vector2 vector, float degrees)
    {
        float cos = Mathf.Cos(degrees * Mathf.Deg2Rad), sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
        return new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
    }
}
