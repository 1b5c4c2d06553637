/*
 * Asset holding a Save that can be handed to GameManager.Load; it does nothing when no GameManager
 * instance exists.
 */
using UnityEngine;

namespace SaveSystem
{
    [CreateAssetMenu(fileName = "New SaveState", menuName = ("SaveState"), order = 1)]
    public class SaveState : ScriptableObject
    {
        public Save save;

        public void LoadSaveState()
        {
            if (GameManager.Instance) {  GameManager.Instance.Load(this);}
        }
    }
}
