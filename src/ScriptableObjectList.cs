using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An asset holding a list of other assets, looked up by object name (case and spaces ignored).
/// </summary>
public class ScriptableObjectList<T> : ScriptableObject where T : ScriptableObject
{
    public List<T> itemList = new List<T>();

    /// <summary>
    /// Orders the items by object name.
    /// </summary>
    public virtual void Sort()
    {
        itemList = itemList.Sorted();
    }

    public bool hasItem(string name, out T item)
    {
        return itemList.ContainsObjectWithName(name, out item);
    }

    /// <summary>
    /// Null when no item has that name.
    /// </summary>
    public T GetItem(string name)
    {
        return itemList.GetObjectByName(name);
    }
}
