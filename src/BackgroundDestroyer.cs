/*
 * Starts a destroy animation through an animator trigger; DestroyBackground later removes this
 * whole GameObject.
 */
using UnityEngine;

public class BackgroundDestroyer : MonoBehaviour
{
    public string destroyTrigger = "Destroy";
    public Animator animator;
    public void IntitateDestroyBackground()
    {
        animator.SetTrigger(destroyTrigger);
    }

    public void DestroyBackground()
    {
        Destroy(gameObject);
    }
}
