// Stand-in for Unity's physics, not the real thing: ray, sphere casts and overlaps against box and sphere colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1, IgnoreRaycastLayer = 1 << 2;

        /// <summary>
        /// The results come back sorted nearest first because Cast sorts them. Unity's
        /// RaycastNonAlloc leaves the order of its results unspecified.
        /// </summary>
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(origin, direction, 0f, maxDistance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, radius, maxDistance, layerMask).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var list = new List<Collider>();
            foreach (var c in Colliders(layerMask)) if (c.Overlaps(position, radius)) list.Add(c);
            return list.ToArray();
        }

        /// <summary>Transforms are read live, so there is nothing to sync.</summary>
        public static void SyncTransforms() { }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (var comp in Engine.components.ToArray())
                if (comp is Collider c && !c.destroyed && c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.gameObject.activeInHierarchy)
                    yield return c;
        }

        // hits within maxDistance, nearest first; a sphere cast also reports what it starts in (distance 0)
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            var d = direction.normalized;
            if (d == Vector3.zero) return hits;
            // A sphere cast that starts inside a collider gets distance 0 and point set to origin.
            // Unity reports the zero vector as the point for such hits. Both use the reverse of
            // the cast direction as the normal.
            foreach (var c in Colliders(layerMask))
                if (c.Cast(origin, d, radius, out float t, out var n) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, normal = n, point = t == 0f && radius > 0f ? origin : origin + d * t - n * radius });
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        internal abstract bool Cast(Vector3 origin, Vector3 dir, float radius, out float distance, out Vector3 normal);
        internal abstract bool Overlaps(Vector3 p, float radius);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Cast(Vector3 origin, Vector3 dir, float radius, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = -dir;
            var tr = transform;
            var s = tr.lossyScale;
            Vector3 o = tr.InverseTransformPoint(origin) - center, d = tr.InverseTransformVector(dir);
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, sc = { Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z) }, half = { size.x / 2, size.y / 2, size.z / 2 };
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                // The cast radius widens the box by the same amount along each local axis, which
                // gives a larger box with sharp corners rather than a rounded one. A sphere cast
                // that passes close to an edge or corner can therefore hit, or hit sooner, where
                // Unity's rounded sweep would miss it.
                float h = half[i] + (sc[i] > 0f ? radius / sc[i] : 0f);
                if (Math.Abs(dd[i]) < 1e-12f)
                {
                    if (Math.Abs(oo[i]) > h) return false;
                    continue;
                }
                double t1 = (-h - oo[i]) / dd[i], t2 = (h - oo[i]) / dd[i];
                if (Math.Min(t1, t2) > tmin) { tmin = Math.Min(t1, t2); axis = i; sign = dd[i] > 0 ? -1f : 1f; }
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < tmin || tmax < 0) return false;
            if (tmin < 0 || axis < 0) return radius > 0f;   // starts inside: a ray does not hit, a sphere cast overlaps
            distance = (float)tmin;
            var ln = new Vector3(axis == 0 ? sign / sc[0] : 0f, axis == 1 ? sign / sc[1] : 0f, axis == 2 ? sign / sc[2] : 0f);
            normal = (tr.rotation * ln).normalized;
            return true;
        }

        internal override bool Overlaps(Vector3 p, float radius)
        {
            var l = transform.InverseTransformPoint(p) - center;
            var closest = new Vector3(Mathf.Clamp(l.x, -size.x / 2, size.x / 2), Mathf.Clamp(l.y, -size.y / 2, size.y / 2), Mathf.Clamp(l.z, -size.z / 2, size.z / 2));
            return (transform.TransformPoint(closest + center) - p).sqrMagnitude <= radius * radius;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

        internal override bool Cast(Vector3 origin, Vector3 dir, float castRadius, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = -dir;
            var c = transform.TransformPoint(center);
            float r = WorldRadius + castRadius;
            var m = origin - c;
            float b = Vector3.Dot(m, dir), q = m.sqrMagnitude - r * r;
            if (q > 0f && b > 0f) return false;
            float disc = b * b - q;
            if (disc < 0f) return false;
            float t = -b - MathF.Sqrt(disc);
            if (t < 0f) return castRadius > 0f;   // starts inside
            distance = t;
            normal = (origin + dir * t - c).normalized;
            return true;
        }

        internal override bool Overlaps(Vector3 p, float r) => (p - transform.TransformPoint(center)).magnitude <= WorldRadius + r;
    }

    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126,
    }

    /// <summary>Holds its values; nothing is simulated.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
    }

    public class Joint : Component
    {
        public Vector3 axis = Vector3.right;
        public float connectedMassScale = 1f;
    }

    public class HingeJoint : Joint { }
}
