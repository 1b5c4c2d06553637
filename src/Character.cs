using System;
using UnityEngine;

/// <summary>
/// A character: its portraits, dialogue visual and colours, the three tastes the player must guess
/// in the cards app and the three dialogue preferences shown as tarot cards. Met characters also
/// appear as pictures that open dialogueTree at startNode.
/// </summary>
[CreateAssetMenu(fileName = "NewCharacter", menuName = "Characters/Character")]
public class Character : BasePicture
{
    public enum Taste { music, food, nature, books, sport, art, fashion, games, animals, technology, travel, cinema }

    /// <summary>
    /// How the character takes one way of being talked to: reaction true is a good one (upright
    /// card), false a bad one (reversed card).
    /// </summary>
    [Serializable]
    public struct DialoguePreference
    {
        public enum Type { humour, flattery, honesty, empathy, logic, provocation, mystery, authority }

        public Type type;
        public bool reaction;
    }

    [Space(10)]
    public Sprite icon;
    public Sprite picture;
    public GameObject visual;
    public CharacterColors colors = new CharacterColors();
    public string folderKey = "Characters";
    public DialogueTree dialogueTree;
    public string startNode = "Start";

    [Header("Cards")]
    [BooleanSwitch] public bool hasTastesAndPreferences = true;
    public Taste tasteA, tasteB, tasteC;
    public DialoguePreference dialoguePrefrenceA, dialoguePrefrenceB, dialoguePrefrenceC;

    public override string FolderKey => folderKey;
    public override Sprite GetSprite => picture;
    public override PictureType GetPictureType => PictureType.normal;
    public override DialogueTree GetDialogueTree => dialogueTree;
    public override string StartNode => startNode;
}
