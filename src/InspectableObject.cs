/*
 * Inspectable scene object whose highlight sprite fades in while selected and out when deselected,
 * and which starts a dialogue of either a fixed type or a saved type. Its prompt position and
 * detection box are stored as offsets and returned in world space.
 */
using UnityEngine;
using SaveSystem;
using Cysharp.Threading.Tasks;


public class InspectableObject : DialogueInterraction
{
    public DialogueType dialogueType = DialogueType.SimpleDialogue;
    [BooleanSwitch]
    public bool saveDialogueType;
    public SavableEnum<DialogueType> savableDialogueType = new SavableEnum<DialogueType>(DialogueType.SimpleDialogue, saveLocation: "savedDialogueTypes.");

    public SpriteRenderer visual;
    public Vector2 promptPosition = new Vector2(.5f, .5f);
    public Box detectionTrigger = new Box(Vector3.zero, Vector3.one);

    private void Start()
    {
        visual.gameObject.SetActive(false);
    }

    public override Vector3 PromptPosition => transform.position + (Vector3)promptPosition;
    public override Box DetectionTrigger => new Box(transform.position + detectionTrigger.center, detectionTrigger.size);

    public override void OnSelect() => targetOpacity = 1;
    public override void OnDeselect() => targetOpacity = 0;
    public override void StartDialogue()
    {
        // With saving off, the inspector value is used; otherwise the saved enum is used, which
        // Awake initialized.
        if (!saveDialogueType)
        {
            StartDialogue(dialogueType);
            return;
        }
        StartDialogue(savableDialogueType);
    }

    private void Awake()
    {
        if (saveDialogueType)
        {
            savableDialogueType.Initialize();
        }
    }

    float opacity;
    float targetOpacity;
    void Update()
    {
        if (opacity != targetOpacity)
        {
            // Moves 4 per second, so a full fade takes 0.25 s; the sprite is switched off once
            // opacity reaches exactly 0.
            opacity = Mathf.MoveTowards(opacity, targetOpacity, Time.deltaTime * 4);
            if (opacity == 0)
            {
                visual.gameObject.SetActive(false);
            }
            else
            {

                visual.gameObject.SetActive(true);

                var color = visual.color;
                color.a = opacity;
                visual.color = color;
            }
        }
    }

}
