/*
 * Runs a dialogue tree as a chain of calls. StartDialogue validates the request and claims the
 * static activeDialogue slot, PlayNode dispatches on node type, PlayElement dispatches on element
 * type, and each Run method calls PlayNext when done, which advances to the next element or
 * follows the node's output. Because activeDialogue is static, only one dialogue runs at a time
 * across every DialogueManager instance. Many steps raise a DialogueUIManager event and, if the
 * matching waitProceedOn flag is set, poll the shared proceed flag each frame until UI code calls
 * Proceed, then clear it. Branches pause the chain until a choice method picks the next node, and
 * EndDialogue runs the queued end actions, frees the slot and starts any reserved dialogue.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine.InputSystem;


public partial class DialogueManager : MonoBehaviour
{
    #region Universal

    /// <summary>
    /// Tracks whether the show-UI event has been raised, so ShowDialogueBox and HideDialogueBox
    /// each fire their events only once per transition.
    /// </summary>
    private bool dialogueBoxDisplayed = false;

    public DialogueUIManager dialogueUIManager;

    /// <summary>
    /// Shared handshake flag: most waiting steps set it false, raise a UI event, then poll until
    /// Proceed sets it true, so a Proceed call that arrives before a step resets it is discarded.
    /// </summary>
    private bool proceed = false;
    public void Proceed() => proceed = true;

    /// <summary>
    /// Sets proceed after timeToWait seconds, letting a UI event handler release the current wait
    /// on a timer.
    /// </summary>
    public async void WaitAndProceed(float timeToWait)
    {
        await UniTask.WaitForSeconds(timeToWait);
        Proceed();
    }
    #endregion

    #region Play\Run

    private DialogueTree dialogueTree;
    private BaseNode _currentNode;
    /// <summary>
    /// Setting the node refreshes CurrentStringTable from dialogueTree, so dialogueTree must
    /// already point at the tree the node belongs to.
    /// </summary>
    private BaseNode CurrentNode
    {
        get => _currentNode;
        set {
            _currentNode = value;
            SetStringTable();
        }
    }

    public UnityEngine.Localization.LocalizedStringTable CurrentStringTable { get; private set; }

    void SetStringTable()
    {
        Debug.Log("Set dialogue tree \"" + dialogueTree.name + "\" with string table \"" + dialogueTree.stringTable + "\"");
        if (dialogueTree == null || dialogueTree.stringTable == null)
        {
            CurrentStringTable = null;
            return;
        }

        CurrentStringTable = dialogueTree.stringTable;
    }
    /// <summary>
    /// Position within the current DialogueNode's elements; reset to 0 by PlayNode and advanced
    /// through PlayNext.
    /// </summary>
    private int elementIndex;
    /// <summary>
    /// Static, so it is shared by every DialogueManager; it is set once a start passes validation
    /// and cleared near the end of EndDialogue.
    /// </summary>
    public static DialogueManager activeDialogue;

    #region elements' methods
    //class to store actions to do: when they've to wait to end the dialogue and wait to do the actions
    private struct EndDialogueAction
    {
        public bool waitForActionToEnd;
        public UnityEngine.Events.UnityAction action;

        public EndDialogueAction(bool waitForActionToEnd, UnityEngine.Events.UnityAction action)
        {
            this.waitForActionToEnd = waitForActionToEnd;
            this.action = action;
        }
    }
    /// <summary>
    /// Run in list order by EndDialogue; entry 0 is the starter's or the default end action, and
    /// EndDialogueAction commands are appended after it.
    /// </summary>
    private List<EndDialogueAction> endDialogueActions = new List<EndDialogueAction>();

    private DefineSpeaker currentDefineSpeaker;

    /// <summary>
    /// Set by RequestNextLine; RunDialogueLine clears it at several points so only a request made
    /// after the line finished displaying advances the line.
    /// </summary>
    public bool userRequestedNextLine;
    /// <summary>
    /// Debounce so several input callbacks in the same frame count as one request.
    /// </summary>
    private bool nextLineWasRequestedThisFrame;

    /// <summary>
    /// Built by SetChoices for the current branch; choice methods index into its lists, so it must
    /// belong to the branch currently shown.
    /// </summary>
    public DialogueBranchInfo dialogueBranchInfo;

    /// <summary>
    /// Guards MakeChoice and MakePictureChoice so a second click while a transition is waiting is
    /// ignored.
    /// </summary>
    private bool choiceInProcess;
    #endregion

    #endregion
    #region Start\End
    /// <summary>
    /// Null unless the current node is a non-empty DialogueNode; the clamp keeps an out-of-range
    /// index in bounds, e.g. index 5 in a 3-element node yields element 2.
    /// </summary>
    public DialogueElement CurrentElement => CurrentNode is DialogueNode node && node.elements != null && node.elements.Count > 0 ?
        node.elements[Mathf.Clamp(elementIndex, 0, node.elements.Count - 1)]
        : null;
    public void StartDialogue(DialogueTree dialogueTree, string nodeName) => StartDialogue(dialogueTree, nodeName, null);
    public void StartDialogue(DialogueStarter dialogueStarter, UnityEngine.Events.UnityAction endDialogueAction = null)
        => StartDialogue(dialogueStarter.dialogueTree, dialogueStarter.startNode, endDialogueAction);
    public static bool InDialogue => activeDialogue != null;
    /// <summary>
    /// Guards run in order (already in a dialogue, null tree, unknown node); any failure logs and
    /// returns before any state is changed.
    /// </summary>
    async void StartDialogue(DialogueTree dialogueTree, string nodeName, UnityEngine.Events.UnityAction endDialogueAction)
    {
        Debug.Log("Dialogue starting");

        if (InDialogue)
        {
            Debug.LogWarning("Already In Dialogue");
            return;
        }

        if (dialogueTree == null)
        {
            Debug.LogWarning("Cannot start dialogue from empty tree");
            return;
        }

        BaseNode node;

        if (!dialogueTree.HasNodeNamed(nodeName, out node))
        {
            Debug.LogWarning("No node named " + nodeName + " was found in the Dialogue Tree " + dialogueTree.name);
            return;
        }

        // Claimed before the optional start wait, so another StartDialogue during that wait is
        // rejected as already in dialogue.
        activeDialogue = this;

        endDialogueActions = new List<EndDialogueAction>();
        // default end dialogue action
        if (endDialogueAction == null)
        {
            // Without a caller action, the dialogue returns the game to exploration mode when it
            // ends.
            endDialogueAction = () => { GameManager.Instance.Mode = GameManager.GameMode.exploration; };
        }

        endDialogueActions.Add(new EndDialogueAction(false, endDialogueAction));

        // Modes already dialogue or tutorialDialogue are kept; tutorial becomes tutorialDialogue
        // and every other mode becomes dialogue.
        if (GameManager.Instance.Mode != GameManager.GameMode.dialogue && GameManager.Instance.Mode != GameManager.GameMode.tutorialDialogue)
        {
            // special case tutorial
            if (GameManager.Instance.Mode == GameManager.GameMode.tutorial)
            {
                GameManager.Instance.Mode = GameManager.GameMode.tutorialDialogue;
            }
            else
            {
                GameManager.Instance.Mode = GameManager.GameMode.dialogue;
            }
        }

        dialogueBoxDisplayed = false;
        proceed = false;
        dialogueUIManager.onDialogueStart.Invoke();

        Debug.Log("Dialogue Start");

        if (dialogueUIManager.waitProceedOnDialogueStart)
        {
            while (!proceed)
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            proceed = false;
        }

        // The tree must be assigned before CurrentNode, because the CurrentNode setter reads
        // dialogueTree to pick the string table.
        this.dialogueTree = dialogueTree;
        CurrentNode = node;
        PlayNode(node);
    }

    /// <summary>
    /// Raises the show event only while the box is hidden, so consecutive lines do not re-show it;
    /// the flag is set only after any proceed wait completes.
    /// </summary>
    public async Task ShowDialogueBox()
    {
        if (!dialogueBoxDisplayed)
        {
            proceed = false;
            dialogueUIManager.onShowDialogueUI.Invoke();

            if (dialogueUIManager.waitProceedOnShowDialogueUI)
            {
                while (!proceed)
                    await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

                proceed = false;
            }

            dialogueBoxDisplayed = true;
        }
    }

    /// <summary>
    /// Mirror of ShowDialogueBox: raises the bubble and UI hide events once, optionally waits for
    /// Proceed, then marks the box hidden so the next line shows it again.
    /// </summary>
    public async Task HideDialogueBox()
    {
        if (dialogueBoxDisplayed)
        {
            proceed = false;
            dialogueUIManager.onHideDialogueBubble.Invoke();
            dialogueUIManager.onHideDialogueUI.Invoke();

            if (dialogueUIManager.waitProceedOnHideDialogueUI)
            {
                while (!proceed)
                    await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

                proceed = false;
            }
            dialogueBoxDisplayed = false;
        }
    }

    /// <summary>
    /// A null node ends the dialogue, which is how PlayNext finishes after the last node; type
    /// matching is exact, so a non-null node of any other type starts nothing here.
    /// </summary>
    void PlayNode(BaseNode node)
    {
        CurrentNode = node;
        elementIndex = 0;
        if (node != null)
        {
            System.Type nodeType = node.GetType();
            if (nodeType == typeof(DialogueNode))
            {
                PlayDialogueNode(node as DialogueNode);
                return;
            }

            if (nodeType == typeof(RelayNode))
            {
                PlayRelayNode(node as RelayNode);
                return;
            }
        }
        else
        {
            EndDialogue();
        }
    }
    void PlayDialogueNode(DialogueNode dialogueNode)
    {
        Debug.Log("Play Dialogue Node: " + dialogueNode.name);

        // Records a first visit only: if the variable already exists it is left untouched.
        if (dialogueNode.saveNodeVisit)
        {
            string nodeVisitPath = dialogueNode.NodeVisitVariableName(dialogueTree);

            if (!GameManager.Instance.saveManager.HasVariable(nodeVisitPath))
            {
                GameManager.Instance.saveManager.SetVariable(nodeVisitPath);
                Debug.Log("Save node visit as: <color=blue>" + dialogueNode.NodeVisitVariableName(dialogueTree) + "</color>");
            }
        }

        elementIndex = 0;

        // An empty node has no element to play, so PlayNext moves straight to the node's output.
        if (CurrentElement == null)
            PlayNext();
        else
            PlayElement(CurrentElement);
    }

    void PlayRelayNode(RelayNode relayNode)
    {
        Debug.Log("Relay Node");

        // Switching the tree before PlayNode means the target node is looked up in, and its string
        // table taken from, the relay's tree.
        if (relayNode.differentTree)
            dialogueTree = relayNode.dialogueTree;

        BaseNode node;
        if (dialogueTree != null && dialogueTree.HasNodeNamed(relayNode.targetNode, out node))
        {
            Debug.Log("Relay Used");
            PlayNode(node);
            return;
        }

        Debug.Log("Relay Failed");
        EndDialogue();
    }

    /// <summary>
    /// Exact type dispatch; a null element or any unlisted element type ends the dialogue, and each
    /// Run method is responsible for continuing the chain.
    /// </summary>
    void PlayElement(DialogueElement element)
    {
        if (element == null)
        {
            EndDialogue();
            return;
        }
            

        System.Type elementType = element.GetType();
        if (elementType == typeof(DefineSpeaker))
        {
            RunDefineSpeaker(element as DefineSpeaker);
            return;
        }

        if (elementType == typeof(DialogueDisplay))
        {
            RunDialogueDisplay(element as DialogueDisplay);
            return;
        }

        if (elementType == typeof(DialogueLine))
        {
            RunDialogueLine(element as DialogueLine);
            return;
        }

        if (elementType == typeof(DialogueBranch))
        {
            // The current node's visit variable name is passed as the path under which
            // investigation choices are saved.
            RunDialogueBranch(element as DialogueBranch, CurrentNode.NodeVisitVariableName(dialogueTree));
            return;
        }

        if (elementType == typeof(SetVariable))
        {
            RunSetVariable(element as SetVariable);
            return;
        }

        if (elementType == typeof(VariableTest))
        {
            RunVariableTest(element as VariableTest);
            return;
        }

        if (elementType == typeof(DialogueWait))
        {
            RunDialogueWait(element as DialogueWait);
            return;
        }

        if (elementType == typeof(DialogueCommand))
        {
            RunDialogueCommand(element as DialogueCommand);
            return;
        }

        // if end dialogue
        EndDialogue();
    }

    /// <summary>
    /// Reports the next index in the current DialogueNode. Example: 3 elements at index 1 gives 2
    /// and true; at index 2 it gives 0 and false, so the caller follows the node output.
    /// </summary>
    bool HasNextElement(out int nextIndex)
    {
        if (CurrentNode.GetType() == typeof(DialogueNode))
        {
            DialogueNode diaNode = CurrentNode as DialogueNode;
            if (diaNode.elements != null && diaNode.elements.Count > 0 && elementIndex < diaNode.elements.Count - 1)
            {
                nextIndex = elementIndex + 1;
                Debug.Log("Element index: <color=green>" + nextIndex + "</color>");
                return true;
            }
        }

        nextIndex = 0;
        return false;
    }

    BaseNode NextNode
    {
        get
        {
            BaseNode nextNode = CurrentNode.output.item;
            if (nextNode != null)
            {
                Debug.Log("Next node: <color=blue>" + nextNode.name + "</color>");
            }
            else
            {
                Debug.Log("<color=red>No next node</color>");
            }

            return nextNode;
            
        }
    }

    /// <summary>
    /// The out argument writes straight into elementIndex; when there is no next element it becomes
    /// 0 and PlayNode loads the next node, or ends the dialogue on null.
    /// </summary>
    void PlayNext()
    {
        if (HasNextElement(out elementIndex))
             PlayElement(CurrentElement);
        else
             PlayNode(NextNode);
    }

    /// <summary>
    /// Stores the speaker for later lines, which pass it to onLineStart, then continues without
    /// waiting.
    /// </summary>
    void RunDefineSpeaker(DefineSpeaker defineSpeaker)
    {
        currentDefineSpeaker = defineSpeaker;

        if (defineSpeaker == null)
        {
            Debug.LogWarning("Define Speaker not found");
            PlayNext();
            return;
        }

        if (defineSpeaker.speakerType == DefineSpeaker.SpeakerType.Character)
        {
            if (defineSpeaker.speaker == null)
            {
                Debug.Log("Set speaker to character null");
            }
            else
            {
                Debug.Log("Set speaker to character " + defineSpeaker.speaker.Name);
            }
        }
        else
        {
            if (string.IsNullOrEmpty(defineSpeaker.speakerName))
            {
                Debug.Log("Set speaker name to null");
            }
            Debug.Log("Set speaker name to " + defineSpeaker.speakerName);
        }

        dialogueUIManager.onSpeakerChange.Invoke(defineSpeaker);

        PlayNext();
    }

    /// <summary>
    /// As async void, callers return at once and PlayNext runs only after any proceed wait.
    /// </summary>
    async void RunDialogueDisplay(DialogueDisplay dialogueDisplay)
    {
        if (dialogueDisplay == null)
        {
            Debug.LogWarning("Dialogue Display not found");
            PlayNext();
            return;
        }

        Debug.Log("Show " + dialogueDisplay.displayType.ToString());


        dialogueUIManager.onDisplayVisual.Invoke(dialogueDisplay);

        if (dialogueUIManager.waitProceedOnDisplayVisual)
        {
            while (!proceed)
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            proceed = false;
        }
        PlayNext();
    }

    public void RequestNextLine(InputAction action)
    {
        if (action.WasReleasedThisFrame())
            RequestNextLine();
    }

    public void RequestNextLine(InputAction.CallbackContext callbackContext)
    {
        if (callbackContext.action.WasReleasedThisFrame())
            RequestNextLine();
    }

    /// <summary>
    /// The debounce flag clears after the current frame's last late update, so at most one request
    /// counts per frame.
    /// </summary>
    public async void RequestNextLine()
    {
        if (nextLineWasRequestedThisFrame)
            return;

        nextLineWasRequestedThisFrame = true;
        userRequestedNextLine = true;
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        nextLineWasRequestedThisFrame = false;
    }

    async void RunDialogueLine(DialogueLine dialogueLine)
    {
        Debug.Log("Run Dialogue Line");

        // Shows the box again if an earlier wait or command hid it.
        await ShowDialogueBox();

        // Clearing the request here and again after the start wait discards input made before the
        // text is shown.
        proceed = false;
        userRequestedNextLine = false;

        dialogueUIManager.onLineStart.Invoke(currentDefineSpeaker);
        if (dialogueUIManager.waitProceedOnLineStart)
        {
            while (!proceed)
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            proceed = false;
        }

        userRequestedNextLine = false;

        // Carriage returns are stripped from the localized text before it reaches the UI.
        string line = dialogueLine.LocalizedLine(CurrentStringTable);
        line = line.Replace("\r", "");

        dialogueUIManager.onDisplayLine.Invoke(line);
        if (dialogueUIManager.waitProceedOnDisplayLine)
        {
            while (!proceed)
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            proceed = false;
        }

        dialogueUIManager.onLineFinishDisplaying.Invoke();
        Debug.Log("Line Finish Displaying");
        if (dialogueUIManager.waitProceedOnLineFinishDisplaying)
        {
            while (!proceed)
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            proceed = false;
        }

        // A request made while the line was still displaying is dropped, so the player must press
        // again after it finishes.
        userRequestedNextLine = false;

        // Waits with no timeout until RequestNextLine is called.
        while (!userRequestedNextLine)
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

        userRequestedNextLine = false;

        dialogueUIManager.onLineEnd.Invoke();
        Debug.Log("Line End");

        if (dialogueUIManager.waitProceedOnLineEnd)
        {
            while (!proceed)
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            proceed = false;
        }

        PlayNext();
    }

    /// <summary>
    /// True when the current branch offers a quit node.
    /// </summary>
    public bool hasQuit => dialogueBranchInfo.quit != null;

    void SetChoices(DialogueBranch dialogueBranch, string savedInvestigationVariablePath)
    {
        dialogueBranchInfo = new DialogueBranchInfo(CurrentStringTable, dialogueBranch, savedInvestigationVariablePath);
    }

    /// <summary>
    /// Does not call PlayNext: the chain pauses here until a choice method or SkipChoice picks the
    /// next node.
    /// </summary>
    void RunDialogueBranch(DialogueBranch dialogueBranch, string savedInvestigationVariablePath)
    {
        Debug.Log("Run Dialogue Branch");

        SetChoices(dialogueBranch, savedInvestigationVariablePath);

        proceed = false;
        dialogueUIManager.onOptionsStart.Invoke(dialogueBranchInfo);
    }

    #region choice related methods (called by UI buttons)
    public void MakeDefinitiveChoice(int choiceIndex)
        => MakeChoice(dialogueBranchInfo.definitive[choiceIndex].output.item);

    /// <summary>
    /// choiceIndex is a position in the investigation list, mapped through investigationIndexes to
    /// the branch index. Example: visitedChoices "|0|" and index 2 removes "|2|" from
    /// alreadySeenChoices, makes visitedChoices "|0|2|" and saves; choosing it again skips the
    /// save.
    /// </summary>
    public void MakeInvestigationChoice(int choiceIndex)
    {
        int index = dialogueBranchInfo.investigationIndexes[choiceIndex];
        if (!dialogueBranchInfo.visitedChoices.Contains("|" + index + "|"))
        {
            dialogueBranchInfo.alreadySeenChoices = dialogueBranchInfo.alreadySeenChoices.Replace("|" + index + "|", "|");
            dialogueBranchInfo.visitedChoices += index + "|";
            dialogueBranchInfo.SaveInvestigationVariable();
        }
            
        MakeChoice(dialogueBranchInfo.investigation[choiceIndex].output.item);
    }

    /// <summary>
    /// Picks the first picture choice whose choiceLine equals pictureName, falling back to
    /// defaultPicture; if neither exists, nothing happens and the branch stays open.
    /// </summary>
    public async void MakePictureChoice(string pictureName)
    {
        if (choiceInProcess)
            return;
        BaseNode node = null;
        foreach (DialogueChoice pictureChoice in dialogueBranchInfo.pictures)
        {
            if (pictureChoice.choiceLine == pictureName)
            {
                node = pictureChoice.output.item;
                break;
            }
        }

        if (node == null)
            node = dialogueBranchInfo.defaultPicture;

        if (node != null)
        {
            choiceInProcess = true;
            proceed = false;
            dialogueUIManager.onPictureChoice.Invoke();
            if (dialogueUIManager.waitProceedOnPictureChoice)
            {
                while (!proceed)
                    await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

                proceed = false;
            }
            // Cleared before MakeChoice, which would otherwise reject the call on its own guard.
            choiceInProcess = false;
            MakeChoice(node);
        }
    }

    public void MakeQuitChoice()
        => MakeChoice(dialogueBranchInfo.quit);

    public void MakeQuitChoice(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Performed)
            MakeQuitChoice();
    }

    public void OpenPictureChoice(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Performed)
            GameManager.Instance.poltrManager.Mode = PoltrManager.PoltrMode.pictures;
    }

    /// <summary>
    /// Leaves the branch by following the current node's output instead of a choice.
    /// </summary>
    public void SkipChoice() => MakeChoice(NextNode);
    #endregion

    /// <summary>
    /// choiceInProcess is cleared after PlayNode returns, which covers the options-end wait and the
    /// synchronous start of the chosen node.
    /// </summary>
    async void MakeChoice(BaseNode choiceNode)
    {
        if (choiceInProcess)
            return;

        choiceInProcess = true;
        proceed = false;
        dialogueUIManager.onOptionsEnd.Invoke();
        if (dialogueUIManager.waitProceedOnOptionsEnd)
        {
            while(!proceed)
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            proceed = false;
        }

        PlayNode(choiceNode);
        choiceInProcess = false;
    }

    void RunSetVariable(SetVariable setVariable)
    {
        Debug.Log("Run Set Variable");

        setVariable.RunSetVariable();
        PlayNext();
    }

    void RunVariableTest(VariableTest variableTest)
    {
        Debug.Log("Run Variable Test");

        // A true condition jumps to the test's own output node, leaving the rest of this node's
        // elements unplayed; otherwise the next element runs.
        if (variableTest.condition.Result)
        {
            PlayNode(variableTest.output.item);
        }
        else
        {
            PlayNext();
        }
            
    }

    async void RunDialogueWait(DialogueWait dialogueWait)
    {
        Debug.Log("Run Dialogue Wait");

        // hideDialogueBox hides the whole UI and takes precedence; hideTextBox only hides the
        // bubble.
        if (dialogueWait.hideDialogueBox)
        {
            await HideDialogueBox();
        }
        else if (dialogueWait.hideTextBox)
        {
            dialogueUIManager.onHideDialogueBubble.Invoke();
        }

        await UniTask.WaitForSeconds(dialogueWait.duration);

        PlayNext();
    }

    async void RunDialogueCommand(DialogueCommand dialogueCommand)
    {
        Debug.Log("Run Dialogue Command");

        WaitableNamedEvent<string> command = default;

        WaitableNamedEvent<string> findCommand;

        // The global command manager is searched before the scene one, so a name present in both
        // resolves to the global command.
        if (GameManager.Instance.commandManager != null
            && GameManager.Instance.commandManager.commands.ContainsName(dialogueCommand.commandeName, out findCommand))
        {
            command = findCommand;
        }
        else if(SceneCommandManager.Instance != null
            && SceneCommandManager.Instance.commands.ContainsName(dialogueCommand.commandeName, out findCommand))
        {
            command = findCommand;
        }

        if (!string.IsNullOrEmpty(command.name))
        {
            switch (dialogueCommand.type)
            {
                case DialogueCommand.Type.ImmediateAction:
                    if (dialogueCommand.waitForActionToEnd)
                    {
                        if (dialogueCommand.hideDialogueBox)
                        {
                            await HideDialogueBox();
                        }

                        if (dialogueCommand.fadeToBlack)
                        {
                            await GameManager.Instance.transitionScreenManager.CloseScreen(TransitionScreenManager.TransitionType.Fade, false);
                        }
                    }

                    // Without waitForActionToEnd the returned task is not awaited and the dialogue
                    // continues at once.
                    var task = command.Invoke(dialogueCommand.parametre);

                    if (dialogueCommand.waitForActionToEnd)
                    {
                        await task;
                        if (dialogueCommand.fadeToBlack)
                        {
                            await GameManager.Instance.transitionScreenManager.OpenScreen(TransitionScreenManager.TransitionType.Fade);
                        }
                    }
                    break;
                case DialogueCommand.Type.EndDialogueAction:
                    // Deferred until EndDialogue, where a waiting action holds the end sequence
                    // until Proceed is called.
                    endDialogueActions.Add(new EndDialogueAction(dialogueCommand.waitForActionToEnd, () => { command.Invoke(dialogueCommand.parametre); }));
                    break;
            }
        }

        PlayNext();
    }

    #endregion

    #region Start\End
    /// <summary>
    /// Order matters: hide the box, raise onDialogueEnd, yield a frame, run end actions in order,
    /// then free activeDialogue and only then start the reserve, whose start would otherwise be
    /// rejected as already in dialogue.
    /// </summary>
    public async void EndDialogue()
    {
        Debug.Log("End Dialogue");

        await HideDialogueBox();

        proceed = false;
        dialogueUIManager.onDialogueEnd.Invoke();

        if (dialogueUIManager.waitProceedOnDialogueEnd)
        {
            while (!proceed)
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            proceed = false;
        }

        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);



        // An action with waitForActionToEnd blocks the next one until Proceed is called.
        foreach (var endDialogueAction in endDialogueActions)
        {
            endDialogueAction.action.Invoke();
            if (endDialogueAction.waitForActionToEnd)
            {
                while (!proceed)
                    await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
                    
                proceed = false;
            }
        }

        endDialogueActions = new List<EndDialogueAction>();

        activeDialogue = null;

        StartReserveDialogue();
    }
    #endregion

    #region Reserve dialogue
    /// <summary>
    /// A single static slot shared by all managers; setting it again replaces the previous starter.
    /// </summary>
    static DialogueStarter reserveDialogueStarter;

    public static void SetReserveDialogue(DialogueStarter dialogueStarter)
    {
        Debug.Log("Set reserve dialogue starter " +
            "Tree: <color=cyan>" + dialogueStarter.dialogueTree.name + "</color>" +
            " | " +
            "Start Node: <color=cyan>" + dialogueStarter.startNode + "</color>");
        reserveDialogueStarter = dialogueStarter;
    }

    /// <summary>
    /// Called at the end of EndDialogue; the starter's own dialogueType chooses which manager runs
    /// it.
    /// </summary>
    public static void StartReserveDialogue()
    {
        if (reserveDialogueStarter == null)
            return;

        // Cleared before the start call, so a reserve set while it starts is kept.
        DialogueStarter dialogueStarter = reserveDialogueStarter;
        reserveDialogueStarter = null;
        dialogueStarter.StartDialogue();
    }
    #endregion
    #region debug
    public DialogueStarter debugDialogueStarter;
    public void DebugMakePictureChoice(string pictureName)
    {
        // Only forwards while the current node is a ChoiceNode.
        if (CurrentNode != null && CurrentNode is ChoiceNode)
        {
            MakePictureChoice(pictureName);
        }
    }

    public void StartDebugDialogue()
    {
        StartDialogue(debugDialogueStarter);
    }
    #endregion
}
