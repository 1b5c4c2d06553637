/*
 * Closes the generic displayer over ButtonPlus slots and PictureDisplayInfo data.
 */
using UnityEngine;
using UnityEngine.UI;

public class PictureListDisplayer : PictureListDisplayerBase<ButtonPlus, PictureDisplayInfo>
{
}
