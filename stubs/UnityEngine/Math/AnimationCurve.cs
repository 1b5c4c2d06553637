// Stand-in for UnityEngine's AnimationCurve and Keyframe (headless; not Unity's code).
using System;
using System.Linq;

namespace UnityEngine;

[Serializable]
public struct Keyframe : IEquatable<Keyframe>
{
    float m_Time;
    float m_Value;
    float m_InTangent;
    float m_OutTangent;

    public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }

    public float time { get => m_Time; set => m_Time = value; }
    public float value { get => m_Value; set => m_Value = value; }
    public float inTangent { get => m_InTangent; set => m_InTangent = value; }
    public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }

    public bool Equals(Keyframe other) => m_Time.Equals(other.m_Time) && m_Value.Equals(other.m_Value) && m_InTangent.Equals(other.m_InTangent) && m_OutTangent.Equals(other.m_OutTangent);
    public override bool Equals(object other) => other is Keyframe k && Equals(k);
    public override int GetHashCode() => m_Time.GetHashCode() ^ (m_Value.GetHashCode() << 2) ^ (m_InTangent.GetHashCode() >> 2) ^ (m_OutTangent.GetHashCode() >> 1);
}

// Keys are kept sorted by time; evaluation is cubic Hermite with the keys' tangents, clamped outside the key range.
// Equality compares the keys by value.
[Serializable]
public class AnimationCurve : IEquatable<AnimationCurve>
{
    Keyframe[] m_Keys;

    public AnimationCurve() { m_Keys = new Keyframe[0]; }
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

    public Keyframe[] keys
    {
        get => (Keyframe[])m_Keys.Clone();
        set => m_Keys = value == null ? new Keyframe[0] : value.OrderBy(k => k.time).ToArray();
    }

    public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        => new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));

    public float Evaluate(float time)
    {
        int n = m_Keys.Length;
        if (n == 0) return 0f;
        // Outside the key range the end values hold, as in Unity's default wrap mode. This stub
        // has no preWrapMode or postWrapMode to loop or ping-pong.
        if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
        if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
        int i = 0;
        while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
        Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
        float dt = k1.time - k0.time;
        if (dt <= 0f) return k1.value;
        if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
        float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
        return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
            + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
    }

    public bool Equals(AnimationCurve other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        if (m_Keys.Length != other.m_Keys.Length) return false;
        for (int i = 0; i < m_Keys.Length; i++) if (!m_Keys[i].Equals(other.m_Keys[i])) return false;
        return true;
    }

    public override bool Equals(object o) => o is AnimationCurve c && Equals(c);

    public override int GetHashCode()
    {
        int h = 17;
        foreach (Keyframe k in m_Keys) h = unchecked(h * 31 + k.GetHashCode());
        return h;
    }
}
