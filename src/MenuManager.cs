/*
 * Generic menu state machine keyed by an enum. A mode change awaits the old mode's onLeave task
 * event, then the new mode's onEnter. _mode is updated before either await, so it already reads
 * the new mode during the transition, and setting the current mode again does nothing.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public abstract class MenuManager<T> : MonoBehaviour where T: Enum
{
    [SerializeField]T _mode;
    T Mode {
        get=>_mode;
        set=>SetMode(value);
    }
    async void SetMode(T newMode) {
        if(!_mode.Equals(newMode)) {
            T formerMode = _mode;
            _mode=newMode;
            await actions[formerMode].onLeave.Invoke();
            await actions[newMode].onEnter.Invoke();
        }    
    }

    public SerializedDictionary<T,Actions> actions;
    [Serializable]
    public struct Actions {
        public TaskEvent onEnter;
        public TaskEvent onLeave;
    }
}
