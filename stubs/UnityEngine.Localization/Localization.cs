// Stand-in for the Localization package's locales, localized references and string tables (headless; not Unity's
// code): a reference names a table collection and an entry; the text comes from the tables the host fills.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier
    {
        [SerializeField] string m_Code;
        public LocaleIdentifier(string code) => m_Code = code;
        public string Code => m_Code ?? "";
        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);
        public override string ToString() => Code;
    }

    public class Locale : ScriptableObject
    {
        [SerializeField] LocaleIdentifier m_Identifier;
        public LocaleIdentifier Identifier { get => m_Identifier; set => m_Identifier = value; }

        /// Host: a new locale of that code (e.g. "fr"), named after it; add it to LocalizationSettings.AvailableLocales.
        public static Locale CreateLocale(string code)
        {
            var locale = CreateInstance<Locale>();
            locale.m_Identifier = code;
            // The locale is named after its code here; Unity's CreateLocale names it after its
            // culture's English name when the code has one.
            locale.name = code;
            return locale;
        }
    }

    [Serializable]
    public class LocalizedString
    {
        [SerializeField] TableReference m_TableReference;
        [SerializeField] TableEntryReference m_TableEntryReference;

        public LocalizedString() { }
        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            m_TableReference = tableReference;
            m_TableEntryReference = entryReference;
        }

        public TableReference TableReference => m_TableReference;
        public TableEntryReference TableEntryReference => m_TableEntryReference;
        public bool IsEmpty => m_TableReference.ReferenceType == TableReference.Type.Empty || m_TableEntryReference.ReferenceType == TableEntryReference.Type.Empty;

        /// The text of the entry for the selected locale; null when the table or the entry is missing.
        public string GetLocalizedString() => LocalizationSettings.StringDatabase.GetLocalizedString(m_TableReference, m_TableEntryReference);
        public override string ToString() => "[" + m_TableReference + "]" + m_TableEntryReference;
    }

    [Serializable]
    public class LocalizedStringTable
    {
        [SerializeField] TableReference m_TableReference;

        public LocalizedStringTable() { }
        public LocalizedStringTable(TableReference tableReference) => m_TableReference = tableReference;
        public TableReference TableReference => m_TableReference;
    }
}

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableReference
    {
        public enum Type { Empty, Name }
        [SerializeField] string m_TableCollectionName;

        public Type ReferenceType => string.IsNullOrEmpty(m_TableCollectionName) ? Type.Empty : Type.Name;
        public string TableCollectionName => m_TableCollectionName;
        public static implicit operator TableReference(string tableCollectionName) => new TableReference { m_TableCollectionName = tableCollectionName };
        public override string ToString() => m_TableCollectionName ?? "Empty";
    }

    [Serializable]
    public struct TableEntryReference
    {
        public enum Type { Empty, Name, Id }
        [SerializeField] string m_Key;
        [SerializeField] long m_KeyId;

        public Type ReferenceType => !string.IsNullOrEmpty(m_Key) ? Type.Name : m_KeyId != 0 ? Type.Id : Type.Empty;
        public string Key => m_Key;
        public long KeyId => m_KeyId;
        public static implicit operator TableEntryReference(string key) => new TableEntryReference { m_Key = key };
        public static implicit operator TableEntryReference(long keyId) => new TableEntryReference { m_KeyId = keyId };
        public override string ToString() => ReferenceType == Type.Id ? m_KeyId.ToString() : m_Key ?? "Empty";
    }

    /// The keys of a table collection, shared by its tables of every locale (ids count from 1).
    public class SharedTableData
    {
        readonly Dictionary<string, SharedTableEntry> byKey = new Dictionary<string, SharedTableEntry>();
        readonly Dictionary<long, SharedTableEntry> byId = new Dictionary<long, SharedTableEntry>();

        internal SharedTableData(string tableCollectionName) => TableCollectionName = tableCollectionName;
        public string TableCollectionName { get; }
        public SharedTableEntry GetEntry(string key) => key != null && byKey.TryGetValue(key, out var e) ? e : null;

        internal SharedTableEntry AddKey(string key)
        {
            var entry = GetEntry(key);
            // Ids here are 1, 2, 3 in order of first use; Unity's SharedTableData takes ids from
            // its key generator, which by default does not count up like this.
            if (entry == null) byKey[key] = byId[byId.Count + 1] = entry = new SharedTableEntry(byId.Count + 1, key);
            return entry;
        }

        public class SharedTableEntry
        {
            internal SharedTableEntry(long id, string key) { Id = id; Key = key; }
            public long Id { get; }
            public string Key { get; }
        }
    }

    public class StringTable
    {
        readonly Dictionary<long, StringTableEntry> entries = new Dictionary<long, StringTableEntry>();

        internal StringTable(SharedTableData sharedData) => SharedData = sharedData;
        public SharedTableData SharedData { get; }

        /// The entry of that key; null when the table has none.
        public StringTableEntry GetEntry(string key) => SharedData.GetEntry(key) is { } shared ? GetEntry(shared.Id) : null;
        public StringTableEntry GetEntry(long keyId) => entries.TryGetValue(keyId, out var e) ? e : null;

        internal StringTableEntry GetEntry(TableEntryReference reference) => reference.ReferenceType switch
        {
            TableEntryReference.Type.Name => GetEntry(reference.Key),
            TableEntryReference.Type.Id => GetEntry(reference.KeyId),
            _ => null,
        };

        internal void AddEntry(string key, string text)
        {
            var shared = SharedData.AddKey(key);
            if (entries.TryGetValue(shared.Id, out var entry)) entry.Value = text;
            else entries[shared.Id] = new StringTableEntry(shared, text);
        }
    }

    public class StringTableEntry
    {
        internal StringTableEntry(SharedTableData.SharedTableEntry sharedEntry, string value) { SharedEntry = sharedEntry; Value = value; }
        public SharedTableData.SharedTableEntry SharedEntry { get; }
        public string Value { get; set; }
        /// <summary>
        /// Returns Value unchanged here; in Unity it goes through GetLocalizedString, which applies
        /// Smart Strings formatting to entries marked smart.
        /// </summary>
        public string LocalizedValue => Value;
    }
}
