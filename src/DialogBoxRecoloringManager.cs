/*
 * Paints two lists of UI images with the main and secondary colours of a CharacterColors set. The
 * overloads reduce a character, a speaker definition or the inspector's characterColors to one
 * colour set, and RecolorList applies it. Whenever no set is found, the defaults from
 * CharacterColors.DefaultCharacterColors are used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DialogBoxRecoloringManager : MonoBehaviour
{
    public List<Image> mainColorObjects, secondaryColorObjects;

    public CharacterColors characterColors;


    public void Recolor(CharacterColors colors)
    {
        if (colors == null)
            colors = CharacterColors.DefaultCharacterColors();
        RecolorList(mainColorObjects, colors.mainColor);
        RecolorList(secondaryColorObjects, colors.secondaryColor);
    }

    public void Recolor(Character character)
    {
        if (character != null)
            Recolor(character.colors);
        else
            Recolor(CharacterColors.DefaultCharacterColors());
    }

    public void Recolor(DefineSpeaker defineSpeaker)
    {
        // An assigned speaker comes first. If there is none, an IPointerTarget instance that
        // matches speakerName is used. If neither exists, the default colours are applied.
        if (defineSpeaker.speaker!=null) {
            Recolor(defineSpeaker.speaker);
            return;
        }
        if (IPointerTarget.InstancesContainsName(defineSpeaker.speakerName, out IPointerTarget ipt))
        {
            Recolor(ipt.GetColors());
            return;
        }
        ResetColors();
    }

    private void RecolorList(List<Image> images, Color color)
    {
        for (int i=0; i<images.Count;i++)
        {
            Image img = images[i];
            // Null entries are skipped, so an unassigned or destroyed image does not stop the rest
            // of the list being coloured.
            if (img != null)
                img.color=color;
        }
    }

    public void ResetColors()
    {
        CharacterColors _default = CharacterColors.DefaultCharacterColors();
        RecolorList(mainColorObjects, _default.mainColor);
        RecolorList(secondaryColorObjects, _default.secondaryColor);
    }

    public void Recolor()
    {
        Recolor(characterColors);
    }
}
