using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// Abstract class representing a trigger zone for the player
public abstract class PlayerTrigger_3D : MonoBehaviour
{
    // Static method to initialize all triggers of type PlayerTrigger_3D
    public static void InitializeAll()
    {
        var triggers = Object.FindObjectsByType<PlayerTrigger_3D>(FindObjectsSortMode.None);

        foreach (var trigger in triggers)
        {
            trigger.Initialize();
        }
    }

    // Flag to track if the player is inside the trigger zone
    private bool playerIsIn = false;

    // Box trigger zone
    public Box boxTrigger = new Box(Vector3.zero, Vector3.one);

    // Property to get and set whether the player is inside the trigger zone
    private bool PlayerIsIn
    {
        get
        {
            return playerIsIn;
        }
        set
        {
            // Changes only on a transition; the flag is updated after the callback runs.
            if (playerIsIn != value)
            {
                if (value)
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
    public virtual void Update()
    {
        // Check if the player is inside the trigger zone using world-to-local transformation
        if (boxTrigger.Contains(transform.worldToLocalMatrix * (GameManager.Instance.characterControl.transform.position - transform.position)))
        {
            PlayerIsIn = true;
        }
        else
        {
            PlayerIsIn = false;
        }

        // Stay runs in the same frame as Enter.
        if (playerIsIn)
        {
            OnPlayerStay();
        }
    }

    // Method called when the script is enabled
    public virtual void OnEnable()
    {
        Initialize();
    }

    // Method to check if the player is inside the box trigger zone and call corresponding methods
    private void Initialize()
    {
        // Check if the player is inside the box trigger
        if (boxTrigger.Contains(transform.worldToLocalMatrix * (GameManager.Instance.characterControl.transform.position - transform.position)))
        {
            playerIsIn = true;
            // Runs on every enable while the player is inside.
            OnPlayerStartsIn();
        }
        else
        {
            playerIsIn = false;
        }
    }

    // Virtual method called when the player enters the trigger zone
    public virtual void OnPlayerEnter() { }

    // Virtual method called while the player remains inside the trigger zone
    public virtual void OnPlayerStay() { }

    // Virtual method called when the player exits the trigger zone
    public virtual void OnPlayerExit() { }

    // Virtual method called when the player starts inside the trigger zone
    public virtual void OnPlayerStartsIn()
    {
        OnPlayerEnter();
    }

    // Virtual method for a player starting outside the trigger zone
    public virtual void OnPlayerStartsOut()
    {
    }

    // Virtual method to draw visual indicators for the trigger zone in the editor
    public virtual void OnDrawGizmos()
    {
        // Set the matrix and color, then draw the trigger zone
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = new Color(0.5f, 1, 0.75f);

        boxTrigger.DrawGizmo();
    }
}
