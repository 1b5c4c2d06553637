/*
 * Lays out the active option buttons along a path of keyframe transforms and scrolls them as a
 * vertical carousel driven by the scroll wheel, pointer drags and the selected index. Initialize
 * collects the options whose button GameObject is active, and every change to ScrollTime runs
 * SetScroll, which places each button by sampling the keyframes at its slot time, then re-sorts
 * sibling order and recolors the indicators. SetTargetScrollTime runs a single per-frame loop that
 * eases scrollTime toward a target, pulls out-of-bounds targets back, snaps to a whole slot and
 * finally moves the UI selection back into view. The drag handlers share the dragging flag with
 * that loop so it keeps running while a drag is held.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

[RequireComponent(typeof(RectTransform))]
public class ScrollToPosition : MonoBehaviour, IScrollHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// One option: its button, an indicator whose color shows range and selection, and runtime
    /// state written by this component. time is the option's slot position from the last SetScroll,
    /// without the centering offset; activeIndex is its position in the active list from the last
    /// Initialize.
    /// </summary>
    [System.Serializable]
    public class OptionContainer
    {
        public ButtonPlus button;

        public Image indicator;

        [System.NonSerialized]
        public float time;

        [System.NonSerialized]
        public int activeIndex;
    }

    [System.Serializable]
    public class TransformData
    {
        /// <summary>
        /// Blends two keyframes field by field. Equal rotations are copied as they stand instead of
        /// passing through Quaternion.Lerp, which normalizes its result.
        /// </summary>
        public static TransformData Lerp(TransformData a, TransformData b, float t)
        {
            TransformData data = new();
            data.position = Vector2.Lerp(a.position, b.position, t);
            data.depth = Mathf.Lerp(a.depth, b.depth, t);

            if(a.rotation.Equals(b.rotation))
            {
                data.rotation = a.rotation;
            }
            else
            {
                data.rotation = Quaternion.Lerp(a.rotation, b.rotation, t);
            }

            data.scale = Vector3.Lerp(a.scale, b.scale, t);

            return data;
        }

        /// <summary>
        /// Normalized position in the rect: (0,0) is its min corner and (1,1) its max corner, and
        /// the default is the center. Values outside 0..1 are not clamped.
        /// </summary>
        public Vector2 position = new(0.5f, 0.5f);

        /// <summary>
        /// Used directly as the local z coordinate.
        /// </summary>
        public float depth;

        public Quaternion rotation;

        public Vector3 scale = Vector3.one;
    }

    public Color outOfRangeIndicatorColor = Color.white;

    public Color inRangeIndicatorColor = Color.white;

    public Color selectedIndicatorColor = Color.white;

    public OptionContainer[] optionContainers;

    /// <summary>
    /// Options whose button was active at the last Initialize, in declaration order; selected,
    /// activeIndex and slot indices all refer to this list.
    /// </summary>
    List<OptionContainer> activeOptionContainers = new();

    /// <summary>
    /// Keyframes of the layout path: slot time t maps to keyframe t, with fractions blended between
    /// neighbours and values clamped to the ends.
    /// </summary>
    public TransformData[] transformDatas = { };

    public Vector2 baseScale = Vector2.one;

    /// <summary>
    /// True when the active options fit in the visible slots; they are then centered, and wheel and
    /// drag input is ignored.
    /// </summary>
    bool allOptionsFitInRange; 
    
    public Animator previousArrow;

    public Animator nextArrow;

    public string visibleParameter = "Visible";

    public ButtonPlus FirstActiveButton => activeOptionContainers.Count > 0 ? activeOptionContainers[0].button : null;

    /// <summary>
    /// Waits until maxDuration has passed and the button is active before selecting it, also when
    /// the button starts inactive.
    /// </summary>
    public async void SelectFirstActiveButton(float maxDuration)
    {
        if (activeOptionContainers == null || activeOptionContainers.Count == 0) { return; }

        float time = 0f;
        ButtonPlus firstActiveButton = FirstActiveButton;

        // Keeps yielding until at least maxDuration seconds of scaled time have passed and the
        // button is active and enabled. The button is captured once, so later changes to the
        // active list are not seen.
        while(firstActiveButton != null && (!firstActiveButton.isActiveAndEnabled || time <= maxDuration))
        {
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            time += Time.deltaTime;
        }

        firstActiveButton.Select();
    }

    public void Initialize()
    {
        activeOptionContainers.Clear();

        // Only the button's own activeSelf flag counts, so a button under an inactive parent is
        // still treated as active. Each kept container records its index in the active list for
        // base-index lookups.
        foreach(OptionContainer c in optionContainers)
        {
            if(c.button.gameObject.activeSelf)
            {
                activeOptionContainers.Add(c);

                c.indicator.gameObject.SetActive(true);

                c.activeIndex = activeOptionContainers.Count - 1;
            }
            else
            {
                c.indicator.gameObject.SetActive(false);
            }
        }

        // Written to the field directly, which skips the setter's scrolling.
        selected = 0;

        // The visible slot count is inclusive: visibleRange (1, 3) gives 3 slots, so up to 3
        // options fit.
        allOptionsFitInRange = activeOptionContainers.Count <= visibleRange.y - visibleRange.x + 1;
        // Going through the ScrollTime setter lays everything out at the start via SetScroll.
        ScrollTime = targetScrollTime = 0;

        previousArrow.SetBool(visibleParameter, false);
        nextArrow.SetBool(visibleParameter, !allOptionsFitInRange);
    }

    /// <summary>
    /// Maps an index into optionContainers to its position in the active list. It is only
    /// meaningful for containers that were active at the last Initialize.
    /// </summary>
    int BaseIndexToActiveIndex(int index)
    {
        return optionContainers[index].activeIndex;
    }

    OptionContainer ActiveContainerFromBaseIndex(int index)
    {
        return activeOptionContainers[BaseIndexToActiveIndex(index)];
    }
    
    RectTransform rectTransform;

    public RectTransform RectTransform { get
        {
            if (!rectTransform)
            {
                rectTransform = transform as RectTransform;
            }
            return rectTransform;
        }
    }


    /// <summary>
    /// Inclusive range of slot times on the keyframe path that count as visible; slot x holds the
    /// option at index scrollTime.
    /// </summary>
    public Vector2Int visibleRange;

    /// <summary>
    /// Bounds for the focus point that OrderButtons measures distances from.
    /// </summary>
    public Vector2 frontRange;

    public UILineRenderer slider;

    int selected;

    public float baseSpeed = 0.1f;

    public float distanceFactor = 15;

    /// <summary>
    /// Clamps to the active list, then scrolls only as far as needed to show the selection. If it
    /// lies before scrollTime it becomes the first visible option, and if it lies past the last
    /// visible slot it becomes the last. For example, with visibleRange (1, 3), scrollTime 0 and
    /// value 4, min is 4 - 2 = 2, so the view scrolls to 2. Play mode eases the scroll through
    /// SetTargetScrollTime, while edit mode jumps.
    /// </summary>
    public int Selected { get => selected; set { 
            selected = Mathf.Clamp(value, 0, activeOptionContainers.Count - 1);
            if(selected < scrollTime)
            {
                if(Application.isPlaying)
                {
                    SetTargetScrollTime(selected);
                    // The early return skips the reorder below, because the eased scroll re-runs
                    // it through SetScroll on each step.
                    return;
                }
                // The ScrollTime setter calls SetScroll, which already reorders and recolors.
                ScrollTime = selected;
                return;
            }
            else
            {
                int min = selected - (visibleRange.y - visibleRange.x);
                if(min > scrollTime)
                {
                    if (Application.isPlaying)
                    {
                        SetTargetScrollTime(min);
                    }
                    else
                    {
                        ScrollTime = min;
                    }
                }
            }
            // Reached when no scroll was needed or a forward one was started, so order and colors
            // follow the new selection right away.
            OrderButtons();
            ColorIndicators();
        } }

    public void SetSelectedFromBaseIndex(int index)
    {
        Selected = BaseIndexToActiveIndex(index);
    }

    /// <summary>
    /// Largest scroll time, at which the last option reaches the last visible slot. For example,
    /// with 6 options and visibleRange (1, 3): 5 - 2 = 3. It never goes below 0.
    /// </summary>
    int MaxScrollTime { get {
            int maxScrollTime = activeOptionContainers.Count - 1;
            maxScrollTime -= visibleRange.y - visibleRange.x;
            maxScrollTime = Mathf.Max(0, maxScrollTime);
            return maxScrollTime;
        } }

    /// <summary>
    /// Fractional index of the option shown in the first visible slot.
    /// </summary>
    float scrollTime;

    /// <summary>
    /// Every assignment lays out all buttons again through SetScroll, so this is the single path
    /// that moves the carousel.
    /// </summary>
    public float ScrollTime

    {
        get {
            if (!rectTransform)
            {
                rectTransform = transform as RectTransform;
            }
            return scrollTime;
        }

        set {
            if (!rectTransform)
            {
                rectTransform = transform as RectTransform;
            }

            scrollTime = value; 
            SetScroll(scrollTime);
        }
    }

    /// <summary>
    /// Where the easing loop is heading. It may sit outside 0..MaxScrollTime while the wheel or a
    /// drag overshoots.
    /// </summary>
    float targetScrollTime;

    /// <summary>
    /// While set, further SetTargetScrollTime calls only update the target and the running loop
    /// picks it up, so loops never overlap.
    /// </summary>
    bool smoothSetTimeInProcess = false;

    public float scrollingSpeed = 0.1f;

    public float dragingSpeed = 0.1f;

    public async void SetTargetScrollTime(float targetScrollTime)
    {
        this.targetScrollTime = targetScrollTime;

        if(!smoothSetTimeInProcess)
        {
            smoothSetTimeInProcess = true;
            // Runs once per frame while a drag is held or scrollTime has not reached the target.
            while(dragging || scrollTime != this.targetScrollTime)
            {
                // Out-of-bounds targets are themselves drawn back toward 0 or MaxScrollTime each
                // frame, so overshooting past the ends springs back.
                if(this.targetScrollTime < 0)
                {
                    this.targetScrollTime = ExtraMath.DistanceBasedMoveToward(this.targetScrollTime, 0, baseSpeed, distanceFactor);
                }
                else
                {
                    int maxScrollTime = MaxScrollTime;
                    if(this.targetScrollTime > maxScrollTime)
                    {
                        this.targetScrollTime = ExtraMath.DistanceBasedMoveToward(this.targetScrollTime, maxScrollTime, baseSpeed, distanceFactor);
                    }
                }

                ScrollTime = ExtraMath.DistanceBasedMoveToward(scrollTime, this.targetScrollTime, baseSpeed, distanceFactor);
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

                // Once settled, the target is rounded so a fractional rest point keeps the loop
                // going until a whole slot is reached; for example, 2.4 becomes 2.
                if(!dragging && scrollTime == this.targetScrollTime)
                {
                    this.targetScrollTime = Mathf.Round(scrollTime);
                }
            }

            // After scrolling stops, the UI selection is moved back into the visible slots if the
            // selected option has left them.
            BringSelectionInRange();

            smoothSetTimeInProcess = false;
        }       
    }

    /// <summary>
    /// Adds to the pending target rather than to scrollTime, so several quick calls accumulate.
    /// </summary>
    public void AddToTargetScrollTime(int toAdd)
    {
        SetTargetScrollTime(targetScrollTime + toAdd);
    }

    public void SetScroll(float time)
    {
        float centerStart = 0; 

        // When everything fits, all slots shift by half the spare slot count to center the group:
        // visibleRange (1, 3) with 2 options gives (3 - 2) / 2 = 0.5, so the options sit at slots
        // 1.5 and 2.5.
        if(allOptionsFitInRange)
        {
            centerStart = visibleRange.y - visibleRange.x + 1;
            centerStart -= activeOptionContainers.Count;
            centerStart /= 2;
        }
        for (int i = 0; i < activeOptionContainers.Count; i++)
        {
            // Option i sits at slot i + visibleRange.x - time; with time 2 and visibleRange.x 1,
            // option 2 lands in slot 1.
            float evaluation = i + visibleRange.x - time;

            TransformData transformData = EvaluateTransform(evaluation + centerStart);

            activeOptionContainers[i].time = evaluation;

            activeOptionContainers[i].button.transform.position = EvaluateWorldPosition(transformData);
            // Normalized before assignment, so the button always gets a unit quaternion.
            activeOptionContainers[i].button.transform.rotation = transformData.rotation.normalized;
            activeOptionContainers[i].button.transform.localScale = transformData.scale;
        }

        OrderButtons();
        ColorIndicators();

        // Each arrow switches at half a slot from its end of the scroll range.
        previousArrow.SetBool(visibleParameter, time > 0.5f);
        nextArrow.SetBool(visibleParameter, time < MaxScrollTime - 0.5f);

        if (slider != null)
        {
            // The slider highlights a fixed span of two index units starting at time.
            slider.IndexSection = new Vector2(time, time + 2);
        }
    }

    /// <summary>
    /// Lays out the buttons at scroll 0 outside play mode, caching the RectTransform first. After
    /// the layout it calls PointerToTarget on the UIPointerToTarget_Simple in each active button's
    /// children, using the active list as the last Initialize left it.
    /// </summary>
    public void InitializePositionsEditMode()
    {
        Awake();

        SetScroll(0);

        foreach(OptionContainer optionContainer in activeOptionContainers)
        {
            optionContainer.button.GetComponentInChildren<UIPointerToTarget_Simple>().PointerToTarget();
        }
    }

    /// <summary>
    /// Wheel up gives a positive scrollDelta.y, which lowers the target and moves toward earlier
    /// options. The target may overshoot the ends, and the easing loop pulls it back.
    /// </summary>
    public void OnScroll(PointerEventData data)
    {
        if(!allOptionsFitInRange)
        {
            targetScrollTime += -data.scrollDelta.y * scrollingSpeed;
            SetTargetScrollTime(targetScrollTime);
        }
    }

    bool dragging = false;

    float previousMouseY;

    /// <summary>
    /// Records the starting pointer height and sets dragging, which keeps the easing loop alive
    /// even when scrollTime equals its target.
    /// </summary>
    public void OnBeginDrag(PointerEventData data)
    {
        if(!allOptionsFitInRange)
        {
            dragging = true;

            previousMouseY = data.position.y;
        }
    }
    
    /// <summary>
    /// Turns vertical pointer movement since the last event into scroll. Each screen pixel upward
    /// adds dragingSpeed to the target, so at 0.1 a 30-pixel upward drag advances three slots.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        if(!allOptionsFitInRange)
        { 
            float newPos = data.position.y;

            float diff = newPos - previousMouseY;

            previousMouseY = newPos;

            targetScrollTime += diff * dragingSpeed;

            SetTargetScrollTime(targetScrollTime);

            // Runs on every drag event, so a selected button scrolled out of view hands selection
            // to a visible one while the drag continues.
            BringSelectionInRange();
        }
    }
    
    /// <summary>
    /// Clearing dragging lets the easing loop settle and snap to a whole slot.
    /// </summary>
    public void OnEndDrag(PointerEventData data)
    {
        if(!allOptionsFitInRange)
        {
            dragging = false;
        }
    }

    /// <summary>
    /// Maps normalized keyframe coordinates into the rect's local space without clamping and uses
    /// depth as local z.
    /// </summary>
    public Vector3 EvaluateLocalPosition(TransformData positionData)
    {
        if(rectTransform == null)
        {
            rectTransform = RectTransform;
        }

        Rect rect = rectTransform.rect;

        float x = Mathf.LerpUnclamped(rect.xMin, rect.xMax, positionData.position.x);
        float y = Mathf.LerpUnclamped(rect.yMin, rect.yMax, positionData.position.y);
        float z = positionData.depth;

        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Relies on EvaluateLocalPosition to have filled rectTransform before it is read here.
    /// </summary>
    public Vector3 EvaluateWorldPosition(TransformData transformData)
    {
        Vector3 localPosition = EvaluateLocalPosition(transformData);

        return rectTransform.localToWorldMatrix.MultiplyPoint(localPosition);
    }

    /// <summary>
    /// Inverse of EvaluateLocalPosition: turns a local point back into normalized rect coordinates
    /// plus depth.
    /// </summary>
    public Vector3 LocalPositionToTransformDataPosition(Vector3 localPosition)
    {
        Rect rect = rectTransform.rect; 

        float x = ExtraMath.InverseLerpUnclamped(rect.xMin, rect.xMax, localPosition.x);
        float y = ExtraMath.InverseLerpUnclamped(rect.yMin, rect.yMax, localPosition.y);
        float z = localPosition.z;

        return new Vector3(x, y, z);
    }

    public Vector3 WorldPositionToTransformDataPosition(Vector3 worldPosition)
    {
        Vector3 localPosition = rectTransform.worldToLocalMatrix.MultiplyPoint(worldPosition);
        return LocalPositionToTransformDataPosition(localPosition);
    }

    private void Awake()
    {
        rectTransform = transform as RectTransform;
    }

    /// <summary>
    /// Rebuilds the active list each time the object is enabled. Buttons activated or deactivated
    /// while it is enabled are not picked up until Initialize runs again.
    /// </summary>
    private void OnEnable()
    {
        Initialize();
    }

    /// <summary>
    /// Samples the keyframe path at a fractional slot time, clamped to the first and last keyframe;
    /// for example, 1.25 blends keyframes 1 and 2 at 0.25. On whole slot times the stored keyframe
    /// object itself is returned, so callers must not modify it.
    /// </summary>
    public TransformData EvaluateTransform(float time)
    {
        time = Mathf.Clamp(time, 0f, transformDatas.Length - 1);

        float low = Mathf.Floor(time);

        if(time == low)
        {
            return transformDatas[(int)low];
        }
        else
        {
            time -= low;

            return TransformData.Lerp(transformDatas[(int)low], transformDatas[(int)low + 1], time);
        }
    }

    /// <summary>
    /// Sets sibling order so the option nearest the focus is drawn last, on top. The focus is the
    /// selected option's slot, clamped into frontRange. Buttons become first sibling in turn from
    /// nearest to farthest, which leaves the farthest first and the nearest last among them.
    /// </summary>
    void OrderButtons()
    {
        List<Pair<int, float>> order = new();
        for(int i = 0; i < activeOptionContainers.Count; i++)
        {
            float trueTime = activeOptionContainers[i].time;
            float visualTime = selected - scrollTime + visibleRange.x;
            visualTime = Mathf.Clamp(visualTime, frontRange.x, frontRange.y);

            float distToSelected = Mathf.Abs(visualTime - trueTime);

            order.Add(i, distToSelected);
        }

        order = order.OrderBy(n => n.y).ToList();

        foreach(Pair<int, float> n in order)
        {
            activeOptionContainers[n.x].button.transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Acts only when the selected option's button holds the EventSystem selection. An option more
    /// than half a slot before the view hands selection to the first visible option, and one more
    /// than half a slot past the last visible slot hands it to the last visible one. For example,
    /// with scrollTime 2.3 and visibleRange (1, 3), max is 4.3, so selected 5 passes 4.8 and option
    /// 4 is selected. Only the EventSystem selection changes here, not selected.
    /// </summary>
    void BringSelectionInRange()
    {
        OptionContainer optionContainer = activeOptionContainers[selected];

        if(EventSystem.current && optionContainer.button && EventSystem.current.currentSelectedGameObject == optionContainer.button.gameObject)
        {
            if (selected < scrollTime - 0.5f)
            {
                int min = Mathf.RoundToInt(scrollTime);

                // The rounded position can fall outside the list while the view overshoots an end,
                // so it is range-checked.
                if(min >= 0 && min < activeOptionContainers.Count)
                {
                    optionContainer = activeOptionContainers[min];

                    optionContainer.button.Select();
                }

                return;
            }

            float max = scrollTime + (visibleRange.y - visibleRange.x);

            if (selected > max + 0.5f)
            {
                int clampedMax = Mathf.RoundToInt(max);

                if(clampedMax >= 0 && clampedMax < activeOptionContainers.Count)
                {
                    optionContainer = activeOptionContainers[clampedMax];

                    optionContainer.button.Select();
                }

                return;
            }

            
        }
    }

    public void ColorIndicator(int index)
    {
        ColorIndicator(activeOptionContainers[index]);
    }

    /// <summary>
    /// The option holding the EventSystem selection gets selectedIndicatorColor; the others are
    /// colored by their distance from the visible range.
    /// </summary>
    public void ColorIndicator(OptionContainer optionContainer)
    {
        if(EventSystem.current && EventSystem.current.currentSelectedGameObject && EventSystem.current.currentSelectedGameObject == optionContainer.button.gameObject)
        {
            optionContainer.indicator.color = selectedIndicatorColor;
        }
        else
        {
            ColorUnselectedIndicator(optionContainer);
        }
    }

    public void ColorUnselectedIndicator(int index)
    {
        ColorUnselectedIndicator(activeOptionContainers[index]);
    }

    public void ColorUnselectedIndicatorFromBaseIndex(int index)
    {
        ColorUnselectedIndicator(ActiveContainerFromBaseIndex(index));
    }

    /// <summary>
    /// Blends from inRangeIndicatorColor toward outOfRangeIndicatorColor by how far the option's
    /// slot lies outside visibleRange. Color.Lerp clamps the factor, so an option one slot or more
    /// outside is fully out of range; with visibleRange (1, 3), time 0.4 blends at 0.6.
    /// </summary>
    public void ColorUnselectedIndicator(OptionContainer optionContainer)
    {
        if (optionContainer.time < visibleRange.x)
        {
            float lerp = visibleRange.x - optionContainer.time;

            optionContainer.indicator.color = Color.Lerp(inRangeIndicatorColor, outOfRangeIndicatorColor, lerp);
        }
        else if (optionContainer.time > visibleRange.y)
        {
            float lerp = optionContainer.time - visibleRange.y;

            optionContainer.indicator.color = Color.Lerp(inRangeIndicatorColor, outOfRangeIndicatorColor, lerp);
        }
        else
        {
            optionContainer.indicator.color = inRangeIndicatorColor;
        }
    }

    public void ColorIndicators()
    {
        for (int i = 0; i < activeOptionContainers.Count; i++)
        {
            ColorIndicator(i);
        }
    }

    /// <summary>
    /// Draws a wire box at each keyframe so the path can be laid out in the Scene view.
    /// </summary>
    private void OnDrawGizmos()
    {
        if(!rectTransform)
        {
            rectTransform = transform as RectTransform;
        }

        Gizmos.color = new Color(1, 1, 0, 0.25f);

        foreach(TransformData transformData in transformDatas)
        {
            DrawPositionDataGizmo(transformData);
        }
    }

    void DrawPositionDataGizmo(TransformData transformData)
    {
        Vector3 position = EvaluateWorldPosition(transformData);
        // Keyframe rotation combined with this object's rotation.
        Quaternion rotation = transformData.rotation.normalized * transform.rotation;
        Vector3 scale = transformData.scale;
        // Vector3 times Vector2 resolves to Vector2 multiplication, so the z scale becomes 0 and
        // each box draws flat.
        scale = scale * baseScale; 
        Gizmos.matrix = Matrix4x4.TRS(position, rotation, scale);
        Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
    }
}
