/*
 * Asset pointing at a SaveState. The static property loads the Resources asset named
 * PreloadSaveStateReference on every access and gives null when it is absent.
 */
using UnityEngine;

namespace SaveSystem
{
    [CreateAssetMenu(fileName = "New SaveState Reference", menuName = ("SaveState Reference"), order = 2)]
    public class SaveStateReference : ScriptableObject
    {
        public SaveState saveState;
        public static SaveStateReference PreloadSaveStateReference => Resources.Load("PreloadSaveStateReference") as SaveStateReference;
    }
}
