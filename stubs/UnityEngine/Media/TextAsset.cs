// Stand-in for UnityEngine.TextAsset (headless; not Unity's code).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] string m_Text = "";

        public string text => m_Text;
    }
}
