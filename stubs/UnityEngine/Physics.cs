// Stand-in for the Unity engine (Ray, Physics.Raycast against axis-aligned box colliders, layers) — not the engine; see README.md.
using System;

namespace UnityEngine
{
    /// <summary>From a camera point, along +z (nothing rotates).</summary>
    public struct Ray
    {
        internal readonly Vector3 origin;

        internal Ray(Vector3 origin) { this.origin = origin; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>Distance along the ray where it enters the collider, or -1.</summary>
        internal abstract float Intersect(Ray ray);
    }

    /// <summary>An axis-aligned box of size around position + center.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }

        internal override float Intersect(Ray ray)
        {
            Vector3 c = transform.position + center, o = ray.origin;
            if (Math.Abs(o.x - c.x) > Math.Abs(size.x) / 2f || Math.Abs(o.y - c.y) > Math.Abs(size.y) / 2f) return -1f;
            // A ray that starts inside the box does not hit it, as in the engine.
            float enter = c.z - Math.Abs(size.z) / 2f - o.z;
            return enter >= 0f ? enter : -1f;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, -1);
        }

        /// <summary>The nearest enabled collider on an active scene object whose layer is in the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (GameObject go in Host.All)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component component in go.components)
                {
                    if (!(component is Collider collider) || !collider.enabled) continue;
                    float t = collider.Intersect(ray);
                    if (t < 0f || t > maxDistance || t >= best) continue;
                    best = t;
                    hitInfo = new RaycastHit { collider = collider, point = ray.origin + new Vector3(0f, 0f, t) };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public struct LayerMask
    {
        internal static readonly string[] names = new string[32];

        /// <summary>The bits of the named layers (Host.SetLayerName names them); unknown names add nothing.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = Array.IndexOf(names, name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
