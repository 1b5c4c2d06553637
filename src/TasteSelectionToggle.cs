/*
 * Forwards a toggle's new value, together with the taste it stands for, to
 * CardsAppManager.SelectTaste.
 */
using UnityEngine;

public class TasteSelectionToggle : MonoBehaviour
{
    public CardsAppManager cardsAppManager;
    public Character.Taste taste;

    public void SelectTaste(bool value) {
        cardsAppManager.SelectTaste(taste , value);
    }
}
