using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class AspectRatioFitterExtensions
{
    /// <summary>
    /// Matches the fitter to the sprite's width / height; a null sprite leaves it unchanged.
    /// </summary>
    public static void SetRatio(this AspectRatioFitter fitter, Sprite sprite)
    {
        if (sprite) fitter.aspectRatio = sprite.rect.width / sprite.rect.height;
    }
}

public static class TupleListExtensions
{
    public static void Add<T0, T1>(this List<Tuple<T0, T1>> list, T0 item1, T1 item2)
    {
        list.Add(new Tuple<T0, T1>(item1, item2));
    }

    public static void Insert<T0, T1>(this List<Tuple<T0, T1>> list, int index, T0 item1, T1 item2)
    {
        list.Insert(index, new Tuple<T0, T1>(item1, item2));
    }
}
