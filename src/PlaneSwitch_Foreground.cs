using JetBrains.Annotations;
using System;
using UnityEngine;

/// <summary>
/// Foreground half of the linked pair. It mirrors the background half, with the z offsets in the
/// opposite direction.
/// </summary>
public class PlaneSwitch_Foreground : PlayerTrigger_3D
{
    // Reference to the background part of the script
    [HideInInspector]
    public PlaneSwitch_Background background;

    // Buffer to avoid rapid switching between planes due to position inaccuracies...
    private float buffer = 0.01f;

    // Container for the foreground
    public GameObject foregroundContainer;

    // Accessing the background part
    public PlaneSwitch_Background Background
    {
        get
        {
            return background;
        }
        set
        {
            // Clears the previous background from the foreground
            if (background != null)
            {
                // Unlinks the old partner before linking the new one.
                background.foreground = null;
            }

            // Set the new background
            background = value;

            // Checks if the background has a value
            if (background != null)
            {
                // Unlinks the new partner's old partner, so it is tied to this one only.
                if (background.foreground != null)
                {
                    background.foreground.background = null;
                }

                // Set the foreground variables
                background.foreground = this;
                background.SetTriggerZone(TriggerZone);
                background.SetBuffer(buffer);
            }
        }
    }

    // Getting and setting the trigger zone
    public Box TriggerZone
    {
        get
        {
            // Rebuilds the shared box from this half by moving backward in z, the mirror of the
            // background half.
            Box triggerZone = new Box(boxTrigger);
            triggerZone.center.z -= boxTrigger.size.z / 2;
            triggerZone.center.z -= buffer / 2;

            // Round the center. This is still not accurate...
            triggerZone.center.z = Mathf.Round(triggerZone.center.z * 10000000) / 10000000;

            // Set the size
            triggerZone.size.z *= 2;
            triggerZone.size.z += buffer;
            return triggerZone;
        }
        set
        {
            // Both halves are cut from the same shared box.
            SetTriggerZone(value);
            if (background != null)
            {
                background.SetTriggerZone(value);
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
        boxTrigger.center.z += boxTrigger.size.z / 2;

        // Fit the foreground in the buffer
        boxTrigger.center.z += buffer / 2;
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
            // Changes to the buffer go to both halves.
            SetBuffer(value);
            if (background != null)
            {
                background.SetBuffer(value);
            }
        }
    }

    // Setting the buffer and ensuring it doesn't exceed the size of the box
    public void SetBuffer(float value)
    {
        // Rebuilds the shared box with the old buffer first, so changing the buffer does not
        // change the total depth.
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
        // Check if there is a background
        if (background != null)
        {
            // Calculate the offset position between the player and the background
            Vector3 playerPosition = GameManager.Instance.characterControl.transform.position;
            // Moves the player by the offset between the two zones, keeping the position relative
            // to the zone.
            playerPosition -= transform.position;
            playerPosition += background.transform.position;

            // Set the player's position to be in front of the background
            GameManager.Instance.characterControl.transform.position = playerPosition;

            // Enable the object to display only in the background if it exists
            if (background.showInBackgroundOnly != null)
            {
                // The player is moved before the visibility changes, the opposite order from the
                // background half.
                background.showInBackgroundOnly.SetActive(true);
            }

            // Disable the foreground container if it exists
            if (foregroundContainer != null)
            {
                foregroundContainer.SetActive(false);
            }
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
        // Shows the space beside this half, across the buffer, where the background half sits.
        entryArea.center.z -= boxTrigger.size.z;
        entryArea.center.z -= buffer;
        entryArea.DrawGizmo();
    }
}
