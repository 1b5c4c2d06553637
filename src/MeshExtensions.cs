/*
 * Duplicates a mesh and merges one mesh's geometry into another. Copy builds a new Mesh from the
 * source's arrays. Append keeps the base vertices first, adds the new ones after them, shifts the
 * new triangle indices by the old vertex count, and pads missing colors and UV channels so every
 * attribute array has one entry per vertex before it is written back.
 */
using System.Collections.Generic;
using UnityEngine;
public static class MeshExtensions
{
    public static Mesh Copy(this Mesh mesh)
    {
        // vertices come before triangles in this initializer, so the indices point at vertices
        // that already exist.
        return new Mesh()
        {
            vertices = mesh.vertices,
            normals = mesh.normals,
            bounds = mesh.bounds,
            colors = mesh.colors,
            tangents = mesh.tangents,
            triangles = mesh.triangles,
            uv = mesh.uv,
            uv2 = mesh.uv2,
            uv3 = mesh.uv3,
            uv4 = mesh.uv4,
            uv5 = mesh.uv5,
            uv6 = mesh.uv6,
            uv7 = mesh.uv7,
            uv8 = mesh.uv8,
        };
    }

    public static void Append(this Mesh baseMesh, Mesh newMesh, int subMeshIndex = 0)
    {
        // Read before vertices are replaced; it is the offset for every index taken from newMesh.
        int vertexOffset = baseMesh.vertexCount;

        List<Vector3> vertices = new List<Vector3>(baseMesh.vertices);
        // Only the chosen submesh of the base is kept in the index list, while all triangles of
        // newMesh go into that submesh.
        List<int> indexes = new List<int>(baseMesh.GetTriangles(subMeshIndex));

        Color[] colors = baseMesh.colors.Copy();
        // A mesh without colors gets default colors, one per base vertex, so the colors of newMesh
        // line up with their own vertices after joining.
        if (colors.Length == 0) colors = new Color[baseMesh.vertices.Length];

        // UVs are built before the vertex array is replaced, because AppendedUV sizes its padding
        // from the base vertex count.
        Vector2[] uv0 = AppendedUV(baseMesh, baseMesh.uv, newMesh, newMesh.uv);


        Vector2[] uv1 = AppendedUV(baseMesh, baseMesh.uv2, newMesh, newMesh.uv2);

        Vector2[] uv2 = AppendedUV(baseMesh, baseMesh.uv3, newMesh, newMesh.uv3);

        Vector2[] uv3 = AppendedUV(baseMesh, baseMesh.uv4, newMesh, newMesh.uv4);
        Vector2[] uv4 = AppendedUV(baseMesh, baseMesh.uv5, newMesh, newMesh.uv5);

        Vector2[] uv5 = AppendedUV(baseMesh, baseMesh.uv6, newMesh, newMesh.uv6);

        Vector2[] uv6 = AppendedUV(baseMesh, baseMesh.uv7, newMesh, newMesh.uv7);

        Vector2[] uv7 = AppendedUV(baseMesh, baseMesh.uv8, newMesh, newMesh.uv8);

        vertices.AddRange(newMesh.vertices);
        // Vertices are written before colors, UVs and triangles so the new attribute arrays and
        // indices fit the larger vertex count.
        baseMesh.vertices = vertices.ToArray();
        for (int i = 0; i < newMesh.triangles.Length; i++)
        {
            // Example: with 4 base vertices, a new triangle (0,1,2) becomes indices (4,5,6) in the
            // merged mesh.
            indexes.Add(vertexOffset + newMesh.triangles[i]);
        }

        Color[] newColors = newMesh.colors;
        if (newColors.Length == 0) newColors = new Color[newMesh.vertices.Length];

        baseMesh.colors = colors.UnionArray(newColors);

        baseMesh.uv = uv0;
        baseMesh.uv2 = uv1;
        baseMesh.uv3 = uv2;
        baseMesh.uv4 = uv3;
        baseMesh.uv5 = uv4;
        baseMesh.uv6 = uv5;
        baseMesh.uv7 = uv6;
        baseMesh.uv8 = uv7;



        baseMesh.SetTriangles(indexes, subMeshIndex);
    }

    /// <summary>
    /// An empty channel is padded with zero UVs for its mesh's vertices, so the joined array keeps
    /// one UV per vertex of both meshes.
    /// </summary>
    private static Vector2[] AppendedUV(Mesh basMesh, Vector2[] baseUv, Mesh newMesh, Vector2[] newUv)
    {
        if (baseUv.Length == 0) baseUv = new Vector2[basMesh.vertices.Length];
        if (newUv.Length == 0) newUv = new Vector2[newMesh.vertices.Length];
        return baseUv.UnionArray(newUv);
    }
}
