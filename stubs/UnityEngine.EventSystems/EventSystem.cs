// Stand-in for UnityEngine.EventSystems' UIBehaviour, EventSystem, BaseRaycaster and RaycastResult (headless; not
// Unity's code). No input module: the host and tests send events with ExecuteEvents.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        static UIBehaviour() => UIUpdate.Hook();

        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnTransformChildrenChanged() { }
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>
        /// current reads the last entry of this list, unlike Unity, which reads the first entry, so
        /// there the earliest enabled EventSystem stays current.
        /// </summary>
        internal static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
        [NonSerialized] GameObject m_CurrentSelected;
        [NonSerialized] bool m_SelectionGuard;

        /// The most recently enabled EventSystem.
        public static EventSystem current => enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null;

        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public bool alreadySelecting => m_SelectionGuard;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        /// Sends OnDeselect to the old selection and OnSelect to the new one, with the given event data.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        /// Every enabled raycaster's hits under eventData.position, topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var module in BaseRaycaster.enabledRaycasters.ToList())
                if (module && module.IsActive()) module.Raycast(eventData, raycastResults);
            // Results are ordered by depth alone here, with ties keeping raycaster order; Unity's
            // comparer also weighs the raycasters' priorities, sorting layers and orders, and
            // distance.
            var sorted = raycastResults.OrderByDescending(r => r.depth).ToList();
            raycastResults.Clear();
            for (int i = 0; i < sorted.Count; i++)
            {
                var r = sorted[i];
                r.index = i;
                raycastResults.Add(r);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSystems.Add(this);
        }

        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            base.OnDisable();
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> enabledRaycasters = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledRaycasters.Add(this);
        }

        protected override void OnDisable()
        {
            enabledRaycasters.Remove(this);
            base.OnDisable();
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public int index;
        public int depth;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
    }
}
