/*
 * Toggles the debug UIDocument when an input action starts. Each opening fills its Content element
 * with one DebugEventButton per entry in debugEvents, while closing only deactivates the
 * GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

public class DebugManager : MonoBehaviour
{
    public UIDocument debugWindow;

    public VisualTreeAsset debugEventButtonAsset;
    public List<DebugEvent> debugEvents;

    private VisualElement content;
    public void SwitchDebugWindowOnOff(InputAction.CallbackContext context)
    {
        // Reacting only to the Started phase makes one press toggle once, not once per phase
        // callback.
        if(context.phase == InputActionPhase.Started)
        {
            OpenWindow(!debugWindow.gameObject.activeSelf);
        }
    }

    private void OpenWindow(bool open)
    {
        if(open)
        {
            debugWindow.gameObject.SetActive(true);
            content = debugWindow.rootVisualElement.Q("Content");
            foreach(var debugEvent in debugEvents)
            {
                content.Add(new DebugEventButton(debugEventButtonAsset, debugEvent));
            }
        }
        else
        {
            debugWindow.gameObject.SetActive(false);
        }
    }
}
