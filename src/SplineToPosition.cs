/*
 * Places the object at normalized position t on a spline, in edit mode too, and rotates it to
 * match. offset is measured in the spline's frame: x along the normal, y along the tangent, z
 * along world forward.
 */
using UnityEngine;
using UnityEngine.Splines;

[ExecuteInEditMode]
public class SplineToPosition : MonoBehaviour
{
    public SplineContainer spline;
    [Range(0, 1)]
    public float t;
    public Vector3 offset;
    void Update()
    {
        if (spline != null)
        {
            var axis = Vector3.forward;
            // Normalized, so the offsets are distances whatever the spline's speed at t.
            var tan = ((Vector3)spline.EvaluateTangent(t)).normalized;
            // The normal is the tangent turned -90° about world forward, in the XY plane.
            var nor = Quaternion.AngleAxis(-90, axis) * tan;
            var position = (Vector3)spline.EvaluatePosition(t);
            var add = offset.x * nor;
            add += offset.y * tan;
            add += offset.z * axis;
            transform.position = position + add;
            // Looks along world forward with local up against the tangent.
            transform.rotation = Quaternion.LookRotation(axis, -tan);
        }
    }
}
