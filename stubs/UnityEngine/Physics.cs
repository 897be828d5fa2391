// Stand-in of the Unity engine (UnityEngine): colliders, rigidbodies and physics settings. Bodies fall and move;
// contacts are found between the colliders' enclosing spheres, without any collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }
    public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Multiply = 1, Maximum = 3 }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class PhysicMaterial : Object
    {
        internal PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }

        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public class Collider : Component
    {
        PhysicMaterial mat;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // As in Unity, a collider without a material answers one of its own.
        public PhysicMaterial material
        {
            get { return mat ?? (mat = new PhysicMaterial("Default (Instance)")); }
            set { mat = value; }
        }

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Rigidbody : Component
    {
        Vector3 accel;
        /// <summary>
        /// Only Sleep sets this, and AddForce and WakeUp clear it, so a body here never falls
        /// asleep on its own, unlike Unity, which puts a body to sleep once it comes nearly to
        /// rest.
        /// </summary>
        bool sleeping;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

        // Force and Acceleration act over the next step; Impulse and VelocityChange change the velocity at once.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            sleeping = false;
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: accel = accel + force * (1f / m); break;
                case ForceMode.Acceleration: accel = accel + force; break;
                case ForceMode.Impulse: velocity = velocity + force * (1f / m); break;
                case ForceMode.VelocityChange: velocity = velocity + force; break;
            }
        }

        public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; accel = Vector3.zero; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() { return sleeping; }

        // One physics step, called by the frame loop at each FixedUpdate.
        internal void Step(float dt)
        {
            if (isKinematic || sleeping) { accel = Vector3.zero; return; }
            Vector3 a = accel;
            accel = Vector3.zero;
            if (useGravity) a = a + Physics.gravity;
            Vector3 v = velocity + a * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            velocity = v;
            Transform t = transform;
            t.position = t.position + v * dt;

            Vector3 w = angularVelocity;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            float speed = w.magnitude;
            if (speed > 1e-6f)
            {
                // Rotation by speed*dt radians about w, as a quaternion.
                double half = speed * dt * 0.5;
                float s = (float)System.Math.Sin(half) / speed;
                Quaternion q = Quaternion.identity;
                q.x = w.x * s; q.y = w.y * s; q.z = w.z * s; q.w = (float)System.Math.Cos(half);
                t.rotation = q * t.rotation;
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        static List<(Collider, Collider)> s_Touching = new List<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // The nearest collider on the layer mask whose enclosing sphere the ray meets within the distance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float nearest = distance;
            foreach (Collider c in Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector3 to = Centre(c) - ray.origin;
                float along = Vector3.Dot(to, ray.direction), r = Radius(c);
                float d2 = to.sqrMagnitude - along * along;
                if (d2 > r * r) continue;
                float half = Mathf.Sqrt(r * r - d2), at = along - half;
                if (at < 0f) at = along + half;
                if (at < 0f || at > nearest) continue;
                nearest = at;
                hitInfo.collider = c;
            }
            return hitInfo.collider != null;
        }

        // Each fixed step, after the bodies move: the pairs that begin or stop touching get their enter and exit messages,
        // each pair as it is found (a message may reparent, move or destroy what the next pairs hold).
        internal static void Contacts()
        {
            // Only Enter and Exit messages are sent here, so no OnCollisionStay or OnTriggerStay
            // reaches the scripts, whereas Unity sends a Stay message on each fixed step while a
            // pair keeps touching.
            Collider[] live = Live();
            var touching = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    if (!Active(live[i]) || !Active(live[j]) || !Meet(live[i], live[j])) continue;
                    touching.Add((live[i], live[j]));
                    if (!s_Touching.Contains((live[i], live[j]))) Send(live[i], live[j], "Enter");
                }
            live = Live();
            foreach (var (a, b) in s_Touching.Except(touching).Where(p => live.Contains(p.Item1) && live.Contains(p.Item2)).ToArray()) Send(a, b, "Exit");
            s_Touching = touching;
        }

        internal static void Reset() { s_Touching.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

        static Collider[] Live() { return Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(Active).ToArray(); }

        // Enabled on an active object, and not on its way out (a collider or object destroyed this frame has left the physics).
        static bool Active(Collider c)
        {
            // Radius gives a MeshCollider 0, so this test leaves out every mesh collider: in this
            // stub a mesh collider is never hit by Raycast and never touches anything, while in
            // Unity it takes part in both.
            return c && c.enabled && c.gameObject.activeInHierarchy && !Engine.Destroying(c) && !Engine.Destroying(c.gameObject) && Radius(c) > 0f;
        }

        // Colliders of one body don't meet: the same Rigidbody, or one object inside the other's hierarchy.
        static bool Meet(Collider a, Collider b)
        {
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            if ((ra != null && ra == rb) || a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform)) return false;
            if (a.isTrigger || b.isTrigger ? ra == null && rb == null
                : (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) return false;
            float r = Radius(a) + Radius(b);
            return (Centre(a) - Centre(b)).sqrMagnitude <= r * r;
        }

        static void Send(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            foreach (var (to, other) in new[] { (a, b), (b, a) })
            {
                string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
                object arg = trigger ? (object)other : new Collision(other);
                to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
                Rigidbody body = to.attachedRigidbody;
                if (body != null && body.gameObject != to.gameObject) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        static Vector3 Centre(Collider c)
        {
            Vector3 centre = c is SphereCollider s ? s.center : c is BoxCollider b ? b.center : c is CapsuleCollider k ? k.center : Vector3.zero;
            return c.transform.TransformPoint(centre);
        }

        // The radius of the sphere that encloses the collider's shape (a mesh collider has none here).
        static float Radius(Collider c)
        {
            Vector3 s = c.transform.lossyScale;
            float scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            if (c is SphereCollider sphere) return sphere.radius * scale;
            if (c is BoxCollider box) return box.size.magnitude * 0.5f * scale;
            if (c is CapsuleCollider capsule) return Mathf.Max(capsule.radius, capsule.height * 0.5f) * scale;
            return 0f;
        }
    }

    // A contact delivered to OnCollisionEnter/Exit.
    public class Collision
    {
        public Collision() { }
        public Collision(Collider collider) { this.collider = collider; }

        public Collider collider { get; set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }
}
