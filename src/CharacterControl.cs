/*
 * Moves a box-shaped character by hand rather than through physics. Each FixedUpdate snaps it to
 * the ground, tests for ground, records a respawn point, applies gravity, sends it back to that
 * point when it touches a respawn volume, and then turns the stored input into a new position.
 * EvaluatedPosition finds that position with box casts that slide along walkable slopes, climb
 * steps through StepTest or slide along walls, while CastCollider keeps a skin gap at each
 * contact. MoveTo hands the transform to a scripted move and ignores input meanwhile, and
 * AnimatorSpeed and LookDirection mirror the motion onto the animator and the visual's x scale.
 */
using System.Collections.Generic;
using UnityEngine;
using ObjectMovement;
using Sirenix.OdinInspector;
using Debug = UnityEngine.Debug;
using System.Threading.Tasks;
using UnityEngine.InputSystem;

public class CharacterControl : MonoBehaviour, IMovable
{
    public static CharacterControl Instance { get { return GameManager.Instance.characterControl; } }
    public GameObject visual;
    /// <summary>
    /// Backing field for LookDirection; assigning it directly skips the flip of the visual.
    /// </summary>
    public ObjectMovement.IMovable.Direction lookDirection;
    public Animator animator;
    /// <summary>
    /// Collider box du character control, ses dimension sont importantes
    /// </summary>
    public Box boxCollider;
    public LayerMask collisionMask;
    public LayerMask respawnMask;
    public bool drawDebug = false;
    public bool drawDetailedDebug = false;
    [RadialSlider(75)]
    public Vector2 debugDirection = default;
    public float debugAmplitude = 5;
    public int debugMaxBounces = 20;
    public float speed = 10;
    public float gravity = -9.81f;
    public float maxSlopeAngle = 60;
    public float maxAngleDeviation = 90;
    public float maxStepHeight = 0.5f;
    public string speedAnimatorParameter = "speed";
    public string allowIdleVariantParameter = "allowIdleVariant";
    /// <summary>
    /// Gap kept between the box and geometry. CastCollider shortens every hit by it, and
    /// MinDistance is four times it, which is 0.4 with the default 0.1.
    /// </summary>
    public float skinWidth = 0.1f;
    public int stepSample = 5;
    /// <summary>
    /// maxBounces caps the slide iterations of a normal move, and stepMaxBounces caps the short
    /// horizontal probe inside StepTest.
    /// </summary>
    public int maxBounces = 5;
    public int stepMaxBounces = 3;
    /// <summary>
    /// Set while MoveTo runs so FixedUpdate skips input movement; snapping, gravity and the respawn
    /// checks still run.
    /// </summary>
    bool ignoreMovement = false;
    Vector3 inputMovement = Vector3.zero;
    /// <summary>
    /// Written by GroundTest: the hit normal when grounded, up otherwise.
    /// </summary>
    Vector3 groundNormal = Vector3.up;
    float m_AnimatorSpeed;
    /// <summary>
    /// Shared output slot for casts. GroundTest, GroundSnapVector, CollisionPosition and StepTest
    /// (through the call in EvaluatedPosition) all overwrite it, so it only holds the latest cast.
    /// </summary>
    RaycastHit hit;
    bool isGrounded;
    /// <summary>
    /// Overwritten by ComputeRespawnPoint whenever a grounded, unobstructed position is found, and
    /// read by MoveToRespawn.
    /// </summary>
    public Vector3 respawnPosition = default;

    /// <summary>
    /// Debug shapes queued by DrawCollider and DrawLine; OnDrawGizmos draws them and then clears
    /// both lists.
    /// </summary>
    List<Pair<Vector3, Color>> collidersToDraw = new List<Pair<Vector3, Color>>();
    List<Triple<Vector3, Vector3, Color>> linesToDraw = new List<Triple<Vector3, Vector3, Color>>();
    public Vector3 GravityForce { get { return new Vector3(0, gravity, 0); } }
    Transform IMovable.transform => transform;
    GameObject IMovable.gameObject => gameObject;
    /// <summary>
    /// Vecteur sur lequel le personnage est tourné. Si la value est modifiée, le scale de la visualisation sera modifié.
    /// </summary>
    public IMovable.Direction LookDirection
    {
        get => lookDirection;
        set
        {
            lookDirection = value;
            if (visual != null)
            {
                Vector3 visualLocalScale = visual.transform.localScale;
                // Only left and right change the scale. They force x to exactly -1 or 1, which
                // replaces any other x magnitude on the visual, and any other direction leaves the
                // scale as it is.
                switch (value)
                {
                    case IMovable.Direction.left:
                        visualLocalScale.x = -1;
                        break;
                    case IMovable.Direction.right:
                        visualLocalScale.x = 1;
                        break;
                }
                visual.transform.localScale = visualLocalScale;
            }
        }
    }
    public void LookTo(ObjectMovement.IMovable.Direction direction)
    {
        LookDirection = direction;
        Debug.Log("Look to " + direction.ToString());
    }
    public void LookTo(Vector3 targetPosition)
    {
        LookTo(ObjectMovementUtility.GetDirectionTo(transform, targetPosition));
    }
    /// <summary>
    /// Adds an animator update to the per-frame callback, blocks input movement, faces the target
    /// and awaits the shared movement helper. AnimatorSpeed is zeroed before input is re-enabled,
    /// so the next FixedUpdate starts from rest.
    /// </summary>
    public async Task MoveTo(Vector3 targePosition, float baseSpeed = ObjectMovementUtility.BaseSpeed, float movementSpeed = ObjectMovementUtility.MovementSpeed, float accelerationSpeed = ObjectMovementUtility.AccelerationSpeed, UnityEngine.Events.UnityAction<float> doEveryFrame = null)
    {
        if (doEveryFrame == null)
            doEveryFrame = (float speed) => { AnimatorSpeed = speed; };
        else
            doEveryFrame += (float speed) => { AnimatorSpeed = speed; };
        ignoreMovement = true;
        LookTo(targePosition);
        await ObjectMovementUtility.MoveTo(transform, targePosition, baseSpeed, movementSpeed, accelerationSpeed, doEveryFrame);
        AnimatorSpeed = 0;
        ignoreMovement = false;
    }

    /// <summary>
    /// Le visuel speed du character controleur.
    /// Cette variable est transmise aux animation.
    /// </summary>
    float AnimatorSpeed
    {
        get { return m_AnimatorSpeed; }
        // The raw value is stored, but the animator parameter only moves toward it by at most 1
        // per second of frame time. From 0 toward 0.2 with a 0.02 s step, it reaches 0.02, so the
        // animation eases in over repeated sets.
        set
        {
            m_AnimatorSpeed = value;
            if (animator != null)
            {
                float animatorSpeed = animator.GetFloat(speedAnimatorParameter);
                animatorSpeed = Mathf.MoveTowards(animatorSpeed, value, 1 * Time.deltaTime);
                animator.SetFloat(speedAnimatorParameter, animatorSpeed);
            }
        }
    }

    private void OnGameModeChange()
    {
        if (animator != null)
        {
            // Idle variants are allowed only in exploration mode.
            animator.SetBool(allowIdleVariantParameter, GameManager.Instance.Mode == GameManager.GameMode.exploration);
        }
    }
    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means a disabled character receives no
        // mode events.
        GameManager.Instance.GameModeChangeEvent += OnGameModeChange;
    }
    private void OnDisable()
    {
        GameManager.Instance.GameModeChangeEvent -= OnGameModeChange;
    }

    /// <summary>
    /// Accesseur au attribut privé du character controleur. Permet de donner un input de movement au character controller.
    /// </summary>
    /// <param name="input">Direction de mouvement voulu, length supposée comme vitesse, drag non pris en compte.</param>
    public void Move(Vector3 input)
    {
        // Only stores the input. FixedUpdate applies it on every physics step until it is
        // replaced, for example by StopMoving.
        inputMovement = input;
    }

    /// <summary>
    /// Accesseur au attribut privé du character controleur. Permet de donner un input de movement au character controller.
    /// </summary>
    /// <param name="input">Direction de mouvement voulu, length supposée comme vitesse, drag non pris en compte.</param>
    public void Move(Vector2 input)
    {
        Move(new Vector3(input.x, 0, input.y));
    }

    /// <summary>
    /// Callback pour le Peformed d'un input action, deplace le character control selon les inputs
    /// </summary>
    /// <param name="context">Contexte lié a l'input (CallbackContext class)</param>
    public void Move(InputAction.CallbackContext context)
    {
        Vector2 moveInput = context.ReadValue<Vector2>();
        // Caps the stick length at 1 while keeping its direction. For example, (1,1) has length
        // 1.414 and becomes (0.707,0.707), while (0.3,0) passes unchanged; a zero input stays
        // zero.
        float mag = moveInput.magnitude;
        mag = Mathf.Clamp01(mag);
        moveInput.Normalize();
        moveInput *= mag;
        Move(moveInput);
    }

    /// <summary>
    /// Annule tout movement en cours du character control.
    /// </summary>
    public void StopMoving()
    {
        Move(Vector2.zero);
    }

    private void Start()
    {
        // Sets isGrounded before the first FixedUpdate decides whether to snap.
        GroundTest();
    }

    private void FixedUpdate()
    {
        // Snapping uses the grounded state from the previous step, before GroundTest refreshes it.
        if (isGrounded)
        {
            GroundSnap();
        }
        GroundTest();
        // The respawn point is saved before gravity and before the respawn test, so it holds the
        // last grounded, clear position from before any fall into a respawn volume.
        ComputeRespawnPoint();
        ApplyGravity();
        TestRespawn();
        if (!ignoreMovement)
        {
            // Inputs shorter than 0.15 count as no movement and let the animator speed fall back
            // toward zero.
            if (inputMovement.magnitude > 0.15f)
            {
                // Inside FixedUpdate, Time.deltaTime is the fixed step, so at full input speed 10
                // with a 0.02 s step asks for 0.2 units of travel.
                Vector3 newPos = EvaluatedPosition(inputMovement * speed * Time.deltaTime, out _, out Vector3 lastDirection);
                // Snapping the result keeps the box on the ground when it walks down slopes or off
                // drops within maxStepHeight.
                newPos = GroundSnapVector(newPos);
                // Travel along every axis, depth included, drives the animator speed.
                float movDist = Vector3.Distance(newPos, transform.position);

                transform.position = newPos;
                AnimatorSpeed = Mathf.Abs(movDist);
                // The ±0.1 dead zone means motion purely in depth keeps the current facing.
                if (lastDirection.x > 0.1f)
                    LookDirection = IMovable.Direction.right;
                else if (lastDirection.x < -0.1f)
                    LookDirection = IMovable.Direction.left;
            }
            else
            {
                AnimatorSpeed = 0;
            }
        }
    }


    /// <summary>
    /// Slides the box from origin (the current position by default) along movement, using at most
    /// maxBounces casts. Each pass either travels the whole remaining distance and returns, or
    /// stops at the contact and picks a new direction: along a walkable slope, up a step, along a
    /// wall, or nowhere. remainingDistance reports what could not be travelled, and lastDirection
    /// is the last direction tried.
    /// </summary>
    public Vector3 EvaluatedPosition(Vector3 movement, out float remainingDistance, out Vector3 lastDirection, int? maxBounces = null, Vector3? baseDirection = null, bool checkForSteps = true, bool drawDebug = false, Vector3? origin = null)
    {
        Vector3 finalPosition = transform.position;
        if (origin.HasValue)
            finalPosition = origin.Value;
        if (!baseDirection.HasValue)
            baseDirection = movement;
        if (!maxBounces.HasValue)
            maxBounces = this.maxBounces;
        // baseDirection keeps the first horizontal intent, so later wall slides are judged against
        // it; StepTest passes the caller's base direction so its nested probe is judged the same
        // way.
        baseDirection = baseDirection.Value.HorizontalDirection();
        Vector3 movementDirection = movement.HorizontalDirection();
        lastDirection = movementDirection;
        float remaining = movement.magnitude;
        Vector3 movementDestination = finalPosition + movement;
        if (drawDebug)
        {
            DrawLine(finalPosition, movementDestination, Color.blue);
            DrawCollider(movementDestination, Color.blue);
        }
        for (int i = 0; i < maxBounces; i++)
        {
            // Skin and step deductions can push remaining below zero, so it is clamped and a zero
            // value ends the loop at the check below.
            remaining = Mathf.Max(0, remaining);
            if (movementDirection == Vector3.zero || remaining == 0)
            {
                if (drawDebug)
                    DrawCollider(finalPosition, new Color(0.5f, 0, 1));
                remainingDistance = remaining;
                return finalPosition;
            }
            lastDirection = movementDirection;
            Vector3? collisionPos = CollisionPosition(finalPosition, movementDirection, remaining, out float hitDistance, out Vector3 deviationDirection, out bool slopeTest);
            if (collisionPos != null)
            {
                if (drawDebug)
                    DrawLine(finalPosition, collisionPos.Value, Color.yellow);
                finalPosition = collisionPos.Value;
                remaining -= hitDistance;
                // A walkable surface keeps the remaining distance and carries on along the surface
                // direction.
                if (slopeTest)
                {
                    if (drawDebug)
                        DrawCollider(finalPosition, Color.yellow);
                    movementDirection = deviationDirection;
                }
                else
                {
                    // On a steep surface a step is tried first. The nested call made by StepTest
                    // passes checkForSteps as false, which stops it from recursing.
                    if (checkForSteps && StepTest(finalPosition, movementDirection, baseDirection.Value, out hit, out Vector3 stepPos, out Vector3 groundNormal, out Vector3 groundMovement))
                    {

                        if (drawDebug)
                        {
                            DrawLine(finalPosition, stepPos, new Color(1f, 0.5f, 0f));
                            DrawCollider(finalPosition, new Color(1f, 0.5f, 0f, 0.5f));
                            DrawCollider(stepPos, new Color(0.75f, 0.5f, 0.75f));
                        }
                        // A step costs MinDistance of the budget, which is the horizontal distance
                        // StepTest probed.
                        remaining -= MinDistance;
                        movementDirection = Vector3.ProjectOnPlane(groundMovement, groundNormal).normalized;
                        finalPosition = stepPos;
                    }
                    else if (Vector3.Angle(baseDirection.Value, deviationDirection.HorizontalDirection()) < maxAngleDeviation)
                    {
                        if (drawDebug)
                            DrawCollider(finalPosition, Color.red);
                        movementDirection = deviationDirection;
                    }
                    else
                    {
                        if (drawDebug)
                            DrawCollider(finalPosition, new Color(.5f, 0, 1));
                        remainingDistance = remaining;
                        return finalPosition;
                    }

                }

            }
            else
            {
                // With no hit the whole remaining distance fits, so the move ends with nothing
                // left.
                Vector3 newPosition = finalPosition + movementDirection * remaining;
                if (drawDebug)
                {
                    DrawLine(finalPosition, newPosition, Color.cyan);
                    DrawCollider(newPosition, Color.cyan);
                }
                remainingDistance = 0;
                lastDirection = movementDirection;
                return newPosition;
            }
        }
        // When the bounce budget runs out, whatever distance is left is reported as unused.
        remainingDistance = remaining;
        return finalPosition;
    }
    /// <summary>
    /// Casts the box and returns the contact position, already backed off by the skin, or null on a
    /// miss. slopeTest tells whether the hit surface is walkable. The deviation is the horizontal
    /// travel direction projected onto the surface plane: on a slope it gains the slope's rise, and
    /// on a wall the normal is flattened first so the slide stays level. For example,
    /// (0.707,0,0.707) into a wall with normal (-1,0,0) gives (0,0,1).
    /// </summary>
    private Vector3? CollisionPosition(Vector3 origin, Vector3 direction, float distance, out float hitDistance, out Vector3 deviationDirection, out bool slopeTest)
    {
        slopeTest = true;
        direction.Normalize();
        if (CastCollider(origin, direction, distance, out hit))
        {
            Vector3 normal = hit.normal;
            hitDistance = hit.distance;
            Vector3 newPosition = origin + direction * hitDistance;

            slopeTest = SlopeTest(normal);
            if (!slopeTest)
                normal = normal.HorizontalDirection();//deviation following wall direction
            {
                // This block runs for every hit, slopes included; only the normal it projects onto
                // differs.
                Vector3 horizontalDirection = direction;
                horizontalDirection.y = 0;
                horizontalDirection.Normalize();
                deviationDirection = Vector3.ProjectOnPlane(horizontalDirection, normal).normalized;
            }
            return newPosition;
        }
        hitDistance = 0;
        deviationDirection = Vector3.zero;
        return null;
    }
    private bool SlopeTest(Vector3 normal)
    {
        // A surface is walkable when its normal is within maxSlopeAngle of up, inclusive. With 60,
        // a 60° surface passes and a 61° one counts as a wall.
        float angleTest = Vector3.Angle(normal, Vector3.up);
        if (angleTest <= maxSlopeAngle)
        {
            return true;
        }
        return false;

    }
    /// <summary>
    /// Lifts the box by up to maxStepHeight (less under a ceiling), probes MinDistance forward with
    /// step checks off, then drops back down by up to maxStepHeight. It fails if the probe is
    /// blocked or lands on a surface that is not walkable. On success, position is the landing
    /// point, hitNormal is the ground normal, and deviationDirection is the probe's last direction.
    /// </summary>
    private bool StepTest(Vector3 origin, Vector3 direction, Vector3 baseDirection, out RaycastHit hit, out Vector3 position, out Vector3 hitNormal, out Vector3 deviationDirection)
    {
        position = origin;
        hitNormal = Vector3.up;
        if (CastCollider(origin, Vector3.up, maxStepHeight, out hit))
        {
            position = position + Vector3.up * hit.distance;
            if (DrawDetailedDebug)
                DrawCollider(position, Color.red);
        }
        else
        {
            position = position + Vector3.up * maxStepHeight;
            if (DrawDetailedDebug)
                DrawCollider(position, Color.yellow);
        }
        position = EvaluatedPosition(direction.HorizontalDirection() * MinDistance, out var remainingDistance, out deviationDirection, stepMaxBounces, baseDirection, false, false, position);
        // Any leftover distance means the raised box could not clear the obstacle.
        if (remainingDistance > 0)
        {
            if (DrawDetailedDebug)
                DrawCollider(position, Color.red);
            return false;
        }
        if (DrawDetailedDebug)
            DrawCollider(position, Color.green);
        if (CastCollider(position, Vector3.down, maxStepHeight, out hit))
        {
            position = position + Vector3.down * hit.distance;
            if (DrawDetailedDebug)
                DrawCollider(position, new Color(1f, 0.5f, 0));
            if (SlopeTest(hit.normal))
            {
                hitNormal = hit.normal;
                return true;
            }
            else
                return false;
        }
        else
        {
            // With nothing below within maxStepHeight, the box is placed the full height down,
            // hitNormal stays up, and the step still counts as passed.
            position = position + Vector3.down * maxStepHeight;
            if (DrawDetailedDebug)
                DrawCollider(position, Color.yellow);
        }
        return true;
    }

    /// <summary>
    /// Four skin widths, used as the step probe length and the ground test margin; 0.4 with the
    /// default skin of 0.1.
    /// </summary>
    public float MinDistance => skinWidth * 4;

    public bool DrawDetailedDebug => drawDebug && drawDetailedDebug;

    public Vector3 DebugMovement => new Vector3(debugDirection.x, 0, debugDirection.y) * debugAmplitude;

    /// <summary>
    /// Casts the box along a normalized direction and shortens the hit distance by the skin
    /// measured along the cast. Dividing by the cosine of the angle between the reversed direction
    /// and the normal keeps a perpendicular gap of skinWidth. With a skin of 0.1, a face-on hit
    /// loses 0.1 and a hit at 60° loses 0.2; the result is floored at 0.
    /// </summary>
    private bool CastCollider(Vector3 origin, Vector3 direction, float distance, out RaycastHit hit)
    {
        direction.Normalize();
        if (boxCollider.Cast(origin, direction, distance, out hit, collisionMask, Quaternion.identity))
        {
            float angle = Vector3.Angle(-direction, hit.normal);
            angle *= Mathf.Deg2Rad;
            hit.distance -= skinWidth / Mathf.Cos(angle);
            hit.distance = Mathf.Max(0, hit.distance);
            return true;
        }
        return false;
    }

    private void GroundTest()
    {
        // The cast starts MinDistance above the position and reaches 2×MinDistance down, so ground
        // lying within about MinDistance below counts as grounded.
        if (CastCollider(transform.position + Vector3.up * MinDistance, Vector3.down, MinDistance * 2, out hit))
        {
            isGrounded = true;
            groundNormal = hit.normal;
        }
        else
        {
            isGrounded = false;
            groundNormal = Vector3.up;
        }
    }

    private void GroundSnap(float? maxGroundDistance = null)
    {
        transform.position = GroundSnapVector(transform.position, maxGroundDistance);
    }

    /// <summary>
    /// Starts the cast maxStepHeight above origin and reaches maxGroundDistance below it, then
    /// moves origin to the contact height. With a step height of 0.5, a hit at 0.7 drops origin by
    /// 0.2, and a hit at 0.3 lifts it by 0.2, which is how low steps are climbed. Without a hit,
    /// origin is returned unchanged.
    /// </summary>
    private Vector3 GroundSnapVector(Vector3 origin, float? maxGroundDistance = null)
    {
        if (!maxGroundDistance.HasValue)
            maxGroundDistance = maxStepHeight;
        if (CastCollider(origin + Vector3.up * maxStepHeight, Vector3.down, maxStepHeight + maxGroundDistance.Value, out hit))
        {
            return origin + Vector3.down * (hit.distance - maxStepHeight);
        }
        return origin;
    }

    public void SnapToGround()
    {
        // A reach of 50 below, instead of maxStepHeight, finds ground far beneath the character.
        GroundSnap(50);
    }

    private void ApplyGravity()
    {
        // Gravity moves the box at a constant speed rather than accelerating it: each airborne
        // step moves it down by the gravity value times the step, 0.196 with -9.81 and 0.02 s.
        if (!isGrounded)
            transform.position += GravityForce * Time.deltaTime;
    }

    public void ComputeRespawnPoint()
    {
        if (isGrounded)
        {
            // A grounded position becomes the respawn point only when the box does not overlap
            // collisionMask geometry or a respawnMask volume.
            if (!boxCollider.CheckBox(transform.position, collisionMask | respawnMask))
            {
                respawnPosition = transform.position;
            }
        }
    }

    public void MoveToRespawn()
    {
        Debug.Log("Respawn");
        transform.position = respawnPosition;
    }

    private void TestRespawn()
    {
        // Runs after gravity on each step, so a box that falls into a respawnMask volume is sent
        // back to the saved point before input moves it.
        if (boxCollider.CheckBox(transform.position, respawnMask))
        {
            MoveToRespawn();
        }
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(respawnPosition, 0.1f);
        boxCollider.DrawWireGizmo(transform.position);
        Gizmos.color = new Color(1, 1, 1, 0.25f);
        boxCollider.DrawSolidGizmo(transform.position);
        if (drawDebug)
        {
            // Replays a debug move of DebugMovement from the current position with step checks and
            // drawing on, which fills the queues drawn below.
            EvaluatedPosition(DebugMovement, out _, out _, debugMaxBounces, null, true, true);
            // Colliders are drawn in reverse queue order and lines in queue order.
            for (int i = collidersToDraw.Count - 1; i >= 0; i--)
            {
                Gizmos.color = collidersToDraw[i].y;
                boxCollider.DrawGizmo(collidersToDraw[i].x);
            }
            for (int i = 0; i < linesToDraw.Count; i++)
            {
                Gizmos.color = linesToDraw[i].z;
                Gizmos.DrawLine(linesToDraw[i].x, linesToDraw[i].y);
            }
        }
        // Both queues are cleared on every pass, whether or not drawDebug is on, so shapes queued
        // by StepTest during FixedUpdate are shown at most once.
        collidersToDraw.Clear();
        linesToDraw.Clear();
    }

    private void DrawCollider(Vector3 position, Color color)
    {
        collidersToDraw.Add(new Pair<Vector3, Color>(position, color));
    }
    private void DrawLine(Vector3 pointA, Vector3 pointB, Color color)
    {
        linesToDraw.Add(new Triple<Vector3, Vector3, Color>(pointA, pointB, color));
    }
}
