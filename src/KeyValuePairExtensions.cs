/*
 * Gives any sequence of key-value pairs, such as a List of them, dictionary-style lookups by key
 * or by value through a linear scan with Equals. Each search returns at the first match; the out
 * variants hand back the paired item or its position, and the two-argument forms wrap them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public static class KeyValuePairExtensions
{
    public static bool ContainsKey<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> collection, TKey key, out TValue value)
    {
        foreach (var item in collection)
        {
            if (item.Key.Equals(key))
            {
                value = item.Value;
                return true;
            }
        }
        value = default;
        return false;
    }
    public static bool ContainsKey<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> collection, TKey key)
    {
        return collection.ContainsKey(key, out TValue _);
    }
    /// <summary>
    /// index counts every pair before the match; on a miss it is reset to 0, so only the return
    /// value separates a miss from a match at position 0.
    /// </summary>
    public static bool ContainsKey<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> collection, TKey key, out int index)
    {
        index = 0;
        foreach (var item in collection)
        {
            if (item.Key.Equals(key))
            {
                return true;
            }
            index++;
        }
        index = 0;
        return false;
    }
    /// <summary>
    /// Returns the key of the first pair whose value is equal; key is default on a miss.
    /// </summary>
    public static bool ContainsValue<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> collection, TValue value, out TKey key)
    {
        foreach (var item in collection)
        {
            if (item.Value.Equals(value))
            {
                key = item.Key;
                return true;
            }
        }
        key = default;
        return false;
    }
    public static bool ContainsValue<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> collection, TValue value)
    {
        return collection.ContainsValue(value, out TKey _);
    }
    public static bool ContainsValue<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> collection, TValue value, out int index)
    {
        index = 0;
        foreach (var item in collection)
        {
            if (item.Value.Equals(value))
            {
                return true;
            }
            index++;
        }
        index = 0;
        return false;
    }
    /// <summary>
    /// Lets a List of pairs take list.Add(key, value), and also two-element entries such as { key,
    /// value } in a collection initializer.
    /// </summary>
    public static void Add<TKey, TValue>(this List<KeyValuePair<TKey, TValue>> list, TKey key, TValue value)
    {
        list.Add(new KeyValuePair<TKey, TValue>(key, value));
    }
}
