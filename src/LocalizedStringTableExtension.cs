/*
 * Looks up strings in a Unity Localization table by key, with GetString falling back to a given
 * text when the table is null, has an empty reference or yields no value.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public static class LocalizedStringTableExtension
{
		public static bool HasKey(this LocalizedStringTable localizedStringTable, string key, out string stringValue)
		{
				stringValue = "";
				LocalizedString localizedString = new(localizedStringTable.TableReference, key);
				// Fetches the entry synchronously through a LocalizedString built on the table's
				// reference; only a null result counts as a missing key.
				stringValue = localizedString.GetLocalizedString();
				if (stringValue == null) return false;

				return true;

		}
		public static string GetString(this LocalizedStringTable localizedStringTable, string key, string fallback)
		{
				if (localizedStringTable != null && localizedStringTable.TableReference.ReferenceType != TableReference.Type.Empty)
				{
						if (localizedStringTable.HasKey(key, out string value))
						{
								return value;
						}
				}
				return fallback;

		}
}
