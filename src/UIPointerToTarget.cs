using UnityEngine;

/// <summary>
/// For an oblong pointer, sets its position slide between two points 
/// (the start and end of the oblong), 
/// and its rotation to point at a target.
/// </summary>
public class UIPointerToTarget : MonoBehaviour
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
  /// Share of the way from the zone's position toward the target; 0.75 with zone x 0 and target x
  /// 100 gives 75 before clamping.
  /// </summary>
  [Range(0, 1)]
  public float xPositionAffecter = 0.75f;
  [Range(0, 1)]
  public float yPositionAffecter = 0.5f;
  private IPointerTarget target;
  /// <summary>
  /// The target
  /// </summary>
  public IPointerTarget Target
  {
    get
    {
      return target;
    }
    set
    {
      target = value;

      // The setter also shows or hides the pointer; SetTargetNull does not.
      SetPointerActiveIfTarget();
    }
  }

  private void OnEnable()
  {
    SetPointerActiveIfTarget();
  }
  private void Update()
  {
    // The pointer is only aimed while it is active.
    if (target != null && pointer.gameObject.activeInHierarchy)
    {
      PointToTarget();
    }
  }

  void SetPointerActiveIfTarget()
  {
    if (target == null)
    {
      pointer.gameObject.SetActive(false);
    }
    else
    {
      pointer.gameObject.SetActive(true);
    }
  }

  void PointToTarget()
  {
    Rect worldRect = pointerZone.WorldSpaceRect();

    float xPos = Mathf.Lerp(pointerZone.position.x, target.PointerTargetPosition.x, xPositionAffecter);
    // Clamped per axis to the zone's world rect.
    xPos = Mathf.Clamp(xPos, worldRect.min.x, worldRect.max.x);

    float yPos = Mathf.Lerp(pointerZone.position.y, target.PointerTargetPosition.y, yPositionAffecter);
    yPos = Mathf.Clamp(yPos, worldRect.min.y, worldRect.max.y);

    pointer.position = new Vector3(xPos, yPos, pointer.position.z);

    Vector2 direction = target.PointerTargetPosition - (Vector2)pointer.position;
    direction.Normalize();

    // Angle from up, so the pointer graphic must point up at zero rotation.
    float angle = Vector2.SignedAngle(Vector2.up, direction);
    // World rotation, overriding any parent rotation.
    pointer.rotation = Quaternion.Euler(0, 0, angle);
  }

  /// <summary>
  /// Set the target to null.
  /// </summary>
  public void SetTargetNull()
  {  
    // Leaves the pointer visible; Update stops aiming it, so it keeps its last pose.
    target = null;
  }

  /// <summary>
  /// Set an instance's name as target.
  /// </summary>
  /// <param name="name"></param>
  public void SetInterractableAsTarget(string name)
  {
    if (string.IsNullOrEmpty(name))
    {
      SetTargetNull();
    }
    else
    {
      // A name with no matching instance clears the target and hides the pointer.
      if (IPointerTarget.InstancesContainsName(name, out IPointerTarget interractable))
      {
        target = interractable;
      }
      else
      {
        target = null;
      }
    }

    SetPointerActiveIfTarget();
  }
  public void SetInterractableAsTarget(DefineSpeaker defineSpeaker)
  {
		Debug.Log($"<color=blue>1</color>");
    // Tutorial dialogue and a missing speaker both clear the target without changing pointer
    // visibility.
    if(GameManager.Instance.Mode == GameManager.GameMode.tutorialDialogue || defineSpeaker == null)
    {
      SetTargetNull();
      return;
    }

    if (defineSpeaker.speakerType == DefineSpeaker.SpeakerType.Character)
    {
      if (defineSpeaker.speaker)
      {
        SetInterractableAsTarget(defineSpeaker.speaker.name);
      }
      else
      {
        // An empty name clears the target and also hides the pointer.
        SetInterractableAsTarget("");
      }
    }
    else
    {
      // Speakers that are not instances are looked up by speakerName.
      SetInterractableAsTarget(defineSpeaker.speakerName);
    }
  }
}
