/*
 * Selects a Selectable as soon as it is active and enabled, checking once per frame after late
 * update and giving up after maxDelay seconds of scaled time.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public static class SelectableUtility
{
    public async static void SelectWhenActive(this Selectable selectable, float maxDelay = 1)
    {
        float time = 0;
        while(time < maxDelay)
        {
            if(selectable.isActiveAndEnabled)
            {
                selectable.Select();
                break;
            }
            else
            {
                await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
               
                time += Time.deltaTime;
            }
        }
    }
}
