/*
 * Connects named actions of one named action map to inspector UnityEvents through Input System
 * callbacks rather than polling. OnEnable attaches each Input's Perform to its action's started,
 * performed and canceled callbacks, and OnDisable detaches them. Perform hands the callback
 * context to every event whose game-mode and input-type masks both admit the current state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Samples.RebindUI;
using Sirenix.OdinInspector;
using static GameManager;

public class InputReceiver : MonoBehaviour
{   
    public InputActionAsset actionAsset;
    [StringEnumPopup(nameof(ActionMapNames))]
    public string actionMap;

    public string[] ActionMapNames {
        get {
            if (actionAsset == null){ 
                return new string[0];
            }
            var output = new string[actionAsset.actionMaps.Count];
            for (var i = 0; i < output.Length; i++) {
                output[i] = actionAsset.actionMaps[i].name;
            }
            return output;
        }
    }

    /// <summary>
    /// Returns the first map whose name equals actionMap exactly, or null when the asset is unset
    /// or no map matches.
    /// </summary>
    public InputActionMap ActionMap {
        get {
            if (actionAsset != null){ 
                
                foreach (var map in actionAsset.actionMaps) {
                    if (map.name == actionMap) {
                        return map;
                    }
                }
            }
            return null;
        }
    }

    public string[] ActionNames {
        get {
            var map = ActionMap;
            if (map == null){ 
                return new string[0];
            }
            var output = new string[map.actions.Count];
            for (var i = 0; i < output.Length; i++) {
                output[i] = map.actions[i].name;
            }
            return output;
        }
    }


    public InputAction GetAction(Input input) {
        var map = ActionMap;
        if (map == null){ 
            return null;
        }
        foreach (var action in map.actions) {
            // Actions are matched by name. A renamed action returns null, and OnEnable and
            // OnDisable then skip its entry.
            if (action.name == input.action) {
                return action;
            }
        }
        return null;
    }

    [Serializable]
    public class ModalActionEvent {
        public GameManager.GameModeMask gameMode = GameManager.GameModeMask.everything;
        public GameManager.InputTypeMaskEnum inputType = GameManager.InputTypeMaskEnum.everything;
        public UnityEngine.Events.UnityEvent<InputAction.CallbackContext> actionEvent;
        [TextArea]
        public string debugMessage;
        public void Perform (InputAction.CallbackContext context, GameManager.GameMode currentGameMode) {
            // Both masks must hold the current single bit; without a GameManager the input-type
            // test is skipped. The debug message is logged before the listeners run.
            if (gameMode.HasFlag((GameModeMask)currentGameMode)
                && (!GameManager.Instance || inputType.HasFlag(GameManager.Instance.InputTypeMask))
            ) {
                if(!String.IsNullOrEmpty(debugMessage)) {
                    Debug.Log(debugMessage);
                }
                actionEvent.Invoke(context);
            }
        }
    }

    [Serializable]    
    public class Input
    {
        [HideInInspector] public string[] actionNames = { "missing" };
        [StringEnumPopup(nameof(actionNames))]
        public string action;

        public System.Collections.Generic.List<ModalActionEvent> events;
        public void Perform(InputAction.CallbackContext context) {
            // Without a GameManager no mode is set, and every event's mode mask lets it through.
            var gameMode = GameManager.Instance ? GameManager.Instance.Mode : default;
            foreach (var actionEvent in events) {
                actionEvent.Perform(context, gameMode);
            }
        }
    }

    public System.Collections.Generic.List<Input> inputs = new System.Collections.Generic.List<Input>();


    /// <summary>
    /// Refreshes each entry's name list for its inspector popup whenever the component is edited.
    /// </summary>
    private void OnValidate() {
        foreach (var input in inputs) {
            input.actionNames = ActionNames;
        }
    }
    /// <summary>
    /// OnDisable looks the actions up again by name to unsubscribe, so actionMap and each entry's
    /// action name should stay the same while the component is enabled, or the old handlers stay
    /// attached.
    /// </summary>
    private void OnEnable() {
        foreach (var input in inputs) {
            var action = GetAction(input);
            if (action == null) {
                continue;
            }
            // With all three phases subscribed, one press and release usually reaches the
            // listeners as started, performed and canceled; listeners can read context.phase to
            // tell them apart.
            action.performed += input.Perform;
            action.started += input.Perform;
            action.canceled += input.Perform;
        }
    }
    private void OnDisable() {
        foreach (var input in inputs) {
            var action = GetAction(input);
            if (action == null) {
                continue;
            }
            action.performed -= input.Perform;
            action.started -= input.Perform;
            action.canceled -= input.Perform;
        }
    }

    void DebugLog(InputAction.CallbackContext context) {
        // Formats this object's name with the context for the log.
        Debug.Log(string.Format("Input performed | Emiter : {0}\nContext : {1}", name, context));
    }
}
