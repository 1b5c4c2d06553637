using System;
using System.Collections.Generic;
using System.Linq;
using SaveSystem;
using Spookypedia;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;
using static GameManager;
using Pref = Character.DialoguePreference.Type;
using Taste = Character.Taste;
using Tag = Spookypedia.SpookypediaTag;
using Type = Spookypedia.SpookypediaArticle.Type;

/// <summary>
/// The phone and its apps over GameSetup's game. Added here as a scene or prefab would hold them: the Pictures
/// folders, the Cards tiles, toggles, cards and meanings, the assets the apps read (characters, pictures, articles).
/// </summary>
public class PhoneAppsTests : GameTest
{
    static GameObject Child(UnityEngine.Object parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent is GameObject g ? g.transform : ((Component)parent).transform, false);
        return go;
    }

    static T Add<T>(UnityEngine.Object parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    static T Asset<T>(string name) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        a.name = name;
        return a;
    }

    static GameObject Selected => EventSystem.current.currentSelectedGameObject;

    static Sprite Sprite(int w, int h) => UnityEngine.Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), Vector2.zero);

    /// <summary>A localized string of the table (English text).</summary>
    static LocalizedString Text(string key, string text, string table = "Game")
    {
        LocalizationSettings.StringDatabase.AddEntry(table, "en", key, text);
        return new LocalizedString(table, key);
    }

    static void Log(List<string> log, params (string name, UnityEvent e)[] events)
    {
        foreach (var (n, e) in events) e.AddListener(() => log.Add(n));
    }

    static void Click(params string[] names)
    {
        foreach (var n in names) Assert.True(GameSetup.Click(n), n);
    }

    /// <summary>The game, once its transition screen has opened on exploration.</summary>
    static GameManager Boot()
    {
        var gm = GameSetup.BuildGameManager();
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameMode.exploration));
        return gm;
    }

    /// <summary>A dialogue tree of empty nodes (each ends the dialogue) that save their visit.</summary>
    static DialogueTree Tree(string name, params string[] nodes)
    {
        var tree = Asset<DialogueTree>(name);
        foreach (var n in nodes)
        {
            var node = Asset<DialogueNode>(n);
            node.saveNodeVisit = true;
            tree.nodes.Add(node);
        }
        return tree;
    }

    static bool Visited(GameManager gm, string tree, string node) => gm.saveManager.HasVariable("Nodes." + tree + "." + node);

    /// <summary>From Start, picture "Photo" leads to Answer, quitting (when offered) to Quit, skipping to After.</summary>
    static DialogueTree PictureQuestion(bool withQuit)
    {
        var tree = Tree("Ask", "Start", "Answer", "Quit", "After");
        var n = tree.nodes;
        var branch = Asset<DialogueBranch>("Branch");
        var choice = Asset<DialogueChoice>("Choice");
        (choice.choiceLine, choice.output) = ("Photo", new BaseNode.Output(n[1]));
        branch.Pictures.Add(choice);
        branch.quit = new BaseNode.Output(withQuit ? n[2] : null);
        ((DialogueNode)n[0]).elements.Add(branch);
        n[0].output = new BaseNode.Output(n[3]);
        return tree;
    }

    static Character Person(string name, string displayName, Sprite picture = null)
    {
        var c = Asset<Character>(name);
        (c.localizedDisplayName, c.picture) = (Text(name, displayName), picture);
        Text(c.folderKey, c.folderKey + " folder", "Folders");
        return c;
    }

    static Picture Picture(string name, string displayName, string folder, Sprite sprite)
    {
        var p = Asset<Picture>(name);
        (p.localizedDisplayName, p.localizedFolder, p.sprite) = (Text(name, displayName), Text(folder, folder + " folder", "Folders"), sprite);
        (p.dialogueTree, p.startNode) = (Tree(name, "Start"), "Start");
        return p;
    }

    /// <summary>The Pictures app's two folder slots of three tiles, labelled from the "Folders" table.</summary>
    static GameManager PicturesApp(Character[] characters, params Picture[] list)
    {
        var gm = Boot();
        var app = gm.picturesManager;
        app.folders = Enumerable.Range(0, 2).Select(f =>
        {
            var folder = Add<PictureFolderManager>(app, "Folder" + f);
            folder.stringTable = new LocalizedStringTable("Folders");
            folder.localizeStringEvent = folder.gameObject.AddComponent<LocalizeStringEvent>();
            var label = Add<TextMeshProUGUI>(folder, "Label");
            folder.localizeStringEvent.OnUpdateString.AddListener(t => label.text = t);
            folder.HeaderToggle = Add<TogglePlus>(folder, "Header" + f);
            folder.pictureContainers = Enumerable.Range(0, 3).Select(i =>
            {
                var tile = Add<ButtonPlus>(folder, $"Tile{f}{i}");
                tile.targetImage = Add<Image>(tile, "Image");
                tile.targetImage.gameObject.AddComponent<AspectRatioFitter>();
                return new PictureListDisplayer.PictureContainer { container = tile };
            }).ToArray();
            return folder;
        }).ToArray();
        app.selectOnEnable = app.folders.Select(f => (Selectable)f.HeaderToggle).ToArray();
        gm.charactersManager.characterList.itemList.AddRange(characters);
        app.pictureList.itemList.AddRange(list);
        return gm;
    }

    static string Label(PictureFolderManager folder) => folder.GetComponentInChildren<TextMeshProUGUI>().text;

    static Sprite TileSprite(PictureFolderManager folder, int i)
    {
        var tile = folder.pictureContainers[i].container;
        return tile.gameObject.activeSelf ? tile.targetImage.sprite : null;
    }

    /// <summary>A character with three tastes and three dialogue preferences (type, good reaction).</summary>
    static Character Taster(string name, Taste[] t, params (Pref type, bool reaction)[] p)
    {
        var c = Person(name, name, Sprite(10, 10));
        c.icon = Sprite(5, 5);
        (c.tasteA, c.tasteB, c.tasteC) = (t[0], t[1], t[2]);
        Character.DialoguePreference P(int i) => new() { type = p[i].type, reaction = p[i].reaction };
        (c.dialoguePrefrenceA, c.dialoguePrefrenceB, c.dialoguePrefrenceC) = (P(0), P(1), P(2));
        return c;
    }

    /// <summary>
    /// The Cards app's UI: three character tiles, a toggle per taste, three result cards and a button to the meanings
    /// panel (a button per tarot card); tarot cards of three types; its events logged. Ghost (cards unknown; likes
    /// music, books, animals) and Witch (cards known) are met, Stranger is not.
    /// </summary>
    static CardsAppManager CardsApp(GameManager gm, List<string> events, out Character[] cast)
    {
        var app = gm.cardsAppManager;
        var grid = app.characterListDisplayer;
        grid.pictureContainers = Enumerable.Range(0, 3).Select(i =>
        {
            var tile = Add<CharacterSelectorButton>(grid, "Character" + i);
            tile.targetImage = Add<Image>(tile, "Image");
            tile.targetImage.gameObject.AddComponent<AspectRatioFitter>();
            var small = tile.smallCardsContainer = Child(tile, "SmallCards");
            (tile.smallCard1, tile.smallCard2, tile.smallCard3) = (Add<Image>(small, "1"), Add<Image>(small, "2"), Add<Image>(small, "3"));
            return new CharacterListDisplayer.PictureContainer { container = tile };
        }).ToArray();
        app.tasteToggles = new();
        foreach (var taste in Enum.GetValues<Taste>())
        {
            var toggle = app.tasteToggles[taste] = Add<Toggle>(app.tasteSelection, taste.ToString());
            var relay = toggle.gameObject.AddComponent<TasteSelectionToggle>();
            (relay.cardsAppManager, relay.taste) = (app, taste);
            toggle.onValueChanged.AddListener(relay.SelectTaste);
        }
        (app.firstTasteButton, app.portrait) = (app.tasteToggles[Taste.music], Add<Image>(app.tasteSelection, "Portrait"));
        var result = app.cardsResult;
        (app.card1, app.card2, app.card3) = (Add<Image>(result, "Card1"), Add<Image>(result, "Card2"), Add<Image>(result, "Card3"));
        Add<ButtonPlus>(result, "Meanings").onClick.AddListener(app.ShowCardsMeaning);
        app.cards = Asset<TarotCardList>("Cards");
        app.cards.cards = new[] { Pref.humour, Pref.logic, Pref.mystery }.Select(t => new TarotCard
        {
            dialoguePreference = t, key = t.ToString(), visual = Sprite(20, 30), icon = Sprite(4, 6),
            displayName = Text("Card." + t, "the " + t), description = Text("Meaning." + t, "About " + t),
        }).ToList();
        var meaning = app.cardsMeaning.AddComponent<CardsMeaningDisplayer>();
        (meaning.illustration, meaning.nameLabel, meaning.description) = (Add<Image>(meaning, "Picture"), Add<TextMeshProUGUI>(meaning, "Name"), Add<TextMeshProUGUI>(meaning, "Text"));
        foreach (var card in app.cards.cards)
        {
            var button = Add<ButtonPlus>(meaning, card.key + " card");
            button.onHighlight.AddListener(() => meaning.DisplayCard(card.key));
            meaning.firstSelectedButton ??= button;
        }
        Log(events, ("wrong character", app.WrongCharacterEvent), ("right character", app.RightCharacterEvent), ("quit characters", app.TutorialQuitCharacterEvent),
            ("quit tastes", app.TutorialQuitTasteEvent), ("wrong tastes", app.wrongTastesEvent), ("tutorial wrong", app.tutorialWrongTastesEvent), ("tutorial right", app.tutorialRightTastesEvent));

        cast = new[]
        {
            Taster("Ghost", new[] { Taste.music, Taste.books, Taste.animals }, (Pref.humour, true), (Pref.logic, false), (Pref.mystery, true)),
            Taster("Stranger", new[] { Taste.art, Taste.art, Taste.art }, default, default, default),
            Taster("Witch", new[] { Taste.art, Taste.food, Taste.sport }, (Pref.mystery, false), (Pref.humour, true), (Pref.logic, true)),
        };
        gm.charactersManager.characterList.itemList.AddRange(cast);
        gm.charactersManager.charactersMetAndCardDrawn.Add("Ghost", false);
        gm.charactersManager.charactersMetAndCardDrawn.Add("Witch", true);
        gm.poltrManager.OpenPhoneMenu(true);
        gm.poltrManager.SetMode("cards");
        Step();
        return app;
    }

    static SpookypediaArticle Article(string name, Type type, string sub = null, bool header = false, params Tag[] tags)
    {
        var a = Asset<SpookypediaArticle>(name);
        (a.type, a.hasSubCategory, a.subCategory, a.categoryHeader) = (type, sub != null, sub, header);
        a.localizedDisplayName = Text("Article." + name, name);
        object t = a.tags;
        foreach (var tag in tags) typeof(SpookypediaTags).GetField(tag.ToString()).SetValue(t, true);
        a.tags = (SpookypediaTags)t;
        return a;
    }

    static SpookypediaArticle[] Articles() => new[]
    {
        Article("Wisp", Type.spirit, tags: new[] { Tag.ectoplasm, Tag.illusion }),
        Article("Seance", Type.miscellaneous, "Rituals"),
        Article("Phantom", Type.ghost, tags: new[] { Tag.tangible, Tag.canHaunt, Tag.territorial, Tag.electomagnetism }),
        Article("Rituals", Type.miscellaneous, "Rituals", true),
        Article("Banshee", Type.spirit, tags: new[] { Tag.ectoplasm, Tag.tangible }),
        Article("Knocker", Type.poltergeist, tags: Tag.tangible),
        Article("Haunting", Type.miscellaneous),
    };

    static Condition Always => new Condition { testType = Condition.TestType.notEqual, variableA = "Unset" };

    /// <summary>
    /// GameSetup's Spookypedia with the articles and the tag tutorial on ectoplasm, tangible and illusion (events
    /// logged), opened from the phone's main page.
    /// </summary>
    static SpookypediaManager Spookypedia(GameManager gm, List<string> events, params SpookypediaArticle[] articles)
    {
        var app = gm.poltrManager.GetComponentInChildren<SpookypediaManager>(true);
        app.articlesList.itemList.AddRange(articles);
        var main = app.mainPageManager;
        (main.tutorialTagA, main.tutorialTagB, main.tutorialTagC) = (Tag.ectoplasm, Tag.tangible, Tag.illusion);
        (main.tutorialConditionA, main.tutorialConditionB, main.tutorialConditionC) = (Always, Always, Always);
        main.tutorialTag = new SavableString("ectoplasm", "Spookypedia.Tutorial.Tag");
        Log(events, ("valid first", main.validFirstTagTutorialEvent), ("invalid first", main.invalidFirstTagTutorialEvent), ("second", main.secondTagTutorialEvent),
            ("last", main.lastTagTutorialEvent), ("quit", app.tutorialQuitEvent), ("see article", app.tutorialSeeArticle));
        gm.poltrManager.OpenPhoneMenu(true);
        Step();
        Click("Spookypedia");
        Step(3);
        return app;
    }

    static bool[] Shown(params MainPageManager.Category[] categories) => categories.SelectMany(c => c.buttons).Select(b => b.gameObject.activeSelf).ToArray();

    [Fact]
    public void J28_Phone()
    {
        int enabling = 0, rings = 0;
        var gm = Boot();
        var phone = gm.poltrManager;
        var buttons = phone.menuButtons.Select(b => b.button).ToArray();
        gm.saveManager.SetVariable("Poltr.Cards", false);                  // the story has not unlocked the cards
        buttons[1].animator.AddReaction(phone.enablingParameter, _ => enabling++);
        phone.animator.AddReaction("Ring", _ => rings++);
        Assert.True(phone.animator.GetBool("GameModeAllowPrompt"));

        // The phone input opens the main page, the first unlocked button focused.
        GameSetup.Press("Phone");
        Step();
        Assert.Equal((GameMode.phoneMenu, 1, false), (gm.Mode, phone.animator.GetInteger("State"), phone.animator.GetBool("GameModeAllowPrompt")));
        Assert.Same(buttons[0].gameObject, Selected);
        Assert.False(buttons[1].interactable);

        // A main page button opens its app; each State shows its app panel (running its OnEnable); the phone input
        // does not close an app page.
        Click("Pictures");
        Step();
        Assert.True(gm.picturesManager.gameObject.activeSelf);
        GameSetup.Press("Phone");
        Assert.Equal(GameMode.phoneMenu, gm.Mode);
        phone.SetMode("cards");
        Step();
        Assert.False(gm.picturesManager.gameObject.activeSelf);
        Assert.True(gm.cardsAppManager.characterSelection.activeInHierarchy);
        Click("CardsBack");
        Step();
        Assert.Equal(PoltrManager.PoltrMode.mainPage, phone.Mode);

        // Unlocking is saved and plays the Enabling clip once.
        phone.ActivateMenuButton("CARDS");
        Step(2);
        Assert.True(buttons[1].interactable);
        Assert.True(gm.saveManager.HasBool("Poltr.Cards", out var saved) && saved);
        GameSetup.Press("Phone");
        Assert.Equal((GameMode.exploration, 0), (gm.Mode, phone.animator.GetInteger("State")));
        GameSetup.Press("Phone");
        Step(2);
        Assert.Equal(1, enabling);

        // A ring now, and one after half a second.
        phone.RingPrompt("now");
        phone.RingPrompt("0,5");
        Step(2);
        Assert.Equal(1, rings);
        Step(30);
        Assert.Equal(2, rings);

        // Starting the phone's dialogue hides the phone.
        (phone.dialogueTree, phone.startNode) = (Tree("Poltr", "Start"), "Start");
        phone.StartPoltrDialogue();
        Assert.Equal(0, phone.animator.GetInteger("State"));
        Step(2);
        Assert.True(Visited(gm, "Poltr", "Start"));
        Assert.Equal(GameMode.exploration, gm.Mode);

        // A named input goes to its base event, or in a tutorial to the handlers of the tutorial's type.
        var input = New<PoltrInputManager>();
        var calls = new List<string>();
        var back = new PoltrInputManager.InputEvent { name = "Back", differentEventsInTutorials = true, baseEvent = new(), tutorialEvents = new() };
        back.baseEvent.AddListener(() => calls.Add("base"));
        foreach (var type in new[] { PoltrInputManager.TutorialTypeFlags.cards, PoltrInputManager.TutorialTypeFlags.spookypedia })
        {
            var e = new PoltrInputManager.TutorialEvent { tutorialType = type, tutorialEvent = new() };
            e.tutorialEvent.AddListener(() => calls.Add(type.ToString()));
            back.tutorialEvents.Add(e);
        }
        input.inputEvents = new() { back };
        input.InvokeInputEvent("back");
        gm.Mode = GameMode.tutorial;
        input.SetTutorialType("spookypedia");
        input.InvokeInputEvent("Back");
        input.SetTutorialType(1);
        input.InvokeInputEvent("Back");
        Assert.Equal(new[] { "base", "spookypedia", "cards" }, calls);
        AssertNoExceptions();
    }

    [Fact]
    public void Phone_FocusLockingAndClosing()
    {
        var gm = Boot();
        var phone = gm.poltrManager;
        var b = phone.menuButtons.Select(x => x.button).ToArray();
        gm.saveManager.SetVariable("Poltr.Pictures", false);

        // Focus skips locked buttons, then returns to the last highlighted one.
        phone.OpenPhoneMenu(true);
        Step();
        Assert.Same(b[1].gameObject, Selected);
        GameSetup.Select("Spookypedia");
        phone.OpenPhoneMenu(false);
        Step();
        phone.OpenPhoneMenu(true);
        Step();
        Assert.Same(b[2].gameObject, Selected);

        // Locking the menu drops the focus; unlocking gives each button its saved state back.
        phone.MenuButtonsInterractable = false;
        Assert.Equal(new[] { false, false, false }, b.Select(x => x.interactable));
        Assert.Null(Selected);
        phone.MenuButtonsInterractable = true;
        Assert.Equal(new[] { false, true, true }, b.Select(x => x.interactable));
        // With every button locked, nothing is focused.
        gm.saveManager.SetVariable("Poltr.Cards", false);
        gm.saveManager.SetVariable("Poltr.Spookypedia", false);
        phone.MenuButtonsInterractable = true;
        Assert.Null(Selected);

        // Opening from an app page does nothing; closing without the game mode works from any page.
        phone.SetMode("cards");
        phone.OpenPhoneMenu(true);
        Assert.Equal(PoltrManager.PoltrMode.cards, phone.Mode);
        phone.OpenPhoneMenuWithoutChangingGameMode(false);
        Assert.Equal((PoltrManager.PoltrMode.hidden, GameMode.phoneMenu), (phone.Mode, gm.Mode));

        // The prompt shows in exploration and loading only.
        gm.Mode = GameMode.loading;
        Assert.True(phone.animator.GetBool("GameModeAllowPrompt"));
        gm.Mode = GameMode.menu;
        Assert.False(phone.animator.GetBool("GameModeAllowPrompt"));
        AssertNoExceptions();
    }

    [Fact]
    public void J29_PicturesApp()
    {
        Sprite portrait = Sprite(10, 20), photoSprite = Sprite(40, 20), letterSprite = Sprite(30, 30);
        var gm = PicturesApp(new[] { Person("Ghost", "Casper", portrait), Person("Stranger", "Nobody") },
            Picture("Photo", "Old photo", "Evidence", photoSprite), Picture("Letter", "Letter", "Evidence", letterSprite),
            Picture("Key", "Key", "Evidence", letterSprite), Picture("Ring", "Ring", "Evidence", letterSprite));
        var app = gm.picturesManager;
        var phone = gm.poltrManager;
        gm.charactersManager.charactersMetAndCardDrawn.Add("Ghost", false);
        app.availablePictures.Add("Photo");
        app.folders[0].HeaderToggle.isOn = true;

        // Opening: met characters, then saved pictures, each in its labelled folder; headers collapsed.
        phone.OpenPhoneMenu(true);
        phone.SetMode("pictures");
        Step();
        Assert.Equal(new[] { "Characters folder", "Evidence folder" }, app.folders.Select(Label));
        Assert.Equal(new[] { portrait, null, photoSprite }, new[] { TileSprite(app.folders[0], 0), TileSprite(app.folders[0], 1), TileSprite(app.folders[1], 0) });
        Assert.Equal(2f, app.folders[1].pictureContainers[0].container.targetImage.GetComponent<AspectRatioFitter>().aspectRatio);
        Assert.False(app.folders[0].HeaderToggle.isOn);
        Assert.Same(app.folders[0].HeaderToggle.gameObject, Selected);

        // Highlighting a tile shows it big, with its name.
        GameSetup.Select("Tile00");
        Assert.Equal((portrait, "Casper"), (app.bigPicture.sprite, app.bigPictureLabel.text));
        GameSetup.Select("Tile10");
        Assert.Equal((photoSprite, "Old photo", 2f), (app.bigPicture.sprite, app.bigPictureLabel.text, app.bigPictureAspectRatioFitter.aspectRatio));

        // A new picture: saved, in its folder, the game held in loading until the animation's event.
        Assert.True(app.AddPicture("Letter", true));
        Assert.Equal(GameMode.loading, gm.Mode);
        Assert.True(gm.saveManager.HasVariable("Pictures.Letter"));
        Assert.Equal((letterSprite, letterSprite), (TileSprite(app.folders[1], 1), app.addPictureImage.sprite));
        Step(60);
        Assert.Equal(GameMode.loading, gm.Mode);
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameMode.phoneMenu, 60));
        // Two pictures during one animation: the mode comes back when it ends.
        Assert.True(app.AddPicture("Key", true) && app.AddPicture("Ring", true));
        Assert.True(EngineHost.RunUntil(() => !app.PictureIsBeingAdded, 120));
        Step();
        Assert.Equal(GameMode.phoneMenu, gm.Mode);

        // Back goes to the main page; clicking a picture outside a dialogue starts its dialogue.
        Click("PicturesBack");
        Assert.Equal(PoltrManager.PoltrMode.mainPage, phone.Mode);
        phone.SetMode("pictures");
        Step();
        Click("Tile10");
        Assert.True(Visited(gm, "Photo", "Start"));
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameMode.exploration));

        // In a dialogue asking for a picture, a click answers it; Back takes the quit option and hides the phone.
        foreach (var click in new[] { "Tile10", "PicturesBack" })
        {
            gm.dialogueManager.StartDialogue(PictureQuestion(true), "Start");
            Step();
            phone.Mode = PoltrManager.PoltrMode.pictures;
            Step();
            Click(click);
            Assert.True(EngineHost.RunUntil(() => gm.Mode == GameMode.exploration));
        }
        Assert.True(Visited(gm, "Ask", "Answer") && Visited(gm, "Ask", "Quit") && !Visited(gm, "Ask", "After"));
        Assert.Equal(PoltrManager.PoltrMode.hidden, phone.Mode);
        AssertNoExceptions();
    }

    [Fact]
    public void Pictures_RefusedAddsFolderDeletionAndSkippedChoice()
    {
        Sprite photo = Sprite(20, 10), map = Sprite(30, 10), note = Sprite(10, 10);
        var gm = PicturesApp(new[] { Person("Ghost", "Casper", Sprite(10, 10)) }, Picture("Photo", "Photo", "Evidence", photo), Picture("Map", "Map", "Places", map),
            Picture("Note", "Note", "Evidence", note));
        var app = gm.picturesManager;
        gm.charactersManager.charactersMetAndCardDrawn.Add("Ghost", false);
        gm.poltrManager.SetMode("pictures");
        Step();

        // A picture already obtained, or unknown, is refused and holds nothing.
        Assert.True(app.AddPicture("Photo", false));
        Assert.False(app.AddPicture("Photo", true));
        Assert.False(app.AddPicture("Nothing", true));
        Assert.Equal((GameMode.exploration, false), (gm.Mode, app.PictureIsBeingAdded));

        // Deleting a folder moves the next one (label, pictures and their actions) into its slot and frees the last.
        app.DeleteFolder("Characters");
        Assert.Equal(("Evidence folder", photo), (Label(app.folders[0]), TileSprite(app.folders[0], 0)));
        Assert.False(app.folders[1].gameObject.activeSelf);
        GameSetup.Select("Tile00");
        Assert.Equal(photo, app.bigPicture.sprite);
        Assert.True(app.AddPicture("Map", false));
        Assert.Equal(("Places folder", map), (Label(app.folders[1]), TileSprite(app.folders[1], 0)));
        // Folders made again from names already obtained hold those pictures.
        app.CreateList(new() { "Map", "Photo" });
        Assert.Equal(new[] { map, photo }, app.folders.Select(f => TileSprite(f, 0)));

        // Deleting a picture moves the next one (sprite, ratio, highlight) into its tile.
        Assert.True(app.AddPicture("Note", false));
        app.folders[1].DeletePicture("Photo");
        GameSetup.Select("Tile10");
        var tile = app.folders[1].pictureContainers[0].container.targetImage;
        Assert.Equal((note, 1f, note, null), (tile.sprite, tile.GetComponent<AspectRatioFitter>().aspectRatio, app.bigPicture.sprite, TileSprite(app.folders[1], 1)));

        // Back in a dialogue asking for a picture, with no quit option, skips the choice.
        gm.dialogueManager.StartDialogue(PictureQuestion(false), "Start");
        Step();
        gm.poltrManager.Mode = PoltrManager.PoltrMode.pictures;
        Step();
        Click("PicturesBack");
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameMode.exploration));
        Assert.True(Visited(gm, "Ask", "After") && !Visited(gm, "Ask", "Quit"));
        AssertNoExceptions();
    }

    [Fact]
    public void J30_CardsApp()
    {
        var gm = Boot();
        var events = new List<string>();
        var app = CardsApp(gm, events, out var cast);
        var cards = app.cards.cards.ToDictionary(c => c.key);

        // The met characters, known cards shown as small icons; the first one focused.
        var tiles = app.characterListDisplayer.pictureContainers.Select(c => c.container).ToArray();
        Assert.Equal(new[] { true, true, false }, tiles.Select(t => t.gameObject.activeSelf));
        Assert.Equal((cast[0].picture, cast[2].picture), (tiles[0].targetImage.sprite, tiles[1].targetImage.sprite));
        Assert.Equal((false, true), (tiles[0].smallCardsContainer.activeSelf, tiles[1].smallCardsContainer.activeSelf));
        Assert.Equal(cards["mystery"].icon, tiles[1].smallCard1.sprite);
        Assert.Same(tiles[0].gameObject, Selected);

        // Unknown cards: guess three tastes (a fourth drops the oldest); a wrong guess fires its event.
        Click("Character0");
        Assert.Equal((CardsAppManager.ModeEnum.tasteSelection, false, true), (app.Mode, app.characterSelection.activeSelf, app.tasteSelection.activeSelf));
        Assert.Equal(cast[0].icon, app.portrait.sprite);
        Assert.Same(app.firstTasteButton.gameObject, Selected);
        Click("music", "books", "nature", "animals");
        Assert.False(app.tasteToggles[Taste.music].isOn);
        Assert.Equal(new[] { Taste.books, Taste.nature, Taste.animals }, app.selectedTastes);
        Click("Validate");
        Assert.Equal(new[] { "wrong tastes" }, events);
        Assert.Equal(CardsAppManager.ModeEnum.tasteSelection, app.Mode);

        // The right tastes: cards drawn (saved) and shown, a bad reaction turned over.
        Click("nature", "music", "Validate");
        Assert.Equal(CardsAppManager.ModeEnum.cardResult, app.Mode);
        Assert.True(gm.saveManager.HasBool("Characters.Ghost", out var drawn) && drawn);
        var shown = new[] { app.card1, app.card2, app.card3 };
        Assert.Equal(new[] { cards["humour"].visual, cards["logic"].visual, cards["mystery"].visual }, shown.Select(c => c.sprite));
        Assert.Equal(new[] { 0, 180, 0 }, shown.Select(c => Mathf.RoundToInt(c.transform.localEulerAngles.z)));
        Assert.True(tiles[0].smallCardsContainer.activeSelf);

        // Meanings: the highlighted card's illustration, name in capitals and description.
        Click("Meanings");
        var meaning = app.cardsMeaning.GetComponent<CardsMeaningDisplayer>();
        Assert.Equal((cards["humour"].visual, "THE HUMOUR", "About humour"), (meaning.illustration.sprite, meaning.nameLabel.text, meaning.description.text));
        GameSetup.Select("logic card");
        Assert.Equal("THE LOGIC", meaning.nameLabel.text);

        // Back steps back to the result, the characters, then the phone's main page.
        Click("CardsBack");
        Assert.Equal(CardsAppManager.ModeEnum.cardResult, app.Mode);
        Click("CardsBack");
        Assert.Equal(CardsAppManager.ModeEnum.characterSelection, app.Mode);
        Click("CardsBack");
        Assert.Equal(PoltrManager.PoltrMode.mainPage, gm.poltrManager.Mode);

        // Known cards go straight to the result.
        gm.poltrManager.SetMode("cards");
        Step();
        Click("Character1");
        Assert.Equal((cards["mystery"].visual, 180), (app.card1.sprite, Mathf.RoundToInt(app.card1.transform.localEulerAngles.z)));
        AssertNoExceptions();
    }

    [Fact]
    public void Cards_Tutorial()
    {
        var gm = Boot();
        var events = new List<string>();
        var app = CardsApp(gm, events, out _);
        app.tutorialCharacterName = "Ghost";
        gm.Mode = GameMode.tutorial;

        // Only the tutorial's character can be picked; Back and the guesses fire the tutorial's events.
        Click("CardsBack", "Character1", "Character0", "CardsBack");
        Assert.Equal((CardsAppManager.ModeEnum.tasteSelection, PoltrManager.PoltrMode.cards), (app.Mode, gm.poltrManager.Mode));
        Click("music", "Validate", "books", "animals", "Validate");
        Assert.Equal(CardsAppManager.ModeEnum.cardResult, app.Mode);
        Assert.Equal(new[] { "quit characters", "wrong character", "right character", "quit tastes", "wrong tastes", "tutorial wrong", "tutorial right" }, events);
        AssertNoExceptions();
    }

    [Fact]
    public void J31_Spookypedia()
    {
        var gm = Boot();
        var events = new List<string>();
        var articles = Articles();
        var wisp = articles[0];
        wisp.illustration = Sprite(30, 10);
        wisp.localizedOtherNames = Text("Wisp.Names", "Will-o'-the-wisp");
        SpookypediaArticle.Paragraph Par(string title, string content) => new() { title = Text(title, title), content = Text(title + ".Text", content) };
        var origins = Par("Origins", "Born of light.");
        wisp.paragraphs = new[] { new SpookypediaArticle.ParentParagraph { title = origins.title, content = origins.content, subParagraphs = new[] { Par("Sightings", "At night.") } } };
        var app = Spookypedia(gm, events, articles);
        var main = app.mainPageManager;
        Assert.Same(main.spirits.buttons[0].gameObject, Selected);

        // The category lists sorted by path; miscellaneous rows indented by sub-category, a gap before a new group.
        Assert.Equal(new[] { "Banshee", "Wisp" }, main.spirits.articles.Select(a => a.name));
        Assert.Equal(new[] { "Haunting", "Rituals", "Seance" }, main.miscellaneous.articles.Select(a => a.name));
        Assert.Equal("Banshee", main.spirits.buttons[0].localizeStringEvent.StringReference.GetLocalizedString());
        Assert.Equal(new[] { true, true, false }, Shown(main.spirits));
        var rows = main.miscellaneous.buttons.Select(b => b.GetComponentInParent<HorizontalLayoutGroup>().padding);
        Assert.Equal(new[] { (0, 0), (0, 25), (50, 0) }, rows.Select(r => (r.left, r.top)));
        Assert.Equal(1f, main.scrollRect.verticalScrollbar.value);

        // A tag's button cycles any / with / without, filtering spirits, ghosts and poltergeists.
        var all = Shown(main.spirits, main.ghosts, main.poltergeists);
        Click("ectoplasm");
        Assert.Equal(new[] { true, true, false, false, false, false, false, false, false }, Shown(main.spirits, main.ghosts, main.poltergeists));
        Click("ectoplasm");
        Assert.Equal(new[] { false, false, false, true, false, false, true, false, false }, Shown(main.spirits, main.ghosts, main.poltergeists));
        Click("ectoplasm");
        Assert.Equal(all, Shown(main.spirits, main.ghosts, main.poltergeists));

        // An article: illustration, title, other names, type, tags, paragraphs with sub-titles.
        Click("Spirit1");
        Step();
        var page = app.articleDisplayManager;
        Assert.Equal((false, true), (main.gameObject.activeSelf, page.gameObject.activeSelf));
        Assert.Equal((wisp.illustration, 3f), (page.illustration.sprite, page.illustrationAspectRatioFitter.aspectRatio));
        Assert.Equal(("* Wisp *", "<b>Other names:</b> Will-o'-the-wisp", "Esprit"), (page.titleText.text, page.otherNamesText.text, page.typeText.text));
        Assert.Equal(("Ectoplasm", "Illusion", false), (page.tag1.text, page.tag2.text, page.tag3.gameObject.activeSelf));
        var paragraphs = page.paragraphContainers;
        Assert.Equal(("Origins", "Born of light.\n<b>Sightings</b>\nAt night."), (paragraphs[0].Title, paragraphs[0].Content));
        Assert.Equal(("-", false), (paragraphs[1].Content, paragraphs[1].gameObject.activeSelf));
        Assert.Same(page.scrollRect.verticalScrollbar.gameObject, Selected);

        // Back: to the main page (the article's button focused again), then to the phone.
        Click("SpookypediaBack");
        Step();
        Assert.Same(main.spirits.buttons[1].gameObject, Selected);
        Click("SpookypediaBack");
        Step();
        Assert.Equal((1, false), (gm.poltrManager.animator.GetInteger("State"), app.gameObject.activeSelf));

        // Opened again: the first listed article focused again. The tag tutorial: an event at two of its tags set, another
        // at three, then saved as over.
        Click("Spookypedia");
        Step(3);
        Assert.Same(main.spirits.buttons[0].gameObject, Selected);
        Click("ectoplasm", "tangible");
        Assert.Equal(new[] { "second" }, events);
        Assert.Equal(GameMode.tutorial, gm.Mode);
        gm.Mode = GameMode.phoneMenu;
        Click("illusion");
        Assert.Equal(new[] { "second", "last" }, events);
        Assert.Equal(GameMode.tutorial, gm.Mode);
        Assert.True(gm.saveManager.HasBool("Spookypedia.Tutorial.Over", out var over) && over);
        AssertNoExceptions();
    }

    [Fact]
    public void Spookypedia_TagRulesAndTutorialMode()
    {
        var gm = Boot();
        var events = new List<string>();
        var articles = Articles();
        articles[2].useTags = false;
        var app = Spookypedia(gm, events, articles);
        var main = app.mainPageManager;
        main.tutorialOver.Value = true;

        // Tags add up; an article without tags hides once any is set; miscellaneous is never filtered; a finished
        // tutorial fires nothing.
        Click("ectoplasm", "tangible");
        Assert.Equal(new[] { true, false, false, false, false, false, false, false, false }, Shown(main.spirits, main.ghosts, main.poltergeists));
        Assert.Equal(new[] { true, true, true }, Shown(main.miscellaneous));
        main.ClearTags();
        Assert.Equal(new[] { true, true, false, true, false, false, true, false, false }, Shown(main.spirits, main.ghosts, main.poltergeists));
        Assert.All(main.tagButtons, b => Assert.Equal(0, b.State));

        // In the tutorial only its tag counts (another is reset); an article and Back fire the tutorial's events.
        gm.Mode = GameMode.tutorial;
        Click("illusion", "ectoplasm");
        Assert.Equal((0, 1), (main.tagButtons[(int)Tag.illusion].State, main.tagButtons[(int)Tag.ectoplasm].State));
        Assert.Equal(new[] { true, true, false, false, false, false, false, false, false }, Shown(main.spirits, main.ghosts, main.poltergeists));
        Click("Spirit0", "SpookypediaBack", "SpookypediaBack");
        Assert.Equal(new[] { "invalid first", "valid first", "see article", "quit" }, events);
        Assert.Equal(PoltrManager.PoltrMode.spookypedia, gm.poltrManager.Mode);
        AssertNoExceptions();
    }

    /// <summary>The glitch intensities (min, max) of the phone's screen and the prompt's face as the player stands at each x.</summary>
    static List<(float, float, float, float)> Glitch(GameManager gm, params float[] xs)
    {
        var manager = New<ElectroMagneticPerturbationManager>();
        manager.glitchMaterial = new Material((Shader)null);
        manager.visuals = new[] { Add<Image>(manager, "Screen") };
        var prompt = manager.phonePrompt = Add<POLTRFaceControl>(manager, "Prompt");
        prompt.visuals = new[] { Add<Image>(prompt, "Face") };
        prompt.visuals[0].material = new Material((Shader)null);
        Activate(prompt, manager);
        return xs.Select(x =>
        {
            gm.characterControl.transform.position = new Vector3(x, 0, 0);
            Step();
            Material screen = manager.visuals[0].material, face = prompt.visuals[0].material;
            return (screen.GetFloat("_Glitch_Intensity_Min"), screen.GetFloat("_Glitch_Intensity_Max"), face.GetFloat("_Glitch_Intensity_Min"), face.GetFloat("_Glitch_Intensity_Max"));
        }).ToList();
    }

    static IEnumerable<(float, float, float, float)> Intensities(params float[] p) => p.Select(p => (0.25f * p, 3 * p, 0.25f * p, 3 * p));

    static ElectroMagneticPerturbation Zone(float x)
    {
        var zone = New<ElectroMagneticPerturbation>();
        zone.transform.position = new Vector3(x, 1, 0);
        Activate(zone);
        return zone;
    }

    [Fact]
    public void J32_EmPerturbation()
    {
        var gm = Boot();
        Zone(20);
        // The player's box (x ± 0.5) nearing the zone: nothing outside the outer spheroid (10), then
        // (depth in the outer / (that + distance to the inner))², full inside the inner one (2), nothing again far away.
        Assert.Equal(Intensities(0, 0.5f * 0.5f / 64, 1, 0), Glitch(gm, 0, 10, 18, 0));
        AssertNoExceptions();
    }

    [Fact]
    public void EmPerturbation_StrongestZoneAndDisabledZone()
    {
        var gm = Boot();
        Zone(-4);
        var strong = Zone(12);
        var seen = Glitch(gm, 5.5f);
        strong.gameObject.SetActive(false);
        seen.AddRange(Glitch(gm, 5.5f));
        Assert.Equal(Intensities(0.25f, 1f / 64), seen);
        AssertNoExceptions();
    }
}
