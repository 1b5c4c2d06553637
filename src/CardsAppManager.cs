/*
 * Drives a four-screen card app: picking a character, guessing that character's three tastes,
 * showing the character's three tarot cards, and a card-meanings page. The Mode setter is the one
 * switch point. Each assignment toggles the four screen objects, fires that screen's UnityEvent
 * and may move UI focus, and the field mode is written only after that work, so code inside the
 * setter still sees the previous screen. List entries are built from the characters manager and
 * the TarotCardList. Their click events call SelectCharacter, which opens taste selection or, when
 * the character's cards are already known, goes straight to the result. In tutorial game modes, a
 * wrong character choice stops at an event, while wrong tastes only fire extra events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using static Character;


public class CardsAppManager : SaveSystem.SavableMonobehaviour
{
    /// <summary>
    /// Resolves through GameManager rather than a static field, so it only works once
    /// GameManager.Instance exists and its cardsAppManager reference is set.
    /// </summary>
    public static CardsAppManager Instance {get=>GameManager.Instance.cardsAppManager;}
    public enum ModeEnum {characterSelection,tasteSelection,cardResult,cardsMeaning}
    /// <summary>
    /// Backing field for Mode, serialized but hidden in the inspector; writing it directly skips
    /// the screen switching done by the setter.
    /// </summary>
    [UnityEngine.SerializeField] [UnityEngine.HideInInspector] ModeEnum mode;
    /// <summary>
    /// The switch runs even when the value equals the current mode, so assigning the same screen
    /// again re-runs its setup; for taste selection that clears the ticked tastes.
    /// </summary>
    public ModeEnum Mode {
        get=>mode;
        set {
            switch(value) {
                // Delegates to OnOpenApp, so opening the app and coming back to it share the same
                // setup.
                case ModeEnum.characterSelection:
                    OnOpenApp();
                    break;
                case ModeEnum.tasteSelection:
                    // Every entry into taste selection starts with nothing ticked, and the toggles
                    // are switched off as well.
                    ClearTasteSelection();
                    characterSelection.SetActive(false);
                    tasteSelection.SetActive(true);
                    cardsResult.SetActive(false);
                    cardsMeaning.SetActive(false);
                    tasteSelectionSelectionEvent.Invoke();
                    // Focus only moves when the user isn't on the back or validate button and no
                    // tutorial is running.
                    if(AllowSetButton && GameManager.Instance.InTutorial==false) {
                        firstTasteButton.Select();
                    }
                    break;
                case ModeEnum.cardResult:
                    characterSelection.SetActive(false);
                    tasteSelection.SetActive(false);
                    cardsResult.SetActive(true);
                    cardsMeaning.SetActive(false);
                    cardResultEvent.Invoke();
                    break;
                case ModeEnum.cardsMeaning:
                    // mode still holds the previous screen here because it is overwritten only
                    // after the switch; BackButton later returns to this screen.
                    beforeCardsMeaning=mode;
                    characterSelection.SetActive(false);
                    tasteSelection.SetActive(false);
                    cardsResult.SetActive(false);
                    cardsMeaning.SetActive(true);
                    cardsMeaningEvent.Invoke();
                    break;
            }
            mode=value;
        }
    }
    public ButtonPlus quitButton;
    public UnityEvent characterSelectionEvent;
    public UnityEvent tasteSelectionSelectionEvent;
    public UnityEvent cardResultEvent;
    public UnityEvent cardsMeaningEvent;

    public Button backButton;
    public Button validateButton;


    public void OnOpenApp() {
        characterSelection.SetActive(true);
        tasteSelection.SetActive(false);
        cardsResult.SetActive(false);
        cardsMeaning.SetActive(false);
        characterSelectionEvent.Invoke();
        // The && chain short-circuits, so the character button is only looked up when focus may
        // move. If no button matches selectedCharacter, or it is null, the first active,
        // interactable character gets focus instead.
        if(AllowSetButton && GameManager.Instance.InTutorial==false && characterListDisplayer.SelectCharacterButton(selectedCharacter)==false) {
            characterListDisplayer.SelectFirstActive();
        }
    }

    /// <summary>
    /// Screen shown before the meanings page, restored by BackButton.
    /// </summary>
    ModeEnum beforeCardsMeaning;

    [Header("First Selected Buttons")]
    public Button firstCharacterButton;
    public Selectable firstTasteButton;
    /// <summary>
    /// False when there is no current EventSystem, or when the back or validate button holds the
    /// selection, so automatic focus changes leave those two buttons focused.
    /// </summary>
    public bool AllowSetButton =>EventSystem.current && EventSystem.current.currentSelectedGameObject!=backButton.gameObject && EventSystem.current.currentSelectedGameObject!=validateButton.gameObject;


    //Character Selection 
    [Header("Character Selection")]
    public Image portrait;
    public GameObject characterSelection;
    public GameObject tasteSelection;
    public GameObject cardsResult;
    public GameObject cardsMeaning;
    /// <summary>
    /// Assigned by SelectCharacter through the out parameter of hasItem; CheckTastesSelection and
    /// ValidateTastesSelection read it.
    /// </summary>
    public Character selectedCharacter;
    /// <summary>
    /// The only name SelectCharacter accepts in tutorial modes.
    /// </summary>
    public string tutorialCharacterName;
    public UnityEvent WrongCharacterEvent;
    public UnityEvent RightCharacterEvent;
    public CharacterListDisplayer characterListDisplayer;
    public UnityEvent TutorialQuitCharacterEvent;

    public void SelectCharacter(string name) {
        // In tutorial and tutorialDialogue modes, any other name fires WrongCharacterEvent and
        // returns without changing the selection. The expected name fires RightCharacterEvent and
        // then continues like a normal pick.
        if(GameManager.Instance.Mode==GameManager.GameMode.tutorial || GameManager.Instance.Mode==GameManager.GameMode.tutorialDialogue) {
            if(name!=tutorialCharacterName) {
                Debug.Log("WrongCharacter");
                WrongCharacterEvent.Invoke();
                return;
            }
            else {
                RightCharacterEvent.Invoke();
            }
        }
        // Unknown names do nothing further. Known names set the portrait, then either jump to the
        // card result when the character's cards are known or open taste selection.
        if(GameManager.Instance.charactersManager.characterList.hasItem(name,out selectedCharacter)) {
            portrait.sprite=selectedCharacter.icon;
            if(GameManager.Instance.charactersManager.CharacterCardsKnown(name)) {
                DisplayCharacterCards(name);
            }
            else{
                Mode=ModeEnum.tasteSelection;
            }
        }
    }

    public void HighlightCharacter(string name) {

    }

    /// <summary>
    /// Builds one list entry. The click event selects this character by name, the highlight event
    /// calls HighlightCharacter, and the three small icons are the TarotCard icons for the
    /// character's three dialogue preference types. Returns null when the name isn't in the
    /// character list.
    /// </summary>
    public CharacterDisplayInfo CharacterChoice(string name) {
        Character toSet = GameManager.Instance.charactersManager.characterList.GetItem(name);
        if(toSet==null) {
            Debug.LogWarning("No character named <<"+name+">> in character list");
            return null;
        }
        
        // The lambdas capture name, so each entry's events keep their own character.
        Button.ButtonClickedEvent clickEvent = new Button.ButtonClickedEvent();
        clickEvent.AddListener(()=>{SelectCharacter(name);});

        UnityEvent highlightEvent = new UnityEvent();
        highlightEvent.AddListener(()=>{HighlightCharacter(name);});

        // Becomes showPreferences, so the small card icons appear only for characters whose cards
        // are known.
        bool cardsKnown = GameManager.Instance.charactersManager.CharacterCardsKnown(name);
        
        return new CharacterDisplayInfo(toSet.name , toSet.picture , clickEvent , highlightEvent , cards[toSet.dialoguePrefrenceA.type].icon , cards[toSet.dialoguePrefrenceB.type].icon , cards[toSet.dialoguePrefrenceC.type].icon , cardsKnown);
    }
    /// <summary>
    /// Keeps input order; names missing from the character list add null entries rather than being
    /// skipped.
    /// </summary>
    public List<CharacterDisplayInfo> CharacterChoices(List<string> names) {
        List<CharacterDisplayInfo> returned = new List<CharacterDisplayInfo>();
        foreach(string name in names) {
            returned.Add(CharacterChoice(name));
        }
        return returned;
    }
    public void SetCharacterList(List<string> names) {
        characterListDisplayer.CreateList(CharacterChoices(names));
    }
    public void AddCharacter(string name) {
        characterListDisplayer.AddPicture(CharacterChoice(name));
    }
    public void AddCharacters(List<string> names) {
        characterListDisplayer.AddPictures(CharacterChoices(names));
    }
    public void InitializeCharacterList() {
        // Rebuilds the list from the names returned by CharactersMetWithTastesAndPreferencesNames.
        characterListDisplayer.CreateList(CharacterChoices(GameManager.Instance.charactersManager.CharactersMetWithTastesAndPreferencesNames()));
    }


    //Taste Selection
    [Header("Taste Selection")]
    public List<Character.Taste> selectedTastes = new List<Character.Taste>();
    /// <summary>
    /// RemoveTaste indexes this map, so every taste that can be selected needs a toggle entry here.
    /// </summary>
    public SerializedDictionary<Character.Taste,Toggle> tasteToggles;
    public UnityEvent wrongTastesEvent;
    public UnityEvent tutorialWrongTastesEvent;
    public UnityEvent tutorialRightTastesEvent;
    public UnityEvent TutorialQuitTasteEvent;


    /// <summary>
    /// Keeps at most three tastes, oldest first. Ticking a fourth drops the oldest and unticks its
    /// toggle: with [A,B,C] selected, ticking D gives [B,C,D]. Ticking a taste that is already
    /// selected changes nothing, and unticking removes it.
    /// </summary>
    public void SelectTaste(Character.Taste taste, bool value) {
        // Cuts an oversized list back to three first, so the Count>2 check below leaves exactly
        // three after the add.
        TrimSelectedTasteList();
        if(value) {
            if(selectedTastes.Contains(taste)==false) {
                if(selectedTastes.Count>2) {
                    RemoveTaste(selectedTastes[0]);
                }
                selectedTastes.Add(taste);
            }
        }
        else {
            RemoveTaste(taste);
        }
    }
    public void RemoveTaste(Character.Taste taste) {
        selectedTastes.Remove(taste);
        // Also forces the toggle off so the UI matches the list when a taste is removed from code
        // rather than by the user.
        tasteToggles[taste].isOn=false;
    }
    /// <summary>
    /// Keeps the first three entries: with five tastes, RemoveRange(3,2) drops the last two.
    /// </summary>
    public void TrimSelectedTasteList() {
        if(selectedTastes.Count>3) {
            selectedTastes.RemoveRange(3,selectedTastes.Count-3);
        }
    }

    public void ClearTasteSelection() {
        // Iterates a copy because RemoveTaste removes from selectedTastes, and changing a List
        // while enumerating it throws.
        foreach(Taste taste in new List<Taste>(selectedTastes)) {
            RemoveTaste(taste);
        }
    }

    /// <summary>
    /// True when the selection holds all three of the selected character's tastes, in any order.
    /// The list is trimmed to three first, so no extra wrong taste can sit alongside them.
    /// </summary>
    public bool CheckTastesSelection() {
        TrimSelectedTasteList();

        if(selectedTastes.Contains(selectedCharacter.tasteA) && selectedTastes.Contains(selectedCharacter.tasteB) && selectedTastes.Contains(selectedCharacter.tasteC)) {
            return true;
        }
        else {
            return false;
        }

    }

    public void ValidateTastesSelection() {
        if(CheckTastesSelection()) {
            // The drawn flag is stored only for characters the characters manager reports as met
            // with tastes and preferences.
            if(GameManager.Instance.charactersManager.CharacterMetWithTastesAndPreferences(selectedCharacter.name)) {
                GameManager.Instance.charactersManager.charactersMetAndCardDrawn.SetValue(selectedCharacter.name,true);
            }
            DisplayCharacterCards(selectedCharacter);
            // Rebuilt after a correct answer so each entry reads CharacterCardsKnown again after
            // the flag above changes.
            InitializeCharacterList();
            if(GameManager.Instance.Mode==GameManager.GameMode.tutorial || GameManager.Instance.Mode==GameManager.GameMode.tutorialDialogue) {
                tutorialRightTastesEvent.Invoke();
            }
        }
        else {
            // wrongTastesEvent fires on every wrong answer; the tutorial event fires in addition
            // in tutorial modes.
            wrongTastesEvent.Invoke();
            if(GameManager.Instance.Mode==GameManager.GameMode.tutorial || GameManager.Instance.Mode==GameManager.GameMode.tutorialDialogue) {
                tutorialWrongTastesEvent.Invoke();
            }
        }
    }


    //Cards Result
    [Header("Card Result")]
    public TarotCardList cards;
    public Image card1;
    public Image card2;
    public Image card3;

    /// <summary>
    /// Uses the large visual of the card for the preference type. A true reaction shows it upright;
    /// otherwise it is rotated 180 degrees about z so it is upside down.
    /// </summary>
    public void DisplayCard(Image card , Character.DialoguePreference preference) {
        card.sprite = cards[preference.type].visual;
        if(preference.reaction==true) {
            card.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        else {
            card.transform.localRotation = Quaternion.Euler(0,0,180);
        }
    }

    /// <summary>
    /// Fills the three result cards in A, B, C order, then switches to the result screen.
    /// </summary>
    void DisplayCharacterCards(Character character) {
        DisplayCard(card1,character.dialoguePrefrenceA);
        DisplayCard(card2,character.dialoguePrefrenceB);
        DisplayCard(card3,character.dialoguePrefrenceC);
        Mode=ModeEnum.cardResult;
    }
    /// <summary>
    /// Names not in the character list leave the screen unchanged.
    /// </summary>
    void DisplayCharacterCards(string name) {
        Character character;
        if(GameManager.Instance.charactersManager.characterList.hasItem(name,out character)) {
            DisplayCharacterCards(character);
        }
    }

    /// <summary>
    /// Only taste selection has a validate action; the other modes do nothing.
    /// </summary>
    public void ValidateButton() {
        switch(mode) {
            case ModeEnum.tasteSelection:
                ValidateTastesSelection();
                break;
            case ModeEnum.characterSelection:
                break;
            case ModeEnum.cardResult:
                break;
        }
    }

    /// <summary>
    /// Steps back one screen. Character selection leaves to the main page, or fires the tutorial
    /// quit event. Taste selection and card result return to character selection, and the meanings
    /// page returns to the screen it was opened from. During a tutorial, taste selection only fires
    /// TutorialQuitTasteEvent and doesn't change mode itself.
    /// </summary>
    public void BackButton() {
        switch(mode) {
            case ModeEnum.characterSelection:
                if(GameManager.Instance.InTutorial) {
                    TutorialQuitCharacterEvent.Invoke();
                }
                else {
                    GameManager.Instance.poltrManager.Mode=PoltrManager.PoltrMode.mainPage;                 
                }               
                break;
            case ModeEnum.tasteSelection:
                if(GameManager.Instance.InTutorial) {
                    TutorialQuitTasteEvent.Invoke();
                }
                else {
                    Mode = ModeEnum.characterSelection;
                }
                break;
            case ModeEnum.cardResult:
                Mode = ModeEnum.characterSelection;
                break;
            case ModeEnum.cardsMeaning:
                Mode=beforeCardsMeaning;
                break;
        }
    }
    /// <summary>
    /// Input System overload that acts only in the performed phase, so the started and canceled
    /// callbacks of the same press don't add back steps.
    /// </summary>
    public void BackButton(UnityEngine.InputSystem.InputAction.CallbackContext context) {
        if(context.performed) {
            BackButton();
        }
    }

    public void ShowCardsMeaning() {
        Mode = ModeEnum.cardsMeaning;
    }

    /// <summary>
    /// Builds the character list once at startup; ValidateTastesSelection rebuilds it later.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        InitializeCharacterList();
    }
    /// <summary>
    /// Each time the app object is enabled it starts again on character selection, which refreshes
    /// the screens and focus through OnOpenApp.
    /// </summary>
    private void OnEnable() {
        Mode = ModeEnum.characterSelection;
    }
}
