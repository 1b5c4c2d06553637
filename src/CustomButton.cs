/*
 * Turns pointer hover and a named input button into three event groups. Hovering while the mouse
 * moves fires the selection event, and leaving can fire the unselection event. A release of the
 * named button, or of the left mouse button while hovered, fires validation, which invokes the
 * inspector event first and then the code-side choice event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CustomButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Animator animator;
    public TMPro.TextMeshProUGUI textMesh;

    public string axisName;

    public UnityEvent selectionEvent;
    public UnityEvent unselectionEvent;
    public bool unselectOnExit;
    public UnityEvent validationEvent;
    [HideInInspector] public UnityEvent choiceEvent = new UnityEvent();

    private bool isHovering;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // isHovering stays false unless CommonVariables.IsMouseMoving(0.01f) returns true, and
        // while it is false a left mouse release in Update does nothing.
        if (CommonVariables.IsMouseMoving(0.01f))
        {
            isHovering = true;
            OnSelection();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovering = false;
        if (unselectOnExit)
            OnUnselection();
    }

    void Update()
    {
        // An empty axisName turns off the button-release check; when it is set, a release
        // validates whether or not the pointer is over this button.
        if (axisName != "" && Input.GetButtonUp(axisName))
            OnValidation();
        if(isHovering)
        {
            if(Input.GetMouseButtonUp(0))
                OnValidation();
        }
    }
    
    public void OnSelection()
    {
        selectionEvent.Invoke();
    }

    public void OnUnselection()
    {
        unselectionEvent.Invoke();
    }

    public void OnValidation()
    {
        validationEvent.Invoke();
        choiceEvent.Invoke();
    }

    public void SetBoolTrue(string name)
    {
        // Without an Animator the call only logs and returns, so a button with no Animator can
        // still be wired to these events.
        if(animator == null)
        {
            Debug.Log("Animator is not set");
            return;
        }
        animator.SetBool(name,true);
    }

    public void SetBoolFalse(string name)
    {
        if(animator == null)
        {
            Debug.Log("Animator is not set");
            return;
        }
        animator.SetBool(name,false);
    }
}
