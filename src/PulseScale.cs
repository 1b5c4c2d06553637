/*
 * Sets uniform scale to baseScale + amplitude × (sin(fixedTime × speed) - 0.5), so defaults swing
 * between 0.9625 and 1.0125.
 */
using UnityEngine;

public class PulseScale : MonoBehaviour
{
    public float baseScale = 1;
    public float speed = 5;
    public float amplitude = 0.025f;
    void Update()
    {
        float result = Mathf.Sin(Time.fixedTime * speed);
        result -= 0.5f;
        result *= amplitude;
        result += baseScale;
        transform.localScale = Vector3.one * result;
    }
}
