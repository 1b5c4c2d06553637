using System.Collections.Generic;
using UnityEngine;

public class SimpleChoiceBox : MonoBehaviour
{
    public GameObject optionsContainer; // Reference to the container of the response options
    public List<ButtonPlus> options; // List of response options
    public void DisplayChoices(DialogueBranchInfo dialogueBranchInfo)
    {
        optionsContainer.SetActive(true);
        for (int i = 0; i < options.Count; i++)
        {
            // Choices beyond options.Count get no button, and buttons beyond the choice count are
            // hidden.
            if (i < dialogueBranchInfo.definitive.Count)
            {
                options[i].gameObject.SetActive(true);
                // Each visible button shows its choice line localized through the branch's
                // stringTable.
                options[i].label.text = dialogueBranchInfo.definitive[i].LocalizedChoiceLine(dialogueBranchInfo.stringTable);
            }
            else
            {
                options[i].gameObject.SetActive(false);
            }
        }
        // The first option is then selected through SelectWhenActive with 1f.
        options[0].SelectWhenActive(1f);
    }

    public void HideChoices()
    {
        optionsContainer.SetActive(false);
    }
}
