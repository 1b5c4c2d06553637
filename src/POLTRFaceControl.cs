using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The phone's face: its images get their own copy of their material, whose float properties
/// the perturbation sets.
/// </summary>
public class POLTRFaceControl : MonoBehaviour
{
    public Image[] visuals;

    void Awake()
    {
        foreach (var visual in visuals)
        {
            if (visual.material)
                visual.material = new Material(visual.material);
        }
    }

    public void SetPerturbation(string minParameter, float min, string maxParameter, float max)
    {
        foreach (var visual in visuals)
        {
            if (visual.material)
            {
                visual.material.SetFloat(minParameter, min);
                visual.material.SetFloat(maxParameter, max);
            }
        }
    }
}
