// Stand-in for Yarn Spinner v1's Unity side (headless; not Yarn Spinner's code): the base classes of a dialogue UI and
// of a variable storage, and the line text provider.
using System;
using UnityEngine;

namespace Yarn.Unity
{
    public interface ILineLocalisationProvider
    {
        /// The text of the line, or null when it has none.
        string GetLocalisedTextForLine(Line line);
    }

    /// Shows a runner's lines and options and runs its commands; calls back when the player is done.
    public abstract class DialogueUIBehaviour : MonoBehaviour
    {
        public virtual void DialogueStarted() { }
        public abstract Dialogue.HandlerExecutionType RunLine(Line line, ILineLocalisationProvider localisationProvider, Action onLineComplete);
        public abstract void RunOptions(OptionSet optionSet, ILineLocalisationProvider localisationProvider, Action<int> onOptionSelected);
        public abstract Dialogue.HandlerExecutionType RunCommand(Command command, Action onCommandComplete);
        public virtual void DialogueComplete() { }
    }

    /// Keeps the $variables of a runner's dialogue.
    public abstract class VariableStorageBehaviour : MonoBehaviour, IVariableStorage
    {
        public abstract Value GetValue(string variableName);
        public abstract void SetValue(string variableName, Value value);
        public abstract void ResetToDefaults();
    }
}
