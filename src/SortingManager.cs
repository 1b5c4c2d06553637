/*
 * Sets the sortingOrder of every SpriteRenderer found in the scene at Awake, each Update and in
 * edit mode too. The mode gives all of them the same value, or add plus a position axis times
 * factor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingManager : MonoBehaviour
{
    public enum Mode { none, fixedValue, axis }
    public enum Axis { x, y, z }
    public Mode mode;
    public int value;
    public Axis axis = Axis.z;
    public int factor = -10;
    public int add;

    /// <summary>
    /// Collected once in Awake, so sprites created later are not sorted.
    /// </summary>
    SpriteRenderer[] renderers;

    void Awake()
    {
        GetRenderers();
    }
    void Update()
    {
        Sort();
    }
    void GetRenderers()
    {
        renderers = FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None);
    }
    void SortByValue()
    {
        foreach (var item in renderers)
        {
            item.sortingOrder = value;
        }
    }
    void SortByAxis()
    {
        switch (axis)
        {
            case Axis.x:
                foreach (var item in renderers)
                {
                    // Cast truncates toward zero: factor -10, add 0, x 1.25 gives -12.5, then -12.
                    item.sortingOrder = (int)(add + item.transform.position.x * factor);
                }
                break;
            case Axis.y:
                foreach (var item in renderers)
                {
                    item.sortingOrder = (int)(add + item.transform.position.y * factor);
                }
                break;
            case Axis.z:
                foreach (var item in renderers)
                {
                    item.sortingOrder = (int)(add + item.transform.position.z * factor);
                }
                break;
        }
    }
    void Sort()
    {
        // Renderers destroyed since Awake are dropped, so the others are still sorted.
        if (System.Array.Exists(renderers, item => item == null))
        {
            renderers = System.Array.FindAll(renderers, item => item != null);
        }
        switch (mode)
        {
            // none leaves every sortingOrder as it is.
            case Mode.none:
                break;
            case Mode.fixedValue:
                SortByValue();
                break;
            case Mode.axis:
                SortByAxis();
                break;
        }
    }
}
