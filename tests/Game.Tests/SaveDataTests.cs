/*
 * Exercises the save system through xUnit facts. Each fact boots a GameManager and its
 * SaveManager, writes typed variables, and reads them back through the Has* readers, JSON round
 * trips, the expression solvers, Condition evaluation, SetVariable elements and the Savable
 * wrappers. Other facts load an ObjectManager in the built scene "Hall" or check ScreenShotManager
 * PNG output. The facts share helpers: Boot and BootWithVariables seed state, AddHall must
 * register the scene before LoadScene, and FillScreen paints a known pixel pattern that Png reads
 * back from disk. Seven facts also call AssertNoExceptions at their end.
 */
using System.Collections.Generic;
using System.IO;
using SaveSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static SaveSystem.ExpressionSolver;
using VT = SaveSystem.VariableType;
using TT = Condition.TestType;

public class SaveDataTests : GameTest
{
    /// <summary>A GameManager (EventSystem child) with its SaveManager, awake.</summary>
    static SaveManager Boot(System.Action<GameManager> wire = null)
    {
        var gm = New<GameManager>();
        gm.eventSystem = New<EventSystem>(parent: gm);
        gm.saveManager = New<SaveManager>(parent: gm);
        // wire runs before activation, so a caller can attach extra children, such as a
        // FilterManager, that already exist when the GameManager wakes.
        wire?.Invoke(gm);
        // The EventSystem and SaveManager are passed ahead of the GameManager that owns them.
        Activate(gm.eventSystem, gm.saveManager, gm);
        Step(); // lets the scene start (an async void xunit waits for) finish
        return gm.saveManager;
    }

    /// <summary>
    /// Builds a leaf condition. The test defaults to equal, and variableB stays null when omitted.
    /// </summary>
    static Condition Simple(VT type, string a, TT test = TT.equal, string b = null)
        => new Condition { variableType = type, variableA = a, testType = test, variableB = b };

    /// <summary>
    /// Builds an inner node that joins two conditions with an operator and leaves the leaf fields
    /// at their defaults.
    /// </summary>
    static Condition Complex(Condition a, LogicalOperator op, Condition b)
        => new Condition { conditionA = a, logicalOperator = op, conditionB = b };

    [Fact]
    public void J08_SaveVariables()
    {
        var sm = Boot();
        // A name-only write stores a Null-typed entry. It is later found both as a variable and as
        // member "n1" of domain "Nodes.Intro".
        sm.SetVariable("Nodes.Intro.n1");
        sm.SetVariable("gold", 12.5f);
        sm.SetVariable("hero", "Bob");
        sm.SetVariable("door.open", true);
        sm.SetVariable("pos", new Vector3(1.5f, -2, 3));
        sm.SetVariable("size", new Vector2(4, 5));
        sm.SetVariable("quat", new Vector4(1, 2, 3, 4.25f));
        Assert.True(sm.HasNumber("gold", out var gold) && gold == 12.5f);
        Assert.True(sm.HasString("hero", out var hero) && hero == "Bob");
        Assert.True(sm.HasBool("door.open", out var open) && open);
        // A Vector2 is read back as a Vector4 with z and w set to zero.
        Assert.True(sm.HasVector("size", out var size) && size == new Vector4(4, 5, 0, 0));
        Assert.True(sm.HasVariable("Nodes.Intro.n1", out var node) && node.type == VT.Null);
        Assert.True(sm.HasDomain("Nodes.Intro", out var visited));
        // HasDomain lists the name parts that follow the domain prefix.
        Assert.Equal(new[] { "n1" }, visited);

        sm.save.scene = "Hall";
        var json = JsonUtility.ToJson(sm.save);
        // Vectors serialize as one string with all four components at four decimals, so the
        // Vector3 gains a w of 0.
        Assert.Contains("\"(1.5000, -2.0000, 3.0000, 0.0000)\"", json);
        var back = JsonUtility.FromJson<Save>(json);
        Assert.Equal("Hall", back.scene);
        Assert.True(back.HasNumber("gold", out gold) && gold == 12.5f);
        Assert.True(back.HasString("hero", out hero) && hero == "Bob");
        Assert.True(back.HasBool("door.open", out open) && open);
        Assert.True(back.HasVector("pos", out var pos) && pos == new Vector4(1.5f, -2, 3, 0));
        Assert.True(back.HasVector("quat", out var quat) && quat.w == 4.25f);
        Assert.True(back.HasVariable("Nodes.Intro.n1", out node) && node.type == VT.Null);
        float loadedGold = 0;
        var loadedPos = Vector3.zero;
        // LoadFromSaveValue fills the receiver from the named variable in the live save, not from
        // the deserialized copy held in back.
        loadedGold.LoadFromSaveValue("gold");
        loadedPos.LoadFromSaveValue("pos");
        Assert.Equal((12.5f, new Vector3(1.5f, -2, 3)), (loadedGold, loadedPos));

        // With no "coins" entry yet, the SavableInt seeds it with 3. Setting Value writes through,
        // so a new SavableInt with default 0 then reads 7.
        var coins = new SavableInt(3, "coins");
        Assert.Equal(3, (int)coins);
        Assert.True(sm.HasNumber("coins", out var c) && c == 3);
        coins.Value = 7;
        Assert.Equal(7, new SavableInt(0, "coins").Value);

        var characters = New<CharactersManager>();
        // The initial values reach the save under the domain "Characters" once the manager is
        // activated.
        characters.charactersMetAndCardDrawn.initialValues.Add("Alice", true);
        Activate(characters);
        Assert.True(sm.HasBool("Characters.Alice", out var drawn) && drawn);
        Assert.True(characters.CharacterCardsKnown("Alice"));
        AssertNoExceptions();
    }

    [Fact]
    public void J09_ExpressionsAndConditions()
    {
        var sm = Boot();
        sm.SetVariable("gold", 12);
        sm.SetVariable("price", 2.5f);
        sm.SetVariable("met", true);
        sm.SetVariable("hero", "Bob");
        sm.SetVariable("pos", new Vector3(1, 2, 3));
        // Multiplication binds before subtraction, and the int gold reads as a number: 12 - 2.5*2
        // = 7.
        Assert.Equal(7f, SolveFloatExpression("gold - price*2"));
        // pos.y reads one component, and a value next to a parenthesis multiplies: 2 * (1.5+0.75)
        // = 4.5.
        Assert.Equal(4.5f, SolveFloatExpression("pos.y(1.5+0.75)"));
        Assert.True(SolveBoolExpression("met and !false"));
        Assert.Equal("Hi Bob!", SolveStringExpression("\"Hi \" + hero + \"!\""));
        // Vector literals use semicolons, and scalar multiplication is per component: (1,2,3)*3
        // gives (3,6,9), with w left at 0.
        Assert.Equal(new Vector4(3, 6, 9, 0), SolveVectorExpression("pos*[3;3;3]"));
        // The right side is an expression: 12 >= 2.5*4 = 10 holds.
        var rich = Simple(VT.Number, "gold", TT.greaterOrEqual, "price*4");
        // A Condition converts implicitly to bool and is evaluated at that moment.
        Assert.True(Complex(rich, LogicalOperator.and, Simple(VT.Bool, "met")));

        // A dialogue's SetVariable element spends 5 gold.
        var set = ScriptableObject.CreateInstance<SetVariable>();
        set.variable = "gold";
        // substract is the enum member's own spelling.
        set.numberOperation = SetVariable.NumberOperation.substract;
        set.value = "price*2";
        // gold becomes 12 - 2.5*2 = 7.
        set.RunSetVariable();
        Assert.True(sm.HasNumber("gold", out var gold) && gold == 7);
        // rich is re-evaluated against the new gold, and 7 >= 10 fails.
        Assert.False(rich);
        AssertNoExceptions();
    }

    /// <summary>Builds scene "Hall": an ObjectManager keeping a door and a crate, and a DebugResetSave.</summary>
    static void AddHall() => SceneManager.AddBuildScene("Hall", () =>
    {
        // The builder runs on each load of "Hall", so every load creates fresh Door and Crate
        // objects.
        var om = New<ObjectManager>();
        om.items.Add("Door", new ObjectManager.Item { item = new GameObject("Door") });
        om.items.Add("Crate", new ObjectManager.Item { item = new GameObject("Crate") });
        // The crate starts at z 5, which becomes its first recorded position.
        om.items["Crate"].item.transform.position = new Vector3(0, 0, 5);
        Activate(om, New<DebugResetSave>());
    });

    /// <summary>
    /// Looks up through ObjectManager.Instance on each call, so after a reload it returns the new
    /// scene's objects.
    /// </summary>
    static GameObject Item(string name) => ObjectManager.Instance.items[name].item;

    [Fact]
    public void J12_PersistentObjects()
    {
        var sm = Boot();
        AddHall();
        SceneManager.LoadScene("Hall");
        // On first load each item's state is recorded under Objects.<scene>.<item>.visible and
        // .position.
        Assert.True(sm.HasBool("Objects.Hall.Door.visible", out var visible) && visible);
        Assert.True(sm.HasVector("Objects.Hall.Crate.position", out var pos) && pos == new Vector4(0, 0, 5, 0));

        // Parameters are one string split on semicolons: name;bool for visibility and name;x;y;z
        // for position.
        ObjectManager.Instance.SetVisible("Door;false");
        ObjectManager.Instance.SetPosition("Crate;1.5;2;0");
        Assert.False(Item("Door").activeSelf);
        // The reload rebuilds the door as active, yet the saved hidden state and crate position
        // are applied again.
        SceneManager.LoadScene("Hall");
        Assert.False(Item("Door").activeSelf);
        Assert.Equal(new Vector3(1.5f, 2, 0), Item("Crate").transform.position);

        ObjectManager.Instance.Show("Door");
        Assert.True(sm.HasBool("Objects.Hall.Door.visible", out visible) && visible);
        ObjectManager.Instance.Hide("Door");
        Assert.False(Item("Door").activeSelf);

        Step();
        sm.SetVariable("gold", 5);
        ObjectManager.Instance.Show("Door");
        // The test expects the reset to drop gold and to leave the door's visible entry false,
        // even though Show set it true just before.
        Object.FindObjectsByType<DebugResetSave>(FindObjectsSortMode.None)[0].ResetSave();
        Assert.False(sm.HasVariable("gold"));
        Assert.True(sm.HasBool("Objects.Hall.Door.visible", out visible) && !visible);
        AssertNoExceptions();
    }

    /// <summary>A screen-sized render texture, active, whose pixel (x, y) is (x, y, 7) mod 256.</summary>
    static void FillScreen()
    {
        // x and y are cast to byte, so the pattern repeats every 256 pixels. Pixel (200, 100)
        // holds (200, 100, 7).
        int w = Screen.width, h = Screen.height;
        var src = new Texture2D(w, h);
        var px = new Color[w * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++) px[y * w + x] = new Color32((byte)x, (byte)y, 7, 255);
        src.SetPixels(px);
        RenderTexture.active = new RenderTexture(w, h, 24);
        // CopyTexture needs matching sizes, which is why the render texture takes the screen's
        // width and height.
        Graphics.CopyTexture(src, RenderTexture.active);
    }

    /// <summary>The PNG at Screenshots/name, decoded.</summary>
    Texture2D Png(string name)
    {
        // LoadImage resizes the 1x1 texture to the PNG's size. It returns false on data it cannot
        // decode, which the assert catches.
        var tex = new Texture2D(1, 1);
        Assert.True(tex.LoadImage(File.ReadAllBytes(Path.Combine(dataDir, "Screenshots", name))));
        return tex;
    }

    static ScreenShotManager NewScreenShotManager()
    {
        var m = New<ScreenShotManager>();
        m.filterCamera = New<Camera>("FilterCamera");
        m.filtersContainer = new GameObject("Filters");
        m.paranormalFilter = new GameObject("Paranormal");
        m.pastFilter = new GameObject("Past");
        m.lieFilter = new GameObject("Lie");
        // Single-bit masks for layers 8, 9 and 10. The filter facts expect the filter camera's
        // cullingMask to take exactly these values.
        m.paranormalLayer = 1 << 8;
        m.pastLayer = 1 << 9;
        m.lieLayer = 1 << 10;
        Activate(m);
        return m;
    }

    [Fact]
    public void J13_Screenshots()
    {
        // This fact needs only a FilterManager child, without its own camera or container.
        Boot(gm => gm.filterManager = New<FilterManager>(parent: gm));
        FillScreen();
        var m = NewScreenShotManager();
        m.SaveScreenshot("Shot");
        // Saving the same name twice does not overwrite. The second file becomes "Shot 1.png", and
        // both files hold identical pixels.
        m.SaveScreenshot("Shot");
        // The PNG files are read only after this Step.
        Step();
        var shot = Png("Shot.png");
        Assert.Equal((Screen.width, Screen.height), (shot.width, shot.height));
        // Pixel (200, 100) still holds its coordinates as red and green, so the screenshot has no
        // flip or offset.
        Assert.Equal(new Color32(200, 100, 7, 255), (Color32)shot.GetPixels(200, 100, 1, 1)[0]);
        Assert.Equal(shot.GetPixels(), Png("Shot 1.png").GetPixels());

        m.SetParanormal();
        // A filter button turns on the container, the filter camera and its own filter, and sets
        // the mask to that filter's layer.
        Assert.True(m.filtersContainer.activeSelf && m.filterCamera.gameObject.activeSelf && m.paranormalFilter.activeSelf);
        Assert.Equal(1 << 8, m.filterCamera.cullingMask);
        m.SetLie();
        // Choosing another filter turns off the one before.
        Assert.True(m.lieFilter.activeSelf && !m.paranormalFilter.activeSelf);
        Assert.Equal(1 << 10, m.filterCamera.cullingMask);
        m.SetFiltersNone();
        Assert.False(m.filtersContainer.activeSelf || m.filterCamera.gameObject.activeSelf);
        AssertNoExceptions();
    }

    [Fact]
    public void SaveReadsOnlyTheirTypeAndDomainsMatchWholeSegments()
    {
        var sm = Boot();
        // Each write stores a type other than the one read below, so every reader fails.
        sm.SetVariable("gold", "12");
        sm.SetVariable("flag", 1);
        sm.SetVariable("pos");
        // On a type mismatch each reader returns false with a default value: 0, false, "" or
        // Vector4.zero.
        Assert.False(sm.HasNumber("gold", out var f) || f != 0);
        Assert.False(sm.HasBool("flag", out var b) || b);
        Assert.False(sm.HasString("pos", out var text) || text != "");
        Assert.False(sm.HasVector("gold", out var v) || v != Vector4.zero);

        // Creating a Null entry keeps an existing value; a typed write replaces it.
        sm.AddSaveVariable("gold");
        sm.SetVariable("gold");
        Assert.True(sm.HasString("gold", out text) && text == "12");
        // AddSaveVariable with a typed SaveValue does replace the entry, here with the number 3.
        sm.AddSaveVariable("gold", new SaveValue(3));
        Assert.True(sm.HasNumber("gold", out f) && f == 3);

        sm.SetVariable("quest.door.open", true);
        sm.SetVariable("quests.x", true);
        sm.SetVariable("quest", true);
        // Domains match whole dot segments. "quests.x" is not under "quest", and the bare "quest"
        // entry is not a member of its own domain.
        Assert.True(sm.HasDomain("quest", out var names));
        Assert.Equal(new[] { "door.open" }, names);
        Assert.True(sm.HasDomain("quest.door"));
        // On no match the out list is empty rather than null, since names.Count is read.
        Assert.False(sm.HasDomain("ques", out names) || names.Count > 0);

        // Numbers keep four decimals in the current culture; a Save can be rebuilt from its JSON.
        sm.SetVariable("ratio", 1.23456f);
        var json = JsonUtility.ToJson(sm.save);
        Assert.Contains("\"1,2346\"", json);
        Assert.True(new Save(json).HasNumber("ratio", out f) && f == 1.2346f);
        // Parsing accepts both a comma and a point as the decimal separator.
        Assert.True(new Save(json.Replace("1,2346", "1.2346")).HasNumber("ratio", out f) && f == 1.2346f);
    }

    enum Mood { Calm, Angry, Sad }

    [Fact]
    public void SavablesSeedOnFirstReadAndFallBackOnOtherTypes()
    {
        var sm = Boot();
        // An enum is stored as a number: Angry is index 1.
        var mood = new SavableEnum<Mood>(Mood.Angry, "mood");
        Assert.Equal(Mood.Angry, (Mood)mood);
        Assert.True(sm.HasNumber("mood", out var stored) && stored == 1);
        mood.Value = Mood.Sad;
        Assert.Equal(Mood.Sad, new SavableEnum<Mood>(Mood.Calm, "mood").Value);

        sm.SetVariable("n", 2.9f);
        sm.SetVariable("s", "hi");
        sm.SetVariable("v4", new Vector4(1, 2, 3, 4));
        // A float read as an int is truncated, so 2.9 gives 2 rather than 3.
        Assert.Equal(2, new SavableInt(0, "n").Value);
        // A Vector4 read as a Vector2 keeps x and y.
        Assert.Equal(new Vector2(1, 2), new SavableVector2(Vector2.zero, "v4").Value);
        // When the stored type differs, the wrapper returns its type's default (false, "", 0 or
        // zero), not the seed passed in.
        Assert.False(new SavableBool(true, "n").Value);
        Assert.Equal("", new SavableString("x", "n").Value);
        Assert.Equal(0f, new SavableFloat(5, "s").Value);
        Assert.Equal(Vector3.zero, new SavableVector3(Vector3.one, "n").Value);
        // With save set to true, the wrapper reads through its savable, which gives 2 from the
        // stored 2.9.
        Assert.Equal(2, new TogglableSavable<SavableInt, int> { save = true, savable = new SavableInt(3, "n") }.Value);

        // Each list element is stored as a Null entry named Pictures.<element>. The Values setter
        // replaces the whole list.
        var list = new SavableStringList { domain = "Pictures", initialValues = new List<string> { "cat", "dog" } };
        list.Initialize();
        list.Add("owl");
        list.Remove("dog");
        Assert.Equal(new[] { "cat", "owl" }, list.Values);
        Assert.True(sm.HasVariable("Pictures.owl", out var owl) && owl.type == VT.Null);
        list.Values = new List<string> { "bat" };
        Assert.Equal(new[] { "bat" }, list.Values);

        // Keys are stored under the Met domain. ClearStringList removes the whole domain, not only
        // its values.
        var met = new SavableDictionnaryStringBool { domain = "Met", initialValues = new SerializedDictionary<string, bool> { ["Ann"] = false } };
        met.Initialize();
        met.SetValue("Ann", true);
        met.Add("Bo", false);
        Assert.True(met.HasKey("Ann", out var ann) && ann);
        Assert.Equal(new[] { "Ann", "Bo" }, met.Keys);
        met.Remove("Ann");
        Assert.False(met.HasKey("Ann"));
        met.ClearStringList();
        Assert.False(sm.HasDomain("Met"));
        AssertNoExceptions();
    }

    /// <summary>
    /// Seeds one variable of each type plus the Null entry "seen" for the expression and condition
    /// facts.
    /// </summary>
    static SaveManager BootWithVariables()
    {
        var sm = Boot();
        sm.SetVariable("gold", 12);
        sm.SetVariable("pos", new Vector3(1, 2, 3));
        sm.SetVariable("flag", true);
        sm.SetVariable("off", false);
        sm.SetVariable("hero", "Bob");
        sm.SetVariable("seen");
        return sm;
    }

    [Fact]
    public void FloatExpressionsKeepPrecedenceAndReadOnlyNumbers()
    {
        BootWithVariables();
        var cases = new Dictionary<string, float>
        {
            ["((1 + 2))*2"] = 6, ["10-2-3"] = 5, ["12/4/3"] = 1, ["(2+3)(1+1)"] = 10, ["2-3*-4"] = 14, ["-3+1"] = -2,
            ["unknown+1"] = 1, ["hero+1"] = 1,
        };
        // Subtraction and division associate left: 10-2-3 = 5 and 12/4/3 = 1. Adjacent groups
        // multiply, and a minus after an operator is unary. Unknown or string variables read as 0.
        foreach (var c in cases) Assert.True(c.Value == SolveFloatExpression(c.Key), c.Key);
    }

    [Fact]
    public void BoolAndStringExpressionsReadOnlyTheirTypes()
    {
        BootWithVariables();
        // ^ and XOR both mean xor, and keywords ignore case. "true or false and false" gives
        // false: (true or false) and false, so and does not bind tighter than or. The Null entry
        // "seen" reads as false.
        var cases = new Dictionary<string, bool>
        {
            ["flag && off"] = false, ["flag || off"] = true, ["flag ^ flag"] = false, ["flag XOR off"] = true,
            ["TRUE AND flag"] = true, ["true or false and false"] = false, ["(flag or off) and !off"] = true,
            ["!(flag and off)"] = true, ["!unknown"] = false, ["seen"] = false,
        };
        foreach (var c in cases) Assert.True(c.Value == SolveBoolExpression(c.Key), c.Key);
        // A number read as a string yields "", and so does the unknown variable, so the result is
        // empty.
        Assert.Equal("", SolveStringExpression("gold + unknown"));
    }

    [Fact]
    public void VectorExpressionsWorkComponentWise()
    {
        BootWithVariables();
        var cases = new Dictionary<string, Vector4>
        {
            ["[1.5; 2; 3; 4]"] = new Vector4(1.5f, 2, 3, 4), ["[pos.x; gold*2]"] = new Vector4(1, 24, 0, 0),
            ["2[1;2]"] = new Vector4(2, 4, 0, 0), ["[1;2]+[3;4]*[2;2]"] = new Vector4(7, 10, 0, 0),
            ["([1;2]+[1;1])*2"] = new Vector4(4, 6, 0, 0), ["[1;-2]+[1;1]"] = new Vector4(2, -1, 0, 0),
            ["[4;6]/[0;2]"] = new Vector4(0, 3, 0, 0), ["-[1;2]+[3;3]"] = new Vector4(2, 1, 0, 0),
            ["[(1+2);3]"] = new Vector4(3, 3, 0, 0), ["[1;(2+3)]"] = new Vector4(1, 5, 0, 0),
        };
        // Missing components are zero. * binds before +, so [1;2]+[3;4]*[2;2] = (7,10). Division
        // by a zero component gives 0 here: [4;6]/[0;2] = (0,3). A leading minus negates the whole
        // vector.
        foreach (var c in cases) Assert.True(c.Value == SolveVectorExpression(c.Key), c.Key);
    }

    [Fact]
    public void ConditionsTestEachTypeAndCombine()
    {
        BootWithVariables();
        // The Null type tests only whether the variable exists.
        Assert.True(Simple(VT.Null, "seen"));
        Assert.False(Simple(VT.Null, "seen", TT.notEqual));
        Assert.True(Simple(VT.Null, "unknown", TT.greater));
        // Each tuple pairs a test with a right side that passes and one that fails for gold 12.
        // For example, greater passes against 11.5 but fails against 12.
        var numbers = new[] { (TT.equal, "12", "11"), (TT.notEqual, "11", "12"), (TT.greater, "11.5", "12"), (TT.greaterOrEqual, "12", "12.5"), (TT.less, "gold+1", "gold"), (TT.lessOrEqual, "12", "11") };
        foreach (var (test, t, f) in numbers)
        {
            Assert.True(Simple(VT.Number, "gold", test, t), test + t);
            Assert.False(Simple(VT.Number, "gold", test, f), test + f);
        }
        // String right sides need quoted literals. greater is expected to be false for strings.
        Assert.True(Simple(VT.String, "hero", TT.equal, "\"Bob\""));
        Assert.True(Simple(VT.String, "hero", TT.notEqual, "\"Al\""));
        Assert.False(Simple(VT.String, "hero", TT.greater, "\"Al\""));
        // Without variableB, a Bool condition evaluates variableA as an expression. notEqual
        // negates it, and less yields false.
        Assert.True(Simple(VT.Bool, "flag and !off"));
        Assert.True(Simple(VT.Bool, "off", TT.notEqual));
        Assert.False(Simple(VT.Bool, "flag", TT.less));
        Assert.True(Simple(VT.Vector, "pos", TT.equal, "[1;2;3]"));
        Assert.True(Simple(VT.Vector, "pos", TT.notEqual, "pos*2"));
        Assert.False(Simple(VT.Vector, "pos", TT.less, "pos*2"));
        // Clearing y drops that component from the comparison. (1,2,3) then matches (1,5,3) on x
        // and z.
        var xz = Simple(VT.Vector, "pos", TT.equal, "[1;5;3]");
        xz.y = false;
        Assert.True(xz);

        Condition yes = Simple(VT.Bool, "true"), no = Simple(VT.Bool, "false");
        Assert.False(Complex(yes, LogicalOperator.and, no));
        Assert.True(Complex(no, LogicalOperator.or, yes));
        Assert.True(Complex(yes, LogicalOperator.xor, no));
        Assert.False(Complex(yes, LogicalOperator.xor, yes));

        // Elements added one by one: ((false or true) and true) and true.
        var chain = Simple(VT.Bool, "false");
        // Each call wraps the current condition as the first side of a new node. Only the first
        // node's operator is set to or; the later nodes keep and.
        chain.AddConditionElement();
        (chain.logicalOperator, chain.conditionB) = (LogicalOperator.or, yes);
        chain.AddConditionElement();
        chain.conditionB = yes;
        chain.AddConditionElement();
        chain.conditionB = yes;
        Assert.True(chain);
    }

    [Fact]
    public void SetVariableElementMissingValuesAndVectorOperations()
    {
        var sm = BootWithVariables();
        // Creates a fresh SetVariable element on each run and applies one operation to the live
        // save.
        void Run(VT type, string variable, string value, SetVariable.NumberOperation op)
        {
            var set = ScriptableObject.CreateInstance<SetVariable>();
            (set.type, set.variable, set.value, set.numberOperation) = (type, variable, value, op);
            set.RunSetVariable();
        }
        // A missing number starts from 0; vectors divide (a zero divisor component counts as 1) and multiply per component.
        Run(VT.Number, "fresh", "4", SetVariable.NumberOperation.multiply);
        // The missing number starts at 0, so multiplying by 4 leaves 0.
        Assert.True(sm.HasNumber("fresh", out var f) && f == 0);
        Run(VT.Vector, "pos", "[2;0;2]", SetVariable.NumberOperation.divide);
        // A zero divisor component counts as 1: (1,2,3)/(2,0,2) = (0.5,2,1.5).
        Assert.True(sm.HasVector("pos", out var pos) && pos == new Vector4(0.5f, 2, 1.5f, 0));
        Run(VT.Vector, "pos", "[2;3]", SetVariable.NumberOperation.multiply);
        // Missing components of [2;3] are 0, so z drops to 0: (0.5,2,1.5)*(2,3,0) = (1,6,0).
        Assert.True(sm.HasVector("pos", out pos) && pos == new Vector4(1, 6, 0, 0));
    }

    [Fact]
    public void ObjectManagerRefusesBadParametersAndReseedsOtherTypes()
    {
        var sm = Boot();
        // These entries hold the wrong types. The load ignores them and records the scene's real
        // state again.
        sm.SetVariable("Objects.Hall.Door.visible", "no");
        sm.SetVariable("Objects.Hall.Crate.position", 4);
        AddHall();
        SceneManager.LoadScene("Hall");
        Assert.True(Item("Door").activeSelf);
        Assert.True(sm.HasBool("Objects.Hall.Door.visible", out var visible) && visible);
        Assert.True(sm.HasVector("Objects.Hall.Crate.position", out var pos) && pos == new Vector4(0, 0, 5, 0));

        var om = ObjectManager.Instance;
        // A missing value and an unparseable bool are both refused.
        foreach (var bad in new[] { "Door", "Door;maybe" }) om.SetVisible(bad);
        // Too few coordinates and non-numeric x, y or z are refused, so the crate stays at
        // (0,0,5).
        foreach (var bad in new[] { "Crate;1;2", "Crate;x;0;0", "Crate;0;y;0", "Crate;0;0;z" }) om.SetPosition(bad);
        Assert.True(Item("Door").activeSelf);
        Assert.Equal(new Vector3(0, 0, 5), Item("Crate").transform.position);
        Step();
        AssertNoExceptions();
    }

    [Fact]
    public void ScreenshotsCropScaleAndLeaveFilterMode()
    {
        var cursor = New<CursorManager>();
        FilterManager filters = null;
        Boot(gm =>
        {
            filters = gm.filterManager = New<FilterManager>(parent: gm);
            filters.filterCamera = New<Camera>("OwnFilterCamera");
            filters.filtersContainer = new GameObject("OwnFilters");
            filters.cursorManager = cursor;
            Activate(filters);
        });
        FillScreen();
        var m = NewScreenShotManager();
        // The rect crops a 30x20 image whose origin pixel is screen pixel (10,5).
        m.SaveScreenshot(new Rect(10, 5, 30, 20), "Crop.png");
        // At scale 0.5, pixel (300,33) samples screen pixel (600,66), which holds (600 mod 256,
        // 66) = (88,66).
        m.SaveScreenshotSize("Half", 0.5f);
        // Without a scale factor the size doubles, so pixel (401,201) samples screen pixel
        // (200,100).
        m.SaveScreenshotSize("Double");
        Step();
        var crop = Png("Crop.png");
        Assert.Equal((30, 20), (crop.width, crop.height));
        Assert.Equal(new Color32(10, 5, 7, 255), (Color32)crop.GetPixels(0, 0, 1, 1)[0]);
        var half = Png("Half.png");
        Assert.Equal((Screen.width / 2, Screen.height / 2), (half.width, half.height));
        Assert.Equal(new Color32(88, 66, 7, 255), (Color32)half.GetPixels(300, 33, 1, 1)[0]);
        var twice = Png("Double.png");
        Assert.Equal((Screen.width * 2, Screen.height * 2), (twice.width, twice.height));
        Assert.Equal(new Color32(200, 100, 7, 255), (Color32)twice.GetPixels(401, 201, 1, 1)[0]);

        // In filter mode an overlay button first leaves the filter manager's own filter.
        GameManager.Instance.Mode = GameManager.GameMode.filter;
        // In filter mode an overlay button turns off the filter manager's own camera and
        // container, and the mode returns to exploration within the RunUntil limit.
        m.SetPast();
        Assert.True(m.pastFilter.activeSelf && m.filterCamera.gameObject.activeSelf);
        Assert.Equal(1 << 9, m.filterCamera.cullingMask);
        Assert.False(filters.filterCamera.gameObject.activeSelf || filters.filtersContainer.activeSelf);
        Assert.True(EngineHost.RunUntil(() => GameManager.Instance.Mode == GameManager.GameMode.exploration, 60));
        AssertNoExceptions();
    }
}
