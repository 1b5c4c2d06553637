// Stand-in for UnityEngine's LayerMask (headless; not Unity's code).
using System;

namespace UnityEngine;

// Only Unity's built-in layer names are known (0 Default, 1 TransparentFX, 2 Ignore Raycast, 4 Water, 5 UI).
[Serializable]
public struct LayerMask
{
    int m_Mask;

    public static implicit operator int(LayerMask mask) => mask.m_Mask;
    public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

    public static string LayerToName(int layer) => layer switch
    {
        0 => "Default", 1 => "TransparentFX", 2 => "Ignore Raycast", 4 => "Water", 5 => "UI", _ => ""
    };
}
