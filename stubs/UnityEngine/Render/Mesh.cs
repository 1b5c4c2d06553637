// Stand-in for UnityEngine.Mesh (headless; not Unity's code): vertex data and submesh triangle lists, handed out as
// copies like Unity's; per-vertex channels must match the vertex count, triangle indices must be in range.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Color[] m_Colors = new Color[0];
        Vector2[][] m_Uvs = Enumerable.Range(0, 8).Select(_ => new Vector2[0]).ToArray();
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        Bounds m_Bounds;

        public int vertexCount => m_Vertices.Length;
        /// The raw vertex array (no copy), for the stand-in's own readers.
        internal Vector3[] VerticesNoCopy => m_Vertices;

        /// <summary>
        /// There is no cap on the vertex count here. Unity, with its default 16-bit index format,
        /// refuses a mesh of more than 65535 vertices.
        /// </summary>
        public Vector3[] vertices { get => Copy(m_Vertices); set => m_Vertices = Copy(value); }
        public Vector3[] normals { get => Copy(m_Normals); set => SetChannel(ref m_Normals, value, "normals"); }
        public Vector4[] tangents { get => Copy(m_Tangents); set => SetChannel(ref m_Tangents, value, "tangents"); }
        public Color[] colors { get => Copy(m_Colors); set => SetChannel(ref m_Colors, value, "colors"); }
        public Vector2[] uv { get => GetUv(0); set => SetUv(0, value); }
        public Vector2[] uv2 { get => GetUv(1); set => SetUv(1, value); }
        public Vector2[] uv3 { get => GetUv(2); set => SetUv(2, value); }
        public Vector2[] uv4 { get => GetUv(3); set => SetUv(3, value); }
        public Vector2[] uv5 { get => GetUv(4); set => SetUv(4, value); }
        public Vector2[] uv6 { get => GetUv(5); set => SetUv(5, value); }
        public Vector2[] uv7 { get => GetUv(6); set => SetUv(6, value); }
        public Vector2[] uv8 { get => GetUv(7); set => SetUv(7, value); }
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        /// Every submesh's triangles joined; setting leaves a single submesh.
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(t => t).ToArray();
            set
            {
                if (!Valid(value)) return;
                m_SubMeshes = new List<int[]> { Copy(value) };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                while (m_SubMeshes.Count > Math.Max(value, 0)) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) { Debug.LogError("Failed getting triangles. Submesh index is out of bounds."); return new int[0]; }
            return Copy(m_SubMeshes[submesh]);
        }
        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles.ToArray(), submesh);
        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            if (!Valid(triangles)) return;
            m_SubMeshes[submesh] = Copy(triangles);
            RecalculateBounds();
        }
        public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        /// Each vertex gets the normalised sum of the (area-weighted) normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var tris in m_SubMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    var face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                    n[a] += face; n[b] += face; n[c] += face;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        Vector2[] GetUv(int channel) => Copy(m_Uvs[channel]);
        void SetUv(int channel, Vector2[] value) => SetChannel(ref m_Uvs[channel], value, channel == 0 ? "uv" : "uv" + (channel + 1));

        /// A per-vertex channel takes an empty array or one value per vertex; anything else is refused like Unity does.
        void SetChannel<T>(ref T[] field, T[] value, string channelName)
        {
            if (value == null || value.Length == 0) field = new T[0];
            else if (value.Length == m_Vertices.Length) field = Copy(value);
            else Debug.LogError("Mesh." + channelName + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
        }

        bool Valid(int[] tris)
        {
            if (tris.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return false; }
            if (tris.Any(i => i < 0 || i >= m_Vertices.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return false; }
            return true;
        }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
    }
}
