/*
 * Extension method that maps each DialogueType value to the matching dialogue manager held by
 * GameManager.Instance, returning null for any value without a case.
 */
using UnityEngine;

public static class DailogueTypeUtility
{
    public static DialogueManager GetDialogueManager(this DialogueType dialogueType)
    {
        switch (dialogueType)
        {
            case DialogueType.Dialogue:
                return GameManager.Instance.dialogueManager;
            case DialogueType.SimpleDialogue:
                return GameManager.Instance.simpleDialogueManager;
            case DialogueType.CenterBox:
                return GameManager.Instance.centerDialogueBoxManager;
            default:
                return null;
        }
    }
}
