using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// A abstract class that represents a rectangular trigger area for player interactions
public abstract class PlayerTrigger : MonoBehaviour
{
	// Find all instances of PlayerTrigger and call Initialize() on each
	public static void InitializeAll()
	{
		// Checks containment again for every active trigger, for example after the player has been
		// placed.
		var triggers = Object.FindObjectsByType<PlayerTrigger>(FindObjectsSortMode.None);

		foreach(var trigger in triggers)
		{
			trigger.Initialize();
		}
	}

	// Variable to track if the player is inside the trigger area
	private bool playerIsIn = false;

	// Rect trigger area
	[DetailedRect]
	public Rect rectTrigger = new Rect(-5, -5, 10, 10);

	// Property to get the world space rect trigger area
	public Rect WorldSpaceRectTrigger
	{
		get
		{
			Rect result = new Rect(rectTrigger);
			// A negative or zero lossy scale gives a flipped or empty rect, and a zero scale in
			// the setter divides by zero.
			result.size *= (Vector2)transform.lossyScale;
			// Uses the transform's x and y only; rotation and depth are ignored. Set after the
			// size, so the rect is scaled about its centre.
			result.center = rectTrigger.center + (Vector2)transform.position;
			return result;
		}
		set
		{
			rectTrigger = value;
			rectTrigger.size /= (Vector2)transform.lossyScale;
			rectTrigger.center = value.center - (Vector2)transform.position;
		}
	}

	// Property to get and set the player's presence in the trigger area
	private bool PlayerIsIn
	{
		get
		{
			return playerIsIn;
		}
		set
		{
			// Callbacks run only when the state changes. The flag is set after the callback, so a
			// callback that reads PlayerIsIn still sees the old state.
			if (playerIsIn != value)
			{
				if(value)
				{
					OnPlayerEnter();
				}
				else
				{
					OnPlayerExit();
				}

				playerIsIn = value;
			}
		}
	}

	// Method called once per frame
	void Update()
	{
		if (WorldSpaceRectTrigger.Contains(GameManager.Instance.characterControl.transform.position))
		{
			PlayerIsIn = true;
		}
		else
		{
			PlayerIsIn = false;
		}

		// Stay also runs in the same frame as Enter.
		if (playerIsIn)
		{
			OnPlayerStay();
		}
	}

	// Method called when the script is enabled
	public virtual void OnEnable()
	{
		// Initialize the trigger
		Initialize();
	}

	// Initialize the trigger
	private void Initialize()
	{
		// Check if the player is inside the rect trigger
		if (WorldSpaceRectTrigger.Contains(GameManager.Instance.characterControl.transform.position))
		{
			// If inside, set flag and call appropriate event handler methods
			playerIsIn = true;
			// Runs on every enable, so re-enabling while the player is inside calls
			// OnPlayerStartsIn again, which by default calls OnPlayerEnter.
			OnPlayerStartsIn();
		}
		else
		{
			// If outside, set flag and call appropriate event handler methods
			playerIsIn = false;
		}
	}

	// Virtual methods to be overridden by derived classes to handle player events
	public virtual void OnPlayerEnter() { }
	public virtual void OnPlayerStay() { }
	public virtual void OnPlayerExit() { }

	// Virtual methods to be overridden by derived classes to handle starting condition
	public virtual void OnPlayerStartsIn()
	{
		// By default, starting inside counts as an enter.
		OnPlayerEnter();
	}

	/// <summary>
	/// Nothing calls this.
	/// </summary>
	public virtual void OnPlayerStartsOut()
	{
	}

	// Color for gizmos
	[HideInInspector]
	public Color sceneRectColor = new Color(0.5f, 1, 0.75f);

	// Draw the trigger area in the editor
	public virtual void OnDrawGizmos()
	{
		Gizmos.color = sceneRectColor;
		Gizmos.DrawWireCube(WorldSpaceRectTrigger.center, WorldSpaceRectTrigger.size);
	}
}
