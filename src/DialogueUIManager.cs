/*
 * Inspector-configured hooks that DialogueManager raises at each stage of a dialogue. Each
 * UnityEvent paired with a waitProceedOn flag makes the manager pause after raising it until a
 * listener calls DialogueManager.Proceed, so UI work such as animations can finish before the
 * dialogue continues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class DialogueUIManager : MonoBehaviour
{
    public UnityEvent onAwake;

    public UnityEvent onDialogueStart;
    public bool waitProceedOnDialogueStart = false;

    public UnityEvent onDialogueEnd;
    public bool waitProceedOnDialogueEnd = false;

    public UnityEvent onShowDialogueUI;
    public bool waitProceedOnShowDialogueUI = false;

    public UnityEvent onHideDialogueUI;
    public bool waitProceedOnHideDialogueUI = false;

    public UnityEvent onHideDialogueBubble;

    public UnityEvent<DefineSpeaker> onSpeakerChange;

    public UnityEvent<DialogueDisplay> onDisplayVisual;
    public bool waitProceedOnDisplayVisual = false;

    public UnityEvent<DefineSpeaker> onLineStart;
    public bool waitProceedOnLineStart = false;

    public UnityEvent<string> onDisplayLine;
    public bool waitProceedOnDisplayLine = false;
    public UnityEvent onLineFinishDisplaying;
    public bool waitProceedOnLineFinishDisplaying = false;

    public UnityEvent onLineEnd;
    public bool waitProceedOnLineEnd = false;

    public UnityEvent<DialogueBranchInfo> onOptionsStart;
    public UnityEvent onPictureChoice;
    public bool waitProceedOnPictureChoice = false;

    public UnityEvent onOptionsEnd;
    public bool waitProceedOnOptionsEnd = false;

    public UnityEvent onHideText;
    public bool waitProceedOnHideText = false;
    /// <summary>
    /// Raises onAwake once when Unity wakes this component.
    /// </summary>
    internal void Awake()
    {
        onAwake.Invoke();
    }

    public IEnumerator DisplayLine(DialogueLine dialogueLine)
    {
        yield return null;
    }
}
