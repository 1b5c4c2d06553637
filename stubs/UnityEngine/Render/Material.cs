// Stand-in for UnityEngine's Material and Shader (headless; not Unity's code).
namespace UnityEngine
{
    public class Material : Object { }
    public class Shader : Object { }
}
