// Stand-in of the Unity engine's physics: rigidbodies, sphere and axis-aligned box colliders,
// contacts with their messages, triggers and raycasts. Plain and small; not PhysX.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public float mass = 1;
        private bool kinematic;
        [NonSerialized] internal Vector3 force;

        // A body made kinematic stops.
        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                kinematic = value;
                if (value)
                {
                    velocity = Vector3.zero;
                }
            }
        }

        public void AddForce(Vector3 force)
        {
            this.force += force;
        }

        // Pushes away from the position, full at the centre and nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (distance < explosionRadius)
            {
                force += (distance > 1e-4f ? away / distance : Vector3.up) * explosionForce * (1 - distance / explosionRadius);
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }
    }

    public class SphereCollider : Collider
    {
        /// <summary>
        /// Unlike Unity's sphere collider, there is no center offset, so the sphere always sits on
        /// the transform's position.
        /// </summary>
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    // Axis-aligned: the rotation is not applied.
    public class BoxCollider : Collider
    {
        /// <summary>
        /// Unity's box collider turns with its object, but this one keeps its faces on the world
        /// axes whatever the rotation.
        /// </summary>
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal Vector3 Min
        {
            get { return transform.TransformPoint(center) - HalfSize; }
        }

        internal Vector3 Max
        {
            get { return transform.TransformPoint(center) + HalfSize; }
        }

        private Vector3 HalfSize
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale) / 2;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            }
        }
    }

    public class Collision
    {
        /// <summary>
        /// Carries only the other collider, while Unity's Collision also gives contact points,
        /// relative velocity and the rigidbody.
        /// </summary>
        public Collider collider;

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public Transform transform
        {
            get { Rigidbody body = collider.attachedRigidbody; return body is null ? collider.transform : body.transform; }
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Unity's hit also reports normal and distance, but here only point and collider are set.
        /// </summary>
        public Vector3 point;
        public Collider collider;

        public Transform transform
        {
            get { return collider?.transform; }
        }
    }

    public static class LayerMask
    {
        private static readonly List<string> names = new List<string>();

        // User layers are given out from 8 up, one a name.
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name that the project has not set up. Here any new name gets
            // the next layer, in the order of first use.
            if (!names.Contains(layerName))
            {
                names.Add(layerName);
            }
            return 8 + names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Fixed here, whereas Unity's Physics.gravity can be set.
        /// </summary>
        private static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        private const float Touching = 0.01f;

        private static List<Collider> Live()
        {
            return Player.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();
        }

        private static Vector3 Center(Collider c)
        {
            return c is BoxCollider box ? (box.Min + box.Max) / 2 : c.transform.position;
        }

        // Depth of overlap (negative: apart) and the normal from a to b.
        private static bool Overlap(Collider a, Collider b, out Vector3 normal, out float depth)
        {
            normal = Vector3.up;
            depth = -1;
            // No branch handles two boxes, so depth stays -1 and box against box never collides,
            // unlike Unity.
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                Vector3 d = b.transform.position - a.transform.position;
                float m = d.magnitude;
                normal = m > 1e-5f ? d / m : Vector3.up;
                depth = sa.WorldRadius + sb.WorldRadius - m;
            }
            else if (a is BoxCollider && b is SphereCollider)
            {
                bool hit = Overlap(b, a, out normal, out depth);
                normal = -normal;
                return hit;
            }
            else if (a is SphereCollider sphere && b is BoxCollider box)
            {
                Vector3 c = sphere.transform.position;
                Vector3 min = box.Min;
                Vector3 max = box.Max;
                Vector3 p = new Vector3(Math.Clamp(c.x, min.x, max.x), Math.Clamp(c.y, min.y, max.y), Math.Clamp(c.z, min.z, max.z));
                Vector3 d = p - c;
                float m = d.magnitude;
                if (m > 1e-5f)
                {
                    normal = d / m;
                    depth = sphere.WorldRadius - m;
                }
                else
                {
                    // The centre is inside: leave by the nearest face.
                    float[] exits = { c.x - min.x, max.x - c.x, c.y - min.y, max.y - c.y };
                    int i = Array.IndexOf(exits, exits.Min());
                    normal = new[] { Vector3.right, -Vector3.right, Vector3.up, Vector3.down }[i];
                    depth = sphere.WorldRadius + exits[i];
                }
            }
            return depth > -Touching;
        }

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in Player.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).ToList())
            {
                if (!body.isKinematic)
                {
                    body.velocity += ((body.useGravity ? gravity : Vector3.zero) + body.force / body.mass) * dt;
                    body.transform.position += body.velocity * dt;
                }
                body.force = Vector3.zero;
            }
            List<Collider> live = Live();
            Rigidbody[] bodies = live.Select(c => c.attachedRigidbody).ToArray();
            var touching = new HashSet<(Collider, Collider)>();
            var triggers = new List<(Collider, Collider)>();
            for (int pass = 0; pass < 4; pass++)
            {
                for (int i = 0; i < live.Count; i++)
                {
                    for (int j = i + 1; j < live.Count; j++)
                    {
                        Collider a = live[i];
                        Collider b = live[j];
                        Rigidbody ra = bodies[i];
                        Rigidbody rb = bodies[j];
                        if ((ra is null && rb is null) || ReferenceEquals(ra, rb) || !Overlap(a, b, out Vector3 n, out float depth))
                        {
                            continue;
                        }
                        if (a.isTrigger || b.isTrigger)
                        {
                            if (pass == 0 && depth > 0)
                            {
                                triggers.Add((a, b));
                            }
                            continue;
                        }
                        bool dynA = !(ra is null) && !ra.isKinematic;
                        bool dynB = !(rb is null) && !rb.isKinematic;
                        if (!dynA && !dynB)
                        {
                            continue;
                        }
                        touching.Add((a, b));
                        float shareA = dynA ? (dynB ? 0.5f : 1f) : 0f;
                        if (depth > 0)
                        {
                            if (dynA)
                            {
                                ra.transform.position -= n * depth * shareA;
                            }
                            if (dynB)
                            {
                                rb.transform.position += n * depth * (1 - shareA);
                            }
                        }
                        // Remove the speed at which they approach each other.
                        float approach = Vector3.Dot((dynB ? rb.velocity : Vector3.zero) - (dynA ? ra.velocity : Vector3.zero), n);
                        if (approach < 0)
                        {
                            if (dynA)
                            {
                                ra.velocity += n * approach * shareA;
                            }
                            if (dynB)
                            {
                                rb.velocity -= n * approach * (1 - shareA);
                            }
                        }
                    }
                }
            }
            var before = contacts;
            contacts = touching;
            // Only Enter and Stay are sent, and there is no OnCollisionExit. Triggers get only
            // OnTriggerStay, never the OnTriggerEnter or OnTriggerExit that Unity sends.
            foreach ((Collider a, Collider b) in touching)
            {
                string message = before.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter";
                Tell(a, message, new Collision { collider = b });
                Tell(b, message, new Collision { collider = a });
            }
            foreach ((Collider a, Collider b) in triggers)
            {
                Tell(a, "OnTriggerStay", b);
                Tell(b, "OnTriggerStay", a);
            }
        }

        // To the collider's own object, and to its rigidbody's object where that is another.
        private static void Tell(Collider c, string message, object arg)
        {
            if (!c.gameObject.activeInHierarchy)
            {
                return;
            }
            Player.SendMessage(c.gameObject, message, arg);
            Rigidbody body = c.attachedRigidbody;
            if (!(body is null) && body.gameObject != c.gameObject)
            {
                Player.SendMessage(body.gameObject, message, arg);
            }
        }

        // Nearest enabled collider on an active object whose layer is in the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (Collider c in Live().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                float t = Distance(ray, c);
                if (t >= 0 && t <= best)
                {
                    best = t;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * t, collider = c };
                }
            }
            return !(hitInfo.collider is null);
        }

        // Distance along the ray to the collider's surface; -1 when missed or starting inside.
        private static float Distance(Ray ray, Collider c)
        {
            if (c is SphereCollider s)
            {
                Vector3 m = ray.origin - s.transform.position;
                float r = s.WorldRadius;
                float b = Vector3.Dot(m, ray.direction);
                float q = Vector3.Dot(m, m) - r * r;
                float disc = b * b - q;
                if (q <= 0 || b > 0 || disc < 0)
                {
                    return -1;
                }
                return -b - (float)Math.Sqrt(disc);
            }
            BoxCollider box = (BoxCollider)c;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { box.Min.x, box.Min.y, box.Min.z };
            float[] hi = { box.Max.x, box.Max.y, box.Max.z };
            float near = 0;
            float far = float.MaxValue;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                inside &= o[i] > lo[i] && o[i] < hi[i];
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return -1;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return inside || near > far ? -1 : near;
        }
    }
}
