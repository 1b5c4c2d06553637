/*
 * Exposes Debug.Log as a component method, so messages can be logged through a component
 * reference.
 */
using UnityEngine;

public class DebugLog : MonoBehaviour
{
    public void Log( string message )
    {
        Debug.Log( message );
    }
}
