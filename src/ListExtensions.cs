/*
 * Adds in-place edits to List<T>: resizing, dropping null or destroyed entries, reading the last
 * item, and finding, removing or adding by value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public static class ListExtensions
{
    public static void Resize<T>(this List<T> list, int size)
    {
        if (list.Count != size)
        {
            // Growing appends default(T) values and shrinking cuts from the end: Count 5 with size
            // 3 gives difference -2, so RemoveRange(3, 2).
            int difference = size - list.Count;
            if (difference > 0)
            {
                list.AddRange(new T[difference]);
            }
            else
            {
                list.RemoveRange(size, -difference);
            }
        }
    }
    public static void CleanList<T>(this List<T> list)
    {
        //faster removal loop from end to beginning
        for (int i = list.Count - 1; i > -1; i--)
        {
            // Walking backward keeps the indices still to visit valid after RemoveAt; Equals(null)
            // also catches Unity objects that were destroyed but are still referenced.
            if (list[i] == null || list[i].Equals(null)) list.RemoveAt(i);
        }
    }
    public static T Last<T>(this List<T> list)
    {
        // Throws on an empty list.
        return list[list.Count - 1];
    }


    public static bool Contains<T>(this List<T> list, T item, out int index)
    {
        if (list.Contains(item))
        {
            index = list.IndexOf(item);
            return true;
        }
        else
        {
            index = 0;
            return false;
        }
    }

    /// <summary>
    /// Removes every occurrence, with one scan of the list per removal.
    /// </summary>
    public static void RemoveEach<T>(this List<T> list, T item)
    {
        while (list.Contains(item)) list.Remove(item);
    }


    public static void Add<T>(this List<T> list, IEnumerable<T> toAdd)
    {
        foreach (var item in toAdd)
        {
            list.Add(item);
        }
    }
}
