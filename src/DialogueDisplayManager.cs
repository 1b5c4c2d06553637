using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;


public class DialogueDisplayManager : MonoBehaviour
{
    [Header("Images")]
    public Transform backgroundContainer;
    public GameObject backgroundObject;

    [Header("Images")]
    public GameObject imageContainer;
    public string closeImageTrigger = "Close";
    public Animator imageAnimator; // Reference to the animator component responsible for controlling the appearance and disappearance of the image
    public Image image; // Reference to the displayed image
    public AspectRatioFitter aspectRatioFitter;
    private bool imageDisplaying = false; // Flag to track if an image is currently being displayed


    

    public async void SetBackground(GameObject backgroundObject)
    {
        if (this.backgroundObject)
        {
            BackgroundDestroyer bd = this.backgroundObject.GetComponent<BackgroundDestroyer>();
            if (bd && bd.animator)
            {
                GameObject oldBackground = this.backgroundObject;
                bd.IntitateDestroyBackground();
                // Waits until the old background's own exit animation destroys it, then creates
                // the new one.
                while(oldBackground)
                {
                    await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
                }
                // A call made during the wait may have put its own background in; this one
                // replaces it in turn.
                if (this.backgroundObject)
                {
                    SetBackground(backgroundObject);
                    return;
                }
            }
            else
                Destroy(this.backgroundObject);
        }
        // A null prefab just removes the current background.
        if (backgroundObject)
        {
            this.backgroundObject = Instantiate(backgroundObject, backgroundContainer);
        }
    }

    public async void SetImage(Sprite sprite)
    {
        // Queues calls so only one image change runs at a time.
        while(imageDisplaying)
        {
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        }
        imageDisplaying = true; // Set imageDisplaying to true at the beginning of the function
        if (imageContainer.activeInHierarchy) // Check if an image is already being displayed
        {
            // The close animation is expected to deactivate the container, which ends the wait
            // below.
            imageAnimator.SetTrigger(closeImageTrigger); // Triggers the delete animation
            while(imageContainer.activeInHierarchy)//wait for image to close
            {
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            }
        }
        image.sprite = sprite; // Définition de l'image dans .sprite
        // A null sprite leaves the container closed.
        if (sprite != null)
        {
            imageContainer.SetActive(true);
            aspectRatioFitter.SetRatio(sprite);
        }
        imageDisplaying = false;
    }




    public void DisplayVisual(DialogueDisplay dialogueDisplay)
    {
        switch(dialogueDisplay.displayType)
        {
            case DialogueDisplay.DisplayType.image:
                SetImage(dialogueDisplay.sprite);
                break;
            case DialogueDisplay.DisplayType.background:
                SetBackground(dialogueDisplay.prefab);
                break;
            default:
                break;
        }
    }

    public void Clear()
    {
        // Background removal continues asynchronously, while the image is hidden immediately.
        SetBackground(null);
        image.sprite = null;
        imageContainer.SetActive(false);
    }
}
