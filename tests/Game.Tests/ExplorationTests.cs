/*
 * Tests the exploration layer from start to finish: walking and falling with the character
 * controller, camera following and limits, player trigger zones, interactions and dialogues, scene
 * gates, cutscene moves and vision filters. Each test builds its world with helpers, either Game
 * for a GameManager assembled by hand with a small player or Setup for the one GameSetup builds.
 * It then adds blocks, zones and managers, activates them, and advances frames with Step or
 * EngineHost.RunUntil before asserting on positions, game modes and animator parameters. Game or
 * Setup must run first, because Cam, Dialogues, Interactions and Filters read the shared gm and
 * player fields. Input comes from GameSetup.Controls actions or standalone InputActions that the
 * test presses and releases, and most tests end with AssertNoExceptions.
 */
using System.Collections.Generic;
using ObjectMovement;
using SaveSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using Xunit;

public class ExplorationTests : GameTest
{
    /// <summary>
    /// Set by Game or Setup and read by the other instance helpers, so every test calls one of
    /// those two before anything else.
    /// </summary>
    GameManager gm;
    /// <summary>
    /// The GameManager's characterControl, kept separately so tests can move it and read its
    /// LookDirection and animator directly.
    /// </summary>
    CharacterControl player;

    /// A GameManager holding a save and a player (a 0.5 x 1 x 0.5 box colliding with layer 0, killed by layer 8).
    void Game(Vector3 playerPosition = default)
    {
        // The save manager and event system are parented under gm, so gm's children include
        // everything the player and the triggers look up through it.
        gm = New<GameManager>();
        gm.eventSystem = New<EventSystem>(parent: gm);
        gm.saveManager = New<SaveManager>(parent: gm);
        player = gm.characterControl = New<CharacterControl>("Player", gm);
        player.transform.position = playerPosition;
        player.visual = new GameObject("Visual");
        player.visual.transform.SetParent(player.transform, false);
        player.animator = player.visual.AddComponent<Animator>();
        // The box is centred 0.5 above the pivot and is 1 tall, so it spans y 0..1 from the
        // player's position and x/z ±0.25.
        player.boxCollider = new Box(new Vector3(0, .5f, 0), new Vector3(.5f, 1, .5f));
        // Bit 0 only, so blocks made by Block with the default layer 0 are solid and layer 8
        // blocks are not.
        player.collisionMask = 1;
        // Layer 8 is the kill layer: Block(..., 8) makes the volumes that send the player back to
        // its last safe point.
        player.respawnMask = 1 << 8;
        Activate(gm);
        Activate(gm.eventSystem, gm.saveManager, player);
    }

    /// The game as the start program builds it (GameSetup: a 1 x 2 x 1 player, killed by layer 8), in exploration.
    void Setup(Vector3 playerPosition = default)
    {
        // The whole game comes from GameSetup, including its camera, dialogue, interaction, filter
        // and pictures managers, which later helpers reuse when present.
        gm = GameSetup.BuildGameManager();
        player = gm.characterControl;
        // Start-up may pass through other modes first, so the test waits up to 200 frames until
        // exploration is reached and fails if it never is.
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.exploration, 200));
        // The position is set only after the wait, so it replaces wherever start-up left the
        // player.
        player.transform.position = playerPosition;
    }

    /// <summary>
    /// A static solid box with its centre and size in world units; the default layer 0 makes it
    /// collide with the player, and layer 8 makes it a kill volume.
    /// </summary>
    static BoxCollider Block(Vector3 center, Vector3 size, int layer = 0)
    {
        var go = new GameObject("Block") { layer = layer };
        go.transform.position = center;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    /// <summary>
    /// Shorthand for a component's world position, used in nearly every assertion.
    /// </summary>
    static Vector3 Pos(Component c) => c.transform.position;

    [Fact]
    public void J21_Walk()
    {
        // The ground top is at y 0, so the player's resting height of 0.1 is the skin width above
        // it.
        Block(new Vector3(0, -.5f, 0), new Vector3(20, 1, 10));          // ground x -10..10, top 0
        Block(new Vector3(-3.5f, .15f, 0), new Vector3(1, .3f, 10));      // step 0.3 high
        Block(new Vector3(-7.5f, 2.5f, 0), new Vector3(1, 5, 10));        // wall, face at -7
        Block(new Vector3(15, -5, 0), new Vector3(10, 2, 10), 8);         // kill volume under the pit
        Block(new Vector3(0, .15f, 4), new Vector3(20, .3f, 2), 8);       // kill volume lying on the ground, z 3..5
        Setup();
        player.LookDirection = IMovable.Direction.left;
        var move = GameSetup.Controls.FindAction("Move");
        // A few frames let the controller settle onto the ground before any input.
        Step(5);
        Assert.Equal(.1f, Pos(player).y, 3);                              // rests a skin width over the ground

        move.Press(new Vector2(3, 0));                                    // clamped to length 1: 10 u/s
        Step(30);
        // 10 units per second over 30 frames should cover about 5 units, so the range allows for
        // the first frame and for acceleration.
        Assert.InRange(Pos(player).x, 4.5f, 5.5f);
        Assert.Equal(.1f, Pos(player).y, 3);
        // Facing right leaves the visual's x scale at 1; facing left flips it to -1, as checked
        // further down.
        Assert.Equal(1, player.visual.transform.localScale.x);
        Assert.True(player.animator.GetFloat("speed") > 0);

        // The ground ends at x 10, so holding right walks off the edge and falls toward the layer
        // 8 volume below the pit.
        Assert.True(EngineHost.RunUntil(() => Pos(player).y < -1, 120));  // walks off the edge and falls
        move.Release();
        Assert.True(EngineHost.RunUntil(() => Pos(player).y > 0, 60));    // the kill volume sends it back
        // The expected respawn lies within about half a unit of the ground's edge at x 10, at the
        // last place the player stood on solid ground.
        Assert.InRange(Pos(player).x, 9, 10.55f);                         // its last safe point
        Assert.Equal(.1f, Pos(player).y, 3);
        Step(10);
        // With Move released the animator's speed must drop back to 0, which is the idle state the
        // next press is compared against.
        Assert.Equal(0, player.animator.GetFloat("speed"), 3);
        move.Press(new Vector2(0, 1));                                    // into the depth: walks, not idle
        Step(6);
        Assert.True(player.animator.GetFloat("speed") > 0);
        Step(60);
        // The volume on the ground starts at z 3, and walking into the depth stops the player
        // before it, between z 2 and 2.7, instead of killing it.
        Assert.InRange(Pos(player).z, 2, 2.7f);                           // kept at the volume lying on the ground

        move.Press(new Vector2(-1, 0));
        Assert.True(EngineHost.RunUntil(() => Pos(player).x < -3.5f, 200));
        // The step top is at 0.3, so standing on it with the 0.1 skin gives y 0.4: a 0.3 rise is
        // low enough to climb.
        Assert.Equal(.4f, Pos(player).y, 2);                              // on top of the step
        Assert.Equal(-1, player.visual.transform.localScale.x);
        Step(100);
        // The wall face is at x -7; half the 1-wide GameSetup player plus the skin width puts the
        // stop at about -6.4.
        Assert.InRange(Pos(player).x, -6.51f, -6.35f);                    // stopped by the wall
        Assert.Equal(.1f, Pos(player).y, 2);
        move.Release();

        player.transform.position = new Vector3(0, 20, 0);
        // SnapToGround drops the player from y 20 straight onto the ground top, landing exactly at
        // the 0.1 skin height with x and z unchanged.
        player.SnapToGround();
        Assert.True(Pos(player) == new Vector3(0, .1f, 0));

        // MoveTo returns a task that completes when the scripted walk ends; the walk goes from x 0
        // to x -2.
        var walk = player.MoveTo(new Vector3(-2, .1f, 0));
        move.Press(new Vector2(1, 0));                                    // ignored while the scripted walk runs
        Assert.True(EngineHost.RunUntil(() => walk.IsCompleted, 120));
        Assert.True(Vector3.Distance(Pos(player), new Vector3(-2, .1f, 0)) <= .1f);
        // Even though Move right is held, the player ends facing left, the way the scripted walk
        // went, which shows the input was ignored.
        Assert.Equal(IMovable.Direction.left, player.LookDirection);
        AssertNoExceptions();
    }

    /// GameSetup's camera (following the player's visual), else a new one; with a second camera that zooms along.
    CameraMovement Cam()
    {
        var cm = gm.cameraMovement;
        if (!cm)
        {
            cm = gm.cameraMovement = New<CameraMovement>(parent: gm);
            cm.cam = New<Camera>("Cam", cm);
            cm.cam.orthographic = true;
            cm.target = player.visual.transform;
        }
        cm.cam.transform.position = new Vector3(0, 0, -10);
        cm.otherCameras = new List<Camera> { New<Camera>("Other", cm) };
        // The cameras are activated before the CameraMovement that drives them.
        Activate(cm.cam, cm.otherCameras[0], cm);
        return cm;
    }

    [Fact]
    public void J22_Camera()
    {
        Setup();
        // The controller is disabled so that the player moves only where the test places it.
        player.enabled = false;
        var cm = Cam();
        var cam = cm.cam;
        Step(2);
        Assert.True(Pos(cam) == new Vector3(0, 0, -10));
        player.transform.position = new Vector3(5, 3, 0);
        Step(60);
        // GameSetup's limits put a right edge at x 10. The view is half-height 5 wide by aspect on
        // each side, so with the player at x 5 the camera stops at 10 - 5 × aspect and follows y
        // to 3.
        Assert.True(Pos(cam) == new Vector3(10 - 5 * cam.aspect, 3, -10));      // the view's right edge on the limit
        cm.SetZoom(2);
        // SetZoom sets the orthographic size of the other cameras too, without waiting a frame.
        Assert.Equal(2, cm.otherCameras[0].orthographicSize);
        Step(2);
        // At zoom 2 the view's half width is 2 × aspect, small enough that the camera can centre
        // on the player at x 5 inside the limits.
        Assert.True(Pos(cam) == new Vector3(5, 3, -10));
        cm.SetLimits(0, 0, 4, 4);                                                 // smaller than the view: centred
        Step(2);
        // A 4 × 4 limit is smaller than the view, so the camera centres on the limit rect at (2,
        // 2) instead of on the player.
        Assert.True(Pos(cam) == new Vector3(2, 2, -10));
        cm.SetLimits(new Rect(-100, -100, 200, 200));
        cm.SetOffset(new Vector2(1, 0));
        player.LookDirection = IMovable.Direction.left;                           // look-ahead follows the facing
        Step(60);
        // An offset of 1 flipped for facing left and scaled by zoom 2 over 5 gives a look-ahead of
        // -0.4, putting the camera at x 4.6.
        Assert.True(Pos(cam) == new Vector3(5 - 1 * 2 / 5f, 3, -10));

        var settled = Pos(cam);
        // The string form is duration;amplitude, so this is a 0.2 shake of at most 0.1 units
        // around the settled position, as the range checks below require.
        var shake = cm.ShakeCamera("0.2;0.1");
        Step(3);
        // The lower bound of 1e-6 proves the camera actually moved; the upper bound keeps the
        // movement within the 0.1 amplitude.
        Assert.InRange(Vector3.Distance(Pos(cam), settled), 1e-6f, .1001f);
        Assert.True(EngineHost.RunUntil(() => shake.IsCompleted, 14));
        Step(2);
        // Once the shake completes, the camera must return exactly to the position it had before
        // the shake.
        Assert.True(Pos(cam) == settled);

        // The trigger's own area is ±5 around its position, and cameraLimits is given relative to
        // that position, so this room limits the camera to x and y 14..26 and -6..6.
        var room = New<CameraTrigger>("Room");                                     // rect -5..5 around (20, 0)
        room.transform.position = new Vector3(20, 0, 0);
        room.cameraLimits = new Rect(-6, -6, 12, 12);
        room.zoom = 3;
        Activate(room);
        Step();
        // Activating the trigger with the player outside it changes nothing; the zoom stays at the
        // 2 set earlier.
        Assert.Equal(2, cam.orthographicSize);
        player.transform.position = new Vector3(24, 4, 0);
        Step(3);
        // Entering the room eases the zoom toward 3 over several frames instead of snapping, so
        // three frames land strictly between 2 and 3.
        Assert.InRange(cam.orthographicSize, 2.01f, 2.99f);                       // eases in
        Step(57);
        Assert.Equal(3, cam.orthographicSize);
        // With zoom 3 the view's right edge must stop at the room's right limit x 26, so the
        // camera x is 26 - 3 × aspect, and y follows the player to 4 minus the clamp from the top
        // limit 6.
        Assert.True(EngineHost.RunUntil(() => Pos(cam) == new Vector3(26 - 3 * cam.aspect, 3, -10), 60));

        player.transform.position = new Vector3(-28, -8, 0);
        var wide = New<CameraTrigger>("Wide");                                     // rect -5..5 doubled about (-20, 0)
        wide.transform.position = new Vector3(-20, 0, 0);
        wide.transform.localScale = new Vector3(2, 2, 1);
        wide.zoom = 6;
        // The player already stands inside the scaled trigger (-30..-10) when it activates, so the
        // zoom and limits apply at once, with no easing.
        Activate(wide);                                                            // the player starts inside
        Assert.Equal(6, cam.orthographicSize);
        // The default limits of ±4 are doubled by the 2× scale and centred on (-20, 0), giving x
        // -28..-12 and y -8..8.
        Assert.Equal(new Rect(-28, -8, 16, 16), cm.limits);                        // limits -4..4 doubled about it too

        player.transform.position = new Vector3(40, 0, 0);
        var hall = New<CameraTrigger_3D>("Hall");                                  // the player starts inside
        hall.transform.position = new Vector3(40, 0, 0);
        // The 3D trigger uses its own box of 4 × 4 × 4 around its position, which contains the
        // player at (40, 0, 0).
        hall.boxTrigger = new Box(Vector3.zero, new Vector3(4, 4, 4));
        hall.cameraLimits = new Rect(-5, -5, 10, 10);
        hall.zoom = 4;
        Activate(hall);
        Assert.Equal(4, cam.orthographicSize);
        // Limits of ±5 relative to x 40 become the rect starting at 35, 10 wide.
        Assert.Equal(new Rect(35, -5, 10, 10), cm.limits);

        player.transform.position = new Vector3(60.5f, 0, 0);
        var path = New<CameraPath>();
        // Two nodes at x 59 and 61, each with reach 1, carrying zooms 3 and 7.
        path.nodes = new List<PathTrigger<float>.Node> { new(new Vector3(59, 0, 0), 1, 3f), new(new Vector3(61, 0, 0), 1, 7f) };
        Activate(path);
        Step();
        // x 60.5 is 1.5 of the 2 units between the nodes, 3/4 of the way, so the zoom is 3 + 0.75
        // × 4 = 6, reached on the first frame because the player was already on the path.
        Assert.Equal(6, cam.orthographicSize, 3);                                  // 3/4 of the way from 3 to 7
        player.transform.position = new Vector3(61, 0, 0);
        Step(2);
        Assert.InRange(cam.orthographicSize, 6.01f, 6.99f);                       // eases along the path
        // Moving to the end node eases the zoom the rest of the way to 7 within 60 frames.
        Assert.True(EngineHost.RunUntil(() => cam.orthographicSize == 7, 60));
        AssertNoExceptions();
    }

    /// <summary>
    /// Wraps an action as a trigger event. hasCondition is set only when a save variable name is
    /// given, and that variable becomes the condition's variableA.
    /// </summary>
    static PlayerTrigger_event.EventWithCondition When(UnityEngine.Events.UnityAction action, string variable = null)
    {
        var e = new UnityEngine.Events.UnityEvent();
        e.AddListener(action);
        return new() { unityEvent = e, hasCondition = variable != null, condition = new Condition { variableA = variable } };
    }

    /// <summary>
    /// Creates a player trigger of type T at the position, with a box of the given size centred on
    /// it. It is not activated, so the caller can finish configuring it first.
    /// </summary>
    static T Zone<T>(Vector3 position, Vector3 size) where T : PlayerTrigger_3D
    {
        var zone = New<T>();
        zone.transform.position = position;
        zone.boxTrigger = new Box(Vector3.zero, size);
        return zone;
    }

    [Fact]
    public void J23_PlayerZones()
    {
        // The player starts far from every zone, at x -50, so that the first Step registers no
        // enters.
        Game(new Vector3(-50, 0, 0));
        player.enabled = false;
        int enter = 0, stay = 0, exit = 0;
        var zone = Zone<PlayerTrigger_event>(new Vector3(5, 0, 0), new Vector3(2, 2, 2));
        zone.onPlayerEnter = When(() => enter++);
        zone.onPlayerStay = When(() => stay++, "Flags.lit");
        zone.onPlayerExit = When(() => exit++);
        // Entering this zone records its spawnpoint's name as the save's gate, which is checked
        // after the move to x 10.
        var checkpoint = Zone<SpawnPointTrigger>(new Vector3(10, 0, 0), Vector3.one);
        checkpoint.spawnpoint = New<Spawnpoint>("Checkpoint");
        var arrow = Zone<DirectionnalArrow>(new Vector3(15, 0, 0), Vector3.one);
        arrow.animator = arrow.gameObject.AddComponent<Animator>();
        var front = Zone<PlaneSwitch_Foreground>(new Vector3(30, 0, 0), Vector3.one);
        var back = Zone<PlaneSwitch_Background>(new Vector3(30, 0, 10), Vector3.one);
        back.Foreground = front;
        // The 2 × 2 × 2 zone centred on each switch is split in depth: only the front's z 0..1
        // half and the back's z -1..0 half switch planes, so moving between planes keeps the
        // player out of the other zone's active half.
        back.TriggerZone = new Box(Vector3.zero, new Vector3(2, 2, 2));           // halves z 0..1 of front, -1..0 of back
        front.foregroundContainer = new GameObject("Foreground");
        back.showInBackgroundOnly = new GameObject("BackOnly");
        back.showInBackgroundOnly.SetActive(false);
        // The zones and the spawnpoint are activated together, after all their fields are set.
        Activate(zone, checkpoint, checkpoint.spawnpoint, arrow, front, back);
        Step();

        player.transform.position = new Vector3(5, 0, 0);
        Step(3);
        // Enter fires once; stay is held back because Flags.lit is not yet set in the save.
        Assert.Equal((1, 0, 0), (enter, stay, exit));                             // stay waits for its condition
        gm.saveManager.SetVariable("Flags.lit");
        Step(2);
        // Two frames after the variable is set, stay has fired once per frame.
        Assert.Equal((1, 2, 0), (enter, stay, exit));
        player.transform.position = new Vector3(10, 0, 0);
        Step();
        // Jumping to the checkpoint leaves the event zone, so exit fires once in the same frame.
        Assert.Equal((1, 2, 1), (enter, stay, exit));
        Assert.Equal("Checkpoint", gm.saveManager.save.gate);

        player.transform.position = new Vector3(15, 0, 0);
        Step();
        Assert.True(arrow.animator.GetBool("Visible"));
        player.transform.position = new Vector3(30, 0, .5f);                       // walks into the back half
        Step();
        // Leaving the arrow's zone hides the arrow again.
        Assert.False(arrow.animator.GetBool("Visible"));
        // The back plane is 10 deeper, so z 0.5 in front maps to z 10.5, and the plane's
        // visibility objects swap.
        Assert.True(Pos(player) == new Vector3(30, 0, 10.5f));
        Assert.True(back.showInBackgroundOnly.activeSelf);
        Assert.False(front.foregroundContainer.activeSelf);
        player.transform.position = new Vector3(30, 0, 9.5f);                      // and back to the front
        Step(2);
        // Symmetrically, z 9.5 at the back maps to -0.5 in front, and the visibility objects
        // return to their first state.
        Assert.True(Pos(player) == new Vector3(30, 0, -.5f));
        Assert.False(back.showInBackgroundOnly.activeSelf);
        Assert.True(front.foregroundContainer.activeSelf);
        AssertNoExceptions();
    }

    /// The three dialogue managers (GameSetup's, else new ones); each holds at its start cue, so the one that started
    /// stays active.
    void Dialogues()
    {
        DialogueManager Make(DialogueManager d, string name)
        {
            if (!d)
            {
                d = New<DialogueManager>(name, gm);
                d.dialogueUIManager = d.gameObject.AddComponent<DialogueUIManager>();
            }
            d.dialogueUIManager.waitProceedOnDialogueStart = true;
            Activate(d);
            return d;
        }
        // The three are assigned back to gm, so a new manager becomes the one the game uses.
        gm.dialogueManager = Make(gm.dialogueManager, "Dialogue");
        gm.simpleDialogueManager = Make(gm.simpleDialogueManager, "Simple");
        gm.centerDialogueBoxManager = Make(gm.centerDialogueBoxManager, "CenterBox");
    }

    /// A one-node tree for the starter; the node has no lines, so the dialogue ends once its start cue proceeds.
    static void Talk(DialogueStarter starter)
    {
        // The tree and node are runtime ScriptableObject instances, so no assets are needed.
        starter.dialogueTree = ScriptableObject.CreateInstance<DialogueTree>();
        var node = ScriptableObject.CreateInstance<DialogueNode>();
        node.name = "Start";
        // The output has no target, so nothing follows this node.
        node.output = new BaseNode.Output(null);
        starter.dialogueTree.nodes.Add(node);
    }

    /// <summary>
    /// Proceeds the held start cue of the active dialogue and waits up to 10 frames for InDialogue
    /// to clear. The test fails if no dialogue is active or if it does not end.
    /// </summary>
    static void EndDialogue()
    {
        DialogueManager.activeDialogue.Proceed();
        Assert.True(EngineHost.RunUntil(() => !DialogueManager.InDialogue, 10));
    }

    /// <summary>
    /// Builds an interaction manager for the player. The box is centred 1.5 ahead and 3 long, so it
    /// reaches x 0..3 in front of the origin point (0.5, 0.5).
    /// </summary>
    InterractionManager Interactions()
    {
        var im = gm.interractionManager = New<InterractionManager>(parent: gm);
        im.interractPrompt = New<Animator>("Prompt", im);
        im.characterControl = player;
        im.origin = new Vector2(.5f, .5f);
        im.interractionBox = new Box(new Vector3(1.5f, .5f, 0), new Vector3(3, 1, 1));   // x 0..3 ahead of the player
        Activate(im.interractPrompt, im);
        return im;
    }

    /// <summary>
    /// An NPC at (x, 0, 0) with a flipped visual child and a 1 × 2 × 1 detection box, which gives x
    /// from x - 0.5 to x + 0.5, plus a one-node dialogue. The caller activates it.
    /// </summary>
    NPC Npc(string name, float x)
    {
        var npc = New<NPC>(name);
        npc.transform.position = new Vector3(x, 0, 0);
        npc.visual = new GameObject("Visual");
        npc.visual.transform.SetParent(npc.transform, false);
        npc.detectionTrigger = new Box(Vector3.zero, new Vector3(1, 2, 1));
        Talk(npc.dialogueStarter);
        return npc;
    }

    [Fact]
    public void J24_Interact()
    {
        Setup(new Vector3(-5, 0, 0));
        // The player stays where the test puts it; only LookDirection decides which way the
        // interaction box points.
        player.enabled = false;
        player.LookDirection = IMovable.Direction.right;
        Dialogues();
        var im = gm.interractionManager;                             // reaching x 0..2 ahead of the player
        // The two NPCs overlap the reach to the right of the player at x -5. The assertions show
        // that the one nearer the player, not the one nearer the world's origin, is chosen.
        var far = Npc("Far", -2.6f);                                 // box x -3.1..-2.1, nearer the world's origin
        var bob = Npc("Bob", -3.5f);                                 // box x -4..-3, nearer the player
        bob.mouthPosition = new Vector2(.3f, 1);
        var vase = New<InspectableObject>("Vase");
        vase.transform.position = new Vector3(-6.5f, 0, 0);
        vase.visual = New<SpriteRenderer>("Highlight", vase);
        vase.saveDialogueType = true;
        // The vase's default dialogue type is SimpleDialogue, but saveDialogueType lets the save
        // variable Dialogues.Vase replace it.
        vase.savableDialogueType = new SavableEnum<DialogueType>(DialogueType.SimpleDialogue, "Dialogues.Vase");
        Talk(vase.dialogueStarter);
        Activate(far, bob, vase);
        var interact = GameSetup.Controls.FindAction("Interact");
        Step(2);

        Assert.Same(bob, im.currenDialogueStarter);
        // State 2 marks an NPC target; the vase below shows 3 and a gate shows 1.
        Assert.Equal(2, im.interractPrompt.GetInteger("State"));
        // The prompt sits at Bob's x plus his mouth offset (-3.5 + 0.3 = -3.2), at height 1.
        Assert.True(Pos(im.interractPrompt) == new Vector3(-3.2f, 1, 0));
        interact.Press();
        Step();
        // Pressing Interact starts the NPC's dialogue on the main dialogue manager and switches
        // the game into dialogue mode.
        Assert.Same(gm.dialogueManager, DialogueManager.activeDialogue);
        Assert.Equal(GameManager.GameMode.dialogue, gm.Mode);
        Step();
        // During the dialogue the target is cleared and the prompt goes to state 0.
        Assert.Null(im.currenDialogueStarter);
        Assert.Equal(0, im.interractPrompt.GetInteger("State"));
        interact.Release();
        EndDialogue();

        player.LookDirection = IMovable.Direction.left;
        // Twenty frames let the new target be found after turning, and let the highlight fade in.
        Step(20);
        Assert.Same(vase, im.currenDialogueStarter);
        Assert.Equal(3, im.interractPrompt.GetInteger("State"));
        Assert.True(Pos(im.interractPrompt) == new Vector3(-6, .5f, 0));
        Assert.True(vase.visual.gameObject.activeSelf);
        Assert.Equal(1, vase.visual.color.a);                      // highlight faded in
        // The saved value replaces the vase's default type, so the dialogue opens on the center
        // box manager.
        gm.saveManager.SetVariable("Dialogues.Vase", (int)DialogueType.CenterBox);  // the saved type wins
        interact.Press();
        Step();
        Assert.Same(gm.centerDialogueBoxManager, DialogueManager.activeDialogue);
        interact.Release();
        EndDialogue();
        Step(20);
        // After the dialogue ends and the frames pass, the vase is found again as the target.
        Assert.Same(vase, im.currenDialogueStarter);

        var gate = New<SceneGate>("Door");
        gate.boxCollider = gate.GetComponent<BoxCollider>();
        gate.transform.position = new Vector3(-15, 0, 0);
        gate.targetScene = "Town";
        Activate(gate);
        // Setting Gate by hand takes priority over the vase: the prompt switches to state 1.
        im.Gate = gate;                                              // as the gate does when the player is at it
        Step();
        Assert.Equal(1, im.interractPrompt.GetInteger("State"));
        Assert.True(Pos(im.interractPrompt) == new Vector3(-13, 5, 0));
        Step(20);
        // Losing the selection fades the vase's highlight out and finally deactivates it.
        Assert.False(vase.visual.gameObject.activeSelf);           // deselected: faded out
        interact.Press();
        Step();
        // Interacting at a gate records its target scene in the save.
        Assert.Equal("Town", gm.saveManager.save.scene);
        AssertNoExceptions();
    }

    /// The transition screen, whose open and close clips end with the OnOpen / OnClose animation events.
    void TransitionScreen()
    {
        var ts = gm.transitionScreenManager = New<TransitionScreenManager>(parent: gm);
        ts.animator = gm.transitionAnimator = ts.gameObject.AddComponent<Animator>();
        ts.animator.AddReaction("Open", a => a.gameObject.SendMessage(a.GetBool("Open") ? "OnOpen" : "OnClose"), .5f);
        Activate(ts);
    }

    /// <summary>
    /// A gate at (x, 1, 0) whose 1 × 2 × 2 box spans y 0..2 above the ground, leading to scene's
    /// gate target and facing left on arrival. With interact set, it waits for Interact instead of
    /// firing on contact.
    /// </summary>
    static SceneGate Gate(string name, float x, string scene, string target, bool interact = false)
    {
        var gate = New<SceneGate>(name);
        gate.gameObject.layer = 1;                                   // not a layer the player collides with
        gate.boxCollider = gate.GetComponent<BoxCollider>();
        gate.boxCollider.size = new Vector3(1, 2, 2);
        gate.transform.position = new Vector3(x, 1, 0);
        gate.targetScene = scene;
        gate.targetGate = target;
        gate.needsInterraction = interact;
        gate.faceDirection = Spawnpoint.FaceDirection.left;
        gate.appartitionSmoothness = 4;
        Activate(gate);
        return gate;
    }

    [Fact]
    public void J25_SceneGates()
    {
        SceneGate cellar = null;
        // The Hall builder is kept as a variable because the test runs it once by hand for the
        // starting scene, and the scene manager runs it again on a reload.
        System.Action hall = () => { Block(new Vector3(0, -.5f, 0), new Vector3(40, 1, 10)); Gate("ToTown", 5, "Town", "FromHall"); };
        SceneManager.AddBuildScene("Hall", hall);
        // The Town builder stores the cellar gate in the local variable, so the test can reach the
        // instance created when the scene loads.
        SceneManager.AddBuildScene("Town", () =>
        {
            Block(new Vector3(0, -.5f, 0), new Vector3(40, 1, 10));
            Gate("FromHall", 10, "Hall", "ToTown");
            cellar = Gate("Cellar", -5, "Hall", "ToTown", true);
            cellar.visual = new GameObject("Prompt").AddComponent<SpriteRenderer>();
            cellar.visual.transform.SetParent(cellar.transform);
            cellar.useConditionnalOverrideDialogue = true;
            // The dialogue is used only while Flags.locked is set; its start and end events are
            // given empty instances.
            var locked = new ConditionnalDialogueStarter { condtion = new Condition { variableA = "Flags.locked" }, startDialogueEvent = new(), endDialogueEvent = new() };
            Talk(locked);
            cellar.conditionnalDialogueStarters = new List<ConditionnalDialogueStarter> { locked };
        });
        // The starting Hall is built directly, before GameSetup starts, so the ground and the
        // ToTown gate already exist.
        hall();
        Setup(new Vector3(3, .1f, 0));
        Dialogues();
        var im = gm.interractionManager;
        var move = GameSetup.Controls.FindAction("Move");
        var interact = GameSetup.Controls.FindAction("Interact");

        move.Press(new Vector2(1, 0));                               // walks into the Town gate
        // Walking right from x 3 reaches the gate at x 5, which starts loading.
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.loading, 60));
        move.Release();                                              // released while loading: stops there
        // Loading and the transition are allowed up to 400 frames before exploration returns.
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.exploration, 400));
        Assert.Equal("Town", SceneManager.GetActiveScene().name);
        Assert.Equal(("Town", "FromHall"), (gm.saveManager.save.scene, gm.saveManager.save.gate));
        // The arrival is 2 units left of the FromHall gate at x 10, on the ground at the skin
        // height; the return to Hall below also lands 2 left of its gate at 5.
        Assert.True(Pos(player) == new Vector3(8, .1f, 0));        // beside the arrival gate, on the ground
        Assert.Equal(IMovable.Direction.left, player.LookDirection);

        gm.saveManager.SetVariable("Flags.locked");
        player.transform.position = new Vector3(-5, .1f, 0);
        Step(30);
        // After 30 frames at the cellar, the gate is registered as the target but nothing loads,
        // because this gate needs Interact.
        Assert.Same(cellar, im.Gate);                                // waits for Interact
        Assert.Equal(1, im.interractPrompt.GetInteger("State"));
        Assert.Equal(1, cellar.visual.color.a);
        interact.Press();
        Step();
        // With Flags.locked set, interacting plays the conditional dialogue and the scene stays
        // Town.
        Assert.Same(gm.dialogueManager, DialogueManager.activeDialogue);  // the conditional dialogue instead
        interact.Release();
        EndDialogue();
        Assert.Equal("Town", SceneManager.GetActiveScene().name);

        // Without the flag the same interaction loads Hall, arriving 2 units left of ToTown at x
        // 3.
        gm.saveManager.RemoveSaveVariable("Flags.locked");
        interact.Press();
        Step();
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.exploration, 400));
        Assert.Equal("Hall", SceneManager.GetActiveScene().name);
        Assert.True(Pos(player) == new Vector3(3, .1f, 0));
        AssertNoExceptions();
    }

    /// <summary>
    /// The mover knows Bob (a new NPC at x 0) and the crate by name, plus two named positions. Spot
    /// is projected onto solid layer 0 ground; Left is used as given.
    /// </summary>
    ObjectMover Mover(GameObject crate)
    {
        var mover = New<ObjectMover>();
        mover.projectionMask = 1;
        mover.objectsToMove = new() { ["Bob"] = Npc("Bob", 0).gameObject, ["Crate"] = crate };
        mover.positions = new()
        {
            ["Spot"] = new ObjectMover.Position { position = new Vector3(4, 5, 0), projectPosition = true },
            ["Left"] = new ObjectMover.Position { position = new Vector3(-6, 0, 0) },
        };
        // Only the mover and Bob are activated; the crate is a bare GameObject with nothing to
        // activate.
        Activate(mover, mover.objectsToMove["Bob"].GetComponent<NPC>());
        return mover;
    }

    [Fact]
    public void J26_CutsceneMoves()
    {
        Block(new Vector3(0, -.5f, 0), new Vector3(40, 1, 10));
        Game(new Vector3(-3, .1f, 0));
        var crate = new GameObject("Crate");
        var mover = Mover(crate);
        var bob = mover.objectsToMove["Bob"].GetComponent<NPC>();
        Step();

        var walk = mover.MoveTo("Bob, Spot");                              // projected onto the ground
        Assert.True(EngineHost.RunUntil(() => walk.IsCompleted, 200));
        // Spot is at y 5 but projected down, so Bob ends on the ground top at (4, 0, 0).
        Assert.True(Vector3.Distance(Pos(bob), new Vector3(4, 0, 0)) <= .1f);

        var push = mover.MoveTo("Crate, Left, 2, 4, 10, watchedBy, Bob, Player");
        Step(20);
        // Twenty frames into the push, both watchers face the crate: Bob at x 4 looks left and the
        // player at x -3 looks right, toward the crate's start at x 0.
        Assert.Equal(IMovable.Direction.left, bob.LookDirection);           // watchers turn to the crate
        Assert.Equal(IMovable.Direction.right, player.LookDirection);
        Assert.True(EngineHost.RunUntil(() => push.IsCompleted, 300));
        Assert.True(Vector3.Distance(Pos(crate.transform), new Vector3(-6, 0, 0)) <= .1f);
        // Once the crate has passed the player and reached x -6, the watching player has turned to
        // face left.
        Assert.Equal(IMovable.Direction.left, player.LookDirection);
        mover.positions["Near"] = new ObjectMover.Position { position = new Vector3(-5, 0, 0) };
        var slow = mover.MoveTo("Crate, Near, 0.5, 0.5");                     // speeds written with a dot
        Step(60);
        // After 60 frames the crate has covered about 0.5 of the 1 unit from -6 to -5, matching
        // the speeds parsed from 0.5.
        Assert.InRange(Pos(crate.transform).x, -5.6f, -5.4f);
        Assert.True(EngineHost.RunUntil(() => slow.IsCompleted, 100));

        mover.LookTo("Bob, right");
        // LookTo on an NPC flips its visual child; on the plain crate it flips the object's own
        // scale.
        Assert.Equal(1, bob.visual.transform.localScale.x);
        mover.LookTo("Crate, left");
        Assert.Equal(-1, crate.transform.localScale.x);
        mover.LookAt("Bob, Player");
        // The player at x -3 lies left of Bob at x 4, so LookAt turns Bob left and flips his
        // visual.
        Assert.Equal(IMovable.Direction.left, bob.LookDirection);
        Assert.Equal(-1, bob.visual.transform.localScale.x);

        var run = mover.MoveTo("Player, Spot");
        Assert.True(EngineHost.RunUntil(() => run.IsCompleted, 200));
        // The player is moved by the same MoveTo, so it ends at Spot's projected x 4, facing
        // right, the way it walked.
        Assert.InRange(Pos(player).x, 3.9f, 4.1f);
        Assert.Equal(IMovable.Direction.right, player.LookDirection);
        AssertNoExceptions();
    }

    /// Each filter shows its container and its camera layer. GameSetup's (paranormal available, the others once the story
    /// unlocks them), else new ones: paranormal and past available, lie not.
    FilterManager Filters()
    {
        var fm = gm.filterManager;
        if (fm)
        {
            fm.paranormalFilter.layerMask = 1 << 10;
            fm.pastFilter.layerMask = 1 << 11;
            fm.lieFilter.layerMask = 1 << 12;
            return fm;
        }
        fm = gm.filterManager = New<FilterManager>(parent: gm);
        fm.filterCamera = New<Camera>("FilterCamera", fm);
        fm.filtersContainer = new GameObject("Filters");
        fm.cursorManager = New<CursorManager>(parent: gm);
        fm.cursorManager.cursor = new GameObject("Cursor");
        FilterManager.FilterInfo Info(string name, bool available, int layer)
            => new() { container = new GameObject(name), isAvailable = new SavableBool(available, "Filters." + name), layerMask = 1 << layer };
        fm.paranormalFilter = Info("paranormal", true, 10);
        fm.pastFilter = Info("past", true, 11);
        fm.lieFilter = Info("lie", false, 12);
        // Only filter mode counts as a mode in which the filter moves.
        fm.filterMovementGameModes = GameManager.GameModeMask.filter;
        Activate(fm.filterCamera, fm.cursorManager, fm);
        return fm;
    }

    /// <summary>
    /// Checks that the type is current, that only its container is shown, and that the filter
    /// camera renders that filter's layer alone.
    /// </summary>
    static void AssertFilter(FilterManager fm, FilterManager.FilterType type)
    {
        Assert.Equal(type, fm.Filter);
        Assert.Equal(type == FilterManager.FilterType.paranormal, fm.paranormalFilter.container.activeSelf);
        Assert.Equal(type == FilterManager.FilterType.past, fm.pastFilter.container.activeSelf);
        Assert.Equal(1 << (10 + (int)type), fm.filterCamera.cullingMask);
    }

    /// A clue of that filter at (x, 0): a 1 x 1 collider, no picture, a dialogue of that type.
    static FilterEvent Clue(string name, float x, FilterManager.FilterType type, DialogueType dialogueType)
    {
        var clue = New<BoxCollider2D>(name);
        clue.transform.position = new Vector3(x, 0, 0);
        var filterEvent = clue.gameObject.AddComponent<FilterEvent>();
        filterEvent.filterType = type;
        filterEvent.addPicture = false;
        filterEvent.dialogue.dialogueType = dialogueType;
        Talk(filterEvent.dialogue);
        // Only the clue is activated; the FilterEvent on it is not activated separately.
        Activate(clue);
        return filterEvent;
    }

    /// The clue gives the picture of its name (in a folder of the string table).
    static void Pictured(PicturesManager pm, FilterEvent clue)
    {
        if (LocalizationSettings.SelectedLocale == null)
            LocalizationSettings.AvailableLocales.AddLocale(Locale.CreateLocale("en"));
        LocalizationSettings.StringDatabase.AddEntry("Folders", LocalizationSettings.SelectedLocale.Identifier.Code, "clues", "Clues");
        var picture = ScriptableObject.CreateInstance<Picture>();
        picture.name = clue.pictureName = clue.name;
        picture.localizedFolder = new LocalizedString("Folders", "clues");
        pm.pictureList.itemList.Add(picture);
        clue.addPicture = true;
    }

    [Fact]
    public void J27_VisionFilters()
    {
        Setup();
        player.enabled = false;
        Dialogues();
        var pm = gm.picturesManager;
        // Initialize is called directly, to reset the pictures manager as a scene load would.
        pm.Initialize();                                                     // as each scene load resets the phone
        var fm = Filters();
        var cursor = fm.cursorManager.cursor;
        Step();
        // Until a filter is chosen, the filter camera is off and the cursor is shown.
        Assert.False(fm.filterCamera.gameObject.activeSelf);
        Assert.True(cursor.activeSelf);

        gm.saveManager.SetVariable("Filters.Past", true);                   // the story unlocks the past filter
        // The choice takes effect at once, but the switch into filter mode takes some frames, up
        // to 15 here.
        GameSetup.Press("Paranormal");
        Assert.True(fm.filtersContainer.activeSelf);
        AssertFilter(fm, FilterManager.FilterType.paranormal);
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.filter, 15));
        // Filter mode hides the cursor, and leaving it brings the cursor back.
        Assert.False(cursor.activeSelf);
        fm.NextFilter();
        AssertFilter(fm, FilterManager.FilterType.past);
        // From past, the next filter would be lie, but lie is unavailable, so the cycle wraps back
        // to paranormal.
        fm.NextFilter();                                                     // lie is not available
        AssertFilter(fm, FilterManager.FilterType.paranormal);
        // A negative SwitchFilter value steps backward, from paranormal to past.
        GameSetup.Press("SwitchFilter", -1f);
        AssertFilter(fm, FilterManager.FilterType.past);
        GameSetup.Press("NoFilter");
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.exploration, 15));
        Assert.False(fm.filtersContainer.activeSelf);
        Assert.True(cursor.activeSelf);

        var clue = Clue("Clue", 4, FilterManager.FilterType.paranormal, DialogueType.SimpleDialogue);
        Pictured(pm, clue);
        clue.differentDialogueWhenPictureAlreadyObtained = true;
        clue.secondDialogue.dialogueType = DialogueType.CenterBox;
        Talk(clue.secondDialogue);
        var lens = fm.filtersContainer.GetComponentInChildren<FilterPosition>(true);
        // Half the 1920 screen width is 960, and 432 pixels right of it is 432/1920 × 17.8 ≈ 4
        // world units.
        Input.MoveMouse(new Vector3(1392, 540));                             // x 4 on the canvas over the camera's 17.8 x 10 view

        fm.SetParanormal();
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.filter, 15));
        Step();
        // In filter mode the lens follows the mouse to world x 4, over the clue.
        Assert.Equal(4, Pos(lens).x, 3);
        Assert.Equal(0, Pos(lens).y, 3);
        GameSetup.Press("Cast");
        Step();
        // Casting on the clue adds its picture first, in loading mode, so the dialogue comes only
        // after that finishes.
        Assert.Equal(GameManager.GameMode.loading, gm.Mode);                 // the picture is being added
        Assert.Contains("Clue", pm.availablePictures.Values);
        Assert.False(DialogueManager.InDialogue);
        Assert.True(EngineHost.RunUntil(() => DialogueManager.InDialogue, 120));
        Assert.Same(gm.simpleDialogueManager, DialogueManager.activeDialogue);
        // The filter view is closed by the time the clue's dialogue shows.
        Assert.False(fm.filterCamera.gameObject.activeSelf);
        EndDialogue();

        fm.SetParanormal();                                                  // a mouse click goes through the main camera
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.filter, 15));
        Input.ReleaseMouseButton(0);
        Step(2);
        // The picture is already owned, so differentDialogueWhenPictureAlreadyObtained routes to
        // the second dialogue, a CenterBox one.
        Assert.Same(gm.centerDialogueBoxManager, DialogueManager.activeDialogue);  // already obtained: the second one
        AssertNoExceptions();
    }

    /// <summary>
    /// Collects the messages of Error log entries raised while run executes. The handler is removed
    /// in finally, so a failing assertion inside run does not leave it attached.
    /// </summary>
    static List<string> ErrorsOf(System.Action run)
    {
        var errors = new List<string>();
        System.Action<LogType, string> log = (type, message) => { if (type == LogType.Error) errors.Add(message); };
        UnityEngine.Debug.Logged += log;
        try { run(); }
        finally { UnityEngine.Debug.Logged -= log; }
        return errors;
    }

    [Fact]
    public void ObjectMover_BadArgumentsAreLogged()
    {
        Game();
        player.enabled = false;
        var mover = Mover(new GameObject("Crate"));
        Step();
        var errors = ErrorsOf(() =>
        {
            // "Bob" alone lacks a position or direction, so all three calls below log Invalid
            // argument.
            var task = mover.MoveTo("Bob");
            mover.LookTo("Bob");
            mover.LookAt("Bob");
            // Bad arguments are logged rather than thrown: each MoveTo task still completes
            // successfully.
            Assert.True(task.IsCompletedSuccessfully);
            Assert.True(mover.MoveTo("Ghost, Spot").IsCompletedSuccessfully);
            Assert.True(mover.MoveTo("Bob, Nowhere").IsCompletedSuccessfully);
            mover.LookTo("Bob, Left");                                        // direction names are case-sensitive
            mover.LookAt("Bob, Ghost");
        });
        // The errors come in call order: three invalid arguments, then the unknown object, the
        // unknown position, the wrong-case direction and the unknown look target.
        Assert.Equal(new[] { "Invalid argument", "Invalid argument", "Invalid argument", "Object Ghost not found",
            "Position Nowhere not found", "Direction Left not found", "Object Ghost not found" }, errors);
        // None of the bad calls moved Bob from where Npc placed him.
        Assert.True(Pos(mover.objectsToMove["Bob"].transform) == Vector3.zero);
    }

    [Fact]
    public void CharacterControl_HighStepWallSlideAndRamp()
    {
        // The ground reaches x ±20 and z ±5, so the player stays on it in every part of this test.
        Block(new Vector3(0, -.5f, 0), new Vector3(40, 1, 10));
        // A 0.7 rise is higher than the 0.3 step that was climbed in J21, so this block acts as a
        // wall.
        Block(new Vector3(-3.5f, .35f, 0), new Vector3(1, .7f, 10));             // 0.7 high: over the step height
        Block(new Vector3(0, 2.5f, 2.5f), new Vector3(20, 5, 1));                // wall along x, face at z 2
        var ramp = new GameObject("Ramp").AddComponent<MeshCollider>();          // rises 1.5 from x 2 to 6
        ramp.sharedMesh = new Mesh
        {
            vertices = new[] { new Vector3(2, 0, -5), new Vector3(2, 0, 5), new Vector3(6, 1.5f, 5), new Vector3(6, 1.5f, -5) },
            triangles = new[] { 0, 1, 2, 0, 2, 3 },
        };
        // The Game player is half a unit wide, so its faces are at ±0.25 from its position.
        Game(new Vector3(0, .1f, 0));
        Step();
        player.Move(new Vector2(-1, 0));
        Step(40);
        // The block's face is at x -3: adding half the player's width and the 0.1 skin gives -3 +
        // 0.25 + 0.1 = -2.65, and y stays on the ground.
        Assert.Equal(-2.65f, Pos(player).x, 2);
        Assert.Equal(.1f, Pos(player).y, 2);

        // The input is diagonal: the x part keeps moving while the z part is stopped by the wall
        // at z 2.
        player.Move(new Vector2(1, 1));                                          // into the wall at 45 degrees: slides along it
        Step(30);
        // The stop is z 2 minus half the player's depth and the skin: 2 - 0.25 - 0.1 = 1.65.
        Assert.Equal(1.65f, Pos(player).z, 2);
        Assert.True(Pos(player).x > -1);
        Assert.True(EngineHost.RunUntil(() => Pos(player).x > 4, 60));
        Assert.Equal(1.65f, Pos(player).z, 2);
        // The ramp rises 1.5 over 4 units, a slope of 0.375, so the y above ramp height at x - 2
        // is allowed up to 0.5.
        Assert.InRange(Pos(player).y, (Pos(player).x - 2) * .375f, (Pos(player).x - 2) * .375f + .5f);  // up the ramp
        AssertNoExceptions();
    }

    [Fact]
    public void CameraMovement_SmoothLimitsAndShakeParameters()
    {
        Game();
        player.enabled = false;
        var cm = Cam();
        Step(2);
        // The new room is x 20..40. The camera starts at x 0 and eases right instead of jumping:
        // one frame later it is between 0.01 and 28.
        cm.SmoothSetLimits(new Rect(20, -10, 20, 20));                           // eases to the new room
        Step();
        Assert.InRange(Pos(cm.cam).x, .01f, 28);
        // The end position puts the view's left edge on the new limit x 20, with the default zoom
        // 5.
        Assert.True(EngineHost.RunUntil(() => Pos(cm.cam).x == 20 + 5 * cm.cam.aspect, 300));
        cm.SetLimits(new Rect(-10, 0, 20, 4));                                   // lower than the view: centred on y 2
        Step(2);
        // Limits only 4 high are lower than the view, so the camera centres on y 2; x 0 stays
        // within -10..10.
        Assert.True(Pos(cm.cam) == new Vector3(0, 2, -10));

        var first = cm.ShakeCamera(5, .1f);
        Step(3);
        // The comma in 0,5 is read as a decimal mark, so the shake lasts 0.5. The unreadable x
        // keeps the earlier amplitude of 0.1, which the distance range then confirms.
        var second = cm.ShakeCamera("0,5;x");                                    // decimal comma; a bad amplitude keeps 0.1
        Step(3);
        // Starting a new shake completes the previous task at once, even though its duration of 5
        // had not run out.
        Assert.True(first.IsCompleted);                                          // cut short by the new shake
        Assert.InRange(Vector3.Distance(Pos(cm.cam), new Vector3(0, 2, -10)), 1e-6f, .1001f);
        Step(24);
        // Thirty frames are not enough to finish a 0.5 shake; eight more are.
        Assert.False(second.IsCompleted);
        Assert.True(EngineHost.RunUntil(() => second.IsCompleted, 8));
        AssertNoExceptions();
    }

    [Fact]
    public void PlayerTrigger_3D_TurnedAndScaledZone()
    {
        Game(new Vector3(0, 1.5f, 0));
        player.enabled = false;
        int enter = 0;
        // The box is 4 × 1 × 1 locally. The local y size of 1 is doubled to 2 and then turned onto
        // world x, and the local x size of 4 becomes world y, so the zone spans x -1..1 and y
        // -2..2.
        var zone = Zone<PlayerTrigger_event>(Vector3.zero, new Vector3(4, 1, 1));   // 4 wide, turned upright, doubled
        zone.transform.rotation = Quaternion.Euler(0, 0, 90);
        zone.transform.localScale = new Vector3(1, 2, 1);
        zone.onPlayerEnter = When(() => enter++);
        // The player at (0, 1.5) is already inside the zone when it activates, which counts as the
        // first enter.
        Activate(zone);                                                          // starts inside: counts as an enter
        Assert.Equal(1, enter);
        // (1.1, 0) is outside in x; (0.9, 0) re-enters; (0, 2.1) leaves through the top; (0, -1.9)
        // re-enters near the bottom. The count rises only on enters.
        foreach (var (x, y, count) in new[] { (1.1f, 0f, 1), (.9f, 0f, 2), (0f, 2.1f, 2), (0f, -1.9f, 3) })
        {
            player.transform.position = new Vector3(x, y, 0);
            Step();
            Assert.Equal(count, enter);
        }
    }

    [Fact]
    public void FilterManager_AvailabilityAndCooldown()
    {
        Game();
        player.enabled = false;
        var fm = Filters();
        Step();
        var lie = new InputAction("Lie");
        // SetLie is wired as a plain handler to a standalone action, outside the game's control
        // maps.
        lie.performed += fm.SetLie;
        lie.Press();
        Step();
        // Lie was created unavailable, so the request shows no filter container.
        Assert.False(fm.filtersContainer.activeSelf);                            // not available: refused
        fm.SetParanormal();
        var swap = new InputAction("Switch");
        swap.performed += fm.SwitchFilter;
        // Each case waits frames - 1 frames, then presses on the next frame. The second press
        // follows the first by one frame and is ignored; the third comes ten frames later and is
        // accepted, switching past back to paranormal.
        foreach (var (frames, type) in new[] { (1, FilterManager.FilterType.past), (1, FilterManager.FilterType.past), (10, FilterManager.FilterType.paranormal) })
        {
            Step(frames - 1);                                                    // a switch within 0.1 s of the last input is ignored
            // Releasing before each press makes every press a new performed event.
            swap.Release();
            swap.Press(1f);
            Step();
            AssertFilter(fm, type);
        }

        var clue = Clue("Clue", 4, FilterManager.FilterType.paranormal, DialogueType.SimpleDialogue).GetComponent<Collider2D>();
        fm.SetPast();
        // SetParanormalWithourHidingCursor must notify the clues as well, so the paranormal clue's
        // collider is switched on.
        fm.SetParanormalWithourHidingCursor();                                   // the quick setter tells the clues too
        Assert.True(clue.enabled);
        clue.gameObject.SetActive(false);                                        // a disabled clue no longer listens
        fm.SetPast();
        // While inactive, the clue does not respond to the switch to past, so its collider stays
        // on.
        Assert.True(clue.enabled);
        clue.gameObject.SetActive(true);                                         // and catches up when enabled again
        // On reactivation it applies the current filter, past, and its paranormal collider turns
        // off.
        Assert.False(clue.enabled);
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.filter, 15));
        // Turning the filter off and on again within two frames must not leave it stuck out of
        // filter mode or with its camera off.
        fm.SetNone();                                                            // off, then on again within the delay
        Step(2);
        fm.SetParanormal();
        Step(20);
        Assert.Equal(GameManager.GameMode.filter, gm.Mode);
        Assert.True(fm.filterCamera.gameObject.activeSelf);
        AssertNoExceptions();
    }

    [Fact]
    public void FilterPosition_StickCastAndClickRules()
    {
        Setup();
        player.enabled = false;
        Dialogues();
        var pm = gm.picturesManager;
        pm.Initialize();
        var fm = Filters();
        Clue("Far", -.9f, FilterManager.FilterType.paranormal, DialogueType.CenterBox);
        Clue("Near", .6f, FilterManager.FilterType.paranormal, DialogueType.SimpleDialogue);
        // The past clue is nearer the lens's centre than either paranormal one, but it is disabled
        // under paranormal, so it cannot be chosen.
        Clue("Other", .2f, FilterManager.FilterType.past, DialogueType.Dialogue);  // its collider is off under paranormal
        var lens = fm.filtersContainer.GetComponentInChildren<FilterPosition>(true);
        var cast = new InputAction("Cast");
        // Cast is sent straight to the lens through a standalone action.
        cast.performed += lens.FilterEventCast;
        var aim = GameSetup.Controls.FindAction("Move");                         // moves the lens in filter mode
        Step();
        // With gamepad input the lens is placed at the view's centre instead of following the
        // mouse.
        gm.InputType = GameManager.InputTypeEnum.gamepad;

        fm.SetParanormal();
        // A cast right after the filter shows, before filter mode is reached, does nothing.
        cast.Press();                                                            // too soon after the lens shows
        Step();
        Assert.True((Vector2)Pos(lens) == Vector2.zero);                         // a pad starts it at the view's centre
        Assert.False(DialogueManager.InDialogue);
        cast.Release();
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.filter, 15));
        cast.Press();
        Step(2);
        // From the centre, Near at 0.6 is closer than Far at 0.9, so its simple dialogue starts.
        Assert.Same(gm.simpleDialogueManager, DialogueManager.activeDialogue);   // the nearest matching clue
        Step(10);
        // The dialogue keeps the game in dialogue mode even as the filter view closes around it.
        Assert.Equal(GameManager.GameMode.dialogue, gm.Mode);                    // leaving the filter does not end it
        EndDialogue();
        cast.Release();

        fm.SetParanormal();
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.filter, 15));
        // Holding Move right in filter mode moves the lens, not the player.
        aim.Press(new Vector2(1, 0));
        Step(5);
        Assert.InRange(Pos(lens).x, .05f, 1);                                   // eases in
        Step(60);
        // The lens stops 5 screen pixels short of the canvas's right edge, expressed as a share of
        // the canvas width.
        Assert.Equal(lens.canvas.rect.width * (.5f - 5f / Screen.width), Pos(lens).x, 4);  // stays on the canvas
        fm.SetNone();
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.exploration, 15));
        Input.MoveMouse(new Vector3(852, 540));                                  // over the far clue
        Input.ReleaseMouseButton(0);
        Step(2);
        // The mouse click lands over the far clue, but the game is in exploration, so no dialogue
        // starts.
        Assert.False(DialogueManager.InDialogue);                                // clicks count in filter mode only

        var found = Clue("Found", 3, FilterManager.FilterType.paranormal, DialogueType.Dialogue);
        Pictured(pm, found);
        found.dialogue.hasCondition = true;                                      // its dialogue's condition does not hold
        found.dialogue.condtion = new Condition { variableA = "Flags.never" };
        fm.SetParanormal();
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.filter, 15));
        // OnClick is called directly to simulate a click on the clue in filter mode.
        found.OnClick();
        Step(120);
        // The picture is still added, but the dialogue's condition on Flags.never fails, so no
        // dialogue starts and the game returns to exploration as the filter view closes.
        Assert.Contains("Found", pm.availablePictures.Values);
        Assert.False(DialogueManager.InDialogue);
        Assert.False(fm.filterCamera.gameObject.activeSelf);
        Assert.Equal(GameManager.GameMode.exploration, gm.Mode);                 // out of filter mode as the view is
        AssertNoExceptions();
    }

    [Fact]
    public void InterractionManager_PressReleaseAndTargets()
    {
        Game();
        player.enabled = false;
        player.LookDirection = IMovable.Direction.right;
        Dialogues();
        var im = Interactions();
        var bob = Npc("Bob", 1.5f);
        Activate(bob);
        // A separate action asset lets the test press Interact itself, while the InputManager
        // forwards it to im.Interact in exploration mode only.
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var interact = asset.AddActionMap("Player").AddAction("Interact");
        var inputs = New<InputManager>(parent: gm);                               // sends the held action every frame in exploration
        inputs.actionAsset = asset;
        var onInteract = new UnityEngine.Events.UnityEvent<InputAction>();
        onInteract.AddListener(im.Interact);
        // One input entry with a single event for exploration, whose actionEvent calls
        // im.Interact.
        inputs.inputs.Add(new InputManager.Input { events = new() { new() { gameMode = GameManager.GameModeMask.exploration, actionEvent = onInteract } } });
        Activate(inputs);
        Step(2);

        interact.Press();
        Step(3);
        // Holding Interact for three frames starts nothing; the dialogue begins only after
        // release.
        Assert.False(DialogueManager.InDialogue);                                 // acts on release
        interact.Release();
        Step();
        Assert.Same(gm.dialogueManager, DialogueManager.activeDialogue);
        EndDialogue();

        var gate = New<SceneGate>("Door");
        gate.targetScene = "Town";
        interact.Press();
        Step();
        // Changing the target while the button is held cancels that press, so the release does not
        // trigger the gate and the save's scene stays empty.
        im.Gate = gate;                                                           // a new target drops the press held before it
        interact.Release();
        Step();
        Assert.Equal("", gm.saveManager.save.scene);
        im.Gate = null;
        Step();
        // Clearing the gate makes Bob the target again, shown by prompt state 2.
        Assert.Equal(2, im.interractPrompt.GetInteger("State"));
        bob.gameObject.SetActive(false);
        Step();
        // A deactivated NPC is dropped as a target, and calling Interact with no target starts
        // nothing.
        Assert.Null(im.currenDialogueStarter);
        Assert.Equal(0, im.interractPrompt.GetInteger("State"));
        im.Interact();
        Assert.False(DialogueManager.InDialogue);
        AssertNoExceptions();
    }

    [Fact]
    public void SceneGate_SpawnInsideAndUnknownScene()
    {
        Game(new Vector3(5, .1f, 0));
        player.enabled = false;
        TransitionScreen();
        // The gate sits at x 5, where the player already stands, and points to a scene with no
        // builder.
        var gate = Gate("ToNowhere", 5, "Nowhere", "");
        Assert.True(EngineHost.RunUntil(() => gm.Mode == GameManager.GameMode.exploration, 60));
        // Being inside the gate when it appears does not trigger it; the player must leave and
        // come back.
        Assert.Equal("", gm.saveManager.save.scene);                              // arriving inside a gate does not use it
        player.transform.position = new Vector3(3, .1f, 0);
        Step();
        player.transform.position = new Vector3(5, .1f, 0);
        // Re-entering logs a single error for the missing scene, and nothing changes: the mode
        // stays exploration, nothing loads, and the gate still exists.
        Assert.Equal(new[] { "Scene Nowhere doesn't exist" }, ErrorsOf(() => Step(40)));           // refused: nothing moves
        Assert.Equal(GameManager.GameMode.exploration, gm.Mode);
        Assert.False(gm.IsLoading);
        Assert.True(gate);
        // The spawn is 2 units left of the gate, and with no ground below it keeps the gate's own
        // height of 1.
        Assert.True(gate.SpawnPosition() == new Vector3(3, 1, 0));                // no ground under it: its projector
        AssertNoExceptions();
    }

    [Fact]
    public void CameraPath_NodesSegmentsAndExit()
    {
        Game();
        player.enabled = false;
        var cm = Cam();
        var path = New<CameraPath>();
        // With usePlayer off the path follows the given target, starting at x -50, far from both
        // nodes.
        path.usePlayer = false;
        path.target = new GameObject("Target").transform;
        path.target.position = new Vector3(-50, 0, 0);
        // Nodes at x 0 (reach 1, zoom 3) and x 4 (reach 0.5, zoom 7).
        path.nodes = new List<PathTrigger<float>.Node> { new(Vector3.zero, 1, 3f), new(new Vector3(4, 0, 0), .5f, 7f) };
        Activate(path);
        Step(2);
        // Away from the path, the camera keeps the default zoom of 5.
        Assert.Equal(5, cm.cam.orthographicSize);
        // past the end node but in its reach: its data; beyond the segment's narrowing reach: left, the zoom stays;
        // before the first node: its data.
        foreach (var (x, y, zoom) in new[] { (5f, 0f, 7f), (2f, 2.5f, 7f), (-2.5f, 0f, 3f) })
        {
            path.target.position = new Vector3(x, y, 0);
            // Each case waits up to 120 frames for the zoom to reach its expected value, then ten
            // more frames check that it holds there.
            Assert.True(EngineHost.RunUntil(() => System.Math.Abs(cm.cam.orthographicSize - zoom) < 1e-4f, 120));
            Step(10);
            Assert.Equal(zoom, cm.cam.orthographicSize, 4);
        }
    }
}
