/*
 * MeshData is a serializable copy of a mesh's vertices, triangles, normals and first uv channel,
 * converted to and from Mesh; colors, other uv channels and submeshes are not carried. SubMeshData
 * holds a single triangle index list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class MeshData
{

    public List<Vector3> vertices = new List<Vector3>();
    public List<int> triangles = new List<int>();
    public List<Vector3> normals = new List<Vector3>();
    public List<Vector2> uv = new List<Vector2>();
    
    public Mesh ToMesh()
    {
        Mesh mesh = new Mesh();
        // Vertices go in before triangles because Unity checks triangle indices against the vertex
        // count.
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.normals = normals.ToArray();
        mesh.uv = uv.ToArray();

        return mesh;

    }

    public static MeshData fromMesh(Mesh mesh)
    {
        MeshData data = new MeshData();
        data.vertices = mesh.vertices.ToList();
        data.triangles = mesh.triangles.ToList();
        data.normals = mesh.normals.ToList();
        data.uv = mesh.uv.ToList();
        return data;
    }

}

public class SubMeshData
{
    public List<int> triangles = new List<int>();
}
