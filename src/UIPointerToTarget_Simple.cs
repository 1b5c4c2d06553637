using UnityEngine;

/// <summary>
/// For an oblong pointer, sets its position slide between two point 
/// (the start and end of the oblong), 
/// and its rotation to point the target.
/// </summary>
[ExecuteInEditMode]
public class UIPointerToTarget_Simple : MonoBehaviour
{
  /// <summary>
  /// The zone in which the pointer can move 
  /// (setted to the start and end of the oblong).
  /// </summary>
  public RectTransform pointerZone;
  /// <summary>
  /// The pointer, which must be an oblong-ish RectTransform.
  /// </summary>
  public RectTransform pointer;
  /// <summary>
  /// The target
  /// </summary>
  public Transform target;

  [Range(0, 1)]
  public float xPositionAffecter = 0.75f;
  [Range(0, 1)]
  public float yPositionAffecter = 0.5f;

  private void Update()
  {
    // Every reference is checked because this also runs in edit mode, where fields may be
    // unassigned.
    if (target != null && pointerZone != null && pointer != null && pointer.gameObject.activeInHierarchy)
    {
      PointerToTarget();
    }
  }

  public void PointerToTarget()
  {
    float xPos = Mathf.Lerp(pointerZone.position.x, target.position.x, xPositionAffecter);
    float yPos = Mathf.Lerp(pointerZone.position.y, target.position.y, yPositionAffecter);

    Vector2 pos = new Vector2(xPos, yPos);
    // Pulled into the zone with NearestPoint instead of per-axis clamping.
    pos = pointerZone.NearestPoint(pos);

    pointer.position = new Vector3(pos.x, pos.y, pointer.position.z);

    // The Vector3 difference is narrowed to Vector2, dropping z.
    Vector2 direction = target.position - pointer.position;
    direction.Normalize();

    // Angle from up, so the pointer graphic must point up at zero rotation.
    float angle = Vector2.SignedAngle(Vector2.up, direction);
    pointer.rotation = Quaternion.Euler(0, 0, angle);
  }
}
