/*
 * A picture list displayer for one folder, adding a header toggle and a label whose text is drawn
 * from a localized string table by key.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Tables;


public class PictureFolderManager : PictureListDisplayer
{
    public LocalizedStringTable stringTable;
    public LocalizeStringEvent localizeStringEvent;

    public TogglePlus HeaderToggle;

    public string LocalizedLabelKey
    {
        get { return localizeStringEvent.StringReference.TableEntryReference.Key; }
        set
        {
            // A blank or whitespace key falls back to the entry "default" in the same table.
            if (string.IsNullOrWhiteSpace(value))
            {
                value = "default";
            }

            localizeStringEvent.StringReference = new LocalizedString(stringTable.TableReference, value);
        }
    }
}
