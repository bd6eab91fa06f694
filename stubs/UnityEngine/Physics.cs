// Stand-in for Unity's physics, plain and without collision response: colliders are spheres
// (BoxCollider an axis-aligned box), rigidbodies move by their velocity, and a new overlap sends
// OnTriggerEnter or OnCollisionEnter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public Transform transform;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public float radius = 0.5f;
        public bool enabled = true;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The centres of the spheres the collider is made of.
        internal virtual Vector3[] Cores() { return new[] { transform.position }; }

        internal virtual Vector3 ClosestPoint(Vector3 p)
        {
            return Cores().Select(c => (p - c).magnitude <= radius ? p : c + (p - c).normalized * radius).OrderBy(q => (q - p).magnitude).First();
        }
        internal bool Contains(Vector3 p) { return (ClosestPoint(p) - p).magnitude < 1e-4f; }

        // Distance along the ray to the surface, or -1 when the ray misses.
        internal virtual float Hit(Ray ray)
        {
            float[] hits = Cores().Select(c => Hit(ray, c)).Where(t => t >= 0f).ToArray();
            return hits.Length == 0 ? -1f : hits.Min();
        }

        private float Hit(Ray ray, Vector3 center)
        {
            Vector3 oc = ray.origin - center;
            float b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - radius * radius;
            float disc = b * b - c;
            if (disc < 0f) return -1f;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0f ? t : -1f;
        }
    }

    public class SphereCollider : Collider { }
    // An upright capsule of the given height, made of three spheres.
    public class CapsuleCollider : Collider
    {
        public float height = 2f;
        internal override Vector3[] Cores()
        {
            Vector3 c = transform.position, h = Vector3.up * Math.Max(0f, height / 2f - radius);
            return new[] { c - h, c, c + h };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = transform.position, h = size / 2f;
            return new Vector3(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y), Mathf.Clamp(p.z, c.z - h.z, c.z + h.z));
        }
        internal override float Hit(Ray ray)
        {
            Vector3 c = transform.position, h = size / 2f;
            float near = float.MinValue, far = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { c.x - h.x, c.y - h.y, c.z - h.z }, hi = { c.x + h.x, c.y + h.y, c.z + h.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return -1f; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0f ? near : -1f;
        }
    }

    public class WheelCollider : Collider
    {
        /// <summary>
        /// This gives the collider's own transform pose, while Unity's wheel pose also includes
        /// suspension travel, steering and spin.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public bool freezeRotation;
        public float mass = 1f;
        public float drag;
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// Unity accumulates forces and applies them during the next physics step. Here the
        /// velocity changes at once, and Force and Acceleration use the length of the last step.
        /// Rotation and angular velocity are never touched.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Physics.step;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (dt / mass); break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        /// <summary>
        /// With a radius of zero, Unity applies the full force however far away the body is; here a
        /// body at any distance gets nothing.
        /// </summary>
        public void AddExplosionForce(float force, Vector3 position, float radius)
        {
            Vector3 d = transform.position - position;
            if (d.magnitude > radius) return;
            AddForce(d.normalized * force * (1f - d.magnitude / radius), ForceMode.Force);
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        internal static float step = 0.02f;
        private static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        private static Collider[] Active()
        {
            return Engine.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            var ray = new Ray(origin, direction);
            hit = new RaycastHit();
            float best = maxDistance;
            foreach (Collider c in Active())
            {
                if (c.Contains(origin)) continue;
                float t = c.Hit(ray);
                if (t < 0f || t > best) continue;
                best = t;
                hit = new RaycastHit { point = ray.origin + ray.direction * t, distance = t, collider = c };
            }
            return hit.collider != null;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance);
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            return Raycast(ray.origin, ray.direction, out hit, maxDistance);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Active().Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();
        }

        private static bool Overlap(Collider a, Collider b)
        {
            if (a is BoxCollider && b is BoxCollider)
            {
                Vector3 d = a.transform.position - b.transform.position, s = (((BoxCollider)a).size + ((BoxCollider)b).size) / 2f;
                return Math.Abs(d.x) <= s.x && Math.Abs(d.y) <= s.y && Math.Abs(d.z) <= s.z;
            }
            if (a is BoxCollider) { Collider t = a; a = b; b = t; }
            return a.Cores().Any(center => (b.ClosestPoint(center) - center).magnitude <= a.radius);
        }

        internal static void Step(float dt)
        {
            step = dt;
            foreach (Rigidbody body in Engine.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += gravity * dt;
                body.velocity = body.velocity * (1f / (1f + body.drag * dt));
                body.transform.position += body.velocity * dt;
            }
            Collider[] colliders = Active();
            foreach (Collider c in colliders.Where(c => !c.isTrigger && c.attachedRigidbody != null && !c.attachedRigidbody.isKinematic)) Rest(c, colliders);
            var now = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Pairs under the same root are skipped even when each has its own rigidbody,
                    // whereas Unity still lets separate rigidbodies in one hierarchy collide.
                    if (a.transform.root == b.transform.root || (a.attachedRigidbody == null && b.attachedRigidbody == null)) continue;
                    if (Overlap(a, b)) now.Add(Tuple.Create(a, b));
                }
            // Only the enter messages are sent here; Unity also sends Stay and Exit messages for
            // triggers and collisions.
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToArray())
            {
                Collider a = pair.Item1, b = pair.Item2;
                if (!a || !b) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                    continue;
                }
                Vector3 va = a.attachedRigidbody == null ? Vector3.zero : a.attachedRigidbody.velocity;
                Vector3 vb = b.attachedRigidbody == null ? Vector3.zero : b.attachedRigidbody.velocity;
                Send(a, "OnCollisionEnter", new Collision { relativeVelocity = vb - va, transform = b.transform });
                Send(b, "OnCollisionEnter", new Collision { relativeVelocity = va - vb, transform = a.transform });
            }
            touching = now;
        }

        // The one response the stand-in has: a body is held out of colliders that have no rigidbody,
        // so players, props and vehicles stand on the ground.
        private static void Rest(Collider c, Collider[] colliders)
        {
            Rigidbody body = c.attachedRigidbody;
            foreach (Collider ground in colliders.Where(g => !g.isTrigger && g.attachedRigidbody == null))
            {
                Vector3 center = c.Cores().OrderBy(x => (ground.ClosestPoint(x) - x).magnitude).First();
                float reach = c is BoxCollider ? ((BoxCollider)c).size.y / 2f : c.radius;
                Vector3 p = ground.ClosestPoint(center), d = center - p;
                if (d.magnitude >= reach) continue;
                Vector3 n = d.magnitude > 1e-4f ? d.normalized : Vector3.up;
                body.transform.position += n * (reach - d.magnitude);
                float into = Vector3.Dot(body.velocity, n);
                if (into < 0f) body.velocity -= n * into;
            }
        }

        private static void Send(Collider c, string method, object arg)
        {
            var targets = new List<GameObject> { c.gameObject };
            Rigidbody body = c.attachedRigidbody;
            if (body != null && body.gameObject != c.gameObject) targets.Add(body.gameObject);
            // Only running behaviours are called, whereas Unity also delivers collision and
            // trigger messages to disabled MonoBehaviours.
            foreach (GameObject go in targets)
                foreach (Behaviour b in go.components.OfType<Behaviour>().Where(x => x.running).ToArray()) Engine.Call(b, method, new[] { arg });
        }
    }
}
