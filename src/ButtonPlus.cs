/*
 * Extends the UI button so it stays selected until something else takes the selection, shows its
 * highlight when selected rather than only on hover, and plays sounds on highlight and click.
 * Pointer enter moves the EventSystem selection onto the button. OnSelect then forces the
 * Highlighted visual state and raises onHighlight. Disabling clears the selection if it is still
 * on this button. Arrow navigation and selection-group membership are handed to
 * SelectableSelectionUtility and SelectionGroupUtility.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Components;

public class ButtonPlus : Button, IPointerEnterHandler, ISelectionGroupSelectable
{
	public bool ignoreSelection;
	public bool allowPointerEnterOnEnable;
	public TMP_Text label;
	public LocalizeStringEvent localizeStringEvent;
	public Image targetImage;
	public GameObject targetObject;
	public SoundGroupReference highlightSound;
	public SoundGroupReference clickSound;
	public UnityEvent onHighlight;
	public UnityEvent onDeselect;

	[SerializeField] private SelectionGroup _selectionGroup;

	public bool IgnoreSelection {
		get;
		set;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// With mouse and keyboard input, a button enabled under the cursor gets no pointer-enter
		// event, so the topmost raycast hit at the mouse position is checked instead. If that hit
		// is this button or one of its children, the button is selected.
		if(allowPointerEnterOnEnable && EventSystem.current != null && GameManager.Instance != null && GameManager.Instance.InputType == GameManager.InputTypeEnum.mouseKeyboard)
		{
			var eventData = new PointerEventData(EventSystem.current);
			eventData.position = Input.mousePosition;

			var raycastResults = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, raycastResults);
			if(raycastResults.Count > 0)
			{
				if(raycastResults[0].gameObject.transform.IsChildOf(this.transform))
					Select();
			}
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Clears the selection only while the EventSystem still points at this object, so a hidden
		// button does not remain selected.
		Deselect();
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		// Re-entering a button that is already selected does nothing, and a non-interactable
		// button cannot take the selection by hover.
		if(interactable && EventSystem.current.currentSelectedGameObject != gameObject)
		{
			// Selected with the pointer data, so OnSelect runs once and its pointer check plays the
			// highlight sound.
			EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}

	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		// so we don't deselect on pointer exit, like with the normal button component
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		// Forces the Highlighted state rather than Selected, so a selection looks the same as a
		// hover highlight.
		DoStateTransition(SelectionState.Highlighted, true);
		onHighlight.Invoke();
		// Selections made from code with plain BaseEventData stay silent; only pointer and
		// navigation input play the highlight sound.
		if(eventData is PointerEventData || eventData is AxisEventData)
			highlightSound.Play();
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		onDeselect.Invoke();
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			clickSound?.Play();
		}
	}

	public override void OnSubmit(BaseEventData eventData)
	{
		// The sound is played before base.OnSubmit runs the onClick listeners.
		clickSound?.Play();
		base.OnSubmit(eventData);
	}

	public void Deselect()
	{
		if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == this.gameObject)
			EventSystem.current.SetSelectedGameObject(null);
	}

	public void MakeInterractable()
	{
		interactable = true;
	}
	public void MakeNonInterractable()
	{
		interactable = false;
	}

	/// <summary>
	/// All four directions use SelectableSelectionUtility instead of Unity's built-in navigation
	/// search.
	/// </summary>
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
	public SelectionGroup SelectionGroup
	{
		get => _selectionGroup;
		// Stores whatever SelectionGroupUtility returns when given this button, the current group
		// and the requested one.
		set => _selectionGroup = SelectionGroupUtility.SetSelectionGroup(this, _selectionGroup, value);
	}

    public Selectable GetSelectable()
    {
        return this;
    }
}
