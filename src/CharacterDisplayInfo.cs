/*
 * Serializable data for one entry in the character selection list. CardsAppManager.CharacterChoice
 * builds it, and CharacterListDisplayer.SetPicture reads it, copying the three preference icons
 * onto the entry's small cards and showing them only when showPreferences is true.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CharacterDisplayInfo : PictureDisplayInfo
{
    public Sprite dialoguePreferenceA;
    public Sprite dialoguePreferenceB;
    public Sprite dialoguePreferenceC;
    public bool showPreferences;

    /// <summary>
    /// Empty entry with no name, sprite, events or icons, and preferences hidden.
    /// </summary>
    public CharacterDisplayInfo(): base() {
        name=string.Empty;
        sprite=null;
        selectEvent=null;
        highlightEvent=null;
        dialoguePreferenceA=null;
        dialoguePreferenceB=null;
        dialoguePreferenceC=null;
        showPreferences=false;
    }
    /// <summary>
    /// Fills every field, including the inherited name, sprite and events.
    /// </summary>
    public CharacterDisplayInfo(string name,Sprite sprite,Button.ButtonClickedEvent selectEvent,UnityEngine.Events.UnityEvent highlightEvent,Sprite dialoguePreferenceA,Sprite dialoguePreferenceB,Sprite dialoguePreferenceC,bool showPreferences) {
        this.name=name;
        this.sprite=sprite;
        this.selectEvent=selectEvent;
        this.highlightEvent=highlightEvent;
        this.dialoguePreferenceA=dialoguePreferenceA;
        this.dialoguePreferenceB=dialoguePreferenceB;
        this.dialoguePreferenceC=dialoguePreferenceC;
        this.showPreferences=showPreferences;
    }
}
