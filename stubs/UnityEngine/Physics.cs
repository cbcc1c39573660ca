// Stand-in for the Unity engine: colliders, rigidbodies and Physics. No simulation; rays are
// really tested against the enabled colliders of the scene (boxes, spheres, meshes by their
// triangles or box).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    public class PhysicMaterial : Object
    {
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        // The box in the object's own space.
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.zero); } }
        public Bounds bounds { get { return RenderUtil.WorldBounds(LocalBox, transform); } }

        public bool Raycast(Ray ray, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            Transform t = transform;
            Vector3 lo = t.InverseTransformPoint(ray.origin);
            Vector3 ld = t.InverseTransformPoint(ray.origin + ray.direction) - lo;
            if (!LocalHit(new Ray(lo, ld), out Vector3 lp, out Vector3 ln)) return false;
            Vector3 p = t.TransformPoint(lp);
            float d = Vector3.Distance(ray.origin, p);
            if (d > distance) return false;
            hit = new RaycastHit { point = p, normal = t.TransformDirection(ln).normalized, distance = d, collider = this };
            return true;
        }
        // A hit of a ray in the object's own space: the point and the surface normal.
        internal virtual bool LocalHit(Ray r, out Vector3 point, out Vector3 normal)
        {
            Bounds b = LocalBox;
            point = normal = Vector3.zero;
            if (!b.IntersectRay(r, out float d)) return false;
            point = r.GetPoint(d);
            Vector3 q = point - b.center, e = b.extents;
            float bx = Math.Abs(Math.Abs(q.x) - e.x), by = Math.Abs(Math.Abs(q.y) - e.y), bz = Math.Abs(Math.Abs(q.z) - e.z);
            normal = bx <= by && bx <= bz ? new Vector3(Math.Sign(q.x), 0f, 0f) : by <= bz ? new Vector3(0f, Math.Sign(q.y), 0f) : new Vector3(0f, 0f, Math.Sign(q.z));
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
        internal override bool LocalHit(Ray r, out Vector3 point, out Vector3 normal)
        {
            point = normal = Vector3.zero;
            Vector3 oc = r.origin - center;
            float b = Vector3.Dot(oc, r.direction), c = oc.sqrMagnitude - radius * radius;
            float disc = b * b - c;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            // A ray that starts inside the sphere hits at its own origin, unlike Unity, whose
            // raycasts do not detect colliders that the ray starts inside.
            if (t < 0f) t = c <= 0f ? 0f : -1f;
            if (t < 0f) return false;
            point = r.GetPoint(t);
            normal = (point - center).normalized;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        internal override Bounds LocalBox { get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(); } }
        internal override bool LocalHit(Ray r, out Vector3 point, out Vector3 normal)
        {
            point = normal = Vector3.zero;
            if (sharedMesh == null) return false;
            int[] tri = sharedMesh.triangles;
            Vector3[] v = sharedMesh.vertices;
            if (tri.Length < 3) return base.LocalHit(r, out point, out normal);
            float best = float.MaxValue;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
                Vector3 p = Vector3.Cross(r.direction, e2);
                float det = Vector3.Dot(e1, p);
                // Triangles are hit from either side, unlike Unity, whose mesh colliders by
                // default ignore back faces.
                if (Math.Abs(det) < 1e-8f) continue;
                Vector3 s = r.origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(r.direction, q) / det;
                if (w < 0f || u + w > 1f) continue;
                float t = Vector3.Dot(e2, q) / det;
                if (t < 0f || t >= best) continue;
                best = t;
                normal = Vector3.Cross(e1, e2).normalized;
            }
            if (best == float.MaxValue) return false;
            point = r.GetPoint(best);
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            // The Force and Acceleration modes, and so the three-float overload, change nothing
            // here, unlike Unity, which applies them over the next physics step.
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else if (mode == ForceMode.VelocityChange) velocity += force;
        }
    }

    public class Rigidbody2D : Component
    {
    }

    public class Collision
    {
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4; // all but "Ignore Raycast" (layer 2)

        static IEnumerable<Collider> Colliders(int mask)
        {
            foreach (GameObject go in GameObject.AllObjects())
                if (go.activeInHierarchy && (mask & (1 << go.layer)) != 0)
                    foreach (Collider c in go.GetComponents<Collider>()) if (c.enabled) yield return c;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
                if (c.Raycast(ray, out RaycastHit h, distance)) hits.Add(h);
            // Hits are sorted nearest first, unlike Unity, whose RaycastAll gives them in no set
            // order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] all = RaycastAll(ray, distance, layerMask);
            hit = all.Length > 0 ? all[0] : new RaycastHit();
            return all.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
        }
    }
}
