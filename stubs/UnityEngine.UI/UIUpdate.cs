// Stand-in for uGUI's canvas update cycle (headless; not Unity's code): once a frame, after LateUpdate, root canvases
// take the screen size, dirty layouts are rebuilt (CalcH, SetH, CalcV, SetV) and dirty graphics rebuild their mesh.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal static class UIUpdate
    {
        static readonly List<RectTransform> layoutQueue = new List<RectTransform>(), deferred = new List<RectTransform>();
        static readonly List<Graphic> graphicQueue = new List<Graphic>();
        internal static bool rebuildingLayout;

        static UIUpdate()
        {
            EngineHost.BeforeEndOfFrame += () => Run(true);
            EngineHost.OnReset += () =>
            {
                layoutQueue.Clear(); deferred.Clear(); graphicQueue.Clear(); rebuildingLayout = false;
                Canvas.enabledCanvases.Clear(); LayoutGroup.enabledGroups.Clear(); Selectable.s_Selectables.Clear();
                EventSystem.enabledSystems.Clear(); BaseRaycaster.enabledRaycasters.Clear();
            };
        }

        /// Makes sure the static constructor (the frame hook) has run.
        internal static void Hook() { }

        internal static void Run(bool newFrame)
        {
            if (rebuildingLayout) return;
            if (newFrame)
            {
                var late = deferred.ToList();
                deferred.Clear();
                foreach (var rect in late) MarkLayout(rect);
            }
            foreach (var c in Canvas.enabledCanvases.ToList()) c.FitScreen();
            foreach (var g in LayoutGroup.enabledGroups.ToList()) if (g && g.ChildrenChanged()) g.MarkDirty();

            rebuildingLayout = true;
            try
            {
                var roots = layoutQueue.Where(r => r).OrderBy(Depth).ToList();
                layoutQueue.Clear();
                foreach (var root in roots)
                    if (root.gameObject.activeInHierarchy) EngineHost.Guard(() => RebuildLayout(root));
            }
            finally { rebuildingLayout = false; }

            var graphics = graphicQueue.ToList();
            graphicQueue.Clear();
            foreach (var g in graphics) if (g && g.IsActive()) EngineHost.Guard(g.Rebuild);
        }

        static int Depth(Transform t) { int d = 0; for (t = t.parent; t != null; t = t.parent) d++; return d; }

        /// Queues the layout root above a rect: the highest ancestor reached through enabled layout groups.
        internal static void MarkLayout(RectTransform rect)
        {
            if (!rect || rebuildingLayout) return;
            var root = rect;
            while (root.parent is RectTransform p && Enabled<ILayoutGroup>(p).Count > 0) root = p;
            if (root == rect && Enabled<ILayoutController>(root).Count == 0) return;
            if (!layoutQueue.Contains(root)) layoutQueue.Add(root);
        }

        /// A layout group dirtied during a rebuild is rebuilt in the next frame.
        internal static void Defer(RectTransform rect) { if (!deferred.Contains(rect)) deferred.Add(rect); }

        internal static void MarkGraphic(Graphic g) { if (!graphicQueue.Contains(g)) graphicQueue.Add(g); }

        static List<T> Enabled<T>(Component c)
            => c.GetComponents<T>().Where(x => !(x is Behaviour b) || b.isActiveAndEnabled).ToList();

        static void RebuildLayout(RectTransform root)
        {
            Measure(root, e => e.CalculateLayoutInputHorizontal());
            Control(root, c => c.SetLayoutHorizontal());
            Measure(root, e => e.CalculateLayoutInputVertical());
            Control(root, c => c.SetLayoutVertical());
        }

        /// Children before parents, since a parent's sizes come from its children's.
        static void Measure(RectTransform rect, Action<ILayoutElement> pass)
        {
            if (rect == null) return;
            var elements = Enabled<ILayoutElement>(rect);
            if (elements.Count == 0 && rect.GetComponent<ILayoutGroup>() == null) return;
            for (int i = 0; i < rect.childCount; i++) Measure(rect.GetChild(i) as RectTransform, pass);
            foreach (var e in elements) pass(e);
        }

        /// Parents before children, since a child's room comes from its parent; self controllers before groups.
        static void Control(RectTransform rect, Action<ILayoutController> pass)
        {
            if (rect == null) return;
            var controllers = Enabled<ILayoutController>(rect);
            if (controllers.Count == 0) return;
            foreach (var c in controllers) if (c is ILayoutSelfController) pass(c);
            foreach (var c in controllers) if (!(c is ILayoutSelfController)) pass(c);
            for (int i = 0; i < rect.childCount; i++) Control(rect.GetChild(i) as RectTransform, pass);
        }
    }
}
