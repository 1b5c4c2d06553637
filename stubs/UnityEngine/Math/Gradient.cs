// Stand-in for UnityEngine's Gradient, GradientColorKey, GradientAlphaKey and GradientMode (headless; not Unity's code).
using System;
using System.Linq;

namespace UnityEngine;

public enum GradientMode
{
    Blend = 0,
    Fixed = 1,
}

[Serializable]
public struct GradientColorKey
{
    public Color color;
    public float time;

    public GradientColorKey(Color col, float time) { color = col; this.time = time; }
}

[Serializable]
public struct GradientAlphaKey
{
    public float alpha;
    public float time;

    public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
}

// A new Gradient is opaque white (keys at 0 and 1). Blend interpolates linearly between keys, Fixed takes the first
// key at or after t; both clamp outside the key range. Equality compares mode and keys by value.
[Serializable]
public class Gradient : IEquatable<Gradient>
{
    GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
    GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

    public GradientMode mode { get; set; }

    public GradientColorKey[] colorKeys
    {
        get => (GradientColorKey[])m_ColorKeys.Clone();
        set => m_ColorKeys = value == null ? new GradientColorKey[0] : value.OrderBy(k => k.time).ToArray();
    }

    public GradientAlphaKey[] alphaKeys
    {
        get => (GradientAlphaKey[])m_AlphaKeys.Clone();
        set => m_AlphaKeys = value == null ? new GradientAlphaKey[0] : value.OrderBy(k => k.time).ToArray();
    }

    public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
    {
        this.colorKeys = colorKeys;
        this.alphaKeys = alphaKeys;
    }

    public Color Evaluate(float time)
    {
        Color c = Sample(m_ColorKeys.Length, i => m_ColorKeys[i].time, i => (Vector4)m_ColorKeys[i].color, time, Color.white);
        c.a = Sample(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, i => new Vector4(m_AlphaKeys[i].alpha, 0f, 0f, 0f), time, Vector4.one).x;
        return c;
    }

    Vector4 Sample(int n, Func<int, float> timeOf, Func<int, Vector4> valueOf, float t, Vector4 fallback)
    {
        if (n == 0) return fallback;
        if (t <= timeOf(0)) return valueOf(0);
        if (t >= timeOf(n - 1)) return valueOf(n - 1);
        int i = 1;
        while (i < n - 1 && timeOf(i) < t) i++;
        if (mode == GradientMode.Fixed) return valueOf(i);
        float t0 = timeOf(i - 1), t1 = timeOf(i);
        float s = t1 > t0 ? (t - t0) / (t1 - t0) : 1f;
        Vector4 a = valueOf(i - 1), b = valueOf(i);
        return a + (b - a) * s;
    }

    public bool Equals(Gradient other)
        => other is not null && (ReferenceEquals(this, other)
            || (mode == other.mode && m_ColorKeys.SequenceEqual(other.m_ColorKeys) && m_AlphaKeys.SequenceEqual(other.m_AlphaKeys)));

    public override bool Equals(object o) => o is Gradient g && Equals(g);

    public override int GetHashCode()
    {
        int h = (int)mode;
        foreach (GradientColorKey k in m_ColorKeys) h = unchecked(h * 31 + ((Vector4)k.color).GetHashCode() ^ k.time.GetHashCode());
        foreach (GradientAlphaKey k in m_AlphaKeys) h = unchecked(h * 31 + k.alpha.GetHashCode() ^ k.time.GetHashCode());
        return h;
    }
}
