/*
 * Tracks who is speaking and on which side, and fires events when either changes. SetPortrait
 * records the new speaker and side from a DefineSpeaker and updates the matching portrait.
 * OnLineStart then compares them with the previous line and invokes the name event or a side event
 * only on a change. SetPortrait must run before OnLineStart for each line.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialoguePortraitManager : MonoBehaviour
{
    enum SpeakerSide { Null, Center, PlayerCharacter, Interlocutor };
    public DialoguePortrait playerCharacterPortrait;
    public DialoguePortrait interlocutorPortrait;
    private string previousSpeaker = "";
    private string newSpeaker = "";
    private SpeakerSide previousSpeakerSide = SpeakerSide.Null;
    private SpeakerSide newSpeakerSide = SpeakerSide.Center;

    public UnityEvent<string> newCharacterStartTalking;
    public UnityEvent onPlayerCharacterStartTalking;
    public UnityEvent onInterlocutorStartTalking;
    public UnityEvent onCenterStartTalking;


    public void SetPortrait(DefineSpeaker defineSpeaker)
    {
        newSpeaker=defineSpeaker.GetName();
        // A name-only speaker goes to Center and touches neither portrait. A name equal to the
        // player portrait's current character only switches that portrait's animation. Anyone else
        // goes to the interlocutor portrait, which builds or switches its portrait.
        if(defineSpeaker.speakerType == DefineSpeaker.SpeakerType.NameOnly)
        {
            newSpeakerSide=SpeakerSide.Center;
        }
        else if(defineSpeaker.GetName() == playerCharacterPortrait.characterName)
        {
            newSpeakerSide=SpeakerSide.PlayerCharacter;

            playerCharacterPortrait.StartSwitchPortrait(defineSpeaker.animation);
        }
        else
        {
            newSpeakerSide=SpeakerSide.Interlocutor;

            interlocutorPortrait.SetPortrait(defineSpeaker);
        }
    }



    public void OnLineStart()
    {
        if (previousSpeaker != newSpeaker)
        {
            previousSpeaker=newSpeaker;
            newCharacterStartTalking.Invoke(newSpeaker);
        }
        if(previousSpeakerSide!=newSpeakerSide)
        {
            previousSpeakerSide=newSpeakerSide;
            switch(newSpeakerSide)
            {
                case SpeakerSide.Center:
                    onCenterStartTalking.Invoke();
                    break;
                case SpeakerSide.PlayerCharacter:
                    onPlayerCharacterStartTalking.Invoke();
                    break;
                case SpeakerSide.Interlocutor:
                    onInterlocutorStartTalking.Invoke();
                    break;
            }
        }
    }


    public void ClearPreviousSpeakerInfo()
    {
        // SetPortrait never sets the side to Null, so the next OnLineStart always fires a side
        // event, and it fires the name event for any non-empty name.
        previousSpeaker="";
        previousSpeakerSide=SpeakerSide.Null;
    }
}
