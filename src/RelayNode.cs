/*
 * A node that forwards to a target node named by string, with differentTree and dialogueTree
 * letting the target sit in another tree; Copy shares the tree reference and requires output to be
 * non-null.
 */
using Sirenix.OdinInspector;

public class RelayNode : BaseNode
{
    public bool                differentTree = false;
    public DialogueTree   dialogueTree;
    public string             targetNode;

    public override BaseNode Copy
    {
        get
        {
            var c = CreateInstance<RelayNode>();
            c.name = this.name;
            c.position = this.position;
            c.output = new BaseNode.Output(this.output.item);
            c.differentTree = this.differentTree;
            c.dialogueTree = this.dialogueTree;
            c.targetNode = this.targetNode;
            return c;
        }
    }
}
