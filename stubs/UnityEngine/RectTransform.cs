// Stand-in for UnityEngine.RectTransform (headless; not Unity's code): a rect placed by anchors, pivot and size inside the
// parent's rect. The anchored position is the stored value: when the parent's rect changes, localPosition follows it.
using System;

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [NonSerialized] bool synced, placing, cloned;
        [NonSerialized] Vector3 lastLocal, lastWorld;
        [NonSerialized] Transform lastParent;
        [NonSerialized] Rect lastRect;

        public Vector2 anchorMin { get => m_AnchorMin; set { if (!m_AnchorMin.Equals(value)) Reshape(ref m_AnchorMin, value); } }
        public Vector2 anchorMax { get => m_AnchorMax; set { if (!m_AnchorMax.Equals(value)) Reshape(ref m_AnchorMax, value); } }
        public Vector2 pivot { get => m_Pivot; set { if (!m_Pivot.Equals(value)) Reshape(ref m_Pivot, value); } }
        public Vector2 sizeDelta { get => m_SizeDelta; set { if (!m_SizeDelta.Equals(value)) Reshape(ref m_SizeDelta, value); } }
        public Vector2 anchoredPosition
        {
            get { Sync(); return m_AnchoredPosition; }
            set
            {
                Sync();
                if (m_AnchoredPosition.Equals(value)) return;
                m_AnchoredPosition = value;
                Place();
            }
        }

        /// The rect in local space: the anchors' share of the parent's rect plus sizeDelta, around the pivot. A root (or a
        /// child of a plain Transform) has a parent rect of size zero, so its size is its sizeDelta.
        public Rect rect
        {
            get
            {
                var size = ParentRect.size * (m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// Corners in world space: bottom left, top left, top right, bottom right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            var m = localToWorldMatrix;
            fourCornersArray[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f));
        }

        /// Sets the size along an axis whatever the anchors (Unity's SetSizeWithCurrentAnchors).
        internal void SetSizeAlong(int axis, float size)
        {
            var d = m_SizeDelta;
            d[axis] = size - ParentRect.size[axis] * (m_AnchorMax[axis] - m_AnchorMin[axis]);
            sizeDelta = d;
        }

        Rect ParentRect => parent is RectTransform p ? p.rect : default;

        /// Where the pivot sits, in the parent's space, when anchoredPosition is zero.
        Vector2 AnchorPoint()
        {
            var p = ParentRect;
            return new Vector2(p.x + p.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                p.y + p.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
        }

        void Reshape(ref Vector2 field, Vector2 value)
        {
            SyncTree();
            field = value;
            Place();
        }

        void SyncTree()
        {
            Sync();
            lastRect = rect;
            foreach (var c in children) if (c is RectTransform r) r.SyncTree();
        }

        /// Reads a change of localPosition (or of parent) made through Transform. A new parent with the local position
        /// kept and the world position changed (SetParent(p, false), Instantiate) keeps the anchored position, as in
        /// Unity; a new parent with the world position kept gives a new anchored position.
        internal void Sync()
        {
            if (placing) return;
            var lp = localPosition;
            bool localSame = synced && lp.x == lastLocal.x && lp.y == lastLocal.y && lp.z == lastLocal.z;
            if (ReferenceEquals(lastParent, parent))
            {
                if (localSame) return;
                m_AnchoredPosition = (Vector2)lp - AnchorPoint();
                synced = true;
                lastLocal = lp;
                return;
            }
            var moved = position - lastWorld;
            bool keep = localSame && (cloned || moved.sqrMagnitude > 1e-9f * (1f + lastWorld.sqrMagnitude));
            if (!keep) m_AnchoredPosition = (Vector2)lp - AnchorPoint();
            cloned = false;
            Place();
        }

        /// Puts localPosition where the anchored position says, then, if this rect changed, re-places the children and
        /// sends OnRectTransformDimensionsChange.
        void Place()
        {
            var lp = localPosition;
            var want = AnchorPoint() + m_AnchoredPosition;
            if (lp.x != want.x || lp.y != want.y)
            {
                placing = true;
                try { localPosition = new Vector3(want.x, want.y, lp.z); }
                finally { placing = false; }
            }
            lastLocal = localPosition;
            lastWorld = position;
            lastParent = parent;
            synced = true;
            var r = rect;
            if (r == lastRect) return;
            lastRect = r;
            foreach (var c in children.ToArray())
                if (c is RectTransform child) { child.Sync(); child.Place(); }
            Notify("OnRectTransformDimensionsChange");
        }

        void Notify(string message)
        {
            if (gameObject == null || !gameObject.activeInHierarchy) return;
            foreach (var b in gameObject.GetComponents<MonoBehaviour>()) if (b.isActiveAndEnabled) EngineHost.Call(b, message);
        }

        protected override void OnChanged()
        {
            if (placing) return;
            Sync();
            lastWorld = position;
        }
        protected override void OnChildrenChanged() => Notify("OnTransformChildrenChanged");

        internal override void CopyLocal(Transform source)
        {
            base.CopyLocal(source);
            if (!(source is RectTransform s)) return;
            s.Sync();
            m_AnchorMin = s.m_AnchorMin;
            m_AnchorMax = s.m_AnchorMax;
            m_AnchoredPosition = s.m_AnchoredPosition;
            m_SizeDelta = s.m_SizeDelta;
            m_Pivot = s.m_Pivot;
            synced = cloned = true;
            lastLocal = localPosition;
            lastParent = parent;
            Place();
        }
    }
}
