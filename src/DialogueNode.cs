using System.Collections.Generic;

/// <summary>
/// The node that plays its elements in list order, then goes on to output.
/// </summary>
public class DialogueNode : BaseNode
{
    public bool saveNodeVisit = false;
    public List<DialogueElement> elements = new List<DialogueElement>();

    /// <summary>
    /// Each element is copied; guid and group are not.
    /// </summary>
    public override BaseNode Copy
    {
        get
        {
            var c = CreateInstance<DialogueNode>();
            c.name = this.name;
            c.position = this.position;
            c.output = new BaseNode.Output(this.output.item);
            c.saveNodeVisit = this.saveNodeVisit;
            c.elements = this.elements.Copy();
            return c;
        }
    }
}
