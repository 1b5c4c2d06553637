using UnityEngine;

/// <summary>
/// One of the six axis directions of a transform.
/// </summary>
public enum EnumDirection
{
    x, y, z, negX, negY, negZ
}

public static class EnumDirectionExtensions
{
    /// <summary>
    /// The axis of the transform: in world space when global is true, otherwise as a local vector.
    /// </summary>
    public static Vector3 GetLocalDirection(this EnumDirection direction, Transform transform, bool global)
    {
        return GetLocalDirection(direction, transform.rotation, global);
    }

    /// <summary>
    /// The axis turned by the rotation when global is true, otherwise the unrotated axis.
    /// </summary>
    public static Vector3 GetLocalDirection(this EnumDirection direction, Quaternion rotation, bool global)
    {
        Vector3 axis = direction switch
        {
            EnumDirection.x => Vector3.right,
            EnumDirection.y => Vector3.up,
            EnumDirection.z => Vector3.forward,
            EnumDirection.negX => Vector3.left,
            EnumDirection.negY => Vector3.down,
            _ => Vector3.back,
        };
        return global ? rotation * axis : axis;
    }
}
