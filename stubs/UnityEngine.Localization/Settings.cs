// Stand-in for the Localization package's settings (headless; not Unity's code): the available and selected locales
// and the string database that the host fills with tables (table name, locale code, key -> text).
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        static Locale selected;

        static LocalizationSettings() => EngineHost.OnReset += () => selected = null;

        public static ILocalesProvider AvailableLocales { get; } = new LocalesProvider();
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        public static event Action<Locale> SelectedLocaleChanged;

        /// Until one is set, the startup choice of Unity's default selectors: the locale recorded in PlayerPrefs, else the
        /// first available. Setting it records it in PlayerPrefs (as a PlayerPrefLocaleSelector in the settings does) and
        /// raises SelectedLocaleChanged.
        public static Locale SelectedLocale
        {
            get
            {
                if (selected == null)
                    selected = new PlayerPrefLocaleSelector().GetStartupLocale(AvailableLocales)
                               ?? (AvailableLocales.Locales.Count > 0 ? AvailableLocales.Locales[0] : null);
                return selected;
            }
            set
            {
                if (ReferenceEquals(selected, value)) return;
                selected = value;
                if (value != null) PlayerPrefs.SetString(PlayerPrefLocaleSelector.DefaultKey, value.Identifier.Code);
                SelectedLocaleChanged?.Invoke(value);
            }
        }
    }

    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }
        Locale GetLocale(LocaleIdentifier id);
        void AddLocale(Locale locale);
    }

    public class LocalesProvider : ILocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
        public Locale GetLocale(LocaleIdentifier id) => Locales.Find(l => l && l.Identifier.Code == id.Code);
        /// Host: makes a locale available.
        public void AddLocale(Locale locale) { if (!Locales.Contains(locale)) Locales.Add(locale); }
    }

    public class LocalizedStringDatabase
    {
        readonly Dictionary<string, SharedTableData> shared = new Dictionary<string, SharedTableData>();
        readonly Dictionary<(string, string), StringTable> tables = new Dictionary<(string, string), StringTable>();

        /// The table of a collection for a locale (the selected one when null); null when there is none.
        public StringTable GetTable(TableReference tableReference, Locale locale = null)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            return locale != null && tableReference.ReferenceType == TableReference.Type.Name
                   && tables.TryGetValue((tableReference.TableCollectionName, locale.Identifier.Code), out var table) ? table : null;
        }

        /// The text of an entry; null when the table or the entry is missing.
        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null)
            => GetTableEntry(tableReference, tableEntryReference, locale).Entry?.LocalizedValue;

        public TableEntryResult GetTableEntry(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null)
        {
            var table = GetTable(tableReference, locale);
            return new TableEntryResult(table?.GetEntry(tableEntryReference), table);
        }

        /// Host: sets the text of a key in the named table for a locale code; the table and its key are made on first use.
        public void AddEntry(string tableName, string localeCode, string key, string text)
        {
            if (!shared.TryGetValue(tableName, out var data)) shared[tableName] = data = new SharedTableData(tableName);
            if (!tables.TryGetValue((tableName, localeCode), out var table)) tables[(tableName, localeCode)] = table = new StringTable(data);
            table.AddEntry(key, text);
        }

        public readonly struct TableEntryResult
        {
            public TableEntryResult(StringTableEntry entry, StringTable table) { Entry = entry; Table = table; }
            public StringTableEntry Entry { get; }
            public StringTable Table { get; }
        }
    }

    /// Picks the startup locale from the code stored in PlayerPrefs under its key.
    [Serializable]
    public class PlayerPrefLocaleSelector
    {
        internal const string DefaultKey = "selected-locale";
        [SerializeField] string m_PlayerPreferenceKey = DefaultKey;

        public string PlayerPreferenceKey { get => m_PlayerPreferenceKey; set => m_PlayerPreferenceKey = value; }

        public Locale GetStartupLocale(ILocalesProvider availableLocales)
            => PlayerPrefs.HasKey(m_PlayerPreferenceKey) ? availableLocales.GetLocale(PlayerPrefs.GetString(m_PlayerPreferenceKey)) : null;
    }
}
