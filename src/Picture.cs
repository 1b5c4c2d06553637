/*
 * Concrete picture asset created from the Pictures/Picture menu. It stores the type, localized
 * folder, sprite, dialogue tree and start node, and exposes them through BasePicture's abstract
 * members.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

[CreateAssetMenu(fileName = "NewPicture", menuName = "Pictures/Picture")]
public class Picture : BasePicture
{
    [Space(10)] public PictureType pictureType;
    [LocaleTab] public LocalizedString localizedFolder;
    [Space(25)]
    public Sprite sprite;
    public DialogueTree dialogueTree;
    public string startNode;

    /// <summary>
    /// Looks up the entry in the localization string database and returns the key shared across
    /// locales, not the translated folder text.
    /// </summary>
    public override string FolderKey { get { return LocalizationSettings.StringDatabase.GetTableEntry(localizedFolder.TableReference, localizedFolder.TableEntryReference).Entry.SharedEntry.Key; } }
    public override Sprite GetSprite { get { return sprite; } }
    public override PictureType GetPictureType { get { return pictureType; } }
    public override DialogueTree GetDialogueTree { get { return dialogueTree; } }
    public override string StartNode { get { return startNode; } }
}
