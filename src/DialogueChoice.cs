/*
 * One selectable dialogue choice: its text, optional condition, active flag and the node it leads
 * to. ConditionResult lets callers treat a choice with no condition as always available.
 */
using UnityEngine;
using UnityEngine.Localization;

public class DialogueChoice : ScriptableObject, ICopyable<DialogueChoice>
{
    [HideInInspector] public string ID;
    
    public bool isConditionnal = false;
    public Condition condition;
    [TextArea(1, 2)] public string choiceLine;

    [HideInInspector] public BaseNode.Output output;

    public bool isActive = true;
    
    public bool ConditionResult
    {
        get
        {
            // A missing condition counts as passed, even when isConditionnal is set.
            if (!isConditionnal || condition == null)
                return true;
            return condition.Result;
        }
    }

    public string LocalizedChoiceLine(LocalizedStringTable stringTable)
    {
        return stringTable.GetString(ID, choiceLine);
    }

    public DialogueChoice Copy
    {
        get
        {
            // ID is not set on the copy, and the output holder is new but points at the same
            // target node.
            var c = CreateInstance<DialogueChoice>();
            c.name = this.name;
            c.isActive = isActive;
            c.isConditionnal = this.isConditionnal;
            c.condition = new Condition(this.condition);
            c.choiceLine = this.choiceLine;
            c.output = new BaseNode.Output(this.output.item);
            return c;
        }
    }
}
