// Stand-in of Unity's physics queries (Physics, colliders, CharacterController, LayerMask, Ray, RaycastHit): colliders are spheres,
// boxes or upright capsules around their transform; queries, blocked moves and OnTriggerEnter are computed from those shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers and the user layers the game names (CapturePoint's literal mask 256 is "Player").
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Player", "Minion" };
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        [NonSerialized] HashSet<Collider> touching;

        internal Vector3 Center => transform.TransformPoint(center);
        // The point of this shape nearest to p (p itself when inside).
        internal abstract Vector3 ClosestPoint(Vector3 p);
        internal float Gap(Vector3 p) => (ClosestPoint(p) - p).magnitude;

        // A trigger sends OnTriggerEnter to its own scripts and, if the other is no trigger, to the other's, when they start to touch.
        void LateUpdate()
        {
            if (!isTrigger || !enabled) { touching = null; return; }
            var now = new HashSet<Collider>(Physics.Live(~0).Where(c => c.gameObject != gameObject && Physics.Touch(this, c)));
            foreach (var c in now)
                if (touching == null || !touching.Contains(c)) { Physics.Tell(this, c); if (!c.isTrigger) Physics.Tell(c, this); }
            touching = now;
        }
        void OnDisable() => touching = null;
    }

    public sealed class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 s = transform.lossyScale, c = Center, d = p - c;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return d.magnitude <= r ? p : c + d.normalized * r;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p) - center, h = size * 0.5f;
            Vector3 q = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return q == l ? p : transform.TransformPoint(q + center);
        }
    }

    public sealed class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 velocity { get; private set; }
        public bool isGrounded => true;

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 s = transform.lossyScale, c = Center;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)), half = Mathf.Max(0f, height * 0.5f * Mathf.Abs(s.y) - r);
            Vector3 axis = c + Vector3.up * Mathf.Clamp(p.y - c.y, -half, half), d = p - axis;
            return d.magnitude <= r ? p : axis + d.normalized * r;
        }

        // Moves the transform by motion, stopping short of the first solid collider it would run into (those it already touches don't block).
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            Vector3 start = transform.position;
            var solid = Physics.Live(~0).Where(c => c.gameObject != gameObject && !c.isTrigger && !Physics.Touch(this, c)).ToList();
            var flags = CollisionFlags.None;
            int steps = Mathf.Max(1, Mathf.CeilToInt(motion.magnitude / Mathf.Max(0.05f, radius * 0.5f)));
            for (int k = 1; k <= steps; k++)
            {
                transform.position = start + motion * ((float)k / steps);
                if (!solid.Any(c => Physics.Touch(this, c))) continue;
                float lo = (k - 1f) / steps, hi = (float)k / steps;
                for (int i = 0; i < 12; i++)
                {
                    float mid = (lo + hi) * 0.5f;
                    transform.position = start + motion * mid;
                    if (solid.Any(c => Physics.Touch(this, c))) hi = mid; else lo = mid;
                }
                transform.position = start + motion * lo;
                flags = CollisionFlags.Sides;
                break;
            }
            velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return flags;
        }

        // Moves at speed (per second, vertical part ignored) for this frame; the stand-in's ground is wherever the character stands.
        public bool SimpleMove(Vector3 speed)
        {
            Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
            return isGrounded;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        internal static IEnumerable<Collider> Live(int layerMask) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        // Whether two shapes touch: alternate projections between them meet in a common point.
        internal static bool Touch(Collider a, Collider b)
        {
            Vector3 p = a.Center;
            for (int i = 0; i < 24; i++)
            {
                Vector3 q = b.ClosestPoint(p), r = a.ClosestPoint(q);
                if ((q - r).sqrMagnitude < 1e-8f) return true;
                if ((r - p).sqrMagnitude < 1e-10f) return false;
                p = r;
            }
            return false;
        }

        internal static void Tell(Collider receiver, Collider other)
        {
            foreach (var mb in receiver.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnTriggerEnter", other);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) =>
            Live(layerMask).Where(c => c.Gap(position) <= radius).ToArray();

        // Marches along the ray by each shape's distance; a ray starting inside a collider does not hit it.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (var c in Live(layerMask))
            {
                if (c.Gap(ray.origin) < 1e-4f) continue;
                float t = 0f;
                for (int i = 0; i < 64 && t <= maxDistance && t < hitInfo.distance; i++)
                {
                    float d = c.Gap(ray.GetPoint(t));
                    if (d < 1e-4f) { hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c }; break; }
                    t += d;
                }
            }
            return hitInfo.collider != null;
        }
    }
}
