using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Splines;
using UnityEngine.UI;
using Xunit;
using static GameManager;

public class UiComponentTests : GameTest
{
    static readonly List<string> played = new();
    static UiComponentTests() => AudioSource.Played += (s, c) => played.Add(c.name);
    public UiComponentTests() => played.Clear();

    static GameManager Gm()
    {
        var gm = New<GameManager>();
        gm.eventSystem = New<EventSystem>(parent: gm);
        Activate(gm.eventSystem, gm);
        Step(); // lets the boot's async scene start end: xunit waits for async void work begun in a test
        gm.Mode = GameMode.exploration;
        return gm;
    }

    /// A UI component on an object with a RectTransform of that size and place; active under a parent, else inactive.
    static T UI<T>(Component parent = null, float x = 0, float y = 0, float w = 100, float h = 100) where T : Component
    {
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.SetActive(parent);
        if (parent) go.transform.SetParent(parent.transform, false);
        var rt = (RectTransform)go.transform;
        rt.sizeDelta = new Vector2(w, h);
        rt.anchoredPosition = new Vector2(x, y);
        return go.AddComponent<T>();
    }

    static PointerEventData Ptr(float x = 0, float y = 0) => new(EventSystem.current) { position = new Vector2(x, y) };
    static void Send<T>(Component c, BaseEventData d, ExecuteEvents.EventFunction<T> f) where T : IEventSystemHandler
        => ExecuteEvents.ExecuteHierarchy(c.gameObject, d, f);
    static void Move(MoveDirection dir) => Send(EventSystem.current.currentSelectedGameObject.transform,
        new AxisEventData(EventSystem.current) { moveDir = dir }, ExecuteEvents.moveHandler);
    static GameObject Selected => EventSystem.current.currentSelectedGameObject;
    static Sprite Spr() => Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);

    static SoundGroupReference Sound(string group)
    {
        var list = ScriptableObject.CreateInstance<SoundList>();
        list.soundGroups.Add(new SoundList.SoundGroup { name = group, clips = { AudioClip.Create(group, 4410, 1, 44100, false) } });
        return new SoundGroupReference { soundList = list, soundGroup = group };
    }

    static UnityEvent<A> Ev<A>(UnityAction<A> a) { var e = new UnityEvent<A>(); e.AddListener(a); return e; }

    [Fact]
    public void J33_InputRouting()
    {
        var gm = Gm();
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = asset.AddActionMap("UI");
        InputAction pause = map.AddAction("Pause"), nav = map.AddAction("Navigate");
        foreach (var d in new[] { "Keyboard", "Mouse", "Gamepad" }) map.AddAction(d).deviceProbe = d;

        var phases = new List<InputActionPhase>();
        int padOnly = 0, held = 0;
        var receiver = New<InputReceiver>();
        receiver.actionAsset = asset;
        receiver.actionMap = "UI";
        receiver.inputs.Add(new InputReceiver.Input { action = "Renamed", events = new() });   // not in the map: skipped
        receiver.inputs.Add(new InputReceiver.Input { action = "Pause", events = new() {
            new() { gameMode = GameModeMask.exploration, actionEvent = Ev<InputAction.CallbackContext>(c => phases.Add(c.phase)) },
            new() { inputType = InputTypeMaskEnum.gamepad, actionEvent = Ev<InputAction.CallbackContext>(c => padOnly++) } } });
        var manager = New<InputManager>();
        manager.actionAsset = asset;
        manager.inputs.Add(new InputManager.Input { action = 0, events = new() {
            new() { gameMode = GameModeMask.exploration | GameModeMask.menu, actionEvent = Ev<InputAction>(a => held++) } } });
        var types = New<InputTypeManager>();
        types.actionAsset = asset;
        (types.keyboardInput, types.mouseInput, types.gamepadInput, types.noMouseActions) = (2, 3, 4, new[] { 1 });
        var image = New<InputTypeImage>();
        Sprite kb = Spr(), mouse = Spr(), pad = Spr();
        (image.keyboardSettings.sprite, image.mouseKeyboardSettings.sprite, image.gamepadSettings.sprite) = (kb, mouse, pad);
        var hint = New<InputTypeObject>();
        GameObject kbHint = new("kb"), mouseHint = new("mouse"), padHint = new("pad");
        (hint.keyboardObject, hint.mouseKeyboardObject, hint.gamepadObject) = (kbHint, mouseHint, padHint);
        Activate(receiver, manager, types, image, hint);
        Assert.Same(mouse, image.GetComponent<Image>().sprite);
        Assert.True(mouseHint.activeSelf && !kbHint.activeSelf && !padHint.activeSelf);

        // A held key: the receiver gets each phase once, the manager every frame it is held and the frame it ends.
        pause.Press(device: "Keyboard");
        Step(2);
        pause.Release();
        Step(2);
        Assert.Equal(new[] { InputActionPhase.Started, InputActionPhase.Performed, InputActionPhase.Canceled }, phases);
        Assert.Equal(3, held);
        Assert.Equal(0, padOnly);
        Assert.Equal(InputTypeEnum.mouseKeyboard, gm.InputType);

        // Out of their modes, neither passes it on.
        gm.Mode = GameMode.dialogue;
        pause.Press(device: "Keyboard");
        Step();
        pause.Release();
        Step();
        Assert.Equal(3, phases.Count);
        Assert.Equal(3, held);

        // Navigating with keys means keyboard only; a pad button means the pad: prompts follow.
        nav.Press(device: "Keyboard");
        Step();
        nav.Release();
        Assert.Equal(InputTypeEnum.keyboard, gm.InputType);
        Assert.Same(kb, image.GetComponent<Image>().sprite);
        Assert.True(kbHint.activeSelf && !mouseHint.activeSelf);
        nav.Press(device: "Gamepad");
        Step();
        nav.Release();
        Assert.Equal(InputTypeEnum.gamepad, gm.InputType);
        Assert.Same(pad, image.GetComponent<Image>().sprite);
        Assert.True(padHint.activeSelf && !kbHint.activeSelf);
        pause.Press(device: "Gamepad");
        Step();
        Assert.Equal(2, padOnly);
        AssertNoExceptions();
    }

    [Fact]
    public void J34_ButtonsAndMenus()
    {
        Gm();
        var group = UI<SelectionGroup>();
        ButtonPlus a = UI<ButtonPlus>(group, 0), b = UI<ButtonPlus>(group, 200);
        var state = UI<StateButton>(group, 100);
        var toggle = UI<TogglePlus>(group, 0, -200);
        a.SelectionGroup = b.SelectionGroup = group;
        int highlights = 0, clicks = 0;
        var states = new List<int>();
        var toggleHighlights = new List<bool>();
        foreach (var s in new Selectable[] { a, b, state, toggle })
        {
            var (hl, click) = (Sound("hl"), Sound("click"));
            if (s is ButtonPlus bp) (bp.highlightSound, bp.clickSound) = (hl, click);
            if (s is StateButton sb) (sb.highlightSound, sb.clickSound, sb.stateCount) = (hl, click, 3);
            if (s is TogglePlus tp) (tp.highlightSound, tp.clickSound) = (hl, click);
        }
        a.onHighlight.AddListener(() => highlights++);
        b.onHighlight.AddListener(() => highlights += 10);
        a.onClick.AddListener(() => clicks++);
        state.onClick.AddListener(s => states.Add(s.State));
        toggle.onHighlight.AddListener(toggleHighlights.Add);
        Activate(group);
        Step();

        // Selected from code: highlighted, silent. Hovered: selected with its sound. Navigated: within the group only.
        a.Select();
        Assert.Equal(1, highlights);
        Assert.Empty(played);
        Send(b, Ptr(), ExecuteEvents.pointerEnterHandler);
        Assert.Same(b.gameObject, Selected);
        Assert.Equal(new[] { "hl" }, played);
        Assert.Equal(11, highlights);
        Move(MoveDirection.Left);
        Assert.Same(a.gameObject, Selected);
        Assert.Equal(12, highlights);
        Assert.Equal(2, played.Count);

        // Click and submit: onClick with the click sound.
        Send(a, Ptr(), ExecuteEvents.pointerClickHandler);
        Send(a, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        Assert.Equal(2, clicks);
        Assert.Equal(new[] { "hl", "hl", "click", "click" }, played);

        // The state button cycles 1, 2, 0, 1 on clicks and submit; set from code it stays quiet.
        for (int i = 0; i < 3; i++) Send(state, Ptr(), ExecuteEvents.pointerClickHandler);
        Send(state, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        Assert.Equal(new[] { 1, 2, 0, 1 }, states);
        state.SetStateWithoutEvents(2);
        Assert.Equal(2, state.State);
        Assert.Equal(4, states.Count);

        // The toggle flips on click and tells its state when highlighted.
        Send(toggle, Ptr(), ExecuteEvents.pointerClickHandler);
        Assert.True(toggle.isOn);
        Send(toggle, Ptr(), ExecuteEvents.pointerEnterHandler);
        Assert.Same(toggle.gameObject, Selected);
        Assert.True(toggleHighlights.Last());

        // A menu opened from a button: its animator shows the panel, whose first usable entry takes the focus at the end
        // of the frame; closing it hides the panel and gives the focus back to the button.
        var menu = New<BaseMenu>();
        menu.animator = menu.gameObject.AddComponent<Animator>();
        var panel = UI<MenuOpenCloseSelection>(group);
        panel.gameObject.SetActive(false);
        ButtonPlus off = UI<ButtonPlus>(panel), first = UI<ButtonPlus>(panel, 0, -100);
        off.gameObject.SetActive(false);
        panel.selectOnEnable = new List<Selectable> { off, first };
        panel.selectOnDisable = new List<Selectable> { off, b };
        menu.animator.AddReaction("Open", an => panel.gameObject.SetActive(an.GetBool("Open")));
        Activate(menu);
        menu.Open(a);
        Step();
        Assert.Same(first.gameObject, Selected);
        menu.Close();
        Assert.Same(a.gameObject, Selected);
        Step();
        Assert.False(panel.gameObject.activeSelf);
        Assert.Same(b.gameObject, Selected);
        AssertNoExceptions();
    }

    static RectTransform[] Children(Component group, params (float w, float h)[] sizes)
        => sizes.Select(s => (RectTransform)UI<RectTransform>(group, 0, 0, s.w, s.h)).ToArray();
    static void At(RectTransform r, float x, float y)
    {
        Assert.Equal(x, r.anchoredPosition.x, 2);
        Assert.Equal(y, r.anchoredPosition.y, 2);
    }

    /// Five 50-high children in columns 100 wide, spaced 10, in 350.
    static ColumnLayoutGroup Columns(ColumnLayoutGroup.Alignment a, out RectTransform[] c)
    {
        var g = UI<ColumnLayoutGroup>(null, 0, 0, 350, 100);
        (g.horizontalSpacing, g.verticalSpacing, g.alignment) = (10, 10, a);
        c = Children(g, (80, 50), (80, 50), (80, 50), (80, 50), (80, 50));
        return g;
    }

    /// Children 80, 80, 80 and 50 wide (or of the sizes given), spaced 10, in lines 200 wide, 5 apart.
    static LineLayoutGroup Lines(LineLayoutGroup.Alignment a, out RectTransform[] l, params (float w, float h)[] sizes)
    {
        var g = UI<LineLayoutGroup>(null, 0, 0, 200, 10);
        (g.horizontalSpacing, g.verticalSpacing, g.alignment) = (10, 5, a);
        l = Children(g, sizes.Length > 0 ? sizes : new (float, float)[] { (80, 30), (80, 20), (80, 30), (50, 30) });
        foreach (var r in l) r.anchorMin = r.anchorMax = Vector2.up;
        return g;
    }

    /// Three children stacked in 200 x 300, 50 wide.
    static CurvedVerticalLayoutGroup Curved(CurvedVerticalLayoutGroup.ConvexSide side, out RectTransform[] c)
    {
        var g = UI<CurvedVerticalLayoutGroup>(null, 0, 0, 200, 300);
        g.convexSide = side;
        c = Children(g, (50, 10), (50, 10), (50, 10));
        return g;
    }

    /// A 400 x 300 grid of four cells with maximizeCell on.
    static GridLayoutGroupPlus Grid(GridLayoutGroup.Constraint constraint, RectOffset padding, Vector2 spacing, out RectTransform[] g)
    {
        var grid = UI<GridLayoutGroupPlus>(null, 0, 0, 400, 300);
        typeof(GridLayoutGroupPlus).GetField("maximizeCell", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(grid, true);
        (grid.constraint, grid.padding, grid.spacing, grid.cellSize) = (constraint, padding, spacing, new Vector2(50, 40));
        grid.constraintCount = constraint == GridLayoutGroup.Constraint.FixedColumnCount ? 3 : 2;
        g = Children(grid, (1, 1), (1, 1), (1, 1), (1, 1));
        return grid;
    }

    [Fact]
    public void J35_Layouts()
    {
        // Columns balanced 2, 2, 1; the group fits their height.
        var columns = Columns(ColumnLayoutGroup.Alignment.Left, out var c);
        // Wrapped lines: two to a line, the next line 5 lower; right-aligned, each line ends at the right edge.
        var lines = Lines(LineLayoutGroup.Alignment.left, out var l);
        var linesRight = Lines(LineLayoutGroup.Alignment.right, out var lr);
        // A taller child wraps: the first line keeps its height; a bottom pivot still hangs from the line's top.
        var linesTall = Lines(LineLayoutGroup.Alignment.left, out var lt, (80, 20), (80, 20), (80, 40), (50, 30));
        lt[3].pivot = new Vector2(0.5f, 0);
        // A curve: stacked 100-high children pushed right the further they are from the middle.
        var curved = Curved(CurvedVerticalLayoutGroup.ConvexSide.left, out var curve);
        List<Vector2> reported = null;
        curved.onChildrenChange.AddListener(p => reported = p);
        // Cells stretched so that three columns fill 400 wide (padding 10 and 10, spacing 20).
        var grid = Grid(GridLayoutGroup.Constraint.FixedColumnCount, new RectOffset(10, 10, 0, 0), new Vector2(20, 0), out var g);
        // The same grid stretched across a 400 x 300 parent.
        var parent = UI<RectTransform>(null, 0, 0, 400, 300);
        var stretched = Grid(GridLayoutGroup.Constraint.FixedColumnCount, new RectOffset(10, 10, 0, 0), new Vector2(20, 0), out _);
        stretched.transform.SetParent(parent.transform, false);
        var rt = (RectTransform)stretched.transform;
        (rt.anchorMin, rt.anchorMax, rt.sizeDelta) = (Vector2.zero, Vector2.one, Vector2.zero);
        Activate(columns, lines, linesRight, linesTall, curved, grid, parent, stretched);
        Step(2);

        At(c[0], 50, -25); At(c[1], 50, -85); At(c[2], 160, -25); At(c[3], 160, -85); At(c[4], 270, -25);
        Assert.Equal(new Vector2(100, 50), c[4].sizeDelta);
        Assert.Equal(120, columns.GetComponent<RectTransform>().rect.height);

        At(l[0], 40, -15); At(l[1], 130, -10); At(l[2], 40, -50); At(l[3], 115, -50);
        Assert.Equal(65, lines.preferredHeight);
        At(lr[1], 160, -10); At(lr[3], 175, -50);
        At(lt[2], 40, -45); At(lt[3], 115, -55);
        Assert.Equal(65, linesTall.preferredHeight);

        At(curve[0], 25 + 200 * 4 / 9f, -50); At(curve[1], 25, -150); At(curve[2], 25 + 200 * 4 / 9f, -250);
        Assert.Equal(100, curve[0].rect.height);
        Assert.True(new Vector2(-75 + 200 * 4 / 9f, 100) == reported[0]);

        Assert.True(new Vector2(340 / 3f, 40) == grid.cellSize);
        Assert.Equal(340 / 3f, stretched.cellSize.x, 3);
        At(g[0], 10 + 170 / 3f, -20); At(g[2], 10 + 2 * (340 / 3f + 20) + 170 / 3f, -20); At(g[3], 10 + 170 / 3f, -60);
        Assert.Equal(340 / 3f, g[3].rect.width, 3);
        AssertNoExceptions();
    }

    /// An option wheel 100 x 500 with five poses from top (y 250) to bottom (y -250), options 1 to 3 in view.
    static ScrollToPosition Wheel(int count, out ButtonPlus[] buttons)
    {
        var wheel = UI<ScrollToPosition>(null, 0, 0, 100, 500);
        wheel.transformDatas = Enumerable.Range(0, 5).Select(k => new ScrollToPosition.TransformData
            { position = new Vector2(0.5f, 1 - k / 4f), rotation = Quaternion.identity }).ToArray();
        (wheel.visibleRange, wheel.frontRange, wheel.selectedIndicatorColor) = (new Vector2Int(1, 3), new Vector2(1, 3), Color.red);
        wheel.previousArrow = UI<Animator>(wheel);
        wheel.nextArrow = UI<Animator>(wheel);
        var b = buttons = new ButtonPlus[count];
        wheel.optionContainers = Enumerable.Range(0, count).Select(i => new ScrollToPosition.OptionContainer
            { button = b[i] = UI<ButtonPlus>(wheel), indicator = UI<Image>(wheel) }).ToArray();
        for (int i = 0; i < count; i++)
        {
            int k = i;
            b[i].onHighlight.AddListener(() => wheel.SetSelectedFromBaseIndex(k));
            b[i].navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = b[Math.Max(i - 1, 0)], selectOnDown = b[Math.Min(i + 1, count - 1)] };
        }
        Activate(wheel);
        return wheel;
    }

    /// Dialogue choices: four panels over five positions 100 apart downwards, two in focus (one more of each per focus).
    static ChoicesScrolling Choices(int focus = 2)
    {
        var positions = Enumerable.Range(0, focus + 3).Select(k => new ChoicesScrolling.Position
            { bubble = new GameObject().transform, pointer = new GameObject().transform }).ToArray();
        for (int k = 0; k < focus + 3; k++) positions[k].bubble.position = new Vector3(0, -100 * k);
        var choices = UI<ChoicesScrolling>();
        choices.positions = positions;
        choices.focusedRange = new Vector2Int(1, 1 + focus);
        choices.panels = Enumerable.Range(0, focus + 2).Select(i => new ChoicesScrolling.Panel
            { bubble = UI<RectTransform>(choices), pointer = new GameObject().transform }).ToArray();
        for (int i = 0; i < focus + 2; i++)
        {
            int k = i;
            choices.panels[i].Button = UI<ButtonPlus>(choices.panels[i].bubble);
            choices.panels[i].Button.onHighlight.AddListener(() => choices.GetActivePanelAndSelect(k));
        }
        Activate(choices);
        Step();
        return choices;
    }

    [Fact]
    public void J36_Scrolling()
    {
        Gm();
        // The option wheel: keys move the selection down and the wheel follows; the mouse wheel scrolls back up and the
        // selection stays in view; a drag scrolls down again.
        var wheel = Wheel(6, out var b);
        Assert.Equal(125, b[0].transform.position.y, 3);
        Assert.Equal(-250, b[5].transform.position.y, 3);
        Assert.True(wheel.nextArrow.GetBool("Visible"));
        b[0].Select();
        for (int i = 0; i < 4; i++) Move(MoveDirection.Down);
        Assert.True(EngineHost.RunUntil(() => wheel.ScrollTime == 2));
        Assert.Equal(4, wheel.Selected);
        Assert.Equal(-125, b[4].transform.position.y, 3);
        Assert.True(wheel.previousArrow.GetBool("Visible"));
        Send(b[4], new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, 10) }, ExecuteEvents.scrollHandler);
        Assert.True(EngineHost.RunUntil(() => Selected == b[3].gameObject));
        Assert.Equal(1, wheel.ScrollTime);
        Assert.Equal(Color.red, wheel.optionContainers[3].indicator.color);
        Assert.Equal(Color.white, wheel.optionContainers[0].indicator.color);
        Send(b[3], Ptr(0, 0), ExecuteEvents.beginDragHandler);
        Send(b[3], Ptr(0, 20), ExecuteEvents.dragHandler);
        Send(b[3], Ptr(0, 20), ExecuteEvents.endDragHandler);
        Assert.True(EngineHost.RunUntil(() => wheel.ScrollTime == 3));
        Assert.Equal(250, b[2].transform.position.y, 3);
        // Shown again, it starts over from the top; asked while hidden, it selects its first option once shown.
        wheel.gameObject.SetActive(false);
        int firstHighlights = 0;
        b[0].onHighlight.AddListener(() => firstHighlights++);
        wheel.SelectFirstActiveButton(0);
        wheel.gameObject.SetActive(true);
        Step(3);
        Assert.Equal(1, firstHighlights);
        Assert.Equal(0, wheel.ScrollTime);
        Assert.Equal(125, b[0].transform.position.y, 3);

        // A list in a scroll view: highlighting an entry below the viewport moves the content until it shows, 10 inside.
        var view = UI<ScrollRect>(null, 0, 0, 100, 100);
        view.viewport = UI<RectTransform>(view, 0, 0, 100, 100);
        view.content = UI<RectTransform>(view.viewport, 0, 0, 100, 400);
        var entry = UI<ButtonPlus>(view.content, 0, -150, 100, 50);
        var auto = New<AutoScrollToSelected>();
        auto.verticalMargin = 10;
        auto.scrollRect = view;
        Activate(view, auto);
        Step();
        entry.Select();
        Step(120);
        Assert.Equal(135, view.content.anchoredPosition.y, 3);
        Assert.Equal(-40, entry.GetComponent<RectTransform>().WorldSpaceRect().yMin, 3);

        // Dialogue choices: four panels over five positions, two in focus; they glide to the selection at the speed the
        // smoothness expression gives, and the wheel moves them with the focus kept on a visible one.
        var choices = Choices();
        float[] Ys() => choices.panels.Select(p => p.bubble.position.y).ToArray();
        Assert.Equal(new[] { -100f, -200, -300, -350 }, Ys());
        Assert.False(choices.panels[3].Button.enabled);
        Send(choices.panels[2].Button, Ptr(), ExecuteEvents.pointerEnterHandler);
        Step();
        Assert.Equal(1.125f * 10 / 60, choices.ScrollLevel, 4);
        Assert.True(EngineHost.RunUntil(() => choices.ScrollLevel == 1));
        Assert.Equal(new[] { -50f, -100, -200, -300 }, Ys());
        Assert.True(choices.panels[3].Button.enabled);
        Send(choices.panels[2].Button, new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, 20) }, ExecuteEvents.scrollHandler);
        Assert.True(EngineHost.RunUntil(() => choices.ScrollLevel == 0, 120));
        Assert.Same(choices.panels[1].Button.gameObject, Selected);
        Assert.Equal(1, choices.Selected);
        // Three in focus: the first panel on the first focused position, the last squeezed below the third.
        var three = Choices(3);
        Assert.Equal(new[] { -100f, -200, -300, -400, -450 }, three.panels.Select(p => p.bubble.position.y));
        AssertNoExceptions();
    }

    static void Near(Vector3 want, Vector3 got) => Assert.True(want == got, $"{want} != {got}");
    static void Near(IEnumerable<Vector3> got, params Vector3[] want)
    {
        Assert.Equal(want.Length, got.Count());
        foreach (var (w, g) in want.Zip(got)) Near(w, g);
    }

    [Fact]
    public void J37_Lines()
    {
        // A UI line 20 thick through three points: two vertices per point, two triangles per segment, mitred at the bend.
        var ui = UI<UILineRenderer>();
        ui.Points = new List<Vector2> { new(0, 0), new(0, 100), new(100, 100) };
        ui.Width = 20;
        Activate(ui);
        Step();
        var cr = ui.GetComponent<CanvasRenderer>();
        Assert.Equal(new[] { 0, 3, 1, 2, 3, 0, 2, 5, 3, 4, 5, 2 }, cr.indices);
        Near(cr.vertices.Select(v => v.position), new(-10, 0), new(10, 0), new(-5, 105), new(5, 95), new(100, 110), new(100, 90));
        Assert.Equal(new[] { 0, 0, 0.5f, 0.5f, 1, 1 }, cr.vertices.Select(v => v.uv0.y).ToArray());

        // A spline 2 long, 1 up, drawn by a mesh line in 0.5 segments, 2 wide, tapering to nothing, red to blue.
        var container = New<SplineContainer>();
        container.transform.position = Vector3.up;
        container.Spline.Add(new BezierKnot(new float3(0, 0, 0), default, new float3(2 / 3f, 0, 0), quaternion.identity));
        container.Spline.Add(new BezierKnot(new float3(2, 0, 0), new float3(-2 / 3f, 0, 0), default, quaternion.identity));
        var line = New<MeshLineRenderer>();
        line.meshFilter = line.gameObject.AddComponent<MeshFilter>();
        (line.width, line.edgeLoops, line.widthCurve) = (2, 1, new AnimationCurve(new Keyframe(0, 1, -1, -1), new Keyframe(1, 0, -1, -1)));
        line.gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.blue, 1) }, new GradientAlphaKey[0]);
        var sampler = line.gameObject.AddComponent<SplineLineRenderer>();
        sampler.meshLineRenderer = line;
        var logs = new List<string>();
        Action<LogType, string> log = (_, message) => logs.Add(message);
        Debug.Logged += log;
        Activate(line);                                                   // no spline yet: logged, nothing drawn
        Step();
        Debug.Logged -= log;
        Assert.Equal(new[] { "Spline not set", "Spline not set" }, logs);
        AssertNoExceptions();
        sampler.spline = container;
        var follower = New<SplineToPosition>();
        (follower.spline, follower.t, follower.offset) = (container, 0.5f, new Vector3(1, 0.5f, 0));
        Activate(container, line, follower);
        Step(2);                                                          // the line redraws a frame after its points
        Assert.Equal(5, line.points.Length);
        Near(new Vector3(1.5f, 1, 0), line.points[3]);
        var mesh = line.meshFilter.sharedMesh;
        Assert.Equal(15, mesh.vertexCount);
        Near(new Vector3(0, 2, 0), mesh.vertices[0]);
        Near(new Vector3(1, 1.5f, 0), mesh.vertices[6]);
        Near(new Vector3(2, 1, 0), mesh.vertices[14]);
        Assert.Equal(new[] { 0, 3, 1, 1, 3, 4 }, mesh.triangles.Take(6));
        Assert.Equal(new Color(0.5f, 0, 0.5f), mesh.colors[7]);
        Assert.Equal(new Vector2(1, 0.5f), mesh.uv[7]);

        // Moving a knot redraws the line; the follower sits beside the middle of the spline, turned along it.
        Near(new Vector3(1.5f, 0, 0), follower.transform.position);
        Near(Vector3.left, follower.transform.up);
        container.Spline[1] = new BezierKnot(new float3(4, 0, 0), new float3(-4 / 3f, 0, 0), default, quaternion.identity);
        Step(2);
        Assert.Equal(9, line.points.Length);
        Assert.NotSame(mesh, line.meshFilter.sharedMesh);
        Assert.Equal(27, line.meshFilter.sharedMesh.vertexCount);
        var unwired = New<SplineLineRenderer>();                          // no line renderer yet: logged, nothing read
        unwired.spline = container;
        Activate(unwired);
        Step();
        AssertNoExceptions();
    }

    [Fact]
    public void J38_CursorCanvasAndTextHelpers()
    {
        var gm = Gm();
        // The lens follows the mouse over a 200 x 100 panel, kept inside it.
        var panel = UI<RectTransform>(null, 0, 0, 200, 100);
        var lens = New<FollowCursor>();
        lens.canvas = panel;
        lens.transform.position = new Vector3(0, 0, 5);
        Activate(panel, lens);
        Input.MoveMouse(new Vector3(480, 270));
        Step();
        Near(new Vector3(-50, -25, 5), lens.transform.position);
        Input.MoveMouse(new Vector3(-100, 2000));
        Step();
        Near(new Vector3(-100 + 200 * 5 / 1920f, 50 - 100 * 5 / 1080f, 5), lens.transform.position);

        // Enabled canvases get the game camera.
        gm.cameraMovement = New<CameraMovement>();
        var cam = gm.cameraMovement.cam = New<Camera>();
        GiveMainCameraToCanvas on = New<GiveMainCameraToCanvas>(), off = New<GiveMainCameraToCanvas>();
        on.canvas = New<Canvas>();
        off.canvas = New<Canvas>();
        Activate(on);
        GiveMainCameraToCanvas.SetCameras();
        Assert.Same(cam, on.canvas.worldCamera);
        Assert.Null(off.canvas.worldCamera);

        // Signs set to their stored text or a given one; an unknown key does nothing.
        var setter = New<TextMeshTextSetter>();
        TextMeshPro a = New<TextMeshPro>(), b = New<TextMeshPro>();
        setter.textSetters.Add("sign", new TextMeshTextSetter.TextSetter { textMeshes = new() { a, b }, text = "Ouvert" });
        setter.SetText("sign");
        Assert.Equal("Ouvert", b.text);
        setter.SetText("sign", "Fermé");
        setter.SetText("door", "x");
        Assert.Equal("Fermé", a.text);

        // An animated value goes to the shared material; the pattern shader gets the mean place and tilt of its objects.
        var fade = New<MaterialFloatControler>();
        fade.meshRenderer = fade.gameObject.AddComponent<MeshRenderer>();
        var shared = fade.meshRenderer.sharedMaterial = new Material(Shader.Find("Fade"));
        shared.SetFloat("_Fade", 0);
        (fade.targetFloatProperty, fade.value) = ("_Fade", 0.7f);
        var pattern = New<ComputeStaticPatternParameters>();
        var r = pattern.gameObject.AddComponent<MeshRenderer>();
        var asset = r.sharedMaterial = new Material(Shader.Find("StandardStaticPattern"));
        asset.SetVector("_ObjectPos", Vector4.zero);
        asset.SetFloat("_ObjectRot", 0);
        pattern.renderers = new Renderer[] { r };
        pattern.transforms = new[] { new Vector3(0, 0), new Vector3(4, 2) }.Select(p =>
        {
            var t = new GameObject().transform;
            (t.position, t.rotation) = (p, Quaternion.Euler(0, 0, 30));
            return t;
        }).ToArray();
        Activate(fade, pattern);
        Step();
        Assert.Equal(0.7f, shared.GetFloat("_Fade"));
        Assert.Equal(new Vector4(2, 1, 0, 0), r.material.GetVector("_ObjectPos"));
        Assert.Equal(30, r.material.GetFloat("_ObjectRot"), 3);
        Assert.Equal(0, asset.GetFloat("_ObjectRot"));
        pattern.GetBaseRotation();                                        // set from the transforms' tilt, however often taken
        pattern.GetBaseRotation();
        Assert.Equal(30, pattern.baseZRotation, 3);
        AssertNoExceptions();
    }

    [Fact]
    public void ScrollingClampsAndCentres()
    {
        Gm();
        // Two options fit the three slots: centred from the first layout, and the wheel does nothing.
        var small = Wheel(2, out var two);
        Assert.Equal(62.5f, two[0].transform.position.y, 3);
        Assert.Equal(-62.5f, two[1].transform.position.y, 3);
        Send(two[0], new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, -10) }, ExecuteEvents.scrollHandler);
        Step(5);
        Assert.Equal(0, small.ScrollTime);
        Assert.False(small.nextArrow.GetBool("Visible"));

        // Past either end the wheel springs back to the last whole scroll (3 of 6 options) or to 0.
        var wheel = Wheel(6, out var six);
        var data = new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, -60) };
        Send(six[0], data, ExecuteEvents.scrollHandler);
        Assert.True(EngineHost.RunUntil(() => wheel.ScrollTime == 3));
        Assert.False(wheel.nextArrow.GetBool("Visible"));
        data.scrollDelta = new Vector2(0, 80);
        Send(six[0], data, ExecuteEvents.scrollHandler);
        Assert.True(EngineHost.RunUntil(() => wheel.ScrollTime == 0));
        // With the view off the poses' centre (1 to 2 of 0 to 4), the last option still reaches its last slot.
        wheel.visibleRange = new Vector2Int(1, 2);
        data.scrollDelta = new Vector2(0, -80);
        Send(six[0], data, ExecuteEvents.scrollHandler);
        Step(300);
        Assert.Equal(4, wheel.ScrollTime);

        // Choices wheeled far down stop at the last level (2 of 4 with 2 in focus); the focus goes to the top one shown.
        var choices = Choices();
        Send(choices.panels[0].Button, new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, -50) }, ExecuteEvents.scrollHandler);
        Step(120);
        Assert.Equal(2, choices.ScrollLevel);
        Assert.Equal(2, choices.Selected);
        Assert.Same(choices.panels[2].Button.gameObject, Selected);
        // Shown again with as many choices as focused positions: both on them.
        choices.gameObject.SetActive(false);
        choices.panels[2].bubble.gameObject.SetActive(false);
        choices.panels[3].bubble.gameObject.SetActive(false);
        choices.gameObject.SetActive(true);
        Step();
        Assert.Equal(new[] { -100f, -200 }, choices.panels.Take(2).Select(p => p.bubble.position.y));

        // An entry above the viewport brings the content down (no margin); one inside moves nothing.
        var view = UI<ScrollRect>(null, 0, 0, 100, 100);
        view.viewport = UI<RectTransform>(view, 0, 0, 100, 100);
        view.content = UI<RectTransform>(view.viewport, 30, 0, 100, 400);
        ButtonPlus above = UI<ButtonPlus>(view.content, 0, 100, 100, 50), inside = UI<ButtonPlus>(view.content, 0, 60, 100, 50);
        var auto = New<AutoScrollToSelected>();
        (auto.scrollRect, auto.horizontal) = (view, false);
        Activate(view, auto);
        Step();
        above.Select();
        Step(120);
        Assert.Equal(new Vector2(30, -75), view.content.anchoredPosition);
        inside.Select();
        Step(120);
        Assert.Equal(new Vector2(30, -75), view.content.anchoredPosition);
        AssertNoExceptions();
    }

    [Fact]
    public void InputTypePrecedence()
    {
        var gm = Gm();
        var map = ScriptableObject.CreateInstance<InputActionAsset>().AddActionMap("UI");
        InputAction pause = map.AddAction("Pause"), nav = map.AddAction("Navigate");
        foreach (var d in new[] { "Keyboard", "Mouse", "Gamepad" }) map.AddAction(d).deviceProbe = d;
        var types = New<InputTypeManager>();
        types.actionAsset = map.asset;
        (types.keyboardInput, types.mouseInput, types.gamepadInput, types.noMouseActions) = (2, 3, 4, new[] { 1 });
        types.SetInputKeyboard();
        gm.InputType = InputTypeEnum.gamepad;
        Activate(types);

        // Keys after the pad mean mouse and keyboard again, unless they navigate; the pad wins a shared frame.
        pause.Press(device: "Keyboard");
        Step();
        Assert.Equal(InputTypeEnum.mouseKeyboard, gm.InputType);
        nav.Press(device: "Keyboard");
        pause.Press(device: "Gamepad");
        Step();
        Assert.Equal(InputTypeEnum.gamepad, gm.InputType);
        nav.Release();
        pause.Release();
        Step();
        map.actions[3].Press();
        Step();
        Assert.Equal(InputTypeEnum.mouseKeyboard, gm.InputType);
        AssertNoExceptions();
    }

    [Fact]
    public void StateButtonStates()
    {
        Gm();
        var button = UI<StateButton>();
        var animator = button.gameObject.AddComponent<Animator>();
        (button.stateCount, button.startState, button.intStateTransition) = (3, 1, StateButton.IntStateTransition.Animation);
        var events = new List<int>();
        button.onClick.AddListener(b => events.Add(b.State));
        Activate(button);
        Step();
        Assert.Equal(1, button.State);
        Assert.Equal(1, animator.GetInteger("State"));

        // Set out of range: clamped, shown, told once; wrapped after the last; quiet from code; pulled in when fewer states.
        button.State = 7;
        button.State = 2;
        Assert.Equal(2, animator.GetInteger("State"));
        button.SetNextState();
        Assert.Equal(new[] { 2, 0 }, events);
        button.SetStateWithoutEvents(5);
        Assert.Equal(2, animator.GetInteger("State"));
        button.stateCount = 2;
        button.Select();
        Assert.Equal(1, button.State);
        Assert.Equal(2, events.Count);
        AssertNoExceptions();
    }

    [Fact]
    public void PointerHooksModalTriggersAndCustomButtons()
    {
        var gm = Gm();
        var log = new List<string>();
        UnityAction<PointerEventData> L(string n) => d => log.Add(d == null ? n + "!" : n);
        var hooks = UI<PointerEvent>();
        hooks.exitEventOnDisable = true;
        (hooks.onEnter, hooks.onExit, hooks.onClick, hooks.onDown, hooks.onUp) = (Ev(L("enter")), Ev(L("exit")), Ev(L("click")), Ev(L("down")), Ev(L("up")));
        hooks.onEnable.AddListener(() => log.Add("enable"));
        hooks.onDisable.AddListener(() => log.Add("disable"));
        Activate(hooks);
        Send(hooks, Ptr(), ExecuteEvents.pointerEnterHandler);
        Send(hooks, Ptr(), ExecuteEvents.pointerDownHandler);
        Send(hooks, Ptr(), ExecuteEvents.pointerUpHandler);
        Send(hooks, Ptr(), ExecuteEvents.pointerClickHandler);
        hooks.gameObject.SetActive(false);
        Assert.Equal(new[] { "enable", "enter", "down", "up", "click", "exit!", "disable" }, log);

        // A trigger for menus with mouse or keys: clicks pass only then; entering and leaving its modes are told.
        var trigger = UI<ModalEventTrigger>();
        (trigger.gameMode, trigger.inputType) = (GameModeMask.menu | GameModeMask.phoneMenu, InputTypeMaskEnum.mouseKeyboard | InputTypeMaskEnum.keyboard);
        var entry = new EventTrigger.Entry();
        int clicks = 0, enter = 0, quit = 0;
        entry.callback.AddListener(d => clicks++);
        trigger.triggers.Add(entry);
        trigger.enterGameModeEvent.AddListener(() => enter++);
        trigger.quitGameModeEvent.AddListener(() => quit++);
        Activate(trigger);
        Send(trigger, Ptr(), ExecuteEvents.pointerClickHandler);
        gm.Mode = GameMode.menu;
        Send(trigger, Ptr(), ExecuteEvents.pointerClickHandler);
        gm.InputType = InputTypeEnum.gamepad;
        Send(trigger, Ptr(), ExecuteEvents.pointerClickHandler);
        gm.Mode = GameMode.phoneMenu;
        gm.Mode = GameMode.exploration;
        Assert.Equal((1, 2, 1), (clicks, enter, quit));

        // The old-style button: hovered with a moving mouse, validated by a left release over it or its named button.
        var custom = UI<CustomButton>();
        (custom.axisName, custom.unselectOnExit) = ("Submit", true);
        int selections = 0, unselections = 0, validations = 0;
        custom.selectionEvent.AddListener(() => selections++);
        custom.unselectionEvent.AddListener(() => unselections++);
        custom.validationEvent.AddListener(() => validations++);
        custom.choiceEvent.AddListener(() => validations += 10);
        Activate(custom);
        Input.MoveMouse(new Vector3(321, 123));
        Send(custom, Ptr(), ExecuteEvents.pointerEnterHandler);
        Send(custom, Ptr(), ExecuteEvents.pointerExitHandler);
        Send(custom, Ptr(), ExecuteEvents.pointerEnterHandler);
        Input.ReleaseMouseButton(0);
        Step();
        Assert.Equal((1, 1, 0), (selections, unselections, validations));
        Input.MoveMouse(new Vector3(330, 123));
        Send(custom, Ptr(), ExecuteEvents.pointerEnterHandler);
        Input.ReleaseMouseButton(0);
        Step();
        Send(custom, Ptr(), ExecuteEvents.pointerExitHandler);
        Input.ReleaseButton("Submit");
        Step();
        Assert.Equal((2, 2, 22), (selections, unselections, validations));
        AssertNoExceptions();
    }

    [Fact]
    public void MenusAndSelectionHelpers()
    {
        Gm();
        var root = UI<RectTransform>();
        ButtonPlus hidden = UI<ButtonPlus>(root), locked = UI<ButtonPlus>(root), free = UI<ButtonPlus>(root), late = UI<ButtonPlus>(root);
        hidden.gameObject.SetActive(false);
        late.gameObject.SetActive(false);
        locked.interactable = false;
        Activate(root);
        Assert.Same(free, new[] { hidden, locked, free }.SelectFirstActive());
        Assert.Null(new[] { hidden, locked }.SelectFirstActive());
        Assert.Same(free.gameObject, Selected);

        // Selected once it shows, within its delay only.
        hidden.SelectWhenActive();
        late.SelectWhenActive(0.5f);
        Step(10);
        hidden.gameObject.SetActive(true);
        Step();
        Assert.Same(hidden.gameObject, Selected);
        Step(30);
        late.gameObject.SetActive(true);
        Step();
        Assert.Same(hidden.gameObject, Selected);

        // A menu opened and closed by input actions (performed only), then from code with a callback.
        var map = ScriptableObject.CreateInstance<InputActionAsset>().AddActionMap("UI");
        InputAction open = map.AddAction("Menu"), back = map.AddAction("Back");
        var menu = New<BaseMenu>();
        menu.animator = menu.gameObject.AddComponent<Animator>();
        var receiver = New<InputReceiver>();
        (receiver.actionAsset, receiver.actionMap) = (map.asset, "UI");
        receiver.inputs.Add(new InputReceiver.Input { action = "Menu", events = new() { new() { actionEvent = Ev<InputAction.CallbackContext>(menu.Open) } } });
        receiver.inputs.Add(new InputReceiver.Input { action = "Back", events = new() { new() { actionEvent = Ev<InputAction.CallbackContext>(menu.Close) } } });
        Activate(menu, receiver);
        open.Press();
        Step();
        Assert.True(menu.animator.GetBool("Open"));
        open.Release();
        back.Press();
        Step();
        Assert.False(menu.animator.GetBool("Open"));
        int closed = 0;
        menu.Open(() => closed++);
        menu.Open(true);
        Assert.True(menu.animator.GetBool("Open"));
        menu.Open(false);
        Assert.Equal(0, closed);
        menu.Open(() => closed++);
        menu.Close();
        Assert.Equal(1, closed);
        AssertNoExceptions();
    }

    [Fact]
    public void LayoutAlignmentsAndStretch()
    {
        // Justified columns share the width; right-aligned ones end at the right edge.
        var justified = Columns(ColumnLayoutGroup.Alignment.Justify, out var j);
        var right = Columns(ColumnLayoutGroup.Alignment.Right, out var r);
        // Lines centred, spread, or spread but the last.
        var centred = Lines(LineLayoutGroup.Alignment.center, out var lc);
        var spread = Lines(LineLayoutGroup.Alignment.justify, out var ls);
        var spreadLeft = Lines(LineLayoutGroup.Alignment.justifyLeft, out var lj);
        // A curve bulging the other way; rows stretched to fill the height (padding 10 and 10, spacing 20).
        var curved = Curved(CurvedVerticalLayoutGroup.ConvexSide.right, out var cv);
        var grid = Grid(GridLayoutGroup.Constraint.FixedRowCount, new RectOffset(0, 0, 10, 10), new Vector2(0, 20), out var g);
        Activate(justified, right, centred, spread, spreadLeft, curved, grid);
        Step(2);
        At(j[2], 175, -25);
        Assert.Equal(110, j[2].rect.width, 3);
        At(r[0], 80, -25);
        At(lc[0], 55, -15); At(lc[2], 70, -50);
        At(ls[1], 160, -10); At(ls[3], 175, -50);
        At(lj[1], 160, -10); At(lj[3], 115, -50);
        At(cv[1], 225, -150); At(cv[0], 25 + 1000 / 9f, -50);
        Assert.Equal(130, grid.cellSize.y, 3);
        At(g[1], 75, -75); At(g[2], 25, -225);
        AssertNoExceptions();
    }

    [Fact]
    public void LineMeshSectionsAndEnds()
    {
        // Lines straight up through 2 to 4 points 100 apart, 50 wide.
        UILineRenderer Line(int n, Action<UILineRenderer> set)
        {
            var l = UI<UILineRenderer>();
            l.Points = Enumerable.Range(0, n).Select(i => new Vector2(0, 100 * i)).ToList();
            set(l);
            Activate(l);
            return l;
        }
        float[] Ys(UILineRenderer l, bool uv = false) => l.GetComponent<CanvasRenderer>().vertices.Where((v, i) => i % 2 == 0)
            .Select(v => MathF.Round(uv ? v.uv0.y : v.position.y, 3)).ToArray();
        var extended = Line(2, l => l.LineEnd = UILineRenderer.LineEndType.ExtendByWidth);
        var capped = Line(3, l => l.UVMode = UILineRenderer.UVModeEnum.Caped);
        var shortCapped = Line(2, l => (l.UVMode, l.Points) = (UILineRenderer.UVModeEnum.Caped, new() { Vector2.zero, new(0, 40) }));
        var fraction = Line(3, l => (l.SectionMode, l.FractionSection) = (UILineRenderer.SectionModeEnum.Fraction, new(0.25f, 0.75f)));
        var indexes = Line(4, l => (l.SectionMode, l.IndexSection) = (UILineRenderer.SectionModeEnum.Indexes, new(0.5f, 2.25f)));
        var empty = Line(2, l => l.FractionSection = new(0.8f, 0.3f));
        Step();
        Assert.Equal(new[] { -25f, 0, 100, 125 }, Ys(extended));
        Assert.Equal(18, extended.GetComponent<CanvasRenderer>().indices.Length);
        Assert.Equal(new[] { 0f, 25, 100, 175, 200 }, Ys(capped));
        Assert.Equal(new[] { 0f, 0.5f, 0.5f, 0.5f, 1 }, Ys(capped, true));
        Assert.Equal(new[] { 0f, 0.5f, 1 }, Ys(shortCapped, true));
        Assert.Equal(new[] { 50f, 100, 150 }, Ys(fraction));
        Assert.Equal(new[] { 0f, 0.5f, 1 }, Ys(fraction, true));
        Assert.Equal(new[] { 50f, 100, 200, 225 }, Ys(indexes));
        Assert.Empty(Ys(empty));
        extended.Points = new List<Vector2> { Vector2.zero };
        Assert.Equal(2, extended.Points.Count);

        // A mesh line needs two points; it is rebuilt only when a value changes.
        var line = New<MeshLineRenderer>();
        line.meshFilter = line.gameObject.AddComponent<MeshFilter>();
        line.points = new[] { Vector3.zero };
        Activate(line);
        Step();
        Assert.Null(line.meshFilter.sharedMesh);
        line.points = new[] { Vector3.zero, Vector3.right };
        Step();
        var mesh = line.meshFilter.sharedMesh;
        Assert.Equal(4, mesh.vertexCount);
        Step();
        Assert.Same(mesh, line.meshFilter.sharedMesh);
        line.width = 3;
        Step();
        Assert.NotSame(mesh, line.meshFilter.sharedMesh);
        Assert.False(mesh);                                               // the mesh it replaces is destroyed
        line.points[1] = new Vector3(4, 0, 0);                            // a point moved in place
        Step();
        Near(new Vector3(4, 1.5f, 0), line.meshFilter.sharedMesh.vertices[2]);
        line.uvType = MeshLineRenderer.UvType.stretch;                    // u runs 0 to 1 along the whole line
        Step();
        Assert.Equal(1, line.meshFilter.sharedMesh.uv[3].x, 5);
        AssertNoExceptions();
    }
}
