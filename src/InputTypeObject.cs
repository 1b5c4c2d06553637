/*
 * Activates the object that matches GameManager's current input type and deactivates the other
 * two. It refreshes once on enable and again on each InputTypeChangeEvent until disabled.
 */
using UnityEngine;

public class InputTypeObject : MonoBehaviour
{
    public GameObject keyboardObject;
    public GameObject mouseKeyboardObject;
    public GameObject gamepadObject;

    private void OnEnable()
    {
        // Refreshing before subscribing makes the shown object correct immediately, not only after
        // the next change.
        ChangeObject();
        GameManager.Instance.InputTypeChangeEvent += ChangeObject;
    }
    private void OnDisable()
    {
        GameManager.Instance.InputTypeChangeEvent -= ChangeObject;
    }
    public void ChangeObject()
    {
        switch (GameManager.Instance.InputType)
        {
            case GameManager.InputTypeEnum.keyboard: 
                // Unity's object test skips fields left unassigned or already destroyed, and an
                // input type not listed here changes nothing.
                if(mouseKeyboardObject) mouseKeyboardObject?.SetActive(false);
                if(gamepadObject) gamepadObject?.SetActive(false);
                if(keyboardObject) keyboardObject?.SetActive(true);
                break;
            case GameManager.InputTypeEnum.mouseKeyboard:
                if (keyboardObject) keyboardObject?.SetActive(false);
                if (gamepadObject) gamepadObject?.SetActive(false);
                if (mouseKeyboardObject) mouseKeyboardObject?.SetActive(true);
                break;
            case GameManager.InputTypeEnum.gamepad:
                if (keyboardObject) keyboardObject?.SetActive(false);
                if (mouseKeyboardObject) mouseKeyboardObject?.SetActive(false);
                if (gamepadObject) gamepadObject?.SetActive(true);
                break;
        }
    }
}
