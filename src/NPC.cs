/*
 * Character that can be talked to, moved and pointed at. It registers itself in the shared pointer
 * target list while enabled, hands movement to Transform extensions, and flips its visual when its
 * look direction changes. The dialogue prompt appears at the mouth offset, mirrored on x when the
 * character faces left.
 */
using ObjectMovement;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;

public class NPC : DialogueInterraction, IMovable, IPointerTarget
{
    [SerializeField, BooleanSwitch] bool saveDialogueType;
    public DialogueType dialogueType;
    public SaveSystem.SavableEnum<DialogueType> savableDialogueType = new SaveSystem.SavableEnum<DialogueType>(DialogueType.Dialogue, saveLocation: "savedDialogueTypes.");
    public GameObject visual;

    public Vector2 mouthPosition;
    public Box detectionTrigger = new Box(Vector3.zero, Vector3.one);
    public override Box DetectionTrigger
    {
        get
        {
            return new Box(detectionTrigger.center + transform.position, detectionTrigger.size) ;
        }
    }

    /// <summary>
    /// Pointer aim uses the detection box centre, not the mouth position.
    /// </summary>
    public Vector2 PointerTargetPosition => transform.position + detectionTrigger.center;
    public string TargetName => name;
    GameObject IPointerTarget.gameObject => gameObject;

    public CharacterColorsReference colors;
    public CharacterColors GetColors()
    {
        return colors.GetColors();
    }

    public override void StartDialogue()
    {
        if (!saveDialogueType)
        {
            StartDialogue(dialogueType);
            return;
        }
        StartDialogue(savableDialogueType);
    }

    void Awake()
    {
        if (saveDialogueType)
        {
            savableDialogueType.Initialize();
        }
    }
    IMovable.Direction lookDirection = IMovable.Direction.right;
    public IMovable.Direction LookDirection
    {
        get
        {
            return lookDirection;
        }
        set
        {
            lookDirection = value;
            // Only assignments flip the visual; the initial right value does not touch it.
            visual.transform.LookTo(value);
        }
    }

    Transform IMovable.transform => transform;

    GameObject IMovable.gameObject => gameObject;

    public async Task MoveTo(Vector3 targePosition, float baseSpeed = 3, float movementSpeed = 6, float accelerationSpeed = 10, UnityAction<float> doEveryFrame = null)
    {
        await transform.MoveTo(targePosition, baseSpeed, movementSpeed, accelerationSpeed, doEveryFrame);
    }

    public void LookTo(IMovable.Direction direction)
    {
        LookDirection = direction;

    }
    public void LookTo(Vector3 targetPosition)
    {
        // A Transform extension works out the direction to the point, which is then applied
        // through LookDirection so the visual follows.
        LookTo(transform.GetDirectionTo(targetPosition));
    }

    public override Vector3 PromptPosition => MouthPositionToPromptPosition.MultiplyPoint(mouthPosition);

    public Matrix4x4 MouthPositionToPromptPosition
    {
        get
        {

            Quaternion localRotation = Quaternion.identity;
            // A half turn that maps left onto right negates the x of the mouth offset; e.g. mouth
            // (0.5,1) at position (2,0) with scale 1 gives x 2.5 facing right and x 1.5 facing
            // left.
            if (lookDirection == IMovable.Direction.left)
            {
                localRotation = Quaternion.FromToRotation(Vector3.left, Vector3.right);
            }

            return Matrix4x4.TRS(transform.position, localRotation, transform.lossyScale);
        }

    }




    // interraction

    public override void OnEnable()
    {
        base.OnEnable();
        // Paired with the removal in OnDisable, so the list holds this NPC only while it is
        // enabled.
        IPointerTarget.Instances.Add(this);
    }
    public override void OnDisable()
    {
        base.OnDisable();
        IPointerTarget.Instances.Remove(this);
    }
}
