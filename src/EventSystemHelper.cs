using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Remembers the last selection made outside the phone, so that closing a phone app opened over
/// a dialogue (a picture choice) gives the focus back to where it was.
/// </summary>
public class EventSystemHelper : MonoBehaviour
{
    GameObject storedSelection;

    void LateUpdate()
    {
        GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        PoltrManager phone = GameManager.Instance ? GameManager.Instance.poltrManager : null;
        if (selected && !(phone && selected.transform.IsChildOf(phone.transform)))
            storedSelection = selected;
    }

    public void SelectStoredSelection()
    {
        if (storedSelection && storedSelection.activeInHierarchy && EventSystem.current)
            EventSystem.current.SetSelectedGameObject(storedSelection);
    }
}
