// Stand-in for UnityEngine's Renderer, MeshRenderer, SpriteRenderer, LineRenderer and MeshFilter (headless; not Unity's
// code): they hold what they were given to draw; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool[] owned = new bool[0];

        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set => sharedMaterials = m_Materials.Length > 1 ? m_Materials.Skip(1).Prepend(value).ToArray() : new[] { value };
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set { m_Materials = (Material[])value.Clone(); owned = new bool[m_Materials.Length]; }
        }
        /// The renderer's own copy of its first material, made on first use like Unity's.
        public Material material
        {
            get => m_Materials.Length > 0 ? Own(0) : null;
            set => sharedMaterial = value;
        }
        /// Copies of all its materials owned by this renderer.
        public Material[] materials => Enumerable.Range(0, m_Materials.Length).Select(Own).ToArray();

        Material Own(int i)
        {
            if (owned.Length != m_Materials.Length) Array.Resize(ref owned, m_Materials.Length);
            if (!owned[i] && m_Materials[i] != null)
            {
                m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                owned[i] = true;
            }
            return m_Materials[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool loop { get; set; }
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(value, 0)); }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] bool owned;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; owned = false; } }
        /// The filter's own mesh: made empty when there is none, copied from a shared one on first use, like Unity's.
        public Mesh mesh
        {
            get
            {
                if (!m_Mesh) { m_Mesh = new Mesh(); owned = true; }
                else if (!owned) { m_Mesh = Instantiate(m_Mesh); m_Mesh.name = m_Mesh.name.Replace("(Clone)", " Instance"); owned = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; owned = true; }
        }
    }
}
