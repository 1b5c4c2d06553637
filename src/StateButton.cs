/*
 * Cycles a selectable UI control through integer states 0 to stateCount − 1. A click or submit
 * plays the click sound and calls SetNextState, which goes through the State setter. That setter
 * clamps the value and, only when the value changes, pushes it to the animator's integer parameter
 * and raises onClick. Hovering selects the button, and OnSelect shows the highlighted look, raises
 * onHighlight and plays the highlight sound. Arrow navigation and group membership are handed to
 * the selection utilities.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// A <see cref="UnityEngine.UI.Button"/> with int states.
/// </summary>
public class StateButton : Selectable, IPointerClickHandler, ISubmitHandler, ISelectionGroupSelectable
{

  public enum IntStateTransition
  {
    None,
    Animation
  }

  [Min(1)]
  public int stateCount = 2;
  [Min(0)]
  public int startState;

  private int state;


  public IntStateTransition intStateTransition;

  public UnityEvent<StateButton> onClick;

  public bool allowPointerEnterOnEnable = false;
  public UnityEvent<StateButton> onHighlight;

  public string stateIntParameter = "State";

  public Image targetImage;
  public TMP_Text label;


  public SoundGroupReference highlightSound;
  public SoundGroupReference clickSound;


  public int State
  {
    get
    { return state;}
    set
    {
      // With stateCount 3, setting 5 stores 2 and setting -1 stores 0; setting the current state
      // raises nothing.
      value = Mathf.Clamp(value, 0, stateCount - 1);

      if (value != state)
      {
        state = value;

        DoIntStateTransition();

        onClick.Invoke(this);
      }
    }
  }
  /// <summary>
  /// Unlike State, never raises onClick, and pushes the value to the animator even when it is
  /// unchanged.
  /// </summary>
  public void SetStateWithoutEvents(int value)
  {
    state = Mathf.Clamp(value, 0, stateCount - 1);

    DoIntStateTransition();
  }

  public void DoIntStateTransition()
  {
    if (intStateTransition == IntStateTransition.Animation)
    {
      // animator comes from Selectable and is only touched when intStateTransition is Animation.
      animator.SetInteger(stateIntParameter, state);
    }
  }

  protected override void Start()
  {
    base.Start();

    // Assigned directly, so onClick is not raised; the animator is shown the start state.
    state = startState;
    DoIntStateTransition();
  }

  protected override void OnEnable()
  {
    base.OnEnable();
    
    DoIntStateTransition();

    // Only with mouse and keyboard input: a raycast at the cursor selects this button when the
    // topmost hit is it or one of its children, so a button appearing under a still cursor is
    // highlighted at once.
    if(allowPointerEnterOnEnable && EventSystem.current && GameManager.Instance && GameManager.Instance.InputType == GameManager.InputTypeEnum.mouseKeyboard)
    {    
      PointerEventData eventData = new PointerEventData(EventSystem.current);
      eventData.position = Input.mousePosition;
  
      List<RaycastResult> result = new List<RaycastResult>();
      EventSystem.current.RaycastAll(eventData, result);
      if(result.Count > 0)
      {
        if(result[0].gameObject.transform.IsChildOf(transform))
        {
          Select();
        }
      }
    }
  }

  protected override void OnDisable()
  {
    base.OnDisable();

    // Hands the selection back so the event system does not keep pointing at a disabled button.
    Deselect();
  }

  public override void OnPointerEnter(PointerEventData eventData)
  {
    // Selects with the pointer event, so OnSelect runs once and the highlight sound plays; an
    // already selected button gets the pointer event directly.
    if (EventSystem.current.currentSelectedGameObject != gameObject)
      EventSystem.current.SetSelectedGameObject(gameObject, eventData);
    else
      OnSelect(eventData);
  }
  public void OnSubmit(BaseEventData eventData)
  {
    clickSound?.Play();

    SetNextState();
  }
  public void OnPointerClick(PointerEventData eventData)
  {
    clickSound?.Play();

    SetNextState();
  }

  public void SetNextState()
  {
    // Wraps to 0 after the last state: with stateCount 3, state 2 goes to 0. With stateCount 1 the
    // state stays 0 and onClick is not raised.
    int nextState = State + 1;
    if (nextState >= stateCount)
      nextState = 0;

    State = nextState;
  }

  public override void OnPointerExit(PointerEventData eventData)
  {
  }

  public override void OnSelect(BaseEventData eventData)
  {
    base.OnSelect(eventData);

    DoStateTransition(SelectionState.Highlighted, true);

    state = Mathf.Clamp(state, 0, stateCount - 1);

    onHighlight.Invoke(this);

    // Pointer and navigation selections play the sound; selections made from code with a plain
    // event, such as Select in OnEnable, stay silent.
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
