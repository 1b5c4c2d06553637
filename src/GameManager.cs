/*
 * Holds the game's persistent manager: the current game mode and input type, each with a change
 * event, and the scene-loading sequence. MoveToScene and every Load overload write the target
 * scene and gate into saveManager.save and end in Load(Task). Load(Task) closes the transition
 * screen and holds scene activation until the screen is closed and an optional task has finished.
 * It then places the player at the gate's spawn point and reinitializes triggers and menus.
 * IsLoading guards that sequence against reentry, and Awake either starts a preloaded save or
 * starts the open scene directly.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Cysharp.Threading.Tasks;
using System.Threading.Tasks;
using SaveSystem;
using Yarn.Unity;
using UnityEngine.EventSystems;

public class GameManager : MonoBehaviour
{   
    /// <summary>
    /// Values are single bits that match GameModeMask, so ModeMask casts a mode into a mask with
    /// exactly that one flag set; a new mode needs the same bit in both enums.
    /// </summary>
    public enum GameMode {
        exploration = 1 << 0, 
        dialogue = 1 << 1,
        menu = 1 << 2, 
        phoneMenu = 1 << 3,
        filter = 1 << 4, 
        loading = 1 << 5,
        tutorial = 1 <<6,
        tutorialDialogue = 1<<7,
    }

    [Flags]
    public enum GameModeMask {
        exploration = 1 << 0, 
        dialogue = 1 << 1,
        menu = 1 << 2, 
        phoneMenu = 1 << 3,
        filter = 1 << 4, 
        loading = 1 << 5,
        tutorial = 1<<6,
        tutorialDialogue = 1<<7,
        everything = 0xFF
    }

    /// <summary>
    /// Bit values match InputTypeMaskEnum, so InputTypeMask casts one input type into the mask
    /// holding only that flag, e.g. gamepad 4 becomes mask gamepad.
    /// </summary>
    public enum InputTypeEnum {
        mouseKeyboard = 1 << 0, 
        keyboard = 1 << 1,
        gamepad = 1 << 2,
    }
    
    [Flags]
    public enum InputTypeMaskEnum {
        mouseKeyboard = 1 << 0, 
        keyboard = 1 << 1,
        gamepad = 1 << 2,
        everything = mouseKeyboard | keyboard | gamepad
    }

    GameMode gameMode = GameMode.exploration;
    public GameMode Mode {
        get {
            return gameMode;
        }
        set { 
            if (gameMode != value) {
                Debug.Log("Change game mode to " + value);
                if(gameMode != value) {
                    gameMode = value;
                    // The event fires synchronously inside the setter, so listeners see the new
                    // Mode immediately; the per-frame poll takes the change as seen and does not
                    // raise it again.
                    lastMode = value;
                    GameModeChangeEvent?.Invoke();
                }
            }
        }
        
    }

    public bool InTutorial {
        get {
            return Mode == GameMode.tutorial || Mode == GameMode.tutorialDialogue;
        }
    }

    public void SetGameMode (int gameModeIndex) {
        // The int is cast unchanged, so callers pass a bit value such as 4 for menu, not an
        // ordinal such as 2.
        Mode = (GameMode)gameModeIndex;
    }

    public void SetGameMode (string gameModeName) {
        GameMode newMode = GameMode.exploration;
        // TryParse matches names case-sensitively and also accepts numeric strings; on failure
        // Mode keeps its value.
        if (Enum.TryParse<GameMode>(gameModeName, out newMode)) {
            Mode = newMode;
        }
    }

    public System.Action GameModeChangeEvent;

    bool intialized;
    GameMode lastMode;

    /// <summary>
    /// Polled every frame. The first call only records the mode. It raises GameModeChangeEvent only
    /// when the mode differs from the last one seen (the setter records its own changes), which
    /// catches writes to the backing field that skip the setter, such as the one in Awake.
    /// </summary>
    void CheckModeForEvent() {
        if (!intialized) {
            intialized = true;
            lastMode = Mode;
            return;
        }
        if (lastMode != Mode) {
            lastMode = Mode;
            GameModeChangeEvent?.Invoke();
        }
    }

    [HideInInspector] public GameModeMask ModeMask {
        get {
            return (GameModeMask)Mode;
        }
    }

    InputTypeEnum inputType = InputTypeEnum.mouseKeyboard;
    public InputTypeEnum InputType {
        get {
            return inputType;
        }
        set {
            if (inputType != value) {
                inputType = value;
                InputTypeChangeEvent?.Invoke();
            }
        }
    }

    public InputTypeMaskEnum InputTypeMask {get {return (InputTypeMaskEnum) InputType;}}
    public System.Action InputTypeChangeEvent;

    /// <summary>
    /// A call with only a scene name binds to the MoveToScene(string) overload below, because C#
    /// prefers the candidate that needs no default argument; this one runs only when a gate is
    /// passed.
    /// </summary>
    public async void MoveToScene(string sceneName, string gateName = ""){
        // A request made while a load runs is dropped, as Load drops it, and leaves the save's
        // scene and gate to the running load.
        if (IsLoading) return;
        saveManager.save.scene = sceneName;
        saveManager.save.gate = gateName;
        await Load();
    }

    public Task MoveToScene(string parameters){
        if (IsLoading) return Task.CompletedTask;
        // Example: "Town,NorthGate" gives scene "Town" and gate "NorthGate", while "Town" alone
        // clears the gate. Parts are not trimmed, so a space after the comma stays in the gate
        // name, and text past a second comma is ignored.
        var p = parameters.Split(',');     
        saveManager.save.scene = p[0];
        if (p.Length > 1) {
            saveManager.save.gate = p[1];
        } else {
            saveManager.save.gate = "";
        }
        return Load();
    }

    public async void Load(SaveState saveState, Task awaitTask = null)
    {
        await Load(saveState.save, awaitTask);
    }

    public async Task Load(SaveSystem.Save save, Task awaitTask = null) {
        saveManager.save = new Save(save);

        await Load(awaitTask);
    }

    public bool IsLoading {get;set;}


    public async Task Load(Task awaitTask = null)
    {   
        // A reentrant call while a load is already running returns at once. The requested scene is
        // not queued; MoveToScene leaves the save's scene and gate alone then.
        if (IsLoading) {
            Debug.Log("Loading in process");
            return;
        }
        if (!DoesSceneExist(saveManager.save.scene)) {
            Debug.LogError("Scene " + saveManager.save.scene + " doesn't exist");
            return;
        }
        if (DialogueManager.InDialogue) {
            DialogueManager.activeDialogue.EndDialogue();
        }

        Debug.Log("Loading scene " + saveManager.save.scene);

        IsLoading = true;
        // The property setter raises GameModeChangeEvent at once, so mode-gated listeners see
        // loading before the screen starts closing.
        Mode = GameMode.loading;

        transitionScreenManager.CloseScreen(TransitionScreenManager.TransitionType.Slide, true);
        transitionAnimator.SetBool("Open", false);

        var asyncLoad = SceneManager.LoadSceneAsync(saveManager.save.scene);
        // With activation held back, Unity keeps isDone false, so the wait below in practice ends
        // when the transition screen reports it is no longer open; the old scene stays active
        // meanwhile.
        asyncLoad.allowSceneActivation = false;
        bool completed = false; 
        asyncLoad.completed += (a) => {
            completed = true;
        };

        while(transitionScreenManager.Open && !asyncLoad.isDone) {
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        }

        // A caller's task is awaited only once the screen is covered, so its work runs behind the
        // closed screen and before the new scene activates.
        if (awaitTask != null) {
            await awaitTask;
        }

        asyncLoad.allowSceneActivation = true;
            
        while(!completed) {
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        }

        // These steps run only after activation has completed, so they act on the new scene; an
        // unknown gate name leaves the player where it was.
        MoveToSpawnPoint(saveManager.save.gate);
        characterControl.SnapToGround();

        ResetMenus();

        PlayerTrigger.InitializeAll();
        PlayerTrigger_3D.InitializeAll();

        SceneSetter.SceneStart();

        // Load itself never sets Mode back from loading.
        IsLoading = false;
    }

    void ResetMenus() {
        picturesManager.Initialize();
        cardsAppManager.InitializeCharacterList();
    }

    public void MoveToSpawnPoint(string name) {
        Spawnpoint spawn;
        if (Spawnpoint.activeSpawnPoints.ContainsName(name, out spawn)) {
            characterControl.transform.position = spawn.SpawnPosition();

            // Only left and right change the facing; any other faceDirection keeps the current
            // LookDirection.
            if (spawn.faceDirection == Spawnpoint.FaceDirection.left) {
                characterControl.LookDirection = ObjectMovement.IMovable.Direction.left;
            } else if (spawn.faceDirection == Spawnpoint.FaceDirection.right) {
                characterControl.LookDirection = ObjectMovement.IMovable.Direction.right;
            }

            cameraMovement.InstantToTarget();
        }
    }

    public static bool DoesSceneExist(string name)
    {
        string path;
        return DoesSceneExist(name, out path);
    }

    public static bool DoesSceneExist(string name, out string path)
    {
        if (String.IsNullOrEmpty(name))
        {
            path = null;
            return false;
        }

        for (var i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            var scenePath = SceneUtility.GetScenePathByBuildIndex(i);
            // Example: the build path "Assets/Scenes/Town.unity" has its last '/' at 13 and its
            // last '.' at 18, so Substring(14, 4) yields "Town", and "town" also matches because
            // the compare ignores case.
            var lastSlash = scenePath.LastIndexOf("/");
            var sceneName = scenePath.Substring(lastSlash+1, scenePath.LastIndexOf(".") - lastSlash - 1);

            if (String.Compare(name, sceneName, true) == 0)
            {
                path = scenePath;

                return true;
            }
        }

        path = null;
        return false;
    }

    public SaveSystem.SaveManager saveManager;
    public SaveLoadMenu saveLoadMenu;
    public EventSystem eventSystem;
    public EventSystemHelper eventSystemHelper;
    public CharacterControl characterControl;
    public GameObject UIContainer;
    public CameraMovement cameraMovement;
    public InterractionManager interractionManager;
    public ValueGetterManager valueGetterManager;
    public MusicManager musicManager;
    public FilterManager filterManager;
    public CharactersManager charactersManager;
    public PicturesManager picturesManager;
    public CardsAppManager cardsAppManager;
    public PoltrManager poltrManager;
    public CommandManager commandManager;
    public TransitionScreenManager transitionScreenManager;
    public PauseMenu pauseMenu;
    public LanguageMenu languageMenu;
    public ValidationBox validationBox;
    public DialogueManager dialogueManager;
    public DialogueManager simpleDialogueManager;
    public DialogueManager centerDialogueBoxManager;

    public Animator transitionAnimator;

//Singleton pattern

    public static GameManager Instance {get; private set;}

    void OnEnable()
    {
        if(Instance == null) {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        } else if (Instance != this) {
            Destroy(gameObject);
        }
        
        eventSystem.enabled = true;


    }

    void Awake()
    {
        if(Instance == null) {
            Instance = this;
        } else if (Instance != this) {
            Destroy(gameObject);
            return;
        }

        DialogueManager.activeDialogue = null;
        DontDestroyOnLoad(gameObject);        

        gameMode = GameMode.loading;

        SaveStateReference saveToLoad = SaveStateReference.PreloadSaveStateReference;        
        // The reference is a Unity object, so the check is false for null or destroyed. Load runs
        // synchronously up to its first await, having already built saveManager.save from it, and
        // the reference is then cleared so it is not loaded again.
        if (saveToLoad.saveState) {
            Load(saveToLoad.saveState);
            saveToLoad.saveState = null;
        } else {
            // With no save to load, no Load call will run SceneSetter.SceneStart, so it is called
            // here for the scene already open.
            SceneSetter.SceneStart();
        }
    }

    void Update()
    {
        CheckModeForEvent();
    }

    public void DebugLog(string message) {
        Debug.Log(message);
    }
}
