// Stand-in for UnityEngine's Vector2Int and Vector3Int (headless; not Unity's code).
using System;
using System.Globalization;

namespace UnityEngine;

[Serializable]
public struct Vector2Int : IEquatable<Vector2Int>, IFormattable
{
    public int x;
    public int y;

    public Vector2Int(int x, int y) { this.x = x; this.y = y; }

    /// <summary>
    /// Unlike Unity's Vector2Int, this stub has no arithmetic operators, no indexer and no implicit
    /// conversion to Vector2.
    /// </summary>
    public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
    public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);

    public bool Equals(Vector2Int other) => x == other.x && y == other.y;
    public override bool Equals(object other) => other is Vector2Int v && Equals(v);
    public override int GetHashCode() => x ^ (y << 2);

    public override string ToString() => ToString(null, null);
    public string ToString(string format, IFormatProvider formatProvider)
    {
        formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
        return "(" + x.ToString(format, formatProvider) + ", " + y.ToString(format, formatProvider) + ")";
    }
}

[Serializable]
public struct Vector3Int : IEquatable<Vector3Int>, IFormattable
{
    public int x;
    public int y;
    public int z;

    public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

    /// <summary>
    /// Unlike Unity's Vector3Int, this stub has no arithmetic operators and no implicit conversion
    /// to Vector3.
    /// </summary>
    public static bool operator ==(Vector3Int a, Vector3Int b) => a.x == b.x && a.y == b.y && a.z == b.z;
    public static bool operator !=(Vector3Int a, Vector3Int b) => !(a == b);

    public bool Equals(Vector3Int other) => x == other.x && y == other.y && z == other.z;
    public override bool Equals(object other) => other is Vector3Int v && Equals(v);
    public override int GetHashCode() => x ^ (y << 4) ^ (y >> 28) ^ (z << 8) ^ (z >> 24);

    public override string ToString() => ToString(null, null);
    public string ToString(string format, IFormatProvider formatProvider)
    {
        formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
        return "(" + x.ToString(format, formatProvider) + ", " + y.ToString(format, formatProvider) + ", " + z.ToString(format, formatProvider) + ")";
    }
}
