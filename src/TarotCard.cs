/*
 * Serializable data for one tarot card: found by dialogue preference type through ITagged and by
 * key through INamed, with large and small sprites and a localized name and description.
 */
using UnityEngine;
using UnityEngine.Localization;

[System.Serializable]
public class TarotCard : ITagged<Character.DialoguePreference.Type> , INamed
{
    public Character.DialoguePreference.Type dialoguePreference;
    public Character.DialoguePreference.Type Tag => dialoguePreference;
    public string key;
    public string Name { get=> key; set => key=value; }
    public Sprite visual;
    public Sprite icon;
    [LocaleTab]
    public LocalizedString displayName;
    [LocaleTab]
    public LocalizedString description;
}
