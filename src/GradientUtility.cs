using UnityEngine;

public static class GradientUtility
{
    /// <summary>
    /// A separate gradient with the same mode and keys; null gives null.
    /// </summary>
    public static Gradient Copy(Gradient gradient)
    {
        if (gradient == null) return null;
        Gradient copy = new Gradient { mode = gradient.mode };
        copy.SetKeys(gradient.colorKeys, gradient.alphaKeys);
        return copy;
    }

    /// <summary>
    /// Whether both have the same mode and keys; two nulls match.
    /// </summary>
    public static bool Match(Gradient a, Gradient b)
    {
        return Equals(a, b);
    }
}
