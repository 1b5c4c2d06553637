/*
 * ScriptableObject asset holding the tarot cards. Instance loads the resource named TarotCardList
 * on first use and caches it. The indexer and GetTarrotCard return the card whose tag matches a
 * dialogue preference type, which CardsAppManager uses for icons and card faces.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewTarotCardList", menuName = "Tarot Cards/Tarot Card List")]
public class TarotCardList : ScriptableObject
{
    public List<TarotCard> cards;
    static TarotCardList _instance;
    public static TarotCardList Instance {
        get {
            if(_instance==null) {
                _instance = Resources.Load<TarotCardList>("TarotCardList");
            }
            return _instance;
        }
    }
    public TarotCard this[Character.DialoguePreference.Type dialoguePreference] => cards.GetItemFromTag(dialoguePreference);

    public TarotCard GetTarrotCard(Character.DialoguePreference.Type type) {
        return this[type];
    }
}
