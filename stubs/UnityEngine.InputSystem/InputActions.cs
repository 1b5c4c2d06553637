// Stand-in for the Input System package's actions (headless; not Unity's code): assets of maps of actions, always
// enabled, driven by the host; what the host presses or releases is processed at the start of the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Waiting, Started, Performed, Canceled }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();
        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(maps);

        /// Host: adds a map of that name.
        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name) { asset = this };
            maps.Add(map);
            return map;
        }

        /// Host: finds an action by "Map/Action" or by its name alone; null if there is none.
        public InputAction FindAction(string path)
        {
            int slash = path.IndexOf('/');
            foreach (var map in maps)
                if (slash < 0 || map.name == path.Substring(0, slash))
                    foreach (var action in map.actions)
                        if (action.name == path.Substring(slash + 1)) return action;
            return null;
        }
    }

    public sealed class InputActionMap
    {
        readonly List<InputAction> list = new List<InputAction>();
        public InputActionMap(string name = null) => this.name = name;
        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(list);

        /// Host: adds an action of that name.
        public InputAction AddAction(string name)
        {
            var action = new InputAction(name) { actionMap = this };
            list.Add(action);
            return action;
        }
    }

    public sealed class InputAction
    {
        static readonly List<(InputAction action, bool press, object value, string device)> queue = new List<(InputAction, bool, object, string)>();
        static readonly HashSet<InputAction> touched = new HashSet<InputAction>();
        object value;
        string heldDevice;
        int pressedFrame = -1, releasedFrame = -1;

        static InputAction()
        {
            EngineHost.BeforeUpdate += Process;
            EngineHost.OnReset += () =>
            {
                queue.Clear();
                foreach (var a in touched) { a.phase = InputActionPhase.Waiting; a.value = null; a.heldDevice = null; a.pressedFrame = a.releasedFrame = -1; }
                touched.Clear();
            };
        }

        public InputAction(string name = null) => this.name = name;
        public string name { get; }
        public InputActionMap actionMap { get; internal set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Waiting;
        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
        public event Action<CallbackContext> started, performed, canceled;

        /// Host: the whole device ("Keyboard", "Mouse", "Gamepad") this action watches, as an any-control binding of that
        /// device would: it is pressed and released along with every input the host says comes from that device.
        public string deviceProbe;

        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(value);
        public bool WasPressedThisFrame() => pressedFrame == Time.frameCount;
        public bool WasReleasedThisFrame() => releasedFrame == Time.frameCount;

        /// Host: actuates the action with a value (a button's 1f when null, or e.g. a Vector2 for a stick) at the start
        /// of the next frame: started then performed, or only performed with the new value while it is held. The device
        /// names where the input comes from and presses this asset's actions whose deviceProbe matches.
        public void Press(object value = null, string device = null) => queue.Add((this, true, value ?? 1f, device));

        /// Host: ends the input at the start of the next frame: canceled, and the value goes back to its default.
        public void Release() => queue.Add((this, false, null, null));

        static void Process()
        {
            var now = queue.ToArray();
            queue.Clear();
            foreach (var (action, press, value, device) in now)
            {
                if (press) action.Actuate(value, device);
                else action.End();
            }
        }

        void Actuate(object newValue, string device)
        {
            touched.Add(this);
            if (device != null && actionMap?.asset != null)
                foreach (var map in actionMap.asset.actionMaps)
                    foreach (var probe in map.actions)
                        if (probe != this && probe.deviceProbe == device && !probe.inProgress) probe.Actuate(1f, null);
            value = newValue;
            heldDevice = device;
            if (!inProgress)
            {
                pressedFrame = Time.frameCount;
                Fire(started, InputActionPhase.Started);
            }
            Fire(performed, InputActionPhase.Performed);
        }

        void End()
        {
            if (!inProgress) return;
            if (heldDevice != null && actionMap?.asset != null)
                foreach (var map in actionMap.asset.actionMaps)
                    foreach (var probe in map.actions)
                        if (probe != this && probe.deviceProbe == heldDevice && probe.inProgress && !OthersHeld(probe)) probe.End();
            heldDevice = null;
            value = null;
            releasedFrame = Time.frameCount;
            Fire(canceled, InputActionPhase.Canceled);
            phase = InputActionPhase.Waiting;
        }

        // Whether an input other than this one still holds the probe (the device still has a control actuated).
        bool OthersHeld(InputAction probe)
        {
            foreach (var map in actionMap.asset.actionMaps)
                foreach (var a in map.actions)
                    if (a != this && a.inProgress && a.heldDevice == probe.deviceProbe) return true;
            return false;
        }

        void Fire(Action<CallbackContext> callbacks, InputActionPhase newPhase)
        {
            phase = newPhase;
            if (callbacks == null) return;
            var context = new CallbackContext(this, newPhase, value);
            foreach (Action<CallbackContext> callback in callbacks.GetInvocationList()) EngineHost.Guard(() => callback(context));
        }

        static TValue Convert<TValue>(object value) where TValue : struct
        {
            if (value is TValue v) return v;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(TValue)))
                return (TValue)System.Convert.ChangeType(value, typeof(TValue), CultureInfo.InvariantCulture);
            return default;
        }

        public override string ToString() => actionMap != null ? actionMap.name + "/" + name : name;

        public struct CallbackContext
        {
            readonly object value;
            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                this.action = action;
                this.phase = phase;
                this.value = value;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public bool performed => phase == InputActionPhase.Performed;
            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(value);

            public override string ToString()
                => string.Format(CultureInfo.InvariantCulture, "{{ action={0} phase={1} value={2} }}", action, phase, value);
        }
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public readonly struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly IList<TValue> items;
        public ReadOnlyArray(IList<TValue> items) => this.items = items;
        public int Count => items?.Count ?? 0;
        public TValue this[int index] => items[index];
        public IEnumerator<TValue> GetEnumerator() => (items ?? Array.Empty<TValue>()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine.InputSystem.Samples.RebindUI
{
    /// The rebinding sample's component; the game only imports its namespace.
    public class RebindActionUI : MonoBehaviour { }
}
