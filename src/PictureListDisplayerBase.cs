/*
 * Shows pictures in a fixed pool of button slots filled from the front. size counts the filled
 * slots, from 0 up to pictureContainers.Length, and pictures beyond the pool are dropped without
 * notice. DeletePicture shifts later slots left so filled slots stay contiguous. ClearPictures
 * resets all slots. ContainerHasName searches the filled slots without regard to case, and
 * PicturesInfo rebuilds the data from the slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PictureListDisplayerBase<ButtonType, DisplayInfo> : MonoBehaviour
    where ButtonType : ButtonPlus
    where DisplayInfo : PictureDisplayInfo, new()
{
    [System.Serializable]
    public struct PictureContainer : INamed
    {
        private string name;
        public ButtonType container;
        public string Name { get => name; set => name = value; }
    }

    /// <summary>
    /// Index of the next free slot; slots at and beyond it are hidden and hold empty names.
    /// </summary>
    private int size;
    public PictureContainer[] pictureContainers;

    public void CreateList(IEnumerable<DisplayInfo> displayInfos)
    {
        ClearPictures();
        AddPictures(displayInfos);
    }

    public void AddPictures(IEnumerable<DisplayInfo> displayInfos)
    {
        foreach (var info in displayInfos)
        {
            // Stops at capacity; with 5 slots and 8 infos, the last 3 are discarded.
            if (size >= pictureContainers.Length)
            {
                return;
            }
            AddPicture(info);
        }
    }

    public void AddPicture(DisplayInfo displayInfo)
    {
        if (size < pictureContainers.Length)
        {
            SetPicture(size, displayInfo);
            size++;
        }
    }

    /// <summary>
    /// Overwrites whatever slot index holds; AddPicture passes size, so slots fill in order.
    /// Virtual so subclasses can set more per slot.
    /// </summary>
    public virtual void SetPicture(int index, DisplayInfo displayInfo)
    {
        pictureContainers[index].container.targetImage.sprite = displayInfo.sprite;
        pictureContainers[index].container.targetImage.GetComponentInChildren<AspectRatioFitter>(true).SetRatio(displayInfo.sprite);
        pictureContainers[index].Name = displayInfo.name;
        // Assigns the same event objects, so the info and the button share them rather than
        // copies.
        pictureContainers[index].container.onClick = displayInfo.selectEvent;
        pictureContainers[index].container.onHighlight = displayInfo.highlightEvent;
        pictureContainers[index].container.gameObject.SetActive(true);
    }

    public void DeletePicture(string name)
    {
        if (ContainerHasName(name, out int index))
        {
            // Shifts later entries left to close the gap: name, sprite and its aspect ratio,
            // onClick and onHighlight move.
            for (int i = index; i < size - 1; i++)
            {
                pictureContainers[i].Name = pictureContainers[i + 1].Name;
                pictureContainers[i].container.targetImage.sprite = pictureContainers[i + 1].container.targetImage.sprite;
                pictureContainers[i].container.targetImage.GetComponentInChildren<AspectRatioFitter>(true).SetRatio(pictureContainers[i].container.targetImage.sprite);
                pictureContainers[i].container.onClick = pictureContainers[i + 1].container.onClick;
                pictureContainers[i].container.onHighlight = pictureContainers[i + 1].container.onHighlight;
            }
            // After the shift the last filled slot holds a duplicate, so it is hidden and cleared.
            pictureContainers[size - 1].container.gameObject.SetActive(false);
            pictureContainers[size - 1].Name = string.Empty;
            pictureContainers[size - 1].container.targetImage.sprite = null;
            pictureContainers[size - 1].container.onClick = null;
            size--;
        }
    }

    public void ClearPictures()
    {
        size = 0;
        for (int i = 0; i < pictureContainers.Length; i++)
        {
            pictureContainers[i].Name = string.Empty;
            pictureContainers[i].container.targetImage.sprite = null;
            pictureContainers[i].container.onClick = null;
            pictureContainers[i].container.gameObject.SetActive(false);
        }
    }

    public bool ContainerHasName(string name, out int index)
    {
        index = -1;
        for (int i = 0; i < size; i++)
        {
            // Case-insensitive: "Photo" matches a stored "photo". Only slots below size are
            // searched.
            if(pictureContainers[i].Name.ToLower() == name.ToLower())
            {
                index = i;
                return true;
            }
        }
        return false;
    }

    public bool ContainerHasName(string name)
    {
        return ContainerHasName(name, out _);
    }

    /// <summary>
    /// The pictures the containers hold, in order.
    /// </summary>
    public List<DisplayInfo> PicturesInfo()
    {
        var result = new List<DisplayInfo>();
        foreach (var container in pictureContainers)
        {
            // Stops at the first empty name, relying on filled slots being contiguous from the
            // start.
            if(container.Name == string.Empty)
            {
                break;
            }
            result.Add(new DisplayInfo { name = container.Name, sprite = container.container.targetImage.sprite, selectEvent = container.container.onClick, highlightEvent = container.container.onHighlight });
        }
        return result;
    }
}
