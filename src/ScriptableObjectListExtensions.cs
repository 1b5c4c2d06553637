using System.Linq;
using System.Collections.Generic;
using UnityEngine;
public static class ScriptableObjectListExtensions
{
    //used to clean the list before getting the missing items
    //this is necessary because ressource may change between two app run

    public static void GetMissingItemsFromRessource<T>(this List<T> list, string folderName) where T : ScriptableObject
    {
        list.CleanList();
        Debug.Log("Get Missing Articles");
        var allArticles = Resources.LoadAll<T>(folderName);
        foreach (var item in allArticles)
        {
            Debug.Log("picture found");

            if (!list.Contains(item)) list.Add(item);
        }
    }
    //sort a list of objects by their name
    public static List<T> Sorted<T>(this List<T> list) where T : UnityEngine.Object
    {
        return list.OrderBy(obj => obj.name).ToList();
    }
    public static T[] Sorted<T>(this T[] array) where T : UnityEngine.Object
    {
        return array.OrderBy(obj => obj.name).ToArray();
    }
}
