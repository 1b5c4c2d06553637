// Stand-in for UnityEngine.UI's auto layout: ILayoutElement and friends, LayoutUtility, LayoutGroup, the horizontal and
// vertical groups and GridLayoutGroup (headless; not Unity's code). Written from the documented rules: children get
// their minimum sizes, then their preferred sizes as room allows, then the rest goes by flexible size.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect) => GetPreferredSize(rect, 0);
        public static float GetPreferredHeight(RectTransform rect) => GetPreferredSize(rect, 1);

        internal static float GetMinSize(RectTransform rect, int axis)
            => Property(rect, e => axis == 0 ? e.minWidth : e.minHeight);
        internal static float GetPreferredSize(RectTransform rect, int axis)
            => Mathf.Max(GetMinSize(rect, axis), Property(rect, e => axis == 0 ? e.preferredWidth : e.preferredHeight));
        internal static float GetFlexibleSize(RectTransform rect, int axis)
            => Property(rect, e => axis == 0 ? e.flexibleWidth : e.flexibleHeight);

        /// The value of the enabled layout elements of highest priority (the largest among them); negative values mean
        /// "not set"; 0 when nothing sets it.
        static float Property(RectTransform rect, Func<ILayoutElement, float> get)
        {
            if (rect == null) return 0f;
            float value = 0f;
            int priority = int.MinValue;
            foreach (var e in rect.GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled) continue;
                float v = get(e);
                if (v < 0f || e.layoutPriority < priority) continue;
                if (e.layoutPriority > priority) { priority = e.layoutPriority; value = v; }
                else value = Mathf.Max(value, v);
            }
            return value;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        internal static readonly List<LayoutGroup> enabledGroups = new List<LayoutGroup>();
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        /// <summary>
        /// Unity's LayoutGroup also exposes this as childAlignment, whose setter marks the layout
        /// dirty; this stub has no such property.
        /// </summary>
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [NonSerialized] readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        [NonSerialized] Vector2 totalMin, totalPreferred, totalFlexible;

        public RectOffset padding { get => m_Padding; set => SetProperty(ref m_Padding, value); }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => m_RectChildren;

        /// Fills rectChildren with the active child rects, leaving out those whose ILayoutIgnorers all ignore layout.
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            m_RectChildren.AddRange(LaidOutChildren());
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public virtual float minWidth => totalMin.x;
        public virtual float preferredWidth => totalPreferred.x;
        public virtual float flexibleWidth => totalFlexible.x;
        public virtual float minHeight => totalMin.y;
        public virtual float preferredHeight => totalPreferred.y;
        public virtual float flexibleHeight => totalFlexible.y;
        public virtual int layoutPriority => 0;

        List<RectTransform> LaidOutChildren()
        {
            var list = new List<RectTransform>();
            foreach (Transform t in transform)
            {
                if (!(t is RectTransform rect) || !t.gameObject.activeInHierarchy) continue;
                var ignorers = t.gameObject.GetComponents<ILayoutIgnorer>();
                if (ignorers.Length == 0 || Array.Exists(ignorers, i => !i.ignoreLayout)) list.Add(rect);
            }
            return list;
        }

        internal bool ChildrenChanged()
        {
            var now = LaidOutChildren();
            if (now.Count != m_RectChildren.Count) return true;
            for (int i = 0; i < now.Count; i++) if (!ReferenceEquals(now[i], m_RectChildren[i])) return true;
            return false;
        }

        protected float GetTotalMinSize(int axis) => totalMin[axis];
        protected float GetTotalPreferredSize(int axis) => totalPreferred[axis];
        protected float GetTotalFlexibleSize(int axis) => totalFlexible[axis];

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            this.totalMin[axis] = totalMin;
            this.totalPreferred[axis] = totalPreferred;
            this.totalFlexible[axis] = totalFlexible;
        }

        /// 0 (left/top), 0.5 or 1 (right/bottom) from childAlignment.
        protected float GetAlignmentOnAxis(int axis)
            => (axis == 0 ? (int)m_ChildAlignment % 3 : (int)m_ChildAlignment / 3) * 0.5f;

        /// Where content of the given size starts along an axis (from the left or top edge), padding and alignment applied.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float free = rectTransform.rect.size[axis] - requiredSpaceWithoutPadding - (axis == 0 ? padding.horizontal : padding.vertical);
            return (axis == 0 ? padding.left : padding.top) + free * GetAlignmentOnAxis(axis);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos) => SetChildAlongAxisWithScale(rect, axis, pos, 1f);
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size) => SetChildAlongAxisWithScale(rect, axis, pos, size, 1f);

        /// Anchors the child to the top left corner and puts its edge at pos from the left (x) or top (y) edge.
        protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float scaleFactor)
        {
            // Unity's LayoutGroup records the anchors and position it sets in a
            // DrivenRectTransformTracker; this stub sets them without marking them as driven.
            if (rect == null) return;
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            var p = rect.anchoredPosition;
            float size = rect.sizeDelta[axis] * scaleFactor;
            p[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
            rect.anchoredPosition = p;
        }

        protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float size, float scaleFactor)
        {
            if (rect == null) return;
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            var d = rect.sizeDelta;
            d[axis] = size;
            rect.sizeDelta = d;
            SetChildAlongAxisWithScale(rect, axis, pos, scaleFactor);
        }

        bool IsRootLayoutGroup => transform.parent == null || transform.parent.gameObject.GetComponent<ILayoutGroup>() == null;

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledGroups.Add(this);
            SetDirty();
        }

        protected override void OnDisable()
        {
            enabledGroups.Remove(this);
            UIUpdate.MarkLayout(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (IsRootLayoutGroup) SetDirty();
        }

        protected override void OnTransformChildrenChanged()
        {
            base.OnTransformChildrenChanged();
            SetDirty();
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if (currentValue == null ? newValue == null : currentValue.Equals(newValue)) return;
            currentValue = newValue;
            SetDirty();
        }

        /// Queues a rebuild; during a rebuild, for the next frame.
        protected void SetDirty()
        {
            if (!IsActive()) return;
            if (UIUpdate.rebuildingLayout) UIUpdate.Defer(rectTransform);
            else UIUpdate.MarkLayout(rectTransform);
        }

        internal void MarkDirty() => SetDirty();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// This stub has no properties for these fields; Unity's group exposes spacing,
        /// childControlWidth and the rest, and setting them marks the layout dirty.
        /// </summary>
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ChildScaleWidth;
        [SerializeField] protected bool m_ChildScaleHeight;
        [SerializeField] protected bool m_ReverseArrangement;


        bool Controls(int axis) => axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
        float Scale(RectTransform child, int axis) => (axis == 0 ? m_ChildScaleWidth : m_ChildScaleHeight) ? child.localScale[axis] : 1f;

        /// A child's sizes along an axis: its layout sizes when the group controls them, else its current size; forced
        /// expansion makes it at least 1 flexible.
        void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            if (Controls(axis))
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            else
            {
                min = preferred = child.sizeDelta[axis];
                flexible = 0f;
            }
            if (axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight) flexible = Mathf.Max(flexible, 1f);
        }

        /// Sums the children's sizes along the stacking axis (plus spacing); takes the largest across it.
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            bool stacked = isVertical == (axis == 1);
            float min = 0f, preferred = 0f, flexible = 0f;
            foreach (var child in rectChildren)
            {
                ChildSizes(child, axis, out float cMin, out float cPreferred, out float cFlexible);
                float s = Scale(child, axis);
                cMin *= s; cPreferred *= s; cFlexible *= s;
                if (stacked) { min += cMin; preferred += cPreferred; flexible += cFlexible; }
                else { min = Mathf.Max(min, cMin); preferred = Mathf.Max(preferred, cPreferred); flexible = Mathf.Max(flexible, cFlexible); }
            }
            if (stacked && rectChildren.Count > 1)
            {
                min += m_Spacing * (rectChildren.Count - 1);
                preferred += m_Spacing * (rectChildren.Count - 1);
            }
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            SetLayoutInputForAxis(min + pad, Mathf.Max(min, preferred) + pad, flexible, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            float align = GetAlignmentOnAxis(axis);
            int n = rectChildren.Count;

            if (isVertical != (axis == 1))
            {
                // Across the stacking axis every child gets the inner size, within its min and (unless flexible) preferred.
                float inner = size - pad;
                foreach (var child in rectChildren)
                {
                    ChildSizes(child, axis, out float min, out float preferred, out float flexible);
                    float s = Scale(child, axis);
                    float room = Mathf.Max(min, flexible > 0f ? inner : Mathf.Min(inner, preferred));
                    float start = GetStartOffset(axis, room * s);
                    Place(child, axis, start, room, s, align);
                }
                return;
            }

            // Along the stacking axis: between min and preferred in proportion to the room, then the surplus by flexibility.
            float totalMin = GetTotalMinSize(axis), totalPreferred = GetTotalPreferredSize(axis), totalFlexible = GetTotalFlexibleSize(axis);
            float pos = axis == 0 ? padding.left : padding.top;
            float perFlexible = 0f;
            float surplus = size - totalPreferred;
            if (surplus > 0f)
            {
                if (totalFlexible == 0f) pos = GetStartOffset(axis, totalPreferred - pad);
                else if (totalFlexible > 0f) perFlexible = surplus / totalFlexible;
            }
            float t = totalPreferred == totalMin ? 0f : Mathf.Clamp01((size - totalMin) / (totalPreferred - totalMin));
            for (int k = 0; k < n; k++)
            {
                var child = rectChildren[m_ReverseArrangement ? n - 1 - k : k];
                ChildSizes(child, axis, out float min, out float preferred, out float flexible);
                float s = Scale(child, axis);
                float childSize = Mathf.Lerp(min, preferred, t) + flexible * perFlexible;
                Place(child, axis, pos, childSize, s, align);
                pos += childSize * s + m_Spacing;
            }
        }

        /// Sizes the child to the room when the group controls its size; else aligns its own size inside the room.
        void Place(RectTransform child, int axis, float pos, float room, float scale, float align)
        {
            if (Controls(axis)) SetChildAlongAxisWithScale(child, axis, pos, room, scale);
            else SetChildAlongAxisWithScale(child, axis, pos + (room - child.sizeDelta[axis]) * align, scale);
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, false);
        }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        /// <summary>
        /// This stub has no properties for the start corner and axis; Unity's grid exposes
        /// startCorner and startAxis, whose setters mark the layout dirty.
        /// </summary>
        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set => SetProperty(ref m_CellSize, value); }
        public Vector2 spacing { get => m_Spacing; set => SetProperty(ref m_Spacing, value); }
        public Constraint constraint { get => m_Constraint; set => SetProperty(ref m_Constraint, value); }
        public int constraintCount { get => m_ConstraintCount; set => SetProperty(ref m_ConstraintCount, Mathf.Max(1, value)); }

        static int CeilDiv(int a, int b) => b <= 0 ? 0 : a / b + (a % b > 0 ? 1 : 0);
        float Span(int cells, int axis) => cells * (m_CellSize[axis] + m_Spacing[axis]) - m_Spacing[axis];

        /// How many cells fit along an axis of the rect (at least 1).
        int Fit(int axis)
        {
            float step = m_CellSize[axis] + m_Spacing[axis];
            if (step <= 0f) return int.MaxValue;
            float inner = rectTransform.rect.size[axis] - (axis == 0 ? padding.horizontal : padding.vertical);
            return Mathf.Max(1, Mathf.FloorToInt((inner + m_Spacing[axis] + 0.001f) / step));
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int n = rectChildren.Count, minColumns, preferredColumns;
            if (m_Constraint == Constraint.FixedColumnCount) minColumns = preferredColumns = m_ConstraintCount;
            else if (m_Constraint == Constraint.FixedRowCount) minColumns = preferredColumns = CeilDiv(n, m_ConstraintCount);
            else { minColumns = 1; preferredColumns = (int)Math.Ceiling(Math.Sqrt(n)); }
            SetLayoutInputForAxis(padding.horizontal + Span(minColumns, 0), padding.horizontal + Span(preferredColumns, 0), -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int n = rectChildren.Count, rows;
            if (m_Constraint == Constraint.FixedColumnCount) rows = CeilDiv(n, m_ConstraintCount);
            else if (m_Constraint == Constraint.FixedRowCount) rows = m_ConstraintCount;
            else rows = CeilDiv(n, Fit(0));
            float size = padding.vertical + Span(rows, 1);
            SetLayoutInputForAxis(size, size, -1, 1);
        }

        /// The horizontal pass sizes the cells; the vertical pass places them.
        public override void SetLayoutHorizontal()
        {
            foreach (var child in rectChildren)
            {
                child.anchorMin = Vector2.up;
                child.anchorMax = Vector2.up;
                child.sizeDelta = m_CellSize;
            }
        }

        public override void SetLayoutVertical()
        {
            int n = rectChildren.Count;
            if (n == 0) return;
            int columns, rows;
            if (m_Constraint == Constraint.FixedColumnCount) { columns = m_ConstraintCount; rows = CeilDiv(n, columns); }
            else if (m_Constraint == Constraint.FixedRowCount) { rows = m_ConstraintCount; columns = CeilDiv(n, rows); }
            else { columns = Fit(0); rows = Fit(1); }

            bool byRow = m_StartAxis == Axis.Horizontal;
            int perLine = Mathf.Max(1, byRow ? columns : rows);
            int lines = CeilDiv(n, perLine);
            int usedColumns = byRow ? Mathf.Min(columns, n) : Mathf.Min(columns, lines);
            int usedRows = byRow ? Mathf.Min(rows, lines) : Mathf.Min(rows, n);
            usedColumns = Mathf.Max(1, usedColumns);
            usedRows = Mathf.Max(1, usedRows);
            float startX = GetStartOffset(0, Span(usedColumns, 0));
            float startY = GetStartOffset(1, Span(usedRows, 1));
            bool fromRight = (int)m_StartCorner % 2 == 1, fromBottom = (int)m_StartCorner / 2 == 1;

            for (int i = 0; i < n; i++)
            {
                int along = i % perLine, line = i / perLine;
                int x = byRow ? along : line, y = byRow ? line : along;
                if (fromRight) x = usedColumns - 1 - x;
                if (fromBottom) y = usedRows - 1 - y;
                SetChildAlongAxis(rectChildren[i], 0, startX + x * (m_CellSize.x + m_Spacing.x), m_CellSize.x);
                SetChildAlongAxis(rectChildren[i], 1, startY + y * (m_CellSize.y + m_Spacing.y), m_CellSize.y);
            }
        }
    }
}
