/*
 * Drives an orthographic camera that follows a target transform inside a rectangular limit area,
 * with zoom, a horizontal look-ahead offset and shake layered on top. Each FixedUpdate moves a
 * private follow point toward the target, adds an offset whose sign eases toward the target's
 * facing, clamps the result so the whole view stays inside the limits, and then adds the current
 * shake offset. The Set methods apply limits, zoom or offset at once, while the Smooth variants
 * let the camera glide to the new clamped spot over later steps. Zoom is copied to every camera in
 * otherCameras. Shakes run as async tasks that write the shared shakeOffset, and a new shake first
 * stops the running one.
 */
using Cysharp.Threading.Tasks;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;
using static CameraTrigger;

public class CameraMovement : MonoBehaviour
{
    /// <summary>
    /// Resolves through GameManager rather than a stored static, so GameManager.Instance must be
    /// set before this is read.
    /// </summary>
    public static CameraMovement Instance => GameManager.Instance.cameraMovement;

    /// <summary>
    /// World-space area the camera's whole view must stay inside; ClampToLimit shrinks it by the
    /// view's half-extents to get the range for the camera centre.
    /// </summary>
    [DetailedRect] public Rect limits = new Rect(-10, -10, 20, 20);
    public Camera cam;
    public List<Camera> otherCameras;
    public Transform target;

    public float baseSpeed = .25f;
    public float distanceFactor = 9;

    public Vector2 offset;

    public float xOffsetBaseSpeed = .5f;
    public float xOffsetDistanceFactor = 3;

    public float transitionBaseSpeed = .5f;
    public float transitionDistanceFactor = 3;
    /// <summary>
    /// Eases toward the sign of the target's x scale (-1 or 1) and multiplies offset.x, so the
    /// look-ahead swings across when the target turns.
    /// </summary>
    float XOffsetFactor;

    /// <summary>
    /// Follow point before offset and clamping; truePosition is the clamped point the camera sits
    /// at before shake is added.
    /// </summary>
    Vector3 basePosition;
    Vector3 truePosition;

    /// <summary>
    /// While true, FixedUpdate eases truePosition toward its clamped destination instead of
    /// snapping; plain Set calls clear it.
    /// </summary>
    bool inLimitsTransition;
    Task shakingTask;
    /// <summary>
    /// Polled once per shake-loop iteration; the loop lowers it again when it breaks.
    /// </summary>
    bool cancelShakingTask;

    Vector2 shakeOffset = Vector2.zero;

    Coroutine zoomCoroutine;

    public void SetLimits(Rect limits)
    {
        inLimitsTransition = false;
        this.limits = limits;
    }

    public void SetLimits(float xMin, float yMin, float xMax, float yMax)
    {
        inLimitsTransition = false;
        limits.xMin = xMin;
        limits.yMin = yMin;
        limits.xMax = xMax;
        limits.yMax = yMax;
    }

    public void SetLimits(Vector2 cameraMinLimits, Vector2 cameraMaxLimits)
    {
        inLimitsTransition = false;
        limits.min = cameraMinLimits;
        limits.max = cameraMaxLimits;
    }

    public void SetLimits(Vector4 limits)
    {
        inLimitsTransition = false;
        this.limits.xMin = limits.x;
        this.limits.yMin = limits.y;
        this.limits.xMax = limits.z;
        this.limits.yMax = limits.w;
    }

    public void SmoothSetLimits(Rect targetLimits)
    {
        // The limits themselves change at once; only the camera's position eases over, and
        // FixedUpdate clears the flag when it arrives.
        limits = targetLimits;
        inLimitsTransition = true;
    }

    public void SetZoom(float zoom)
    {
        // A running smooth zoom is stopped first, otherwise it would overwrite this size on the
        // following frames.
        if (zoomCoroutine != null)
        {
            StopCoroutine(zoomCoroutine);
            zoomCoroutine = null;
        }
        cam.orthographicSize = zoom;
        if (otherCameras != null && otherCameras.Count > 0)
        {
            foreach (Camera c in otherCameras)
            {
                c.orthographicSize = cam.orthographicSize;
            }
        }
    }

    public void SmoothSetZoom(float zoom, float baseSmoothness = .5f, float distanceFactor = 3)
    {
        if (zoomCoroutine != null)
        {
            StopCoroutine(zoomCoroutine);
        }
        zoomCoroutine = StartCoroutine(SmoothSetZoomCoroutine(zoom, baseSmoothness, distanceFactor));
    }

    /// <summary>
    /// One step per call, scaled by frame time; speed grows with the gap, e.g. size 5 toward 8
    /// with defaults moves (.5 + 3*3) * .02 = .19 in a .02 s step.
    /// </summary>
    public void SmoothSetZoomStep(float zoom, float baseSmoothness = .5f, float distanceFactor = 3)
    {
        float dif = Mathf.Abs(cam.orthographicSize - zoom);
        float speed = baseSmoothness + (dif * distanceFactor);

        speed *= Time.deltaTime;

        cam.orthographicSize = Mathf.MoveTowards(cam.orthographicSize, zoom, speed);
        if (otherCameras != null && otherCameras.Count > 0)
        {
            foreach (Camera c in otherCameras)
            {
                c.orthographicSize = cam.orthographicSize;
            }
        }
    }

    IEnumerator SmoothSetZoomCoroutine(float zoom, float baseSmoothness, float distanceFactor)
    {
        // MoveTowards lands exactly on the goal once the step covers the gap, so the exact
        // comparison ends the loop.
        while (cam.orthographicSize != zoom)
        {
            SmoothSetZoomStep(zoom, baseSmoothness, distanceFactor);
            yield return new WaitForEndOfFrame();
        }
    }

    public void SetOffset(Vector2 targetOffset)
    {
        inLimitsTransition = false;
        offset = targetOffset;
    }
    public void SmoothSetOffset(Vector2 targetOffset)
    {
        offset = targetOffset;
        inLimitsTransition = true;
    }

    Vector3 TargetPosition
    {
        get
        {
            Vector3 ret = target.position;
            // Keeps the camera's own z so only x and y follow the target.
            ret.z = cam.transform.position.z;

            return ret;
        }
    }

    Vector3 MoveTowardPosition(Vector3 currentPosition, Vector3 targetPosition)
    {
        // Move the camera towards the character along with catch-up acceleration
        float dist = Vector3.Distance(basePosition, targetPosition);

        // Speed grows with the square of the distance: with defaults, a gap of 2 gives .25 + 4 * 9
        // = 36.25 units per second, so .725 in a .02 s step.
        float speed = baseSpeed + (dist * dist) * distanceFactor;

        return Vector3.MoveTowards(basePosition, targetPosition, speed * Time.deltaTime);
    }

    float TargetXOffsetFactor => Mathf.Sign(target.transform.localScale.x);

    float ComputeXOffsetFactor()
    {
        float targetXOffsetFactor = TargetXOffsetFactor;

        float dif = Mathf.Abs(XOffsetFactor - targetXOffsetFactor);
        // Turning from 1 to -1 gives dif 2 and speed .5 + 2 * 3 = 6.5 per second, so .13 per .02 s
        // step at first.
        float speed = xOffsetBaseSpeed + (dif * xOffsetDistanceFactor);

        speed *= Time.deltaTime;

        return Mathf.MoveTowards(XOffsetFactor, targetXOffsetFactor, speed);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Snaps the follow point at once; target must be assigned here, since TargetPosition reads
        // it.
        InstantToTarget();
    }

    void FixedUpdate()
    {
        // With no target or an inactive one, nothing is updated and the camera, shake included,
        // stays where it was.
        if (target && target.gameObject.activeInHierarchy)
        {
            basePosition = MoveTowardPosition(basePosition, TargetPosition);

            XOffsetFactor = ComputeXOffsetFactor();

            Vector3 offsetVal = offset;
            // Scales the look-ahead with the view: unchanged at size 5, doubled at size 10.
            offsetVal.x *= (cam.orthographicSize / 5);
            offsetVal.x *= XOffsetFactor;

            if (!inLimitsTransition)
            {
                truePosition = ClampToLimit(basePosition + offsetVal, limits);
            }
            else
            {
                Vector3 destination = ClampToLimit(basePosition + offsetVal, limits);

                float dif = Vector3.Distance(truePosition, destination);
                // Eases faster when far: a 4-unit gap gives .5 + 4 * 3 = 12.5 units per second.
                float speed = transitionBaseSpeed + (dif * transitionDistanceFactor);

                speed *= Time.deltaTime;

                truePosition = Vector3.MoveTowards(truePosition, destination, speed);

                if (truePosition == destination)
                {
                    inLimitsTransition = false;
                }
            }
            

            // Shake is added after clamping, so it can move the view slightly past the limits.
            cam.transform.position = truePosition + (Vector3)shakeOffset;
        }
    }

    Vector3 ClampToLimit(Vector3 input, Rect limits)
    {
        Rect realLimits = new Rect(limits);

        // Half the view width; the vertical half-extent is orthographicSize itself.
        float widthDif = (cam.orthographicSize * cam.aspect);
        realLimits.xMin += widthDif;
        realLimits.xMax -= widthDif;

        // When the area is narrower than the view, the centre of the shrunk range is used.
        // Example: x limits -4..4, size 5, aspect 16/9 give half-width 8.89, a range of
        // 4.89..-4.89, so both ends become 0.
        if (realLimits.xMin > realLimits.xMax)
        {
            realLimits.xMin = (realLimits.xMin + realLimits.xMax) / 2;
            realLimits.xMax = realLimits.xMin;
        }

        realLimits.yMin += cam.orthographicSize;
        realLimits.yMax -= cam.orthographicSize;

        if (realLimits.yMin > realLimits.yMax)
        {
            realLimits.yMin = (realLimits.yMin + realLimits.yMax) / 2;
            realLimits.yMax = realLimits.yMin;
        }


        Vector3 ret = input;

        ret.x = Mathf.Clamp(input.x, realLimits.xMin, realLimits.xMax);
        ret.y = Mathf.Clamp(input.y, realLimits.yMin, realLimits.yMax);

        return ret;
    }

    public void InstantToTarget()
    {
        // truePosition follows on the next FixedUpdate, still eased if a limits transition is
        // active.
        basePosition = TargetPosition;
        XOffsetFactor = TargetXOffsetFactor;
    }

    public async Task ShakeCamera(float duration = .2f, float amplitude = .1f)
    {
        // Raises the cancel flag and waits for the running shake to end, then lowers it so the new
        // shake does not stop at once.
        if (shakingTask != null)
        {
            cancelShakingTask = true;
            await shakingTask;
            cancelShakingTask = false;
        }

        shakingTask = ShakeCameraInternal(duration, amplitude);
        await shakingTask;
    }

    async Task ShakeCameraInternal(float duration, float amplitude)
    {
        // Time.deltaTime is read once per frame, since each pass yields at LastPostLateUpdate.
        for (float time = 0; time < duration; time += Time.deltaTime)
        {
            if (cancelShakingTask)
            {
                cancelShakingTask = false;
                break;
            }

            // A random point within a circle of radius amplitude, picked anew each frame.
            shakeOffset = UnityEngine.Random.insideUnitCircle * amplitude;
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        }

        Debug.Log("Shaking end");
        shakeOffset = Vector2.zero;
    }

    /// <summary>
    /// Takes "duration;amplitude", with a comma also accepted as decimal mark, so "0,5;0,2" equals
    /// "0.5;0.2". A null or empty string, a missing part or a part that fails to parse keeps the
    /// default 0.2 or 0.1.
    /// </summary>
    public Task ShakeCamera(string parameters = "0.2;0.1")
    {
        float duration = 0.2f;
        float amplitude = 0.1f;

        if (!string.IsNullOrEmpty(parameters))
        {
            string[] args = parameters.Split(';');

            if (args.Length >= 1)
            {
                args[0] = args[0].Replace(',', '.');

                if (float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float newDuration))
                {
                    duration = newDuration;
                }
            }

            if (args.Length >= 2)
            {
                args[1] = args[1].Replace(',', '.');

                if (float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float newAmplitude))
                {
                    amplitude = newAmplitude;
                }
            }
        }

        return ShakeCamera(duration, amplitude);
    }
}
