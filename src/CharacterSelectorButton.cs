/*
 * A ButtonPlus carrying the three small card images and their container, which
 * CharacterListDisplayer fills and shows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterSelectorButton : ButtonPlus
{
    public GameObject smallCardsContainer;
    public Image smallCard1;
    public Image smallCard2;
    public Image smallCard3;
}
