/*
 * Shows one character's portrait inside an animated container. ChangeCharacter replaces the
 * instantiated portrait and plays the appear trigger, while a line by the same character only
 * plays the switch trigger. The requested animation waits in preparedAnimation until
 * ApplySwitchPortrait passes it to the portrait's Animator, so that call must follow
 * StartSwitchPortrait.
 */
using UnityEngine;

public class DialoguePortrait : MonoBehaviour
{
    public string appearAnimationTrigger="Appear"; //animation trigger to make the portrait appear
    public string switchAnimationTrigger="Switch"; //animation trigger to make the portrait switch

    public GameObject container;
    public Animator containerAnimator;


    public GameObject portrait;
    public Animator portraitAnimator;
    public string characterName;
    private string preparedAnimation;

    public void ClearPortrait()
    {
        if (portrait)
            Destroy(portrait);
        // Clearing the name makes the next SetPortrait rebuild the portrait, even for the speaker
        // who was just shown.
        characterName="";
    }

    public void ChangeCharacter(string characterName, GameObject characterObject, string animation)
    {
        ClearPortrait();
        this.characterName=characterName;
        containerAnimator.SetTrigger(appearAnimationTrigger);
        portrait = Instantiate(characterObject, container.transform);
        portraitAnimator=portrait.GetComponent<Animator>();
        StartSwitchPortrait(animation);

    }


    public void StartSwitchPortrait(string animation)
    {
        // A null or empty name, or the literal "Null", keeps the current animation and skips the
        // switch trigger.
        if(!string.IsNullOrEmpty(animation)&& animation!="Null")
        {
            preparedAnimation=animation;
            containerAnimator.SetTrigger(switchAnimationTrigger);
        }
    }

    public void ApplySwitchPortrait()
    {
        portraitAnimator.SetTrigger(preparedAnimation);
    }

    public void SetPortrait(DefineSpeaker defineSpeaker)
    {
        // Only the name is compared: a match switches the animation, and otherwise the speaker's
        // visual prefab is instantiated.
        if(defineSpeaker.GetName() == characterName)
        {
            StartSwitchPortrait(defineSpeaker.animation);
        }
        else
        {
            ChangeCharacter(defineSpeaker.GetName(),defineSpeaker.speaker.visual,defineSpeaker.animation);
        }
    }
}
