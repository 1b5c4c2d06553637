/*
 * Clears PictureIsBeingAdded, which releases FilterEvent.OnClick's wait after a picture was added.
 */
using UnityEngine;

public class PictureObtentionAnimationEvent : MonoBehaviour
{
    public void OnDoneAddingPicture()
    {
        GameManager.Instance.picturesManager.PictureIsBeingAdded = false;
    }
}
