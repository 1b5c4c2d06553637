/*
 * Polls, every frame, the actions of one map picked by index, and invokes each entry's events
 * whose mode mask holds GameManager's current mode. Entries refer to actions by position in that
 * map, so reordering the map's actions changes which action an entry reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Sirenix.OdinInspector;
using static GameManager;

public class InputManager : MonoBehaviour
{   
    public InputActionAsset actionAsset;

[HideInInspector] public string[] actionNames;
    [IntEnumPopupAttribute("@ActionMapNames")]
    public int defaultMap;

    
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

    public string[] ActionNames {
        get {
            // A defaultMap past the last map yields an empty list for the inspector popup instead
            // of throwing.
            if (actionAsset == null || defaultMap > actionAsset.actionMaps.Count-1){ 
                return new string[0];
            }
            var output = new string[actionAsset.actionMaps[defaultMap].actions.Count];
            for (var i = 0; i < output.Length; i++) {
                output[i] = actionAsset.actionMaps[defaultMap].actions[i].name;
            }
            return output;
        }
    }

    [Serializable]
    public class ModalActionEvent {
        public GameModeMask gameMode;
        public UnityEngine.Events.UnityEvent<InputAction> actionEvent;
        
        [TextArea]
        public string debugMessage;
    }

    

    [Serializable]    
    public class Input
    {
        [HideInInspector] public string[] actionNames = { "missing" };
        [IntEnumPopup("@actionNames")]
        public int action;

        public System.Collections.Generic.List<ModalActionEvent> events;
    }

    public System.Collections.Generic.List<Input> inputs = new System.Collections.Generic.List<Input>();


    private void Update() {
        foreach (var input in inputs) {
            performInput(input);
        }
    }

    private void performInput(Input input) {
        InputAction action = actionAsset.actionMaps[defaultMap].actions[input.action];
        // inProgress stays true on every frame the action is held, so events fire once per frame
        // during a hold and once more on the release frame.
        if(action.inProgress || action.WasReleasedThisFrame()) {
            foreach (var actionEvent in input.events) {
                // HasFlag tests that the current mode's single bit lies in the entry's mask.
                if (actionEvent.gameMode.HasFlag(GameManager.Instance.ModeMask)) {
                    actionEvent.actionEvent.Invoke(action);
                    if(!String.IsNullOrEmpty(actionEvent.debugMessage)) {
                        Debug.Log(actionEvent.debugMessage);
                    }
                }
            }
        }
    }
}
