/*
 * Defines the abstract DialogueElement base and three of its kinds: a named command with a
 * parameter and timing flags, a sprite or prefab display, and a text line. Each overrides Label
 * with a short rich-text glyph in place of the default, which is built from the asset name through
 * Nicified. Each implements Copy by creating a fresh instance with CreateInstance and copying its
 * fields. Object references such as sprites and prefabs are shared, not duplicated.
 */
using System;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Localization;

#region Command

public class DialogueCommand : DialogueElement
{
    public enum Type
    {
        ImmediateAction,
        EndDialogueAction
    }

    public Type type = Type.ImmediateAction;

    public string commandeName;
    public string parametre;

    public bool waitForActionToEnd;
    public bool hideDialogueBox;
    public bool fadeToBlack = false;

    public override string Label => "<size=120%>✧";

    public override DialogueElement Copy
    {
        get
        {
            // Every field is copied, so the copy runs the same command with the same type and
            // flags.
            var c = CreateInstance<DialogueCommand>();
            c.name = this.name;
            c.type = this.type;
            c.commandeName = this.commandeName;
            c.parametre = this.parametre;
            c.waitForActionToEnd = this.waitForActionToEnd;
            c.hideDialogueBox = this.hideDialogueBox;
            c.fadeToBlack = this.fadeToBlack;
            return c;
        }

    }
}

#endregion
				
#region DialogueDisplay

public class DialogueDisplay : DialogueElement
{
    public enum DisplayType
    {
        image,
        background
    }

    public DisplayType displayType;
    public Sprite      sprite;
    public GameObject  prefab;

    public override string Label => "<size=160%>❑</size>";
    
    public override DialogueElement Copy
    {
        get
        {
            var c = CreateInstance<DialogueDisplay>();
            c.name = this.name;
            c.displayType = this.displayType;
            c.prefab = this.prefab;
            c.sprite = this.sprite;
            return c;
        }
    }
}

#endregion
				
#region DialogueElement

public abstract class DialogueElement : ScriptableObject, ICopyable<DialogueElement>
{
    /// <summary>
    /// Default label for elements that do not override it.
    /// </summary>
    public virtual string Label => name.Nicified();
    public abstract DialogueElement Copy { get; }
}

#endregion
				
#region DialogueLine

public class DialogueLine : DialogueElement
{
    [HideInInspector] public string ID;
    [TextArea] public string line;

    public override string Label => "<size=75%><(···)</size>";

    /// <summary>
    /// Looks the line up in the table by ID, with line as the second argument, and logs the result
    /// before returning it.
    /// </summary>
    public string LocalizedLine(UnityEngine.Localization.LocalizedStringTable localizedStringTable)
    {
        var localizedLine = localizedStringTable.GetString(ID, line);
        Debug.Log(localizedLine);
        return localizedLine;
    }

    public DialogueLine(DialogueLine dialogueLine)
    {
        this.line = dialogueLine.line;
    }

    public override DialogueElement Copy
    {
        get
        {
            // Only name and line are copied; ID is left unset on the copy.
            var c = CreateInstance<DialogueLine>();
            c.name = this.name;
            c.line = this.line;
            return c;
        }
    }
}

#endregion
