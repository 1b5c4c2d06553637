/*
 * An if element pairing a Condition with an output link; Copy gives the copy its own condition and
 * a new Output holder around the same target node.
 */
using UnityEngine;

public class VariableTest : DialogueElement
{
    public Condition condition = new Condition();
    [HideInInspector] public BaseNode.Output output;

    public override string Label => "if";

    public override DialogueElement Copy
    {
        get
        {
            var c = CreateInstance<VariableTest>();
            c.name = this.name;
            c.condition = new Condition(this.condition);
            c.output = new BaseNode.Output(this.output.item);
            return c;
        }
    }
}
