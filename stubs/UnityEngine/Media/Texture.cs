// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture and Sprite (headless; not Unity's code).
namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public class Sprite : Object { }
}
