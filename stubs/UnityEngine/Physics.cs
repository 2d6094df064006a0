// Stand-in for the Unity engine (Ray, Physics.Raycast against axis-aligned box colliders, layers) — not the engine; see README.md.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        internal readonly Vector3 origin, direction;

        internal Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction * (1f / direction.magnitude);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>Distance along the ray where it enters the collider, or -1.</summary>
        internal virtual float Intersect(Ray ray) { return -1f; }
    }

    /// <summary>An axis-aligned box: center and size scaled by the transform, around its position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }

        internal override float Intersect(Ray ray)
        {
            Vector3 c = transform.TransformPoint(center), s = Vector3.Scale(transform.lossyScale, size);
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] mid = { c.x, c.y, c.z }, half = { Math.Abs(s.x) / 2f, Math.Abs(s.y) / 2f, Math.Abs(s.z) / 2f };
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float min = mid[i] - half[i], max = mid[i] + half[i];
                if (d[i] == 0f)
                {
                    if (o[i] < min || o[i] > max) return -1f;
                    continue;
                }
                float t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            // A ray that starts inside the box does not hit it, as in the engine.
            return enter <= exit && enter >= 0f ? enter : -1f;
        }
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, ~(1 << IgnoreRaycastLayer));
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
                    hitInfo = new RaycastHit { collider = collider, point = ray.origin + ray.direction * t };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public struct LayerMask
    {
        internal static readonly string[] names = new string[32];

        static LayerMask() { ResetNames(); }

        internal static void ResetNames()
        {
            Array.Clear(names);
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        /// <summary>The bits of the named layers (Host.SetLayerName adds names); unknown names add nothing.</summary>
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
