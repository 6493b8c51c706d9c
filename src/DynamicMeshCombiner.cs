/*
 * Merges many mesh objects into a few new children of a given parent, one combined mesh per
 * material and per chunk of under about 60000 vertices. combineObjects drops objects whose
 * renderer has several materials, groups the rest by shared material, cuts each group into
 * vertex-bounded chunks, and builds one child per chunk with CombineMeshes, optionally with a
 * combined MeshCollider, while destroying or deactivating the sources as asked.
 * combineObjectsComplex first turns each multi-material object into one object per submesh through
 * splitSubmeshes and extractMesh, then hands everything to combineObjects.
 * combineMeshCollidersComplex chunks MeshCollider meshes alone and builds collider-only children.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public sealed class DynamicMeshCombiner
{
    public static GameObject[] combineObjects(GameObject[] sourceObjects, GameObject parent, bool destroySource, bool deactivateSource, bool deactivateRenderer, bool deactivateCollider, bool addCollider)
    {

        // Runs backwards so that RemoveAt only shifts entries that were already checked.
        // Multi-material objects are dropped here and left untouched by every later step.
        for (int i = sourceObjects.Length - 1; i >= 0; i--)
        {
            if (sourceObjects[i].GetComponent<MeshRenderer>() != null && sourceObjects[i].GetComponent<MeshRenderer>().sharedMaterials.Length > 1)
            {
                List<GameObject> source = sourceObjects.ToList();
                source.RemoveAt(i);
                sourceObjects = source.ToArray();
            }
        }


        // Each distinct shared material is stored once, in the order first met, and its index
        // becomes the group index used below.
        List<Material> materials = new List<Material>();


        for (int i = 0; i < sourceObjects.Length; i++)
        {
            if (sourceObjects[i].GetComponent<MeshRenderer>() != null)
            {
                if (!materials.Contains(sourceObjects[i].GetComponent<MeshRenderer>().sharedMaterial))
                {
                    materials.Add(sourceObjects[i].GetComponent<MeshRenderer>().sharedMaterial);
                }
            }
        }


        // Entry a holds every object whose renderer uses materials[a]. Objects without a
        // MeshRenderer belong to no group and are never combined.
        List<GameObject[]> distinctMaterialObjectLists = new List<GameObject[]>();
        for (int a = 0; a < materials.Count; a++)
        {
            List<GameObject> newList = new List<GameObject>();

            for (int b = 0; b < sourceObjects.Length; b++)
            {
                if (sourceObjects[b].GetComponent<MeshRenderer>() != null && sourceObjects[b].GetComponent<MeshRenderer>().sharedMaterial == materials[a])
                {
                    newList.Add(sourceObjects[b]);
                }
            }

            distinctMaterialObjectLists.Add(newList.ToArray());

        }

        // One array per chunk. Chunks of the same material sit next to each other, in material
        // order.
        List<MeshFilter[]> meshFilters = new List<MeshFilter[]>();

        for (int i = 0; i < distinctMaterialObjectLists.Count; i++)
        {

            // Running vertex count of the chunk being filled. It restarts for each material group,
            // so chunks never mix materials.
            int verticeTotal = 0;

            List<MeshFilter> newFilterArray = new List<MeshFilter>();

            for (int d = 0; d < distinctMaterialObjectLists[i].Length; d++)
            {
                if (distinctMaterialObjectLists[i][d].GetComponent<MeshFilter>() != null)
                {
                    verticeTotal += distinctMaterialObjectLists[i][d].GetComponent<MeshFilter>().sharedMesh.vertices.Length;

                    // The object that crosses the limit opens the next chunk. Example: meshes of
                    // 25000, 25000 and 20000 vertices give chunks of two meshes and one mesh. An
                    // empty chunk is never closed, so a large first mesh makes a chunk of its own.
                    if (verticeTotal >= 60000 && newFilterArray.Count > 0)
                    {
                        verticeTotal = distinctMaterialObjectLists[i][d].GetComponent<MeshFilter>().sharedMesh.vertices.Length;

                        meshFilters.Add(newFilterArray.ToArray());

                        // Duplicates the material at the index of the chunk just closed, so
                        // materials[k] keeps matching meshFilters[k]. Example: materials [A, B]
                        // with group A cut into A1 and A2 becomes [A, A, B], and B's chunk lands
                        // at index 2, where B now sits.
                        materials.Insert(meshFilters.Count - 1, materials[meshFilters.Count - 1]);

                        newFilterArray = new List<MeshFilter>();


                    }

                    newFilterArray.Add(distinctMaterialObjectLists[i][d].GetComponent<MeshFilter>());

                }

            }

            // Closes the last chunk of the group, so each material yields at least one chunk, an
            // empty one if none of its objects has a MeshFilter.
            meshFilters.Add(newFilterArray.ToArray());

        }


        List<GameObject> resultObjects = new List<GameObject>();

        bool hasColliders = false;

        // Builds one combined child per chunk, with materials[i] as its material through the
        // alignment kept above.
        for (int i = 0; i < meshFilters.Count; i++)
        {

            CombineInstance[] combine = new CombineInstance[meshFilters[i].Length];

            for (int z = 0; z < meshFilters[i].Length; z++)
            {

                // The product maps each source vertex from its own local space through world space
                // into the parent's local space, which is why the new child gets an identity local
                // transform below.
                combine[z] = new CombineInstance
                {
                    mesh = meshFilters[i][z].sharedMesh,
                    transform = parent.transform.worldToLocalMatrix * meshFilters[i][z].transform.localToWorldMatrix
                };

                // Only chunk 0 sets hasColliders, and each object overwrites the value, so the
                // last object of that chunk decides whether any combined child gets a collider.
                if (i == 0)
                {
                    // The cast uses Unity's object-to-bool conversion, which is true when the
                    // component exists and has not been destroyed.
                    hasColliders = (bool)meshFilters[i][z].GetComponent<MeshCollider>();
                }

                if (destroySource)
                {
                    // Destroy takes effect at the end of the frame, so this object's mesh and
                    // transform, already stored in combine, stay valid for the rest of this loop.
                    GameObject.Destroy(meshFilters[i][z].gameObject);
                }

                if (deactivateSource)
                {
                    meshFilters[i][z].gameObject.SetActive(false);
                }

                if (deactivateRenderer && meshFilters[i][z].GetComponent<MeshRenderer>() != null)
                {
                    meshFilters[i][z].GetComponent<MeshRenderer>().enabled = false;
                }

                if (deactivateCollider && meshFilters[i][z].GetComponent<Collider>() != null)
                {
                    meshFilters[i][z].GetComponent<Collider>().enabled = false;
                }

            }

            GameObject newObject = new GameObject("CombinedObject_" + i);
            newObject.transform.SetParent(parent.transform);
            newObject.transform.localScale = new Vector3(1, 1, 1);
            newObject.transform.localPosition = new Vector3(0, 0, 0);
            newObject.transform.localRotation = Quaternion.Euler(0, 0, 0);

            newObject.AddComponent<MeshFilter>();
            // A fresh Mesh receives the merged data, so no source mesh is written to.
            newObject.GetComponent<MeshFilter>().sharedMesh = new Mesh();
            newObject.GetComponent<MeshFilter>().sharedMesh.CombineMeshes(combine);

            newObject.AddComponent<MeshRenderer>().sharedMaterial = materials[i];

            if (addCollider && hasColliders)
            {

                newObject.AddComponent<MeshCollider>();
                newObject.GetComponent<MeshCollider>().sharedMesh = new Mesh();
                newObject.GetComponent<MeshCollider>().sharedMesh.CombineMeshes(combine);
                newObject.GetComponent<MeshCollider>().convex = true;
                newObject.GetComponent<MeshCollider>().convex = false;
            }

            resultObjects.Add(newObject);
        }

        return resultObjects.ToArray();

    }

    /// <summary>
    /// Chunks by the vertex count of each MeshCollider's shared mesh, with the same 60000 rule as
    /// combineObjects but without grouping by material. Objects without a MeshCollider are skipped,
    /// and the sources are left as they are.
    /// </summary>
    public static GameObject[] combineMeshCollidersComplex(GameObject[] sourceObjects, GameObject parent)
    {

        List<GameObject> finalObjects = new List<GameObject>();

        List<GameObject[]> distinctClusterObjectLists = new List<GameObject[]>();


        int colliderAmount = 0;
        List<GameObject> newList = new List<GameObject>();
        for (int b = 0; b < sourceObjects.Length; b++)
        {
            if (sourceObjects[b].GetComponent<MeshCollider>() != null)
            {

                colliderAmount += sourceObjects[b].GetComponent<MeshCollider>().sharedMesh.vertices.Length;

                if (colliderAmount >= 60000 && newList.Count > 0)
                {
                    distinctClusterObjectLists.Add(newList.ToArray());
                    colliderAmount = sourceObjects[b].GetComponent<MeshCollider>().sharedMesh.vertices.Length;
                    newList = new List<GameObject>();
                }

                newList.Add(sourceObjects[b]);
            }
        }

        // Adds the last chunk even when it is empty, so with no collider among the sources the
        // result is one child with an empty collider mesh.
        distinctClusterObjectLists.Add(newList.ToArray());





        for (int i = 0; i < distinctClusterObjectLists.Count; i++)
        {

            CombineInstance[] combine = new CombineInstance[distinctClusterObjectLists[i].Length];

            for (int z = 0; z < distinctClusterObjectLists[i].Length; z++)
            {

                combine[z] = new CombineInstance
                {
                    mesh = distinctClusterObjectLists[i][z].GetComponent<MeshCollider>().sharedMesh,
                    transform = parent.transform.worldToLocalMatrix * distinctClusterObjectLists[i][z].transform.localToWorldMatrix
                };

            }

            GameObject newObject = new GameObject("CombinedColliderObject_" + i);
            newObject.transform.SetParent(parent.transform);
            newObject.transform.localScale = new Vector3(1, 1, 1);
            newObject.transform.localPosition = new Vector3(0, 0, 0);
            newObject.transform.localRotation = Quaternion.Euler(0, 0, 0);

            newObject.AddComponent<MeshCollider>();
            newObject.GetComponent<MeshCollider>().sharedMesh = new Mesh();
            newObject.GetComponent<MeshCollider>().sharedMesh.CombineMeshes(combine);
            newObject.GetComponent<MeshCollider>().convex = true;
            newObject.GetComponent<MeshCollider>().convex = false;

            finalObjects.Add(newObject);


        }



        return finalObjects.ToArray();

    }

    /// <summary>
    /// Objects without a MeshRenderer are dropped here. Multi-material objects are replaced by
    /// their submesh objects, which each have one material, so the filter at the start of
    /// combineObjects keeps them.
    /// </summary>
    public static GameObject[] combineObjectsComplex(GameObject[] sourceObjects, GameObject parent, bool destroySource, bool deactivateSource, bool deactivateRenderer, bool deactivateCollider, bool addCollider)
    {

        List<GameObject> finalObjects = new List<GameObject>();

        //Split uncombinables

        for (int i = 0; i < sourceObjects.Length; i++)
        {


            if (sourceObjects[i].GetComponent<MeshRenderer>() != null)
            {

                if (sourceObjects[i].GetComponent<MeshRenderer>().sharedMaterials.Length > 1)
                {
                    finalObjects.AddRange(splitSubmeshes(sourceObjects[i]));
                   
                } else
                {
                    finalObjects.Add(sourceObjects[i]);
                }

            }

        }

        return combineObjects(finalObjects.ToArray(), parent, destroySource, deactivateSource, deactivateRenderer, deactivateCollider, addCollider);


    }

    /// <summary>
    /// Creates one object per submesh with the material of the same index, as a sibling of the
    /// source with the same local scale, position and rotation, so it sits in the same place in the
    /// world. The source is then destroyed, which takes effect at the end of the frame.
    /// </summary>
    private static GameObject[] splitSubmeshes(GameObject source)
    {

        if(source.GetComponent<MeshFilter>() != null)
        {
            List<GameObject> objects = new List<GameObject>();

            for(int i = 0; i < source.GetComponent<MeshFilter>().sharedMesh.subMeshCount; i++)
            {
                Mesh mesh = new Mesh();

                Mesh sourceMesh = source.GetComponent<MeshFilter>().sharedMesh;

                // GetTriangles(i) gives submesh i's indices into the full vertex arrays, and
                // extractMesh packs them into a small mesh of their own.
                mesh = extractMesh(sourceMesh, sourceMesh.GetTriangles(i), i);


                GameObject obj = new GameObject("Submesh_" + i);

                obj.AddComponent<MeshFilter>().sharedMesh = mesh;
                obj.AddComponent<MeshRenderer>().sharedMaterial = source.GetComponent<MeshRenderer>().sharedMaterials[i];

                obj.transform.SetParent(source.transform.parent);
                obj.transform.localScale = source.transform.localScale;
                obj.transform.localPosition = source.transform.localPosition;
                obj.transform.localRotation = source.transform.localRotation;

                objects.Add(obj);

            }


            GameObject.Destroy(source.gameObject);

            return objects.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Copies only the vertices that the triangle list uses, renumbered in order of first use.
    /// Example: triangles [5, 2, 5, 7] keep source vertices 5, 2 and 7 as 0, 1 and 2 and give
    /// triangles [0, 1, 0, 2].
    /// </summary>
    static Mesh extractMesh(Mesh source, int[] subMeshTriangles, int subMeshIndex)
    {

        Mesh mesh = new Mesh();

        // indexMapping[k] is the source index of new vertex k. Contains and IndexOf scan the list,
        // so the cost grows with the square of the submesh's vertex count.
        List<int> indexMapping = new List<int>();
        List<Vector3> vert = new List<Vector3>();
        List<Color> col = new List<Color>();
        List<Vector3> nor = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<Vector2> uv2 = new List<Vector2>();
        List<Vector2> uv3 = new List<Vector2>();
        List<Vector2> uv4 = new List<Vector2>();
        List<int> tri = new List<int>();

        mesh.Clear();

        var idx = 0;
        var srcidx = 0;
        var mapidx = 0;

        for (var i = 0; i < subMeshTriangles.Length; ++i)
        {

            srcidx = subMeshTriangles[i];

            if (!indexMapping.Contains(srcidx))
            {
                mapidx = idx;
                indexMapping.Add(srcidx);
                vert.Add(source.vertices[srcidx]);
                // Colors and the uv channels are copied only where the source has an entry at this
                // index, so a channel the source lacks stays empty.
                if(source.colors != null)
                {
                    if (source.colors.Length > srcidx)
                    {
                        col.Add(source.colors[srcidx]);
                    }
                }
                nor.Add(source.normals[srcidx]);
                if (source.uv != null)
                {
                    if (source.uv.Length > srcidx)
                    {
                        uv.Add(source.uv[srcidx]);
                    }
                }
                if(source.uv2 != null)
                {
                    if (source.uv2.Length > srcidx)
                    {
                        uv2.Add(source.uv2[srcidx]);
                    }
                }
                if(source.uv3 != null)
                {
                    if (source.uv3.Length > srcidx)
                    {
                        uv3.Add(source.uv3[srcidx]);
                    }
                }
                if(source.uv4 != null)
                {
                    if (source.uv4.Length > srcidx)
                    {
                        uv4.Add(source.uv4[srcidx]);
                    }
                }

                idx++;
            }
            else
            {
                mapidx = indexMapping.IndexOf(srcidx);
            }
            
            // Either the new index just created or the index of the vertex copied earlier, so
            // shared vertices stay shared.
            tri.Add(mapidx);

        }

        // Vertices are set before triangles because Unity checks triangle indices against the
        // current vertex count.
        mesh.vertices = vert.ToArray();
        mesh.triangles = tri.ToArray();
        mesh.normals = nor.ToArray();
        // Channels are assigned only when something was collected, so the new mesh leaves out
        // channels the source lacked.
        if (uv.Count > 0)
        {
            mesh.uv = uv.ToArray();
        }
        if (uv2.Count > 0)
        {
            mesh.uv2 = uv2.ToArray();
        }
        if (uv3.Count > 0)
        {
            mesh.uv3 = uv3.ToArray();
        }
        if (uv4.Count > 0)
        {
            mesh.uv4 = uv4.ToArray();
        }
        if (col.Count > 0)
        {
            mesh.colors = col.ToArray();
        }

        return mesh;
    }

}
