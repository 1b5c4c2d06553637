/*
 * Holds the speaker and branching elements of a dialogue and the snapshot built when a branch is
 * reached. DialogueBranch stores three authored choice lists and its exit links.
 * DialogueBranchInfo filters these to the choices that are active and pass their conditions. It
 * also tracks investigation choices in a save variable of the form "_alreadySeen" + seen indexes +
 * "_visited" + visited indexes. InvestigationChoiceInfo pairs a choice with its index and seen
 * state, and the utility pulls the plain choices out of a set of them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Serialization;

#region DefineSpeaker

public class DefineSpeaker : DialogueElement
{
    public enum SpeakerType
    {
        Character,
        NameOnly
    }

    public SpeakerType speakerType = SpeakerType.Character;

    public Character speaker;
    public bool displayName = true;

    public string animation = "Null";

    public string speakerName;

    public override string Label => "웃";

    /// <summary>
    /// Character mode returns the assigned character's name, or an empty string when none is set;
    /// NameOnly returns the typed speakerName.
    /// </summary>
    public string GetName()
    {
        switch (speakerType)
        {
            case SpeakerType.Character:
                return speaker == null ? "" : speaker.name;
            case SpeakerType.NameOnly:
                return speakerName;
            default:
                return "";
        }
    }

    public override DialogueElement Copy
    {
        get
        {
            var c = CreateInstance<DefineSpeaker>();
            c.name = this.name;
            c.speakerType = this.speakerType;
            c.displayName = this.displayName;
            c.speaker = this.speaker;
            c.animation = this.animation;
            c.speakerName = this.speakerName;
            return c;
        }
    }
}

#endregion
				
#region DialogueBranch

public class DialogueBranch : DialogueElement
{
    public enum QuitType
    {
        Quit,
        Return
    }

    public BaseNode.Output defaultPicture;

    public QuitType quitType = QuitType.Quit;
    public BaseNode.Output quit;

    public override string Label => "?";

    /// <summary>
    /// Lists each choiceLine in quotes under a heading for each of the three lists, in the order
    /// definitive, investigation, pictures.
    /// </summary>
    public override string ToString()
    {
        var result = "---Choices---";
        result += "\n-Definitive";
        foreach (var dialogueChoice in Definitive)
        {
            result += "\n   \"" + dialogueChoice.choiceLine + "\"";
        }
        result += "\n-Investigation";
        foreach (var dialogueChoice in Investigation)
        {
            result += "\n   \"" + dialogueChoice.choiceLine + "\"";
        }
        result += "\n-Picutres";
        foreach (var dialogueChoice in Pictures)
        {
            result += "\n   \"" + dialogueChoice.choiceLine + "\"";
        }

        return result;
    }

    public List<DialogueChoice> Definitive = new List<DialogueChoice>();
    public List<DialogueChoice> Investigation = new List<DialogueChoice>();
    public List<DialogueChoice> Pictures = new List<DialogueChoice>();

    public override DialogueElement Copy
    {
        get
        {
            var c = CreateInstance<DialogueBranch>();
            c.name = this.name;
            // Copy requires defaultPicture and quit to be non-null, because .item is read on each.
            c.Definitive = this.Definitive.Copy();
            c.Investigation = this.Investigation.Copy();
            c.Pictures = this.Pictures.Copy();
            c.defaultPicture = new BaseNode.Output(this.defaultPicture.item);
            c.quitType = this.quitType;
            c.quit = new BaseNode.Output(this.quit.item);
            return c;
        }
    }
}

#endregion
				
#region DialogueBranchInfo

/// <summary>
/// Per-visit snapshot of a branch that keeps only valid choices; investigationIndexes[k] is the
/// position of investigation[k] in the authored Investigation list.
/// </summary>
[Serializable]
public class DialogueBranchInfo
{
    public LocalizedStringTable stringTable;
    public string             savedInvestigationVariablePath;
    public string             alreadySeenChoices;
    public string             visitedChoices;

    public List<DialogueChoice> definitive    = new List<DialogueChoice>();
    public List<DialogueChoice> investigation = new List<DialogueChoice>();
    public List<int>            investigationIndexes = new List<int>();
    public List<DialogueChoice> pictures      = new List<DialogueChoice>();

    public BaseNode                     defaultPicture;
    public BaseNode                     quit;
    public DialogueBranch.QuitType quitType = DialogueBranch.QuitType.Quit;

    public DialogueBranchInfo(LocalizedStringTable stringTable, DialogueBranch dialogueBranch, string savedInvestigationVariablePath)
    {
        this.stringTable = stringTable;
        this.savedInvestigationVariablePath = savedInvestigationVariablePath;
        definitive = GetValidChoices(dialogueBranch.Definitive);
        pictures   = GetValidChoices(dialogueBranch.Pictures);
        // The return value of HasString is ignored. The text it outputs decides below whether this
        // is a first visit (null or empty) or a saved state to parse.
        GameManager.Instance.saveManager.save.HasString(savedInvestigationVariablePath, out var savedInvestigationVariable);
        // Investigation is filtered only after the saved text is read, since
        // GetInvestigationChoices needs it.
        investigation = GetInvestigationChoices(dialogueBranch.Investigation, savedInvestigationVariable);
        defaultPicture = dialogueBranch.defaultPicture.item;
        quit = dialogueBranch.quit.item;
        quitType = dialogueBranch.quitType;
    }

    /// <summary>
    /// Keeps choices that are non-null, active and pass ConditionResult, in source order, and calls
    /// actionPerValidChoice with the source index of each kept choice. For [A, B inactive, C] it
    /// returns [A, C] and calls the action with 0 and 2.
    /// </summary>
    private List<DialogueChoice> GetValidChoices(List<DialogueChoice> sourceDialogueChoices, UnityAction<int> actionPerValidChoice = null)
    {
        var validChoices = new List<DialogueChoice>();
        if (sourceDialogueChoices.Count == 0)  return validChoices;
        
        for (var i = 0; i < sourceDialogueChoices.Count; i++)
        {
            if (sourceDialogueChoices[i] != null && sourceDialogueChoices[i].isActive && sourceDialogueChoices[i].ConditionResult)
            {
                validChoices.Add(sourceDialogueChoices[i]);
                actionPerValidChoice?.Invoke(i);
            }
        }
        return validChoices;
    }

    private List<DialogueChoice> GetInvestigationChoices(List<DialogueChoice> sourceInvestigationList, string savedInvestigationVariable)
    {
        // An empty list returns a new empty list and leaves alreadySeenChoices, visitedChoices and
        // investigationIndexes as they were, so nothing is saved.
        if (sourceInvestigationList.Count == 0) return new List<DialogueChoice>();
        
        if (string.IsNullOrEmpty(savedInvestigationVariable))
        {
            // First visit: the combined delegate records each valid index in investigationIndexes
            // and appends it to alreadySeenChoices. With valid indexes 0 and 2 the seen string is
            // "|0|2|", visited stays "|", and the saved value becomes
            // "_alreadySeen|0|2|_visited|".
            var validChoices = new List<DialogueChoice>();
            alreadySeenChoices = "|";
            visitedChoices     = "|";
            investigationIndexes = new List<int>();
            var action = new UnityAction<int>(i => investigationIndexes.Add(i));
            action += i => alreadySeenChoices += i + "|";
            validChoices = GetValidChoices(sourceInvestigationList, action);
            SaveInvestigationVariable();
            return validChoices;
        }
        
        // Reads the text between "_alreadySeen" and the last "_visited" as the seen indexes, and
        // the text after the first "_visited" as the visited ones. For
        // "_alreadySeen|0|2|_visited|1|" these are "|0|2|" and "|1|". A missing marker yields an
        // empty string.
        var alreadySeenRegex = new Regex(@"(?:_alreadySeen)(.*)(?:_visited)");
        var alreadySeenMatch = alreadySeenRegex.Match(savedInvestigationVariable);
        alreadySeenChoices = alreadySeenMatch.Groups[1].Value;
        
        var visitedRegex     = new Regex(@"(?:_visited)(.*)$");
        var visitedMatch     = visitedRegex.Match(savedInvestigationVariable);
        visitedChoices = visitedMatch.Groups[1].Value;
        
        // On later visits the saved strings are kept as read and nothing is written here; only the
        // indexes are rebuilt for the choices that are valid now.
        investigationIndexes = new List<int>();
        return GetValidChoices(sourceInvestigationList, index =>
        {
            investigationIndexes.Add(index);
        });
    }

    public void SaveInvestigationVariable()
    {
        // With no path nothing is written; otherwise the two strings are joined in the same format
        // the parser above reads.
        if(string.IsNullOrEmpty(savedInvestigationVariablePath)) return;
        SaveSystem.SaveExtensions.SaveAsSaveValue("_alreadySeen"+alreadySeenChoices + "_visited" +visitedChoices, savedInvestigationVariablePath);
    }

    /// <summary>
    /// Picture choices are left out: true when there is at least one definitive or investigation
    /// choice.
    /// </summary>
    public bool HasNonPictureChoices
    {
        get
        {
            if(definitive.Count > 0)    return true;
            if(investigation.Count > 0) return true;
            return false;
        }
    }
}

#endregion
				
#region InvestigationChoiceInfo

[Serializable]
public struct InvestigationChoiceInfo
{
    public DialogueChoice dialogueChoice;
    public int index;
    public bool visited;
    public bool isNew;

    /// <summary>
    /// Plain data carrier; the constructor sets all four fields.
    /// </summary>
    public InvestigationChoiceInfo(DialogueChoice dialogueChoice, int index, bool visited, bool isNew)
    {
        this.dialogueChoice = dialogueChoice;
        this.index = index;
        this.visited = visited;
        this.isNew = isNew;
    }
}

public static class DialogueBranchInfoUtility
{
    /// <summary>
    /// Projects each info to its dialogueChoice through ExtractListFromCollection.
    /// </summary>
    public static List<DialogueChoice> dialogueChoices(this IEnumerable<InvestigationChoiceInfo> investigationChoiceInfos)
    {
        return investigationChoiceInfos.ExtractListFromCollection(item => item.dialogueChoice);
    }
}

#endregion
