using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Events;

/// <summary>
/// Holds the screenshot routines and the buttons that switch between the filter overlays, each
/// filter pairing an overlay object with the layers its camera renders.
/// </summary>
public class ScreenShotManager : MonoBehaviour
{
    public Camera filterCamera;
    public GameObject filtersContainer;
    public GameObject paranormalFilter;
    public LayerMask paranormalLayer;
    public GameObject pastFilter;
    public LayerMask pastLayer;
    public GameObject lieFilter;
    public LayerMask lieLayer;

    #region Helper Methods

    // Start the co-routine.
    void StartAtEndOfFrame(UnityAction action)
    {
        StartCoroutine(EndOfFrameCoroutine(action));
    }

    // Wait until the frame has ended to screenshot.
    IEnumerator EndOfFrameCoroutine(UnityAction action)
    {
        // ReadPixels copies from the active render target, so the capture waits until rendering of
        // the frame is finished.
        yield return new WaitForEndOfFrame();
        action.Invoke();
    }

    #endregion

    #region Screenshot Methods

    Camera Cam => Camera.main;

    // Check if a path is valid and doesn't already exist.
    string ValidPath(string name, string extension)
    {
        // Files go under a Screenshots folder inside the data path; SaveTexture creates the folder
        // when it is absent.
        string path = Application.dataPath + "/Screenshots/" + name;

        if (!path.EndsWith("." + extension)) path += "." + extension;

        if (!File.Exists(path)) return path;
        
        int number = 1;
        // Index just before the dot of the extension, so the number is placed before it:
        // "Shot.png" becomes "Shot 1.png", then "Shot 2.png".
        int numberIndex = path.Length - (extension.Length + 1);

        // Ends at the first unused number.
        while (true)
        {
            string newPath = path.Insert(numberIndex, " " + number);
            if (!File.Exists(newPath))
                return newPath;
            number++;
        }
    }

    // Save the Texture2D as a .png to a path.
    void SaveTexture(Texture2D texture, string path)
    {
        var bytes = texture.EncodeToPNG();
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    // Take a screenshot.
    void TakeScreenshot(int width, int height, UnityAction<Texture2D> action = null)
    {
        // Texture2D rejects a zero size, so each side is raised to at least one pixel.
        height = Mathf.Max(height, 1);
        width = Mathf.Max(width, 1);

        Texture2D screenshotTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        Rect rect = new Rect(0, 0, width, height);
        // Reads from the bottom-left corner, so the requested size must fit the screen.
        screenshotTexture.ReadPixels(rect, 0, 0);
        screenshotTexture.Apply();

        if (action != null) action.Invoke(screenshotTexture);
    }

    // Take a screenshot of a specific rect.
    void TakeScreenshot(int width, int height, Rect rect, UnityAction<Texture2D> action = null)
    {
        height = Mathf.Max(height, 1);
        width = Mathf.Max(width, 1);

        int rectHeight = Mathf.Max((int)rect.height, 1);
        int rectWidth = Mathf.Max((int)rect.width, 1);

        Texture2D screenshotTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        // The whole rect is read to the texture origin, so the wanted pixels sit at the
        // bottom-left corner and the crop below reads from zero.
        screenshotTexture.ReadPixels(rect, 0, 0);
        screenshotTexture.Apply();



        Color[] pixelsToKeep = screenshotTexture.GetPixels(0, 0, rectWidth, rectHeight);
        // The cropped texture gets SetPixels but no Apply, which only matters for GPU use;
        // EncodeToPNG reads the CPU copy. The full read is destroyed as the crop replaces it.
        Destroy(screenshotTexture);
        screenshotTexture = new Texture2D(rectWidth, rectHeight, TextureFormat.ARGB32, false);
        screenshotTexture.SetPixels(pixelsToKeep);

        if (action != null) action.Invoke(screenshotTexture);
    }

    #endregion

    #region Save Methods

    // Save a screenshot.
    public void SaveScreenshot(string name = "Screenshot")
    {
        // The path is chosen only when the capture runs, so two saves in one frame each see the
        // files already written.
        UnityAction<Texture2D> textureAction = screenshotTexture => SaveTexture(screenshotTexture, ValidPath(name, "png"));
        UnityAction screenshotAction = () => TakeScreenshot(Screen.width, Screen.height, textureAction);
        StartAtEndOfFrame(screenshotAction);
    }

    // Save a custom-size screenshot.
    public void SaveScreenshot(Rect rect, string name = "Screenshot")
    {
        UnityAction<Texture2D> textureAction = screenshotTexture => SaveTexture(screenshotTexture, ValidPath(name, "png"));
        UnityAction screenshotAction = () => TakeScreenshot(Screen.width, Screen.height, rect, textureAction);
        StartAtEndOfFrame(screenshotAction);
    }

    // Save a screenshot with a size factor.
    public void SaveScreenshotSize(string name = "Screenshot", float sizeFactor = 2)
    {
        UnityAction<Texture2D> textureAction = screenshotTexture => SaveTexture(screenshotTexture, ValidPath(name, "png"));
        // A factor of 2 on a 1920x1080 screen gives a 3840x2160 texture. The screen is read at its
        // own size, and each pixel of the scaled texture takes the screen pixel it covers.
        UnityAction<Texture2D> scaleAction = screenTexture =>
        {
            int width = Mathf.Max((int)(Screen.width * sizeFactor), 1);
            int height = Mathf.Max((int)(Screen.height * sizeFactor), 1);
            Color[] screenPixels = screenTexture.GetPixels();
            Color[] scaledPixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    scaledPixels[y * width + x] = screenPixels[y * screenTexture.height / height * screenTexture.width + x * screenTexture.width / width];
            Destroy(screenTexture);
            var scaledTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
            scaledTexture.SetPixels(scaledPixels);
            textureAction(scaledTexture);
        };
        UnityAction screenshotAction = () => TakeScreenshot(Screen.width, Screen.height, scaleAction);
        StartAtEndOfFrame(screenshotAction);
    }

    #endregion

    #region Button Assignments

    public void SetFiltersNone()
    {
        // Turns off the filter manager's own filter so it does not show together with these
        // overlays.
        if (GameManager.Instance.filterManager.UseFilter)
            GameManager.Instance.filterManager.UseFilter = false;

        filtersContainer.SetActive(false);
        filterCamera.gameObject.SetActive(false);
    }

    public void SetParanormal()
    {
        if (GameManager.Instance.filterManager.UseFilter)
            GameManager.Instance.filterManager.UseFilter = false;

        filtersContainer.SetActive(true);
        filterCamera.gameObject.SetActive(true);
        paranormalFilter.SetActive(true);
        pastFilter.SetActive(false);
        lieFilter.SetActive(false);

        // The filter camera renders only the layers that belong to the chosen filter.
        filterCamera.cullingMask = paranormalLayer;
    }

    public void SetPast()
    {
        if (GameManager.Instance.filterManager.UseFilter)
            GameManager.Instance.filterManager.UseFilter = false;

        filtersContainer.SetActive(true);
        filterCamera.gameObject.SetActive(true);
        paranormalFilter.SetActive(false);
        pastFilter.SetActive(true);
        lieFilter.SetActive(false);

        filterCamera.cullingMask = pastLayer;
    }

    public void SetLie()
    {
        if (GameManager.Instance.filterManager.UseFilter)
            GameManager.Instance.filterManager.UseFilter = false;

        filtersContainer.SetActive(true);
        filterCamera.gameObject.SetActive(true);
        paranormalFilter.SetActive(false);
        pastFilter.SetActive(false);
        lieFilter.SetActive(true);

        filterCamera.cullingMask = lieLayer;
    }

    #endregion
}
