// Stand-in for UI Toolkit (headless; not Unity's code): a tree of named elements with class lists, value fields that
// send a ChangeEvent (bubbling to the parents) when their value changes, buttons the host clicks, and documents whose
// tree is built from an asset's builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public abstract class EventBase { }

    public class ChangeEvent<T> : EventBase
    {
        public ChangeEvent(T previousValue, T newValue) { this.previousValue = previousValue; this.newValue = newValue; }
        public T previousValue { get; }
        public T newValue { get; }
    }

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is VisualElement element)) return false;
            element.RegisterCallback(callback);
            return true;
        }
    }

    public class VisualElement
    {
        readonly List<VisualElement> children = new List<VisualElement>();
        readonly List<string> classes = new List<string>();
        readonly List<(Delegate key, Action<EventBase> run)> callbacks = new List<(Delegate, Action<EventBase>)>();

        public string name { get; set; }
        public VisualElement parent { get; private set; }
        public IEnumerable<VisualElement> Children() => children;

        public void Add(VisualElement child)
        {
            child.parent?.children.Remove(child);
            child.parent = this;
            children.Add(child);
        }

        public void AddToClassList(string className) { if (!classes.Contains(className)) classes.Add(className); }
        public bool ClassListContains(string className) => classes.Contains(className);

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase
        {
            if (!callbacks.Exists(c => c.key == (Delegate)callback)) callbacks.Add((callback, e => { if (e is TEventType t) callback(t); }));
        }

        /// Runs the callbacks for the event on this element, then on each parent up to the root.
        public void SendEvent(EventBase e)
        {
            for (var element = this; element != null; element = element.parent)
                foreach (var (_, run) in element.callbacks.ToArray()) EngineHost.Guard(() => run(e));
        }
    }

    public class TemplateContainer : VisualElement { }

    public abstract class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        TValueType m_Value;

        /// Setting a different value sends a ChangeEvent, as in Unity.
        public TValueType value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(m_Value, value)) return;
                var previous = m_Value;
                m_Value = value;
                SendEvent(new ChangeEvent<TValueType>(previous, value));
            }
        }

        public void SetValueWithoutNotify(TValueType newValue) => m_Value = newValue;
    }

    public class TextField : BaseField<string>
    {
        public TextField() => SetValueWithoutNotify("");
        public bool isDelayed { get; set; }
    }

    public class Toggle : BaseField<bool> { }

    public class Button : VisualElement
    {
        public string text { get; set; } = "";
        public event Action clicked;
        /// Host: clicks the button, as a pointer press and release on it would.
        public void Click() => clicked?.Invoke();
    }

    public static class UQueryExtensions
    {
        /// The first element, this one or a descendant (depth first), of that type and name (any name when null).
        public static T Q<T>(this VisualElement e, string name = null) where T : VisualElement
        {
            if (e is T t && (name == null || e.name == name)) return t;
            foreach (var child in e.Children())
                if (child.Q<T>(name) is T found) return found;
            return null;
        }

        public static VisualElement Q(this VisualElement e, string name = null) => e.Q<VisualElement>(name);
    }

    public class VisualTreeAsset : ScriptableObject
    {
        /// Host: adds to a new tree's root the elements the asset's UXML would hold.
        public Action<VisualElement> Build { get; set; }

        public TemplateContainer CloneTree()
        {
            var root = new TemplateContainer();
            Build?.Invoke(root);
            return root;
        }
    }

    public class UIDocument : MonoBehaviour
    {
        [SerializeField] VisualTreeAsset sourceAsset;
        [NonSerialized] TemplateContainer root;

        public VisualTreeAsset visualTreeAsset { get => sourceAsset; set { sourceAsset = value; root = null; } }

        /// The document's tree, cloned from its asset on first use and kept while it stays enabled.
        public VisualElement rootVisualElement => root ??= sourceAsset ? sourceAsset.CloneTree() : new TemplateContainer();

        /// A disabled document drops its tree; it is cloned anew from the asset when enabled again.
        void OnDisable() => root = null;
    }
}
