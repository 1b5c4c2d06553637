using System;
using System.Collections.Generic;
using System.Linq;
using MeshGenetation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Xunit;

public class SceneryAndToolsTests : GameTest
{
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
        => Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

    static void Near(Vector3[] expected, IEnumerable<Vector3> actual)
    {
        // Zip stops at the shorter sequence, so the lengths are compared first.
        Assert.Equal(expected.Length, actual.Count());
        foreach (var (e, a) in expected.Zip(actual)) Near(e, a);
    }

    static Camera MainCamera(Vector3 position)
    {
        var cam = New<Camera>();
        // Camera.main finds the camera by this tag.
        cam.tag = "MainCamera";
        cam.transform.position = position;
        Activate(cam);
        return cam;
    }

    static T At<T>(Vector3 position, Component parent = null) where T : Component
    {
        var c = New<T>(null, parent);
        c.transform.position = position;
        return c;
    }

    static Transform Node(Vector3 position, Transform parent = null)
    {
        var t = new GameObject().transform;
        // Parenting comes before the position so the given point is the world position whatever
        // the parent's transform.
        t.SetParent(parent, false);
        t.position = position;
        return t;
    }

    [Fact]
    public void J39_SceneryMotion()
    {
        var cam = MainCamera(new Vector3(0, 0, -10));
        var layer = At<Parallax>(new Vector3(1, 2, 5));
        layer.parralaxLevel = 0.5f;
        var near = At<SpriteRenderer>(new Vector3(0, 0, 0.35f));
        var far = At<SpriteRenderer>(new Vector3(0, 0, 2));
        Activate(near, far);
        var sorting = New<SortingManager>();
        sorting.mode = SortingManager.Mode.axis;
        var spin = New<Rotate>();
        spin.speed = 90;
        var pulse = New<PulseScale>();
        Activate(layer, sorting, spin, pulse);
        Step();
        cam.transform.position = new Vector3(4, 2, -10);
        Step(59);
        // Camera moved by (4, 2) at level 0.5, so the layer moves by −(2, 1): (1, 2) becomes (−1,
        // 1), and z is untouched.
        Near(new Vector3(-1, 1, 5), layer.transform.position);
        // Order is add − 10 × coordinate, truncated toward zero. With add 0 on z: 0.35 gives −3.5,
        // which becomes −3, and 2 gives −20.
        Assert.Equal((-3, -20), (near.sortingOrder, far.sortingOrder));
        Assert.Equal(90f, spin.transform.localEulerAngles.z, 2);
        Assert.Equal(1 + (Mathf.Sin(Time.fixedTime * 5) - 0.5f) * 0.025f, pulse.transform.localScale.x, 5);

        // A spring bone whose parent turns a quarter turn lags, then settles along the parent's up.
        var arm = Node(Vector3.zero);
        var bone = New<SpringBone>(null, arm);
        Activate(bone);
        Step();
        arm.rotation = Quaternion.Euler(0, 0, 90);
        Step();
        // One step after the turn the bone still points nearer its old up than the new one, 90°
        // away.
        Assert.True(Vector3.Angle(Vector3.up, bone.transform.up) < 45);
        Step(120);
        // A quarter turn about z takes the parent's up to −x.
        Near(Vector3.left, bone.transform.up, 0.01f);

        // Feet: the right foot stands over a 0.3 step; the root follows the left foot (ABTransition 0) and the
        // right leg bends so its foot lands on the step.
        var floor = At<BoxCollider>(new Vector3(0, -0.5f, 0));
        floor.size = new Vector3(4, 1, 4);
        var stair = At<BoxCollider>(new Vector3(0.3f, 0.15f, 0));
        stair.size = new Vector3(0.2f, 0.3f, 1);
        Activate(floor, stair);
        var ik = New<CharacterIK>();
        ik.animator = New<Animator>(null, ik);
        // Layer mask 1 is the Default layer, where the test colliders are.
        ik.whatIsGround = 1;
        ik.root = Node(Vector3.zero, ik.transform);
        ik.footA = Leg(ik.root, -0.3f);
        ik.footB = Leg(ik.root, 0.3f);
        Activate(ik);
        Step(60);
        Assert.Equal(0, ik.root.position.y, 3);
        Near(new Vector3(-0.3f, 0, 0), ik.footA.foot.position);
        // The stair's top is at 0.15 + 0.15 = 0.3, across x 0.2 to 0.4, so only the right foot
        // lands on it.
        Near(new Vector3(0.3f, 0.3f, 0), ik.footB.foot.position, 0.01f);
        // Thigh to foot shrinks from 1 to 0.7, so the knee must leave the straight line.
        Assert.True(ik.footB.leg.position.x > 0.5f, "the knee bends");
        AssertNoExceptions();
    }

    /// <summary>
    /// A miss returns NaN, which no expected height equals.
    /// </summary>
    static float HitY(float x, float z)
        => Physics.Raycast(new Vector3(x, 10, z), Vector3.down, out var hit) ? hit.point.y : float.NaN;

    [Fact]
    public void J40_ColliderMeshes()
    {
        // Stairs: 3 steps rising 2 over 2 in z, each step 4 vertices, a riser per step and a tread between steps.
        var stairs = New<StairsCollider>();
        stairs.steps = 3;
        var mesh = StairsCollider.CreateStairsMesh(stairs.A, stairs.B, stairs.C, stairs.D, stairs.steps);
        // Four vertices per step.
        Assert.Equal(12, mesh.vertexCount);
        // 30 indices are 10 triangles: three risers and two treads, two triangles each.
        Assert.Equal(30, mesh.triangles.Length);
        Near(new Vector3(-1, 2 / 3f, 1), mesh.vertices[4]);
        Near(stairs.D, mesh.vertices[11]);
        // A single step is one riser straight up from A and B to the full height of 2 at z 0.
        Near(new[] { stairs.A, stairs.B, new Vector3(-1, 2, 0), new Vector3(1, 2, 0) }, StairsCollider.CreateStairsMesh(stairs.A, stairs.B, stairs.C, stairs.D, 1).vertices);
        stairs.GetComponent<MeshCollider>().sharedMesh = mesh;
        Activate(stairs);
        // Treads rise 2/3 per step: at z 0.5 the first tread is hit, at z 1.5 the second, at 4/3.
        Assert.Equal(2 / 3f, HitY(0, 0.5f), 4);
        Assert.Equal(4 / 3f, HitY(0, 1.5f), 4);
        Assert.True(Physics.Raycast(new Vector3(0, 0.3f, -1), Vector3.forward, out var riser) && riser.point.z == 0);

        // Prism: apex, a diamond ring at pointHeight, a ring pointHeight below the top, apex; a convex collider.
        var prism = At<PrismCollider>(new Vector3(10, 0, 0));
        Activate(prism);
        prism.Dimensions = new Vector3(2, 4, 1);
        prism.PointHeight = 1;
        var collider = prism.GetComponent<MeshCollider>();
        Assert.True(collider.convex);
        Assert.Same(prism.mesh, collider.sharedMesh);
        // Half widths are ±1 in x and ±0.5 in z. The rings sit at PointHeight 1 and at 4 − 1 = 3.
        Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(-1, 1, 0), new Vector3(0, 1, 0.5f), new Vector3(1, 1, 0), new Vector3(0, 1, -0.5f),
            new Vector3(-1, 3, 0), new Vector3(0, 3, 0.5f), new Vector3(1, 3, 0), new Vector3(0, 3, -0.5f), new Vector3(0, 4, 0) }, prism.mesh.vertices);
        // 16 triangles: 4 in each apex fan and 8 around the straight middle.
        Assert.Equal(48, prism.mesh.triangles.Length);
        Near(Vector3.up, prism.mesh.normals[9]);
        Near(Vector3.down, prism.mesh.normals[0]);
        // The top apex is at height 4, straight above the prism's origin at x 10.
        Assert.Equal(4, HitY(10, 0), 4);

        // Extruded rectangle 2 x 1, height 1: bottom ring then top ring, side quads and fan caps.
        var box = At<ExtrudedBeveledSquareCollider>(new Vector3(0, 0, 20));
        box.size = new Vector2(2, 1);
        Activate(box);
        Assert.Equal(new[] { new Vector3(-1, 0, 0.5f), new Vector3(1, 0, 0.5f), new Vector3(1, 0, -0.5f), new Vector3(-1, 0, -0.5f),
            new Vector3(-1, 1, 0.5f), new Vector3(1, 1, 0.5f), new Vector3(1, 1, -0.5f), new Vector3(-1, 1, -0.5f) }, box.mesh.vertices);
        Assert.Equal(42, box.mesh.triangles.Length);
        // OnValidate rebuilds the mesh and must hand the collider that same mesh instance.
        box.SendMessage("OnValidate");
        Assert.Same(box.mesh, box.meshCollider.sharedMesh);
        Assert.Equal(1, HitY(0.5f, 20), 4);

        // Copy and Append: the appended triangle indexes the appended vertices; colours and uvs padded per vertex.
        var copy = mesh.Copy();
        Assert.Equal(mesh.vertices, copy.vertices);
        Assert.Equal(mesh.triangles, copy.triangles);
        var quad = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right, Vector3.one }, triangles = new[] { 0, 1, 2, 2, 1, 3 } };
        quad.colors = Enumerable.Repeat(Color.red, 4).ToArray();
        var tri = new Mesh { vertices = new[] { Vector3.zero, Vector3.forward, Vector3.back }, triangles = new[] { 0, 1, 2 } };
        tri.uv = new[] { Vector2.one, Vector2.one, Vector2.one };
        quad.Append(tri);
        Assert.Equal(7, quad.vertexCount);
        // Appended indices are shifted by the 4 existing vertices.
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 3, 4, 5, 6 }, quad.triangles);
        // Colours the appended mesh lacks are filled with default (clear) for its vertices.
        Assert.Equal(new[] { Color.red, Color.red, Color.red, Color.red, default, default, default }, quad.colors);
        // Missing uvs on the base are filled with default before the appended ones.
        Assert.Equal(new[] { default, default, default, default, Vector2.one, Vector2.one, Vector2.one }, quad.uv);
        AssertNoExceptions();
    }

    static FlatShape Shape(params float[] xy)
        => new FlatShape { points = Enumerable.Range(0, xy.Length / 2).Select(i => new Vector2(xy[2 * i], xy[2 * i + 1])).ToList() };

    [Fact]
    public void J41_FlatShapes()
    {
        var flat = New<FlatMesh>();
        flat.shapes = new List<FlatShape> { Shape(1, 2, -3, 0.5f), Shape(0, 0, 2, 2) };
        flat.MultiplyPoints(2);
        Assert.Equal(new[] { new Vector2(2, 4), new Vector2(-6, 1) }, flat.shapes[0].points);
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(4, 4) }, flat.shapes[1].points);

        // A clockwise unit square: each corner goes out along its bisector, x scaled by left/right (0.5), y by up (2)
        // or down (0.5), times the extrusion.
        var halo = New<FlatMeshWithHalo>();
        halo.shape = Shape(0, 0, 0, 1, 1, 1, 1, 0);
        halo.extrusion = 2;
        var outer = halo.OuterShape();
        float d = Mathf.Sqrt(0.5f);
        // d = √0.5 is a unit bisector component. Side corners move d × 0.5 × 2 = d in x; bottom
        // corners d × 0.5 × 2 = d; top corners d × 2 × 2 = 4d.
        var expected = new[] { new Vector2(-d, -d), new Vector2(-d, 1 + 4 * d), new Vector2(1 + d, 1 + 4 * d), new Vector2(1 + d, -d) };
        for (int i = 0; i < 4; i++) Near(expected[i], outer.points[i]);
        // OuterShape leaves the source points as they were.
        Assert.Equal(new[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right }, halo.shape.points);
        AssertNoExceptions();
    }

    static DebugEvent Event(string label, DebugEvent.Type type) => new DebugEvent
    {
        label = label, type = type, normalEvent = new(), floatEvent = new() { debugEvent = new() }, intEvent = new() { debugEvent = new() },
        boolEvent = new() { debugEvent = new() }, stringEvent = new() { value = "", debugEvent = new() },
    };

    static VisualTreeAsset Uxml(Action<VisualElement> build)
    {
        var asset = ScriptableObject.CreateInstance<VisualTreeAsset>();
        asset.Build = build;
        return asset;
    }

    /// A debug manager whose window and row assets are as the scene holds them, opened by the Debug/Toggle action.
    static (DebugManager, InputAction) DebugWindow(params DebugEvent[] events)
    {
        var gm = New<GameManager>();
        gm.eventSystem = New<EventSystem>(null, gm);
        Activate(gm, gm.eventSystem);
        var manager = New<DebugManager>();
        manager.debugWindow = New<UIDocument>(null, manager);
        // Rows are looked up in the element named "Content".
        manager.debugWindow.visualTreeAsset = Uxml(root => root.Add(new VisualElement { name = "Content" }));
        manager.debugEventButtonAsset = Uxml(root =>
        {
            root.Add(new TextField { name = "Field" });
            root.Add(new Toggle { name = "Toggle" });
            root.Add(new Button { name = "Button" });
        });
        manager.debugEvents = events.ToList();
        var actions = ScriptableObject.CreateInstance<InputActionAsset>();
        var toggle = actions.AddActionMap("Debug").AddAction("Toggle");
        var receiver = New<InputReceiver>();
        receiver.actionAsset = actions;
        receiver.actionMap = "Debug";
        var pressed = new InputReceiver.ModalActionEvent { actionEvent = new() };
        pressed.actionEvent.AddListener(manager.SwitchDebugWindowOnOff);
        receiver.inputs.Add(new InputReceiver.Input { action = "Toggle", events = new() { pressed } });
        Activate(manager, receiver);
        return (manager, toggle);
    }

    static void Tap(InputAction action)
    {
        action.Press();
        Step();
        action.Release();
        Step();
    }

    static List<string> Logs(Action run)
    {
        var log = new List<string>();
        Action<LogType, string> add = (_, m) => log.Add(m);
        Debug.Logged += add;
        run();
        Debug.Logged -= add;
        return log;
    }

    static List<DebugEventButton> Rows(DebugManager manager)
        => manager.debugWindow.rootVisualElement.Q("Content").Children().Cast<DebugEventButton>().ToList();

    [Fact]
    public void J42_DebugWindow()
    {
        var logger = New<DebugLog>();
        var reset = Event("Reset", DebugEvent.Type.Normal);
        reset.normalEvent.AddListener(() => logger.Log("reset"));
        var speed = Event("Speed", DebugEvent.Type.Float);
        speed.floatEvent.value = 1.5f;
        float? speedSeen = null;
        speed.floatEvent.debugEvent.AddListener(v => speedSeen = v);
        var god = Event("God", DebugEvent.Type.Bool);
        bool? godSeen = null;
        god.boolEvent.debugEvent.AddListener(v => godSeen = v);
        var say = Event("Say", DebugEvent.Type.String);
        var (manager, toggle) = DebugWindow(reset, speed, god, say);
        say.stringEvent.debugEvent.AddListener(GameManager.Instance.DebugLog);
        Assert.False(manager.debugWindow.gameObject.activeSelf);

        Tap(toggle);
        Assert.True(manager.debugWindow.gameObject.activeSelf);
        var rows = Rows(manager);
        Assert.Equal(new[] { "Reset", "Speed", "God", "Say" }, rows.Select(r => r.button.text));
        Assert.True(rows[0].field.ClassListContains("hidden"));
        // The float is shown with a comma decimal separator, which is why "2,5" is written back
        // below.
        Assert.Equal("1,5", rows[1].field.value);
        rows[1].field.value = "2,5";
        rows[2].toggle.value = true;
        rows[3].field.value = "hello";
        var log = Logs(() => rows.ForEach(row => row.button.Click()));
        Assert.Equal(2.5f, speedSeen);
        Assert.True(godSeen);
        // Only the Normal and String rows log; the float and bool rows reach their own listeners.
        Assert.Equal(new[] { "reset", "hello" }, log);

        Tap(toggle);
        Assert.False(manager.debugWindow.gameObject.activeSelf);
        Tap(toggle);
        // Reopening does not add a second set of rows.
        Assert.Equal(4, Rows(manager).Count);
        AssertNoExceptions();
    }

    /// The bounce curve worked out with Math: |sin(p) / 2^((w-1.57)/3.14)| * 5, w = (x/5)^(x/5), p = w % 6.28 - 3.14.
    static float Bounce(double x)
    {
        // w = (x/5)^(x/5), and the sine's phase wraps every 6.28.
        double w = Math.Pow(x / 5, x / 5);
        return (float)Math.Abs(Math.Sin(w % 6.28 - 3.14) / Math.Pow(2, (w - 1.57) / 3.14) * 5);
    }

    [Fact]
    public void J43_SolverDemos()
    {
        var cam = MainCamera(Vector3.zero);
        var ui = New<GRES_DemoUI>();
        var demo1 = New<GRES_Demo_01>();
        demo1.expressionField = New<UnityEngine.UI.InputField>();
        demo1.a = New<UnityEngine.UI.InputField>();
        demo1.result = New<UnityEngine.UI.Text>();
        // The demo reads its colour from a Renderer on the same object.
        var demo2 = New<MeshRenderer>().gameObject.AddComponent<GRES_Demo_02>();
        var demo3 = New<GRES_Demo_03>();
        var prefabs = new GameObject();
        // The template sits under an inactive parent so its own self-destruct never runs.
        prefabs.SetActive(false);
        demo3.particles = new GameObject("particle");
        demo3.particles.transform.SetParent(prefabs.transform);
        demo3.particles.AddComponent<GRES_Demo_SelfDestruct>();
        var demo4 = New<GRES_Demo_04>();
        demo4.unlitMat = new Material(Shader.Find("Unlit/Color"));
        ui.lessons = new[] { demo1.gameObject, demo2.gameObject, demo3.gameObject, demo4.gameObject };
        Activate(ui);
        Step();

        var log = Logs(() => ui.ActivateDemo(0));
        Assert.Equal(new[] { true, false, false, false }, ui.lessons.Select(l => l.activeSelf));
        // Twenty samples of (x − 1)² with x from −3 to 3 in steps of 6/19.
        var series = Enumerable.Range(0, 20).Select(c => (float)Math.Pow((double)(6f * c / 19f - 3f) - 1, 2));
        Assert.Equal(new[] { "-24,317871", "($x - 1)^2 but without setting the variables: 1", "($x - 1)^2 where x is 5.67: 21,8089",
            "($x - 1)^2 for -3 <= x <= 3:\n" + string.Join("\n", series), "Last x value: 3", "Dividing integer 10i by 3i\n3" }, log);
        demo1.expressionField.text = "((1/8) + $x) * 10";
        demo1.a.text = "2";
        demo1.EvaluateDemoExpression();
        // ((1/8) + 2) × 10 = 21.25, written with a comma separator.
        Assert.Equal("21,25", demo1.result.text);

        ui.ActivateDemo(1);
        Near(new Vector3(3, 3, -28), cam.transform.position);
        Step(30);
        var ball = demo2.transform.position;
        // Each fixed step of 0.02 s moves the ball 0.1 in x.
        Assert.Equal(0.1f * (Time.fixedTime / 0.02f), ball.x, 3);
        Assert.Equal(Bounce(ball.x), ball.y, 3);
        // Colour goes from black at y 0 to the green at the bounce peak of 5.
        Assert.Equal(Color.Lerp(Color.black, new Color(0.79f, 1, 0.55f), ball.y / 5), demo2.GetComponent<Renderer>().material.GetColor("_Color"));

        // Logo particles: each lies on one of the four curves near the sweep, and goes 1.5 s after it starts.
        ui.ActivateDemo(2);
        Assert.False(demo2.gameObject.activeSelf);
        Step(2);
        var first = demo3.transform.Cast<Transform>().ToList();
        Assert.NotEmpty(first);
        Step(30);
        var particles = demo3.transform.Cast<Transform>().ToList();
        Assert.True(particles.Count > 40);
        foreach (var p in particles)
        {
            var at = p.localPosition;
            Assert.Equal(0.1f, p.localScale.x);
            // z must equal one of the logo curves evaluated at the particle's x.
            Assert.Contains(demo3.batPersonLogoExpressions, e => { e.SetVariable(at.x); return Math.Abs(e.Evaluate() - at.z) < 1e-4; });
        }
        // A destroyed Unity object converts to false, which is what these checks read.
        Assert.All(first, p => Assert.True(p));
        Step(65);
        // 30 steps after the first check they still exist; 95 steps after it they are gone,
        // matching the 1.5 s life at 0.02 s a step.
        Assert.All(first, p => Assert.False(p));

        ui.ActivateDemo(3);
        Step();
        var heart = demo4.GetComponent<LineRenderer>();
        Assert.Equal((100, true, 0.1f), (heart.positionCount, heart.loop, heart.startWidth));
        Near(new Vector3(-1, 0.75f, 0), heart.GetPosition(0));
        // Both ends sit at x = −1, where the root term is 0 and y is 0.75·1, so the loop closes.
        Near(new Vector3(-1, 0.75f, 0), heart.GetPosition(99));
        // Index 10 of the upper half is x = 2·10/49 − 1. The curve is y = 0.75·|x|^(2/3) ± √(1 −
        // x²); index 89 mirrors it on the lower half.
        float x = 20 / 49f - 1, cusp = 0.75f * Mathf.Pow(x * x, 1 / 3f), side = Mathf.Sqrt(1 - x * x);
        Near(new Vector3(x, cusp + side), heart.GetPosition(10));
        Near(new Vector3(x, cusp - side), heart.GetPosition(89));
        Assert.Equal(new Color(1, 0.2f, 0.35f), heart.material.GetColor("_Color"));
        AssertNoExceptions();
    }

    [Fact]
    public void ParallaxAxesAndSortingModes()
    {
        var cam = MainCamera(new Vector3(0, 0, -10));
        var across = At<Parallax>(new Vector3(1, 1, 0));
        across.parralaxLevel = 1;
        across.movementDirection = Parallax.MovementDirection.Horizontal;
        var upDown = At<Parallax>(new Vector3(1, 1, 0));
        upDown.parralaxLevel = -2;
        upDown.camNeutralPosition = new Vector2(1, 1);
        upDown.movementDirection = Parallax.MovementDirection.Vertical;
        var sprite = At<SpriteRenderer>(new Vector3(-0.35f, 0.49f, 0));
        Activate(sprite);
        var byX = New<SortingManager>();
        byX.mode = SortingManager.Mode.axis;
        byX.axis = SortingManager.Axis.x;
        byX.add = 1;
        Activate(across, upDown, byX);
        var late = At<SpriteRenderer>(Vector3.one);
        Activate(late);
        cam.transform.position = new Vector3(3, 3, -10);
        Step();
        Near(new Vector3(-2, 1, 0), across.transform.position);
        // Parallax offset is −parralaxLevel × (camera − camNeutralPosition) on the chosen axis.
        // Level 1 with camera x 0→3 gives 1 − 3 = −2; level −2 with camera y 3 against neutral 1
        // gives 1 + 4 = 5.
        Near(new Vector3(1, 5, 0), upDown.transform.position);
        // 1 + 3.5 truncates to 4; the sprite made after Awake is never sorted.
        Assert.Equal((4, 0), (sprite.sortingOrder, late.sortingOrder));
        byX.axis = SortingManager.Axis.y;
        Step();
        // On y: 1 − 4.9 = −3.9, which truncates to −3.
        Assert.Equal(-3, sprite.sortingOrder);
        byX.mode = SortingManager.Mode.fixedValue;
        byX.value = 7;
        Step();
        Assert.Equal(7, sprite.sortingOrder);
        byX.mode = SortingManager.Mode.none;
        byX.value = 9;
        Step();
        // With mode none the last order, 7, is kept rather than taking value 9.
        Assert.Equal(7, sprite.sortingOrder);
    }

    [Fact]
    public void FootIKReachAndRootBlend()
    {
        // Out of reach, the leg goes straight from the thigh toward the target, to its full length.
        var leg = Leg(Node(Vector3.zero), 0);
        leg.SetIK(new Vector3(1, -1, 0));
        var toward = new Vector3(1, -2, 0).normalized;
        // Target is √5 ≈ 2.24 from the thigh against a reach of 1, so knee and foot lie along (1,
        // −2)/√5 at 0.5 and 1.
        Near(new Vector3(0, 1, 0) + toward * 0.5f, leg.leg.position);
        Near(new Vector3(0, 1, 0) + toward, leg.foot.position);
        // A character turned a quarter turn bends its knee to the same side of itself.
        var turned = Node(Vector3.zero);
        turned.rotation = Quaternion.Euler(0, 90, 0);
        var bent = Leg(turned, 0);
        bent.SetIK(new Vector3(0, 0.2f, 0));
        // Half the thigh-to-target distance is 0.4 and each bone is 0.5, so the knee sits √(0.25 −
        // 0.16) = 0.3 off the line. That offset is toward the character's local +x, which this
        // turn maps to world −z.
        Near(new Vector3(0, 0.6f, -0.3f), bent.leg.position);

        // With ABTransition 1 the root follows the raised right foot, and the left foot, above its ground, is left alone.
        var stair = At<BoxCollider>(new Vector3(0.3f, 0.15f, 0));
        stair.size = new Vector3(0.2f, 0.3f, 1);
        var floor = At<BoxCollider>(new Vector3(0, -0.5f, 0));
        floor.size = new Vector3(4, 1, 4);
        var ik = New<CharacterIK>();
        ik.animator = New<Animator>(null, ik);
        ik.animator.SetFloat("ABTransition", 1);
        ik.whatIsGround = 1;
        ik.root = Node(Vector3.zero, ik.transform);
        ik.footA = Leg(ik.root, -0.3f);
        ik.footB = Leg(ik.root, 0.3f);
        Activate(stair, floor, ik);
        Step(60);
        // The root follows the right foot up onto the 0.3 step.
        Assert.Equal(0.3f, ik.root.position.y, 3);
        Near(new Vector3(-0.3f, 0.3f, 0), ik.footA.foot.position);
        // The left foot keeps its rest pose under the raised root: knee at 0.3 + 0.5.
        Near(new Vector3(-0.3f, 0.8f, 0), ik.footA.leg.position);
        AssertNoExceptions();
    }

    [Fact]
    public void ColliderParametersClampBevelAndEdges()
    {
        var prism = New<PrismCollider>();
        Activate(prism);
        prism.Dimensions = new Vector3(-1, 4, 2);
        prism.PointHeight = 3;
        // Negative width clamps to 0, and PointHeight clamps to half the height of 4.
        Assert.Equal(new Vector3(0, 4, 2), prism.Dimensions);
        Assert.Equal(2, prism.PointHeight);
        // Vertex 4 is on the lower ring at PointHeight 2, half of depth 2 back.
        Assert.Equal(new Vector3(0, 2, -1), prism.mesh.vertices[4]);

        // A bevel cuts each corner into two points, at most half an edge from the corner; 8 points a ring.
        var box = New<ExtrudedBeveledSquareCollider>();
        box.size = new Vector2(2, 1);
        box.bevel = 0.8f;
        Activate(box);
        var v = box.mesh.vertices;
        Assert.Equal(16, v.Length);
        // Bevel is capped at half of each edge. On the 1-long edge that cap of 0.5 puts both
        // points at z 0. On the 2-long edge the full 0.8 applies, so −1 + 0.8 = −0.2.
        Near(new[] { new Vector3(-1, 0, 0), new Vector3(-0.2f, 0, 0.5f), new Vector3(0.2f, 0, 0.5f), new Vector3(1, 0, 0) }, v.Take(4));
        Assert.Equal(new Vector3(-1, 1, 0), v[8]);
        // Per ring of n points: 2n side triangles plus n − 1 per cap. Here n = 8 gives 30
        // triangles; n = 4 gives 14, the 42 indices above.
        Assert.Equal(3 * (2 * 8 + 2 * 7), box.mesh.triangles.Length);

        // Slanted 45 degrees: the footprint tilts about x; the origin turns with it only when the centre is slanted.
        box.bevel = 0;
        box.orientation = ExtrudedBeveledSquareCollider.Orientation.slented45;
        box.origin = new Vector3(0, 0, 2);
        box.SendMessage("OnValidate");
        float h = Mathf.Sqrt(0.125f), o = Mathf.Sqrt(2);
        // A corner at z 0.5 tilted 45° about x lands at y = z = 0.5·sin45 = √0.125. The origin (0,
        // 0, 2) tilts to (0, √2, √2).
        Near(new Vector3(-1, h + o, h + o), box.meshCollider.sharedMesh.vertices[0]);
        box.centerOrientation = ExtrudedBeveledSquareCollider.Orientation.staight;
        box.SendMessage("OnValidate");
        // With a straight centre the origin is added untilted, so z is √0.125 + 2.
        Near(new Vector3(-1, h, h + 2), box.mesh.vertices[0]);

        // Ground edges have walls unless listed in either direction; a listed edge is removed whichever way it is given.
        var ground = New<GroundCollider>();
        ground.SetEdgeWall(new Vector2Int(0, 1), false);
        ground.SetEdgeWall(new Vector2Int(1, 0), false);
        // The reversed edge (1, 0) is the same edge as (0, 1), so it is stored once.
        Assert.Equal(new[] { new Vector2Int(0, 1) }, ground.edgesWithoutWall);
        Assert.False(ground.EdgeHasWall(new Vector2Int(1, 0)));
        Assert.True(ground.EdgeHasWall(new Vector2Int(1, 3)));
        // Re-enabling (1, 0) removes the entry stored as (0, 1).
        ground.SetEdgeWall(new Vector2Int(1, 0), true);
        Assert.Empty(ground.edgesWithoutWall);
        // The middle of a face is the centre of its corners' bounds; a triangle leaves its d out.
        ground.points[3] = new Vector3(3, 3, 3);
        // Bounds of the four corners run from −1 to 3, centred on 1.
        Near(Vector3.one, ground.SquareMiddlePoint(ground.squares[0]));
        Near(Vector3.zero, ground.SquareMiddlePoint(new GroundCollider.Square(0, 1, 2)));
        ground.selectionInfo.selectionIndexes.Add(3);
        ground.ScalePoints(new Vector3(2, 1, 3), Vector3.one);
        // Only selected index 3 is scaled about (1, 1, 1): (3, 3, 3) becomes (1 + 2·2, 1 + 2, 1 +
        // 2·3).
        Assert.Equal(new[] { new Vector3(-1, -1, -1), new Vector3(-1, 1, 1), new Vector3(1, -1, -1), new Vector3(5, 3, 7) }, ground.points);

        // Append into a second submesh: an uncoloured base is padded with clear colours before the new ones.
        var baseMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, subMeshCount = 2 };
        var tri = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 }, colors = new[] { Color.red, Color.red, Color.red } };
        baseMesh.Append(tri, 1);
        // The new triangle goes only to submesh 1, shifted past the 3 existing vertices.
        Assert.Equal(new[] { 3, 4, 5 }, baseMesh.GetTriangles(1));
        Assert.Empty(baseMesh.GetTriangles(0));
        Assert.Equal(new[] { default, default, default, Color.red, Color.red, Color.red }, baseMesh.colors);
        AssertNoExceptions();
    }

    [Fact]
    public void HaloNormalsFoldsAndWinding()
    {
        var halo = New<FlatMeshWithHalo>();
        // A point inside a straight edge goes along the edge normal; the tip of a spike that folds back on itself
        // (180 degrees) stays; a counter-clockwise shape is pushed inward.
        halo.shape = Shape(0, 0, 0, 1, 1, 1, 2, 1, 1, 1, 1, 0);
        var outer = halo.OuterShape().points;
        // (1, 1) lies on a straight top edge and moves up by 2, the up scale times an extrusion of
        // 1.
        Near(new Vector2(1, 3), outer[2]);
        Assert.Equal(new Vector2(2, 1), outer[3]);
        halo.shape = Shape(0, 0, 1, 0, 1, 1, 0, 1);
        // Pushed inward: x by d × 0.5 = √0.125, y by d × 2.
        Near(new Vector2(Mathf.Sqrt(0.125f), Mathf.Sqrt(0.5f) * 2), halo.OuterShape().points[0]);
        AssertNoExceptions();
    }

    [Fact]
    public void DebugRowsFieldTypesAndParsing()
    {
        var count = Event("Count", DebugEvent.Type.Int);
        count.intEvent.value = 3;
        int? countSeen = null;
        count.intEvent.debugEvent.AddListener(v => countSeen = v);
        var speed = Event("Speed", DebugEvent.Type.Float);
        speed.floatEvent.value = 1.5f;
        var odd = Event("Odd", (DebugEvent.Type)9);
        odd.stringEvent.value = "text";
        var god = Event("God", DebugEvent.Type.Bool);
        var (manager, toggle) = DebugWindow(count, speed, odd, god);
        toggle.Press();
        Step();
        toggle.Press(1f);
        Step();
        Assert.True(manager.debugWindow.gameObject.activeSelf);
        var rows = Rows(manager);
        Assert.Equal(new[] { false, false, false, true }, rows.Select(r => r.field.ClassListContains("hidden")));
        Assert.Equal(new[] { true, true, true, false }, rows.Select(r => r.toggle.ClassListContains("hidden")));
        // Int and float fields are delayed, so their value is committed only on submit;
        // string-like fields are not.
        Assert.Equal((true, true, false), (rows[0].field.isDelayed, rows[1].field.isDelayed, rows[2].field.isDelayed));
        rows[0].field.value = "12";
        Assert.Null(countSeen);
        rows[0].field.value = "abc";
        // Text that doesn't parse as int is rejected, and the field keeps "12".
        Assert.Equal("12", rows[0].field.value);
        rows[0].button.Click();
        // A delayed field raises nothing while typing; the click sends the parsed value.
        Assert.Equal(12, countSeen);
        rows[1].field.value = "2.5";
        // Values use a comma decimal separator, so "2.5" is rejected and the stored 1.5 stays.
        Assert.Equal(("1,5", 1.5f), (rows[1].field.value, speed.floatEvent.value));
        // An unknown type is shown like a string row.
        Assert.Equal("text", rows[2].field.value);
        AssertNoExceptions();
    }

    [Fact]
    public void SolverDemosSkipNaNAndBadInput()
    {
        MainCamera(Vector3.zero);
        var demo3 = New<GRES_Demo_03>();
        demo3.particles = new GameObject();
        demo3.particles.SetActive(false);
        Activate(demo3);
        Step();
        demo3.batPersonLogoExpressions = new[] { new GRES_Solver("0/0"), new GRES_Solver("(-1)^0.5") };
        Step(30);
        // Both expressions give NaN at every x, so no particle is spawned.
        Assert.Equal(0, demo3.transform.childCount);

        var demo1 = New<GRES_Demo_01>();
        demo1.expressionField = New<UnityEngine.UI.InputField>();
        demo1.a = New<UnityEngine.UI.InputField>();
        demo1.result = New<UnityEngine.UI.Text>();
        demo1.expressionField.text = "((1/8) + $x) * 10";
        demo1.a.text = "two";
        demo1.EvaluateDemoExpression();
        Assert.Equal("1,25", demo1.result.text);

        var ui = New<GRES_DemoUI>();
        ui.lessons = new[] { demo1.gameObject, demo3.gameObject };
        Activate(ui);
        Step();
        Assert.False(demo3.gameObject.activeSelf);
        ui.ActivateDemo(0);
        // Index 2 is past the two lessons, and every lesson ends inactive.
        ui.ActivateDemo(2);
        Assert.DoesNotContain(ui.lessons, l => l.activeSelf);
    }

    /// A thigh at height 1 with knee at 0.5 and foot at 0, straight down, its rest values captured as the editor does.
    static FootIK Leg(Transform root, float x)
    {
        var ik = New<FootIK>(null, root);
        ik.thigh = Node(new Vector3(x, 1, 0), root);
        ik.leg = Node(new Vector3(x, 0.5f, 0), ik.thigh);
        ik.foot = Node(new Vector3(x, 0, 0), ik.leg);
        // Rest values are captured only after all three bones are placed.
        ik.GetFixedValues();
        return ik;
    }
}
