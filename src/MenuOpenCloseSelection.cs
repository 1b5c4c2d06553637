/*
 * When enabled or disabled, waits until the end of the frame and then selects the first active
 * entry from the matching list through SelectableExtensions.SelectFirstActive. This way the
 * selection is made after the rest of that frame's updates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

public class MenuOpenCloseSelection : MonoBehaviour
{
    public List<Selectable> selectOnEnable;
    public List<Selectable> selectOnDisable;

    async void OnEnable()
    {
        await UniTask.WaitForEndOfFrame();

        SelectableExtensions.SelectFirstActive<Selectable>(selectOnEnable);

    }

    async void OnDisable()
    {
        await UniTask.WaitForEndOfFrame();

        SelectableExtensions.SelectFirstActive<Selectable>(selectOnDisable);

    }
}
