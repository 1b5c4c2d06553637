/*
 * A node that only carries free multiline text; Copy clones its name, position, link and text, and
 * like the other nodes requires output to be non-null.
 */
using UnityEngine;

public class CommentNode : BaseNode
{
    [Multiline] public string comment;

    public override BaseNode Copy
    {
        get
        {
            var c = CreateInstance<CommentNode>();
            c.name = this.name;
            c.position = this.position;
            c.output = new BaseNode.Output(this.output.item);
            c.comment = this.comment;
            return c;
        }
    }
}
