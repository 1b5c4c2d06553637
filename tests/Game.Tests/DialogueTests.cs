using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;
using static GameManager;

public class DialogueTests : GameTest
{
    static T So<T>(string name = null, Action<T> set = null) where T : ScriptableObject
    {
        var o = ScriptableObject.CreateInstance<T>();
        if (name != null) o.name = name;
        set?.Invoke(o);
        return o;
    }

    /// <summary>A tree asset of these nodes, read from the string table of its name.</summary>
    static DialogueTree Tree(string name, params BaseNode[] nodes)
        => So<DialogueTree>(name, t => { t.stringTable = new LocalizedStringTable(name); t.nodes.AddRange(nodes); });

    static void Text(string table, string key, string text) => LocalizationSettings.StringDatabase.AddEntry(table, "en", key, text);

    static DialogueNode Node(string name, BaseNode next, params DialogueElement[] elements)
        => So<DialogueNode>(name, n => { n.output.item = next; n.elements.AddRange(elements); });

    static DialogueLine Line(string id, string text = "") => So<DialogueLine>(null, l => { l.ID = id; l.line = text; });

    static DefineSpeaker Speaker(Character c, string animation) => So<DefineSpeaker>(null, s => { s.speaker = c; s.animation = animation; });

    static DefineSpeaker Speaker(string name)
        => So<DefineSpeaker>(null, s => { s.speakerType = DefineSpeaker.SpeakerType.NameOnly; s.speakerName = name; });

    static DialogueStarter Starter(DialogueTree tree) => new DialogueStarter { dialogueTree = tree, startDialogueEvent = new(), endDialogueEvent = new() };

    /// <summary>Steps frames (with real time passing for the typewriter's delays) until done holds.</summary>
    static void Until(Func<bool> done, string what = null)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.ElapsedMilliseconds < 5000, "timed out: " + what);
            Step();
            Thread.Sleep(1);
        }
    }

    /// <summary>The player presses and releases Submit (RequestNextLine in dialogue modes).</summary>
    static void Next()
    {
        GameSetup.Press("Submit");
        Step();
    }

    static GameManager Game()
    {
        var gm = GameSetup.BuildGameManager();
        // The transition screen opens on the scene start, then the game is in exploration.
        Assert.True(EngineHost.RunUntil(() => gm.transitionScreenManager.Open));
        return gm;
    }

    static GameObject Obj(string name, Component parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static DialogueChoice Choice(string id, BaseNode to, string text = "", Action<DialogueChoice> set = null)
        => So<DialogueChoice>(null, c => { c.ID = id; c.choiceLine = text; c.output.item = to; set?.Invoke(c); });

    /// <summary>An empty node that records its visit and ends the dialogue: where a choice led.</summary>
    static DialogueNode End(string name) => So<DialogueNode>(name, n => n.saveNodeVisit = true);

    /// <summary>The simple answer box, its buttons choosing the definitive choices, wired to the manager's events.</summary>
    static SimpleChoiceBox ChoiceBox(DialogueManager dm)
    {
        var box = New<SimpleChoiceBox>("Choices", dm);
        box.optionsContainer = Obj("Options", box, false);
        for (int i = 0; i < 2; i++)
        {
            int index = i;
            var button = Obj("Option" + i, box.optionsContainer.transform).AddComponent<ButtonPlus>();
            button.label = Obj("Label", button).AddComponent<TextMeshProUGUI>();
            button.onClick.AddListener(() => dm.MakeDefinitiveChoice(index));
            box.options.Add(button);
        }
        Activate(box);
        dm.dialogueUIManager.onOptionsStart.AddListener(box.DisplayChoices);
        dm.dialogueUIManager.onOptionsEnd.AddListener(box.HideChoices);
        return box;
    }

    static SetVariable Set(VariableType type, string variable, string value, SetVariable.NumberOperation op = default)
        => So<SetVariable>(null, v => { v.type = type; v.variable = variable; v.value = value; v.numberOperation = op; });

    static Condition Test(VariableType type, string a, Condition.TestType test, string b = "")
        => new Condition { variableType = type, variableA = a, testType = test, variableB = b };

    static VariableTest If(Condition condition, BaseNode to) => So<VariableTest>(null, t => { t.condition = condition; t.output.item = to; });

    static DialogueCommand Command(string name, string parameter, Action<DialogueCommand> set = null)
        => So<DialogueCommand>(null, c => { c.commandeName = name; c.parametre = parameter; set?.Invoke(c); });

    /// <summary>A named command: a UnityEvent given the parameter, or (waitable) awaited functions.</summary>
    static WaitableNamedEvent<string> Named(string name, UnityAction<string> call, Func<string, Task> function = null)
    {
        var e = new WaitableNamedEvent<string> { name = name, Event = new UnityEvent<string>(), waitable = function != null, WaitableEvent = new TaskEvent<string>() };
        if (call != null) e.Event.AddListener(call);
        e.WaitableEvent.functions = new() { new SerializedFunc<string, Task>(function) };
        return e;
    }

    /// <summary>The full choice UI: a definitive and an investigation panel, the picture, quit and switch buttons.</summary>
    static ChoiceControl Control(Component parent)
    {
        var control = New<ChoiceControl>("ChoiceControl", parent);
        ChoicesScrolling Panels(string name)
        {
            var panels = Obj(name, control, false).AddComponent<ChoicesScrolling>();
            panels.panels = new[] { new ChoicesScrolling.Panel { Button = Obj(name + "0", control).AddComponent<ButtonPlus>() } };
            return panels;
        }
        control.definitive = Panels("Definitive");
        control.investigation = Panels("Investigation");
        control.pictureButton = Obj("Picture", control).AddComponent<CustomButton>();
        control.quitButton = Obj("Quit", control).AddComponent<CustomButton>();
        control.switchButton = Obj("Switch", control).AddComponent<CustomButton>();
        Activate(control);
        return control;
    }

    [Fact]
    public void J14_RunADialogue()
    {
        var gm = Game();
        var dm = gm.dialogueManager;
        var ui = dm.dialogueUIManager;

        // The bubble: typewriter box with its name tag, a second name tag, portraits and recolouring, wired as the scene does.
        var box = New<DialogueBoxDisplay>("Box", dm);
        box.dialogueManager = dm;
        box.textSpeed = 1;
        // Each character plays a voice blip; an 'o' has its own blip and a long pause after it.
        box.specialCharacters = new[] { new DialogueBoxDisplay.SpecialCharacter { name = 'o', differentSound = true, sound = "O", speedMultiplier = 500 } };
        box.soundList = So<SoundList>("Voices", l =>
        {
            foreach (var n in new[] { "Default", "O" })
                l.soundGroups.Add(new SoundList.SoundGroup { name = n, clips = { AudioClip.Create(n[..1], 441, 1, 44100, false) } });
        });
        var blips = "";
        Action<AudioSource, AudioClip> blip = (_, c) => blips += c.name;
        AudioSource.Played += blip;
        box.textMesh = Obj("Text", box).AddComponent<TextMeshProUGUI>();
        box.NameTagContainer = Obj("NameTag", box, false);
        box.nameTagText = box.NameTagContainer.AddComponent<TextMeshProUGUI>();
        var tag = New<NameTagManager>("Tag", dm);
        tag.container = Obj("Container", tag, false);
        tag.label = tag.container.AddComponent<TextMeshProUGUI>();
        string announced = null;
        tag.onChangeName.AddListener(n => announced = n);
        var portraits = New<DialoguePortraitManager>("Portraits", dm);
        DialoguePortrait Portrait(string name)
        {
            var p = New<DialoguePortrait>(name, portraits);
            p.container = Obj("Container", p);
            p.containerAnimator = p.container.AddComponent<Animator>();
            Activate(p);
            return p;
        }
        portraits.playerCharacterPortrait = Portrait("Player");
        portraits.playerCharacterPortrait.characterName = "Hero";
        portraits.interlocutorPortrait = Portrait("Interlocutor");
        string talking = null;
        var sides = "";
        portraits.newCharacterStartTalking.AddListener(n => talking = n);
        portraits.onInterlocutorStartTalking.AddListener(() => sides += "I");
        portraits.onCenterStartTalking.AddListener(() => sides += "C");
        var recolor = New<DialogBoxRecoloringManager>("Recolor", dm);
        var main = Obj("Main", recolor).AddComponent<Image>();
        var second = Obj("Second", recolor).AddComponent<Image>();
        recolor.mainColorObjects.Add(main);
        recolor.secondaryColorObjects.Add(second);
        Activate(box, tag, portraits, recolor);
        box.gameObject.SetActive(false);
        ui.onShowDialogueUI.AddListener(() => box.gameObject.SetActive(true));
        ui.onHideDialogueUI.AddListener(() => box.gameObject.SetActive(false));
        ui.onSpeakerChange.AddListener(box.SetNameTag);
        ui.onSpeakerChange.AddListener(tag.SetLabelText);
        ui.onSpeakerChange.AddListener(portraits.SetPortrait);
        ui.onSpeakerChange.AddListener(recolor.Recolor);
        ui.onLineStart.AddListener(_ => portraits.OnLineStart());
        ui.onDisplayLine.AddListener(box.StartShowTextAndProceed);
        ui.waitProceedOnDisplayLine = true;
        ui.onDialogueEnd.AddListener(portraits.ClearPreviousSpeakerInfo);

        // A ghost (a Character with its portrait prefab and colours), then a narrator whose colours come from a pointer target.
        var visual = new GameObject("GhostVisual");
        visual.AddComponent<Animator>();
        var ghost = So<Character>("Ghost", c =>
        {
            c.visual = visual;
            c.colors = new CharacterColors { mainColor = Color.red, secondaryColor = Color.blue };
        });
        var narrator = New<PointerTarget>("NarratorTarget");
        narrator.targetName = "Narrator";
        narrator.colors = new CharacterColorsReference { colors = new CharacterColors { mainColor = Color.green, secondaryColor = Color.yellow } };
        Activate(narrator);
        Text("Intro", "intro.hello", "Hello <b>you</b>");
        Text("Intro", "intro.bye", "Bye");
        var start = Node("Start", null, Speaker(ghost, "Smile"), Line("intro.hello"), Line("intro.none", "Fallback"),
            Speaker("Narrator"), Line("intro.bye"));
        start.saveNodeVisit = true;
        var starter = Starter(Tree("Intro", start));
        starter.gameModeOnDialogueEnd = GameMode.menu;
        int ended = 0;
        starter.endDialogueEvent.AddListener(() => ended++);

        starter.StartDialogue();
        Assert.Equal(GameMode.dialogue, gm.Mode);
        Assert.True(DialogueManager.InDialogue);
        Assert.True(gm.saveManager.HasVariable("Nodes.Intro.Start"));
        Assert.Equal(("Ghost", "Ghost", "Ghost"), (box.nameTagText.text, tag.label.text, announced));
        Assert.True(box.NameTagContainer.activeSelf && tag.container.activeSelf);
        var face = portraits.interlocutorPortrait;
        Assert.Equal("Ghost", face.characterName);
        Assert.Same(face.container.transform, face.portrait.transform.parent);
        Assert.True(face.containerAnimator.GetBool("Appear") && face.containerAnimator.GetBool("Switch"));
        face.ApplySwitchPortrait();
        Assert.True(face.portraitAnimator.GetBool("Smile"));
        Assert.Equal((Color.red, Color.blue), (main.color, second.color));
        Assert.Equal(("Ghost", "I"), (talking, sides));

        // The line is typed out with its blips: the visible characters grow (the bold tags are not characters); a press
        // during the pause after the first 'o' shows the rest at once, without their blips.
        var text = box.textMesh;
        Until(() => text.maxVisibleCharacters == 5, "typing");
        Assert.Equal(("Hello <b>you</b>", 9, "DDDDO"), (text.text, text.textInfo.characterCount, blips));
        Next();
        Until(() => text.maxVisibleCharacters == 10, "skip");
        AudioSource.Played -= blip;
        Assert.Equal("DDDDO", blips);
        Step(3);
        Assert.Equal("Hello <b>you</b>", text.text);

        // The next press moves on; a key missing from the table shows the line's own text.
        Next();
        Until(() => text.text == "Fallback" && text.maxVisibleCharacters > 8, "fallback line");
        Step(3);
        Next();
        Until(() => text.text == "Bye" && text.maxVisibleCharacters > 3, "last line");
        Assert.Equal(("Narrator", "Narrator", "IC"), (tag.label.text, talking, sides));
        Assert.Equal((Color.green, Color.yellow), (main.color, second.color));
        Assert.True(box.gameObject.activeSelf);

        // The last press ends it: the box hides, the mode is the starter's, its end event fires.
        Step(3);
        Next();
        Until(() => !DialogueManager.InDialogue, "end");
        Assert.False(box.gameObject.activeSelf);
        Assert.Equal((GameMode.menu, 1), (gm.Mode, ended));

        // Each dialogue type runs on its own manager.
        foreach (var type in new[] { DialogueType.SimpleDialogue, DialogueType.CenterBox })
        {
            var manager = type.GetDialogueManager();
            int started = 0;
            manager.dialogueUIManager.onDialogueStart.AddListener(() => started++);
            starter.StartDialogue(type);
            Assert.Same(manager, DialogueManager.activeDialogue);
            Assert.Equal(1, started);
            for (int i = 0; i < 3; i++) Next();
            Until(() => !DialogueManager.InDialogue, "end of " + type);
        }
        Assert.Same(gm.simpleDialogueManager, DialogueType.SimpleDialogue.GetDialogueManager());
        Assert.Same(gm.centerDialogueBoxManager, DialogueType.CenterBox.GetDialogueManager());
        Assert.Equal(3, ended);
        AssertNoExceptions();
    }

    [Fact]
    public void J15_DialogueChoices()
    {
        var gm = Game();
        var dm = gm.dialogueManager;
        var box = ChoiceBox(dm);
        // The full choice UI's panels and buttons start hidden and hide again when the options end.
        var control = Control(dm);
        Assert.False(control.quitButton.gameObject.activeSelf || control.definitive.panels[0].Button.gameObject.activeSelf);
        dm.dialogueUIManager.onOptionsEnd.AddListener(control.HideButtons);

        Text("Choices", "ch.leave", "Leave now");
        var branch = So<DialogueBranch>(null, b =>
        {
            b.Definitive.Add(Choice("ch.leave", End("Leave")));
            b.Definitive.Add(Choice("ch.hidden", End("Hidden"), "", c => c.isActive = false));
            b.Investigation.Add(Choice("ch.ask0", End("Ask0")));
            b.Pictures.Add(Choice("ch.ghost", End("PicGhost"), "Ghost"));
            b.defaultPicture.item = End("PicOther");
        });
        var start = Node("Start", null, Speaker("Medium"), branch);
        branch.Investigation.Add(Choice("ch.ask1", Node("Ask1", start, Line("ask1", "I see."))));
        var starter = Starter(Tree("Choices", start));

        // The active choices are offered: one definitive answer as a button, selected; two investigation questions.
        starter.StartDialogue();
        Step(2);
        var option0 = box.options[0];
        Assert.True(box.optionsContainer.activeSelf && option0.gameObject.activeSelf);
        Assert.False(box.options[1].gameObject.activeSelf);
        Assert.Equal("Leave now", option0.label.text);
        Assert.Same(option0.gameObject, gm.eventSystem.currentSelectedGameObject);
        Assert.Equal(2, dm.dialogueBranchInfo.investigation.Count);
        Assert.True(gm.saveManager.HasString("Nodes.Choices.Start", out var record));
        Assert.Equal("_alreadySeen|0|1|_visited|", record);

        // An investigation question is marked visited in the save, its node plays, then the branch comes back.
        control.quitButton.gameObject.SetActive(true);
        dm.MakeInvestigationChoice(1);
        Assert.False(box.optionsContainer.activeSelf || control.quitButton.gameObject.activeSelf);
        gm.saveManager.HasString("Nodes.Choices.Start", out record);
        Assert.Equal("_alreadySeen|0|_visited|1|", record);
        Step();
        Next();
        Assert.True(box.optionsContainer.activeSelf);
        Assert.Equal(("|0|", "|1|"), (dm.dialogueBranchInfo.alreadySeenChoices, dm.dialogueBranchInfo.visitedChoices));

        // Phone opens the phone on its pictures; clicking the matching picture answers the picture choice and puts
        // the phone away.
        GameSetup.Press("Phone");
        Step();
        Assert.Equal(PoltrManager.PoltrMode.pictures, gm.poltrManager.Mode);
        Assert.True(gm.picturesManager.gameObject.activeInHierarchy);
        gm.picturesManager.ClickPicture("Ghost");
        Until(() => !DialogueManager.InDialogue, "picture");
        Assert.True(gm.saveManager.HasVariable("Nodes.Choices.PicGhost"));
        Assert.False(gm.picturesManager.gameObject.activeInHierarchy);

        // Submit on the selected answer takes the definitive choice.
        starter.StartDialogue();
        Step(2);
        GameSetup.Press("Submit");
        Until(() => !DialogueManager.InDialogue, "definitive");
        Assert.True(gm.saveManager.HasVariable("Nodes.Choices.Leave"));
        Assert.False(gm.saveManager.HasVariable("Nodes.Choices.Hidden") || gm.saveManager.HasVariable("Nodes.Choices.PicOther"));
        AssertNoExceptions();
    }

    [Fact]
    public void J16_DialogueLogic()
    {
        var gm = Game();
        var save = gm.saveManager;
        var ui = gm.dialogueManager.dialogueUIManager;
        string shown = null;
        var cues = "";
        ui.onDisplayLine.AddListener(l => shown = l);
        ui.onShowDialogueUI.AddListener(() => cues += "S");
        ui.onHideDialogueBubble.AddListener(() => cues += "b");
        ui.onHideDialogueUI.AddListener(() => cues += "H");
        save.SetVariable("gone");

        // Variables change (not by a conditional set whose condition fails); a false test goes on, a true one jumps to a
        // relay, which jumps to a node of the same tree; its waits wait, hiding the bubble then the whole box; its output
        // relays to a node of another tree.
        var far = Node("Far", null, Line("far", "Far away"));
        far.saveNodeVisit = true;
        var other = Tree("Other", far);
        var relayOut = So<RelayNode>("ToOther", r => { r.differentTree = true; r.dialogueTree = other; r.targetNode = "Far"; });
        var waiting = Node("Waiting", relayOut, Line("w1", "One"), So<DialogueWait>(null, w => { w.duration = 1; w.hideTextBox = true; }),
            Line("w2", "Two"), So<DialogueWait>(null, w => { w.duration = 0.5f; w.hideDialogueBox = true; }));
        var relay = So<RelayNode>("Relay", r => r.targetNode = "Waiting");
        var N = VariableType.Number;
        var start = Node("Start", null,
            Set(N, "n", "6"), Set(N, "n", "4", SetVariable.NumberOperation.add), Set(N, "n", "1", SetVariable.NumberOperation.substract),
            Set(N, "n", "2", SetVariable.NumberOperation.multiply), Set(N, "n", "3", SetVariable.NumberOperation.divide),
            So<SetVariable>(null, v =>
            {
                v.variable = "n"; v.value = "99"; v.isConditionnal = true; v.condition = Test(N, "n", Condition.TestType.greater, "100");
            }),
            Set(VariableType.String, "s", "\"ab\""), So<SetVariable>(null, v =>
            {
                v.type = VariableType.String; v.variable = "s"; v.value = "\"cd\""; v.stringOperation = SetVariable.StringOperation.append;
            }),
            Set(VariableType.Bool, "b", "true"),
            Set(VariableType.Vector, "v", "[1;2]"), Set(VariableType.Vector, "v", "[1;1]", SetVariable.NumberOperation.add),
            Set(VariableType.Null, "flag", ""), So<SetVariable>(null, v => { v.type = VariableType.Null; v.variable = "gone"; v.nullOperation = SetVariable.NullOperation.destroy; }),
            If(Test(N, "n", Condition.TestType.greater, "100"), End("Never")),
            If(Test(N, "n", Condition.TestType.equal, "6"), relay),
            Line("never", "Never"));
        var list = New<DialogueStarterList>();
        list.dialogues.Add(new Pair<string, DialogueStarter>("first", Starter(Tree("Logic", start, waiting, relay))));
        list.dialogues.Add(new Pair<string, DialogueStarter>("next", Starter(Tree("Next", Node("Start", null, Line("next", "Next one"))))));
        Activate(list);

        list.StartDialogue("first");
        Assert.True(save.HasNumber("n", out var n) && n == 6);
        Assert.True(save.HasString("s", out var str) && str == "abcd");
        Assert.True(save.HasBool("b", out var b) && b);
        Assert.True(save.HasVector("v", out var v) && v == new Vector4(2, 3, 0, 0));
        Assert.True(save.HasVariable("flag") && !save.HasVariable("gone"));
        Assert.Equal(("One", "S"), (shown, cues));

        // A reserve dialogue is queued for after this one.
        list.SetReserveDialogue("next");
        Next();
        Assert.Equal("Sb", cues);
        Step(50);
        Assert.Equal("One", shown);
        Step(15);
        Assert.Equal("Two", shown);
        Next();
        Assert.Equal("SbbH", cues);
        Step(20);
        Assert.True(DialogueManager.InDialogue);
        Step(15);
        Assert.Equal(("Far away", "SbbHS"), (shown, cues));
        Assert.True(save.HasVariable("Nodes.Other.Far"));

        // At the end the reserve dialogue starts.
        Next();
        Until(() => shown == "Next one", "reserve");
        Assert.Equal(GameMode.dialogue, gm.Mode);
        Next();
        Until(() => !DialogueManager.InDialogue, "end");
        Assert.Equal(GameMode.exploration, gm.Mode);
        AssertNoExceptions();
    }

    [Fact]
    public void J17_DialogueCommands()
    {
        var gm = Game();
        var ui = gm.dialogueManager.dialogueUIManager;
        var fade = gm.transitionScreenManager.animator;
        string shown = null;
        var cues = "";
        ui.onDisplayLine.AddListener(l => shown = l);
        ui.onShowDialogueUI.AddListener(() => cues += "S");
        ui.onHideDialogueUI.AddListener(() => cues += "H");
        var log = "";
        // A waitable command of the game (its function takes a second), and a command of the scene.
        gm.commandManager.commands.Add(Named("move", null, async p =>
        {
            log += "move(" + string.Join("|", p.GetParameters()) + ")";
            await UniTask.WaitForSeconds(1);
            log += " moved";
        }));
        gm.commandManager.commands.Add(Named("shake", p => log += " shake " + p));
        var scene = New<SceneCommandManager>();
        scene.commands.Add(Named("light", p => log += " light " + p));
        Activate(scene);

        var start = Node("Start", null, Line("a", "Before"),
            Command("move", "door , 2", c => { c.waitForActionToEnd = c.hideDialogueBox = c.fadeToBlack = true; }),
            Command("shake", "hard", c => c.type = DialogueCommand.Type.EndDialogueAction),
            Command("light", "on"), Line("b", "After"));
        var starter = Starter(Tree("Commands", start));
        starter.endDialogueEvent.AddListener(() => log += " end");
        starter.StartDialogue();
        Next();

        // The awaited command: the box hides and the screen fades to black, then the command runs with its parameters.
        Assert.Equal("SH", cues);
        Assert.Equal(("Before", "", false, 1), (shown, log, fade.GetBool("Open"), fade.GetInteger("TransitionType")));
        Step(95);
        Assert.Equal("move(door|2)", log);
        Step(60);
        Assert.Equal("move(door|2) moved", log);

        // Once it is done the screen opens again; the scene's command runs at once, the dialogue goes on.
        Assert.True(fade.GetBool("Open"));
        Step(75);
        Assert.Equal("Before", shown);
        Step(20);
        Assert.Equal(("After", "SHS"), (shown, cues));
        Assert.Equal("move(door|2) moved light on", log);

        // The deferred command runs at the end, after the starter's end.
        Next();
        Until(() => !DialogueManager.InDialogue, "end");
        Assert.Equal("move(door|2) moved light on end shake hard", log);
        AssertNoExceptions();
    }

    static Sprite Picture(int width, int height) => Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), Vector2.zero);

    static DialogueDisplay Show(Sprite sprite) => So<DialogueDisplay>(null, d => d.sprite = sprite);

    static DialogueDisplay Show(GameObject background)
        => So<DialogueDisplay>(null, d => { d.displayType = DialogueDisplay.DisplayType.background; d.prefab = background; });

    [Fact]
    public void J18_DialogueVisualsAndPointers()
    {
        var gm = Game();
        var ui = gm.dialogueManager.dialogueUIManager;
        // The visuals: an image whose close clip hides its container, and a background container.
        var visuals = New<DialogueDisplayManager>("Visuals");
        visuals.backgroundContainer = Obj("Backgrounds", visuals).transform;
        visuals.imageContainer = Obj("ImageContainer", visuals, false);
        visuals.imageAnimator = visuals.imageContainer.AddComponent<Animator>();
        visuals.imageAnimator.AddReaction("Close", a => a.gameObject.SetActive(false), 0.5f);
        visuals.image = Obj("Image", visuals.imageContainer.transform).AddComponent<Image>();
        visuals.aspectRatioFitter = visuals.image.gameObject.AddComponent<AspectRatioFitter>();
        Activate(visuals);
        ui.onDisplayVisual.AddListener(visuals.DisplayVisual);
        ui.onDialogueEnd.AddListener(visuals.Clear);
        // A background prefab whose exit clip ends with the event that destroys it.
        GameObject Room(string name)
        {
            var room = new GameObject(name);
            var destroyer = room.AddComponent<BackgroundDestroyer>();
            destroyer.animator = room.AddComponent<Animator>();
            destroyer.animator.AddReaction("Destroy", a => a.gameObject.SendMessage("DestroyBackground"), 0.5f);
            return room;
        }

        // The pointer of the bubble, in a zone 200 x 20 around the origin, aims at the speaker's pointer target.
        var aim = New<UIPointerToTarget>("Aim");
        aim.pointerZone = Obj("Zone", aim).AddComponent<RectTransform>();
        aim.pointerZone.sizeDelta = new Vector2(200, 20);
        aim.pointer = Obj("Pointer", aim).AddComponent<RectTransform>();
        Activate(aim);
        Assert.False(aim.pointer.gameObject.activeSelf);
        ui.onSpeakerChange.AddListener(aim.SetInterractableAsTarget);
        var ghost = New<PointerTarget>("Ghost");
        ghost.targetName = "Ghost";
        ghost.transform.position = new Vector3(400, 300, 0);
        Activate(ghost);

        var wide = Picture(200, 100);
        var square = Picture(64, 64);
        var start = Node("Start", null, Speaker("Ghost"), Show(wide), Line("a"), Show(square), Show(Room("Room1")), Line("b"),
            Show(Room("Room2")), Speaker("Nobody"), Line("c"));
        Starter(Tree("Visuals", start)).StartDialogue();
        Step();
        Assert.Equal((wide, true, 2f), (visuals.image.sprite, visuals.imageContainer.activeSelf, visuals.aspectRatioFitter.aspectRatio));
        Assert.True(aim.pointer.gameObject.activeSelf);
        Assert.Equal(new Vector3(100, 10, 0), aim.pointer.position);
        Assert.True(Vector2.Angle(aim.pointer.up, new Vector2(300, 290)) < 0.01f);

        // A new image waits for the old one's close clip; the first background comes in at once.
        Next();
        Assert.Same(wide, visuals.image.sprite);
        var room1 = visuals.backgroundObject;
        Assert.Equal("Room1(Clone)", room1.name);
        Assert.Same(visuals.backgroundContainer, room1.transform.parent);
        Step(35);
        Assert.Equal((square, true, 1f), (visuals.image.sprite, visuals.imageContainer.activeSelf, visuals.aspectRatioFitter.aspectRatio));

        // A new background waits for the old one's exit clip to destroy it. A speaker without a target hides the pointer.
        Next();
        Assert.True(room1);
        Assert.False(aim.pointer.gameObject.activeSelf);
        Step(35);
        Assert.False(room1);
        Assert.Equal("Room2(Clone)", visuals.backgroundObject.name);

        // At the end the visuals are cleared.
        Next();
        Until(() => !DialogueManager.InDialogue);
        Assert.Null(visuals.image.sprite);
        Assert.False(visuals.imageContainer.activeSelf);
        Step(35);
        Assert.Equal(0, visuals.backgroundContainer.childCount);

        // Two changes during one exit clip: each background comes in in turn, the last one stays.
        visuals.SetBackground(Room("Room3"));
        visuals.SetBackground(Room("Room4"));
        visuals.SetBackground(Room("Room5"));
        Step(70);
        Assert.Equal("Room5(Clone)", visuals.backgroundObject.name);
        Assert.Equal(1, visuals.backgroundContainer.childCount);

        // The bubble's tail sits on the edge of its 4 x 2 limits toward its target, and turns to face it.
        var bubble = New<BubblePointerPosition>("Bubble");
        bubble.limits = new Vector2(4, 2);
        bubble.pointer = Obj("Tail", bubble).transform;
        bubble.target = ghost.transform;
        ghost.transform.position = new Vector3(3, 8, 0);
        Activate(bubble);
        Step();
        Assert.Equal(new Vector3(1.5f, 2, 0), bubble.pointer.position);
        Assert.Equal(Mathf.Atan2(6, 1.5f) * Mathf.Rad2Deg, bubble.pointer.eulerAngles.z, 3);

        // The simple pointer slides in its zone toward a transform.
        var simple = New<UIPointerToTarget_Simple>("SimpleAim");
        simple.pointerZone = aim.pointerZone;
        simple.pointer = aim.pointer;
        simple.target = ghost.transform;
        aim.pointer.gameObject.SetActive(true);
        Activate(simple);
        Step();
        Assert.Equal(new Vector3(2.25f, 4, 0), aim.pointer.position);
        AssertNoExceptions();
    }

    [Fact]
    public void J19_YarnDialogueUI()
    {
        var gm = Game();
        var save = gm.saveManager;
        var runner = New<Yarn.Unity.CustomDialogueRunner>("Runner");
        var ui = New<Yarn.Unity.CustomDialogueUI>("YarnUI");
        var storage = New<CustomVariableStorage>("Variables");
        ui.dialogueRunner = runner;
        ui.dialogueContainer = Obj("Container", ui);
        ui.choiceControl = Control(ui);
        ui.waitProceedOnLineUpdate = true;
        runner.dialogueUI = ui;
        runner.variableStorage = storage;
        var program = runner.program = new Yarn.Program();
        // Start: "Again" once $met is set, then a line, a command and two options; Go sets variables and says goodbye.
        program.Nodes["Start"] = new[]
        {
            Yarn.Step.If("$met", Yarn.Step.Line("again")), Yarn.Step.Set("$met", true), Yarn.Step.Line("hello"),
            Yarn.Step.Command("shake 2"), Yarn.Step.Options(("stay", new[] { Yarn.Step.Line("stay") }), Yarn.Step.Option("go", "Go")),
        };
        program.Nodes["Go"] = new[] { Yarn.Step.Set("$count", 3), Yarn.Step.Set("$name", "Ann"), Yarn.Step.Line("bye") };
        foreach (var (id, text) in new[] { ("again", "Again"), ("hello", "Hello"), ("stay", "Stay"), ("bye", "Bye") }) program.Strings[id] = text;
        var log = "";
        ui.onDialogueStart.AddListener(() => log += "start ");
        ui.onLineUpdate.AddListener(l => log += l + " ");
        ui.onCommand.AddListener(c => log += "<" + c + "> ");
        ui.onOptionsStart.AddListener(() => log += "? ");
        ui.onOptionsEnd.AddListener(() => log += "! ");
        ui.onDialogueEnd.AddListener(() => log += "end");
        runner.onNodeStart.AddListener(n => log += "[" + n + "] ");
        Activate(runner, ui, storage);
        Assert.False(ui.dialogueContainer.activeSelf);

        // The line waits for the display's Proceed, then for the player's continue.
        runner.StartDialogue("Start");
        Assert.True(runner.IsDialogueRunning && ui.dialogueContainer.activeSelf);
        Step(2);
        Assert.Equal("start [Start] Hello ", log);
        Assert.True(save.HasBool("$met", out var met) && met);
        ui.MarkLineComplete();
        Step(2);
        Assert.Equal("start [Start] Hello ", log);
        ui.Proceed();
        Step();
        ui.MarkLineComplete();
        Step(2);
        // The command reaches the UI and the dialogue goes on to the options, which wait for a choice (the options end on
        // the frame after it).
        Assert.Equal("start [Start] Hello <shake 2> ? ", log);
        Step(5);
        ui.SelectOption(1);
        Step(2);
        Assert.Equal("start [Start] Hello <shake 2> ? [Go] Bye ! ", log);
        ui.Proceed();
        Step();
        ui.MarkLineComplete();
        Step(3);
        Assert.EndsWith("Bye ! end", log);
        Assert.False(runner.IsDialogueRunning || ui.dialogueContainer.activeSelf);
        Assert.True(save.HasNumber("$count", out var count) && count == 3);
        Assert.True(save.HasString("$name", out var name) && name == "Ann");

        // Played again, the saved variable takes the other way.
        log = "";
        runner.StartDialogue("Start");
        Step(2);
        Assert.Equal("start [Start] Again ", log);
        Assert.Equal("Ann", storage.GetValue("$name").AsString);
        AssertNoExceptions();
    }

    [Fact]
    public void J20_ValueGetters()
    {
        var gm = Game();
        var values = gm.valueGetterManager;
        float health = 0.5f;
        var player = gm.characterControl.transform;
        player.position = new Vector3(1, 2, 3);
        values.numberGetters.Add(new ValueGetterManager.NumberGetter { name = "health", floatFunc = new SerializedFunc<float>(() => health) });
        values.numberGetters.Add(new ValueGetterManager.NumberGetter
        {
            name = "coins", numberType = ValueGetterManager.NumberGetter.NumberType.Int, intFunc = new SerializedFunc<int>(() => 7)
        });
        values.stringGetters.Add(new ValueGetterManager.ValueGetter<string> { name = "player name", func = new SerializedFunc<string>(() => player.name) });
        values.boolGetters.Add(new ValueGetterManager.ValueGetter<bool> { name = "night", func = new SerializedFunc<bool>(() => true) });
        values.vectorGetters.Add(new ValueGetterManager.VectorGetter
        {
            name = "position", vectorType = ValueGetterManager.VectorGetter.VectorType.vector3, vector3Func = new SerializedFunc<Vector3>(() => player.position)
        });

        // Each named value is read live through its function, as a save value of its type (names ignore case and spaces).
        Assert.True(values.HasValue("health", out var value));
        Assert.Equal((VariableType.Number, 0.5f), (value.type, value.asFloat));
        health = 0.25f;
        Assert.Equal(0.25f, values.GetNumberValue("health"));
        Assert.True(values.HasValue("coins", out value) && value.asFloat == 7);
        Assert.True(values.HasValue("PlayerName", out value));
        Assert.Equal((VariableType.String, "Player"), (value.type, value.asString));
        Assert.True(values.HasValue("night", out value) && value.type == VariableType.Bool && value.asBool);
        Assert.True(values.HasValue("position", out value));
        Assert.Equal((VariableType.Vector, new Vector4(1, 2, 3, 0)), (value.type, value.asVector));
        player.position = Vector3.one;
        Assert.Equal(new Vector4(1, 1, 1, 0), values.GetVectorValue("position"));
        Assert.Equal(("Player", true), (values.GetStringValue("player name"), values.GetBoolValue("night")));

        // An unknown name has no value; its getters give the defaults.
        Assert.False(values.HasValue("mana", out value));
        Assert.Null(value);
        Assert.Equal((0f, null, false, Vector4.zero), (values.GetNumberValue("mana"), values.GetStringValue("mana"), values.GetBoolValue("mana"), values.GetVectorValue("mana")));
        AssertNoExceptions();
    }

    [Fact]
    public void StartAndEndRules()
    {
        var gm = Game();
        var dm = gm.dialogueManager;
        var ui = dm.dialogueUIManager;
        var save = gm.saveManager;
        int simpleStarts = 0;
        gm.simpleDialogueManager.dialogueUIManager.onDialogueStart.AddListener(() => simpleStarts++);
        string shown = null;
        ui.onDisplayLine.AddListener(l => shown = l);
        var tree = Tree("Rules", Node("Start", null, Line("l", "Line")), So<RelayNode>("Lost", r => r.targetNode = "Nowhere"),
            Node("Broken", End("NotReached"), Line("x"), null), Node("Empty", End("Reached")));

        // No tree, or no such node: nothing starts.
        dm.StartDialogue(null, "Start");
        dm.StartDialogue(tree, "Missing");
        Assert.False(DialogueManager.InDialogue);
        Assert.Equal(GameMode.exploration, gm.Mode);

        // From the tutorial the mode becomes tutorialDialogue; the start waits for the UI's Proceed; a second dialogue,
        // on any manager, is refused meanwhile.
        gm.Mode = GameMode.tutorial;
        ui.waitProceedOnDialogueStart = true;
        dm.StartDialogue(tree, "Start");
        Assert.Equal(GameMode.tutorialDialogue, gm.Mode);
        gm.simpleDialogueManager.StartDialogue(tree, "Empty");
        Step(3);
        Assert.Same(dm, DialogueManager.activeDialogue);
        Assert.Equal((null, 0), (shown, simpleStarts));
        dm.Proceed();
        Step();
        Assert.Equal("Line", shown);
        ui.waitProceedOnDialogueStart = false;
        Next();
        Until(() => !DialogueManager.InDialogue, "end");
        // With no end action of the caller's, the game goes back to exploration.
        Assert.Equal(GameMode.exploration, gm.Mode);

        // A relay to a missing node, or a missing element, ends the dialogue; an empty node goes straight on.
        foreach (var node in new[] { "Lost", "Broken", "Empty" })
        {
            dm.StartDialogue(tree, node);
            Next();
            Until(() => !DialogueManager.InDialogue, node);
        }
        Assert.False(save.HasVariable("Nodes.Rules.NotReached"));
        Assert.True(save.HasVariable("Nodes.Rules.Reached"));
        AssertNoExceptions();
    }

    [Fact]
    public void ChoiceRules()
    {
        var gm = Game();
        var dm = gm.dialogueManager;
        var save = gm.saveManager;
        var box = ChoiceBox(dm);
        var branch = So<DialogueBranch>(null, b =>
        {
            b.Definitive.Add(Choice("d0", End("D0"), "Always"));
            b.Definitive.Add(Choice("d1", End("D1"), "Gated", c =>
            {
                c.isConditionnal = true;
                c.condition = Test(VariableType.Null, "key", Condition.TestType.equal);
            }));
            b.Investigation.Add(Choice("i0", End("I0"), "", c => c.isActive = false));
            b.Investigation.Add(Choice("i1", End("I1")));
            b.Pictures.Add(Choice("p", End("P"), "Ghost"));
            b.quit.item = End("Quit");
        });
        var tree = Tree("Branch", Node("Start", End("Skipped"), branch));
        var pictures = Tree("Pictures", Node("Start", End("Skipped"), So<DialogueBranch>(null, b =>
        {
            b.Pictures.Add(Choice("p", End("P"), "Ghost"));
            b.defaultPicture.item = End("Default");
        })));
        void Play(DialogueTree t, Action choose, string reached)
        {
            dm.StartDialogue(t, "Start");
            Step(2);
            choose();
            Until(() => !DialogueManager.InDialogue, reached);
            Assert.True(save.HasVariable("Nodes." + t.name + "." + reached), reached);
        }

        // A choice whose condition fails is not offered; a picture that matches none, with no default, leaves the branch
        // open; a displayed investigation index maps to the branch's own.
        Play(tree, () =>
        {
            Assert.False(box.options[1].gameObject.activeSelf);
            dm.MakePictureChoice("Cat");
            Step(2);
            Assert.True(DialogueManager.InDialogue && box.optionsContainer.activeSelf);
            dm.MakeInvestigationChoice(0);
        }, "I1");
        Assert.True(save.HasString("Nodes.Branch.Start", out var record) && record == "_alreadySeen|_visited|1|");

        // Once its condition holds, the choice is offered; quit and skip leave by their own ways.
        save.SetVariable("key");
        Play(tree, () =>
        {
            Assert.Equal("Gated", box.options[1].label.text);
            GameSetup.Press("Cancel");
        }, "Quit");
        Play(tree, dm.SkipChoice, "Skipped");
        // A picture matching no choice takes the default picture's way; closing the phone on a branch of pictures only
        // skips it (or quits when it can).
        Play(pictures, () => gm.picturesManager.ClickPicture("Cat"), "Default");
        Play(pictures, gm.picturesManager.CloseButton, "Skipped");
        AssertNoExceptions();
    }

    [Fact]
    public void CommandRules()
    {
        var gm = Game();
        var dm = gm.dialogueManager;
        var ui = dm.dialogueUIManager;
        string shown = null;
        int hides = 0;
        ui.onDisplayLine.AddListener(l => shown = l);
        ui.onHideDialogueUI.AddListener(() => hides++);
        var log = "";
        gm.commandManager.commands.Add(Named("ring", p => log += "main " + p + ";"));
        var scene = New<SceneCommandManager>();
        scene.commands.Add(Named("ring", p => log += "scene " + p + ";"));
        Activate(scene);
        var tree = Tree("Cmd", Node("Start", null, Line("a"), Command("nothing", ""),
            Command("ring", "bell", c => c.hideDialogueBox = c.fadeToBlack = true),
            Command("ring", "late", c => { c.type = DialogueCommand.Type.EndDialogueAction; c.waitForActionToEnd = true; }), Line("b", "B")));

        // An unknown command is skipped; a command that is not awaited runs at once, without hiding the box or fading; the
        // game's command comes before the scene's of the same name.
        dm.StartDialogue(tree, "Start");
        Next();
        Assert.Equal(("B", "main bell;", 0), (shown, log, hides));
        Assert.True(gm.transitionScreenManager.animator.GetBool("Open"));

        // A deferred command that waits holds the end of the dialogue until Proceed.
        Next();
        Step(5);
        Assert.Equal("main bell;main late;", log);
        Assert.True(DialogueManager.InDialogue);
        dm.Proceed();
        Step();
        Assert.False(DialogueManager.InDialogue);
        AssertNoExceptions();
    }

    [Fact]
    public void YarnRules()
    {
        var gm = Game();
        var runner = New<Yarn.Unity.CustomDialogueRunner>("Runner");
        var ui = New<Yarn.Unity.CustomDialogueUI>("YarnUI");
        ui.dialogueRunner = runner;
        ui.choiceControl = Control(ui);
        runner.dialogueUI = ui;
        runner.variableStorage = New<CustomVariableStorage>("Variables");
        runner.program = new Yarn.Program();
        runner.program.Nodes["Start"] = new[] { Yarn.Step.Line("a") };
        var lines = "";
        ui.onLineUpdate.AddListener(l => lines += l);
        Activate(runner, ui, runner.variableStorage);

        // An option nobody asked for is ignored.
        runner.StartDialogue("Start");
        ui.SelectOption(0);
        Step(2);
        // A line without text shows its ID.
        Assert.Equal("a", lines);
        ui.MarkLineComplete();
        Step(3);
        Assert.False(runner.IsDialogueRunning);
        Assert.Null(runner.variableStorage.GetValue("$unset"));
        AssertNoExceptions();
    }
}
