// The stand-in engine's player loop (headless; not Unity's code). Unity calls the game; here the host (the start program
// or a test) does: it builds objects, then steps frames. Each frame runs Start, FixedUpdate, Update, coroutines, awaits
// posted to the loop's SynchronizationContext, LateUpdate, end-of-frame work and pending destroys, in Unity's order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public enum LoopPhase { Update, PostLateUpdate, LastPostLateUpdate, EndOfFrame }

    public static partial class EngineHost
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Coroutine> waiting = new List<Coroutine>();
        static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<LoopPhase, List<Action>> phaseQueues = Enum.GetValues<LoopPhase>().ToDictionary(p => p, p => new List<Action>());
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly object NextFrame = new object();
        static LoopContext context = new LoopContext();
        static float fixedTimeAccumulated;

        /// Frames per second of game time; each Step advances Time.time by 1/FrameRate.
        public static int FrameRate = 60;
        /// Exceptions thrown by the game's messages, coroutines and awaits (Unity logs them and goes on).
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// Work of the other stand-in modules, run once a frame before Update (input) and before LateUpdate (animation).
        internal static event Action BeforeUpdate, BeforeLateUpdate, BeforeEndOfFrame, OnReset;

        /// Destroys every object and clears all queues and static engine state; installs the loop's SynchronizationContext.
        public static void Reset()
        {
            foreach (var go in gameObjects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear(); waiting.Clear(); pendingDestroys.Clear(); invokes.Clear(); Exceptions.Clear();
            foreach (var q in phaseQueues.Values) q.Clear();
            context = new LoopContext();
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Reset();
            Resources.Reset();
            Application.Reset();
            fixedTimeAccumulated = 0;
            OnReset?.Invoke();
        }

        /// The engine's thread runs with the loop's context (as Unity's main thread does), so that awaits begun by the
        /// game's code, from the host's calls too, resume in the loop.
        static void UseLoopContext()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        internal static void Register(GameObject go)
        {
            UseLoopContext();
            gameObjects.Add(go);
        }
        internal static IEnumerable<GameObject> AllGameObjects() => gameObjects.Where(g => !g.destroyed).ToList();

        /// Runs the given number of frames.
        public static void Step(int frames = 1)
        {
            UseLoopContext();
            for (int i = 0; i < frames; i++) Frame();
        }

        /// Steps frames until the condition holds; false if it still does not after maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
            => gameObjects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(b => !b.destroyed && b.enabled && b.awoken).ToList();

        static void Frame()
        {
            // Each frame advances game time by exactly 1/FrameRate, whatever the wall-clock time,
            // unlike Unity, which measures the real time elapsed; with the defaults of 60 and 0.02
            // a frame adds about 0.0167 s, so the accumulator below runs five fixed steps every
            // six frames, one or none per frame.
            Time.BeginFrame(1f / FrameRate);
            foreach (var b in LiveBehaviours()) StartIfNeeded(b);

            fixedTimeAccumulated += Time.deltaTime;
            while (fixedTimeAccumulated >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedTimeAccumulated -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                foreach (var b in LiveBehaviours()) if (b.isActiveAndEnabled) Call(b, "FixedUpdate");
                Time.inFixedStep = false;
            }

            BeforeUpdate?.Invoke();
            foreach (var b in LiveBehaviours()) if (b.isActiveAndEnabled) { StartIfNeeded(b); Call(b, "Update"); }
            RunPhase(LoopPhase.Update);
            foreach (var (target, method, time) in invokes.Where(i => i.time <= Time.time + 1e-5f).ToList())
            {
                invokes.Remove((target, method, time));
                if (target) SendMessageTo(target, method, null);
            }
            ResumeCoroutines(NextFrame);
            context.Drain();

            BeforeLateUpdate?.Invoke();
            foreach (var b in LiveBehaviours()) if (b.isActiveAndEnabled) { StartIfNeeded(b); Call(b, "LateUpdate"); }
            RunPhase(LoopPhase.PostLateUpdate);

            BeforeEndOfFrame?.Invoke();
            ResumeCoroutines(new WaitForEndOfFrame());
            RunPhase(LoopPhase.EndOfFrame);
            RunPhase(LoopPhase.LastPostLateUpdate);
            context.Drain();

            foreach (var d in pendingDestroys.Where(d => d.time <= Time.time + 1e-5f).ToList())
            {
                pendingDestroys.Remove(d);
                if (d.obj) DestroyNow(d.obj);
            }
        }

        static void RunPhase(LoopPhase phase)
        {
            var q = phaseQueues[phase];
            var now = q.ToList();
            q.Clear();
            foreach (var a in now) Guard(a);
        }

        /// Queues a continuation for the next time the given phase of the loop runs (UniTask's player loop timings).
        public static void Enqueue(LoopPhase phase, Action continuation) => phaseQueues[phase].Add(continuation);

        static void ResumeCoroutines(object phase)
        {
            foreach (var c in waiting.ToList())
            {
                if (c.done) { waiting.Remove(c); continue; }
                if (c.Ready(phase)) { waiting.Remove(c); c.Step(); }
            }
            waiting.RemoveAll(c => c.done);
        }
        internal static void Wait(Coroutine c) { if (!waiting.Contains(c)) waiting.Add(c); }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroys.Add((obj, Time.time + delay));
        internal static void ScheduleInvoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                if (go.activeInHierarchy) foreach (var c in go.components.ToList()) Disable(c);
                foreach (var c in go.components.ToList()) if (c.awoken) Call(c, "OnDestroy");
                go.transform.parent?.children.Remove(go.transform);
                go.OnDestroyNow();
                gameObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses and logs an error telling the caller to destroy the GameObject instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c.gameObject.activeInHierarchy) Disable(c);
                if (c.awoken) Call(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.OnDestroyNow();
            }
            else
            {
                Call(obj, "OnDisable");
                Call(obj, "OnDestroy");
                obj.OnDestroyNow();
            }
        }

        /// Awake then OnEnable of a component whose object is active in the hierarchy.
        internal static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        static void Disable(Component c)
        {
            if (c is Behaviour b && b.enabled && c.awoken) Call(b, "OnDisable");
            if (c is MonoBehaviour m) m.StopAllCoroutines();
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive)
            {
                foreach (var c in go.components.ToList()) { if (!go.activeInHierarchy) return; Activate(c); }
                foreach (Transform child in go.transform) if (child.gameObject.activeSelf) OnHierarchyActiveChanged(child.gameObject, true);
            }
            else
            {
                foreach (var c in go.components.ToList()) Disable(c);
                foreach (Transform child in go.transform) if (child.gameObject.activeSelf) OnHierarchyActiveChanged(child.gameObject, false);
            }
        }

        internal static void OnEnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled) Activate(b);
            else if (b.awoken) Call(b, "OnDisable");
        }

        static void StartIfNeeded(MonoBehaviour b)
        {
            if (b.started || !b.isActiveAndEnabled) return;
            b.started = true;
            Call(b, "Start");
        }

        static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            if (messageCache.TryGetValue((type, name + argCount), out var m)) return m;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
                if (m != null) break;
            }
            return messageCache[(type, name + argCount)] = m;
        }

        /// Calls a Unity message (Awake, Update, ...) declared anywhere on the class hierarchy, private or public.
        internal static void Call(Object target, string message)
        {
            var m = FindMessage(target.GetType(), message, 0);
            if (m != null) Invoke(target, m, null);
        }

        internal static void SendMessageTo(Object target, string message, object value)
        {
            var m = value != null ? FindMessage(target.GetType(), message, 1) : null;
            if (m != null) Invoke(target, m, new[] { value });
            else if ((m = FindMessage(target.GetType(), message, 0)) != null) Invoke(target, m, null);
        }

        static void Invoke(Object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// The loop's SynchronizationContext: Task continuations posted to it run on the loop's thread, inside Step.
        sealed class LoopContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
            /// <summary>
            /// Send only queues the callback for the next Drain and returns at once, unlike the
            /// base SynchronizationContext.Send, which runs the callback before returning.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => Post(d, state);
            public override SynchronizationContext CreateCopy() => this;
            public void Drain()
            {
                int count;
                lock (queue) count = queue.Count;
                for (int i = 0; i < count; i++)
                {
                    (SendOrPostCallback d, object s) item;
                    lock (queue) item = queue.Dequeue();
                    Guard(() => item.d(item.s));
                }
            }
        }
    }
}
