/*
 * Opens and closes the pause menu through an Animator bool and switches GameManager to menu mode
 * while it is shown. Pause saves the UI selection and game mode that UnPause later restores.
 * PauseBlocked, set by this menu's quit prompt and by other menus, stops both from acting.
 * Quitting asks for confirmation in the shared ValidationBox before loading the opening scene.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization;

public class PauseMenu : MonoBehaviour
{
    public Animator animator;
    public string openParameter = "Open";

    [LocaleTab]public LocalizedString quittingValidationMessage;
    public ButtonPlus resumeButton;
    public ButtonPlus quitButton;

    public string openningScreenSceneName = "OpenningScreen";
    public GameManager.GameModeMask gameModesWithAllowedPause;

    GameManager.GameMode previousMode;

    GameObject previouslySelected;
    bool inPauseMenu = false;
    public static PauseMenu Instance
    {
        get { return GameManager.Instance.pauseMenu; }
    }
    public void Pause()
    {
        // Pausing needs the menu closed, no block, no dialogue, and the current mode's flag set in
        // gameModesWithAllowedPause.
        if (!inPauseMenu && !PauseBlocked && !DialogueManager.InDialogue
            && gameModesWithAllowedPause.HasFlag(GameManager.Instance.ModeMask))
        {
            inPauseMenu = true;
            previouslySelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            previousMode = GameManager.Instance.Mode;
            animator.SetBool(openParameter, true);
            SelectableUtility.SelectWhenActive(resumeButton);
            GameManager.Instance.Mode = GameManager.GameMode.menu;
        }
    }

    public bool PauseBlocked { get; set; } = false;

    public void Pause(InputAction.CallbackContext context)
    {
        // Acting only on Performed keeps one press from pausing more than once.
        if (context.phase == InputActionPhase.Performed)
        {
            Pause();
        }
    }
    public async void UnPause()
    {
        if (inPauseMenu && !PauseBlocked)
        {
            Debug.Log("Unpause");
            inPauseMenu = false;
            if (previouslySelected) EventSystem.current.SetSelectedGameObject(previouslySelected);
            animator.SetBool(openParameter, false);
            // inPauseMenu is cleared at once, but the saved mode is restored only after 0.1
            // seconds and the end of a frame, so menu mode lasts past the closing call.
            await UniTask.WaitForSeconds(0.1f);
            await UniTask.WaitForEndOfFrame();
            GameManager.Instance.Mode = previousMode;
        }
    }
    public void UnPause(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Performed)
        {
            UnPause();
        }
    }
    public void QuitValidation()
    {
        PauseBlocked = true;
        // A default answer of false preselects No, and PauseBlocked stays set until either answer
        // is handled.
        GameManager.Instance.validationBox.Set(
            quittingValidationMessage.GetLocalizedString(),
            defaultAnswer: false,
            onYes: BackToOpenningScreen,
            onNo: LeaveValidation
            );
    }
    void LeaveValidation()
    {
        SelectableUtility.SelectWhenActive(quitButton);
        PauseBlocked = false;
    }
    void BackToOpenningScreen()
    {
        animator.SetBool(openParameter, false);
        GameManager.Instance.MoveToScene(openningScreenSceneName);
        PauseBlocked = false;
        inPauseMenu = false;
    }
}
