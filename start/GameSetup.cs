/*
 * Builds in code the persistent GameManager hierarchy, the two build scenes and the input helpers
 * that drive the game by name. Boot registers the scenes, loads build scene 0 and then builds the
 * manager. BuildGameManager creates the shared Controls asset first, because every Receiver call
 * copies Controls into its InputReceiver. It then wires each manager's child objects and fields,
 * and activates the root only once everything is set. Menus follow one pattern: a Panel hidden
 * until its animator's "Open" bool is true, Buttons stacked downward, and a Receiver mapping
 * action names and game-mode masks to calls. Press, Click, Select and Find later reach those
 * objects by their names.
 */
using System.Collections.Generic;
using System.Linq;
using SaveSystem;
using Spookypedia;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GameManager;
using Ctx = UnityEngine.InputSystem.InputAction.CallbackContext;

/// <summary>
/// Unity's part of building the game: what the GameManager prefab and the build scenes would hold, wired as the
/// inspector would, with the animator reactions the flows wait on. No level content.
/// </summary>
public static class GameSetup
{
    /// <summary>
    /// NewGameGate serves both as the gate of NewGameSaveState and as the name of the new-game
    /// scene's Spawnpoint object, which is how the saved gate and the spawn point match.
    /// </summary>
    public const string TitleScene = "OpenningScreen", NewGameScene = "FirstScene", NewGameGate = "Entrance";
    /// <summary>Seconds the transition screen's open and close clips last before their animation event.</summary>
    public const float TransitionLength = 1.5f;

    /// <summary>The actions (one map, "Game") that the InputReceivers listen to.</summary>
    public static InputActionAsset Controls { get; private set; }
    /// <summary>
    /// Set by RegisterScenes to a save that starts at NewGameScene's NewGameGate; the title
    /// screen's manager receives it as its new-game state.
    /// </summary>
    public static SaveState NewGameSaveState { get; private set; }

    /// <summary>Unity's startup: the first build scene is loaded, with the GameManager prefab that it holds.</summary>
    public static GameManager Boot()
    {
        // Scenes are registered first so that build index 0 resolves; RegisterScenes adds the
        // title scene before the new-game scene.
        RegisterScenes();
        // The scene name is the file name of build index 0's path, without its extension.
        SceneManager.LoadScene(System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(0)));
        return BuildGameManager();
    }

    public static GameManager BuildGameManager()
    {
        // Controls is replaced on every call; Receivers built afterwards copy this reference, so
        // it must exist before the first Receiver call below.
        Controls = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = Controls.AddActionMap("Game");
        // Twelve actions, none given a binding here; Press presses them by name.
        foreach (var a in new[] { "Move", "Submit", "Cancel", "Pause", "Interact", "Phone", "Paranormal", "Past", "Lie", "SwitchFilter", "NoFilter", "Cast" })
            map.AddAction(a);
        // English and French are added only when missing, so repeated builds don't duplicate
        // locales.
        foreach (var code in new[] { "en", "fr" })
            if (LocalizationSettings.AvailableLocales.GetLocale(code) == null) LocalizationSettings.AvailableLocales.AddLocale(Locale.CreateLocale(code));

        var root = new GameObject("GameManager");
        // Kept inactive while fields are filled: components added under an inactive root get no
        // Awake or OnEnable until root.SetActive(true) at the end, by which point every reference
        // they read is set.
        root.SetActive(false);
        var gm = root.AddComponent<GameManager>();
        gm.eventSystem = Add<EventSystem>(root);
        gm.eventSystemHelper = gm.eventSystem.gameObject.AddComponent<EventSystemHelper>();
        var save = gm.saveManager = Add<SaveManager>(root);
        // The screenshot camera renders into a 320 x 180 texture with a 24-bit depth buffer, and
        // its object is switched off so it is not among the cameras drawing the scene each frame.
        save.screenShotCamera = Add<Camera>(save.gameObject, "ScreenShotCamera");
        save.screenShotCamera.targetTexture = new RenderTexture(320, 180, 24);
        save.screenShotCamera.gameObject.SetActive(false);
        gm.valueGetterManager = Add<ValueGetterManager>(root);
        gm.commandManager = Add<CommandManager>(root);
        gm.musicManager = Add<MusicManager>(root);
        gm.charactersManager = Add<CharactersManager>(root);
        gm.charactersManager.characterList = ScriptableObject.CreateInstance<CharacterList>();

        var player = gm.characterControl = Add<CharacterControl>(root, "Player");
        player.visual = Child(player.gameObject, "Visual");
        player.animator = player.visual.AddComponent<Animator>();
        player.boxCollider = new Box(new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        // Mask 1 is layer 0 alone, the layer the new-game scene's Ground collider is on, since
        // nothing changes its layer.
        player.collisionMask = 1;
        player.respawnMask = 1 << 8;                                    // kill volumes are on layer 8
        var camera = gm.cameraMovement = Add<CameraMovement>(root);
        // The camera sits on a "Main Camera" child of the CameraMovement object; the MainCamera
        // tag is what Camera.main looks for.
        camera.cam = Add<Camera>(camera.gameObject, "Main Camera");
        camera.cam.tag = "MainCamera";
        camera.cam.orthographic = true;
        camera.cam.transform.position = new Vector3(0, 5, -20);
        camera.target = player.visual.transform;                       // its scale gives the facing
        // The InterractionManager sits on the player's object rather than on the root, so its
        // child prompt moves with the player.
        var interaction = gm.interractionManager = Add<InterractionManager>(player.gameObject);
        interaction.characterControl = player;
        // Reaches 2 units ahead of the player over its height; the nearest target to its hands wins.
        interaction.origin = new Vector2(.5f, 1);
        interaction.interractionBox = new Box(new Vector3(1, 1, 0), new Vector3(2, 2, 2));
        interaction.interractPrompt = Add<Animator>(interaction.gameObject, "InterractPrompt");

        var filters = gm.filterManager = Add<FilterManager>(root);
        filters.filterCamera = Add<Camera>(filters.gameObject, "FilterCamera");
        filters.filtersContainer = Child(camera.cam.gameObject, "Filters");   // over the camera's view
        filters.filterMovementGameModes = GameModeMask.filter;        // a lens follows the aim in filter mode
        // Each lens gets its own container under Filters, so all three ride along with the camera.
        filters.paranormalFilter.container = Child(filters.filtersContainer, "Paranormal");
        filters.pastFilter.container = Child(filters.filtersContainer, "Past");
        filters.lieFilter.container = Child(filters.filtersContainer, "Lie");
        // The paranormal lens is had from the start; the others once the story saves their variable.
        filters.paranormalFilter.isAvailable = new SavableBool(true, "Filters.Paranormal");
        filters.pastFilter.isAvailable = new SavableBool(false, "Filters.Past");
        filters.lieFilter.isAvailable = new SavableBool(false, "Filters.Lie");
        // The detection lens (2 x 2) on a canvas as big as the view at the starting zoom.
        var canvas = Add<RectTransform>(filters.filtersContainer, "LensCanvas");
        // The canvas covers the camera's view in world units: its height is 2 × orthographicSize
        // and its width is that times the aspect. At a size of 5 and a 16:9 aspect, that is about
        // 17.8 x 10. It is read once here, so later zoom changes don't resize it.
        canvas.sizeDelta = new Vector2(2 * camera.cam.orthographicSize * camera.cam.aspect, 2 * camera.cam.orthographicSize);
        var lensRect = Add<RectTransform>(canvas.gameObject, "Lens");
        // Both anchors sit at the canvas's bottom-left corner, so the lens's anchored position is
        // measured from that corner.
        lensRect.anchorMin = lensRect.anchorMax = Vector2.zero;
        lensRect.sizeDelta = new Vector2(2, 2);
        // FilterPosition gets the canvas and the manager; the filter-mode Move and Cast bindings
        // below route input to it.
        var lens = lensRect.gameObject.AddComponent<FilterPosition>();
        lens.canvas = canvas;
        lens.filterManager = filters;

        // The UI root takes a Canvas, and every menu below is a child of it.
        var ui = gm.UIContainer = Child(root, "UI");
        ui.AddComponent<Canvas>();
        filters.cursorManager = Add<CursorManager>(ui);
        filters.cursorManager.cursor = Child(filters.cursorManager.gameObject, "Cursor");

        // Dialogue boxes: each manager with its UI events (the displays are wired by whoever shows the lines).
        DialogueManager Dialogue(string name)
        {
            // Each call makes one manager object under UI with the given name, with its
            // DialogueUIManager on a child.
            var d = Add<DialogueManager>(ui, name);
            d.dialogueUIManager = Add<DialogueUIManager>(d.gameObject);
            // A picture answer puts the phone, open on its pictures, away.
            d.dialogueUIManager.onPictureChoice.AddListener(() => gm.poltrManager.OpenPhoneMenuWithoutChangingGameMode(false));
            return d;
        }
        // Three managers come from the same recipe; the Submit binding below forwards to all
        // three.
        gm.dialogueManager = Dialogue("DialogueManager");
        gm.simpleDialogueManager = Dialogue("SimpleDialogueManager");
        gm.centerDialogueBoxManager = Dialogue("CenterDialogueBoxManager");

        // This must come before the root Receiver, whose Phone binding takes gm.poltrManager's
        // method at the moment the delegate is created.
        BuildPhone(gm, ui);

        var box = gm.validationBox = Add<ValidationBox>(ui);
        // Panel hands back the box's animator through out and returns the hidden panel that holds
        // the message, the buttons and the Cancel receiver.
        var panel = Panel(box, out box.animator);
        box.message = Add<TextMeshProUGUI>(panel, "Message");
        // Button places each new child 50 units below the last, so with Message first, Yes stands
        // at y -100 and No at -150.
        box.yesButton = Button(panel, "Yes", box.OnYes);
        box.noButton = Button(panel, "No", box.OnNo);
        // On the hidden panel, this receiver's object is active only while the panel is shown.
        Receiver(panel, ("Cancel", GameModeMask.everything, box.OnNo));

        var pause = gm.pauseMenu = Add<PauseMenu>(ui);
        panel = Panel(pause, out pause.animator);
        pause.resumeButton = Button(panel, "Resume", pause.UnPause);
        // The label reads "Quit" while the object is named QuitToTitle, the name Find and Click go
        // by.
        pause.quitButton = Button(panel, "QuitToTitle", pause.QuitValidation, "Quit");
        pause.gameModesWithAllowedPause = GameModeMask.exploration;
        // Text registers both languages in the "UI" table under QuitToTitle and returns a
        // reference to that entry.
        pause.quittingValidationMessage = Text("QuitToTitle", "Back to the title screen?", "Revenir à l'écran titre ?");

        var language = gm.languageMenu = Add<LanguageMenu>(ui);
        panel = Panel(language, out language.animator);
        language.defaultLocale = LocalizationSettings.AvailableLocales.GetLocale("en");
        language.localeButtons = new SerializedDictionary<Locale, TogglePlus>();
        foreach (var (code, label) in new[] { ("en", "English"), ("fr", "Français") })
        {
            var locale = LocalizationSettings.AvailableLocales.GetLocale(code);
            // The locale keys are the ones ensured at the start of this method, so GetLocale finds
            // both.
            var toggle = language.localeButtons[locale] = Add<TogglePlus>(panel, label);
            toggle.label = Add<TextMeshProUGUI>(toggle.gameObject, "Label");
            toggle.label.text = label;
            // Only turning a toggle on switches the language; the off event of the toggle being
            // left is ignored. The lambda captures this pass's locale.
            toggle.onValueChanged.AddListener(on => { if (on) language.SetLanguage(locale); });
        }
        Button(panel, "Back", language.Close);
        Receiver(panel, ("Cancel", GameModeMask.everything, language.Close));

        BuildSaveLoadMenu(gm, ui);

        // The screen and gm.transitionAnimator share one Animator.
        var transition = gm.transitionScreenManager = Add<TransitionScreenManager>(ui, "TransitionScreen");
        transition.animator = gm.transitionAnimator = transition.gameObject.AddComponent<Animator>();
        // The open and close clips end with their animation events.
        transition.animator.AddReaction(transition.openParameter, a =>
        {
            // Only the slide clips (scene loads) end with these events; the dialogue fades carry none.
            if (a.GetBool(transition.openParameter) == transition.Open || a.GetInteger(transition.transitionTypeParameter) != 0) return;
            // It acts only when the animator's bool differs from transition.Open and the type is
            // 0. With Open true and the bool now false, OnClose runs; with Open false and the bool
            // now true, the music starts and then OnOpen runs.
            if (transition.Open) transition.OnClose();
            else
            {
                transition.StartMusic();
                transition.OnOpen();
            }
        }, TransitionLength);

        // Built here so the Submit lambda below calls RequestNextLine on each box in this order:
        // main, simple, centre.
        var dialogues = new[] { gm.dialogueManager, gm.simpleDialogueManager, gm.centerDialogueBoxManager };
        // All gameplay bindings go on the root's single InputReceiver; bindings of one action
        // share one Input and keep the listed order, as with Move's three entries and Pause's two.
        Receiver(root,
            ("Move", GameModeMask.exploration, player.Move),
            ("Move", GameModeMask.everything & ~GameModeMask.exploration, _ => player.StopMoving()),
            ("Move", GameModeMask.filter, lens.MoveFilter),
            ("Cast", GameModeMask.filter, lens.FilterEventCast),
            ("Interact", GameModeMask.exploration | GameModeMask.phoneMenu, interaction.Interact),
            ("Pause", GameModeMask.everything, pause.Pause),
            ("Pause", GameModeMask.menu, pause.UnPause),
            ("Cancel", GameModeMask.menu, pause.UnPause),
            ("Phone", GameModeMask.exploration | GameModeMask.phoneMenu, gm.poltrManager.OpenClosePhoneMenu),
            ("Submit", GameModeMask.dialogue | GameModeMask.tutorialDialogue, c => { foreach (var d in dialogues) d.RequestNextLine(c); }),
            ("Phone", GameModeMask.dialogue, gm.dialogueManager.OpenPictureChoice),
            ("Cancel", GameModeMask.dialogue, gm.dialogueManager.MakeQuitChoice),
            ("Paranormal", GameModeMask.exploration | GameModeMask.filter, filters.SetParanormal),
            ("Past", GameModeMask.exploration | GameModeMask.filter, filters.SetPast),
            ("Lie", GameModeMask.exploration | GameModeMask.filter, filters.SetLie),
            ("SwitchFilter", GameModeMask.filter, filters.SwitchFilter),
            ("NoFilter", GameModeMask.filter, filters.SetNone));

        // Activation comes last: only now do the components under root wake, with all their fields
        // set.
        root.SetActive(true);
        return gm;
    }

    /// <summary>The phone: its main page and the pictures, cards and Spookypedia apps that its "State" shows.</summary>
    static void BuildPhone(GameManager gm, GameObject ui)
    {
        // PoltrManager goes on a "Poltr" child of UI. It gets an Animator, whose "State" reaction
        // is set at the end, and a GraphicRaycaster so pointer input reaches its buttons.
        var phone = gm.poltrManager = Add<PoltrManager>(ui, "Poltr");
        phone.animator = phone.gameObject.AddComponent<Animator>();
        phone.canvasGraphicRaycaster = phone.gameObject.AddComponent<GraphicRaycaster>();

        // A button per app, usable from the start; its Enabling clip makes a newly unlocked one usable.
        var home = Child(phone.gameObject, "MainPage");
        home.SetActive(false);
        phone.menuButtons = new List<PoltrManager.MenuButton>();
        foreach (var app in new[] { "Pictures", "Cards", "Spookypedia" })
        {
            // Each button's SetMode argument is its app name in lower case: "pictures", "cards" or
            // "spookypedia". The foreach variable is fresh for each pass, so each lambda keeps its
            // own app.
            var button = Button(home, app, () => phone.SetMode(app.ToLowerInvariant()));
            button.gameObject.AddComponent<Animator>().AddReaction(phone.enablingParameter, _ => button.interactable = true);
            // The saved key is "Poltr." plus the app name, for example "Poltr.Cards", with true as
            // the default.
            phone.menuButtons.Add(new PoltrManager.MenuButton { button = button, interactable = new SavableBool(true, "Poltr." + app) });
        }

        var pictures = gm.picturesManager = Add<PicturesManager>(phone.gameObject, "Pictures");
        pictures.gameObject.SetActive(false);
        pictures.pictureList = ScriptableObject.CreateInstance<PictureList>();
        pictures.availablePictures.domain = "Pictures";
        pictures.bigPicture = Add<Image>(pictures.gameObject, "BigPicture");
        pictures.bigPictureAspectRatioFitter = pictures.bigPicture.gameObject.AddComponent<AspectRatioFitter>();
        pictures.bigPictureLabel = Add<TextMeshProUGUI>(pictures.gameObject, "BigPictureLabel");
        // The new-picture animation shows over the game (outside the app) and ends with its animation event.
        var added = pictures.addPictureImage = Add<Image>(phone.gameObject, "AddPicture");
        pictures.addPictureAspectRatioFitter = added.gameObject.AddComponent<AspectRatioFitter>();
        pictures.addPictureAnimator = added.gameObject.AddComponent<Animator>();
        added.gameObject.AddComponent<PictureObtentionAnimationEvent>();
        // SendMessage calls OnDoneAddingPicture on each component of the AddPicture object that
        // has it, such as the PictureObtentionAnimationEvent added above. It runs TransitionLength
        // after the trigger, standing for the clip's animation event.
        pictures.addPictureAnimator.AddReaction(pictures.addPictureAnimationTrigger, a => a.gameObject.SendMessage("OnDoneAddingPicture"), TransitionLength);
        Button(pictures.gameObject, "PicturesBack", pictures.CloseButton, "Back");
        // Cancel is bound on the app's own object, so it is active only while state 2 shows that
        // object.
        Receiver(pictures.gameObject, ("Cancel", GameModeMask.everything, pictures.CloseButton));

        var cards = gm.cardsAppManager = Add<CardsAppManager>(phone.gameObject, "Cards");
        cards.gameObject.SetActive(false);
        var c = cards.gameObject;
        cards.characterSelection = Child(c, "CharacterSelection");
        cards.tasteSelection = Child(c, "TasteSelection");
        cards.cardsResult = Child(c, "CardsResult");
        cards.cardsMeaning = Child(c, "CardsMeaning");
        cards.characterListDisplayer = cards.characterSelection.AddComponent<CharacterListDisplayer>();
        cards.validateButton = Button(cards.tasteSelection, "Validate", cards.ValidateButton);
        cards.backButton = Button(c, "CardsBack", cards.BackButton, "Back");
        Receiver(c, ("Cancel", GameModeMask.everything, cards.BackButton));

        // Built before the State reaction, which switches the returned app's object on and off.
        var spookypedia = BuildSpookypedia(phone.gameObject);

        phone.animator.AddReaction("State", a =>
        {
            // State picks the page: 1 the main page, 2 pictures, 3 cards, 4 Spookypedia. Any other
            // value, such as 0, hides all four.
            int state = a.GetInteger("State");
            home.SetActive(state == 1);
            pictures.gameObject.SetActive(state == 2);
            cards.gameObject.SetActive(state == 3);
            spookypedia.gameObject.SetActive(state == 4);
            if (state == 1) phone.SetFirstSelected();               // as the main page's clip does
            // OnOpenMenu runs after the pictures object has been activated on the line above.
            if (state == 2) pictures.OnOpenMenu();
        });
    }

    /// <summary>
    /// The Spookypedia app: its main page (a category of buttons per article type, the miscellaneous ones each in a
    /// row that their sub-category indents, a three-state button per tag) and its article page. No articles.
    /// </summary>
    static SpookypediaManager BuildSpookypedia(GameObject phone)
    {
        // The app starts hidden, and its articles list is a new, empty instance.
        var app = Add<SpookypediaManager>(phone, "Spookypedia");
        app.gameObject.SetActive(false);
        app.articlesList = ScriptableObject.CreateInstance<SpookypediaArticlesList>();
        Button(app.gameObject, "SpookypediaBack", app.CloseButton, "Back");
        Receiver(app.gameObject, ("Cancel", GameModeMask.everything, app.CloseButton));

        var main = app.mainPageManager = Add<MainPageManager>(app.gameObject, "MainPage");
        main.scrollRect = Add<ScrollRect>(main.gameObject, "Scroll");
        main.scrollRect.verticalScrollbar = Add<Scrollbar>(main.gameObject, "MainPageScrollbar");
        MainPageManager.Category Category(string name, UnityAction<int> display)
        {
            var category = new MainPageManager.Category { container = Child(main.gameObject, name) };
            category.buttons = Enumerable.Range(0, 3).Select(i =>
            {
                // For Miscellaneous, each button gets its own Row object with a
                // HorizontalLayoutGroup, giving three rows. Other categories put their three
                // buttons straight in the container.
                var parent = name == "Miscellaneous" ? Add<HorizontalLayoutGroup>(category.container, "Row").gameObject : category.container;
                // display(i) uses the lambda's own i, so button 2 passes 2. The ToArray below runs
                // the Select at once, so the buttons exist before Category returns.
                var button = Button(parent, name + i, () => display(i));
                button.gameObject.SetActive(false);                         // shown for the articles that it lists
                button.localizeStringEvent = button.label.gameObject.AddComponent<LocalizeStringEvent>();
                // The label's text follows whatever string the LocalizeStringEvent produces.
                button.localizeStringEvent.OnUpdateString.AddListener(value => button.label.text = value);
                return button;
            }).ToArray();
            return category;
        }
        main.miscellaneous = Category("Miscellaneous", app.DisplayMiscellaneousArticle);
        main.spirits = Category("Spirit", app.DisplaySpiritArticle);
        main.ghosts = Category("Ghost", app.DisplayGhostArticle);
        main.poltergeists = Category("Poltergeist", app.DisplayPoltergeistArticle);
        // This order must match SpookypediaTag's declared order, since a tag's int value
        // (ectoplasm 0 through electomagnetism 6) indexes this array.
        var setters = new UnityAction<StateButton>[] { main.SetTagEctoplasm, main.SetTagTangible, main.SetCanHaunt,
            main.SetTagIllusion, main.SetTagPsychicInfluence, main.SetTagTerritorial, main.SetTagElectomagnetism };
        // GetValues yields the seven tags in value order, so tagButtons is ordered the same way.
        main.tagButtons = System.Enum.GetValues<SpookypediaTag>().Select(tag =>
        {
            var button = Add<StateButton>(main.gameObject, tag.ToString());  // the tutorial knows a tag's button by name
            button.stateCount = 3;                                          // any, with, without
            button.onClick.AddListener(setters[(int)tag]);
            return button;
        }).ToArray();
        // The tag tutorial's settings are the story's; left as a new component has them (no tag counts).
        main.tutorialConditionA = new Condition { variableA = "" };
        main.tutorialConditionB = new Condition { variableA = "" };
        main.tutorialConditionC = new Condition { variableA = "" };
        // Starts empty, saved under the "Spookypedia.Tutorial.Tag" key.
        main.tutorialTag = new SavableString("", "Spookypedia.Tutorial.Tag");

        var page = app.articleDisplayManager = Add<ArticleDisplayManager>(app.gameObject, "Article");
        page.gameObject.SetActive(false);
        page.scrollRect = Add<ScrollRect>(page.gameObject, "Scroll");
        page.scrollRect.verticalScrollbar = Add<Scrollbar>(page.gameObject, "ArticleScrollbar");
        // The article page's first selection is its scrollbar, so input there starts on scrolling.
        page.firstSelected = new Selectable[] { page.scrollRect.verticalScrollbar };
        page.illustrationContainer = Child(page.gameObject, "IllustrationBox");
        page.illustration = Add<Image>(page.illustrationContainer, "Illustration");
        page.illustrationAspectRatioFitter = page.illustration.gameObject.AddComponent<AspectRatioFitter>();
        page.titleText = Add<TextMeshProUGUI>(page.gameObject, "Title");
        page.typeText = Add<TextMeshProUGUI>(page.gameObject, "Type");
        page.otherNamesContainer = Child(page.gameObject, "OtherNames");
        page.otherNamesText = Add<TextMeshProUGUI>(page.otherNamesContainer, "Text");
        page.otherNamesLabel = Text("OtherNames", "Other names", "Autres noms");
        page.tagsContainer = Child(page.gameObject, "Tags");
        page.tag1 = Add<TextMeshProUGUI>(page.tagsContainer, "Tag1");
        page.tag2 = Add<TextMeshProUGUI>(page.tagsContainer, "Tag2");
        page.tag3 = Add<TextMeshProUGUI>(page.tagsContainer, "Tag3");
        // The seven tag names go in table "UI" under "Tag." plus the field name; the key keeps the
        // field's spelling whatever the displayed text says.
        page.ectoplasm = Text("Tag.ectoplasm", "Ectoplasm", "Ectoplasme");
        page.tangible = Text("Tag.tangible", "Tangible", "Tangible");
        page.canHaunt = Text("Tag.canHaunt", "Can haunt", "Peut hanter");
        page.illusion = Text("Tag.illusion", "Illusion", "Illusion");
        page.psychicInfluence = Text("Tag.psychicInfluence", "Psychic influence", "Influence psychique");
        page.territorial = Text("Tag.territorial", "Territorial", "Territorial");
        page.electomagnetism = Text("Tag.electomagnetism", "Electromagnetism", "Électromagnétisme");
        // Three paragraph slots, each a SpookypediaParagraph with a title and a text child.
        page.paragraphContainers = Enumerable.Range(0, 3).Select(i =>
        {
            var paragraph = Add<SpookypediaParagraph>(page.gameObject, "Paragraph" + i);
            paragraph.titleContainer = Add<TextMeshProUGUI>(paragraph.gameObject, "Title");
            paragraph.textContainer = Add<TextMeshProUGUI>(paragraph.gameObject, "Text");
            return paragraph;
        }).ToArray();
        (page.subtitleOpenningTag, page.subtitleClosingTag) = ("<b>", "</b>");
        return app;
    }

    static void BuildSaveLoadMenu(GameManager gm, GameObject ui)
    {
        var menu = gm.saveLoadMenu = Add<SaveLoadMenu>(ui);
        var panel = Panel(menu, out menu.animator);
        // It sits under the menu object, not the panel, so hiding the panel does not switch it
        // off.
        menu.SaveInProgressBox = Add<Animator>(menu.gameObject, "SaveInProgress");
        menu.saveTitle = Text("SaveTitle", "Save the game", "Sauvegarder la partie");
        menu.loadTitle = Text("LoadTitle", "Load a game", "Charger une partie");
        menu.saveConfirmationMessage = Text("SaveConfirmation", "Save in this slot?", "Sauvegarder dans cet emplacement ?");
        menu.loadConfirmationMessage = Text("LoadConfirmation", "Load this save?", "Charger cette sauvegarde ?");
        menu.title = Localized(panel, "Title");
        menu.title.StringReference = menu.saveTitle;                   // the menu opens in save mode
        // Only the entry matters: the new-game scene's name as a key in the Locations table, which
        // each slot's locationStringTable points to. The returned reference is dropped.
        Text(NewGameScene, "Garden", "Jardin", "Locations");
        menu.autosaveContainer = Child(panel, "AutosaveContainer");
        SaveSlot Slot(GameObject parent, string name)
        {
            var slot = Add<SaveSlot>(parent, name);
            // File names are the lowercased slot names: autosave, slot1, slot2 and slot3.
            slot.fileName = name.ToLowerInvariant();
            slot.animator = slot.gameObject.AddComponent<Animator>();
            slot.buttonPlus = slot.gameObject.AddComponent<ButtonPlus>();
            // The ButtonPlus sits on the slot's own object, and a click passes it to
            // SaveOrLoadGame.
            slot.buttonPlus.onClick.AddListener(() => slot.SaveOrLoadGame(slot.buttonPlus));
            slot.emptyContainer = Child(slot.gameObject, "Empty");
            slot.filledContainer = Child(slot.gameObject, "Filled");
            slot.image = Add<Image>(slot.filledContainer, "Screenshot");
            slot.date = Add<TextMeshProUGUI>(slot.filledContainer, "Date");
            slot.time = Add<TextMeshProUGUI>(slot.filledContainer, "Time");
            slot.location = Localized(slot.filledContainer, "Location");
            slot.locationStringTable = new LocalizedStringTable("Locations");
            return slot;
        }
        // The autosave slot goes in its own container; the other three sit directly in the panel.
        menu.autosaveSlot = Slot(menu.autosaveContainer, "Autosave");
        menu.autosaveSlot.isAutoSave = true;
        menu.saveSlots = new[] { Slot(panel, "Slot1"), Slot(panel, "Slot2"), Slot(panel, "Slot3") };
        Button(panel, "Back", menu.Close);
        Receiver(panel, ("Cancel", GameModeMask.everything, menu.Close));
    }

    /// <summary>Registers the title screen and the new-game scene as build scenes, title first.</summary>
    public static void RegisterScenes()
    {
        // A new save state on each call, with scene and gate fixed to the new game's start.
        NewGameSaveState = ScriptableObject.CreateInstance<SaveState>();
        NewGameSaveState.save = new Save { scene = NewGameScene, gate = NewGameGate };
        // Registered first, the title scene is the one Boot's build index 0 points to; the lambda
        // builds the scene's content.
        SceneManager.AddBuildScene(TitleScene, () =>
        {
            var root = new GameObject(TitleScene);
            // Same inactive-then-activate pattern as the GameManager root.
            root.SetActive(false);
            root.AddComponent<Canvas>();
            // The title hides the player and the phone and leaves the game in menu mode.
            var setter = root.AddComponent<SceneSetter>();
            setter.hideController = true;
            setter.gameModeOnStart = GameMode.menu;
            var title = root.AddComponent<OpenningScreenManager>();
            title.newGameSaveState = NewGameSaveState;
            title.quitValidationMessage = Text("Quit", "Quit the game?", "Quitter le jeu ?");
            title.continueButton = Button(root, "Continue", title.Continue);
            title.newGameButton = Button(root, "NewGame", title.NewGame, "New Game");
            // Declared null first so each lambda can pass its own button: the variable is read at
            // click time, after the assignment.
            ButtonPlus load = null, language = null, quit = null;
            load = Button(root, "Load", () => title.OpenLoadMenu(load));
            language = Button(root, "Language", () => title.OpenLanguageMenu(language));
            quit = Button(root, "Quit", () => title.QuitGame(quit));
            root.SetActive(true);
        });
        SceneManager.AddBuildScene(NewGameScene, () =>
        {
            // A SceneSetter left at its defaults, unlike the title's.
            new GameObject("SceneSetter").AddComponent<SceneSetter>();
            // The Spawnpoint's name, Entrance, is the gate NewGameSaveState names; it stands 1
            // unit above the ground.
            new GameObject(NewGameGate).AddComponent<Spawnpoint>().transform.position = new Vector3(0, 1, 0);
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            // Centre y -0.5 with height 1 puts the ground's top face at y 0, spanning x -20 to 20
            // and z -5 to 5.
            ground.center = new Vector3(0, -0.5f, 0);
            ground.size = new Vector3(40, 1, 10);
        });
    }

    /// <summary>
    /// Presses the named action of Controls for one frame (the next step processes the release); Submit, Cancel and
    /// Move also reach the selected object as Unity's input module sends them. False when there is no such action.
    /// </summary>
    public static bool Press(string name, object value = null)
    {
        // Controls being null (before BuildGameManager) and an unknown name both give false.
        var action = Controls?.FindAction(name);
        if (action == null) return false;
        action.Press(value);
        // Queued for the Update phase of the step run below, so EventSystem.current and its
        // selection are read then, not now.
        EngineHost.Enqueue(LoopPhase.Update, () =>
        {
            var es = EventSystem.current;
            var go = es ? es.currentSelectedGameObject : null;
            if (!go) return;
            if (name == "Submit") ExecuteEvents.Execute(go, new BaseEventData(es), ExecuteEvents.submitHandler);
            if (name == "Cancel") ExecuteEvents.Execute(go, new BaseEventData(es), ExecuteEvents.cancelHandler);
            // The dominant axis decides: (0.3, -0.8) gives Down and (1, 0.5) gives Right. When |x|
            // equals |y| the vertical wins, so (1, 1) gives Up. A zero vector sends nothing.
            if (name == "Move" && value is Vector2 v && v != Vector2.zero)
                ExecuteEvents.Execute(go, new AxisEventData(es) { moveVector = v, moveDir = Mathf.Abs(v.x) > Mathf.Abs(v.y)
                    ? (v.x > 0 ? MoveDirection.Right : MoveDirection.Left) : (v.y > 0 ? MoveDirection.Up : MoveDirection.Down) }, ExecuteEvents.moveHandler);
        });
        // One step processes the press and the queued UI event; the release is then left for the
        // next step.
        EngineHost.Step();
        action.Release();
        return true;
    }

    /// <summary>The active UI Selectable on an object of that name, or null.</summary>
    public static Selectable Find(string name)
        => Object.FindObjectsByType<Selectable>(FindObjectsSortMode.None).FirstOrDefault(s => s.name == name);

    /// <summary>A mouse click on the named Selectable: enter, down, up, click. False when there is none.</summary>
    public static bool Click(string name)
    {
        var target = Find(name);
        if (!target) return false;
        // A single left-button click.
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, clickCount = 1 };
        var go = target.gameObject;
        // The events go straight to the object, in the order a real click produces them, with no
        // raycast.
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
        return true;
    }

    public static bool Select(string name)
    {
        // The result converts to bool through UnityEngine.Object, so it is false when no such
        // Selectable is active.
        var target = Find(name);
        if (target) target.Select();
        return target;
    }

    /// <summary>A text of a string table ("UI" unless given), in English and French.</summary>
    static LocalizedString Text(string key, string en, string fr, string table = "UI")
    {
        // The same key goes in both the "en" and "fr" tables.
        LocalizationSettings.StringDatabase.AddEntry(table, "en", key, en);
        LocalizationSettings.StringDatabase.AddEntry(table, "fr", key, fr);
        return new LocalizedString(table, key);
    }

    /// <summary>A text on show that its LocalizeStringEvent fills.</summary>
    static LocalizeStringEvent Localized(GameObject parent, string name)
    {
        var localized = Add<LocalizeStringEvent>(parent, name);
        var text = localized.gameObject.AddComponent<TextMeshProUGUI>();
        // Each update writes the string into the TextMeshPro text on the same object.
        localized.OnUpdateString.AddListener(value => text.text = value);
        return localized;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        // worldPositionStays is false, so the new object keeps default local position, rotation
        // and scale and sits at the parent's origin.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Without a name, the object is named after the component type, for example "PauseMenu".
    /// </summary>
    static T Add<T>(GameObject parent, string name = null) where T : Component => Child(parent, name ?? typeof(T).Name).AddComponent<T>();

    /// <summary>A menu's hidden panel, shown and hidden by the menu animator's "Open" bool.</summary>
    static GameObject Panel(Component menu, out Animator animator)
    {
        // The Animator goes on the menu's own object; the panel child starts hidden, and the
        // reaction mirrors "Open" onto it.
        var a = animator = menu.gameObject.AddComponent<Animator>();
        var panel = Child(menu.gameObject, "Panel");
        panel.SetActive(false);
        a.AddReaction("Open", _ => panel.SetActive(a.GetBool("Open")));
        return panel;
    }

    /// <summary>A button with a label, below its siblings (for navigation), clicking to the given call.</summary>
    static ButtonPlus Button(GameObject parent, string name, UnityAction onClick, string label = null)
    {
        var button = Add<ButtonPlus>(parent, name);
        // childCount already includes the new button, so the first child sits at -50 and the next
        // at -100, keeping siblings in a top-to-bottom order for navigation.
        button.transform.localPosition = new Vector3(0, -50 * parent.transform.childCount, 0);
        button.label = Add<TextMeshProUGUI>(button.gameObject, "Label");
        button.label.text = label ?? name;
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>An InputReceiver on the object listening to Controls, each action bound to a call in some modes.</summary>
    static void Receiver(GameObject go, params (string action, GameModeMask modes, UnityAction<Ctx> call)[] bindings)
    {
        // Each call adds one InputReceiver using the shared Controls and the "Game" map.
        var receiver = go.AddComponent<InputReceiver>();
        receiver.actionAsset = Controls;
        receiver.actionMap = "Game";
        foreach (var (action, modes, call) in bindings)
        {
            // Bindings with the same action name go into one Input, created on its first
            // appearance; each binding becomes a ModalActionEvent holding its mode mask and call.
            var input = receiver.inputs.Find(i => i.action == action);
            if (input == null) receiver.inputs.Add(input = new InputReceiver.Input { action = action, events = new List<InputReceiver.ModalActionEvent>() });
            var e = new InputReceiver.ModalActionEvent { gameMode = modes, actionEvent = new UnityEvent<Ctx>() };
            e.actionEvent.AddListener(call);
            input.events.Add(e);
        }
    }
}
