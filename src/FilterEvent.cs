/*
 * A scene object that reacts to the filter lens. A click in filter mode with this object's filter
 * type comes from OnMouseUp or from FilterPosition.FilterEventCast. OnClick then leaves filter
 * mode, fires clickEvent and may add a picture, waiting until PictureIsBeingAdded is cleared by
 * the obtention animation. It then may start one of two conditional dialogues and wait for it to
 * end. The colliders stay enabled only while FilterManager's current filter matches, kept in step
 * through OnFilterChange.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Cysharp.Threading.Tasks;

[RequireComponent(typeof(Collider2D))]
public class FilterEvent : MonoBehaviour
{
    public FilterManager.FilterType filterType;

    public UnityEvent clickEvent;

    public bool addPicture = true;
    public string pictureName;

    public bool launchDialogue = true;

    public UnityEvent afterPictureEvent;

    /// <summary>
    /// Plays after a newly added picture, or when addPicture is off. When AddPicture returns false
    /// it also plays, unless differentDialogueWhenPictureAlreadyObtained is set.
    /// </summary>
    public ConditionnalDialogueStarter_Togglable dialogue = new ConditionnalDialogueStarter_Togglable(DialogueType.SimpleDialogue);

    /// <summary>
    /// Only consulted when AddPicture returns false; secondDialogue then replaces dialogue.
    /// </summary>
    public bool differentDialogueWhenPictureAlreadyObtained;
    public ConditionnalDialogueStarter_Togglable secondDialogue = new ConditionnalDialogueStarter_Togglable(DialogueType.SimpleDialogue);

    /// <summary>
    /// Includes child colliders and is filled once in Awake, so colliders added later are not
    /// toggled.
    /// </summary>
    private Collider2D[] colliders;

    public bool FilterTypeIsMatch
    {
        get { return GameManager.Instance.filterManager.Filter == filterType; }
    }

    private void OnMouseUp()
    {
        // The mode check is still needed because a disabled collider is the only other gate; a
        // matching filter can stay set after the mode leaves filter.
        if (GameManager.Instance.Mode == GameManager.GameMode.filter && FilterTypeIsMatch)
        {
            OnClick();
        }
    }

    public async void OnClick()
    {
        // Starts leaving filter mode: the camera and filter containers hide at once, while the
        // mode change is delayed by FilterManager.SetUseFilter.
        GameManager.Instance.filterManager.SetNone();

        // Execute event
        if (clickEvent.GetPersistentEventCount() > 0)
        {
            // clickEvent runs only when it has listeners set in the inspector, not runtime-only
            // ones. Setting UseFilter false again issues a newer request, which supersedes the one
            // from SetNone.
            GameManager.Instance.filterManager.UseFilter = false;
            clickEvent.Invoke();
        }

        // Add picture
        if (addPicture)
        {
            // Set before AddPicture so the wait loop below sees it.
            // PictureObtentionAnimationEvent.OnDoneAddingPicture clears it.
            GameManager.Instance.picturesManager.PictureIsBeingAdded = true;
            // The false branch below takes the case where no picture was added.
            if (GameManager.Instance.picturesManager.AddPicture(pictureName, true))
            {
                // Yields at least once before polling, then polls once per frame end. If nothing
                // clears the flag, OnClick never gets past this loop.
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
                while (GameManager.Instance.picturesManager.PictureIsBeingAdded)
                {
                    await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
                }
                // The animation gives back the mode of the click, filter, so it is left again.
                GameManager.Instance.filterManager.UseFilter = false;

                afterPictureEvent.Invoke();
                // Cleared again after afterPictureEvent, so handlers run while the flag is still
                // false from the animation.
                GameManager.Instance.picturesManager.PictureIsBeingAdded = false;

                if (launchDialogue)
                {
                    if (dialogue.MeetsCondtion)
                    {
                        dialogue.StartDialogue();

                        // Holds the async method until DialogueManager.InDialogue turns false.
                        // Callers do not await it, since OnClick is async void.
                        while (DialogueManager.InDialogue)
                        {
                            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
                        }
                    }
                }
            }
            else
            {
                // No animation plays in this branch, so the flag set above is cleared at once.
                GameManager.Instance.picturesManager.PictureIsBeingAdded = false;

                if (launchDialogue)
                {
                    if (differentDialogueWhenPictureAlreadyObtained)
                    {
                        if (secondDialogue.MeetsCondtion)
                        {
                            secondDialogue.StartDialogue();

                            while (DialogueManager.InDialogue)
                            {
                                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
                            }
                        }
                    }
                    else
                    {
                        if (dialogue.MeetsCondtion)
                        {
                            dialogue.StartDialogue();

                            while (DialogueManager.InDialogue)
                            {
                                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (launchDialogue)
            {
                if (dialogue.MeetsCondtion)
                {
                    dialogue.StartDialogue();

                    while (DialogueManager.InDialogue)
                    {
                        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
                    }
                }
            }
        }

        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
    }

    void Awake()
    {
        colliders = GetComponentsInChildren<Collider2D>();
        // Sets the starting collider state from the filter current at load.
        ManageCollider(GameManager.Instance.filterManager.Filter);
    }

    /// <summary>
    /// The listener is off while disabled, so the colliders catch up with the filter on enable.
    /// </summary>
    void OnEnable()
    {
        GameManager.Instance.filterManager.OnFilterChange.AddListener(ManageCollider);
        ManageCollider(GameManager.Instance.filterManager.Filter);
    }

    void OnDisable()
    {
        GameManager.Instance.filterManager.OnFilterChange.RemoveListener(ManageCollider);
    }

    void ManageCollider(FilterManager.FilterType filterType)
    {
        foreach (var collider in colliders)
        {
            // Compares only the filter type, not whether filter mode is on. With filterType past,
            // switching to lie disables every collider and switching back re-enables them.
            collider.enabled = filterType == this.filterType;
        }
    }
}
