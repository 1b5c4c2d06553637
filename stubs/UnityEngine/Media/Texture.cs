// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture, Graphics and Sprite (headless; not Unity's code).
// A texture is a CPU pixel buffer, bottom row first; there is no GPU copy, so Apply has nothing to upload.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each texture as a Color32 array of width × height pixels, with row y starting at index
    /// y × width. Texture2D reads and writes that array directly, ReadPixels copies from
    /// RenderTexture.active's array, CopyTexture copies whole arrays between equal-sized textures,
    /// and Sprite only records its texture and rectangle.
    /// </summary>
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        [SerializeField] int m_Width, m_Height;
        /// The pixels, row by row from the bottom; a camera stand-in renders into a RenderTexture's.
        internal Color32[] pixels = new Color32[0];

        public int width => m_Width;
        public int height => m_Height;
        public Vector2 texelSize => new Vector2(1f / m_Width, 1f / m_Height);

        internal void Allocate(int width, int height)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Failed to create texture because of invalid parameters (" + width + "x" + height + ").");
            m_Width = width;
            m_Height = height;
            pixels = new Color32[width * height];
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mip-chain arguments are ignored here, unlike Unity: every texture stores
        /// plain Color32 pixels with no mip levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Allocate(width, height); }

        public Color[] GetPixels() => GetPixels(0, 0, width, height);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + width + " or " + y + " + " + blockHeight + " > " + height + ")");
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length)
                throw new ArgumentException("SetPixels: the array holds " + (colors?.Length ?? 0) + " colors, the texture " + pixels.Length + " pixels");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// Copies the source rectangle of RenderTexture.active (or of the screen, black here, when none is active) to
        /// (destX, destY) of this texture; what falls outside the source is left unchanged.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var from = RenderTexture.active;
            int sw = from != null ? from.width : Screen.width, sh = from != null ? from.height : Screen.height;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            if (sx < 0 || sy < 0 || sx + w > sw || sy + h > sh) Debug.LogError("Trying to read pixel out of bounds");
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int x = sx + i, y = sy + j, dx = destX + i, dy = destY + j;
                    if (x < 0 || y < 0 || x >= sw || y >= sh || dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    pixels[dy * width + dx] = from != null ? from.pixels[y * sw + x] : new Color32(0, 0, 0, 255);
                }
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture() { EngineHost.OnReset += () => active = null; }
        /// <summary>
        /// The depth argument is ignored; no depth buffer is kept.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { Allocate(width, height); }
        /// The render target ReadPixels reads from; null means the screen.
        public static RenderTexture active { get; set; }
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
            if (src.width != dst.width || src.height != dst.height)
            {
                Debug.LogError("Graphics.CopyTexture called with mismatching texture sizes (src " + src.width + "x" + src.height + " dst " + dst.width + "x" + dst.height + ")");
                return;
            }
            Array.Copy(src.pixels, dst.pixels, src.pixels.Length);
        }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;

        Sprite() { }

        public Texture2D texture => m_Texture;
        /// The sprite's rectangle on its texture, in pixels.
        public Rect rect => m_Rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height || rect.width <= 0 || rect.height <= 0)
            {
                Debug.LogError("Could not create sprite " + rect + " from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            return new Sprite { m_Texture = texture, m_Rect = rect };
        }
    }
}
