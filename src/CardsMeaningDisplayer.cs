/*
 * Shows one tarot card's picture, upper-cased localized name and localized description, looked up
 * by card key in the card app's TarotCardList; an unknown key leaves the current display as it is.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CardsMeaningDisplayer : MonoBehaviour
{
    public Image illustration;
    public TMP_Text nameLabel;
    public TMP_Text description;
    public ButtonPlus firstSelectedButton;

    public void DisplayCard(string name) {
        TarotCard card;
        if(GameManager.Instance.cardsAppManager.cards.cards.ContainsName(name,out card)) {
            illustration.sprite=card.visual;
            nameLabel.text=card.displayName.GetLocalizedString().ToUpper();
            description.text=card.description.GetLocalizedString();
        }
    }

    /// <summary>
    /// Selects the first button and fires its onHighlight listeners directly.
    /// </summary>
    private void OnEnable() {
        firstSelectedButton.Select();
        firstSelectedButton.onHighlight.Invoke();
    }

}
