// Stand-in for UnityEngine.Events (headless; not Unity's code). Listeners wired in the inspector are, here, listeners
// that the host or a test adds; Instantiate copies them, pointed at the copied objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> m_Calls = new List<Delegate>();
        protected void Add(Delegate d) => m_Calls.Add(d);
        protected void Remove(Delegate d) => m_Calls.Remove(d);
        public int GetPersistentEventCount() => m_Calls.Count;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke()
        {
            foreach (var call in m_Calls.ToArray())
                if (!(call.Target is Object o && !o)) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (var call in m_Calls.ToArray())
                if (!(call.Target is Object o && !o)) ((UnityAction<T0>)call)(arg0);
        }
    }
}
