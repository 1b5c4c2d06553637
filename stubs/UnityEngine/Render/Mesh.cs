// Stand-in for UnityEngine.Mesh (headless; not Unity's code).
namespace UnityEngine
{
    public sealed class Mesh : Object { }
}
