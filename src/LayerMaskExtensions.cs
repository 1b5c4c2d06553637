/*
 * Lists the names of the layers a LayerMask includes by testing each of its 32 bits.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LayerMaskExtensions
{
    public static List<string> LayerNames(this LayerMask layerMask)
    {
        var layers = new List<string>();
        for (int i = 0; i < 32; i++)
        {
            int layer = 1 << i;
            // OR-ing in the bit leaves the mask unchanged only when that bit is already set; mask
            // 5 gives layers 0 and 2.
            if (layerMask == (layerMask | layer))
            {
                layers.Add(LayerMask.LayerToName(i));
            }
        }
        return layers;
    }
}
