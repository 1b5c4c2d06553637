/*
 * Moves to targetScene, arriving at targetGate, when Load is called, for example from a UI event.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class LoadScene : MonoBehaviour
{
    public string targetScene;
    public string targetGate;
    public void Load() {
        GameManager.Instance.MoveToScene(targetScene, targetGate);
    }
}
