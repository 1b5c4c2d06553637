/*
 * Describes a named target with a 2D position and character colors. A shared static list lets
 * targets be looked up by name.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IPointerTarget
{
    public static List<IPointerTarget> Instances = new();
    public Vector2 PointerTargetPosition { get; }
    public string TargetName { get; }
    public GameObject gameObject { get; }
    public CharacterColors GetColors();
    /// <summary>
    /// Linear search that returns the first instance whose TargetName matches. If none matches, it
    /// returns false and sets pointerTarget to null.
    /// </summary>
    public static bool InstancesContainsName(string name, out IPointerTarget pointerTarget)
    {
        Debug.Log("search for " + name);
        foreach (var instance in IPointerTarget.Instances)
        {
            if (instance.TargetName == name)
            {
                pointerTarget = instance;
                return true;
            }
        }

        pointerTarget = null;
        return false;
    }
}
