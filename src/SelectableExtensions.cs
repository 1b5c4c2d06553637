/*
 * Finds and selects the first usable Selectable in a sequence, and tells whether a Selectable
 * holds the EventSystem's current selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class SelectableExtensions
{
    public static T GetFirstActive<T>(this IEnumerable<T> selectables) where T : Selectable
    {
        foreach (T selectable in selectables)
        {
            // Check if the selectable is active, enabled and interactable
            if (selectable.isActiveAndEnabled && selectable.IsInteractable())
            {
                return selectable;
            }
        }
        return null;
    }

    /// <summary>
    /// Select is called only when a usable selectable was found; the result, possibly null, is
    /// returned either way.
    /// </summary>
    public static T SelectFirstActive<T>(this IEnumerable<T> selectables) where T : Selectable
    {
        var selected = selectables.GetFirstActive();
        selected?.Select();
        return selected;


    }

    public static bool IsSelected(this Selectable selectable)
    {
        // Needs EventSystem.current to be set whenever selectable is not null.
        return selectable != null && EventSystem.current.currentSelectedGameObject == selectable.gameObject;
    }

}
