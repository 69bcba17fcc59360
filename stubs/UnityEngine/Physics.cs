// Stand-in for the Unity engine (UnityEngine.dll): colliders and ray casts against the world
// bounds of enabled colliders on active objects, filtered by layer mask.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual Bounds LocalBounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
            }
        }

        public Bounds bounds { get { return WorldBounds.Of(transform, LocalBounds); } }
    }

    public class BoxCollider : Collider
    {
        private Vector3? m_Center;
        private Vector3? m_Size;

        public Vector3 center { get { return m_Center ?? base.LocalBounds.center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size ?? base.LocalBounds.size; } set { m_Size = value; } }

        internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; } }
    }

    /// <summary>
    /// In this stub a Rigidbody only holds its settings, with no physics step to move anything, so
    /// isKinematic, useGravity and mass have no effect, unlike Unity, whose simulation applies
    /// them.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        private static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject g in Player.AllObjects())
            {
                if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider c in g.GetComponents<Collider>())
                {
                    if (c.enabled)
                    {
                        yield return c;
                    }
                }
            }
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                float d;
                // Hits are tested against each collider's axis-aligned world bounds rather than
                // its real shape as in Unity, so a rotated or round collider is struck anywhere
                // inside its box.
                if (b.Contains(ray.origin) || !b.IntersectRay(ray, out d) || d > maxDistance)
                {
                    continue;
                }
                RaycastHit hit = new RaycastHit();
                hit.collider = c;
                hit.distance = d;
                hit.point = ray.GetPoint(d);
                hit.normal = Normal(b, hit.point);
                hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>
        /// The reported normal is that of the bounds face nearest the hit point, not the collider
        /// surface normal Unity reports.
        /// </summary>
        private static Vector3 Normal(Bounds b, Vector3 p)
        {
            Vector3 best = Vector3.up;
            float nearest = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float toMin = Mathf.Abs(p[i] - b.min[i]), toMax = Mathf.Abs(p[i] - b.max[i]);
                if (toMin < nearest)
                {
                    nearest = toMin;
                    best = Vector3.zero;
                    best[i] = -1f;
                }
                if (toMax < nearest)
                {
                    nearest = toMax;
                    best = Vector3.zero;
                    best[i] = 1f;
                }
            }
            return best;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { RaycastHit h; return Raycast(ray, out h, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
                if ((closest - position).sqrMagnitude <= radius * radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
    }
}
