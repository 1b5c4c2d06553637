/*
 * Keeps a static list of enabled instances, so SetCameras can give every listed canvas the camera
 * from GameManager's cameraMovement as its world camera. Enabling adds an instance and disabling
 * removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiveMainCameraToCanvas : MonoBehaviour
{
    public static List<GiveMainCameraToCanvas> Instances = new();
    public Canvas canvas;

    public void SetCamera()
    {
        canvas.worldCamera = GameManager.Instance.cameraMovement.cam;
    }
    private void OnEnable()
    {
        Instances.Add(this);
    }

    private void OnDisable()
    {
        Instances.Remove(this);
    }

    public static void SetCameras()
    {
        foreach(var instance in Instances)
        {
            instance.SetCamera();
        }
    }
}
