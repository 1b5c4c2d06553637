/*
 * Sets a name label and hides its container when the name is null or empty. onChangeName is raised
 * only when the text differs from the previous one.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class  NameTagManager : MonoBehaviour
{
    public GameObject container;
    public TMP_Text label;
    public string LabelText
    {
        get => label.text;
        set
        {
            bool show = !string.IsNullOrEmpty(value);
            bool sendEvent = label.text != value;
            label.text = value;
            container.SetActive(show);
            if (sendEvent)
                onChangeName.Invoke(value);
            }
    }
    public UnityEvent<string> onChangeName;

    public void SetLabelText(DefineSpeaker defineSpeaker)
    {
        LabelText = defineSpeaker.GetName();
    }
}
