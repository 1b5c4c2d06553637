/*
 * A button that shows one Picture's sprite and stores its asset name, matching the image's aspect
 * ratio to the sprite's texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class PictureButton : CustomButton
{
    public Image display;
    public AspectRatioFitter aspectRatioFitter;
    public string pictureName;

    public void SetPicture(Picture picture)
    {
        if(display != null && aspectRatioFitter != null)
        {
            pictureName = picture.name;
            display.sprite = picture.sprite;
            // texelSize is (1/width, 1/height), so y over x is width over height: a 1920 by 1080
            // texture gives (1/1080)/(1/1920), about 1.78.
            aspectRatioFitter.aspectRatio = picture.sprite.texture.texelSize.y / picture.sprite.texture.texelSize.x;
        }
        else
        {
            Debug.LogError("All objects required for picture setting aren't set.");
        }
    }
}
