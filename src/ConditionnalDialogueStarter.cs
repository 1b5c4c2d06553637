using System;

/// <summary>
/// A dialogue that is only meant to start while condtion holds; the caller tests it.
/// </summary>
[Serializable]
public class ConditionnalDialogueStarter : DialogueStarter
{
    public Condition condtion;
}

/// <summary>
/// A dialogue behind a condition that can be switched off: without hasCondition it always meets
/// it.
/// </summary>
[Serializable]
public class ConditionnalDialogueStarter_Togglable : DialogueStarter
{
    public bool hasCondition;
    public Condition condtion;

    public ConditionnalDialogueStarter_Togglable() { }
    public ConditionnalDialogueStarter_Togglable(DialogueType dialogueType)
    {
        this.dialogueType = dialogueType;
    }

    public bool MeetsCondtion => !hasCondition || condtion;
}
