/*
 * A titled, positioned group; the constructor falls back to the title "Dialogue Group" and to the
 * zero vector when no name or position is given.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public struct DialogueGroup
{
    public string title;
    public Vector2 position;

    public DialogueGroup(string name = null, Vector2? position = null, List<BaseNode> nodes = null)
    {
        title = name ?? "Dialogue Group";
        this.position = position ?? Vector2.zero;
    }
}
