// Stand-in for Unity's cameras and physics: a pinhole Camera over the Screen, sphere and box colliders,
// Physics.Raycast, LayerMask, Rigidbody (a plain holder) and RectTransformUtility.
using System;
using EngineStub;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        /// <summary>
        /// A fixed table of ten slots stands in for the project's layer settings, which Unity reads
        /// instead. Only Default, UI, GyroLayer and Map are known, at layers 0, 5, 8 and 9; any
        /// other name gives -1.
        /// </summary>
        static readonly string[] Names = { "Default", null, null, null, null, "UI", null, null, "GyroLayer", "Map" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(Names, layerName); }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        /// <summary>
        /// Always the collider's own transform, unlike Unity, which gives the transform of the
        /// attached Rigidbody when there is one.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public abstract class Collider : Behaviour
    {
        public Vector3 center;
        /// <summary>The distance along the ray to the surface, or -1 (no hit, or the origin inside).</summary>
        internal abstract float Hit(Ray ray);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Hit(Ray ray)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 oc = ray.origin - transform.TransformPoint(center);
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
            if (c <= 0) return -1;
            float disc = b * b - c;
            if (disc < 0) return -1;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0 ? t : -1;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override float Hit(Ray ray)
        {
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (ray.origin - transform.TransformPoint(center)), d = inv * ray.direction;
            Vector3 h = Vector3.Scale(size, transform.lossyScale) / 2;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float hi = Math.Abs(h[i]);
                if (Math.Abs(d[i]) < 1e-9f) { if (Math.Abs(o[i]) > hi) return -1; continue; }
                float t1 = (-hi - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near > 0 ? near : -1;
        }
    }

    /// <summary>A plain holder: nothing moves by itself.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
        public Vector3 velocity;
        /// <summary>
        /// The force is added straight to velocity, with no mass, force mode or time step, and
        /// velocity never moves the body, unlike Unity's default ForceMode.Force.
        /// </summary>
        public void AddForce(Vector3 force) { velocity += force; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest hit among the active colliders of active objects.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Hit(ray);
                if (t < 0 || t > best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) };
            }
            return hitInfo.collider != null;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
    }

    /// <summary>A pinhole camera looking along transform.forward; fieldOfView is vertical, over Screen's pixels.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The first active, enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float Focal { get { return Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 d = new Vector3(pos.x - Screen.width / 2f, pos.y - Screen.height / 2f, Focal);
            return new Ray(transform.position, transform.rotation * d);
        }
        /// <summary>z: the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3(Screen.width / 2f + Focal * l.x / z, Screen.height / 2f + Focal * l.y / z, l.z);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Plain: UI positions are pixels from the screen's centre, so the point less the centre and the rect's position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.position;
            localPoint = new Vector2(screenPoint.x - Screen.width / 2f - p.x, screenPoint.y - Screen.height / 2f - p.y);
            // Always true, unlike Unity, which returns false when the screen point cannot be
            // projected onto the rect's plane.
            return true;
        }
    }
}
