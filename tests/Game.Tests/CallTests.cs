/*
 * Exercises the mesh combiner, the mesh copy type, the math helpers and the delayed-call extension
 * through the shared harness. Test meshes come from Strip and are wrapped by Piece, each under its
 * own root offset by ten on x, so every expected world vertex adds that offset. Summary reduces
 * each combined object to its first material name, vertex count and collider presence, and the
 * combine tests compare these tuples in order. The delay test advances the player's clock with
 * typed wait commands and searches the captured harness output for printed errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CallTests : Harness
{
    /// <summary>
    /// Both materials use the Standard shader and differ only by name, which is what Summary
    /// reports.
    /// </summary>
    static readonly Material a = new Material(Shader.Find("Standard")) { name = "A" }, b = new Material(Shader.Find("Standard")) { name = "B" };

    // A mesh of n vertices along x, with normals, uv and one triangle a submesh.
    static Mesh Strip(int n, int subMeshes = 1)
    {
        var mesh = new Mesh { vertices = Enumerable.Range(0, n).Select(i => new Vector3(i, 0, 0)).ToArray() };
        mesh.normals = Enumerable.Repeat(Vector3.up, n).ToArray();
        mesh.uv = Enumerable.Range(0, n).Select(i => new Vector2(i, 0)).ToArray();
        // Submesh s uses vertices s, s+1 and s+2, so n must be at least subMeshes plus two;
        // Strip(4, 2) gives submeshes 0,1,2 and 1,2,3.
        for (int s = 0; s < subMeshes; s++) mesh.SetTriangles(new[] { s, s + 1, s + 2 }, s);
        return mesh;
    }

    // A piece at a local position under a root at (10, 0, 0).
    static GameObject Piece(Mesh mesh, Vector3 at, bool collider, params Material[] materials)
    {
        var g = new GameObject("Piece", typeof(MeshFilter), typeof(MeshRenderer));
        // Each piece gets a fresh root, so its world position is (10, 0, 0) plus at.
        g.transform.SetParent(new GameObject("Root") { transform = { localPosition = new Vector3(10, 0, 0) } }.transform);
        g.transform.localPosition = at;
        g.GetComponent<MeshFilter>().sharedMesh = mesh;
        g.GetComponent<MeshRenderer>().sharedMaterials = materials;
        if (collider) g.AddComponent<MeshCollider>().sharedMesh = mesh;
        return g;
    }

    /// <summary>
    /// One tuple per combined object, so a whole result list can be compared in order against
    /// expected names, counts and colliders.
    /// </summary>
    static (string, int, bool) Summary(GameObject g) =>
        (g.GetComponent<MeshRenderer>().sharedMaterial.name, g.GetComponent<MeshFilter>().sharedMesh.vertices.Length, g.GetComponent<MeshCollider>() != null);

    [Fact]
    public void CombiningMergesObjectsPerMaterialIntoOneMeshUnderTheParent()
    {
        var parent = new GameObject("Parent");
        var sources = new[] { Piece(Strip(3), Vector3.zero, false, a), Piece(Strip(3), new Vector3(0, 0, 5), false, a), Piece(Strip(4), Vector3.zero, false, b) };
        var result = DynamicMeshCombiner.combineObjects(sources, parent, true, false, false, false, false);
        Assert.Equal(new[] { ("A", 6, false), ("B", 4, false) }, result.Select(Summary));
        // Vertex 5 is the second A piece's last vertex: local (2, 0, 0) plus piece offset (0, 0,
        // 5) plus root (10, 0, 0) gives (12, 0, 5), so combined vertices are in world space.
        Assert.Equal(new Vector3(12, 0, 5), result[0].GetComponent<MeshFilter>().sharedMesh.vertices[5]);
        // The second piece's triangle 0,1,2 is shifted by the first piece's three vertices to
        // 3,4,5.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, result[0].GetComponent<MeshFilter>().sharedMesh.triangles);
        Assert.All(result, r => Assert.Same(parent.transform, r.transform.parent));
        Type("wait 0.05");
        // With these flags the sources are destroyed within the short wait, and Unity's equality
        // operator reports destroyed objects as null.
        Assert.All(sources, s => Assert.True(s == null));
    }

    [Fact]
    public void GroupsSplitIntoChunksUnder60000VerticesKeepTheirMaterialsAndColliders()
    {
        var sources = new[] { a, a, a, b, b }.Select(m => Piece(Strip(35000), Vector3.zero, true, m)).ToArray();
        var result = DynamicMeshCombiner.combineObjects(sources, new GameObject("Parent"), false, false, false, false, true);
        // Any two 35000-vertex pieces would pass 60000, so each of the five stays alone in its own
        // chunk, keeping its material and collider.
        Assert.Equal(new[] { ("A", 35000, true), ("A", 35000, true), ("A", 35000, true), ("B", 35000, true), ("B", 35000, true) }, result.Select(Summary));
        var colliders = DynamicMeshCombiner.combineMeshCollidersComplex(sources, new GameObject("Parent"));
        Assert.All(colliders, c => Assert.Equal(35000, c.GetComponent<MeshCollider>().sharedMesh.vertices.Length));
    }

    [Fact]
    public void ComplexCombiningSplitsSubmeshesAndCollidersMergeApart()
    {
        var parent = new GameObject("Parent");
        var twoMaterials = Piece(Strip(4, 2), Vector3.zero, true, a, b);
        var result = DynamicMeshCombiner.combineObjectsComplex(new[] { twoMaterials, Piece(Strip(3), Vector3.zero, true, a) }, parent, false, false, false, false, false);
        // The two-material piece splits per submesh with only the vertices each uses: submesh 0
        // (three vertices) joins the other A piece for 6, and submesh 1 (vertices 1 to 3) makes B
        // with 3.
        Assert.Equal(new[] { ("A", 6, false), ("B", 3, false) }, result.Select(Summary));

        var colliders = DynamicMeshCombiner.combineMeshCollidersComplex(new[] { Piece(Strip(3), Vector3.zero, true, a), Piece(Strip(5), Vector3.zero, true, b) }, parent);
        // Colliders ignore materials, so the 3 and 5 vertex pieces merge into one collider of 8.
        Assert.Equal(8, colliders.Single().GetComponent<MeshCollider>().sharedMesh.vertices.Length);
        // Vertex 3 is the second piece's first vertex, which sits at its root's (10, 0, 0).
        Assert.Equal(new Vector3(10, 0, 0), colliders.Single().GetComponent<MeshCollider>().sharedMesh.vertices[3]);
    }

    [Fact]
    public void MeshDataCopiesAMeshOutAndBack()
    {
        var mesh = MeshData.fromMesh(Strip(4)).ToMesh();
        Assert.Equal(Strip(4).vertices, mesh.vertices);
        Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
        Assert.Equal(Strip(4).normals, mesh.normals);
        // Only uv x is compared; Strip sets every y to zero.
        Assert.Equal(Strip(4).uv.Select(v => v.x), mesh.uv.Select(v => v.x));
    }

    [Fact]
    public void MathHelpersClampNormaliseAndAimALaunch()
    {
        Assert.Equal((0f, 1f, 2f, 3f), (Mathp.Clamp01(-1), Mathp.Clamp01(5), Mathp.Clamp(9, 0, 2), Mathp.Abs(-3)));
        // (0, 3, 4) has length 5, so it normalises to (0, 0.6, 0.8).
        Assert.True(Mathp.CompareVector3(new Vector3(0, 0.6f, 0.8f), Mathp.NormalizeVector3(new Vector3(0, 3, 4))));
        Assert.True(Mathp.CompareVector3(new Vector3(2, 4, 6), Mathp.MultiplyVector3(new Vector3(1, 2, 3), 2)));
        Vector3 start = new Vector3(1, 2, 3), target = new Vector3(7, -1, 11);
        var v = Math3D.trajectoryVelocity(start, target, 2);
        // A launch lands at start + v t + g t²/2; with t = 2 the gravity term is 2g, as checked
        // here.
        Assert.True(Vector3.Distance(target, start + v * 2 + Physics.gravity * 2) < 1e-3f);
    }

    [Fact]
    public void FloorsCeilingsAndAngleLerpsAreExact()
    {
        // FloorToInt takes -1.5 down to -2 while CeilToInt takes -0.5 up to 0, and whole values
        // such as 2 stay unchanged.
        Assert.Equal((-2, 2, 3, 0), (Mathp.FloorToInt(-1.5f), Mathp.CeilToInt(2f), Mathp.CeilToInt(2.1f), Mathp.CeilToInt(-0.5f)));
        Assert.Equal((-1f, 2f, 3f), (Mathp.Floor(-0.5f), Mathp.Floor(2f), Mathp.Ceil(2.5f)));
        // 350 to 10 is a 20 degree turn through 360, so halfway is 360 rather than 180 or 0.
        Assert.Equal(360, Mathp.LerpAngle(350, 10, 0.5f));
        // At t = 0.5 clamping has no effect, so both lerps agree even when the turn wraps
        // backwards.
        Assert.Equal(Mathp.LerpAngleUnclamped(10, 350, 0.5f), Mathp.LerpAngle(10, 350, 0.5f));
        // LerpAngle clamps t = 2 to 1 and stops at 90; the unclamped form goes on to 180.
        Assert.Equal((90f, 180f), (Mathp.LerpAngle(0, 90, 2), Mathp.LerpAngleUnclamped(0, 90, 2)));
    }

    public class Receiver : MonoBehaviour
    {
        public object received;
        public void Take(object parcel) => received = parcel;
    }

    [Fact]
    public void SuperInvokeCallsByNameOrRunsAnActionAfterTheDelay()
    {
        var receiver = new GameObject("Receiver", typeof(Receiver)).GetComponent<Receiver>();
        bool ran = false;
        // The call by name fires at 0.5 s with the parcel as its argument, and the action fires at
        // 1 s.
        receiver.SuperInvoke("Take", 0.5f, "parcel");
        receiver.SuperInvoke(() => ran = true, 1);
        // 0.45 s is before the first delay; 0.55 s in total is past it but still before the
        // second.
        Type("wait 0.45");
        Assert.Null(receiver.received);
        Type("wait 0.1");
        Assert.Equal("parcel", receiver.received);
        Assert.False(ran);
        Type("wait 0.5");
        Assert.True(ran);
        // Only output printed after this point is searched, so earlier lines cannot match.
        int from = output.ToString().Length;
        receiver.SuperInvoke("Missing", 0, null);
        Assert.Contains("error: Receiver has no receiver for Missing", output.ToString().Substring(from));
    }
}
