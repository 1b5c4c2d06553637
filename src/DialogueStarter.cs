/*
 * Serializable description of a dialogue to launch: tree, start node, manager type and the game
 * mode to restore afterwards. StartDialogue raises startDialogueEvent, combines the caller's end
 * action with OnDialogueEnd, and hands both to the DialogueManager for the chosen type, which runs
 * them once the dialogue ends. The shorter overloads only fill in the type or the action.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class DialogueStarter
{
    [SerializeField]
    public DialogueTree dialogueTree;
    [SerializeField]
    public string startNode = "Start";
    [SerializeField]
    public DialogueType dialogueType;
    [SerializeField]
    public GameManager.GameMode gameModeOnDialogueEnd = GameManager.GameMode.exploration;

    // event at dialogue start (before the node starts)
    public UnityEvent startDialogueEvent;
    // event after dialogue end (after the node ends)
    public UnityEvent endDialogueEvent;


    public DialogueStarter() { }
    /// <summary>
    /// Copy constructor; the tree and UnityEvent references are shared with source, not duplicated.
    /// </summary>
    public DialogueStarter(DialogueStarter source)
    {
        dialogueTree = source.dialogueTree;
        startNode = source.startNode;
        dialogueType = source.dialogueType;
        gameModeOnDialogueEnd = source.gameModeOnDialogueEnd;
        startDialogueEvent = source.startDialogueEvent;
        endDialogueEvent = source.endDialogueEvent;
    }

    /// <summary>
    /// Becomes part of the manager's end action, so it replaces the manager's default switch to
    /// exploration with gameModeOnDialogueEnd and then raises endDialogueEvent.
    /// </summary>
    void OnDialogueEnd()
    {
        GameManager.Instance.Mode = gameModeOnDialogueEnd;
        endDialogueEvent.Invoke();
    }

    public void StartDialogue(DialogueType dialogueType, UnityAction endDialogueAction)
    {
        startDialogueEvent.Invoke();

        if (endDialogueAction == null)
        {
            endDialogueAction = OnDialogueEnd;
        }
        else
        {
            // Appended to the caller's delegate, so the caller's action runs first, then
            // OnDialogueEnd.
            endDialogueAction += OnDialogueEnd;
        }

        // A type with no case starts nothing, and a start the manager rejects (for example while
        // another dialogue runs) still has raised startDialogueEvent above.
        switch (dialogueType)
        {
            case DialogueType.Dialogue:
                GameManager.Instance.dialogueManager.StartDialogue(this, endDialogueAction);
                break;
            case DialogueType.SimpleDialogue:
                GameManager.Instance.simpleDialogueManager.StartDialogue(this, endDialogueAction);
                break;
            case DialogueType.CenterBox:
                GameManager.Instance.centerDialogueBoxManager.StartDialogue(this, endDialogueAction);
                break;
        }
    }

    public void StartDialogue() => StartDialogue(dialogueType, null);
    public void StartDialogue(DialogueType dialogueType) => StartDialogue(dialogueType, null);
    public void StartDialogue(UnityAction endDialogueAction) => StartDialogue(dialogueType, endDialogueAction);
    public void StartClassicDialogue(UnityAction endDialogueAction = null) => StartDialogue(DialogueType.Dialogue, endDialogueAction);
    public void StartSimpleDialogue(UnityAction endDialogueAction = null) => StartDialogue(DialogueType.SimpleDialogue, endDialogueAction);
    public void StartCenterBoxDialogue(UnityAction endDialogueAction = null) => StartDialogue(DialogueType.CenterBox, endDialogueAction);

    public static void SetReserveDialogue(DialogueStarter dialogueStarter)
    {
        DialogueManager.SetReserveDialogue(dialogueStarter);
    }
}
