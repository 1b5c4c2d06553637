/*
 * Drives the in-game phone menu. The Mode property maps each menu page to an integer State on the
 * animator, and opening or closing the main page also switches the game mode between phoneMenu and
 * exploration. Each menu button carries a saved interactable flag and a saved copy of its previous
 * value, so a button that became usable since the last check plays an enabling animation instead
 * of just switching on. Game mode changes are watched to allow the ring prompt only in exploration
 * or loading, and to hide the phone when dialogue starts. The button to select first is also
 * tracked here.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;
using System;
using SaveSystem;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using Cysharp.Threading.Tasks;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PoltrManager : SavableMonobehaviour
{
    public static PoltrManager Instance => GameManager.Instance.poltrManager;

    [SerializeField, HideInInspector] private PoltrMode mode;
    /// <summary>
    /// States 0 to 4 follow the order of PoltrMode. For mainPage, the buttons are refreshed before
    /// the state is set, so their enabling animations start as the page opens. The field is written
    /// after the animator.
    /// </summary>
    public PoltrMode Mode
    {
        get => mode;
        set
        {
            switch (value)
            {
                case PoltrMode.hidden:
                    animator.SetInteger("State", 0);
                    break;
                case PoltrMode.mainPage:
                    UpdateMenuButtonsInteractable();
                    animator.SetInteger("State", 1);
                    break;
                case PoltrMode.pictures:
                    animator.SetInteger("State", 2);
                    break;
                case PoltrMode.cards:
                    animator.SetInteger("State", 3);
                    break;
                case PoltrMode.spookypedia:
                    animator.SetInteger("State", 4);
                    break;
            }
            mode = value;
        }
    }

    /// <summary>
    /// A name that does not parse is ignored.
    /// </summary>
    public void SetMode(string modeName)
    {
        PoltrMode newMode;
        if (Enum.TryParse(modeName, out newMode))
        {
            Mode = newMode;
        }
    }

    /// <summary>
    /// Opens only from hidden, and closes only from the main page, so a close request on a sub-page
    /// does nothing. The game mode changes only together with the phone mode.
    /// </summary>
    public void OpenPhoneMenu(bool open)
    {
        if (open && Mode == PoltrMode.hidden)
        {
            Mode = PoltrMode.mainPage;
            GameManager.Instance.Mode = GameManager.GameMode.phoneMenu;
        }
        if (!open)
        {
            if (Mode == PoltrMode.mainPage)
            {
                Mode = PoltrMode.hidden;
                GameManager.Instance.Mode = GameManager.GameMode.exploration;
            }
        }
    }

    /// <summary>
    /// Unlike OpenPhoneMenu, this closes from any page and never touches the game mode.
    /// </summary>
    public void OpenPhoneMenuWithoutChangingGameMode(bool open)
    {
        Debug.Log("--- Open Phone Menu");
        if (open && Mode == PoltrMode.hidden)
        {
            Mode = PoltrMode.mainPage;
        }
        if (!open)
        {
            Mode = PoltrMode.hidden;
            Debug.Log("------------ Close Phone Menu");
        }
    }

    /// <summary>
    /// Opens the menu in exploration and closes it in phoneMenu, waiting until the end of the frame
    /// before closing. Other game modes ignore the input.
    /// </summary>
    public async void OpenClosePhoneMenu(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            switch (GameManager.Instance.Mode)
            {
                case GameManager.GameMode.exploration:
                    OpenPhoneMenu(true);
                    break;
                case GameManager.GameMode.phoneMenu:
                    await UniTask.WaitForEndOfFrame();
                    OpenPhoneMenu(false);
                    break;
            }
        }
    }

    public void StartPoltrDialogue()
    {
        GameManager.Instance.dialogueManager.StartDialogue(dialogueTree, startNode);
    }




    /// <summary>
    /// Trigger name passed to each menu button's animator when it becomes usable.
    /// </summary>
    public string enablingParameter = "Enabling";
    /// <summary>
    /// The prompt is allowed only in exploration or loading, and is turned off when there is no
    /// GameManager.
    /// </summary>
    private void SetAnimatorBoolParameterGameModeAllowPrompt()
    {
        if (GameManager.Instance != null)
        {
            if (GameManager.Instance.Mode == GameManager.GameMode.exploration || GameManager.Instance.Mode == GameManager.GameMode.loading)
            {
                animator.SetBool("GameModeAllowPrompt", true);

                return;
            }
        }
        animator.SetBool("GameModeAllowPrompt", false);
    }
    /// <summary>
    /// Any switch into dialogue hides the phone.
    /// </summary>
    private void OnChangeMode()
    {
        if (GameManager.Instance.Mode == GameManager.GameMode.dialogue)
        {
            Mode = PoltrMode.hidden;
        }
    }
    /// <summary>
    /// The parameter is set at once because the event fires only on later changes. Handlers are
    /// removed in OnDisable, so re-enabling does not subscribe them twice. Initializing here stores
    /// the current flags as previous, so buttons that are already usable play no enabling
    /// animation.
    /// </summary>
    private void OnEnable()
    {
        SetAnimatorBoolParameterGameModeAllowPrompt();
        GameManager.Instance.GameModeChangeEvent += SetAnimatorBoolParameterGameModeAllowPrompt;
        GameManager.Instance.GameModeChangeEvent += OnChangeMode;

        InitializeMenuButtons();
    }
    private void OnDisable()
    {
        GameManager.Instance.GameModeChangeEvent -= SetAnimatorBoolParameterGameModeAllowPrompt;
        GameManager.Instance.GameModeChangeEvent -= OnChangeMode;
    }

    /// <summary>
    /// Highlighting a button makes it the first selected one, so it is selected again the next time
    /// the menu opens. Each MenuButton is turned into its ButtonPlus by the implicit conversion
    /// below.
    /// </summary>
    private void Start()
    {
        foreach (ButtonPlus button in menuButtons)
        {
            button.onHighlight.AddListener(()=> FirstSelectedButton = button);
        }
    }

    public void RingPrompt()
    {
        animator.SetTrigger("Ring");
    }

    /// <summary>
    /// When the argument does not parse as a number, the ring plays at once.
    /// </summary>
    public void RingPrompt(string delayArg)
    {
        float delay;
        if (delayArg.TryParseCommaDecimal(out delay))
        {
          StartCoroutine(RingPromptRoutine(delay));
        }
        else
        {
            RingPrompt();
        }
    }

    IEnumerator RingPromptRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        RingPrompt();
    }

    public ButtonPlus firstSelectedButton;
    /// <summary>
    /// Keeps the stored button while it is active and interactable. Otherwise it stores and returns
    /// the first usable menu button in list order, or null when none is usable.
    /// </summary>
    public ButtonPlus FirstSelectedButton
    {
        get
        {
            if (firstSelectedButton != null && firstSelectedButton.isActiveAndEnabled && firstSelectedButton.interactable)
            {
                return firstSelectedButton;
            }

            foreach (MenuButton button in menuButtons)
            {
                if (button.button.isActiveAndEnabled && button.button.interactable)
                {
                    firstSelectedButton = button.button;
                    return firstSelectedButton;
                }
            }

            return null;
        }
        set
        {
            firstSelectedButton = value;
        }
    }

    [System.Serializable]
    public class MenuButton
    {
        public ButtonPlus button;
        public SavableBool interactable;
        /// <summary>
        /// The previous value is saved under the flag's own location with ".previous" appended; for
        /// example "menu.cards" gives "menu.cards.previous".
        /// </summary>
        public string PreviousInteractableSaveLocation => interactable.saveLocation + ".previous";
        public bool Previousinteractable
        {
            // Reads false when no previous value was ever saved.
            get
            {
                bool result;
                if (GameManager.Instance.saveManager.HasBool(PreviousInteractableSaveLocation, out result))
                {
                    return result;
                }
                return false;
            }
            set
            {
                value.SaveAsSaveValue(PreviousInteractableSaveLocation);
            }
        }

        /// <summary>
        /// Copying the current value to previous means UpdateInteractable sees no change and sets
        /// the button directly, without an animation.
        /// </summary>
        public void Initialize()
        {
            Previousinteractable = interactable.Value;
            UpdateInteractable();
        }

        public void UpdateInteractable(MonoBehaviour monoBehaviour = null, string enablingParameter = null)
        {
            // The animation path needs a MonoBehaviour to run the coroutine, a trigger name, and a
            // saved flag that is true and differs from the previous value. Otherwise the button
            // simply takes the saved flag.
            if (!string.IsNullOrEmpty(enablingParameter) && monoBehaviour != null && interactable != Previousinteractable && interactable)
            {
                Debug.Log(button.name + " updated");
                monoBehaviour.StartCoroutine(EnablingAnimation(enablingParameter));
            }
            else
            {
                button.interactable = interactable;
            }
            // Previous is updated on both paths, so the animation plays once per change.
            Previousinteractable = interactable.Value;
        }

        IEnumerator EnablingAnimation(string enablingParameter)
        {
            // timePassed grows by each frame's deltaTime, so this loop waits about three seconds
            // for the button to become active, setting the trigger when it does.
            for (float targetTime = 3, timePassed = 0f; timePassed < targetTime; timePassed += Time.deltaTime)
            {
                if (button.isActiveAndEnabled)
                {
                    button.animator.SetTrigger(enablingParameter);
                    break;
                }
                yield return new WaitForEndOfFrame();
            }

            // Waits with no time limit until the button is active, then sets the trigger.
            while (!button.isActiveAndEnabled)
            {
                yield return new WaitForEndOfFrame();
            }

            button.animator.SetTrigger(enablingParameter);
        }

        /// <summary>
        /// Lets a MenuButton be used wherever a ButtonPlus is expected, as in Start's loop.
        /// </summary>
        public static implicit operator ButtonPlus(MenuButton menuButton)
        {
            return menuButton.button;
        }
    }

    /// <summary>
    /// Setting true gives each button its saved flag again and reselects the first button. Setting
    /// false disables every button and clears the EventSystem selection if one of them held it.
    /// </summary>
    public bool MenuButtonsInterractable
    {
        get
        {
            return menButtonsInterractable;
        }
        set
        {
            menButtonsInterractable = value;
            if (value)
            {
                foreach (var button in menuButtons)
                {
                    button.button.interactable = button.interactable;
                }
                SetFirstSelected();
            }
            else
            {
                foreach (var button in menuButtons)
                {
                    ButtonPlus b = button.button;
                    b.interactable = false;
                    if (EventSystem.current.currentSelectedGameObject == b.gameObject) EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }
    }

    bool menButtonsInterractable = true;

    public Animator animator;


    public DialogueTree dialogueTree;
    public string startNode;
    public List<MenuButton> menuButtons;
    public GraphicRaycaster canvasGraphicRaycaster;

    public void InitializeMenuButtons()
    {
        foreach (var button in menuButtons)
        {
            button.Initialize();
        }
    }


    public void UpdateMenuButtonsInteractable()
    {
        foreach (var button in menuButtons)
        {
            button.UpdateInteractable(this, enablingParameter);
        }
    }

    /// <summary>
    /// Matches the button's GameObject name without regard to case, so "Cards" matches "cards".
    /// Only the first match is changed. Its saved flag is set to true and the update may play the
    /// enabling animation.
    /// </summary>
    public void ActivateMenuButton(string buttonName)
    {
        string lowerName = buttonName.ToLower();
        foreach (var button in menuButtons)
        {
            if (button.button.name.ToLower() == lowerName)
            {
                button.interactable.Value = true;
                button.UpdateInteractable(this, enablingParameter);
                return;
            }
        }
        Debug.Log("No MenuButton matches the name " + buttonName);
    }

    public void SetFirstSelected()
    {
        
        // No selection is made while the canvas ignores raycasts, or when no menu button is usable.
        if (canvasGraphicRaycaster.enabled && FirstSelectedButton != null)
        {
            FirstSelectedButton.Select();
        }
    }

    /// <summary>
    /// The order gives the animator State values 0 to 4 used by Mode.
    /// </summary>
    public enum PoltrMode
    {
        hidden,
        mainPage,
        pictures,
        cards,
        spookypedia
    }
}
