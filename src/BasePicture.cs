/*
 * Abstract asset base for a picture: the display name is read from a localized string, while the
 * folder key, sprite, type, dialogue tree and start node are left to subclasses such as Picture.
 */
using UnityEngine;
using UnityEngine.Localization;

public abstract class BasePicture : ScriptableObject, INamed
{
    [LocaleTab] public LocalizedString localizedDisplayName;

    public virtual string Name { get { return localizedDisplayName.GetLocalizedString(); } }
    public virtual string NameKey { get { return localizedDisplayName.TableEntryReference.Key; } }
    public abstract string FolderKey { get; }
    public abstract Sprite GetSprite { get; }
    public abstract PictureType GetPictureType { get; }
    public abstract DialogueTree GetDialogueTree { get; }
    public abstract string StartNode { get; }

    public enum PictureType { normal, supernatural, past, lie }
}
