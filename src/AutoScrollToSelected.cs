/*
 * Keeps a highlighted button, state button or toggle visible inside a ScrollRect's viewport. At
 * Start, each such control under the content gets a highlight listener. On highlight, IsInBound
 * measures in world space how far the control sticks out, converts that to viewport-local units
 * and adds the margin. MoveChildInBoundMethod then slides content.anchoredPosition by that offset
 * over several frames, moving faster while more distance remains.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class AutoScrollToSelected : MonoBehaviour
{
    public ScrollRect scrollRect;

    public bool horizontal = true;

    public bool vertical = true;

    public float horizontalMargin;

    public float verticalMargin;

    public float baseSpeed = 2;

    public float distanceFactor = 7;

    /// <summary>
    /// Returns false when the child pokes out on any enabled axis; offset is how far the content
    /// must move to bring it back.
    /// </summary>
    bool IsInBound(RectTransform child, out Vector2 offset)
    {
        Rect viewportRect = scrollRect.viewport.WorldSpaceRect();
        Rect childRect = child.WorldSpaceRect();

        bool isInBound = true;
        offset = Vector2.zero;

        if (horizontal)
        {
            // Each term is viewport edge minus child edge, so adding offset to the content pulls
            // the child inside; a child overflowing both sides gets terms that partly cancel, e.g.
            // 10 past the left and 5 past the right give 5.
            if (childRect.xMin < viewportRect.xMin)
            {
                isInBound = false;
                offset.x += viewportRect.xMin - childRect.xMin;
            }

            if (childRect.xMax > viewportRect.xMax)
            {
                isInBound = false;
                offset.x += viewportRect.xMax - childRect.xMax;
            }
        }

        if(vertical)
        {
            if (childRect.yMin < viewportRect.yMin)
            {
                isInBound = false;
                offset.y += viewportRect.yMin - childRect.yMin;
            }

            if (childRect.yMax > viewportRect.yMax)
            {
                isInBound = false;
                offset.y += viewportRect.yMax - childRect.yMax;
            }
        }

        // Turns the world-space distance into viewport-local units, the units the loop adds to
        // content.anchoredPosition.
        offset = scrollRect.viewport.InverseTransformVector(offset);

        // The margin pushes further in the same direction, and only on axes that need moving: -30
        // with margin 10 becomes -40.
        if (offset.x != 0)
            offset.x += horizontalMargin * Mathf.Sign(offset.x);
        if (offset.y != 0)
            offset.y += verticalMargin * Mathf.Sign(offset.y);

        return isInBound;
    }

    void MoveChildInBound(GameObject child)
    {
        RectTransform childRect = child.transform as RectTransform;

        if (childRect != null)
            MoveChildInBound(childRect);
    }

    void MoveChildInBound(RectTransform child)
    {
        if (!IsInBound(child, out Vector2 offset))
        {
            MoveChildInBoundMethod(child, offset);
        }
    }

    async void MoveChildInBoundMethod(RectTransform child, Vector2 offset)
    {
        // Boucle pour ajuster la position du conteneur
        while (offset != Vector2.zero)
        {
            // With the default speeds of 2 and 7, a 100-unit offset at deltaTime 0.016 moves (2 +
            // 700) × 0.016 ≈ 11.2 units this frame; MoveTowards never overshoots, so offset ends
            // at exactly zero and the loop stops.
            float distance = offset.magnitude;

            // Calcule la distance à déplacer basée sur la vitesse et la longueur restante du chemin
            float moveDistance = (baseSpeed + distance * distanceFactor) * Time.deltaTime;

            // Déplace vers l'objectif d'une distance calculée basée sur la vitesse
            Vector2 step = Vector2.MoveTowards(Vector2.zero, offset, moveDistance);

            // Met à jour la position du conteneur d'après le pas de déplacement
            scrollRect.content.anchoredPosition += step;

            // Met à jour le chemin restant du conteneur d'après le pas de déplacement
            offset -= step;

            // Attendre jusqu'à la fin de la prochaine frame
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        }
    }

    private void AssignMoveInBoundToChildren()
    {
        ButtonPlus[] buttons = scrollRect.content.GetComponentsInChildren<ButtonPlus>(true);

        for (int i = 0; i < buttons.Length; i++)
        {
            ButtonPlus child = buttons[i];
            // child is a new local on each pass, so each listener scrolls to its own control;
            // inactive children are included too.
            child.onHighlight.AddListener(() => MoveChildInBound(child.gameObject));
        }

        StateButton[] stateButtons = scrollRect.content.GetComponentsInChildren<StateButton>(true);

        for (int i = 0; i < stateButtons.Length; i++)
        {
            StateButton child = stateButtons[i];
            child.onHighlight.AddListener((StateButton _) => MoveChildInBound(child.gameObject));
        }

        TogglePlus[] toggles = scrollRect.content.GetComponentsInChildren<TogglePlus>(true);

        for (int i = 0; i < toggles.Length; i++)
        {
            TogglePlus child = toggles[i];
            child.onHighlight.AddListener((bool _) => MoveChildInBound(child.gameObject));
        }
    }

    private void Start()
    {
        // Listeners are attached only once here, so controls added under the content later are not
        // tracked.
        AssignMoveInBoundToChildren();
    }
}
