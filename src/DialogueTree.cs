using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

/// <summary>
/// The node graph of a dialogue. Nodes are found by their object name, and their lines are read
/// from stringTable.
/// </summary>
[CreateAssetMenu(fileName = "NewDialogueTree", menuName = "Dialogue/Dialogue Tree")]
public class DialogueTree : ScriptableObject
{
    public LocalizedStringTable stringTable;
    public List<BaseNode> nodes = new List<BaseNode>();

    /// <summary>
    /// Exact match on the node name; null entries are skipped and node is null on a miss.
    /// </summary>
    public bool HasNodeNamed(string nodeName, out BaseNode node)
    {
        return nodes.Matches(nodeName, n => n.name, out node);
    }
}
