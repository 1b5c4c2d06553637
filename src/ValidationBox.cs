/*
 * Shows a yes/no prompt through an Animator bool: Set stores the message, the two callbacks and
 * what to select after each answer, then preselects the default button. OnYes closes and answers
 * at once, while OnNo closes, waits 0.1 seconds and a frame end, then answers. Both select the
 * stored Selectable after the callback.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ValidationBox : MonoBehaviour
{
    public Animator animator;

    public string openParameter = "Open";

    public TMPro.TMP_Text message;

    public ButtonPlus yesButton;
    Selectable toSelectOnYes;
    public ButtonPlus noButton;
    Selectable toSelectOnNo;
    UnityAction onYes;
    UnityAction onNo;

    public static ValidationBox Instance
    {
        get { return GameManager.Instance.validationBox; }
    }

    public void Set(string message,
        bool defaultAnswer = true,
        UnityAction onYes = null,
        UnityAction onNo = null,
        Selectable toSelectOnYes = null,
        Selectable toSelectOnNo = null
        )
    {
        this.message.text = message;
        // Callbacks may be null, and OnYes and OnNo then only close the box.
        this.onYes = onYes;
        this.onNo = onNo;
        this.toSelectOnYes = toSelectOnYes;
        this.toSelectOnNo = toSelectOnNo;
        animator.SetBool(openParameter, true);
        // defaultAnswer only picks the button selected at first and is never applied by itself.
        if(defaultAnswer)
        {
            SelectableUtility.SelectWhenActive(yesButton);
        }
        else
        {
            SelectableUtility.SelectWhenActive(noButton);
        }
        
    }
    public void OnYes()
    {
        animator.SetBool(openParameter, false);
        // Taken and cleared before the callback, so a box that the callback opens with Set keeps
        // its own selections.
        Selectable toSelect = toSelectOnYes;
        toSelectOnYes = null;
        toSelectOnNo = null;
        onYes?.Invoke();
        toSelect?.Select();
    }
    public async void OnNo()
    {
        animator.SetBool(openParameter, false);
        await UniTask.WaitForSeconds(0.1f);
        await UniTask.WaitForEndOfFrame();
        // Taken and cleared before the callback, as in OnYes.
        Selectable toSelect = toSelectOnNo;
        toSelectOnYes = null;
        toSelectOnNo = null;
        onNo?.Invoke();
        toSelect?.Select();
    }
    /// <summary>
    /// Only the Performed phase answers, so one press of the bound action calls OnNo once.
    /// </summary>
    public void OnNo(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Performed)
        {
            OnNo();
        }
    }
}
