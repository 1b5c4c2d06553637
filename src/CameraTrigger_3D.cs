/*
 * Gives the same limit and zoom hand-off as the 2D camera trigger, for a 3D player trigger box.
 * extraEvent fires first, and the camera work is skipped when GameManager or its CameraMovement is
 * missing. The limits are stored relative to the transform and mapped to world space by x/y scale
 * and position, with no margin link to the box.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public class CameraTrigger_3D : PlayerTrigger_3D
{
    public bool changeLimits = true;
    [DetailedRect] public Rect cameraLimits = new Rect(-4, -4, 8, 8);
    public bool changeZoom = true;
    public float zoom = 5;

    public UnityEvent extraEvent;

    public Rect WorldSpaceCameraLimits
    {
        get
        {
            Rect ret = new Rect(cameraLimits);
            // Set after the size, so the rect is scaled about its centre.
            ret.size *= (Vector2)transform.lossyScale;
            ret.center = cameraLimits.center + (Vector2)transform.position;
            return ret;
        }
        set
        {
            Rect lossyLimits = value;
            lossyLimits.size /= (Vector2)transform.lossyScale;
            lossyLimits.center = value.center - (Vector2)transform.position;

            cameraLimits = lossyLimits;
        }
    }

    public override void OnPlayerStartsIn()
    {
        extraEvent.Invoke();

        if (GameManager.Instance == null) return;
        if (GameManager.Instance.cameraMovement == null) return;

        if (changeZoom)
        {
            GameManager.Instance.cameraMovement.SetZoom(zoom);
        }

        if (changeLimits)
        {
            GameManager.Instance.cameraMovement.SetLimits(WorldSpaceCameraLimits);
        }

        GameManager.Instance.cameraMovement.InstantToTarget();
    }

    public override void OnPlayerEnter()
    {
        extraEvent.Invoke();

        if (GameManager.Instance == null) return;
        if (GameManager.Instance.cameraMovement == null) return;

        if (changeZoom)
        {
            GameManager.Instance.cameraMovement.SmoothSetZoom(zoom);
        }

        if (changeLimits)
        {
            GameManager.Instance.cameraMovement.SmoothSetLimits(WorldSpaceCameraLimits);
        }
    }

    public override void OnDrawGizmos()
    {
        // Gizmos are drawn through the full local-to-world matrix, so the drawn limits also follow
        // rotation, which WorldSpaceCameraLimits ignores.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.green;
        boxTrigger.DrawWireGizmo();

        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(cameraLimits.center, cameraLimits.size);
    }
}
