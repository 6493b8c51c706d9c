// Stand-in for Unity: plain box physics. Colliders are world-aligned boxes; the step that moves the
// rigidbodies and sends trigger and collision messages is in Player.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual bool Box(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }

        // The world box around the eight corners of a local box.
        internal bool WorldBox(Vector3 lo, Vector3 hi, out Vector3 min, out Vector3 max)
        {
            min = Vector3.one * float.MaxValue;
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                var p = transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override bool Box(out Vector3 min, out Vector3 max) => WorldBox(center - size / 2, center + size / 2, out min, out max);
    }

    // The box around its mesh.
    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        internal override bool Box(out Vector3 min, out Vector3 max)
        {
            var v = sharedMesh?.vertices ?? new Vector3[0];
            min = max = Vector3.zero;
            return v.Length > 0 && WorldBox(new Vector3(v.Min(p => p.x), v.Min(p => p.y), v.Min(p => p.z)),
                new Vector3(v.Max(p => p.x), v.Max(p => p.y), v.Max(p => p.z)), out min, out max);
        }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true;
        // Linear damping: the higher it is, the faster the body slows down.
        public float drag;
    }

    public sealed class Collision { }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => Array.IndexOf(Player.layers, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Sum(l => 1 << l);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // Enabled colliders of active objects.
        internal static IEnumerable<Collider> Colliders() =>
            Player.ActiveObjects().SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance);

        // The nearest box within the mask that the ray enters (ignoring the Ignore Raycast layer by default).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = ~4)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (var c in Colliders())
            {
                if ((layerMask >> c.gameObject.layer & 1) == 0 || !c.Box(out var min, out var max)) continue;
                float near = 0, far = maxDistance;
                for (int a = 0; a < 3 && near <= far; a++)
                {
                    float o = a == 0 ? ray.origin.x : a == 1 ? ray.origin.y : ray.origin.z;
                    float d = a == 0 ? ray.direction.x : a == 1 ? ray.direction.y : ray.direction.z;
                    float lo = a == 0 ? min.x : a == 1 ? min.y : min.z, hi = a == 0 ? max.x : a == 1 ? max.y : max.z;
                    if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) far = -1; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < hitInfo.distance)
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, distance = near, collider = c };
            }
            return hitInfo.collider != null;
        }

        // Colliders whose box comes within radius of center.
        public static Collider[] OverlapSphere(Vector3 position, float radius) => Colliders().Where(c =>
        {
            if (!c.Box(out var min, out var max)) return false;
            var closest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
            return Vector3.Distance(position, closest) <= radius;
        }).ToArray();
    }
}
