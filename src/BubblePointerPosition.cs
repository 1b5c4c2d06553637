/*
 * Each late update, this places a pointer on the edge of a rectangle around this object and turns
 * it to face a target. The target's offset from the rectangle centre is rescaled onto the border,
 * so the pointer stays on that border while it tracks the target.
 */
using UnityEngine;

public class BubblePointerPosition : MonoBehaviour
{
    public Vector2 offset;
    public Transform pointer;
    public Transform target;
    Vector2 pos, origin;
    
    public Vector2 limits;

    private void LateUpdate()
    {
        origin = transform.localToWorldMatrix.MultiplyPoint(offset);

        pos = target.position;
        pos -= origin;
        // limits are half-extents in local space, converted to world scale before confining.
        pos = RectConfineVector2(pos, transform.localToWorldMatrix.MultiplyVector(limits));
        pos += origin;

        pointer.transform.position = pos;

        LookAt2D(pointer, target.position);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(target.position, 3);
        Gizmos.DrawLine(transform.localToWorldMatrix.MultiplyPoint(offset), pointer.position);
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireSphere(offset, 10);
        Gizmos.DrawWireCube(offset, new Vector3(limits.x * 2, limits.y * 2, 0));
    }

    /// <summary>
    /// Divides by the larger absolute component so that one component becomes 1, then scales by the
    /// half-extents; e.g. (3,1) with (4,2) gives (4,0.67), a point on the border.
    /// </summary>
    Vector2 RectConfineVector2(Vector2 vector2, Vector2 dimensions)
    {
        float ratio = Mathf.Min(Mathf.Abs( dimensions.x), Mathf.Abs(dimensions.y)) / Mathf.Max(Mathf.Abs(dimensions.x), Mathf.Abs(dimensions.y));

        var ratioVector = vector2 * ratio;
        ratioVector = SquareConfineVector2(ratioVector);
        ratioVector *= dimensions;

        return ratioVector;
    }

    Vector2 SquareConfineVector2(Vector2 vector2)
    {
        float originalMagnitude = Mathf.Max(Mathf.Abs(vector2.x), Mathf.Abs(vector2.y));
        return vector2 / originalMagnitude;
    }

    void LookAt2D(Transform toRotate, Vector2 targ)
    {
        Vector2 lookVector = targ - (Vector2)toRotate.position;
        float zRotation = Vector2ToAngle(lookVector);
        toRotate.transform.rotation = Quaternion.AngleAxis(zRotation, Vector3.forward);
    }

    /// <summary>
    /// Angle in degrees from the +x axis; e.g. (0,1) gives 90.
    /// </summary>
    float Vector2ToAngle(Vector2 dir)
    {
        return Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
    }
}
