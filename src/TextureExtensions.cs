/*
 * Turns a RenderTexture into a new RGBA32 Texture2D of the same size, either by a graphics-side
 * copy or by reading pixels back through the active render target.
 */
using UnityEngine;
using UnityEngine.Rendering;
public static class TextureExtensions
{
    public static Texture2D ToTexture2dGPU(this UnityEngine.RenderTexture renderTexture)
    {
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGBA32, false);
        texture.Apply(false);
        // Copies on the GPU, so size and format must be compatible with the source, and this step
        // does not fill the texture's CPU-side pixels.
        Graphics.CopyTexture(renderTexture, texture);
        return texture;
    }

    public static Texture2D ToTexture2dCPU(this UnityEngine.RenderTexture renderTexture)
    {
        // ReadPixels reads from the active render texture, which stays set to this one after
        // return.
        RenderTexture.active = renderTexture;

        var texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGBA32, false);
        texture.Apply(false);
        var readRect = new Rect(0, 0, renderTexture.width, renderTexture.height);
        // The read pixels reach the GPU copy of the texture only when a caller calls Apply.
        texture.ReadPixels(readRect, destX: 0, destY: 0);
        return texture;
    }
}
