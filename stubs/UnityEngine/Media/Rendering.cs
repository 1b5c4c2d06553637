// Stand-in for the UnityEngine.Rendering, UnityEngine.Rendering.Universal and UnityEngine.Animations namespaces
// (headless; not Unity's code). The game only imports them; each holds one empty component so the namespace exists.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour { }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class UniversalAdditionalCameraData : MonoBehaviour { }
}

namespace UnityEngine.Animations
{
    public sealed class PositionConstraint : Behaviour { }
}
