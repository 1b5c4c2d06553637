using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System;
using System.Collections.Generic;
using Yarn.Unity;
using Yarn;

namespace Yarn.Unity
{
    /// <summary>
    /// Represents a 'dialogue view' - an object in the scene that is
    /// responsible for presenting lines or options to the user, and indicating
    /// when the user is done with a line or has selected an option.
    /// </summary>
    public class CustomDialogueUI : DialogueUIBehaviour {

        /// <summary>
        /// A <see cref="Canvas"/> that contains the entire user
        /// interface for this dialogue view.
        /// </summary>
        /// <remarks>
        /// This object will be enabled when the dialogue is running,
        /// and disabled when the dialogue is not running.
        /// </remarks>
        public GameObject dialogueContainer;
        /// <summary>
        /// Used to start the conversation once the start hook finishes, and to clear
        /// IsDialogueRunning after the end hook.
        /// </summary>
        public CustomDialogueRunner dialogueRunner;
        /// <summary>
        /// A <see cref="ChoiceControl"/> that holds options of the current line
        /// </summary>
        /// <remarks>
        /// This object will be disabled when the line has no options
        /// </remarks>
        public ChoiceControl choiceControl;
        /// <summary>
        /// If true, the user indicated that they want to proceed to
        /// the next line in the conversation.
        /// </summary>
        /// <remarks>
        /// This value is set by <see cref="MarkLineComplete"/>, which
        /// is attached to the user interface's Continue button.
        /// </remarks>
        public bool userRequestedNextLine = false;
        /// <summary>
        /// This value indicates whether the dialogue has to stop <br/>
        /// until the dialogue is explictly asked to proceed through <see cref="userRequestedNextLine"/> value
        /// </summary>
        public bool proceed = false;

        // The action to take when the user has selected an option
        private Action<int> currentOptionSelectionHandler;

        // Whether we're waiting for an option to be selected
        private bool waitingForOptionSelection = false;

        [Space]
        [Header("Events")]
        public UnityEvent onDialogueStart;
        /// <summary>
        /// Each waitProceed flag pairs with the event above it. When true, the event is raised and
        /// the flow waits until Proceed is called. When false, the event fires and the flow goes on
        /// in the same frame.
        /// </summary>
        public bool waitProceedOnDialogueStart;
        public UnityEvent onDialogueEnd;
        public bool waitProceedOnDialogueEnd;
        public UnityEvent onLineStart;
        public bool waitProceedOnLineStart;
        public UnityEvent onLineFinishDisplaying;
        public bool waitProceedOnLineFinishDisplaying;
        public CustomDialogueRunner.StringUnityEvent onLineUpdate;
        public bool waitProceedOnLineUpdate;
        public UnityEvent onLineEnd;
        public bool waitProceedOnLineEnd;
        public UnityEvent onOptionsStart;
        public bool waitProceedOnOptionsStart;
        public UnityEvent onOptionsEnd;
        public bool waitProceedOnOptionsEnd;
        public CustomDialogueRunner.StringUnityEvent onCommand;

        internal void Awake() {
            // Start by hiding the container, line and option buttons
            if (dialogueContainer != null)
                dialogueContainer.SetActive(false);
        }

        /// <see cref="DialogueUIBehaviour.RunLine"/>
        public override Yarn.Dialogue.HandlerExecutionType RunLine(Line line, ILineLocalisationProvider localisationProvider, Action onLineComplete)
        {
            // Run the line as a Unity coroutine (ie allow it to take more than
            // one frame)
            StartCoroutine(DoRunLine(line, localisationProvider, onLineComplete));
            // The runner stays paused until DoRunLine calls onLineComplete at its very end.
            return Yarn.Dialogue.HandlerExecutionType.PauseExecution;
        }

        /// <summary>
        /// The order is: line start, text update, finish displaying, wait for the user, line end,
        /// then complete. Each hook may hold the flow through proceed when its waitProceed flag is
        /// set.
        /// </summary>
        private IEnumerator DoRunLine (Line line, ILineLocalisationProvider localisationProvider, Action onComplete)
        {
            if (waitProceedOnLineStart)
            {
                // proceed is cleared before the event is raised. A Proceed call made by a listener
                // during the event still counts, and a leftover true from an earlier hook cannot
                // skip this wait.
                proceed = false;
                onLineStart?.Invoke();
                yield return new WaitUntil(() => proceed);
            } else
                onLineStart?.Invoke();

            // When the user indicates that they want to proceed without waiting
            userRequestedNextLine = false;

            string text = localisationProvider.GetLocalisedTextForLine(line);
            // A line without localised text falls back to its ID, so it still shows something
            // instead of passing null on.
            if (text == null)
            {
                Debug.LogWarning($"Line {line.ID} doesn't have any localised text.");
                text = line.ID;
            }

            if (waitProceedOnLineUpdate)
            {
                proceed = false;
                onLineUpdate?.Invoke(text);
                yield return new WaitUntil(() => proceed);
            } else
                onLineUpdate?.Invoke(text);
                
            // Cleared again after the update hook, so a continue press made while that hook was
            // waiting does not skip the line.
            userRequestedNextLine = false;


            if (waitProceedOnLineFinishDisplaying)
            {
                proceed = false;
                onLineFinishDisplaying?.Invoke();
                yield return new WaitUntil(() => proceed);
            } else
                onLineFinishDisplaying?.Invoke();

            // Wait until the user indicated that they're finished.
            yield return new WaitUntil(() => userRequestedNextLine);
            // Lets the frame that received the continue press finish before the line-end hook
            // runs.
            yield return new WaitForEndOfFrame();


            // userRequestedNextLine stays true after the wait above. The final wait therefore
            // returns at once unless a line-end listener clears it.
            if (waitProceedOnLineEnd)
            {
                proceed = false;
                onLineEnd?.Invoke();
                yield return new WaitUntil(() => proceed);
            } else
                onLineEnd?.Invoke();

            // Wait until the user indicates that they want to proceed
            yield return new WaitUntil(()=> userRequestedNextLine);

            // Inform the Dialogue Runner that we are indeed done
            onComplete();
        }

        /// <see cref="DialogueUIBehaviour.RunOptions"/>
        public override void RunOptions(OptionSet optionSet, ILineLocalisationProvider localisationProvider, Action<int> onOptionSelected)
        {

            // Run the options as a Unity coroutine
            StartCoroutine(DoRunOptions(optionSet, localisationProvider, onOptionSelected));
        }

        /// <summary>
        /// onOptionsStart is expected to present the choices. SelectOption ends the polling loop,
        /// so onOptionsEnd runs on the frame after a choice is made.
        /// </summary>
        private IEnumerator DoRunOptions(OptionSet optionsCollection, ILineLocalisationProvider localisationProvider, Action<int> selectOption)
        {
            waitingForOptionSelection = true;
            currentOptionSelectionHandler = selectOption;
            onOptionsStart?.Invoke();

            // Wait until the user's selected an option
            while (waitingForOptionSelection)
            {
                // Checks once per frame.
                yield return null;
            }

            // Hide all the buttons
            choiceControl.HideButtons();
            onOptionsEnd?.Invoke();
        }

        /// <summary>Run a command from the dialogue</summary>
        /// <inheritdoc cref="DialogueUIBehaviour.RunCommand"/>
        public override Yarn.Dialogue.HandlerExecutionType RunCommand(Command command, Action onCommandComplete)
        {
            onCommand?.Invoke(command.Text);
            // Commands never pause the runner. Any work started by onCommand listeners runs
            // alongside the dialogue.
            return Yarn.Dialogue.HandlerExecutionType.ContinueExecution;
        }

        /// <see cref="DialogueUIBehaviour.DialogueStarted"/>
        public override void DialogueStarted() {
            // Enable the dialogue controls.
            if (dialogueContainer != null)
                dialogueContainer.SetActive(true);
            // The container is shown before onDialogueStart, and the runner only continues after
            // that hook and the end of the frame.
            StartCoroutine(DialogueHasStarted());
        }

        /// <see cref="DialogueUIBehaviour.DialogueComplete"/>
        public override void DialogueComplete() {
            StartCoroutine(DialogueCompleted());
        }

        private IEnumerator DialogueHasStarted()
        {
            if (waitProceedOnDialogueStart)
            {
                proceed = false;
                onDialogueStart?.Invoke();
                yield return new WaitUntil(() => proceed);
            } else
                onDialogueStart?.Invoke();

            yield return new WaitForEndOfFrame();
            dialogueRunner.ContinueDialogue();
        }
        private IEnumerator DialogueCompleted() {

            if (waitProceedOnDialogueEnd)
            {
                proceed = false;
                onDialogueEnd?.Invoke();
                yield return new WaitUntil(() => proceed);
            }
            else
                onDialogueEnd?.Invoke();

            // The runner counts as running until the end hook, including any wait for Proceed, has
            // finished.
            dialogueRunner.IsDialogueRunning = false;

            // Hide the dialogue interface.
            if (dialogueContainer != null)
                dialogueContainer.SetActive(false);
        }

        /// <summary>
        /// Indicates to the dialogue UI that the user has selected an option.
        /// </summary>
        public void MarkLineComplete()
        {
            // Both waits in DoRunLine read this flag.
            userRequestedNextLine = true;
        }

        /// <summary>
        /// Indicates to the dialogue UI that it can continue.
        /// </summary>
        public void Proceed()
        {
            proceed = true;
        }
        /// <summary>
        /// Uses scaled time, so a zero timeScale holds the dialogue.
        /// </summary>
        public IEnumerator WaitThenProceed(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Proceed();
        }

        public void StartWaitThenProceed(float seconds)
        {
            StartCoroutine(WaitThenProceed(seconds));
        }

        /// <summary>
        /// Called by Buttons to make a selection.
        /// </summary>
        public void SelectOption(int optionID)
        {
            // Clicks that come in when no choice is pending are ignored, so a second click on the
            // same set of choices does nothing.
            if (waitingForOptionSelection == false)
            {
                Debug.LogWarning("An option was selected, but the dialogue UI was not expecting it.");
                return;
            }

            // Cleared before the handler runs, so a selection made from inside the handler is
            // rejected.
            waitingForOptionSelection = false;
            if (currentOptionSelectionHandler != null)
            {
                currentOptionSelectionHandler(optionID);
            }
        }

    }
}
