/*
 * Keeps the Image's sprite matching GameManager's input type: it applies the matching sprite on
 * enable and again on each InputTypeChangeEvent while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using static GameManager;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class InputTypeImage : MonoBehaviour
{
    [System.Serializable] 
    public struct ImageSettings {
        public Sprite sprite;
    }

    public ImageSettings keyboardSettings;
    public ImageSettings mouseKeyboardSettings;
    public ImageSettings gamepadSettings;

    UnityEngine.UI.Image image;

    private void OnEnable() {
        // The Image is fetched before the first ChangeImage, which writes to it.
        image = GetComponent<UnityEngine.UI.Image>();
        ChangeImage();
        GameManager.Instance.InputTypeChangeEvent += ChangeImage;
    }

    private void OnDisable() {
        GameManager.Instance.InputTypeChangeEvent -= ChangeImage;
    }

    public void ChangeImage() {
        // A value outside the three cases leaves the current sprite.
        switch (GameManager.Instance.InputType) {
            case InputTypeEnum.keyboard : ApplySettings(keyboardSettings); break;
            case InputTypeEnum.mouseKeyboard : ApplySettings(mouseKeyboardSettings); break;
            case InputTypeEnum.gamepad : ApplySettings(gamepadSettings); break;
        }
    }

    public void ApplySettings(ImageSettings imageSettings) {
        image.sprite = imageSettings.sprite;
    }

}
