using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays Unity's part for a test: a fresh engine in the fr-FR culture with its own data folder. Objects are made
/// inactive so their fields can be wired first, as a scene holds them, then activated.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Directory.CreateTempSubdirectory("game-test").FullName;

    protected GameTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
        Application.persistentDataPath = dataDir;
        Application.dataPath = dataDir;
        EngineHost.Reset();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Directory.Delete(dataDir, true);
    }

    /// <summary>A component on a new inactive object (under parent if given).</summary>
    protected static T New<T>(string name = null, Component parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        if (parent) go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    protected static void Activate(params Component[] components)
    {
        foreach (var c in components) c.gameObject.SetActive(true);
    }

    protected static void Step(int frames = 1) => EngineHost.Step(frames);

    protected static void AssertNoExceptions() => Assert.Empty(EngineHost.Exceptions);
}
