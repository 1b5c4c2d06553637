/*
 * Runs named commands: a command name is matched against a list of events, and each event either
 * fires its UnityEvent at once or awaits a set of async functions. The TaskEvent types start all
 * their functions before awaiting any, so those functions run concurrently. GetParameters splits a
 * command argument string on commas.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

[Serializable]
public class TaskEvent
{
    public List<SerializedFunc<Task>> functions;

    public async Task Invoke()
    {
        // Every function is started first and only then awaited, so they overlap rather than run
        // one after another; the returned task ends after the last one has finished.
        List<Task> tasks = new List<Task>();
        foreach (var f in functions)
        {
            tasks.Add(f.Invoke());
        }
        foreach (var task in tasks)
        {
            await task;
        }
    }
}

[Serializable]
public class TaskEvent<T>
{
    public List<SerializedFunc<T,Task>> functions;

    public async Task Invoke(T argument)
    {
        List<Task> tasks = new List<Task>();
        foreach (var f in functions)
        {
            tasks.Add(f.Invoke(argument));
        }
        foreach (var task in tasks)
        {
            // A function may return null instead of a task; those entries are skipped.
            if (task != null)
            {
                await task;
            }
        }
    }
}

[Serializable]
public struct NamedEvent<T> : INamed
{
    public string name;
    public UnityEvent<T> Event;

    public string debugLog;

    public string Name { get => name; set => name = value; }

    public void Invoke(T argument)
    {
        if (!System.String.IsNullOrEmpty(debugLog))
        {
            Debug.Log(debugLog);
        }
        Event.Invoke(argument);
    }
}

[Serializable]
public struct WaitableNamedEvent<T> : INamed
{
    public string name;

    [BooleanSwitch]
    public bool waitable;
    public UnityEvent<T> Event;
    public TaskEvent<T> WaitableEvent;

    public string debugLog;

    public string Name { get => name; set => name = value; }

    public async Task Invoke(T argument)
    {
        if (!System.String.IsNullOrEmpty(debugLog))
        {
            Debug.Log(debugLog);
        }
        // Non-waitable events complete synchronously, and this task returns at once without
        // waiting for any work the listeners begin.
        if (waitable == false)
        {
            Debug.Log("Invoke "+Name);
            Event.Invoke(argument);
            return;
        }
        await WaitableEvent.Invoke(argument);
    
    }
}

public class CommandManager : MonoBehaviour
{
    public List<WaitableNamedEvent<string>> commands = new List<WaitableNamedEvent<string>>();

    [HideInInspector] public bool proceed;

    /// <summary>
    /// Resolves through GameManager rather than to this component, so a scene-level subclass still
    /// leads to the main manager.
    /// </summary>
    public static CommandManager Instance => GameManager.Instance.commandManager;

    public async Task PlayCommand(string name, string argument)
    {

        // An unknown name logs an error and completes without running anything.
        if (!commands.ContainsName(name, out var eventFound))
        {
            Debug.LogError("The event " + name + " was not found");
            return;
        }
        Debug.Log("Invoke commant \""+name+"\" with argument \""+argument+"\"");
        await eventFound.Invoke(argument);
    }

    public void Proceed()
    {
        proceed = true;
    }
    public void ProceedOnMainCommandManager()
    {
        if (GameManager.Instance != null && GameManager.Instance.commandManager!=null)
        {
        GameManager.Instance.commandManager.Proceed();
        }
    }

}

public static class CommandUtility
{
    public static string[] GetParameters(this string source)
    {
        // e.g. "a, b ,c" yields ["a","b","c"]; an empty string yields one empty entry.
        var parameters = source.Split(',');
        for (int i = 0; i < parameters.Length; i++)
        {
            parameters[i] = parameters[i].Trim();
        }
        return parameters;
    }
}
