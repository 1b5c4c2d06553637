/*
 * Adds LINQ-style helpers to sequences: copying into a set or list, bounding Vector3 or Vector2
 * points with an axis-aligned Bounds, finding Unity objects by a loosened name, and searching with
 * Equals or with a projection. The searching methods return at the first match. Name lookups run
 * both names through Simplified from StringExtensions, so lowercasing and space removal decide
 * what counts as the same name. Centroid is built on Bound, and the shorter Contains and Matches
 * overloads wrap the ones with an out parameter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class IEnumerableExtensions
{
    /// <summary>
    /// Items are added one at a time, so duplicates collapse under the element type's default
    /// equality; an empty input gives an empty set.
    /// </summary>
    public static HashSet<T> ToHashSet<T>(this IEnumerable<T> collection)
    {
        HashSet<T> hashSet = new HashSet<T>();
        foreach (T item in collection)
        {
            hashSet.Add(item);
        }
        return hashSet;
    }
    /// <summary>
    /// Copies every item into a new list in enumeration order, even when the source is already a
    /// list.
    /// </summary>
    public static List<T> ToList<T>(this IEnumerable<T> collection)
    {
        List<T> list = new List<T>();
        foreach (T item in collection)
        {
            list.Add(item);
        }
        return list;
    }

    //used to convert IEnumerable<Vector3> or List<Vector3> to Bounds
    //used to calculate the bounds of a line
    public static Bounds Bound(this IEnumerable<Vector3> points)
    {
        // The first point becomes the center of a zero-size box and each later point grows it, so
        // an empty sequence yields a zero-size box at the origin. Example: (1,2,0) then (3,0,0)
        // give center (2,1,0) and size (2,2,0).
        bool first = true;
        Bounds bounds = new Bounds();
        bounds.size = Vector3.zero;
        foreach (Vector3 point in points)
        {
            if (first)
            {
                first = false;
                bounds.center = point;
            }
            else
            {
                bounds.Encapsulate(point);
            }
        }

        return bounds;
    }

    /// <summary>
    /// Each Vector2 is widened to a Vector3 with z = 0, so the box is flat in z.
    /// </summary>
    public static Bounds Bound(this IEnumerable<Vector2> points)
    {
        bool first = true;
        Bounds bounds = new Bounds();
        bounds.size = Vector3.zero;
        foreach (Vector2 point in points)
        {
            if (first)
            {
                first = false;
                bounds.center = point;
            }
            else
            {
                bounds.Encapsulate(point);
            }
        }

        return bounds;
    }
    /// <summary>
    /// Returns the middle of the bounding box, not the mean of the points: (0,0,0), (1,0,0) and
    /// (4,0,0) give (2,0,0), while their mean is about (1.67,0,0).
    /// </summary>
    public static Vector3 Centroid(this IEnumerable<Vector3> points)
    {

        return points.Bound().center;
    }
    /// <summary>
    /// Same box-center rule as the Vector3 overload, with z dropped on return.
    /// </summary>
    public static Vector2 Centroid(this IEnumerable<Vector2> points)
    {

        return points.Bound().center;
    }
    public static List<string> NameList<T>(this IEnumerable<T> collection) where T : UnityEngine.Object
    {
        List<string> names = new List<string>();
        foreach (T item in collection)
        {
            names.Add(item.name);
        }
        return names;
    }
    /// <summary>
    /// Both names pass through Simplified before comparing, so "Main Menu" matches "mainmenu"; the
    /// first match wins, and null comes back when none matches.
    /// </summary>
    public static T GetObjectByName<T>(this IEnumerable<T> list, string name) where T : UnityEngine.Object
    {
        foreach (T item in list)
        {
            if (item.name.Simplified() == name.Simplified()) return item;
        }
        return null;
    }
    public static bool ContainsObjectWithName<T>(this IEnumerable<T> list, string name) where T : UnityEngine.Object
    {
        foreach (T item in list)
        {
            if (item.name.Simplified() == name.Simplified()) return true;
        }
        return false;
    }
    /// <summary>
    /// Same test as GetObjectByName, but the match goes to outValue, which is null when the method
    /// returns false.
    /// </summary>
    public static bool ContainsObjectWithName<T>(this IEnumerable<T> list, string name, out T outValue) where T : UnityEngine.Object
    {
        foreach (T item in list)
        {
            if (item.name.Simplified() == name.Simplified())
            {
                outValue = item;
                return true;
            }
        }
        outValue = null;
        return false;
    }
    /// <summary>
    /// Compares with each element's Equals from the start; index is the first matching position and
    /// stays 0 on a miss, so only the return value tells a miss from a match at 0.
    /// </summary>
    public static bool Contains<T>(this T[] array, T value, out int index)
    {
        index = 0;
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i].Equals(value))
            {
                index = i;
                return true;
            }
        }
        return false;
    }
    public static bool Contains<T>(this T[] array, T value)
    {
        return array.Contains(value, out _);
    }

    /// <summary>
    /// Each item's own Equals is asked, not value's, so the element type's Equals override decides.
    /// </summary>
    public static bool ContainsValue<T>(this IEnumerable<T> collection, T value)
    {
        foreach (T item in collection)
        {
            if (item.Equals(value)) return true;
        }
        return false;
    }

    /// <summary>
    /// Applies func to each non-null item and compares the result with value, a null result
    /// matching only a null value. Null items are skipped without counting, so index is the number
    /// of non-null items before the match; on a miss it is reset to 0.
    /// </summary>
    public static bool Matches<T0, T1>(this IEnumerable<T0> collection, T1 value, System.Func<T0, T1> func, out int index)
    {
        index = 0;
        foreach (var item in collection)
        {
            if (item == null) continue;
            var itemValue = func.Invoke(item);
            if (itemValue == null)
            {
                if (value == null)
                {
                    return true;
                }
            }
            else if (itemValue.Equals(value))
            {
                return true;
            }

            index++;
        }
        index = 0;
        return false;
    }
    public static bool Matches<T0, T1>(this IEnumerable<T0> collection, T1 value, System.Func<T0, T1> func)
    {
        return Matches(collection, value, func, out int _);
    }

    /// <summary>
    /// Same test as the index overload, but hands back the matching item itself, or default(T0)
    /// when none matches.
    /// </summary>
    public static bool Matches<T0, T1>(this IEnumerable<T0> collection, T1 value, System.Func<T0, T1> func, out T0 foundItem)
    {
        foreach (var item in collection)
        {
            if (item == null) continue;
            var itemValue = func.Invoke(item);
            if (itemValue == null)
            {
                if (value == null)
                {
                    foundItem = item;
                    return true;
                }
                else continue;
            }
            else if (itemValue.Equals(value))
            {
                foundItem = item;
                return true;
            }
        }
        foundItem = default(T0);
        return false;
    }
    /// <summary>
    /// Puts separator between the items' ToString results: 1, 2, 3 give "1 | 2 | 3", and an empty
    /// sequence gives an empty string.
    /// </summary>
    public static string ToStringValueChain<T>(this IEnumerable<T> collection, string separator = " | ")
    {
        string result = "";
        bool isFirstItem = true;
        foreach (T item in collection)
        {
            if (isFirstItem)
            {
                isFirstItem = false;
            }
            else result += separator;

            result += item.ToString();
        }
        return result;
    }
    /// <summary>
    /// Maps each source item through function into a new list at once rather than lazily, keeping
    /// source order.
    /// </summary>
    public static List<Ttarget> ExtractListFromCollection<Tsource, Ttarget>(this IEnumerable<Tsource> sourceCollection, System.Func<Tsource, Ttarget> function)
    {
        List<Ttarget> newList = new List<Ttarget>();
        foreach (Tsource sourceItem in sourceCollection)
        {
            newList.Add(function.Invoke(sourceItem));
        }
        return newList;

    }
}
