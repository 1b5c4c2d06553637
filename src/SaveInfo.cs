/*
 * Packs one save for storage and unpacks it again: the screenshot as PNG bytes, the time as a
 * Windows file time, a location label, and the save serialized to JSON with JsonUtility.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SaveInfo
{
    public byte[] screenshotByte;
    public long dateTime;
    public string location;
    [TextArea] public string encodedSave;

    public SaveInfo(Texture2D screenshot, DateTime dateTime, string location, SaveSystem.Save save)
    {
        screenshotByte = screenshot.EncodeToPNG();
        this.dateTime = dateTime.ToFileTime();
        this.location = location;
        encodedSave = JsonUtility.ToJson(save);
    }

    public static SaveInfo FromJson(string json)
    {
        return JsonUtility.FromJson<SaveInfo>(json);
    }
    public static SaveInfo FromJson(TextAsset json)
    {
        return JsonUtility.FromJson<SaveInfo>(json.text);
    }

    public Sprite ScreenSprite()
    {
        // The 1x1 size is only a starting point; LoadImage resizes the texture to the PNG's size,
        // so the rect is read afterwards. The sprite's pivot is its centre.
        Texture2D texture = new Texture2D(1,1);
        texture.LoadImage(screenshotByte);
        Rect rect = new Rect(0f,0f, texture.width, texture.height);
        return Sprite.Create(texture, rect, new Vector2(.5f,.5f));
    }

    public SaveSystem.Save GetSave()
    {
        return JsonUtility.FromJson<SaveSystem.Save>(encodedSave);
    }

    public override string ToString()
    {
        // FromFileTime gives local time, so this shows as "location | local date and time".
        return location + " | " + DateTime.FromFileTime(dateTime).ToString();
    }
}
