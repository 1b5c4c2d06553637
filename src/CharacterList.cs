using UnityEngine;

/// <summary>
/// Asset holding every Character of the game.
/// </summary>
[CreateAssetMenu(fileName = "NewCharacterList", menuName = "Characters/Character List")]
public class CharacterList : ScriptableObjectList<Character>
{
}
