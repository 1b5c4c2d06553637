/*
 * Moves the object opposite to the main camera's offset from camNeutralPosition, scaled by
 * parralaxLevel, on the chosen axes, keeping its start position as the base and its z.
 */
using System;
using UnityEngine;

public class Parallax : MonoBehaviour
{
    public float parralaxLevel;
    /// <summary>
    /// Flags: Both is Horizontal | Vertical, so HasFlag is true for each.
    /// </summary>
    [Flags]
    public enum MovementDirection
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        Both = 3
    }
    public MovementDirection movementDirection = MovementDirection.Both;
    public Vector2 camNeutralPosition = new Vector2(0, 0);
    Vector2 position;


    // Start is called before the first frame update
    void Start()
    {
        // Start position is the base every frame builds on.
        position = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        float newX = position.x;
        float newY = position.y;
        if (movementDirection.HasFlag(MovementDirection.Horizontal))
        {
            // Camera x 10, neutral 0, level 0.5: x moves by -5.
            newX += (camNeutralPosition.x - Camera.main.transform.position.x) * parralaxLevel;
        }
        if (movementDirection.HasFlag(MovementDirection.Vertical))
        {
            newY += (camNeutralPosition.y - Camera.main.transform.position.y) * parralaxLevel;
        }
        transform.position = new Vector3(newX, newY, transform.position.z);
    }
}
