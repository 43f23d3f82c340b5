// Stand-in for the Unity engine's physics: ray and sphere queries against box colliders, rigid
// bodies that move by their velocity each fixed step, wheel colliders that feel the ground by a ray,
// and the collision data that the host hands to OnCollisionEnter. No contacts, gravity or tyre forces
// are solved: the host moves bodies and reports crashes.
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>The Rigidbody on this object or its nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb) return rb;
                }
                return null;
            }
        }
    }

    /// <summary>A box of size around center, in its transform's space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>Distance along the ray to the box; a ray that starts inside does not hit it.</summary>
        internal bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance)
        {
            distance = 0;
            Vector3 o = transform.InverseTransformPoint(origin) - center;
            Vector3 d = transform.InverseTransformPoint(origin + direction) - center - o;
            Vector3 half = size / 2f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { half.x, half.y, half.z };
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ds[i]) < 1e-9f)
                {
                    if (Mathf.Abs(os[i]) > hs[i]) return false;
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0f || near > maxDistance) return false;
            distance = near;
            return true;
        }

        internal bool Overlaps(Vector3 point, float radius)
        {
            Vector3 local = transform.InverseTransformPoint(point) - center;
            Vector3 half = size / 2f;
            Vector3 closest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return Vector3.Distance(transform.TransformPoint(closest + center), point) <= radius;
        }
    }

    public struct WheelHit
    {
        public Vector3 point;
    }

    /// <summary>Keeps the torques it is given; feels the ground by a ray down radius + suspensionDistance.</summary>
    public class WheelCollider : Collider
    {
        /// <summary>
        /// Nothing here turns these torques into force, whereas Unity's WheelCollider uses them to
        /// drive and brake the attached Rigidbody.
        /// </summary>
        public float motorTorque;
        public float brakeTorque;
        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;

        public bool isGrounded => GetGroundHit(out _);

        public bool GetGroundHit(out WheelHit hit)
        {
            // Only the point is filled, whereas Unity's WheelHit also gives the collider, normal,
            // suspension force and slips.
            hit = default;
            if (!Physics.Raycast(transform.position, -transform.up, out RaycastHit rayHit, radius + suspensionDistance)) return false;
            hit.point = rayHit.point;
            return true;
        }
    }

    public struct ContactPoint
    {
        public Collider thisCollider;
        public Collider otherCollider;
        public ContactPoint(Collider thisCollider, Collider otherCollider) { this.thisCollider = thisCollider; this.otherCollider = otherCollider; }
    }

    public class Collision
    {
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
        public Collision(ContactPoint[] contacts, Vector3 relativeVelocity) { this.contacts = contacts; this.relativeVelocity = relativeVelocity; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float mass = 1f;
        public Vector3 centerOfMass;
        Vector3 force, torque;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        public void AddForce(Vector3 f) => force += f;

        public void AddForceAtPosition(Vector3 f, Vector3 at)
        {
            force += f;
            torque += Vector3.Cross(at - worldCenterOfMass, f);
        }

        /// <summary>Forces change the velocities (unit inertia per unit mass); each body then moves by them.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Engine.components.OfType<Rigidbody>().Where(r => r && r.gameObject.activeInHierarchy).ToArray())
            {
                if (!rb.isKinematic)
                {
                    rb.velocity += rb.force / rb.mass * dt;
                    // Spin is never damped here, whereas Unity's Rigidbody slows it by angular
                    // drag, 0.05 by default.
                    rb.angularVelocity += rb.torque / rb.mass * dt;
                    rb.transform.position += rb.velocity * dt;
                    float degrees = rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                    if (degrees > 0f) rb.transform.rotation = Quaternion.AngleAxis(degrees, rb.angularVelocity) * rb.transform.rotation;
                }
                rb.force = rb.torque = Vector3.zero;
            }
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest enabled box collider of an active object on the mask's layers.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            bool hit = false;
            // Only box colliders are tested, whereas Unity's raycast also hits sphere, capsule,
            // mesh and other collider types.
            foreach (BoxCollider box in Boxes(layerMask))
                if (box.Raycast(origin, dir, maxDistance, out float d) && (!hit || d < hitInfo.distance))
                {
                    hit = true;
                    hitInfo = new RaycastHit { collider = box, distance = d, point = origin + dir * d };
                }
            return hit;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            Boxes(layerMask).Any(box => box.Overlaps(position, radius));

        static BoxCollider[] Boxes(int layerMask) =>
            Engine.components.OfType<BoxCollider>().Where(b => b && b.enabled && b.gameObject.activeInHierarchy && (layerMask & (1 << b.gameObject.layer)) != 0).ToArray();
    }
}
