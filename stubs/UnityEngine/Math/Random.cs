// Stand-in for UnityEngine's Random (headless; not Unity's code).
using System;

namespace UnityEngine;

// Backed by System.Random seeded with 0, so runs are reproducible.
public static class Random
{
    static System.Random s_Rng = new System.Random(0);

    /// <summary>
    /// Unity's value can return 1.0, but NextDouble never does.
    /// </summary>
    public static float value => (float)s_Rng.NextDouble();

    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

    public static int Range(int minInclusive, int maxExclusive)
    {
        if (minInclusive < maxExclusive) return s_Rng.Next(minInclusive, maxExclusive);
        if (minInclusive == maxExclusive) return minInclusive;
        return maxExclusive + 1 + s_Rng.Next(minInclusive - maxExclusive);
    }

    public static Vector2 insideUnitCircle
    {
        get
        {
            double r = Math.Sqrt(s_Rng.NextDouble()), a = s_Rng.NextDouble() * 2.0 * Math.PI;
            return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
        }
    }
}
