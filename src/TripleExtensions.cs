/*
 * Converts between the Triple types and Unity's 3D vectors, keeping x, y, z order.
 */
using UnityEngine;

public static class TripleExtensions 
{
    public static Vector3 ToVector(this Triple<float> triple)
    {
        return new Vector3(triple.x, triple.y, triple.z);
    }
    public static Vector3Int ToVector(this Triple<int> triple)
    {
        return new Vector3Int(triple.x, triple.y, triple.z);
    }
    public static Vector3 ToVector(this Triple<float, float, float> triple)
    {
        return new Vector3(triple.x, triple.y, triple.z);
    }
    public static Vector3Int ToVector(this Triple<int, int, int> triple)
    {
        return new Vector3Int(triple.x, triple.y, triple.z);
    }
    /// <summary>
    /// These two overloads go from Unity vectors to single-type Triples, the reverse direction of
    /// the four above.
    /// </summary>
    public static Triple<float> ToVector(this Vector3 vector)
    {
        return new Triple<float>(vector.x, vector.y, vector.z);
    }
    public static Triple<int> ToVector(this Vector3Int vector)
    {
        return new Triple<int>(vector.x, vector.y, vector.z);
    }
}
