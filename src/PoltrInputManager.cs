/*
 * Routes named input actions to UnityEvents. While the game is in tutorial mode and an event asks
 * for it, tutorial-specific events are used instead. The current tutorial type can be set from an
 * enum value, an int or a name, and is turned into a flag to pick which tutorial events fire.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public class PoltrInputManager : MonoBehaviour
{
    /// <summary>
    /// Each value is a single bit equal to the same member of TutorialTypeFlags, so casting between
    /// the two keeps the meaning.
    /// </summary>
    public enum TutorialType
    {
        cards = 1 << 0,
        filters = 1 << 1,
        spookypedia = 1 << 2
    }

    public void SetTutorialType(TutorialType type)
    {
        tutorialType = type;
    }

    /// <summary>
    /// The int is cast without a check, so it must be 1, 2 or 4 to name one tutorial.
    /// </summary>
    public void SetTutorialType(int typeIndex)
    {
        tutorialType = (TutorialType)typeIndex;
    }

    /// <summary>
    /// A name that does not parse leaves the current type unchanged.
    /// </summary>
    public void SetTutorialType(string typeName)
    {
        TutorialType newTutorialType;
        if (Enum.TryParse(typeName, out newTutorialType))
        {
            tutorialType = newTutorialType;
        }
    }

    [FlagsAttribute]
    public enum TutorialTypeFlags
    {
        cards = 1 << 0,
        filters = 1 << 1,
        spookypedia = 1 << 2,
        everything = cards | filters | spookypedia,
    }

    [System.Serializable]
    public class TutorialEvent
    {
        public UnityEvent tutorialEvent;

        public void Invoke()
        {
            tutorialEvent.Invoke();
        }

        public TutorialTypeFlags tutorialType = TutorialTypeFlags.everything;
    }

    [System.Serializable]
    public class InputEvent: INamed
    {
        public string name = "name";
        public string Name { get => name;
            set
            {
                name = value;
            }
        }

        public UnityEvent baseEvent;
        public bool differentEventsInTutorials;
        public List<TutorialEvent> tutorialEvents;
        /// <summary>
        /// Tutorial events are used only in tutorial mode and only when differentEventsInTutorials
        /// is set; in that case the base event does not fire. Every tutorial event whose flags
        /// include the current type fires, which may be several or none. For example, with filters
        /// (2), an event tagged everything (7) fires and one tagged cards (1) does not.
        /// </summary>
        public void Invoke(TutorialType tutorialType)
        {
            TutorialTypeFlags tutorialTypeFlags = (TutorialTypeFlags)tutorialType;

            if (GameManager.Instance.Mode == GameManager.GameMode.tutorial && differentEventsInTutorials)
            {
                foreach (var tutorialEvent in tutorialEvents)
                {
                    if (tutorialEvent.tutorialType.HasFlag(tutorialTypeFlags))
                    {
                        tutorialEvent.Invoke();
                    }
                }
            }
            else
            {
                baseEvent.Invoke();
            }
        }
    }

    public TutorialType tutorialType = TutorialType.cards;
    public List<InputEvent> inputEvents;
    public void InvokeInputEvent(string name)
    {
        InputEvent inputEvent;

        // An unknown name only logs a warning.
        if (inputEvents.ContainsName(name, out inputEvent))
        {
            inputEvent.Invoke(tutorialType);
            return;
        }

        Debug.LogWarning("No input event named " + name + " was found");
    }
}
