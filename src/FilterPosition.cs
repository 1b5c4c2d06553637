/*
 * Moves the lens's UI element. With mouse and keyboard it uses FollowCursor's mouse tracking, but
 * only in modes listed in filterMovementGameModes. With other input types, the stick value from
 * MoveFilter is eased into a velocity in Update, then applied and clamped to the canvas.
 * FilterEventCast, on a performed input, picks the nearest matching FilterEvent within a detection
 * zone around the lens and calls its OnClick. Casting is blocked for 0.1 s after each enable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class FilterPosition : FollowCursor
{
    public float movementSpeed = 12;
    public float baseInputSpeed = 5;          //speed if the stick ain't moving (for smooth movement on small inputs)
    /// <summary>
    /// Adds to baseInputSpeed in proportion to how far the current movement is from the stick
    /// input.
    /// </summary>
    public float inputSpeedDistanceFactor = 7;
    [Range(0, 1)] public float startPositionX = .5f;
    [Range(0, 1)] public float startPositionY = .5f;
    public FilterManager filterManager;
    private Vector2 movement;
    private Vector2 inputMovement;
    public LayerMask layerMask;
    /// <summary>
    /// Fraction of the element's size removed per axis for the detection zone; a margin of (0.2,
    /// 0.5) on a 100 by 60 rect gives 80 by 30.
    /// </summary>
    [Min(0)] public Vector2 detectionMargin;
    private RectTransform rectTransform;
    /// <summary>
    /// Blocks FilterEventCast until AllowCast has waited 0.1 s after enabling, so the input that
    /// opened the lens does not also cast.
    /// </summary>
    private bool canCast;

    private void Awake()
    {
        rectTransform = transform as RectTransform;
    }

    private void OnEnable()
    {
        // Restarted on each enable; OnDisable resets the flag in case the coroutine was cut short.
        StartCoroutine(AllowCast());

        if (GameManager.Instance.InputType != GameManager.InputTypeEnum.mouseKeyboard)
        {
            float horizontalRange = canvas.rect.width;
            float verticalRange = canvas.rect.height;
            // Non-mouse input starts from a fixed fraction of the canvas, e.g. 0.5 of a 1920 by
            // 1080 rect gives (960, 540).
            Vector3 startPosition = new Vector3(horizontalRange * startPositionX, verticalRange * startPositionY, 0);
            rectTransform.anchoredPosition = startPosition;
        }
    }

    private void OnDisable()
    {
        canCast = false;
    }

    public void MoveFilter(InputAction.CallbackContext context)
    {
        // Outside the allowed modes the input is zeroed, so Update eases the lens to a stop.
        if (GameManager.Instance.filterManager.filterMovementGameModes.HasFlag(GameManager.Instance.ModeMask))
        {
            inputMovement = context.ReadValue<Vector2>();
        }
        else
        {
            inputMovement = Vector2.zero;
        }

        // Caps the length at 1 and keeps the direction: (0.9, 0.9), length about 1.27, becomes
        // about (0.71, 0.71).
        float inputMagnitude = Mathf.Clamp01(inputMovement.magnitude);
        inputMovement = inputMovement.normalized * inputMagnitude;
    }

    private void Update()
    {
        if (GameManager.Instance && GameManager.Instance.InputType != GameManager.InputTypeEnum.mouseKeyboard)
        {
            float distanceBasedInputSpeed = baseInputSpeed;
            // The ease rate grows with the gap. With the lens at rest and the stick fully pushed,
            // the gap is 1, so 5 + 1 × 7 = 12 units per second, falling toward 5 as movement
            // catches up.
            distanceBasedInputSpeed += Vector2.Distance(movement, inputMovement) * inputSpeedDistanceFactor;
            movement = Vector2.MoveTowards(movement, inputMovement, distanceBasedInputSpeed * Time.deltaTime);

            Vector2 newPosition = transform.position;
            newPosition += movement * movementSpeed * Time.deltaTime;
            // Uses FollowCursor.ClampedPosition, which reads the canvas corners itself, to keep
            // the lens inside the canvas margins.
            newPosition = ClampedPosition(newPosition);

            transform.position = new Vector3(newPosition.x, newPosition.y, transform.position.z);
        }
        else
        {
            // Zeroed so that a later change back to a stick starts from rest.
            inputMovement = Vector2.zero;
            movement = Vector2.zero;
        }
    }

    public override void LateUpdate()
    {
        // Mouse following is skipped outside the allowed modes, leaving the lens where it was.
        if (GameManager.Instance && GameManager.Instance.filterManager.filterMovementGameModes.HasFlag(GameManager.Instance.ModeMask) && GameManager.Instance.InputType == GameManager.InputTypeEnum.mouseKeyboard)
        {
            base.LateUpdate();
        }
    }

    public Box2D ScreenScaledDetectionZone
    {
        get
        {
            Vector2 size = rectTransform.WorldSpaceRect().size;
            // Multiplies per axis; a margin of 1 or more leaves a zone of zero or negative size.
            Vector2 newSize = size * (Vector2.one - detectionMargin);
            return new Box2D(Vector2.zero, newSize);
        }
    }

    private IEnumerator AllowCast()
    {
        canCast = false;
        yield return new WaitForSeconds(.1f);
        canCast = true;
    }

    public void FilterEventCast(InputAction.CallbackContext context)
    {
        if (canCast && context.performed)
        {
            Box2D boxCast = ScreenScaledDetectionZone;

            Collider2D[] colliders = boxCast.OverlapBoxAll(transform.position, 0);

            float distance = Mathf.Infinity;
            FilterEvent shortestDistanceFilterEvent = null;

            // Picks the nearest collider inside the zone whose FilterEvent matches the filter;
            // other colliders are passed over.
            for (int i = 0; i < colliders.Length; i++)
            {
                Vector2 colliderCloctestPoint = colliders[i].ClosestPoint(transform.position);
                float newDistance = Vector2.Distance(transform.position, colliderCloctestPoint);
                // Distance is tested before GetComponent, so only closer colliders are queried.
                // Ties keep the earlier collider because the test is strict.
                if (newDistance < distance)
                {
                    FilterEvent filterEvent = colliders[i].GetComponent<FilterEvent>();
                    if (filterEvent && filterEvent.FilterTypeIsMatch)
                    {
                        distance = newDistance;
                        shortestDistanceFilterEvent = filterEvent;
                    }
                }
            }

            if (shortestDistanceFilterEvent)
            {
                // OnClick is async void and is not awaited; this returns while any picture
                // animation or dialogue is still running.
                shortestDistanceFilterEvent.OnClick();
            }
        }
    }

    private void OnDrawGizmos()
    {
        // OnDrawGizmos can run in the editor before Awake, so the RectTransform is fetched here
        // when missing.
        if (rectTransform == null)
        {
            rectTransform = transform as RectTransform;
        }

        Gizmos.color = Color.green;

        ScreenScaledDetectionZone.DrawWireGizmo(transform.position);
    }
}
