/*
 * Points from a choice to a choice node, optionally in another tree and optionally behind a
 * condition; Copy gives a new instance that shares the target tree but has its own Condition
 * object.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class ChoiceNodeReference : ScriptableObject, ICopyable<ChoiceNodeReference>
{
    public DialogueTree targetTree;
    public bool isConditionnal = false;
    public Condition condition;
    public bool differentTree = false;
    public string targetChoiceNode;

    public ChoiceNodeReference Copy
    {
        get
        {
            var c = CreateInstance<ChoiceNodeReference>();
            c.name = this.name;
            c.isConditionnal = isConditionnal;
            // A null condition comes back as a new default Condition, so the copy always has a
            // non-null condition.
            c.condition = new Condition(this.condition);
            c.differentTree = differentTree;
            c.targetTree = targetTree;
            c.targetChoiceNode = targetChoiceNode;
            return c;
        }
    }
}
