using System.Collections.Generic;

/// <summary>
/// Which characters of characterList the player has met, kept in the save under
/// charactersMetAndCardDrawn: a character is met once its name is a key there ("Characters.Name"),
/// and its cards are drawn once that key is true.
/// </summary>
public class CharactersManager : SaveSystem.SavableMonobehaviour
{
    public CharacterList characterList;
    public SaveSystem.SavableDictionnaryStringBool charactersMetAndCardDrawn = new SaveSystem.SavableDictionnaryStringBool
        { domain = "Characters", initialValues = new SerializedDictionary<string, bool>() };

    public bool CharacterMet(string name) => charactersMetAndCardDrawn.HasKey(name);

    public bool CharacterCardsKnown(string name) => charactersMetAndCardDrawn.HasKey(name, out bool cardDrawn) && cardDrawn;

    /// <summary>
    /// The met characters, in list order.
    /// </summary>
    public List<Character> CharactersMet()
    {
        var met = charactersMetAndCardDrawn.Keys;
        return characterList.itemList.FindAll(c => c != null && met.Contains(c.name));
    }

    /// <summary>
    /// Met, and with tastes and preferences to guess in the cards app.
    /// </summary>
    public bool CharacterMetWithTastesAndPreferences(string name)
    {
        return characterList.hasItem(name, out Character character) && character.hasTastesAndPreferences && CharacterMet(character.name);
    }

    public List<string> CharactersMetWithTastesAndPreferencesNames()
    {
        return CharactersMet().FindAll(c => c.hasTastesAndPreferences).ConvertAll(c => c.name);
    }
}
