// Stand-in for the Localization package's LocalizeStringEvent (headless; not Unity's code): sends the text of its
// string reference to OnUpdateString when enabled, when the reference is replaced and when the locale changes.
using System;
using UnityEngine.Events;
using UnityEngine.Localization.Events;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Localization.Events
{
    [Serializable]
    public class UnityEventString : UnityEvent<string> { }
}

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField] LocalizedString m_StringReference = new LocalizedString();
        [SerializeField] UnityEventString m_UpdateString = new UnityEventString();

        public LocalizedString StringReference
        {
            get => m_StringReference;
            set
            {
                m_StringReference = value;
                if (isActiveAndEnabled) RefreshString();
            }
        }

        public UnityEventString OnUpdateString { get => m_UpdateString; set => m_UpdateString = value; }

        /// Sends the current text to OnUpdateString (nothing for an empty reference).
        public void RefreshString()
        {
            if (m_StringReference != null && !m_StringReference.IsEmpty) m_UpdateString.Invoke(m_StringReference.GetLocalizedString());
        }

        void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
            RefreshString();
        }

        void OnDisable() => LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
        void OnLocaleChanged(Locale locale) => RefreshString();
    }
}
