/*
 * Holds the start-up settings for one scene and runs its start sequence. After a yield to the end
 * of the player loop, SceneStart shows or hides the controller and optionally places the camera.
 * It then plays the conditional events, waits until those marked to wait have proceeded, and
 * either starts a pre-start dialogue or opens the transition screen. OnOpen runs the start step
 * once per instance: a start dialogue if one qualifies, otherwise the configured game mode. The
 * newest SceneSetter replaces any earlier one as the static Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Cysharp.Threading.Tasks;

public class SceneSetter : MonoBehaviour
{
    public GameManager.GameMode gameModeOnStart = GameManager.GameMode.exploration;

    public List<ConditionnalEvent> conditionnalEvents;
    [HideInInspector] public bool wait;



    public bool usePrestartDialogue = false;
    public List<ConditionnalDialogueStarter_Togglable> prestartDialogues;

    public bool useStartDialogue = false;
    public List<ConditionnalDialogueStarter_Togglable> startDialogues;

    public MusicProfile musicProfile;

    public bool hideController;
    public bool setCameraPosition;
    public bool setOrthographicSize;
    public Vector3 cameraPosition = new Vector3(0,5,-20);
    public float orthographicSize = 5;

    public static SceneSetter Instance { get; private set; }
    void Awake()
    {
        if (Instance != this)
        {
            if (Instance != null)
            {
                // Destroys only the earlier component, not its GameObject.
                Destroy(Instance);
            }
            Instance = this;
        }
    }

    /// <summary>
    /// Write-only: forwards the value to the pause menu.
    /// </summary>
    public bool PauseBlocked { set => GameManager.Instance.pauseMenu.PauseBlocked = value; } 

    public void InvokeCondtionnalEvents()
    {
        // Reset first so that a previous run's wait does not carry over; any event that plays and
        // is marked to wait sets it again.
        wait = false;
        foreach (var c in conditionnalEvents)
        {
            if (c.condition)
            {
                c.Invoke();

                if (c.waitForProceedInstruction)
                {
                    wait = true;
                }
            }
            // An event that does not play has nothing to wait for.
            else c.proceed = true;
        }
        if (wait)
        {

            StartCoroutine(WaitToProceed());
        }
    }
    /// <summary>
    /// Checks the events in list order and yields each frame until the current one has proceeded,
    /// so it ends only when every waiting event has called Proceed; events whose condition failed
    /// were already marked as proceeded.
    /// </summary>
    private IEnumerator WaitToProceed()
    {
        for(int i = 0;i< conditionnalEvents.Count; i++)
        {
            if (conditionnalEvents[i].waitForProceedInstruction)
            {
                while (!conditionnalEvents[i].proceed)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        wait = false;
    }

    public bool HasValidePrestartDialogue(out ConditionnalDialogueStarter_Togglable prestartDialogue)
    {
        if (!usePrestartDialogue)
        {
            prestartDialogue = null;
            return false;
        }
        return HasValidCondtionnalDialogue(prestartDialogues, out prestartDialogue);
    }
    public bool HasValideStartDialogue(out ConditionnalDialogueStarter_Togglable startDialogue)
    {
        if (!useStartDialogue)
        {
            startDialogue = null;
            return false;
        }
        return HasValidCondtionnalDialogue(startDialogues, out startDialogue);
    }
    /// <summary>
    /// Returns the first entry that has no condition or whose condition is met; e.g. [A conditional
    /// and unmet, B unconditional] gives B. An empty list gives false and null.
    /// </summary>
    bool HasValidCondtionnalDialogue(List<ConditionnalDialogueStarter_Togglable> conditionnalStartDialogues, out ConditionnalDialogueStarter_Togglable startDialogue, bool usedList = true)

    {
        if (!usedList)
        {
            startDialogue = null;
            return false;
        }
        for (int i = 0; i < conditionnalStartDialogues.Count; i++)
        {
            if (!conditionnalStartDialogues[i].hasCondition || conditionnalStartDialogues[i].MeetsCondtion)
            {
                startDialogue = conditionnalStartDialogues[i];
                return true;
            }
        }
        startDialogue = null;
        return false;
    }



    public static async void SceneStart()
    {
        Debug.Log("Scene Start");
        // Yields to the end of the player loop before touching the scene.
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);


        if (Instance)
        {
            GiveMainCameraToCanvas.SetCameras();

            GameManager.Instance.characterControl.gameObject.SetActive(!Instance.hideController);
            GameManager.Instance.poltrManager.gameObject.SetActive(!Instance.hideController);
            // Camera position and size are applied only when the controller is hidden.
            if (Instance.hideController && Instance.setCameraPosition)
            {
                GameManager.Instance.cameraMovement.cam.transform.position = Instance.cameraPosition;
            }
            if (Instance.hideController && Instance.setOrthographicSize)
            {
                GameManager.Instance.cameraMovement.cam.orthographicSize = Instance.orthographicSize;
            }

            Instance.InvokeCondtionnalEvents();

            // Music fades out only when this scene's profile differs from the manager's current
            // one.
            if (Instance.musicProfile != GameManager.Instance.musicManager.musicProfile)
            {
                GameManager.Instance.musicManager.FadeOut(1);
            }
            // Polls once per frame until WaitToProceed clears wait; if nothing waited, wait is
            // already false.
            while (Instance.wait)
            {
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            }
            if(Instance.HasValidePrestartDialogue(out var dialogue))
            {
                GameManager.Instance.transitionScreenManager.ShowLoadingCircle(false);
                dialogue.StartCenterBoxDialogue();
            }
            else
            {
                GameManager.Instance.transitionScreenManager.OpenScreen(TransitionScreenManager.TransitionType.Slide);
            }
        }
        else if (GameManager.Instance.transitionScreenManager && GameManager.Instance.transitionScreenManager.isActiveAndEnabled)
        {
            // With no SceneSetter, an active transition screen is opened instead; failing that,
            // the mode goes straight to exploration.
            GameManager.Instance.transitionScreenManager.OpenScreen(TransitionScreenManager.TransitionType.Slide);
        }
        else
        {
            GameManager.Instance.Mode = GameManager.GameMode.exploration;
        }
    }

    public bool Initialized { get; set; }

    public static void OnOpen()
    {
        // Initialized makes the start step run once per SceneSetter; later calls, or calls made
        // without an instance, set exploration mode.
        if (Instance && !Instance.Initialized)
        {
            Instance.Initialized = true;
            if(Instance.HasValideStartDialogue(out var startDialogue))
            {
                startDialogue.StartDialogue();
            }
            else
            {
                GameManager.Instance.Mode = Instance.gameModeOnStart;
            }

        }
        else
        {
            GameManager.Instance.Mode = GameManager.GameMode.exploration;
        }
    }
}
