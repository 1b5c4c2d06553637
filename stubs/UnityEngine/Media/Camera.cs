// Stand-in for UnityEngine.Camera (headless; not Unity's code).
namespace UnityEngine
{
    public class Camera : Behaviour { }
}
