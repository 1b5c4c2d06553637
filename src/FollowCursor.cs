using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Maps the mouse's screen fraction onto the canvas's world rectangle, then clamps the result
/// inside it.
/// </summary>
public class FollowCursor : MonoBehaviour
{
    public RectTransform canvas;
    [Range(0f, 100)] public float horizontalMargin = 5f;
    [Range(0f, 100)] public float verticalMargin = 5f;

    public virtual void LateUpdate()
    {
        var corners = new Vector3[4];
        canvas.GetWorldCorners(corners);

        Vector2 mouse = Input.mousePosition;
        // This is a 0–1 fraction of the screen.
        float horizontalFraction = mouse.x / Screen.width;
        float verticalFraction = mouse.y / Screen.height;

        Vector2 newPosition = corners[0];   //bottom left corner
        newPosition.x = Mathf.Lerp(corners[0].x, corners[2].x, horizontalFraction);
        newPosition.y = Mathf.Lerp(corners[0].y, corners[2].y, verticalFraction);

        newPosition = ClampedPosition(newPosition, corners);

        transform.position = new Vector3(newPosition.x, newPosition.y, transform.position.z);
    }

    public Vector2 ClampedPosition(Vector2 position, Vector3[] corners = null)
    {
        if (corners == null)
        {
            corners = new Vector3[4];
            canvas.GetWorldCorners(corners);
        }

        // The margin in pixels is divided by the screen size, then scaled to the canvas's world
        // size as the mouse is. For example, 5 / 1920 of a canvas 200 wide is about 0.52.
        float horizontalOffset = horizontalMargin / Screen.width * (corners[2].x - corners[0].x);
        float verticalOffset = verticalMargin / Screen.height * (corners[2].y - corners[0].y);
        position.x = Mathf.Clamp(position.x, corners[0].x + horizontalOffset, corners[2].x - horizontalOffset);
        position.y = Mathf.Clamp(position.y, corners[0].y + verticalOffset, corners[2].y - verticalOffset);

        return position;
    }
}
