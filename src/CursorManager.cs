using UnityEngine;

/// <summary>
/// Shows the game's cursor only while the mouse drives the game and nothing replaces it (the
/// filter lens hides it).
/// </summary>
public class CursorManager : MonoBehaviour
{
    public GameObject cursor;
    bool show = true;

    void OnEnable()
    {
        GameManager.Instance.InputTypeChangeEvent += Apply;
        Apply();
    }

    void OnDisable()
    {
        if (GameManager.Instance)
            GameManager.Instance.InputTypeChangeEvent -= Apply;
    }

    public void OnChangeInputType(bool show)
    {
        this.show = show;
        Apply();
    }

    void Apply()
    {
        if (cursor)
            cursor.SetActive(show && GameManager.Instance.InputType == GameManager.InputTypeEnum.mouseKeyboard);
    }
}
