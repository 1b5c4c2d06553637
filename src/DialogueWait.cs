/*
 * A pause element holding a duration and two hiding flags; Copy duplicates all three along with
 * the name, and Label shows a two-line arrow glyph at half size.
 */
using Sirenix.OdinInspector;
using UnityEngine;

#region Wait

public class DialogueWait : DialogueElement
{
    public float duration;
    public bool hideDialogueBox = false;
    public bool hideTextBox = false;

    public override string Label => "<size=50%>▽\n▲";

    public override DialogueElement Copy
    {
        get
        {
            var c = CreateInstance<DialogueWait>();
            c.name = this.name;
            c.duration = this.duration;
            c.hideDialogueBox = this.hideDialogueBox;
            c.hideTextBox = this.hideTextBox;
            return c;
        }
    }
}

#endregion
