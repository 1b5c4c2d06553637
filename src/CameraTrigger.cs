/*
 * Trigger area that hands a limit rectangle and a zoom to the shared CameraMovement when the
 * player arrives, snapping them when the player starts inside and easing them when the player
 * walks in. The limits are stored relative to the trigger and mapped to world space by the
 * transform's scale and position. The margin properties tie the trigger rectangle's edges to the
 * limit edges, and setting CameraLimits keeps all four margins, so the trigger rectangle moves
 * with the limits.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public class CameraTrigger : PlayerTrigger
{
    public bool changeLimits = true;
    public Rect cameraLimits = new Rect(-4, -4, 8, 8);
    public bool changeZoom = true;
    public float zoom = 5;

    public bool useMargin = true;

    public UnityEvent extraEvent;

    public Rect CameraLimits
    {
        get => cameraLimits;
        set
        {
            // Margins are read before the assignment and reapplied after it. Example: limits xMin
            // -4 and trigger xMin -3 give LeftMargin 1; setting limits xMin to -6 moves the
            // trigger xMin to -5.
            float leftMargin = LeftMargin;
            float rightMargin = RightMargin;
            float topMargin = TopMargin;
            float bottomMargin = BottomMargin;
            cameraLimits = value;
            LeftMargin = leftMargin;
            RightMargin = rightMargin;
            TopMargin = topMargin;
            BottomMargin = bottomMargin;
        }
    }

    public Rect WorldSpaceCameraLimits
    {
        get
        {
            Rect ret = new Rect(CameraLimits);
            // Set after the size, so the rect is scaled about its centre.
            ret.size *= (Vector2)transform.lossyScale;
            // The centre offset is not scaled: a local centre (1,0) at scale 2 and position (10,0)
            // gives a world centre (11,0) and a doubled size.
            ret.center = CameraLimits.center + (Vector2)transform.position;
            return ret;
        }
        set
        {
            Rect lossyLimits = value;
            lossyLimits.size /= (Vector2)transform.lossyScale;
            lossyLimits.center = value.center - (Vector2)transform.position;

            // Goes through CameraLimits so the margins follow the new limits.
            CameraLimits = lossyLimits;
        }
    }

    public override void OnPlayerStartsIn()
    {
        if (changeZoom)
        {
            GameManager.Instance.cameraMovement.SetZoom(zoom);
        }

        if (changeLimits)
        {
            GameManager.Instance.cameraMovement.SetLimits(WorldSpaceCameraLimits);
        }

        // The follow point is snapped after zoom and limits are in place, so the next FixedUpdate
        // places the camera without easing it.
        GameManager.Instance.cameraMovement.InstantToTarget();

        extraEvent.Invoke();
    }
    public override void OnPlayerEnter()
    {
        if (changeZoom)
        {
            GameManager.Instance.cameraMovement.SmoothSetZoom(zoom);
        }

        if (changeLimits)
        {
            GameManager.Instance.cameraMovement.SmoothSetLimits(WorldSpaceCameraLimits);
        }

        extraEvent.Invoke();
    }

    /// <summary>
    /// Each margin is the distance from a limit edge inward to the matching trigger edge, positive
    /// when the trigger lies inside the limits. The setters move the trigger edge, not the limits.
    /// </summary>
    public float LeftMargin
    {
        get => rectTrigger.xMin - cameraLimits.xMin;

        set => rectTrigger.xMin = cameraLimits.xMin + value;
    }
    public float RightMargin
    {
        get => cameraLimits.xMax - rectTrigger.xMax;

        set => rectTrigger.xMax = cameraLimits.xMax - value;
    }
    public float TopMargin
    {
        get => cameraLimits.yMax - rectTrigger.yMax;

        set => rectTrigger.yMax = cameraLimits.yMax - value;
    }
    public float BottomMargin
    {
        get => rectTrigger.yMin - cameraLimits.yMin;

        set => rectTrigger.yMin = cameraLimits.yMin + value;
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        Gizmos.color = new Color(1, 1, 1);

        // White box for the limits, with lines joining its corners to the matching corners of the
        // trigger rectangle.
        Gizmos.DrawWireCube(WorldSpaceCameraLimits.center, WorldSpaceCameraLimits.size);

        Gizmos.DrawLine(WorldSpaceCameraLimits.min, WorldSpaceRectTrigger.min);
        Gizmos.DrawLine(WorldSpaceCameraLimits.max, WorldSpaceRectTrigger.max);
        Gizmos.DrawLine(new Vector2(WorldSpaceCameraLimits.xMin, WorldSpaceCameraLimits.yMax), new Vector2(WorldSpaceRectTrigger.xMin, WorldSpaceRectTrigger.yMax));
        Gizmos.DrawLine(new Vector2(WorldSpaceCameraLimits.xMax, WorldSpaceCameraLimits.yMin), new Vector2(WorldSpaceRectTrigger.xMax, WorldSpaceRectTrigger.yMin));
    }
}
