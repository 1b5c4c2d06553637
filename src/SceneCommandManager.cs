/*
 * Scene-level command manager that keeps the newest instance in a static property, destroying the
 * earlier component, and lets callers proceed it without a null check.
 */
using UnityEngine;

public class SceneCommandManager : CommandManager
{
    
    public static SceneCommandManager Instance { get; private set; }
    void Awake()
    {
        if (Instance != this)
        {
            if (Instance != null)
            {
                Destroy(Instance);
            }
            Instance = this;
        }
    }

    public static void ProceedInstance()
    {
        if (Instance != null)
        {
            Instance.Proceed();
        }
    }
}
