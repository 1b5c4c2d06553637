using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Store a pair of name - dialogueStarters. Let the user start a dialogue simply by calling the name
/// </summary>
public class DialogueStarterList : MonoBehaviour
{
    /// <summary>
    /// Lookup goes by the first item of each pair, through ContainsX.
    /// </summary>
    public List<Pair<string, DialogueStarter>> dialogues;

    public void StartDialogue(string dialogueName)
    {
        DialogueStarter dialogueStarter;
        if (dialogues.ContainsX(dialogueName, out dialogueStarter))
        {
            dialogueStarter.StartDialogue();
        }
        else
        {
            Debug.LogWarning(dialogueName + " doesn't exist in the dialogue list");
        }
    }

    /// <summary>
    /// Queues the named dialogue to start when the active one ends, rather than starting it now.
    /// </summary>
    public void SetReserveDialogue(string dialogueName)
    {
        DialogueStarter dialogueStarter;
        if (dialogues.ContainsX(dialogueName, out dialogueStarter))
        {
            DialogueStarter.SetReserveDialogue(dialogueStarter);
        }
        else
        {
            Debug.LogWarning(dialogueName + " doesn't exist in the dialogue list");
        }
    }
}
