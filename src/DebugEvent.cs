/*
 * Holds one inspector-configured debug action: a label, a kind, and one event slot per kind, of
 * which Invoke fires only the slot matching type. The generic form pairs a stored argument with a
 * UnityEvent<T>, so each typed slot fires with the value last written to it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class DebugEvent
{
    public enum Type
    {
        Normal,
        Float,
        Int,
        Bool,
        String,
    }

    public string label;
    public Type type = Type.Normal;
    public UnityEvent normalEvent;
    public DebugEvent<float> floatEvent;
    public DebugEvent<int> intEvent;
    public DebugEvent<bool> boolEvent;
    public DebugEvent<string> stringEvent;
    /// <summary>
    /// Slots of other kinds are ignored, so only the one chosen by type needs listeners.
    /// </summary>
    public void Invoke()
    {
        switch (type)
        {
            case Type.Normal:
                normalEvent.Invoke();
                break;
            case Type.Float:
                floatEvent.Invoke();
                break;
            case Type.Int:
                intEvent.Invoke();
                break;
            case Type.Bool:
                boolEvent.Invoke();
                break;
            case Type.String:
                stringEvent.Invoke();
                break;
        }
    }
}
[Serializable]
public class DebugEvent<T>
{
    public T value;
    public UnityEvent<T> debugEvent;
    public void Invoke()
    {
        debugEvent.Invoke(value);
    }
}
