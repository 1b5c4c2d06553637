/*
 * Converts between the Pair types and Unity's 2D vectors, keeping x then y, and lets a List of
 * two-type pairs take list.Add(x, y), also in collection initializers.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PairExtensions
{
    public static Vector2 ToVector(this Pair<float> pair)
    {
        return new Vector2(pair.x, pair.y);
    }
    public static Vector2Int ToVector(this Pair<int> pair)
    {
        return new Vector2Int(pair.x, pair.y);
    }
    public static Vector2 ToVector(this Pair<float, float> pair)
    {
        return new Vector2(pair.x, pair.y);
    }
    public static Vector2Int ToVector(this Pair<int, int> pair)
    {
        return new Vector2Int(pair.x, pair.y);
    }
    /// <summary>
    /// Only the single-type Pair forms are produced from vectors.
    /// </summary>
    public static Pair<float> ToPair(this Vector2 vector)
    {
        return new Pair<float>(vector.x, vector.y);
    }
    public static Pair<int> ToPair(this Vector2Int vector)
    {
        return new Pair<int>(vector.x, vector.y);
    }
    public static void Add<T0, T1>(this List<Pair<T0, T1>> pairList, T0 x, T1 y)
    {
        pairList.Add(new Pair<T0, T1>(x, y));
    }
}
