// Stand-in for UnityEngine.Animator (headless; not Unity's code). It has no controller: it keeps its parameters, and
// the host attaches what the controller's transitions and clips would do as reactions to parameter changes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly HashSet<Animator> busy = new HashSet<Animator>(ReferenceEqualityComparer.Instance);

        static Animator()
        {
            EngineHost.BeforeLateUpdate += EvaluateAll;
            EngineHost.OnReset += busy.Clear;
        }

        /// Copied by Instantiate, like a controller shared by the clones; each reaction is handed the animator it runs for.
        List<(string parameter, Action<Animator> reaction, float delay)> reactions = new List<(string, Action<Animator>, float)>();
        [NonSerialized] readonly Dictionary<string, float> values = new Dictionary<string, float>();
        [NonSerialized] readonly List<(Action<Animator> reaction, float due, int frame)> pending = new List<(Action<Animator>, float, int)>();
        [NonSerialized] readonly HashSet<string> firedTriggers = new HashSet<string>();

        /// Host: after a Set that changes the parameter's value, or any SetTrigger of it, runs the reaction delay seconds
        /// of game time later, in the animation pass before LateUpdate (with delay 0: in the next frame's pass). A
        /// disabled animator, or one on an inactive object, keeps its reactions pending and runs them once active again
        /// (the parameters are kept too). A trigger that has reactions is consumed by the next pass that evaluates it.
        public void AddReaction(string parameter, Action<Animator> reaction, float delay = 0f) => reactions.Add((parameter, reaction, delay));

        public bool GetBool(string name) => Get(name) != 0f;
        public int GetInteger(string name) => (int)Get(name);
        public float GetFloat(string name) => Get(name);
        float Get(string name) => values.TryGetValue(name, out var v) ? v : 0f;

        public void SetBool(string name, bool value) => Set(name, value ? 1f : 0f);
        public void SetInteger(string name, int value) => Set(name, value);
        public void SetFloat(string name, float value) => Set(name, value);
        public void SetTrigger(string name)
        {
            // A trigger still set (not yet consumed) stays one trigger, as in Unity.
            if (firedTriggers.Contains(name)) return;
            values[name] = 1f;
            if (Schedule(name)) firedTriggers.Add(name);
        }

        void Set(string name, float value)
        {
            bool changed = Get(name) != value;
            values[name] = value;
            if (changed) Schedule(name);
        }

        bool Schedule(string name)
        {
            bool any = false;
            foreach (var r in reactions)
                if (r.parameter == name)
                {
                    pending.Add((r.reaction, Time.time + r.delay, Time.frameCount));
                    any = true;
                }
            if (any) busy.Add(this);
            return any;
        }

        static void EvaluateAll()
        {
            foreach (var a in busy.ToList())
            {
                if (a.destroyed) { busy.Remove(a); continue; }
                if (a.isActiveAndEnabled) a.Evaluate();
            }
        }

        void Evaluate()
        {
            foreach (var t in firedTriggers) values[t] = 0f;
            firedTriggers.Clear();
            var due = pending.Where(p => p.frame < Time.frameCount && Time.time >= p.due - 1e-5f).ToList();
            foreach (var p in due)
            {
                pending.Remove(p);
                EngineHost.Guard(() => p.reaction(this));
            }
            if (pending.Count == 0 && firedTriggers.Count == 0) busy.Remove(this);
        }
    }
}
