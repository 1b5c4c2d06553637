/*
 * Specializes the generic picture list for characters. Each entry is a CharacterSelectorButton,
 * and on top of the base picture setup it fills three small card icons. It can also move UI focus
 * to a named character's button or to the first usable one, as CardsAppManager.OnOpenApp does when
 * the app opens.
 */
using UnityEngine;

public class CharacterListDisplayer : PictureListDisplayerBase<CharacterSelectorButton,CharacterDisplayInfo>
{

    /// <summary>
    /// base.SetPicture runs first; the small cards container stays hidden unless showPreferences is
    /// true.
    /// </summary>
    public override void SetPicture(int index , CharacterDisplayInfo displayInfo) {
        base.SetPicture(index , displayInfo);      
        pictureContainers[index].container.smallCard1.sprite = displayInfo.dialoguePreferenceA;
        pictureContainers[index].container.smallCard2.sprite = displayInfo.dialoguePreferenceB;
        pictureContainers[index].container.smallCard3.sprite = displayInfo.dialoguePreferenceC;
        pictureContainers[index].container.smallCardsContainer.SetActive(displayInfo.showPreferences);
    }
    /// <summary>
    /// Returns false and leaves focus unchanged when no container has that name.
    /// </summary>
    public bool SelectCharacterButton(string name) {
        if(pictureContainers.ContainsName(name,out var pictureContainer)) {
            pictureContainer.container.Select();
            return true;
        }
        Debug.Log("Character not found");
        return false;
    }
    public bool SelectCharacterButton(Character character) {
        if(character==null) {
            Debug.Log("Character is null");
            return false;
        }
        return SelectCharacterButton(character.name);
    }

    /// <summary>
    /// Focuses the first container, in list order, that is active, enabled and interactable; does
    /// nothing if none qualifies.
    /// </summary>
    public void SelectFirstActive() {
        Debug.Log("Select First Active");
        foreach(PictureContainer pictCont in pictureContainers) {
            if(pictCont.container.isActiveAndEnabled && pictCont.container.IsInteractable()) {
                Debug.Log("First active found");
                pictCont.container.Select();
                return;
            }
        }
        Debug.Log("First active not found");
    }

}
