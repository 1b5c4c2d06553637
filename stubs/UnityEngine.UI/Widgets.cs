// Stand-in for UnityEngine.UI's InputField, Scrollbar, ScrollRect, AspectRatioFitter and GraphicRaycaster (headless; not
// Unity's code).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";

        /// <summary>
        /// Setting text here only stores it, turning null into empty as Unity does. Unity's
        /// InputField also applies the character limit and validation, refreshes its label and
        /// raises onValueChanged.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        /// 0..1; onValueChanged fires when it changes.
        public float value { get => m_Value; set => Set(value, true); }

        /// <summary>
        /// The value moves nothing on screen here, since there is no handle, size or step count.
        /// Unity's Scrollbar repositions its handle to match.
        /// </summary>
        internal void Set(float input, bool notify)
        {
            input = Mathf.Clamp01(input);
            if (m_Value == input) return;
            m_Value = input;
            if (notify) m_OnValueChanged.Invoke(input);
        }
    }

    /// Holds the content and viewport; the vertical scrollbar's value (1 = top) moves the content, and follows it each
    /// LateUpdate. No dragging, inertia or clamping.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_VerticalScrollbar;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set
            {
                if (m_VerticalScrollbar) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVertical);
                m_VerticalScrollbar = value;
                if (isActiveAndEnabled) Listen();
            }
        }

        RectTransform View => m_Viewport ? m_Viewport : transform as RectTransform;

        /// The content's bounds in the view's space.
        Rect ContentBounds()
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = View.InverseTransformPoint(corners[0]), max = min;
            foreach (var c in corners)
            {
                Vector2 p = View.InverseTransformPoint(c);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        /// 0 at the bottom of the content, 1 at the top.
        public float verticalNormalizedPosition
        {
            get
            {
                if (!m_Content) return 0f;
                var view = View.rect;
                var bounds = ContentBounds();
                float hidden = bounds.height - view.height;
                if (hidden <= 0f) return view.yMin > bounds.yMin ? 1f : 0f;
                return (view.yMin - bounds.yMin) / hidden;
            }
            set => SetVertical(value);
        }

        void SetVertical(float value)
        {
            if (!m_Content) return;
            var view = View.rect;
            var bounds = ContentBounds();
            float shift = view.yMin - value * (bounds.height - view.height) - bounds.yMin;
            if (Mathf.Abs(shift) <= 0.01f) return;
            var p = m_Content.anchoredPosition;
            p.y += shift;
            m_Content.anchoredPosition = p;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Listen();
        }

        /// Once only, even when Instantiate copied the listener.
        void Listen()
        {
            if (!m_VerticalScrollbar) return;
            m_VerticalScrollbar.onValueChanged.RemoveListener(SetVertical);
            m_VerticalScrollbar.onValueChanged.AddListener(SetVertical);
        }

        protected override void OnDisable()
        {
            if (m_VerticalScrollbar) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVertical);
            base.OnDisable();
        }

        protected virtual void LateUpdate()
        {
            if (m_Content && m_VerticalScrollbar) m_VerticalScrollbar.Set(verticalNormalizedPosition, false);
        }
    }

    /// Keeps its rect at aspectRatio (width / height) as aspectMode says, whenever the rect or the settings change.
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] AspectMode m_AspectMode = AspectMode.None;
        [SerializeField] float m_AspectRatio = 1f;
        [NonSerialized] bool fitting;

        public float aspectRatio { get => m_AspectRatio; set { if (m_AspectRatio == value) return; m_AspectRatio = value; Fit(); } }

        protected override void OnEnable()
        {
            base.OnEnable();
            Fit();
        }

        protected override void OnRectTransformDimensionsChange() => Fit();

        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }

        void Fit()
        {
            if (fitting || !IsActive() || !(transform is RectTransform rt)) return;
            fitting = true;
            try
            {
                switch (m_AspectMode)
                {
                    case AspectMode.WidthControlsHeight: rt.SetSizeAlong(1, rt.rect.width / m_AspectRatio); break;
                    case AspectMode.HeightControlsWidth: rt.SetSizeAlong(0, rt.rect.height * m_AspectRatio); break;
                    case AspectMode.FitInParent:
                    case AspectMode.EnvelopeParent:
                        var parentSize = rt.parent is RectTransform p ? p.rect.size : Vector2.zero;
                        var size = new Vector2(parentSize.y * m_AspectRatio, parentSize.y);
                        if ((size.x > parentSize.x) == (m_AspectMode == AspectMode.FitInParent))
                            size = new Vector2(parentSize.x, parentSize.x / m_AspectRatio);
                        rt.anchorMin = Vector2.zero;
                        rt.anchorMax = Vector2.one;
                        rt.anchoredPosition = Vector2.zero;
                        rt.sizeDelta = size - parentSize;
                        break;
                }
            }
            finally { fitting = false; }
        }
    }

    /// Hits the raycast-target graphics under it (and under no nearer raycaster) whose world corners contain the
    /// position, taken as screen pixels; later in the hierarchy is on top.
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var graphics = GetComponentsInChildren<Graphic>();
            var corners = new Vector3[4];
            for (int i = 0; i < graphics.Length; i++)
            {
                var g = graphics[i];
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.GetComponentInParent<GraphicRaycaster>() != this) continue;
                g.rectTransform.GetWorldCorners(corners);
                if (!Contains(corners, eventData.position)) continue;
                // Hits keep the order of this child list, with depth set to the list index. No
                // camera, canvas sorting or ICanvasRaycastFilter check (such as a Mask) applies.
                // Unity's GraphicRaycaster runs those checks and sorts its hits by render depth.
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = i, screenPosition = eventData.position,
                    worldPosition = new Vector3(eventData.position.x, eventData.position.y, g.transform.position.z)
                });
            }
        }

        static bool Contains(Vector3[] quad, Vector2 p)
        {
            int sign = 0;
            for (int i = 0; i < 4; i++)
            {
                Vector2 a = quad[i], b = quad[(i + 1) % 4];
                float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
                if (cross == 0f) continue;
                int s = cross > 0f ? 1 : -1;
                if (sign == 0) sign = s;
                else if (sign != s) return false;
            }
            return sign != 0;
        }
    }
}
