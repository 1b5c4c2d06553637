/*
 * Keeps a shared list of registered objects and calls OnLoad on each one when ReloadAll runs.
 */
using System.Collections.Generic;

public interface IOnLoad
{
    public static List<IOnLoad> Instances = new List<IOnLoad>();

    public static void ReloadAll()
    {
        foreach (var instance in Instances)
        {
            instance.OnLoad();
        }
    }

    void OnLoad();
}
