// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (headless; not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool awoken;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }

        /// <summary>
        /// Only the generic lookups are forwarded here; Unity's Component also offers Type-based
        /// overloads such as GetComponent(Type).
        /// </summary>
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        /// <summary>
        /// Only the name-only overload exists here; Unity's Component also accepts a value and a
        /// SendMessageOptions argument.
        /// </summary>
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public partial class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy) EngineHost.OnEnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy && awoken;
    }

    public partial class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Only the IEnumerator overload exists here; Unity's also starts a coroutine by method
        /// name.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        /// <summary>
        /// Only a Coroutine handle is accepted here; Unity's StopCoroutine also takes the
        /// IEnumerator or the method name.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => EngineHost.ScheduleInvoke(this, methodName, time);
    }

    /// A running coroutine; the engine loop resumes it at the point its current yield asks for.
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeTime;
        internal int waitFrame;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        /// Advances until the next yield that must wait; returns when waiting or done.
        internal void Step()
        {
            waitingOn = null;
            while (!done && stack.Count > 0)
            {
                bool moved;
                try { moved = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                var y = stack.Peek().Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                if (y is CustomYieldInstruction c && !c.keepWaiting) continue;
                waitingOn = y ?? EngineHost.NextFrame;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) resumeTime = Time.time + w.seconds;
                EngineHost.Wait(this);
                return;
            }
            Stop();
        }

        internal bool Ready(object phase)
        {
            if (!owner || !owner.gameObject.activeInHierarchy) { Stop(); return false; }
            if (phase == EngineHost.NextFrame && Time.frameCount == waitFrame) return false;
            switch (waitingOn)
            {
                case WaitForEndOfFrame _: return phase is WaitForEndOfFrame;
                case WaitForSeconds _: return phase == EngineHost.NextFrame && Time.time >= resumeTime - 1e-5f;
                case CustomYieldInstruction c: return phase == EngineHost.NextFrame && !c.keepWaiting;
                case Coroutine other: return phase == EngineHost.NextFrame && other.done;
                default: return phase == EngineHost.NextFrame;
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
}
