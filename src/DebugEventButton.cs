/*
 * Builds the UI Toolkit row for one DebugEvent: it clones the template, finds its Field, Toggle
 * and Button by name, and shows only the input that the event kind needs. Edits in the field or
 * toggle write straight into the event's stored value. Clicking the button fires the event with
 * whatever value is stored at that moment.
 */
using UnityEngine.UIElements;

public class DebugEventButton : VisualElement
{
    public VisualElement root;
    public TextField field;
    public Toggle toggle;
    public Button button;

    public DebugEvent debugEvent;
    public DebugEventButton(VisualTreeAsset uiAsset, DebugEvent debugEvent)
    {
        this.debugEvent = debugEvent;
        root = uiAsset.CloneTree();
        Add(root);

        field = root.Q<TextField>("Field");
        toggle = root.Q<Toggle>("Toggle");
        button = root.Q<Button>("Button");

        // Normal and Bool hide the text field, and any kind not listed falls through to the String
        // case.
        switch (debugEvent.type)
        {
            case DebugEvent.Type.Normal:
                field.AddToClassList("hidden");
                break;
            case DebugEvent.Type.Bool:
                field.AddToClassList("hidden");
                break;
            case DebugEvent.Type.Float:
                field.value = debugEvent.floatEvent.value.ToString();
                // A delayed field reports a change only when editing ends, so a half-typed number
                // is not parsed on each key.
                field.isDelayed = true;
                field.RegisterValueChangedCallback(OnFloatChange);
                break;
            case DebugEvent.Type.Int:
                field.value = debugEvent.intEvent.value.ToString();
                field.isDelayed = true;
                field.RegisterValueChangedCallback(OnIntChange);
                break;
            default:
            case DebugEvent.Type.String:
                field.value = debugEvent.stringEvent.value;
                field.RegisterValueChangedCallback(OnStringChange);
                break;
        }

        if (debugEvent.type != DebugEvent.Type.Bool)
        {
            toggle.AddToClassList("hidden");
        }
        else
        {
            toggle.RegisterValueChangedCallback(OnBoolChange);
        }

        button.text = debugEvent.label;
        button.clicked += debugEvent.Invoke;
    }
    /// <summary>
    /// A parse failure keeps the old value, and either way the field is rewritten from the stored
    /// value, so text like "abc" reverts to the stored number, say "2.5".
    /// </summary>
    private void OnFloatChange(ChangeEvent<string> changeEvent)
    {
        if(float.TryParse(changeEvent.newValue,out float value))
        {
            debugEvent.floatEvent.value = value;
        }
        field.value = debugEvent.floatEvent.value.ToString();
    }
    private void OnIntChange(ChangeEvent<string> changeEvent)
    {
        if(int.TryParse(changeEvent.newValue,out int value))
        {
            debugEvent.intEvent.value = value;
        }
        field.value = debugEvent.intEvent.value.ToString();
    }
    private void OnStringChange(ChangeEvent<string> changeEvent)
    {
        debugEvent.stringEvent.value = changeEvent.newValue;
    }
    private void OnBoolChange(ChangeEvent<bool> changeEvent)
    {
        debugEvent.boolEvent.value = changeEvent.newValue;
    }
}
