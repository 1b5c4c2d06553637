/*
 * Asset type, from the Pictures/Picture List menu, holding a list of Picture assets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "NewPictureList", menuName = "Pictures/Picture List")]
public class PictureList : ScriptableObjectList<Picture>
{
}
