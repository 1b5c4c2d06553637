/*
 * Sets the animator's boolean parameter, named by visibleAnimatorBooleanParameter, to true when
 * the player enters the trigger and to false when the player leaves it.
 */
using UnityEngine;

public class DirectionnalArrow : PlayerTrigger_3D
{
    public Animator animator;
    public string visibleAnimatorBooleanParameter = "Visible";
    public override void OnPlayerEnter()
    {
        animator.SetBool(visibleAnimatorBooleanParameter, true);
    }

    public override void OnPlayerExit()
    {
        animator.SetBool(visibleAnimatorBooleanParameter, false);
    }
}
