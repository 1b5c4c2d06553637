/*
 * Detects which kind of device the player is using by polling three chosen actions each frame and
 * writing the result to GameManager.InputType. For keyboard input it picks between keyboard and
 * mouseKeyboard through lastKeyboardType, which remembers the last keyboard flavour so that coming
 * back from gamepad restores it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Samples.RebindUI;
using Sirenix.OdinInspector;
using static GameManager;

public class InputTypeManager : MonoBehaviour
{   

    public InputActionAsset actionAsset;
    [IntEnumPopup(nameof(ActionMapNames))]
    public int defaultMap;

    [IntEnumPopup(nameof(ActionNames))]
    public int keyboardInput;
    [IntEnumPopup(nameof(ActionNames))]
    public int mouseInput;
    [IntEnumPopup(nameof(ActionNames))]
    public int gamepadInput;
    [IntEnumPopup(nameof(ActionNames))]
    public int[] noMouseActions;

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
            if (actionAsset == null || defaultMap > actionAsset.actionMaps.Count-1){ 
                return new string[0];
            }
            string[] output = new string[actionAsset.actionMaps[defaultMap].actions.Count];
            for (int i = 0; i < output.Length; i++) {
                output[i] = actionAsset.actionMaps[defaultMap].actions[i].name;
            }
            return output;
        }
    }

    private void OnEnable() {
        // Gamepad is not a keyboard flavour, so the remembered flavour starts as mouseKeyboard
        // then.
        if (GameManager.Instance.InputType == InputTypeEnum.gamepad) {
            lastKeyboardType = InputTypeEnum.mouseKeyboard;
        } else {
            lastKeyboardType = GameManager.Instance.InputType;
        }
    }

    InputTypeEnum lastKeyboardType = InputTypeEnum.mouseKeyboard;
    private void Update() {
        // The checks run in this order and each writes InputType, so when several fire in one
        // frame the last one wins and gamepad takes precedence.
        if (TestInput(keyboardInput)) {
            SetInputKeyboardOrMouseKeyboard();
        }
        if (TestInput(mouseInput)) {
            SetInputMouseKeyboard();
        }
        if (TestInput(gamepadInput)) {
            SetInputGamepad();
        }
    }

    public void SetInputKeyboardOrMouseKeyboard() {
        // Example: with lastKeyboardType at mouseKeyboard and a noMouseActions action held, it
        // switches to keyboard, which then sticks until mouseInput fires or SetInputMouseKeyboard
        // or SetInputKeyboard is called.
        if (lastKeyboardType == InputTypeEnum.mouseKeyboard && TestInput(noMouseActions)) {
            lastKeyboardType = InputTypeEnum.keyboard;
        }
        GameManager.Instance.InputType = lastKeyboardType;
    }

    public void SetInputMouseKeyboard() {
        lastKeyboardType = InputTypeEnum.mouseKeyboard;
        GameManager.Instance.InputType = InputTypeEnum.mouseKeyboard;
    }
    public void SetInputKeyboard() {
        lastKeyboardType = InputTypeEnum.keyboard;
        GameManager.Instance.InputType = InputTypeEnum.keyboard;
    }

    public void SetInputGamepad() {
        // lastKeyboardType is left alone, so keyboard input afterwards returns to the previous
        // keyboard flavour.
        GameManager.Instance.InputType = InputTypeEnum.gamepad;
    }

    private bool TestInput(int inputTypeIndex) {
        // Indexes are positions in the default map's actions, the same ones the inspector popups
        // list.
        InputAction action = actionAsset.actionMaps[defaultMap].actions[inputTypeIndex];
        if(action.inProgress || action.WasReleasedThisFrame()) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True as soon as any index tests true; an empty list gives false.
    /// </summary>
    private bool TestInput(System.Collections.IEnumerable inputTypeIndexes) {
        foreach (int inputTypeIndex in inputTypeIndexes) {
            if(TestInput(inputTypeIndex)) {
                return true;
            }
        }
        return false;
    }
}
