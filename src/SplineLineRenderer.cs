/*
 * Samples a spline at about segmentLength steps over the normalized range and feeds the points, in
 * this object's local space, to a MeshLineRenderer, in edit mode too. LateUpdate re-samples only
 * when the spline's knots, segmentLength, range or renderer differ from the snapshot taken by
 * UpdatePreviousValues.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Splines;

[ExecuteAlways]
public class SplineLineRenderer : MonoBehaviour
{
    public SplineContainer spline;
    [Min(0.01f)] public float segmentLength = 0.5f;
    public MeshLineRenderer meshLineRenderer;
    public Vector2 range = new Vector2(0, 1);
    Spline previousSpline;
    MeshLineRenderer previousMeshLineRenderer;
    float previousSegmentLength;
    Vector2 previousRange;
    void UpdatePreviousValues()
    {
        previousMeshLineRenderer = meshLineRenderer;
        // A copy, so knots edited in place compare unequal next frame.
        previousSpline = new Spline(spline.Spline);
        previousSegmentLength = segmentLength;
        previousRange = range;
    }
    bool ValuesChanged
    {
        get
        {
            // An unset spline, or one not read yet because a field was unset, counts as a change, so
            // UpdateLine logs what is missing instead of reading a null spline.
            return previousMeshLineRenderer != meshLineRenderer || spline == null || previousSpline == null
            || !previousSpline.Knots.SequenceEqual(spline.Spline.Knots)
            || previousSegmentLength != segmentLength || previousRange != range;
        }
    }

    void OnEnable()
    {
        UpdateLine();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (ValuesChanged)
        {
            UpdateLine();
        }
    }
    void UpdateLine()
    {
        if (spline == null)
        {
            Debug.Log("Spline not set");
            return;
        }
        if (meshLineRenderer == null)
        {
            Debug.Log("LineRenderer not set");
            return;
        }
        // Snapshots are taken only once both fields are set, so a missing one keeps counting as a
        // change.
        UpdatePreviousValues();
        // New points differ from the renderer's snapshot, so it rebuilds its mesh on its next
        // LateUpdate.
        meshLineRenderer.points = PointsFromSpline();
    }
    Vector3[] PointsFromSpline()
    {
        // Length 10, range 0 to 1 and segmentLength 3 give ratio 3.33 and count 4. The 5 points
        // then sit at t = 0, 0.3, 0.6, 0.9 and 1.2, clamped to 1, so the last step is shorter.
        float steppedRange = spline.CalculateLength() * (range.y - range.x);
        float ratio = steppedRange / segmentLength;
        int count = Mathf.FloorToInt(ratio);
        if (ratio > count)
        {
            count++;
        }
        Vector3[] points = new Vector3[count + 1];
        float segmentsInRange = steppedRange / segmentLength;
        for (int i = 0; i < points.Length; i++)
        {
            float t = i;
            t /= segmentsInRange;
            t = Mathf.Clamp01(t);
            t = Mathf.Lerp(range.x, range.y, t);
            // Spline positions are in world space, and the renderer's points are local to this
            // object.
            points[i] = transform.worldToLocalMatrix.MultiplyPoint(spline.EvaluatePosition(t));
        }
        return points;
    }
}
