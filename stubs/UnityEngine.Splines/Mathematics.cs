// Stand-in for Unity.Mathematics' float3 and quaternion as the Splines package hands them out (not Unity's code).
using System;
using UnityEngine;

#pragma warning disable CS8981 // the package's own lower-case type names
namespace Unity.Mathematics
{
    [Serializable]
    public struct float3 : IEquatable<float3>
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);
        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);

        public bool Equals(float3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object other) => other is float3 f && Equals(f);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    [Serializable]
    public struct quaternion : IEquatable<quaternion>
    {
        float x, y, z, w;
        public static quaternion identity => Quaternion.identity;

        /// <summary>
        /// An all-zero quaternion, which is what a default one holds, becomes Quaternion.identity
        /// in this stub; Unity.Mathematics copies the four components as they are.
        /// </summary>
        public static implicit operator Quaternion(quaternion q)
            => q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f ? Quaternion.identity : new Quaternion(q.x, q.y, q.z, q.w);
        public static implicit operator quaternion(Quaternion q) => new quaternion { x = q.x, y = q.y, z = q.z, w = q.w };

        public bool Equals(quaternion other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override bool Equals(object other) => other is quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
    }
}
