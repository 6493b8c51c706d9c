// Stand-in for Unity: meshes, materials, sprites, audio, animation and the camera. There is no
// renderer and no speaker: an AudioSource prints what it plays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] v = { }, n = { };
        Vector2[] u1 = { }, u2 = { }, u3 = { }, u4 = { };
        Color[] c = { };
        List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get => (Vector3[])v.Clone(); set => v = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])u1.Clone(); set => u1 = (Vector2[])value.Clone(); }
        public Vector2[] uv2 { get => (Vector2[])u2.Clone(); set => u2 = (Vector2[])value.Clone(); }
        public Vector2[] uv3 { get => (Vector2[])u3.Clone(); set => u3 = (Vector2[])value.Clone(); }
        public Vector2[] uv4 { get => (Vector2[])u4.Clone(); set => u4 = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])c.Clone(); set => c = (Color[])value.Clone(); }

        // Setting triangles leaves one submesh.
        public int[] triangles { get => subMeshes.SelectMany(t => t).ToArray(); set => subMeshes = new List<int[]> { (int[])value.Clone() }; }

        public int subMeshCount
        {
            get => subMeshes.Count;
            set
            {
                while (subMeshes.Count < value) subMeshes.Add(new int[0]);
                subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            subMeshes[submesh] = (int[])triangles.Clone();
        }

        public void Clear()
        {
            v = n = new Vector3[0];
            u1 = u2 = u3 = u4 = new Vector2[0];
            c = new Color[0];
            subMeshes = new List<int[]> { new int[0] };
        }

        // Merges the instances into one submesh, each moved by its matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var tris = new List<int>();
            int offset = 0;
            foreach (var ci in combine)
            {
                tris.AddRange(ci.mesh.triangles.Select(t => t + offset));
                offset += ci.mesh.v.Length;
            }
            var vs = Join(combine, m => m.v, (p, t) => t.MultiplyPoint3x4(p));
            var ns = Join(combine, m => m.n, (p, t) => t.MultiplyVector(p).normalized);
            var us = Join(combine, m => m.u1, (p, t) => p);
            Clear();
            (v, n, u1) = (vs, ns, us);
            subMeshes[0] = tris.ToArray();
        }

        // One value per vertex; a mesh that lacks the channel gives default values, and the channel
        // stays empty when no mesh has it.
        static T[] Join<T>(CombineInstance[] combine, Func<Mesh, T[]> get, Func<T, Matrix4x4, T> map) =>
            combine.All(ci => get(ci.mesh).Length == 0) ? new T[0] : combine.SelectMany(ci =>
            {
                var a = get(ci.mesh);
                return ci.mesh.v.Select((_, k) => k < a.Length ? map(a[k], ci.transform) : default);
            }).ToArray();
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] materials = { };

        public Material[] sharedMaterials { get => (Material[])materials.Clone(); set => materials = (Material[])value.Clone(); }

        public Material sharedMaterial
        {
            get => materials.Length > 0 ? materials[0] : null;
            set => materials = new[] { value };
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public sealed class Material : Object
    {
        /// <summary>
        /// The shader argument is ignored here, while a Unity material takes its shader from it.
        /// </summary>
        public Material(Shader shader) { }
    }

    public sealed class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public sealed class Sprite : Object
    {
        /// <summary>
        /// The sprite keeps nothing of the texture, rect or pivot, unlike Unity's.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        // Placeholders are silent.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, maxDistance = 500;
        public AudioRolloffMode rolloffMode;
        [NonSerialized] float endsAt = -1;

        public bool isPlaying => Time.time < endsAt;

        // The speakers' stand-in: prints what would be heard.
        public void Play()
        {
            endsAt = Time.time + (clip?.length ?? 0);
            Player.Print($"sound: {clip?.name ?? "none"} volume {Player.Format(volume)}");
        }

        public void Stop() => endsAt = -1;
    }

    public sealed class Animation : Behaviour
    {
        /// <summary>
        /// Always returns true and plays nothing, while Unity returns false when there is no clip
        /// to play.
        /// </summary>
        public bool Play() => true;
    }

    public sealed class Animator : Behaviour { }

    public sealed class Canvas : Behaviour { }

    // A perspective camera looking along its forward.
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>
        /// Takes the first enabled camera and ignores the "MainCamera" tag that Unity's Camera.main
        /// requires.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        float tan => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, transform.rotation *
            new Vector3((pos.x / Screen.width * 2 - 1) * tan * aspect, (pos.y / Screen.height * 2 - 1) * tan, 1));

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((p.x / (p.z * tan * aspect) + 1) / 2 * Screen.width, (p.y / (p.z * tan) + 1) / 2 * Screen.height, p.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, while Unity reports the real window size.
        /// </summary>
        public const int width = 1280, height = 720;
    }
}
