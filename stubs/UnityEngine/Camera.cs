// Stand-in for UnityEngine's Camera (a pinhole projection over Screen), Physics raycasts against box and sphere
// colliders, and the scene components the plug-in touches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float farClipPlane { get; set; } = 1000;
        public int cullingMask { get; set; } = -1;
        public float aspect => pixelWidth / (float)pixelHeight;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        private float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3(0.5f + l.x / (z * TanHalf * aspect) / 2, 0.5f + l.y / (z * TanHalf) / 2, l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);

        public Ray ViewportPointToRay(Vector3 v)
        {
            var dir = new Vector3((v.x - 0.5f) * 2 * TanHalf * aspect, (v.y - 0.5f) * 2 * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }

        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var v = ScreenToViewportPoint(s);
            var dir = new Vector3((v.x - 0.5f) * 2 * TanHalf * aspect, (v.y - 0.5f) * 2 * TanHalf, 1);
            return transform.position + transform.rotation * (dir * s.z);
        }

        public void CopyFrom(Camera other)
        {
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            fieldOfView = other.fieldOfView;
            farClipPlane = other.farClipPlane;
            cullingMask = other.cullingMask;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
    }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>
        /// Layers other than 0 are named "LayerN" here; Unity gives the names set in the project,
        /// such as "Ignore Raycast" for layer 2.
        /// </summary>
        public static string LayerToName(int layer) => layer == 0 ? "Default" : "Layer" + layer;
        public static int NameToLayer(string name) => name == "Default" ? 0 : name.StartsWith("Layer") ? int.Parse(name.Substring(5)) : -1;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal virtual bool Cast(Ray ray, float radius, out float distance)
        {
            // A ray against the box grown by the radius.
            var b = bounds;
            var min = b.min - Vector3.one * radius;
            var max = b.max + Vector3.one * radius;
            float tmin = 0, tmax = float.MaxValue;
            for (var i = 0; i < 3; i++)
            {
                var o = i == 0 ? ray.origin.x : i == 1 ? ray.origin.y : ray.origin.z;
                var d = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
                var lo = i == 0 ? min.x : i == 1 ? min.y : min.z;
                var hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) { distance = 0; return false; }
                    continue;
                }
                var t1 = (lo - o) / d;
                var t2 = (hi - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            distance = tmin;
            return tmin <= tmax;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// This box is axis-aligned and unscaled, ignoring the transform's rotation and scale;
        /// Unity's BoxCollider turns and scales with its transform.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2);

        internal override bool Cast(Ray ray, float r, out float distance)
        {
            var c = bounds.center;
            var oc = ray.origin - c;
            var b = Vector3.Dot(oc, ray.direction);
            var q = oc.sqrMagnitude - (radius + r) * (radius + r);
            var disc = b * b - q;
            distance = disc < 0 ? 0 : Math.Max(0, -b - (float)Math.Sqrt(disc));
            return disc >= 0 && -b + Math.Sqrt(disc) >= 0;
        }
    }

    public class Rigidbody : Component
    {
        public void MoveRotation(Quaternion r) => transform.rotation = r;
    }

    public class CharacterController : Collider
    {
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hit) => Cast(ray, 0, float.MaxValue, DefaultRaycastLayers, out hit);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Cast(ray, 0, maxDistance, layerMask, out hit);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) =>
            Cast(new Ray(origin, direction), 0, maxDistance, layerMask, out hit);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) =>
            Cast(new Ray(origin, direction), radius, maxDistance, layerMask, out hit);

        private static bool Cast(Ray ray, float radius, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = default;
            var best = float.MaxValue;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                // A collider that contains the ray origin is hit here at distance 0; Unity's
                // Raycast and SphereCast skip such colliders.
                if (!c.Cast(ray, radius, out var d) || d > maxDistance || d >= best) continue;
                best = d;
                hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            }
            return hit.collider != null;
        }
    }
}
