/*
 * Drives a full-screen transition Animator. CloseScreen and OpenScreen set the transition style
 * and open flag, toggle the loading indicator, and return after a fixed 1.5 seconds. The Open
 * property follows OnOpen and OnClose, and OnOpen also notifies SceneSetter.
 */
using UnityEngine;
using CommandTerminal;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;

public class TransitionScreenManager : MonoBehaviour
{
    public Animator animator;
    public string openParameter = "Open";
    public string transitionTypeParameter = "TransitionType";
    public string LoadingParameter = "Loading";

    public static TransitionScreenManager Instance
    {
        get { return GameManager.Instance.transitionScreenManager; }
    }

    public enum TransitionType
    {
        Slide,Fade
    }
    public bool Open { get; internal set; }
    public async Task CloseScreen(TransitionType transitionType, bool loading = false)
    {
        // The enum is passed to the Animator as an int, with Slide as 0 and Fade as 1.
        animator.SetInteger(transitionTypeParameter, (int)transitionType);
        animator.SetBool(openParameter, false);
        ShowLoadingCircle(loading);
        // The wait is fixed and does not follow the animation's actual length.
        await UniTask.WaitForSeconds(1.5f);
    }
    public async Task OpenScreen(TransitionType transitionType)
    {
        animator.SetInteger(transitionTypeParameter, (int)transitionType);
        animator.SetBool(openParameter, true);
        ShowLoadingCircle(false);
        await UniTask.WaitForSeconds(1.5f);
    }
    //used on animation
    public async void StartOpenScreen(int transitionType)
    {
        // async void lets an int-only caller start the opening without awaiting it, and the int is
        // cast to TransitionType.
        await OpenScreen((TransitionType)transitionType);
    }
    public async Task OpenScreen(int transitionType)
    {
        Debug.Log("<color=cyan>check me</color>");
        await OpenScreen((TransitionType)transitionType);
    }
    public void OnOpen()
    {
        Open = true;
        SceneSetter.OnOpen();
    }
    public void OnClose()
    {
        Open = false;
    }
    public void ShowLoadingCircle(bool show = true)
    {
        animator.SetBool(LoadingParameter, show);
    }
    public void StartMusic()
    {
        // Music plays only when a SceneSetter instance exists and has a music profile.
        if (SceneSetter.Instance && SceneSetter.Instance.musicProfile)
        {
            GameManager.Instance.musicManager.Play(SceneSetter.Instance.musicProfile);
        }
    }
}
