/*
 * Drives the game's scene loading and its title, pause, language, confirmation and save/load menus
 * end to end through the engine host, and asserts on modes, focus, animator flags, files and save
 * variables. Each test first calls Boot, which loads the title and builds the game manager. Tests
 * then send input with GameSetup.Click and Press and advance time with Step or Wait. The gm field
 * holds the manager Boot builds, and SaveTo, NewGame and HoldDialogues read it, so Boot must run
 * before them. Tests of a second run call EngineHost.Reset and boot again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static GameManager;

public class ScenesAndMenusTests : GameTest, IDisposable
{
    /// <summary>
    /// The gate's position; J02 also centers its trigger zone here, so a player arriving on the
    /// gate meets that zone.
    /// </summary>
    static readonly Vector3 DoorAt = new Vector3(6, 4, 0);
    GameManager gm;
    /// <summary>
    /// Error messages logged while this instance lives; J02 expects exactly one from an unknown
    /// scene name.
    /// </summary>
    readonly List<string> errors = new List<string>();

    /// <summary>
    /// Subscribing in the constructor catches errors from Boot onward; Dispose must unsubscribe so
    /// the static event keeps no handler of a finished test.
    /// </summary>
    public ScenesAndMenusTests() => Debug.Logged += OnLog;
    void OnLog(LogType type, string message) { if (type == LogType.Error) errors.Add(message); }
    /// <summary>
    /// Because this class lists IDisposable itself, the interface maps to this method rather than
    /// the hidden base one; it still calls base.Dispose.
    /// </summary>
    public new void Dispose() { Debug.Logged -= OnLog; base.Dispose(); }

    /// <summary>
    /// Unity's bool conversion of the selected object turns a missing or destroyed selection into
    /// null, so tests compare the focus by name.
    /// </summary>
    static string Selected => EventSystem.current.currentSelectedGameObject is var go && go ? go.name : null;
    /// <summary>
    /// Returns RunUntil's result for a fixed bound of 1200; tests assert on it, so a condition that
    /// never comes true fails the test.
    /// </summary>
    static bool Wait(Func<bool> condition) => EngineHost.RunUntil(condition, 1200);

    /// <summary>A build scene "Crypt": its setter, a gate "Door" above a ground whose top is at y = 1.</summary>
    static void AddCrypt(Action<SceneSetter> set = null, Action more = null) => SceneManager.AddBuildScene("Crypt", () =>
    {
        // The setter is configured by set before Activate, so its fields are in place when it
        // activates; more runs last, to add extra objects to the scene.
        var setter = New<SceneSetter>();
        set?.Invoke(setter);
        var door = New<Spawnpoint>("Door");
        door.transform.position = DoorAt;
        door.faceDirection = Spawnpoint.FaceDirection.left;
        var ground = New<BoxCollider>("Ground");
        // A height of 2 puts the ground's top 1 above its center, the y = 1 of the summary, 3
        // below the gate.
        ground.size = new Vector3(40, 2, 10);
        Activate(setter, door, ground);
        more?.Invoke();
    });

    /// <summary>A new run of the game chooses its startup locale again.</summary>
    static void NewRun() => typeof(LanguageMenu).GetField("localeInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

    /// <summary>Starts the game as the program does and waits for the title's focus.</summary>
    void Boot()
    {
        NewRun();
        GameSetup.RegisterScenes();
        SceneManager.LoadScene(GameSetup.TitleScene);
        gm = GameSetup.BuildGameManager();
        // Waiting for both menu mode and a selected object means the title is shown and a button
        // has focus before anything is clicked.
        Assert.True(Wait(() => gm.Mode == GameMode.menu && Selected != null));
    }

    /// <summary>Saves the game in the named slot through the save menu, then closes the menu.</summary>
    void SaveTo(string slot)
    {
        var menu = gm.saveLoadMenu;
        menu.OpenSaveMenu();
        Step(2);
        Assert.True(GameSetup.Click(slot));
        Step(2);
        // Clicking a slot does not save by itself: it opens the confirmation box, focused on Yes,
        // with the save prompt.
        Assert.Equal(("Yes", "Save in this slot?"), (Selected, gm.validationBox.message.text));
        GameSetup.Click("Yes");
        // The in-progress box is open right after Yes, and its closing is what marks the write as
        // finished.
        Assert.True(menu.SaveInProgressBox.GetBool("Open"));
        // The file is written by a real asynchronous write: frames are stepped while real time lets it end.
        for (int i = 0; i < 5000 && menu.SaveInProgressBox.GetBool("Open"); i++)
        {
            // At most 5000 rounds of a 1 ms sleep plus one frame, so at least about 5 s of real
            // time before the loop gives up and the next assertion fails.
            Thread.Sleep(1);
            Step();
        }
        Assert.False(menu.SaveInProgressBox.GetBool("Open"));
        // After saving, the focus returns to the clicked slot.
        Assert.Equal(slot, Selected);
        menu.Close();
        Step();
    }

    void NewGame()
    {
        Assert.True(GameSetup.Click("NewGame"));
        // The wait covers the load of the new-game scene.
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
    }

    [Fact]
    public void J02_LoadAScene()
    {
        // Counts entries into the trigger zone at the gate; the load must fire it exactly once.
        int entered = 0;
        AddCrypt(more: () =>
        {
            var zone = New<PlayerTrigger_event>();
            zone.transform.position = DoorAt;
            zone.boxTrigger = new Box(Vector3.zero, new Vector3(4, 8, 4));
            zone.onPlayerEnter.unityEvent.AddListener(() => entered++);
            Activate(zone);
        });
        Boot();
        var screen = gm.transitionScreenManager;

        // The target is written as "scene,gate"; an unknown scene logs one error and leaves the
        // game in menu mode.
        gm.MoveToScene("Nowhere,Door");
        Step();
        Assert.Equal("Scene Nowhere doesn't exist", errors.Single());
        Assert.Equal(GameMode.menu, gm.Mode);

        var loader = New<LoadScene>();
        loader.targetScene = "Crypt";
        loader.targetGate = "Door";
        Activate(loader);
        loader.Load();
        // The mode becomes loading during the call itself, before any frame, and the screen starts
        // closing as a slide (type 0) with Loading set.
        Assert.Equal(GameMode.loading, gm.Mode);
        Assert.Equal((false, true, 0), (screen.animator.GetBool("Open"), screen.animator.GetBool("Loading"), screen.animator.GetInteger("TransitionType")));
        float start = Time.time;
        Assert.True(Wait(() => SceneManager.GetActiveScene().name == "Crypt"));
        // The scene switch takes at least GameSetup.TransitionLength of game time and happens
        // while the screen is still closed.
        Assert.True(Time.time - start >= GameSetup.TransitionLength && !screen.Open);
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
        Assert.True(screen.Open);
        Assert.False(screen.animator.GetBool("Loading"));
        // Worked case: the gate is at (6, 4, 0) and the ground's top is at y = 1, so the player
        // ends at (6, 1 + skinWidth, 0), not at the gate's height of 4.
        var player = gm.characterControl;
        Assert.True(player.gameObject.activeSelf);
        // Standing on the ground under the gate, its skin width above it.
        Assert.True(Vector3.Distance(new Vector3(6, 1 + player.skinWidth, 0), player.transform.position) < 1e-3f);
        // The gate's left face direction becomes the player's look direction.
        Assert.Equal(ObjectMovement.IMovable.Direction.left, player.LookDirection);
        // The save state records the arrival scene and gate.
        Assert.Equal(("Crypt", "Door"), (gm.saveManager.save.scene, gm.saveManager.save.gate));
        Assert.Equal(1, entered);
        AssertNoExceptions();
    }

    [Fact]
    public void J03_TitleScreen()
    {
        Boot();
        // There is no save yet, so Continue starts disabled and focus lands on NewGame.
        Assert.False(GameSetup.Find("Continue").interactable);
        Assert.Equal("NewGame", Selected);

        // Language and Load open their menus; closing one gives the focus back to its button.
        GameSetup.Click("Language");
        Step(2);
        Assert.True(gm.languageMenu.animator.GetBool("Open"));
        GameSetup.Press("Cancel");
        Step();
        Assert.Equal("Language", Selected);
        GameSetup.Click("Load");
        Step(2);
        Assert.True(gm.saveLoadMenu.animator.GetBool("Open"));
        Assert.Equal(SaveLoadMenu.MenuMode.load, gm.saveLoadMenu.Mode);
        GameSetup.Press("Cancel");
        Step();
        Assert.Equal("Load", Selected);

        // Quit asks first: No gives the focus back to Quit, Yes quits.
        GameSetup.Click("Quit");
        Step(2);
        // The quit confirmation opens focused on No.
        Assert.Equal("No", Selected);
        GameSetup.Click("No");
        // No gives the focus back only after a delay, hence the wait rather than a fixed step
        // count.
        Assert.True(Wait(() => Selected == "Quit"));
        Assert.False(Application.quitRequested);
        GameSetup.Click("Quit");
        Step(2);
        GameSetup.Click("Yes");
        Assert.True(Application.quitRequested);

        // New Game loads the new-game save state: its scene, the player on its gate.
        NewGame();
        Assert.Equal(GameSetup.NewGameScene, SceneManager.GetActiveScene().name);
        Assert.Equal(GameSetup.NewGameGate, gm.saveManager.save.gate);
        // The value 3 is saved, then changed to 4 without saving, so the next run shows that
        // Continue reads the file and not memory.
        gm.saveManager.SetVariable("Clues.Found", 3);
        SaveTo("Slot2");
        gm.saveManager.SetVariable("Clues.Found", 4);

        // The next run offers Continue, focused, and it loads the last slot.
        EngineHost.Reset();
        Boot();
        Assert.True(GameSetup.Find("Continue").interactable);
        Assert.Equal("Continue", Selected);
        GameSetup.Click("Continue");
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
        Assert.Equal(GameSetup.NewGameScene, SceneManager.GetActiveScene().name);
        // 3, not 4: the first run's unsaved change is gone.
        Assert.True(gm.saveManager.HasNumber("Clues.Found", out var found) && found == 3);
        AssertNoExceptions();
    }

    [Fact]
    public void J04_Pause()
    {
        Boot();
        NewGame();
        var pause = gm.pauseMenu;
        // The button selected before pausing is where the focus must return on resume.
        var marker = New<Button>("Marker");
        Activate(marker);
        marker.Select();
        GameSetup.Press("Pause");
        Step(2);
        Assert.Equal(GameMode.menu, gm.Mode);
        Assert.Equal("Resume", Selected);

        // Unpause gives the selection back at once and the mode after its short wait.
        float start = Time.time;
        GameSetup.Press("Cancel");
        // The selection comes back during Press itself, while the mode stays menu until at least
        // 0.1 s of game time later.
        Assert.Equal("Marker", Selected);
        Assert.Equal(GameMode.menu, gm.Mode);
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
        Assert.True(Time.time - start >= 0.1f);
        Assert.False(pause.animator.GetBool("Open"));

        // Quit asks first: No goes back to Quit, Yes goes back to the title.
        GameSetup.Press("Pause");
        Step(2);
        GameSetup.Click("QuitToTitle");
        Step(2);
        Assert.Equal("No", Selected);
        // Pausing is blocked while the confirmation is open, and answering No lifts the block.
        Assert.True(pause.PauseBlocked);
        GameSetup.Click("No");
        Assert.True(Wait(() => Selected == "QuitToTitle"));
        Assert.False(pause.PauseBlocked);
        GameSetup.Click("QuitToTitle");
        Step(2);
        GameSetup.Click("Yes");
        // Yes closes the pause menu at once and starts loading the title, which ends in menu mode.
        Assert.False(pause.animator.GetBool("Open"));
        Assert.Equal(GameMode.loading, gm.Mode);
        Assert.True(Wait(() => gm.Mode == GameMode.menu && SceneManager.GetActiveScene().name == GameSetup.TitleScene));
        AssertNoExceptions();
    }

    [Fact]
    public void J05_Language()
    {
        Boot();
        var menu = gm.languageMenu;
        var en = LocalizationSettings.AvailableLocales.GetLocale("en");
        var fr = LocalizationSettings.AvailableLocales.GetLocale("fr");
        Assert.Same(en, LocalizationSettings.SelectedLocale);
        GameSetup.Click("Language");
        Step(2);
        Assert.True(menu.localeButtons[en].isOn);
        Assert.Equal("English", Selected);
        // The open language menu blocks pausing until it closes.
        Assert.True(gm.pauseMenu.PauseBlocked);

        GameSetup.Click("Français");
        // Clicking a locale's toggle selects that locale at once, without closing the menu.
        Assert.Same(fr, LocalizationSettings.SelectedLocale);
        GameSetup.Press("Cancel");
        Assert.Equal("Language", Selected);
        Assert.False(gm.pauseMenu.PauseBlocked);

        // Open again: the current locale's toggle is the one ticked and focused.
        menu.localeButtons[fr].isOn = false;
        GameSetup.Click("Language");
        Step(2);
        Assert.True(menu.localeButtons[fr].isOn);
        Assert.Equal("Français", Selected);
        AssertNoExceptions();
    }

    [Fact]
    public void J06_ConfirmBox()
    {
        Boot();
        var box = gm.validationBox;
        Selectable load = GameSetup.Find("Load"), quit = GameSetup.Find("Quit");
        int yes = 0, no = 0;
        // From the asserts, true opens the box focused on Yes and false on No; after Yes the focus
        // goes to the fifth argument (Load), after No to the sixth (Quit).
        box.Set("Sure?", true, () => yes++, () => no++, load, quit);
        Step(2);
        Assert.Equal("Sure?", box.message.text);
        Assert.Equal("Yes", Selected);
        GameSetup.Click("Yes");
        // Yes runs its action at once and closes the box.
        Assert.Equal((1, 0), (yes, no));
        Assert.Equal("Load", Selected);
        Assert.False(box.animator.GetBool("Open"));

        // No (here the cancel input) answers after its short wait.
        box.Set("Sure?", false, () => yes++, () => no++, load, quit);
        Step(2);
        Assert.Equal("No", Selected);
        float start = Time.time;
        GameSetup.Press("Cancel");
        // The No action has not run yet when Press returns.
        Assert.Equal(0, no);
        Assert.True(Wait(() => no == 1));
        Assert.True(Time.time - start >= 0.1f);
        Assert.Equal("Quit", Selected);
        // yes stays 1: the second box runs only its No action.
        Assert.Equal(1, yes);
        AssertNoExceptions();
    }

    [Fact]
    public void J07_TransitionAndMusic()
    {
        var profile = ScriptableObject.CreateInstance<MusicProfile>();
        // A 60 s mono clip: 44100 * 60 samples at 44100 Hz.
        profile.clip = AudioClip.Create("Crypt", 44100 * 60, 1, 44100, false);
        profile.volume = 0.8f;
        AddCrypt(s => s.musicProfile = profile);
        Boot();
        var screen = gm.transitionScreenManager;
        var animator = screen.animator;

        // A fade drives the animator; only the slide clips carry the OnOpen/OnClose events.
        var fading = screen.CloseScreen(TransitionScreenManager.TransitionType.Fade);
        // Fade is TransitionType 1 and Slide is 0; closing clears Open and Loading on the
        // animator.
        Assert.Equal((1, false, false), (animator.GetInteger("TransitionType"), animator.GetBool("Open"), animator.GetBool("Loading")));
        Assert.True(Wait(() => fading.IsCompleted));
        fading = screen.OpenScreen(TransitionScreenManager.TransitionType.Fade);
        Assert.True(Wait(() => fading.IsCompleted));
        Assert.True(screen.Open);
        var closing = screen.CloseScreen(TransitionScreenManager.TransitionType.Slide);
        Assert.Equal((0, false), (animator.GetInteger("TransitionType"), animator.GetBool("Open")));
        // The animator's Open flag drops at once, but screen.Open stays true until the slide
        // finishes and its task completes.
        Assert.True(screen.Open);
        Assert.True(Wait(() => closing.IsCompleted));
        Assert.False(screen.Open);
        // Slide passed as its numeric value 0.
        var opening = screen.OpenScreen(0);
        Assert.Equal((0, true), (animator.GetInteger("TransitionType"), animator.GetBool("Open")));
        Assert.True(Wait(() => opening.IsCompleted));
        Assert.True(screen.Open);
        // The title has started already: a later opening gives exploration.
        Assert.Equal(GameMode.exploration, gm.Mode);

        gm.MoveToScene("Crypt,Door");
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
        var music = gm.musicManager;
        var source = music.GetComponent<AudioSource>();
        Assert.Same(profile, music.musicProfile);
        Assert.True(source.isPlaying);
        // The source plays the profile's clip at its volume of 0.8, looping.
        Assert.Equal((profile.clip, 0.8f, true), (source.clip, source.volume, source.loop));

        // The title has no music: its start fades this one out over a second.
        gm.MoveToScene(GameSetup.TitleScene);
        Assert.True(Wait(() => SceneManager.GetActiveScene().name == GameSetup.TitleScene));
        Step(2);
        Assert.Null(music.musicProfile);
        // Two frames after the title becomes active, the profile is cleared but the fade has only
        // begun.
        Assert.True(source.isPlaying && source.volume < 0.8f);
        Step(60);
        // Sixty more frames finish the fade: the source stops at volume 0.
        Assert.False(source.isPlaying);
        Assert.Equal(0, source.volume);
        AssertNoExceptions();
    }

    [Fact]
    public void J10_SaveToASlot()
    {
        Boot();
        NewGame();
        // A load button built by hand stays disabled while no save exists and is enabled once one
        // is written.
        var loadButton = New<LoadButtonActivation>();
        loadButton.button = loadButton.gameObject.AddComponent<Button>();
        Activate(loadButton);
        Assert.False(loadButton.button.interactable);
        gm.saveManager.SetVariable("Clues.Found", 3);
        var menu = gm.saveLoadMenu;

        // The autosave slot refuses.
        menu.OpenSaveMenu();
        Step(2);
        // In save mode the autosave slot shows an error state and opens no confirmation.
        GameSetup.Click("Autosave");
        Step(2);
        Assert.Equal("Save the game", menu.title.GetComponent<TMP_Text>().text);
        Assert.True(menu.autosaveSlot.animator.GetBool("Error"));
        Assert.False(gm.validationBox.animator.GetBool("Open"));

        SaveTo("Slot2");
        // Saving to Slot2 writes slot2.save only; no autosave file appears.
        Assert.False(File.Exists(Path.Combine(dataDir, "Save", "autosave.save")));
        var info = SaveInfo.FromJson(File.ReadAllText(Path.Combine(dataDir, "Save", "slot2.save")));
        // Compares the stored screenshot's first four bytes with a fixed four-byte sequence.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, info.screenshotByte.Take(4));
        // dateTime is stored as a Windows file time; converted back, it must be within a minute of
        // now.
        var when = DateTime.FromFileTime(info.dateTime);
        Assert.True((DateTime.Now - when).Duration() < TimeSpan.FromMinutes(1));
        Assert.Equal(GameSetup.NewGameScene, info.location);
        var save = info.GetSave();
        Assert.Equal((GameSetup.NewGameScene, GameSetup.NewGameGate, 3f), (save.scene, save.gate, save.variables["Clues.Found"].asFloat));

        var slot = menu.saveSlots[1];
        Assert.True(slot.filledContainer.activeSelf && !slot.emptyContainer.activeSelf);
        // Date and time use the short "d" and "t" formats of the saved time; the location label
        // reads Garden for the new-game scene.
        Assert.Equal((when.ToString("d"), when.ToString("t"), "Garden"), (slot.date.text, slot.time.text, slot.location.GetComponent<TMP_Text>().text));
        Assert.Equal((320, 180), (slot.image.sprite.texture.width, slot.image.sprite.texture.height));
        Assert.True(loadButton.button.interactable);
        // Slots are zero-based: Slot2 is saveSlots[1], so lastSaveIndex is 1.
        Assert.Equal(1, PlayerPrefs.GetInt("lastSaveIndex"));
        AssertNoExceptions();
    }

    [Fact]
    public void J11_LoadASlot()
    {
        AddCrypt();
        Boot();
        NewGame();
        gm.MoveToScene("Crypt,Door");
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
        gm.saveManager.SetVariable("Clues.Found", 3);
        SaveTo("Slot1");

        EngineHost.Reset();
        AddCrypt();
        Boot();
        var menu = gm.saveLoadMenu;
        // After the reset the menu shows what is on disk: Slot2 has no save, and Slot1's location
        // label uses the Crypt localization key.
        Assert.Null(menu.saveSlots[1].Save);
        Assert.Equal("Crypt", menu.saveSlots[0].location.StringReference.TableEntryReference.Key);
        GameSetup.Click("Load");
        Step(2);
        // An empty slot refuses.
        GameSetup.Click("Slot2");
        Step(2);
        Assert.True(menu.saveSlots[1].animator.GetBool("Error"));
        Assert.False(gm.validationBox.animator.GetBool("Open"));

        GameSetup.Click("Slot1");
        Step(2);
        Assert.Equal(("Load a game", "Load this save?"), (menu.title.GetComponent<TMP_Text>().text, gm.validationBox.message.text));
        GameSetup.Click("Yes");
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
        Assert.Equal("Crypt", SceneManager.GetActiveScene().name);
        Assert.Equal("Door", gm.saveManager.save.gate);
        // x is 6 to three decimals: the player stands at the Door gate of Crypt.
        Assert.Equal(6, gm.characterControl.transform.position.x, 3);
        Assert.True(gm.saveManager.HasNumber("Clues.Found", out var found) && found == 3);
        Assert.False(menu.animator.GetBool("Open"));
        // Loading leaves the menu closed and pausing unblocked.
        Assert.False(gm.pauseMenu.PauseBlocked);
        AssertNoExceptions();
    }

    /// <summary>A dialogue starter of an empty tree, used when the named save variable exists.</summary>
    static ConditionnalDialogueStarter_Togglable Talk(DialogueType type, string variable)
    {
        // The tree's single node is named Start, and both dialogue events are set to new empty
        // UnityEvents rather than left null.
        var tree = ScriptableObject.CreateInstance<DialogueTree>();
        var node = ScriptableObject.CreateInstance<DialogueNode>();
        node.name = "Start";
        tree.nodes.Add(node);
        return new ConditionnalDialogueStarter_Togglable(type)
        {
            dialogueTree = tree, hasCondition = true, condtion = new Condition { variableA = variable },
            startDialogueEvent = new UnityEvent(), endDialogueEvent = new UnityEvent(),
        };
    }

    /// <summary>The dialogue boxes hold on their opening until told to proceed.</summary>
    void HoldDialogues()
    {
        // All three managers are held, so whichever one a starter uses stays open and can be
        // checked after frames pass.
        foreach (var d in new[] { gm.dialogueManager, gm.simpleDialogueManager, gm.centerDialogueBoxManager })
            d.dialogueUIManager.waitProceedOnDialogueStart = true;
    }

    [Fact]
    public void Loads_IgnoreOneAskedWhileLoading_AndBootIntoAPreloadSave()
    {
        AddCrypt();
        Boot();
        // Scene names match whatever their case; a load asked while one runs is ignored.
        gm.MoveToScene("crypt,Door");
        gm.MoveToScene(GameSetup.NewGameScene);
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
        Step(300);
        Assert.Equal("Crypt", SceneManager.GetActiveScene().name);

        // A preload save state given at boot is loaded instead of starting the scene, once.
        EngineHost.Reset();
        AddCrypt();
        var reference = ScriptableObject.CreateInstance<SaveStateReference>();
        reference.saveState = ScriptableObject.CreateInstance<SaveState>();
        reference.saveState.save = new Save { scene = "Crypt", gate = "Door" };
        Resources.Add("PreloadSaveStateReference", reference);
        // Boot's steps are repeated by hand because Boot waits for menu mode, while this run goes
        // straight to exploration.
        GameSetup.RegisterScenes();
        SceneManager.LoadScene(GameSetup.TitleScene);
        gm = GameSetup.BuildGameManager();
        // Building the manager empties the reference, so the preload is taken once.
        Assert.Null(reference.saveState);
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
        Assert.Equal("Crypt", SceneManager.GetActiveScene().name);
        Assert.Equal(6, gm.characterControl.transform.position.x, 3);
        AssertNoExceptions();
    }

    [Fact]
    public void SceneStart_EventsWaitForProceed_ThenPrestartOrStartDialogueOrStartMode()
    {
        int creaks = 0, never = 0;
        ConditionnalEvent creak = null;
        AddCrypt(s =>
        {
            s.gameModeOnStart = GameMode.tutorial;
            // creak plays once Seen.Intro exists and waits for Proceed; unmet depends on Missing,
            // which is never set, so never must stay 0.
            creak = new ConditionnalEvent { condition = new Condition { variableA = "Seen.Intro" }, waitForProceedInstruction = true, playEvent = new UnityEvent<ConditionnalEvent>() };
            creak.playEvent.AddListener(_ => creaks++);
            var unmet = new ConditionnalEvent { condition = new Condition { variableA = "Missing" }, waitForProceedInstruction = true, playEvent = new UnityEvent<ConditionnalEvent>() };
            unmet.playEvent.AddListener(_ => never++);
            s.conditionnalEvents = new List<ConditionnalEvent> { creak, unmet };
            // Prestart dialogues use the center box and need Night; start dialogues use the
            // dialogue box and need Met.
            s.usePrestartDialogue = s.useStartDialogue = true;
            s.prestartDialogues.Add(Talk(DialogueType.CenterBox, "Night"));
            s.startDialogues.Add(Talk(DialogueType.Dialogue, "Met"));
        });
        Boot();
        HoldDialogues();
        var screen = gm.transitionScreenManager;

        // No event, no dialogue: the screen opens on the start mode.
        gm.MoveToScene("Crypt,Door");
        Assert.True(Wait(() => gm.Mode == GameMode.tutorial));
        Assert.True(screen.Open);
        Assert.Equal(0, creaks);

        // A met event that waits holds the screen closed until it proceeds; then the start dialogue runs.
        gm.saveManager.SetVariable("Seen.Intro");
        gm.saveManager.SetVariable("Met");
        gm.MoveToScene("Crypt,Door");
        // 300 frames after the event plays, the screen is still closed and the mode is still
        // loading.
        Assert.True(Wait(() => creaks == 1));
        Step(300);
        Assert.False(screen.Open);
        Assert.Equal(GameMode.loading, gm.Mode);
        // Proceed releases the load: the screen opens and, since Met exists, the start dialogue
        // takes the mode to dialogue.
        creak.Proceed();
        Assert.True(Wait(() => screen.Open));
        Assert.Same(gm.dialogueManager, DialogueManager.activeDialogue);
        Assert.Equal(GameMode.dialogue, gm.Mode);

        // A prestart dialogue plays in the center box over the closed screen, its loading circle hidden.
        gm.saveManager.SetVariable("Night");
        gm.MoveToScene("Crypt,Door");
        Assert.True(Wait(() => creaks == 2));
        creak.Proceed();
        // With Night also set, the prestart dialogue runs in the center box and the screen stays
        // closed.
        Assert.True(Wait(() => DialogueManager.activeDialogue == gm.centerDialogueBoxManager));
        Step(300);
        Assert.False(screen.Open);
        Assert.False(screen.animator.GetBool("Loading"));
        Assert.Equal(0, never);
        AssertNoExceptions();
    }

    [Fact]
    public void Pause_RefusedWhenBlockedInDisallowedModesAndInDialogue()
    {
        Boot();
        NewGame();
        HoldDialogues();
        var pause = gm.pauseMenu;
        // A blocked pause ignores the input, and exploration stays.
        pause.PauseBlocked = true;
        GameSetup.Press("Pause");
        Assert.Equal(GameMode.exploration, gm.Mode);
        pause.PauseBlocked = false;
        // Pausing from phoneMenu is refused under the menu's initial allowed modes.
        gm.Mode = GameMode.phoneMenu;
        GameSetup.Press("Pause");
        Assert.Equal(GameMode.phoneMenu, gm.Mode);

        // Allowing every mode rules the mask out, so the refusal below comes from the dialogue
        // itself.
        pause.gameModesWithAllowedPause = GameModeMask.everything;
        gm.saveManager.SetVariable("Met");
        // Met exists, so the condition holds and StartDialogue switches to dialogue mode at once.
        Talk(DialogueType.Dialogue, "Met").StartDialogue();
        Assert.Equal(GameMode.dialogue, gm.Mode);
        GameSetup.Press("Pause");
        Step(2);
        Assert.Equal(GameMode.dialogue, gm.Mode);
        Assert.False(pause.animator.GetBool("Open"));
        AssertNoExceptions();
    }

    [Fact]
    public void LanguageMenu_StartupLocaleFromPlayerPrefs_OncePerRun()
    {
        Boot();
        var en = LocalizationSettings.AvailableLocales.GetLocale("en");
        var fr = LocalizationSettings.AvailableLocales.GetLocale("fr");
        // Each call activates a new LanguageMenu that reads the locale from the given PlayerPrefs
        // key, with fallback as its default.
        void Menu(string key, Locale fallback)
        {
            var menu = New<LanguageMenu>();
            menu.playerPrefLocaleSelector.PlayerPreferenceKey = key;
            menu.defaultLocale = fallback;
            Activate(menu);
        }
        PlayerPrefs.SetString("lang", "fr");
        // Boot already chose the locale for this run; NewRun clears that, so the next menu picks
        // fr from the lang key.
        NewRun();
        Menu("lang", en);
        Assert.Same(fr, LocalizationSettings.SelectedLocale);
        // A later menu of the same run keeps it (its default would be en).
        Menu("none", en);
        Assert.Same(fr, LocalizationSettings.SelectedLocale);
    }

    [Fact]
    public void LoadFromThePauseMenu_ClosesIt()
    {
        AddCrypt();
        Boot();
        NewGame();
        // Slot1 is saved in the new-game scene before the move to Crypt, so loading it goes back
        // there.
        SaveTo("Slot1");
        gm.MoveToScene("Crypt,Door");
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
        GameSetup.Press("Pause");
        Step(2);
        // The load menu is opened over the pause menu and is given its resume button.
        gm.saveLoadMenu.OpenLoadMenu(gm.pauseMenu.resumeButton);
        Step(2);
        GameSetup.Click("Slot1");
        Step(2);
        GameSetup.Click("Yes");
        // The pause menu closes under the closed screen.
        Assert.True(Wait(() => SceneManager.GetActiveScene().name == GameSetup.NewGameScene));
        Assert.False(gm.pauseMenu.animator.GetBool("Open"));
        Assert.True(Wait(() => gm.Mode == GameMode.exploration));
        GameSetup.Press("Pause");
        // Pause still works after the load, so the load left it unblocked.
        Assert.Equal(GameMode.menu, gm.Mode);
        AssertNoExceptions();
    }
}
