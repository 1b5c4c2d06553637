// Stand-in for UnityEngine's LayerMask (headless; not Unity's code).
using System;

namespace UnityEngine;

// Only Unity's built-in layer names are known (0 Default, 1 TransparentFX, 2 Ignore Raycast, 4 Water, 5 UI).
[Serializable]
public struct LayerMask
{
    int m_Mask;

    public int value { get => m_Mask; set => m_Mask = value; }

    public static implicit operator int(LayerMask mask) => mask.m_Mask;
    public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

    public static string LayerToName(int layer) => layer switch
    {
        0 => "Default", 1 => "TransparentFX", 2 => "Ignore Raycast", 4 => "Water", 5 => "UI", _ => ""
    };

    public static int NameToLayer(string layerName)
    {
        if (string.IsNullOrEmpty(layerName)) return -1;
        for (int i = 0; i < 32; i++) if (LayerToName(i) == layerName) return i;
        return -1;
    }

    public static int GetMask(params string[] layerNames)
    {
        if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
        int mask = 0;
        foreach (string name in layerNames)
        {
            int layer = NameToLayer(name);
            if (layer != -1) mask |= 1 << layer;
        }
        return mask;
    }
}
