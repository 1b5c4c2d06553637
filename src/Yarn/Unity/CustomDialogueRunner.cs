using System;
using UnityEngine;
using UnityEngine.Events;

namespace Yarn.Unity
{
    /// <summary>
    /// Runs a Yarn program through a dialogue UI, keeping its variables in a variable storage.
    /// After DialogueStarted it waits: the UI calls ContinueDialogue once its start hook is done,
    /// and clears IsDialogueRunning once its end hook is done.
    /// </summary>
    public class CustomDialogueRunner : MonoBehaviour, ILineLocalisationProvider
    {
        [Serializable]
        public class StringUnityEvent : UnityEvent<string> { }

        public Program program;
        public string startNode = "Start";
        public bool startAutomatically;
        public DialogueUIBehaviour dialogueUI;
        public VariableStorageBehaviour variableStorage;
        public StringUnityEvent onNodeStart;
        public UnityEvent onDialogueComplete;

        public bool IsDialogueRunning { get; set; }

        private Dialogue dialogue;

        private void Start()
        {
            if (startAutomatically)
                StartDialogue(startNode);
        }

        public void StartDialogue(string nodeName)
        {
            if (IsDialogueRunning)
            {
                Debug.LogWarning($"Can't start node {nodeName}: a dialogue is already running.");
                return;
            }
            dialogue = new Dialogue(variableStorage)
            {
                lineHandler = line => dialogueUI.RunLine(line, this, ContinueDialogue),
                optionsHandler = options => dialogueUI.RunOptions(options, this, SelectOption),
                commandHandler = command => dialogueUI.RunCommand(command, ContinueDialogue),
                nodeStartHandler = node => onNodeStart?.Invoke(node),
                dialogueCompleteHandler = DialogueComplete
            };
            dialogue.SetProgram(program);
            if (!dialogue.NodeExists(nodeName))
            {
                Debug.LogError($"Can't start node {nodeName}: the program has no such node.");
                return;
            }
            dialogue.SetNode(nodeName);
            IsDialogueRunning = true;
            // No Continue here: the UI resumes the dialogue after its start hook.
            dialogueUI.DialogueStarted();
        }

        public void ContinueDialogue()
        {
            dialogue?.Continue();
        }

        private void SelectOption(int optionID)
        {
            dialogue.SetSelectedOption(optionID);
            ContinueDialogue();
        }

        private void DialogueComplete()
        {
            // IsDialogueRunning stays true until the UI's end hook has finished.
            dialogueUI.DialogueComplete();
            onDialogueComplete?.Invoke();
        }

        public string GetLocalisedTextForLine(Line line)
        {
            return program != null && program.Strings.TryGetValue(line.ID, out string text) ? text : null;
        }
    }
}
