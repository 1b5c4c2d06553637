// Stand-in for UnityEngine.RectTransform (headless; not Unity's code).
namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
    }
}
