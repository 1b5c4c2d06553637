using SaveSystem;
using UnityEngine;

namespace SaveSystem
{
    /// <summary>
    /// Utility class to automatically Initialize Savable fields
    /// </summary>
    public class SavableMonobehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
            // Runs in Awake so that savables already exist in the save before any Start code reads
            // them.
            InitializeSavables(this);
        }
        

        public void InitializeSavables(object obj)
        {
            SavableUtility.InitializeSavables(obj);
        }
    }
}
