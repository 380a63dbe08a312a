// Stand-in for the Unity engine (UnityEngine): plain physics — rigidbodies moved by forces, box and sphere
// colliders, ray and sphere casts, trigger/collision messages and particle hits. No collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public float maxAngularVelocity = 7f;
        public Vector3 centerOfMass;

        // Accelerations and velocity changes gathered since the last step.
        [NonSerialized] Vector3 accel, deltaV, angAccel, deltaW;

        /// <summary>
        /// This always sets the centre of mass back to the transform's origin; Unity instead
        /// recomputes it from the body's colliders, and it also works out the centre of mass from
        /// those colliders to begin with.
        /// </summary>
        public void ResetCenterOfMass() { centerOfMass = Vector3.zero; }

        Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        // Unity refuses a force or torque that is not finite: it logs an error and ignores the call.
        bool Refused(Vector3 v, string what)
        {
            if (float.IsFinite(v.x) && float.IsFinite(v.y) && float.IsFinite(v.z))
                return false;
            Debug.LogError("Rigidbody.Add" + what + "() asked to add " + v + " to '" + name + "'.");
            return true;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic || Refused(force, "Force"))
                return;
            switch (mode)
            {
                case ForceMode.Force: accel += force / mass; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: deltaV += force / mass; break;
                default: deltaV += force; break;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic || Refused(torque, "Torque"))
                return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse)
            {
                // divide by the inertia about the body's own axes
                Quaternion r = transform.rotation;
                Vector3 local = Quaternion.Inverse(r) * torque, inertia = Inertia();
                torque = r * new Vector3(local.x / inertia.x, local.y / inertia.y, local.z / inertia.z);
            }
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
                angAccel += torque;
            else
                deltaW += torque;
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        // Falls off linearly to nothing at radius; the push comes from below the centre by upwardsModifier.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 c = worldCenterOfMass;
            float dist = Vector3.Distance(c, explosionPosition);
            if (explosionRadius > 0f && dist > explosionRadius)
                return;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = (c - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(dir * explosionForce * scale, mode);
        }

        // Diagonal inertia from the body's own box or sphere collider; a unit one without.
        Vector3 Inertia()
        {
            // Only a collider on the body's own GameObject is used here, and one of any other
            // shape counts as none. Unity builds the inertia tensor from all of the body's
            // colliders, child colliders included.
            Collider c = GetComponent<Collider>();
            Vector3 s = transform.lossyScale;
            if (c is BoxCollider box)
            {
                Vector3 d = Vector3.Scale(box.size, s);
                d = Vector3.Scale(d, d) * (mass / 12f);
                return new Vector3(d.y + d.z, d.x + d.z, d.x + d.y);
            }
            if (c is SphereCollider sphere)
            {
                float r = sphere.WorldRadius();
                return Vector3.one * (0.4f * mass * r * r);
            }
            return Vector3.one * mass;
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                accel = deltaV = angAccel = deltaW = Vector3.zero;
                return;
            }
            velocity += deltaV + (accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity += deltaW + angAccel * dt;
            angularVelocity *= 1f / (1f + angularDrag * dt);
            angularVelocity = Vector3.ClampMagnitude(angularVelocity, maxAngularVelocity);
            accel = deltaV = angAccel = deltaW = Vector3.zero;

            // turn about the centre of mass, then move
            Vector3 c = worldCenterOfMass;
            float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
            {
                Quaternion turn = Quaternion.AngleAxis(angle, angularVelocity);
                transform.rotation = turn * transform.rotation;
                transform.position = c + turn * (transform.position - c);
            }
            transform.position += velocity * dt;
        }
    }

    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Bounds bounds
        {
            get
            {
                // A disabled collider, or one on an inactive object, has empty bounds.
                if (!enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 e = WorldExtents();
                Quaternion r = transform.rotation;
                Vector3 ax = r * Vector3.right * e.x, ay = r * Vector3.up * e.y, az = r * Vector3.forward * e.z;
                Vector3 half = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(WorldCenter(), half * 2f);
            }
        }

        internal virtual Vector3 WorldCenter() => transform.position;
        internal virtual Vector3 WorldExtents() => Vector3.zero;

        // Nearest entry of the ray into this shape; none when the origin is inside.
        internal virtual bool Cast(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
        {
            // oriented box: in the box's axes, slabs grown by inflate
            Quaternion r = transform.rotation, inv = Quaternion.Inverse(r);
            Vector3 e = WorldExtents() + Vector3.one * inflate;
            Vector3 o = inv * (origin - WorldCenter()), d = inv * dir;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, ei = i == 0 ? e.x : i == 1 ? e.y : e.z;
                if (Math.Abs(di) < 1e-8f)
                {
                    if (Math.Abs(oi) > ei)
                        return false;
                    continue;
                }
                float t1 = (-ei - oi) / di, t2 = (ei - oi) / di;
                if (t1 > t2)
                    (t1, t2) = (t2, t1);
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                }
                tMax = Math.Min(tMax, t2);
            }
            distance = tMin;
            if (axis < 0 || tMin > tMax || tMin < 0f)
                return false;
            float s = -Math.Sign(axis == 0 ? d.x : axis == 1 ? d.y : d.z);
            normal = r * (axis == 0 ? new Vector3(s, 0, 0) : axis == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s));
            return true;
        }

        // Closest point of this shape to p (p itself when inside).
        internal virtual Vector3 ClosestPoint(Vector3 p)
        {
            Quaternion r = transform.rotation;
            Vector3 e = WorldExtents(), l = Quaternion.Inverse(r) * (p - WorldCenter());
            l = new Vector3(Mathf.Clamp(l.x, -e.x, e.x), Mathf.Clamp(l.y, -e.y, e.y), Mathf.Clamp(l.z, -e.z, e.z));
            return WorldCenter() + r * l;
        }

        internal bool Overlaps(Collider other)
        {
            Bounds p = bounds, q = other.bounds;
            Vector3 gap = p.center - q.center, reach = p.extents + q.extents;
            if (Math.Abs(gap.x) > reach.x || Math.Abs(gap.y) > reach.y || Math.Abs(gap.z) > reach.z)
                return false;
            if (other is SphereCollider s)
                return (ClosestPoint(s.WorldCenter()) - s.WorldCenter()).sqrMagnitude <= s.WorldRadius() * s.WorldRadius();
            if (this is SphereCollider)
                return other.Overlaps(this);
            // two oriented boxes: separating axis test
            Vector3[] a = Axes(), b = other.Axes();
            Vector3 t = other.WorldCenter() - WorldCenter();
            var axes = new List<Vector3>(a.Concat(b));
            foreach (Vector3 u in a)
                foreach (Vector3 v in b)
                    axes.Add(Vector3.Cross(u, v));
            foreach (Vector3 n in axes)
            {
                if (n.sqrMagnitude < 1e-8f)
                    continue;
                float ra = a.Sum(u => Math.Abs(Vector3.Dot(u, n))), rb = b.Sum(v => Math.Abs(Vector3.Dot(v, n)));
                if (Math.Abs(Vector3.Dot(t, n)) > ra + rb)
                    return false;
            }
            return true;
        }

        Vector3[] Axes()
        {
            Quaternion r = transform.rotation;
            Vector3 e = WorldExtents();
            return new[] { r * Vector3.right * e.x, r * Vector3.up * e.y, r * Vector3.forward * e.z };
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 WorldCenter() => transform.TransformPoint(center);

        internal override Vector3 WorldExtents()
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 WorldCenter() => transform.TransformPoint(center);

        internal float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal override Vector3 WorldExtents() => Vector3.one * WorldRadius();

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = WorldCenter(), d = p - c;
            return d.magnitude <= WorldRadius() ? p : c + d.normalized * WorldRadius();
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
        {
            Vector3 c = WorldCenter(), oc = origin - c;
            float r = WorldRadius() + inflate, b = Vector3.Dot(oc, dir), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            distance = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
            normal = Vector3.zero;
            if (q <= 0f || disc < 0f || distance < 0f)
                return false;
            normal = (origin + dir * distance - c).normalized;
            return true;
        }
    }

    public partial struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
    }

    public partial struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;

        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider == null ? null : rigidbody != null ? rigidbody.transform : collider.transform;
    }

    public partial class Collision
    {
        public Collider collider;

        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
        public GameObject gameObject => transform.gameObject;
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = Cast(origin, direction, 0f, maxDistance, layerMask, true);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // Colliders the sphere already touches at the start come first, with distance 0 and point zero.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask, true);
        }

        static IEnumerable<Collider> Live() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled);

        static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool triggers)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && !triggers)
                    continue;
                if (radius > 0f && (c.ClosestPoint(origin) - origin).sqrMagnitude <= radius * radius)
                    hits.Add(new RaycastHit { collider = c, normal = -dir });
                else if (c.Cast(origin, dir, radius, out float d, out Vector3 n) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, normal = n, point = c.ClosestPoint(origin + dir * d) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static void Send(Collider c, string message, object arg)
        {
            c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // One fixed step: move the bodies, then tell pairs that start, keep or stop touching, then particle hits.
        internal static void Step()
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                rb.Integrate(Time.fixedDeltaTime);

            Collider[] all = Live().ToArray();
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra == rb || !a.Overlaps(b))
                        continue;
                    // Solid contacts need a body that is not kinematic, as in Unity.
                    if (!a.isTrigger && !b.isTrigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic))
                        continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now[key] = a.isTrigger || b.isTrigger;
                }
            var old = touching;
            touching = now;
            foreach (var pair in now)
            {
                (Collider a, Collider b) = pair.Key;
                bool stay = old.ContainsKey(pair.Key);
                // Solid pairs get only OnCollisionEnter, on the step they first overlap. Unity
                // also sends OnCollisionStay on every step the pair stays in contact and
                // OnCollisionExit once they separate, but this stub never sends either.
                if (pair.Value)
                {
                    Send(a, stay ? "OnTriggerStay" : "OnTriggerEnter", b);
                    Send(b, stay ? "OnTriggerStay" : "OnTriggerEnter", a);
                }
                else if (!stay)
                {
                    Send(a, "OnCollisionEnter", new Collision { collider = b });
                    Send(b, "OnCollisionEnter", new Collision { collider = a });
                }
            }
            // pairs that moved apart while both still take part
            foreach (var pair in old)
            {
                (Collider a, Collider b) = pair.Key;
                if (pair.Value && !now.ContainsKey(pair.Key) && all.Contains(a) && all.Contains(b))
                {
                    Send(a, "OnTriggerExit", b);
                    Send(b, "OnTriggerExit", a);
                }
            }

            foreach (ParticleSystem ps in Object.FindObjectsOfType<ParticleSystem>())
            {
                if (!ps.emission.enabled)
                    continue;
                // Particle hits are modelled as one ray per step from the system's position along
                // its forward axis, on all layers and ignoring triggers, whenever emission is on.
                // In Unity, each particle collides on its own, and messages come only from the
                // collision module with its collision messages setting turned on.
                RaycastHit hit = Cast(ps.transform.position, ps.transform.forward, 0f, float.PositiveInfinity, ~0, false).FirstOrDefault();
                if (hit.collider == null)
                    continue;
                Send(hit.collider, "OnParticleCollision", ps.gameObject);
                ps.gameObject.SendMessage("OnParticleCollision", hit.collider.gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
