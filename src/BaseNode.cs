/*
 * Defines the abstract graph node that dialogue nodes derive from, and ChoiceNode, which holds
 * lists of choices and the links used when leaving. Each node is a ScriptableObject with a
 * position, a group index and an Output, a serializable holder around a reference to the next
 * node. Copy builds a new instance of the same type with CreateInstance. The Output holders are
 * rebuilt but still point at the same target nodes, so a copy links into the existing graph rather
 * than duplicating it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseNode : ScriptableObject, ICopyable<BaseNode>
{
    /// <summary>
    /// Serializable holder of one link to another node; every Copy wraps the same target in a new
    /// holder.
    /// </summary>
    [Serializable]
    public class Output
    {
        public BaseNode item;
        public Output(BaseNode item) { this.item = item; }
    }

    // Do  not modify
    [HideInInspector] public string guid;
    [HideInInspector] public Vector2 position;
    [HideInInspector] public Output output;

    // Used to define in which groups the node is
    [HideInInspector] public int parentGroupIndex = -1;

    public abstract BaseNode Copy { get; }
    /// <summary>
    /// Builds a dotted key from the tree's name and this node's name, e.g. tree "Intro" and node
    /// "Start" give "Nodes.Intro.Start".
    /// </summary>
    public string NodeVisitVariableName(DialogueTree dialogueTree) => "Nodes." + dialogueTree.name + "." + name;
}

//------------------DIALOGUE NODES------------------//

public class ChoiceNode : BaseNode
{
    public enum QuitType
    {
        Quit,
        Return
    }

    public bool saveNodeVisit = false;

    public List<DialogueChoice> definitive    = new List<DialogueChoice>();
    public List<DialogueChoice> investigation = new List<DialogueChoice>();
    public List<DialogueChoice> pictures = new List<DialogueChoice>();
    public List<DialogueChoice> spookypediaArticles = new List<DialogueChoice>();

    public BaseNode.Output defaultPicture;

    public BaseNode.Output defaultSpookypediaArticle;

    public List<ChoiceNodeReference> choiceNodeReferences = new List<ChoiceNodeReference>();

    public QuitType quitType = QuitType.Quit;
    public BaseNode.Output quit;

    public override BaseNode Copy
    {
        get
        {
            // guid and parentGroupIndex are not set on the copy, so it starts with the field
            // defaults (parentGroupIndex -1).
            var c = CreateInstance<ChoiceNode>();
            c.name = this.name;
            c.position = this.position;
            // Reading .item throws if output, defaultPicture, defaultSpookypediaArticle or quit is
            // null, so all four must be assigned before copying.
            c.output = new BaseNode.Output(this.output.item);
            c.saveNodeVisit = this.saveNodeVisit;
            // The choice and reference lists are replaced through their Copy extension rather than
            // shared with the original.
            c.definitive = this.definitive.Copy();
            c.investigation = this.investigation.Copy();
            c.pictures = this.pictures.Copy();
            c.defaultPicture = new BaseNode.Output(this.defaultPicture.item);
            c.spookypediaArticles = this.spookypediaArticles.Copy();
            c.defaultSpookypediaArticle = new BaseNode.Output(this.defaultSpookypediaArticle.item);
            c.quitType = this.quitType;
            c.quit = new BaseNode.Output(this.quit.item);
            c.choiceNodeReferences = this.choiceNodeReferences.Copy();
            return c;
        }
    }
}
