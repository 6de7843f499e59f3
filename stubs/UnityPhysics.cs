// Stand-in for Unity's physics queries (UnityEngine): colliders, Rigidbody, layers and Physics.Raycast
// against the triangles of mesh colliders and the boxes of box colliders. Nothing is simulated.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        /// <summary>The nearest hit along a local-space ray whose parameter is the world distance.</summary>
        internal virtual float? Hit(Vector3 origin, Vector3 dir, float maxDistance) => null;

        /// <summary>Slab test of a ray against the box min..max.</summary>
        internal static float? HitBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, float maxDistance)
        {
            // A ray starting inside the box hits at distance 0; Unity's Raycast misses a collider
            // that holds the origin.
            float near = 0f, far = maxDistance;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return null;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return null;
            }
            return near;
        }
    }

    public class BoxCollider : Collider
    {
        internal override float? Hit(Vector3 origin, Vector3 dir, float maxDistance)
            => HitBox(origin, dir, Vector3.one * -0.5f, Vector3.one * 0.5f, maxDistance);
    }

    public class SphereCollider : Collider
    {
        internal override float? Hit(Vector3 origin, Vector3 dir, float maxDistance)
        {
            // |origin + t dir| = 0.5, the primitive sphere's radius.
            float a = Vector3.Dot(dir, dir), b = 2f * Vector3.Dot(origin, dir), c = Vector3.Dot(origin, origin) - 0.25f;
            float disc = b * b - 4f * a * c;
            if (disc < 0f) return null;
            float t = (-b - (float)Math.Sqrt(disc)) / (2f * a);
            // From inside the sphere the far root gives a hit at the exit, where Unity reports
            // none.
            if (t < 0f) t = (-b + (float)Math.Sqrt(disc)) / (2f * a);
            return t >= 0f && t <= maxDistance ? t : (float?)null;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override float? Hit(Vector3 origin, Vector3 dir, float maxDistance)
        {
            Vector3[] v = sharedMesh?.vertices;
            if (v == null || v.Length == 0) return null;
            Vector3 min = v[0], max = v[0];
            foreach (Vector3 p in v)
            {
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            if (HitBox(origin, dir, min, max, maxDistance) == null) return null;

            float? best = null;
            int[] tris = sharedMesh.triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                // Moller-Trumbore, both faces.
                Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
                // Unity by default skips back faces of mesh colliders, as
                // Physics.queriesHitBackfaces is off.
                Vector3 p = Vector3.Cross(dir, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-9f) continue;
                Vector3 s = origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(dir, q) / det;
                if (w < 0f || u + w > 1f) continue;
                float t = Vector3.Dot(e2, q) / det;
                if (t >= 0f && t <= maxDistance && (best == null || t < best)) best = t;
            }
            return best;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the point is filled; Unity's RaycastHit also gives distance, normal and collider.
        /// </summary>
        public Vector3 point { get; internal set; }
    }

    public struct LayerMask
    {
        private static readonly string[] Names = { "Default", "", "", "", "", "", "", "", "", "", "piece", "terrain", "", "", "", "static_solid", "", "", "", "", "Default_small" };

        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);

        public static int GetMask(params string[] layerNames)
            => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | (1 << l));
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>The nearest collider of an active scene object on a layer in the mask.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // queryTriggerInteraction is ignored and colliders have no trigger flag.
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = float.MaxValue;
            foreach (Collider c in Object.FindObjectsByType<Collider>(FindObjectsSortMode.None))
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 o = c.transform.InverseTransformPoint(origin);
                float? t = c.Hit(o, c.transform.InverseTransformPoint(origin + dir) - o, maxDistance);
                if (t == null || t.Value >= best) continue;
                best = t.Value;
                hitInfo = new RaycastHit { point = origin + dir * best };
            }
            return best < float.MaxValue;
        }
    }
}
