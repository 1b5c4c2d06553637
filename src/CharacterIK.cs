/*
 * Each frame, puts two FootIK legs on the ground under them and sets the root's height between the
 * two foot heights. LateUpdate resets the root, then GetPositions raycasts down under each offset
 * foot, smooths the hit heights across frames and blends the root height by the animator float
 * "ABTransition". The results go to each FootIK, and ApplyIK runs only for a foot whose lowest
 * point is below its target.
 */
using UnityEngine;

public class CharacterIK : MonoBehaviour
{
    public Animator animator;
    public LayerMask whatIsGround;
    public Transform root;
    public Vector3 rootBaseLocalPosition;
    public Vector3 rootTarget;
    public FootIK footA;
    public Vector3 footAOffset;
    public Vector3 footATarget;
    public FootIK footB;
    public Vector3 footBOffset;
    public Vector3 footBTarget;

    public float castDistance = 1;
    public float baseSmoothSpeed = 1;
    public float distanceFactor = 1;

    private float heightA;
    private float heightB;

    public Vector3 OffsetFootAPosition => footA.foot.position + footAOffset;
    public Vector3 OffsetFootBPosition => footB.foot.position + footBOffset;

    private void Start()
    {
        heightA = footA.foot.position.y;
        heightB = footB.foot.position.y;
    }
    private void LateUpdate()
    {
        // Reset before GetPositions, so the root.position read there starts from the base pose
        // each frame and not from last frame's shifted one.
        root.transform.localPosition = rootBaseLocalPosition;
        GetPositions();
        root.transform.position = rootTarget;
        footA.ikTarget = footATarget;
        footB.ikTarget = footBTarget;
        // foot y plus FootYOffset is the lowest of foot, toes and toes end, so IK runs only when
        // the animated foot would dip under its ground target.
        if (footA.foot.position.y + footA.FootYOffset < footATarget.y)
        {
            footA.ApplyIK();
        }
        if (footB.foot.position.y + footB.FootYOffset < footBTarget.y)
        {
            footB.ApplyIK();

        }

    }
    public Vector3 CastPosition(Vector3 origin)
    {
        // Starts castDistance above origin and reaches castDistance below it: with castDistance 1
        // and an unrotated object, origin y 0 is covered from y 1 to y -1. A miss returns origin
        // unchanged.
        if (Physics.Raycast(origin + transform.up.normalized * castDistance, -transform.up, out RaycastHit hit, castDistance * 2, whatIsGround))
        {
            return hit.point;
        }
        return origin;
    }
    void GetPositions()
    {
        var groundA = CastPosition(OffsetFootAPosition);
        var groundB = CastPosition(OffsetFootBPosition);
        // heightA and heightB carry over between frames and are only changed through
        // ExtraMath.DistanceBasedMoveToward.
        heightA = ExtraMath.DistanceBasedMoveToward(heightA, groundA.y, baseSmoothSpeed, distanceFactor, true);
        groundA.y = heightA;
        heightB = ExtraMath.DistanceBasedMoveToward(heightB, groundB.y, baseSmoothSpeed, distanceFactor, true);
        groundB.y = heightB;
        footATarget = groundA;
        footBTarget = groundB;
        rootTarget = root.position;
        var ABTransition = animator.GetFloat("ABTransition");
        // ABTransition 0 puts the root at foot A's target height, 1 at foot B's.
        rootTarget.y = Mathf.Lerp(footATarget.y, footBTarget.y, ABTransition);
    }

    private void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(rootTarget, 0.25f);
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(footATarget, 0.25f);
            Gizmos.DrawWireSphere(footBTarget, 0.25f);
        }
    }
}
