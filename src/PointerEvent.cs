/*
 * Passes pointer enter, exit, click, down and up callbacks, along with enable and disable, on to
 * UnityEvents that can be wired up in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PointerEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	public UnityEvent<PointerEventData> onEnter, onClick, onDown, onUp;
    public UnityEvent onEnable;
    public bool exitEventOnDisable;
    public UnityEvent<PointerEventData> onExit;
    public UnityEvent onDisable;
    public void OnPointerEnter(PointerEventData pointerEventData)
    {
		onEnter?.Invoke(pointerEventData);
    }

    public void OnPointerExit(PointerEventData pointerEventData)
	{
		onExit?.Invoke(pointerEventData);
    }

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        onClick?.Invoke(pointerEventData);
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        onDown?.Invoke(pointerEventData);
    }

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        onUp?.Invoke(pointerEventData);
    }

    private void OnEnable()
    {
        onEnable?.Invoke();
    }

    private void OnDisable()
    {
        // When exitEventOnDisable is set, onExit is raised with null event data, so its listeners
        // must accept null.
        if(exitEventOnDisable)
            onExit?.Invoke(null);
        onDisable.Invoke();
    }
}
