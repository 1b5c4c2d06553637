/*
 * Snapshots the save variables at Start; ResetSave restores a fresh copy, so the snapshot stays
 * intact for later resets.
 */
using UnityEngine;

namespace SaveSystem
{
    public class DebugResetSave : MonoBehaviour
    {
        SerializedDictionary<string, SaveValue> startVariables;

        void Start()
        {
            startVariables = GameManager.Instance.saveManager.save.variables.Copy();
        }

        public void ResetSave()
        {
            GameManager.Instance.saveManager.save.variables = startVariables.Copy();
        }
    }
}
