using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A set of selectables that directional navigation keeps to: from a member, up/down/left/right
/// only reach other members of the same group (nothing when none lies that way).
/// </summary>
public class SelectionGroup : MonoBehaviour
{
    public List<Selectable> selectables = new List<Selectable>();
}

public interface ISelectionGroupSelectable
{
    SelectionGroup SelectionGroup { get; set; }
    Selectable GetSelectable();
}

public static class SelectionGroupUtility
{
    /// <summary>
    /// Moves the selectable from the old group's list to the new one's and returns the new group.
    /// </summary>
    public static SelectionGroup SetSelectionGroup(ISelectionGroupSelectable selectable, SelectionGroup oldGroup, SelectionGroup newGroup)
    {
        Selectable target = selectable.GetSelectable();
        if (oldGroup) oldGroup.selectables.Remove(target);
        if (newGroup && !newGroup.selectables.Contains(target)) newGroup.selectables.Add(target);
        return newGroup;
    }
}

/// <summary>
/// Navigation for selectables that may belong to a SelectionGroup. Explicit navigation and the
/// navigation mode are honoured as Unity does; without a group the search is Unity's own
/// FindSelectable, with one it only considers the group's active, interactable members.
/// </summary>
public static class SelectableSelectionUtility
{
    public static Selectable CustomFindSelectableOnUp(Selectable selectable)
    {
        return Find(selectable, Vector3.up, selectable.navigation.selectOnUp, Navigation.Mode.Vertical);
    }

    public static Selectable CustomFindSelectableOnDown(Selectable selectable)
    {
        return Find(selectable, Vector3.down, selectable.navigation.selectOnDown, Navigation.Mode.Vertical);
    }

    public static Selectable CustomFindSelectableOnLeft(Selectable selectable)
    {
        return Find(selectable, Vector3.left, selectable.navigation.selectOnLeft, Navigation.Mode.Horizontal);
    }

    public static Selectable CustomFindSelectableOnRight(Selectable selectable)
    {
        return Find(selectable, Vector3.right, selectable.navigation.selectOnRight, Navigation.Mode.Horizontal);
    }

    static Selectable Find(Selectable selectable, Vector3 localDirection, Selectable explicitTarget, Navigation.Mode axis)
    {
        Navigation.Mode mode = selectable.navigation.mode;
        if (mode == Navigation.Mode.Explicit) return explicitTarget;
        if ((mode & axis) == 0) return null;
        Vector3 direction = selectable.transform.rotation * localDirection;
        SelectionGroup group = (selectable as ISelectionGroupSelectable)?.SelectionGroup;
        if (!group) return selectable.FindSelectable(direction);

        // Closest member ahead, favouring those straight ahead: the score is the distance along
        // the direction over the squared distance.
        Selectable best = null;
        float bestScore = 0;
        foreach (Selectable other in group.selectables)
        {
            if (!other || other == selectable || !other.isActiveAndEnabled || !other.IsInteractable()) continue;
            Vector3 offset = other.transform.position - selectable.transform.position;
            float along = Vector3.Dot(direction, offset);
            if (along <= 0) continue;
            float score = along / offset.sqrMagnitude;
            if (score > bestScore)
            {
                bestScore = score;
                best = other;
            }
        }
        return best;
    }
}
