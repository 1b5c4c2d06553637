/*
 * Maps the float ResultData of a path trigger, blended by LerpData, to camera zoom: SetZoom snaps
 * it on start, and each enter or stay call takes one SmoothSetZoomStep toward it. CameraSet skips
 * all of this when there is no GameManager or camera.
 */
using UnityEngine;

public class CameraPath : PathTrigger<float>
{
    public override float LerpData(float a, float b, float time)
    {
        return Mathf.Lerp(a, b, time);
    }

    public bool CameraSet => GameManager.Instance != null && GameManager.Instance.cameraMovement != null;

    public override void OnTriggerStart()
    {
        if (CameraSet)
        {
            GameManager.Instance.cameraMovement.SetZoom(ResultData);
        }
    }

    public override void OnTriggerEnter()
    {
        OnTriggerStay();
    }

    public override void OnTriggerStay()
    {
        if (CameraSet)
        {
            GameManager.Instance.cameraMovement.SmoothSetZoomStep(ResultData);
        }
    }
}
