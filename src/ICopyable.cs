using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Something that can make an independent copy of itself.
/// </summary>
public interface ICopyable<T>
{
    T Copy { get; }
}

public static class CopyExtensions
{
    /// <summary>
    /// A new list holding a copy of each item; null items stay null and a null list gives null.
    /// </summary>
    public static List<T> Copy<T>(this List<T> list) where T : ICopyable<T>
    {
        return list?.ExtractListFromCollection(item => item == null ? item : item.Copy);
    }

    /// <summary>
    /// A shallow copy: a new array holding the same items.
    /// </summary>
    public static T[] Copy<T>(this T[] array)
    {
        return (T[])array.Clone();
    }

    /// <summary>
    /// The items of the first array followed by those of the second.
    /// </summary>
    public static T[] UnionArray<T>(this T[] array, T[] other)
    {
        return array.Concat(other).ToArray();
    }
}
