using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Dictionary that Unity's serializer and JsonUtility can store: the entries are written to two
/// parallel lists before serializing and read back from them after. Entries may be removed while
/// Keys is being enumerated.
/// </summary>
[Serializable]
public class SerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField] List<TKey> keys = new List<TKey>();
    [SerializeField] List<TValue> values = new List<TValue>();

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        keys = new List<TKey>(Keys);
        values = new List<TValue>(Values);
    }

    /// <summary>
    /// A later duplicate key replaces an earlier one; null keys are skipped.
    /// </summary>
    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        Clear();
        if (keys == null || values == null) return;
        for (int i = 0; i < Mathf.Min(keys.Count, values.Count); i++)
        {
            if (keys[i] != null) this[keys[i]] = values[i];
        }
    }
}

public static class SerializedDictionaryExtensions
{
    /// <summary>
    /// A new dictionary with the same entries; the values themselves are shared, not copied.
    /// </summary>
    public static SerializedDictionary<TKey, TValue> Copy<TKey, TValue>(this SerializedDictionary<TKey, TValue> dictionary)
    {
        var copy = new SerializedDictionary<TKey, TValue>();
        foreach (var pair in dictionary) copy.Add(pair.Key, pair.Value);
        return copy;
    }
}
