/*
 * Makes a bone lag behind and swing back toward its rest direction like a spring, in the XY plane.
 * Start records the bone's up direction relative to its parent. FixedUpdate moves a target point
 * toward that rest point, with damped momentum and at a fixed distance, and LateUpdate turns the
 * bone's up toward the target.
 */
using UnityEngine;

public class SpringBone : MonoBehaviour
{
    public float distance = 0.5f;
    public float previousForceFactor = 0.6f;
    public float distanceFactor = 0.2f;
    /// <summary>
    /// Rest direction in the parent's space, so the rest point follows the parent's rotation.
    /// </summary>
    Vector3 targetDirection;
    Vector3 target;
    Vector3 force;
    Vector3 boneDirection;
    public void GetChildDistance()
    {
        if (transform.childCount > 0)
        {
            distance = Vector3.Distance(transform.position, transform.GetChild(0).position);
        }
    }
    Vector3 TargetPosition
    {
        get
        {
            return transform.position + transform.parent.TransformDirection(targetDirection) * distance;
        }
    }
    void Start()
    {
        targetDirection = transform.parent.InverseTransformDirection(transform.up);
        target = TargetPosition;
    }


    void FixedUpdate()
    {
        // Keeps momentum: with factor 0.6, 60% of last step's motion carries over, plus 0.2 of the
        // gap to the rest point.
        force *= previousForceFactor;
        force += (TargetPosition - target) * distanceFactor;
        target += force;
        var delta = target - transform.position;
        // Keeps the target exactly distance from the bone.
        delta = Vector3.Normalize(delta) * distance;
        target = transform.position + delta;
        // Target shares the bone's z, so the swing stays in the XY plane.
        target.z = transform.position.z;
    }
    void LateUpdate()
    {
        boneDirection = target - transform.position;
        // Keeps the bone's forward and points its local up at the target.
        transform.rotation = Quaternion.LookRotation(transform.forward, boneDirection);
    }
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            Gizmos.DrawWireSphere(transform.position + transform.up * distance, 0.1f);
        }
        else
        {
            Gizmos.DrawWireSphere(target, 0.1f);
            Gizmos.DrawWireSphere(TargetPosition, 0.05f);
        }
    }
}
