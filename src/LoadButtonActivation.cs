/*
 * Keeps each enabled load button interactable only while the save menu reports that save files
 * exist. A button is refreshed when it is enabled, and every registered button is refreshed when
 * that flag changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadButtonActivation : MonoBehaviour
{
    public Button button;

    public static List<LoadButtonActivation> Instances { get; private set; } = new List<LoadButtonActivation>();

    private void OnEnable()
    {
        Instances.Add(this);
        SetButtonActivation();
    }

    private void OnDisable()
    {
        Instances.Remove(this);
    }

    void SetButtonActivation()
    {
        button.interactable = SaveLoadMenu.Instance.SaveFilesExist;
    }

    public static void SetAllButtonActivation()
    {
        foreach (var instance in Instances)
        {
            instance.SetButtonActivation();
        }
    }
}
