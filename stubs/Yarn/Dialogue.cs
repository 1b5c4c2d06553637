// Stand-in for Yarn Spinner v1's core types (headless; not Yarn Spinner's code): values, lines, options, commands and
// a plain dialogue that steps through a program of named nodes (no Yarn compiler, no virtual machine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Yarn
{
    /// A Yarn value: a number (float), a string, a bool or null.
    public class Value
    {
        public enum Type { Number, String, Bool, Null }

        public Type type { get; }
        readonly float number;
        readonly string text;
        readonly bool boolean;

        public Value(object value)
        {
            switch (value)
            {
                case null: type = Type.Null; break;
                case Value v: type = v.type; number = v.number; text = v.text; boolean = v.boolean; break;
                case string s: type = Type.String; text = s; break;
                case bool b: type = Type.Bool; boolean = b; break;
                case float or double or int or long: type = Type.Number; number = Convert.ToSingle(value); break;
                default: throw new ArgumentException("A Yarn value is a number, a string, a bool or null, not " + value.GetType());
            }
        }

        public bool AsBool => type switch
        {
            Type.Number => number != 0 && !float.IsNaN(number),
            Type.String => !string.IsNullOrEmpty(text),
            Type.Bool => boolean,
            _ => false
        };

        public float AsNumber => type switch
        {
            Type.Number => number,
            Type.String => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0,
            Type.Bool => boolean ? 1 : 0,
            _ => 0
        };

        public string AsString => type switch
        {
            Type.Number => number.ToString(CultureInfo.InvariantCulture),
            Type.String => text,
            Type.Bool => boolean ? "True" : "False",
            _ => "null"
        };

        public override string ToString() => AsString;
    }

    /// A line to show, known by its ID; its text comes from a localisation provider.
    public struct Line
    {
        public string ID;
        public Line(string id) => ID = id;
    }

    /// The options offered at one point of the dialogue; the chosen ID goes to Dialogue.SetSelectedOption.
    public struct OptionSet
    {
        public struct Option
        {
            public Line Line;
            public int ID;
            public Option(Line line, int id) { Line = line; ID = id; }
        }

        public Option[] Options;
        public OptionSet(Option[] options) => Options = options;
    }

    /// A command for the game, e.g. "wait 2".
    public struct Command
    {
        public string Text;
        public Command(string text) => Text = text;
    }

    /// Where a dialogue reads and writes its $variables.
    public interface IVariableStorage
    {
        Value GetValue(string variableName);
        void SetValue(string variableName, Value value);
    }

    /// A dialogue program: named nodes, each a list of steps, and the text of each line ID.
    public class Program
    {
        public Dictionary<string, Step[]> Nodes = new Dictionary<string, Step[]>();
        public Dictionary<string, string> Strings = new Dictionary<string, string>();
    }

    /// One step of a node: a line, an option set, a command, a variable set, a block run when a variable is true, or a
    /// jump to another node.
    public sealed class Step
    {
        internal enum Kind { Line, Options, Command, Set, If, Jump }

        internal readonly Kind kind;
        /// The line ID, command text, variable name or node name.
        internal readonly string text;
        internal readonly Value value;
        internal readonly Step[] steps;
        internal readonly (string lineID, Step[] steps)[] options;

        Step(Kind kind, string text, Value value = null, Step[] steps = null, (string, Step[])[] options = null)
        {
            this.kind = kind;
            this.text = text;
            this.value = value;
            this.steps = steps;
            this.options = options;
        }

        public static Step Line(string lineID) => new Step(Kind.Line, lineID);
        public static Step Command(string text) => new Step(Kind.Command, text);
        public static Step Set(string variable, object value) => new Step(Kind.Set, variable, new Value(value));
        public static Step If(string variable, params Step[] steps) => new Step(Kind.If, variable, steps: steps);
        public static Step Jump(string node) => new Step(Kind.Jump, node);
        /// Each option is the ID of its line and the steps it leads to (Option(lineID, node) for a jump).
        public static Step Options(params (string lineID, Step[] steps)[] options) => new Step(Kind.Options, null, options: options);
        public static (string, Step[]) Option(string lineID, string node) => (lineID, new[] { Jump(node) });
    }

    /// Runs a program: each step calls its handler; a line or command handler that answers PauseExecution holds the
    /// dialogue until Continue(), and an option set holds it until SetSelectedOption(id) and then Continue().
    public class Dialogue
    {
        public enum HandlerExecutionType { PauseExecution, ContinueExecution }
        enum State { Stopped, Paused, Running, WaitingForOption }

        sealed class Frame
        {
            public readonly Step[] steps;
            public int next;
            public Frame(Step[] steps) => this.steps = steps;
        }

        public Func<Line, HandlerExecutionType> lineHandler;
        public Action<OptionSet> optionsHandler;
        public Func<Command, HandlerExecutionType> commandHandler;
        public Action<string> nodeStartHandler;
        public Action<string> nodeCompleteHandler;
        public Action dialogueCompleteHandler;

        readonly IVariableStorage storage;
        readonly Stack<Frame> frames = new Stack<Frame>();
        Program program;
        string currentNode;
        Step[][] pendingOptions;
        State state;
        bool running;

        public Dialogue(IVariableStorage storage) => this.storage = storage;

        public void SetProgram(Program program) => this.program = program;

        public bool NodeExists(string node) => node != null && program != null && program.Nodes.ContainsKey(node);

        /// Drops whatever was running; the node is entered at the next Continue().
        public void SetNode(string node)
        {
            if (!NodeExists(node)) throw new ArgumentException($"No node named '{node}'");
            frames.Clear();
            currentNode = null;
            frames.Push(new Frame(new[] { Step.Jump(node) }));
            state = State.Paused;
        }

        /// Goes on from a pause; does nothing while running, waiting for an option or stopped.
        public void Continue()
        {
            if (state != State.Paused) return;
            state = State.Running;
            if (!running) Run();
        }

        public void SetSelectedOption(int optionID)
        {
            if (state != State.WaitingForOption) throw new InvalidOperationException("No option is awaited");
            if (optionID < 0 || optionID >= pendingOptions.Length) throw new ArgumentOutOfRangeException(nameof(optionID));
            frames.Push(new Frame(pendingOptions[optionID]));
            pendingOptions = null;
            state = State.Paused;
        }

        void Run()
        {
            running = true;
            try
            {
                while (state == State.Running)
                {
                    if (frames.Count == 0)
                    {
                        state = State.Stopped;
                        LeaveNode();
                        dialogueCompleteHandler?.Invoke();
                        break;
                    }
                    var frame = frames.Peek();
                    if (frame.next >= frame.steps.Length) { frames.Pop(); continue; }
                    var step = frame.steps[frame.next++];
                    switch (step.kind)
                    {
                        case Step.Kind.Line:
                            // Paused first, so that a handler calling Continue() before it returns is not lost.
                            state = State.Paused;
                            if (lineHandler(new Line(step.text)) == HandlerExecutionType.ContinueExecution && state == State.Paused)
                                state = State.Running;
                            break;
                        case Step.Kind.Command:
                            state = State.Paused;
                            if (commandHandler(new Command(step.text)) == HandlerExecutionType.ContinueExecution && state == State.Paused)
                                state = State.Running;
                            break;
                        case Step.Kind.Options:
                            pendingOptions = step.options.Select(o => o.steps).ToArray();
                            state = State.WaitingForOption;
                            optionsHandler(new OptionSet(step.options.Select((o, i) => new OptionSet.Option(new Line(o.lineID), i)).ToArray()));
                            break;
                        case Step.Kind.Set:
                            storage.SetValue(step.text, step.value);
                            break;
                        case Step.Kind.If:
                            if (storage.GetValue(step.text)?.AsBool == true) frames.Push(new Frame(step.steps));
                            break;
                        case Step.Kind.Jump:
                            if (!program.Nodes.TryGetValue(step.text, out var steps))
                                throw new InvalidOperationException($"No node named '{step.text}'");
                            LeaveNode();
                            frames.Clear();
                            frames.Push(new Frame(steps));
                            currentNode = step.text;
                            nodeStartHandler?.Invoke(currentNode);
                            break;
                    }
                }
            }
            catch
            {
                state = State.Stopped;
                throw;
            }
            finally
            {
                running = false;
            }
        }

        void LeaveNode()
        {
            if (currentNode == null) return;
            var node = currentNode;
            currentNode = null;
            nodeCompleteHandler?.Invoke(node);
        }
    }
}
