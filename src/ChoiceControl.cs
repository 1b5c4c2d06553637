/*
 * Hides the choice buttons of both scrolling lists and the switch, picture and quit buttons. Awake
 * runs this so they all start hidden, and HideButtons is public so they can be hidden again.
 */
using UnityEngine;

public class ChoiceControl : MonoBehaviour
{
    public ChoicesScrolling definitive, investigation;
    public CustomButton pictureButton, quitButton;
    public Animator switchAnimator;
    public string animatorSwitchBoolName;
    public CustomButton switchButton;

    private void Awake()
    {
        HideButtons();
    }
    public void HideButtons()
    {
        foreach(var c in definitive.panels)
        {
            c.Button.gameObject.SetActive( false);
        }
        foreach (var c in investigation.panels)
        {
            c.Button.gameObject.SetActive(false);
        }
        switchButton.gameObject.SetActive(false);
        pictureButton.gameObject.SetActive(false);
        quitButton.gameObject.SetActive(false);
    }
}
