using System;
using UnityEngine;
using UnityEngine.Rendering;


/// <summary>
/// Background half of a linked pair of zones. Each half keeps half of a shared box, split along z
/// with a gap the width of the buffer, so the player is not sent straight back after a switch.
/// </summary>
public class PlaneSwitch_Background : PlayerTrigger_3D
{
    // Reference to the foreground part of the script
    [HideInInspector]
    public PlaneSwitch_Foreground foreground;

    // Buffer to avoid rapid switching between planes due to position inaccuracies...
    private float buffer = 0.01f;

    // Object to display only in the background
    public GameObject showInBackgroundOnly;

    // Accessing the foreground part
    public PlaneSwitch_Foreground Foreground 
    {
        get
        {
            // Setting this field directly skips the link-up done by the property setter.
            return foreground;
        }
        set
        {
            // Clears the previous foreground from the background
            if (foreground != null)
            {
                // Unlinks the old partner first, so one foreground is never tied to two
                // backgrounds.
                foreground.background = null;
            }

            // Set the new foreground
            foreground = value;

            // Checks if the foreground has a value
            if (foreground != null)
            {
                // Unlinks the new partner's old partner, so it is tied to this one only.
                if (foreground.background != null)
                {
                    foreground.background.foreground = null;
                }

                // Set the background variables
                foreground.background = this;
                foreground.SetTriggerZone(TriggerZone);
                foreground.SetBuffer(buffer);
            }
        }
    }

    // Getting and setting the trigger zone
    public Box TriggerZone
    {
        get
        {
            // Rebuilds the shared box from this half: the center moves forward by half this half's
            // depth plus half the buffer, and the depth doubles and adds the buffer. A half 2 deep
            // with buffer 0.01 gives a shared box 4.01 deep.
            Box triggerZone = new Box(boxTrigger);
            triggerZone.center.z += triggerZone.size.z / 2;
            triggerZone.center.z += buffer / 2;

            // Round the center. This is still not accurate...
            triggerZone.center.z = Mathf.Round(triggerZone.center.z * 10000000) / 10000000;

            // Set the size
            triggerZone.size.z *= 2;
            triggerZone.size.z += buffer;
            return triggerZone;
        }
        set
        {
            // Both halves are cut from the same shared box, so they stay mirror images around its
            // center.
            SetTriggerZone(value);
            if (foreground != null)
            {
                foreground.SetTriggerZone(value);
            }
        }
    }

    // Setting the trigger zone and adjusting for the buffer
    public void SetTriggerZone(Box value)
    {
        // Set the value
        boxTrigger = value;

        // Fit the trigger in the buffer
        boxTrigger.size.z -= buffer;

        // Divide the size of the foreground
        boxTrigger.size.z /= 2;

        // Fit the foreground in the new size
        boxTrigger.center.z -= boxTrigger.size.z / 2;

        // Fit the foreground in the buffer
        boxTrigger.center.z -= buffer / 2;
    }

    // Accessing the buffer
    public float Buffer
    {
        get
        {
            return buffer;
        }
        set
        {
            // Changes to the buffer go to both halves, so their gaps stay equal.
            SetBuffer(value);
            if (foreground != null)
            {
                foreground.SetBuffer(value);
            }
        }
    }

    // Setting the buffer and ensuring it doesn't exceed the size of the box
    public void SetBuffer(float value)
    {
        // Rebuilds the shared box with the old buffer before storing the new one, then splits it
        // again, so the total depth stays the same.
        Box triggerZone = TriggerZone;

        // Clamp the buffer to prevent it from exceeding the size of the box
        value = Mathf.Clamp(value, 0, triggerZone.size.z);

        // Set the value
        buffer = value;

        // Set the box with the new buffer
        SetTriggerZone(triggerZone);
    }

    // Method called when the player enters the trigger zone
    public override void OnPlayerEnter()
    {
        // Check if there is a foreground
        if (foreground != null)
        {
            // Enable the foreground's foreground container if it exists
            if (foreground.foregroundContainer != null)
            {
                foreground.foregroundContainer.SetActive(true);
            }

            // Disable the object to display only in the background if it exists
            if (showInBackgroundOnly != null)
            {
                showInBackgroundOnly.SetActive(false);
            }

            // Calculate the offset position between the player and the foreground
            Vector3 playerPosition = GameManager.Instance.characterControl.transform.position;
            // Moves the player by the offset between the two halves, so the position relative to
            // the zone carries over to the other plane.
            playerPosition -= transform.position;
            playerPosition += foreground.transform.position;

            // Set the player's position to be in front of the foreground
            GameManager.Instance.characterControl.transform.position = playerPosition;
        }
    }

    // Drawing visual indicators for the trigger zone, and buffer in the editor
    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        // Draw the buffer space
        Gizmos.color = new Color(1, 1, 1, 0.5f);
        TriggerZone.DrawWireGizmo();

        // Draw the entry area
        Box entryArea = new Box(boxTrigger);
        // Shows the space beside this half, across the buffer, where the foreground half sits.
        entryArea.center.z += boxTrigger.size.z;
        entryArea.center.z += buffer;
        entryArea.DrawGizmo();
    }
}
