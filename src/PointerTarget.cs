/*
 * Adds itself to IPointerTarget.Instances while enabled, so InstancesContainsName can find it by
 * targetName. Its position is the transform's world position without z, and its colors come from
 * the CharacterColorsReference.
 */
using System.Collections.Generic;
using UnityEngine;

public class PointerTarget : MonoBehaviour, IPointerTarget
{
    public string targetName;
    public Vector2 PointerTargetPosition => transform.position;
    public string TargetName => targetName;
    public CharacterColorsReference colors;

    public CharacterColors GetColors()
    {
        return colors.GetColors();
    }

    private void OnEnable()
    {
        IPointerTarget.Instances.Add(this);
    }

    private void OnDisable()
    {
        IPointerTarget.Instances.Remove(this);
    }
}
