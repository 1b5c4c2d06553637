/*
 * Two-bone leg IK: bends a thigh and leg so the foot reaches ikTarget while the foot keeps its
 * world rotation. GetFixedValues must run first, because it records the bone lengths and rest
 * rotations that the other methods read. ComputePositions finds knee and foot points, and ApplyIK
 * resets both bones to rest and turns each one toward its point with OrientBone. The axis enums
 * say which local axis of each bone points along it and which is its bend axis.
 */
using UnityEngine;

public class FootIK : MonoBehaviour
{
    public Transform thigh, leg, foot, toes, toesEnd;
    public EnumDirection thighForward = EnumDirection.negY;
    public EnumDirection thighUpward = EnumDirection.z;
    public EnumDirection legForward = EnumDirection.negY;
    public EnumDirection legUpward = EnumDirection.z;
    public Vector3 ikTarget;
    #region fixedValues
    /// <summary>
    /// Set only by GetFixedValues and serialized, so they persist from the pose in which it was
    /// called.
    /// </summary>
    [SerializeField] float thighLength, legLength, totalLength;
    [SerializeField] Quaternion defaultThighRotation;
    [SerializeField] Quaternion defaultLegRotation;
    [SerializeField] float thighTotalLengthRatio;
    #endregion
    /// <summary>
    /// Knee and foot points from ComputePositions, read by ApplyIK and the gizmos.
    /// </summary>
    private Vector3 legPosition, footPosition;

    #region properties
    public void InitializeIKTarget()
    {
        ikTarget = foot.position + Vector3.up * FootYOffset;
    }
    /// <summary>
    /// Zero or negative: how far the lowest of foot, toes and toes end lies below the foot bone.
    /// For example, toes 0.05 below the foot give -0.05.
    /// </summary>
    public float FootYOffset
    {
        get
        {
            var result = foot.position.y;
            if (toes != null)
            {
                result = Mathf.Min(result, toes.position.y);
            }
            if (toesEnd != null)
            {
                result = Mathf.Min(result, toesEnd.position.y);
            }
            return result - foot.position.y;
        }
    }
    /// <summary>
    /// Raises ikTarget by the toe depth, so the foot bone goes where its lowest point touches
    /// ikTarget; InitializeIKTarget is the inverse.
    /// </summary>
    public Vector3 OffsetIkTarget
    {
        get { return ikTarget - Vector3.up * FootYOffset; }
    }
    #endregion
    #region Methods
    void ComputePositions()
    {
        footPosition = OffsetIkTarget;
        var footDirection = (footPosition - thigh.position).normalized;
        // Out of reach: the foot point is pulled back along the same direction to full leg length,
        // and the knee lands on the straight line.
        bool totalLenghtPassed = Vector3.Distance(thigh.position, footPosition) > totalLength;
        if (totalLenghtPassed)
        {
            footPosition = thigh.position + footDirection * totalLength;
        }
        // Places the knee on the thigh-to-foot line at the thigh's share of the distance.
        legPosition = Vector3.Lerp(thigh.position, footPosition, thighTotalLengthRatio);
        if (!totalLenghtPassed)
        {
            // Bend direction is perpendicular to the thigh's rest upward axis and the foot
            // direction, so the knee moves out of that line within the bend plane.
            var direction = Vector3.Cross(EnumDirectionExtensions.GetLocalDirection(thighUpward, thigh.parent.rotation * defaultThighRotation, true), footDirection).normalized;
            var distanceToThigh = Vector3.Distance(thigh.position, legPosition);
            // The distance here is ratio times a length no more than totalLength, so it never
            // exceeds thighLength. Example: thigh 0.4, ratio 0.5, foot 0.6 away gives 0.3, and the
            // knee moves sqrt(0.16-0.09) ≈ 0.265, leaving it 0.4 from the thigh.
            var distanceToLeg = Mathf.Sqrt(thighLength * thighLength - distanceToThigh * distanceToThigh);
            legPosition += direction * distanceToLeg;

        }
    }


    public void GetFixedValues()
    {
        // Skipped unless all three bones are assigned; the current pose becomes the rest pose
        // ApplyIK resets to.
        if (thigh && leg && foot)
        {
            thighLength = Vector3.Distance(thigh.position, leg.position);
            legLength = Vector3.Distance(leg.position, foot.position);
            totalLength = thighLength + legLength;
            thighTotalLengthRatio = thighLength / totalLength;
            defaultThighRotation = thigh.localRotation;
            defaultLegRotation = leg.localRotation;
        }
    }
    public void ApplyIK()
    {
        ComputePositions();
        // The foot's world rotation is saved and restored afterwards, so turning the thigh and leg
        // does not turn the foot.
        Quaternion lastFootRotation = foot.rotation;
        // Starting from rest each call keeps the result independent of last frame. The thigh goes
        // first because the leg's position depends on it.
        thigh.localRotation = defaultThighRotation;
        leg.localRotation = defaultLegRotation;
        OrientBone(thigh, legPosition, thighForward, thighUpward);
        OrientBone(leg, footPosition, legForward, legUpward);
        foot.rotation = lastFootRotation;
    }
    /// <summary>
    /// Two turns: first about the upward axis by the signed angle from forward to the target, then
    /// about the axis perpendicular to upward and forward. Rotate works in local space, hence
    /// InverseTransformDirection.
    /// </summary>
    void OrientBone(Transform bone, Vector3 target, EnumDirection forward, EnumDirection upward)
    {
        Vector3 distanceToTarget = target - bone.position;
        Vector3 upwardDirection = EnumDirectionExtensions.GetLocalDirection(upward, bone, true);
        var angleToUp = Vector3.SignedAngle(EnumDirectionExtensions.GetLocalDirection(forward, bone, true), distanceToTarget, upwardDirection);
        bone.Rotate(bone.InverseTransformDirection(upwardDirection), angleToUp);
        upwardDirection = Vector3.Cross(EnumDirectionExtensions.GetLocalDirection(upward, bone, true), EnumDirectionExtensions.GetLocalDirection(forward, bone, true));
        angleToUp = Vector3.SignedAngle(EnumDirectionExtensions.GetLocalDirection(forward, bone, true), distanceToTarget, upwardDirection);
        bone.Rotate(bone.InverseTransformDirection(upwardDirection), angleToUp);
    }
    #endregion
    #region oldMethods
    public void SetIK(Vector3 ikTarget)
    {
        this.ikTarget = ikTarget;
        ApplyIK();
    }

    /// <summary>
    /// Law of cosines, angle in degrees opposite oppositeSideLength: sides 3, 4, 5 give
    /// (25-9-16)/(-24) = 0, so 90.
    /// </summary>
    public float GetAngleFromTriangleSideLength(float adjacentSideLengthA, float adjacentSideLenghtB, float oppositeSideLength)
    {
        float angle = Mathf.Acos(((Mathf.Pow(oppositeSideLength, 2) - Mathf.Pow(adjacentSideLengthA, 2) - Mathf.Pow(adjacentSideLenghtB, 2)) / (-2 * adjacentSideLengthA * adjacentSideLenghtB)));
        angle = Mathf.Rad2Deg * angle;
        return angle;
    }
    #endregion
    private void OnDrawGizmosSelected()
    {
        // Runs ComputePositions in the editor too, drawing the knee chain in orange, bend axes in
        // red and forward axes in yellow.
        ComputePositions();
        Gizmos.color = new Color(1, 0.5f, 0);
        Gizmos.DrawLine(thigh.position, legPosition);
        Gizmos.DrawWireSphere(legPosition, 0.075f);
        Gizmos.DrawLine(legPosition, footPosition);
        Gizmos.DrawWireSphere(footPosition, 0.075f);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(thigh.position, thigh.position + EnumDirectionExtensions.GetLocalDirection(thighUpward, thigh, true));
        Gizmos.DrawLine(leg.position, leg.position + EnumDirectionExtensions.GetLocalDirection(legUpward, leg, true));
        Gizmos.DrawWireSphere(OffsetIkTarget, 0.1f);
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(thigh.position, thigh.position + EnumDirectionExtensions.GetLocalDirection(thighForward, thigh, true));
        Gizmos.DrawLine(leg.position, leg.position + EnumDirectionExtensions.GetLocalDirection(legForward, leg, true));
    }
}
