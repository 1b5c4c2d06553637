using System;
using System.Collections.Generic;

/// <summary>
/// Two values kept together, serializable by Unity.
/// </summary>
[Serializable]
public class Pair<T0, T1>
{
    public T0 x;
    public T1 y;

    public Pair(T0 x, T1 y)
    {
        this.x = x;
        this.y = y;
    }
}

/// <summary>
/// A pair of two values of the same type.
/// </summary>
[Serializable]
public class Pair<T> : Pair<T, T>
{
    public Pair(T x, T y) : base(x, y) { }
}

/// <summary>
/// Three values kept together, serializable by Unity.
/// </summary>
[Serializable]
public class Triple<T0, T1, T2>
{
    public T0 x;
    public T1 y;
    public T2 z;

    public Triple(T0 x, T1 y, T2 z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}

/// <summary>
/// A triple of three values of the same type.
/// </summary>
[Serializable]
public class Triple<T> : Triple<T, T, T>
{
    public Triple(T x, T y, T z) : base(x, y, z) { }
}

public static class PairListExtensions
{
    /// <summary>
    /// Finds the first pair whose x equals the given value and gives its y; on a miss y is the
    /// default value.
    /// </summary>
    public static bool ContainsX<T0, T1>(this IEnumerable<Pair<T0, T1>> list, T0 x, out T1 y)
    {
        bool found = list.Matches(x, p => p.x, out Pair<T0, T1> pair);
        y = found ? pair.y : default;
        return found;
    }
}
