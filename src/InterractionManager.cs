/*
 * Chooses what the player can interact with and shows a prompt for it. On each Update in
 * exploration or phone-menu mode, it picks the nearest active dialogue starter whose detection box
 * meets an interaction box placed on the character's facing side. A scene gate set through Gate
 * takes priority over that choice, both for the prompt and for Interact. Selection changes call
 * OnDeselect and OnSelect on the objects involved, and any other mode clears the selection and
 * hides the prompt.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using Yarn.Unity;
using Debug = UnityEngine.Debug;

public class InterractionManager : MonoBehaviour
{
    public static InterractionManager Instance { get { return GameManager.Instance.interractionManager; } }
    public Animator interractPrompt;
    public int promptState;
    /// <summary>
    /// Setting this also pushes the value to the prompt animator's State parameter:
    /// SetInterractable uses 0 for none, 1 for a gate, 2 for an NPC and 3 for an inspectable
    /// object.
    /// </summary>
    int PromptState { get { return promptState; } set { promptState = value; interractPrompt.SetInteger("State", value); } }
    public CustomDialogueUI customDialogueUI;
    public CharacterControl characterControl;
    public Vector2 origin;
    public Box interractionBox;
    /// <summary>
    /// La box dans le space views directement intérergissable. Prend en compte la look direction du characterControl.
    /// </summary>
    public Box WorldSpaceInterractionBox
    {
        get
        {
            //World space set up
            Box interractionBox = this.interractionBox;
            // Mirrors the box centre's x when the character faces left, then offsets the box by
            // the character's position.
            if (characterControl.LookDirection == ObjectMovement.IMovable.Direction.left)
                interractionBox.center.x *= -1;
            interractionBox.center += characterControl.transform.position;
            return interractionBox;
        }
    }
    GameObject previousInterraction;
    private void Update()
    {
        SetInterractable();
    }
    private void OnEnable()
    {
        GameManager.Instance.GameModeChangeEvent += OnGameModeChange;
    }
    private void OnDisable()
    {
        GameManager.Instance.GameModeChangeEvent -= OnGameModeChange;
    }
    private void OnGameModeChange()
    {
        // Leaving the interactive modes hides the prompt and forgets the previous target, so on
        // return the same target is selected again and OnSelect fires.
        if (GameManager.Instance.Mode != GameManager.GameMode.exploration && GameManager.Instance.Mode != GameManager.GameMode.phoneMenu)
        {
            PromptState = 0;
            previousInterraction = null;
        }
    }
    SceneGate sceneGate;

    /// <summary>
    /// Changing the gate clears any half-finished press, so a press that began before the gate
    /// appeared cannot use it.
    /// </summary>
    public SceneGate Gate { get => sceneGate; set { interractionPrepared = false; sceneGate = value; } }
    public DialogueInterraction currenDialogueStarter;

    bool interractionPrepared;
    public void Interact(InputAction action)
    {
        // A press arms the interaction and a release fires it. A release only interacts if a press
        // was seen since the last disarm, and every release disarms.
        if (action.WasPressedThisFrame())
        {
            interractionPrepared = true;
        }
        else if (action.WasReleasedThisFrame())
        {
            if (interractionPrepared)
            {
                Interact();
            }
            interractionPrepared = false;
        }
    }
    /// <summary>
    /// A utiliser comme callback pour un input action
    /// </summary>
    /// <param name="context">context dans lequel l'input a lieu</param>
    public void Interact(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            Interact();
        }
    }
    /// <summary>
    /// Lance l'interraction avec l'element courant
    /// </summary>
    public void Interact()
    {
        // A gate wins over a dialogue starter and ends the call.
        if (Gate != null)
        {
            Gate.UseGate();
            return;
        }
        if (currenDialogueStarter != null)
        {
            //Lance le dialogue
            currenDialogueStarter.StartDialogue();
        }
    }
    private void OnDrawGizmos()
    {
        Vector3 flip = Vector3.one;
        if (characterControl.LookDirection == ObjectMovement.IMovable.Direction.left)
            flip.x = -1;
        Gizmos.matrix = Matrix4x4.TRS(transform.position, Quaternion.identity, flip);
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(origin, 0.1f);
        interractionBox.DrawWireGizmo();
    }
    /// <summary>
    /// Scans every registered dialogue starter that is active and enabled and whose detection box
    /// intersects the world-space interaction box. It keeps the one whose nearest point is closest
    /// to the origin, which is mirrored like the box. On a tie the earlier instance is kept,
    /// because only a strictly smaller distance replaces it, and the result is null when none
    /// intersect.
    /// </summary>
    DialogueInterraction GetCurrent()
    {
        DialogueInterraction interraction = null;
        //Calcul origine
        Vector2 flip = Vector2.one;
        if (characterControl.LookDirection == ObjectMovement.IMovable.Direction.left)
            flip.x = -1;
        Vector2 worldOrigin = transform.position;
        Box worldSpaceInterractionBox = WorldSpaceInterractionBox;
        worldOrigin += Vector2.Scale(origin, flip);
        float bestDist = 1000;
        for (int i = 0; i < DialogueInterraction.Instances.Count; i++)
        {
            if (DialogueInterraction.Instances[i].isActiveAndEnabled)
            {
                Box objectBox = DialogueInterraction.Instances[i].DetectionTrigger;
                if (worldSpaceInterractionBox.Intersect(objectBox))
                {

                    Vector2 objectPoint = objectBox.NearestPoint(worldOrigin);
                    if (interraction == null)
                    {
                        interraction = DialogueInterraction.Instances[i];
                        bestDist = Vector2.Distance(worldOrigin, objectPoint);
                    }
                    else
                    {
                        float dist = Vector2.Distance(worldOrigin, objectPoint);
                        if (dist < bestDist)
                        {
                            interraction = DialogueInterraction.Instances[i];
                            bestDist = dist;
                        }
                    }
                }
            }
        }
        return interraction;


    }
    void SetInterractable()
    {
        if (GameManager.Instance.Mode == GameManager.GameMode.exploration || GameManager.Instance.Mode == GameManager.GameMode.phoneMenu)
        {
            currenDialogueStarter = GetCurrent();
        }
        else
        {
            if (currenDialogueStarter != null)
            {
                currenDialogueStarter.OnDeselect();
                currenDialogueStarter = null;
            }
            return;
        }
        // The dialogue starter chosen above is overridden by the gate for the prompt.
        if (Gate != null)
        {
            PromptState = 1;
            interractPrompt.transform.position = Gate.WorldPromptPosition;
            if (previousInterraction != Gate.gameObject)
            {
                DeselectPreviousInterraction();
                previousInterraction = Gate.gameObject;
            }
            return;
        }
        if (currenDialogueStarter == null)
        {
            PromptState = 0;
            DeselectPreviousInterraction();
            previousInterraction = null;
        }
        else
        {
            // Selection work runs only when the target changes: it clears any pending press,
            // resets the prompt animation and picks the state by type. Starter types other than
            // NPC and InspectableObject leave the state as it was.
            if (currenDialogueStarter.gameObject != previousInterraction)
            {
                DeselectPreviousInterraction();
                currenDialogueStarter.OnSelect();

                interractionPrepared = false;
                interractPrompt.SetTrigger("Reset");
                if (currenDialogueStarter is NPC)
                {
                    PromptState = 2;
                }
                else if (currenDialogueStarter is InspectableObject)
                {
                    PromptState = 3;
                }
            }
            // The cast to Vector2 places the prompt at z 0.
            interractPrompt.transform.position = (Vector2)currenDialogueStarter.PromptPosition;
            previousInterraction = currenDialogueStarter.gameObject;
        }
    }
    private void DeselectPreviousInterraction()
    {
        // Only objects that carry a DialogueInterraction get OnDeselect; any other object is just
        // forgotten.
        if (previousInterraction)
        {
            DialogueInterraction script = previousInterraction.GetComponent<DialogueInterraction>();
            if (script)
            {
                script.OnDeselect();
            }
        }
    }
}
