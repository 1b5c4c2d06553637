using System;
using UnityEngine;

/// <summary>
/// The colours a dialogue box takes while a character speaks.
/// </summary>
[Serializable]
public class CharacterColors
{
    public Color mainColor = Color.white;
    public Color secondaryColor = Color.black;

    public static CharacterColors DefaultCharacterColors() => new CharacterColors();
}

/// <summary>
/// Colours taken from a Character asset, or given here.
/// </summary>
[Serializable]
public class CharacterColorsReference
{
    [BooleanSwitch("Colors", "Character")] public bool useCharacter;
    public Character character;
    public CharacterColors colors;

    /// <summary>
    /// The character's colours when it is used and set, else the given ones, else the defaults.
    /// </summary>
    public CharacterColors GetColors()
    {
        if (useCharacter && character != null && character.colors != null)
            return character.colors;
        return colors ?? CharacterColors.DefaultCharacterColors();
    }
}
