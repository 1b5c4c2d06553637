/*
 * Extends EventTrigger so every forwarded UI event first passes two checks against GameManager:
 * the current input type must be in inputType and the current mode in gameMode, otherwise the
 * event is dropped before any trigger entry runs. While enabled it also raises enterGameModeEvent
 * or quitGameModeEvent on each mode change, depending on whether the new mode is in gameMode.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Samples.RebindUI;
using Sirenix.OdinInspector;
using static GameManager;

public class ModalEventTrigger : EventTrigger
{
    private void OnEnable() { 
        GameManager.Instance.GameModeChangeEvent += OnGameModeChange;
    }
    private void OnDisable() {
        GameManager.Instance.GameModeChangeEvent -= OnGameModeChange;
    }

    public GameModeMask gameMode = GameModeMask.everything;
    public InputTypeMaskEnum inputType = InputTypeMaskEnum.everything;
    /// <summary>
    /// Runs on every change, not only when crossing the mask's edge: with mask
    /// exploration|dialogue, going from exploration to dialogue raises enterGameModeEvent again.
    /// Nothing is raised on enable for the mode already current.
    /// </summary>
    void OnGameModeChange() {
        if (gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            enterGameModeEvent.Invoke();
        } else {
            quitGameModeEvent.Invoke();
        }
    }

    public UnityEvent enterGameModeEvent;
    public UnityEvent quitGameModeEvent;

    
    public override void OnBeginDrag(PointerEventData data)
    {
        // Both checks read GameManager on each call, so a mode change during a drag can let
        // OnBeginDrag through and then block the later OnDrag or OnEndDrag.
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnBeginDrag(data);
        }
    }

    public override void OnCancel(BaseEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnCancel(data);
        }
    }

    public override void OnDeselect(BaseEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnDeselect(data);
        }
    }

    public override void OnDrag(PointerEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnDrag(data);
        }
    }

    public override void OnDrop(PointerEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnDrop(data);
        }
    }

    public override void OnEndDrag(PointerEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnEndDrag(data);
        }
    }

    public override void OnInitializePotentialDrag(PointerEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnInitializePotentialDrag(data);
        }
    }

    public override void OnMove(AxisEventData data)
    {
        // The input-type test uses GameManager.InputType, not the device behind this event; a
        // gamepad move while InputType is still mouseKeyboard is checked as mouseKeyboard.
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnMove(data);
        }
    }

    public override void OnPointerClick(PointerEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnPointerClick(data);
        }
    }

    public override void OnPointerDown(PointerEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnPointerDown(data);
        }
    }

    public override void OnPointerEnter(PointerEventData data)
    {
        // Enter and exit are checked separately at their own time, so an exit after the mode has
        // left the mask reaches no entry even if the enter did.
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnPointerEnter(data);
        }
    }

    public override void OnPointerExit(PointerEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnPointerExit(data);
        }
    }

    public override void OnPointerUp(PointerEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnPointerUp(data);
        }
    }

    public override void OnScroll(PointerEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnScroll(data);
        }
    }

    public override void OnSelect(BaseEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnSelect(data);
        }
    }

    public override void OnSubmit(BaseEventData data)
    {
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnSubmit(data);
        }
    }

    public override void OnUpdateSelected(BaseEventData data)
    {
        // The EventSystem sends this to the selected object every frame, so both checks also run
        // every frame while it stays selected.
        if (inputType.HasFlag(GameManager.Instance.InputTypeMask) && gameMode.HasFlag(GameManager.Instance.ModeMask)) {
            base.OnUpdateSelected(data);
        }
    }
}
