// Stand-in for UnityEngine.UI Selectable's Animator side (headless; not Unity's code).
namespace UnityEngine.UI
{
    public partial class Selectable
    {
        public Animator animator => GetComponent<Animator>();
        partial void Animate(SelectionState state) { var a = animator; if (a != null && a.isActiveAndEnabled) a.SetTrigger(state.ToString()); }
    }
}
