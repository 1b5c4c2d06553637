using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something in the world the player can talk to or inspect. Enabled instances are listed in
/// Instances, where InterractionManager picks the one whose DetectionTrigger is nearest.
/// </summary>
public abstract class DialogueInterraction : MonoBehaviour
{
    public static List<DialogueInterraction> Instances = new List<DialogueInterraction>();

    public DialogueStarter dialogueStarter;

    /// <summary>
    /// The trigger in world space.
    /// </summary>
    public abstract Box DetectionTrigger { get; }
    public virtual Vector3 PromptPosition => transform.position;

    public virtual void OnSelect() { }
    public virtual void OnDeselect() { }

    public virtual void StartDialogue() => dialogueStarter.StartDialogue();
    public void StartDialogue(DialogueType dialogueType) => dialogueStarter.StartDialogue(dialogueType);

    public virtual void OnEnable()
    {
        if (!Instances.Contains(this))
            Instances.Add(this);
    }
    public virtual void OnDisable()
    {
        Instances.Remove(this);
    }
}
