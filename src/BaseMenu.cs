/*
 * Shows or hides a menu by setting a bool parameter on its Animator, and keeps a callback from
 * opening time to run on close. The bool, Selectable and input-action overloads all funnel into
 * the callback-taking Open or into Close.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class BaseMenu : MonoBehaviour
{
    public string openParameter = "Open";

    public Animator animator;

    /// <summary>
    /// Overwritten on every open; plain Open() sets it to null, so that close runs nothing.
    /// </summary>
    UnityAction onCloseAction;

    public void Open(bool value)
    {
        if (value)
        {
            Open();
        }
        else
        {
            Close();
        }

    }
    public void Open()
    {
        Open((UnityAction)null);
    }
    public virtual void Open(UnityAction onCloseAction)
    {
        this.onCloseAction = onCloseAction;
        animator.SetBool(openParameter, true);
    }

    public void Open(Selectable toSelectOnClose)
    {
        if (toSelectOnClose == null)
        {
            Open((UnityAction)null);
        }
        else
        {
            // Selection waits until close, when focus returns to the given control.
            Open(() => toSelectOnClose.Select());
        }
    }

    public virtual void Close()
    {
        animator.SetBool(openParameter, false);
        onCloseAction?.Invoke();
    }


    public void Open(InputAction.CallbackContext context)
    {
        // Only Performed acts, so Started and Canceled callbacks for the same press are ignored.
        if (context.phase == UnityEngine.InputSystem.InputActionPhase.Performed)
        {
            Open();
        }
    }
    public void Close(InputAction.CallbackContext context)
    {
        if (context.phase == UnityEngine.InputSystem.InputActionPhase.Performed)
        {
            Close();
        }
    }
    
}
