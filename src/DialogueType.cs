/// <summary>
/// Which DialogueManager of the GameManager plays a dialogue: the full bubble with portraits and
/// choices, the simple box, or the centre box.
/// </summary>
public enum DialogueType
{
    Dialogue,
    SimpleDialogue,
    CenterBox
}
