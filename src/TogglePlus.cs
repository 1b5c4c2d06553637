/*
 * Extends the standard Toggle with click and highlight sounds and an onHighlight event carrying
 * the current isOn value. Hovering selects the toggle, so mouse and navigation both reach
 * OnSelect; disabling releases the selection, and arrow navigation and group membership go through
 * the selection utilities.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Basically a <see cref="UnityEngine.UI.Toggle"/> but with sounds that plays when selected and clciked,
/// and with a field for a label that it does nothing with.
/// </summary>
public class TogglePlus : Toggle, ISelectionGroupSelectable
{
  public TMP_Text label;
  public Image targetImage;


  public SoundGroupReference highlightSound;
  public SoundGroupReference clickSound;
  public UnityEvent<bool> onHighlight;


  protected override void OnDisable()
  {
    base.OnDisable();

    Deselect();
  }

  public override void OnPointerEnter(PointerEventData eventData)
  {
    base.OnPointerEnter(eventData);

    // Selecting on hover makes the pointer path share OnSelect's highlight, event and sound with
    // keyboard navigation.
    Select();
  }
  public override void OnSelect(BaseEventData eventData)
  {
    base.OnSelect(eventData);

    DoStateTransition(SelectionState.Highlighted, true);

    onHighlight.Invoke(isOn);

    // Only pointer or axis selections play the sound, so selections from code stay silent.
    if (eventData is PointerEventData || eventData is AxisEventData)
    {
      highlightSound.Play();
    }
  }

  public void Deselect()
  {
    if (EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject)
    {
      EventSystem.current.SetSelectedGameObject(null);
    }
  }

  public override void OnPointerClick(PointerEventData eventData)
  {
    base.OnPointerClick(eventData);

    // The base call does the toggling; the sound is limited to left clicks.
    if (eventData.button == PointerEventData.InputButton.Left)
    {
      clickSound?.Play();
    }
  }
  public override void OnSubmit(BaseEventData eventData)
  {
    // Plays before the base call flips isOn and raises the toggle's change event.
    clickSound?.Play();

    base.OnSubmit(eventData);
  }


  public override Selectable FindSelectableOnDown()
  {
    return SelectableSelectionUtility.CustomFindSelectableOnDown(this);
  }
  public override Selectable FindSelectableOnLeft()
  {
    return SelectableSelectionUtility.CustomFindSelectableOnLeft(this);
  }
  public override Selectable FindSelectableOnRight()
  {
    return SelectableSelectionUtility.CustomFindSelectableOnRight(this);
  }
  public override Selectable FindSelectableOnUp()
  {
    return SelectableSelectionUtility.CustomFindSelectableOnUp(this);
  }


  [SerializeField]
  private SelectionGroup _selectionGroup;
  public SelectionGroup SelectionGroup
  {
    get
    {
      return _selectionGroup;
    }
    set
    {
      _selectionGroup = SelectionGroupUtility.SetSelectionGroup(this, _selectionGroup, value);
    }
  }
  public Selectable GetSelectable()
  {
    return this;
  }
}
