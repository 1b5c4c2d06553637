/*
 * Serializable data carried into PictureListDisplayerBase for one slot. The parameterless
 * constructor satisfies the generic new() constraint that PicturesInfo relies on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class PictureDisplayInfo
{
    public string name;
    public Sprite sprite;
    public Button.ButtonClickedEvent selectEvent;
    public UnityEvent highlightEvent;

    public PictureDisplayInfo()
    {
        name = string.Empty;
        sprite = null;
        selectEvent = null;
        highlightEvent = null;
    }

    public PictureDisplayInfo(string pictureName, Sprite picture, Button.ButtonClickedEvent select, UnityEvent highlight)
    {
        name = pictureName;
        sprite = picture;
        selectEvent = select;
        highlightEvent = highlight;
    }
}
