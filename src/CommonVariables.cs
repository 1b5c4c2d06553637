using UnityEngine;

public static class CommonVariables
{
    static Vector3 lastMousePosition;

    /// <summary>
    /// Whether the mouse has moved by more than threshold pixels since the previous check.
    /// </summary>
    public static bool IsMouseMoving(float threshold)
    {
        Vector3 delta = Input.mousePosition - lastMousePosition;
        lastMousePosition = Input.mousePosition;
        return delta.magnitude > threshold;
    }
}
