using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Player zone whose enter, stay and exit each invoke a UnityEvent from the inspector, each one
/// gated by its own optional condition.
/// </summary>
public class PlayerTrigger_event : PlayerTrigger_3D
{
	// Struct representing an event with a condition
	[Serializable]
	public struct EventWithCondition
	{
		// Flag indicating if the event has a condition
		public bool hasCondition;

		// Condition to be evaluated if 'hasCondition' is true
		public Condition condition;

		// UnityEvent to be invoked if the condition is met
		public UnityEvent unityEvent;

		// Check if the event meets its condition
		public bool MeetsCondition()
		{
			// If the event doesn't have a condition, it's considered met
			if (!hasCondition)
				return true;

			// Otherwise, evaluate the condition
			return condition;
		}

		// If the event's condition is met, invoke the UnityEvent
		public void Invoke()
		{
			// The condition is checked on every call, so a stay event with a condition is
			// re-checked each frame.
			if (MeetsCondition())
				unityEvent.Invoke();
		}
	}

	// Event to be invoked when the player enters the trigger
	public EventWithCondition onPlayerEnter;

	// Event to be invoked while the player stays in the trigger
	public EventWithCondition onPlayerStay;

	// Event to be invoked when the player exits the trigger
	public EventWithCondition onPlayerExit;

	// Override method to handle player entering the trigger area
	public override void OnPlayerEnter()
	{
		// Invoke the event when the player enters the trigger area
		onPlayerEnter.Invoke();
	}

	// Override method to handle player staying in the trigger area
	public override void OnPlayerStay()
	{
		// Invoke the event while the player stays in the trigger area
		onPlayerStay.Invoke();
	}

	// Override method to handle player exiting the trigger area
	public override void OnPlayerExit()
	{
		// Invoke the event when the player exits the trigger area
		onPlayerExit.Invoke();
	}
}
