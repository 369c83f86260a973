// Stand-in for Unity's 3D physics: colliders, Physics.Raycast, Rigidbody, CharacterController and the trigger and
// collision messages; part of the engine stand-in. Shapes are simple: boxes (capsules too) as boxes, spheres as spheres.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    /// <summary>What OnCollisionEnter/Stay/Exit receive: the other collider and its body; gameObject is the body's when
    /// it has one, else the collider's.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider?.gameObject;
    }

    /// <summary>Only named by src/ (a misspelt handler the engine never calls).</summary>
    public class ControllerColliderHit { }

    /// <summary>Only named by src/ (an unused field).</summary>
    public class Collider2D : Behaviour { }

    public abstract class Collider : Component
    {
        protected Collider() { Physics.Init(); }
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => transform.GetComponentInParent<Rigidbody>();
        /// <summary>World-space axis-aligned box around the shape.</summary>
        public Bounds bounds => WorldBounds();

        internal abstract Bounds WorldBounds();
        /// <summary>The ray (unit direction) enters the shape at distance d; a ray starting inside hits nothing, as in Unity.</summary>
        internal abstract bool RayHit(Vector3 origin, Vector3 dir, out float d, out Vector3 normal);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() => Physics.BoxBounds(transform, center, size);
        internal override bool RayHit(Vector3 origin, Vector3 dir, out float d, out Vector3 normal) => Physics.RayBox(transform, center, size, origin, dir, out d, out normal);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal Vector3 worldCenter => transform.TransformPoint(center);
        internal float worldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
        internal override Bounds WorldBounds() => new Bounds(worldCenter, Vector3.one * (2f * worldRadius));
        internal override bool RayHit(Vector3 origin, Vector3 dir, out float d, out Vector3 normal)
        {
            d = 0; normal = Vector3.zero;
            Vector3 c = worldCenter, m = origin - c;
            float r = worldRadius, b = Vector3.Dot(m, dir), q = Vector3.Dot(m, m) - r * r;
            if (q <= 0 || b > 0) return false;
            float disc = b * b - q;
            if (disc < 0) return false;
            d = -b - Mathf.Sqrt(disc);
            normal = (origin + dir * d - c).normalized;
            return true;
        }
    }

    /// <summary>Treated as the box around it (direction 0/1/2 = x/y/z).</summary>
    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// Center, height and direction have no setter in this stub and stay at zero, 2 and 1 (the
        /// y axis), while Unity lets scripts set all three.
        /// </summary>
        public Vector3 center { get; }
        public float radius { get; set; } = 0.5f;
        public float height { get; } = 2f;
        public int direction { get; } = 1;
        Vector3 BoxSize() { var s = Vector3.one * (2f * radius); s[direction] = Mathf.Max(height, 2f * radius); return s; }
        internal override Bounds WorldBounds() => Physics.BoxBounds(transform, center, BoxSize());
        internal override bool RayHit(Vector3 origin, Vector3 dir, out float d, out Vector3 normal) => Physics.RayBox(transform, center, BoxSize(), origin, dir, out d, out normal);
    }

    /// <summary>An upright box (radius across, height tall) that Move slides along non-trigger colliders, climbing
    /// ledges up to stepOffset; isGrounded when a downward move ends on something (within skinWidth).</summary>
    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        /// <summary>
        /// The skin width is fixed at its default in this stub, while Unity lets scripts set it.
        /// </summary>
        public float skinWidth { get; } = 0.08f;
        public float stepOffset { get; set; } = 0.3f;
        public bool isGrounded { get; private set; }
        float fallSpeed;
        const float eps = 1e-4f;

        internal override Bounds WorldBounds()
        {
            var s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            float h = Mathf.Max(height * Mathf.Abs(s.y), 2f * r);
            return new Bounds(transform.TransformPoint(center), new Vector3(2f * r, h, 2f * r));
        }
        internal override bool RayHit(Vector3 origin, Vector3 dir, out float d, out Vector3 normal)
        {
            var b = WorldBounds();
            return Physics.RaySlab(origin, dir, b.min, b.max, out d, out normal);
        }

        /// <summary>Speed in units per second; y is ignored and gravity applied. Returns isGrounded.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            float dt = Time.deltaTime;
            fallSpeed = (isGrounded ? 0f : fallSpeed) + Physics.gravity.y * dt;
            Move(new Vector3(speed.x * dt, fallSpeed * dt, speed.z * dt));
            return isGrounded;
        }

        /// <summary>
        /// This stub's Move sends no OnControllerColliderHit message, while Unity sends one to the
        /// moving object's scripts for each collider hit during the move.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // A disabled or inactive controller quietly gets None here, while Unity logs an error
            // that Move was called on an inactive controller.
            if (!enabled || destroyed || !gameObject.activeInHierarchy) return CollisionFlags.None;
            var obstacles = Physics.Live().Where(c => Physics.Solid(c, c.attachedRigidbody) && c != this && !c.transform.IsChildOf(transform)).Select(c => c.WorldBounds()).ToList();
            var box = WorldBounds();
            var start = box.center;
            foreach (var o in obstacles) box = PushOut(box, o);
            var flags = CollisionFlags.None;
            box = Sweep(box, 0, motion.x, obstacles, ref flags);
            box = Sweep(box, 2, motion.z, obstacles, ref flags);
            box = Sweep(box, 1, motion.y, obstacles, ref flags);
            if (motion.y <= 0 && obstacles.Any(o => Across(box, o, 1) && box.min.y - o.max.y >= -eps && box.min.y - o.max.y <= skinWidth + eps))
                flags |= CollisionFlags.Below;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            if (isGrounded) fallSpeed = 0f;
            var moved = box.center - start;
            transform.position += moved;
            return flags;
        }

        // Overlap on the two axes other than `axis`.
        static bool Across(Bounds a, Bounds b, int axis)
        {
            for (int i = 0; i < 3; i++)
                if (i != axis && (a.max[i] <= b.min[i] + eps || a.min[i] >= b.max[i] - eps)) return false;
            return true;
        }

        // Out of an obstacle the controller stands in, by the shortest way (up when sunk into the ground).
        static Bounds PushOut(Bounds box, Bounds o)
        {
            if (!Across(box, o, -1)) return box;
            float best = float.MaxValue; var push = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float up = o.max[i] - box.min[i], down = box.max[i] - o.min[i];
                var axis = Vector3.zero;
                if (up < best) { best = up; axis[i] = up; push = axis; }
                axis = Vector3.zero;
                if (down < best) { best = down; axis[i] = -down; push = axis; }
            }
            box.center += push;
            return box;
        }

        Bounds Sweep(Bounds box, int axis, float d, List<Bounds> obstacles, ref CollisionFlags flags)
        {
            if (d == 0) return box;
            float allowed = d;
            foreach (var o in obstacles)
            {
                if (!Across(box, o, axis)) continue;
                if (axis != 1 && o.max.y - box.min.y <= stepOffset) continue; // a ledge to step onto
                if (d > 0 && box.max[axis] <= o.min[axis] + eps) allowed = Mathf.Min(allowed, Mathf.Max(0f, o.min[axis] - box.max[axis]));
                if (d < 0 && box.min[axis] >= o.max[axis] - eps) allowed = Mathf.Max(allowed, Mathf.Min(0f, o.max[axis] - box.min[axis]));
            }
            if (allowed != d) flags |= axis != 1 ? CollisionFlags.Sides : d < 0 ? CollisionFlags.Below : CollisionFlags.Above;
            var c = box.center; c[axis] += allowed; box.center = c;
            if (axis != 1)
                foreach (var o in obstacles)
                {
                    float lift = o.max.y - box.min.y;
                    if (lift > 0 && lift <= stepOffset && Across(box, o, -1)) box.center += new Vector3(0, lift, 0);
                }
            return box;
        }
    }

    /// <summary>Non-kinematic bodies move by velocity each fixed step, with gravity and drag; forces are applied at
    /// the next step; a body that runs into a non-trigger collider is pushed back out and loses its speed into it.</summary>
    public class Rigidbody : Component
    {
        public Rigidbody() { Physics.Init(); }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        /// <summary>
        /// Mass, drag and angularDrag have no setter in this stub and stay at 1, 0 and 0.05, while
        /// Unity lets scripts set them.
        /// </summary>
        public float mass { get; } = 1f;
        public float drag { get; }
        public float angularDrag { get; } = 0.05f;
        /// <summary>False takes the body's non-trigger colliders (not a CharacterController) out of contacts and blocking;
        /// ray casts and triggers still see them.</summary>
        public bool detectCollisions { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        Vector3 pendingVelocity, pendingAngular;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => pendingVelocity += Change(force, mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        /// <summary>
        /// Torque goes through the same mass-based scaling as force, so with mass 1 a torque of (0,
        /// 5, 0) in Force mode adds 5 × fixedDeltaTime rad/s about y. Unity instead divides torque
        /// by the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => pendingAngular += Change(torque, mode);
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);

        Vector3 Change(Vector3 f, ForceMode mode) =>
            mode == ForceMode.Force ? f * (Time.fixedDeltaTime / mass) : mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime
            : mode == ForceMode.Impulse ? f / mass : f;

        // A body at rest for a while sleeps, as Unity's do: no simulation until a force, a velocity or a move wakes it.
        int restSteps;
        Vector3 restPosition;
        /// <summary>
        /// A body sleeps here after more than 10 fixed steps with speed and angular speed below
        /// 0.001, while Unity decides sleep by comparing a mass-normalized kinetic energy with its
        /// sleep threshold.
        /// </summary>
        bool Sleeping() => restSteps > 10 && transform.position == restPosition && pendingVelocity == Vector3.zero && velocity == Vector3.zero;

        internal void Simulate(float dt, List<Physics.Shape> shapes)
        {
            if (isKinematic) { pendingVelocity = pendingAngular = Vector3.zero; return; }
            if (Sleeping()) return;
            velocity += pendingVelocity; angularVelocity += pendingAngular;
            pendingVelocity = pendingAngular = Vector3.zero;
            if (useGravity) velocity += Physics.gravity * dt;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 1e-12f)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized) * transform.rotation;

            var own = shapes.Where(c => ReferenceEquals(c.body, this) && !(c.collider is CharacterController) && Physics.Solid(c.collider, this)).ToList();
            Physics.Shape.Update(own);
            // A contact here only pushes this body out along the shortest axis and zeroes its
            // velocity into the other shape. There is no friction, no bounce and no push on the
            // other body, all of which Unity's solver applies.
            foreach (var other in shapes)
            {
                if (ReferenceEquals(other.body, this) || !other.solid) continue;
                foreach (var mine in own)
                {
                    Bounds a = mine.box, b = other.box;
                    if (!a.Intersects(b)) continue;
                    // shortest way out
                    float best = float.MaxValue; int axis = 0; float sign = 1;
                    for (int i = 0; i < 3; i++)
                    {
                        float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
                        if (up < best) { best = up; axis = i; sign = 1; }
                        if (down < best) { best = down; axis = i; sign = -1; }
                    }
                    var push = Vector3.zero; push[axis] = best * sign;
                    transform.position += push;
                    Physics.Shape.Update(own);
                    var v = velocity;
                    if (v[axis] * sign < 0) { v[axis] = 0; velocity = v; }
                }
            }
            Physics.Shape.Update(shapes.Where(c => ReferenceEquals(c.body, this)));
            restSteps = velocity.sqrMagnitude < 1e-6f && angularVelocity.sqrMagnitude < 1e-6f ? restSteps + 1 : 0;
            if (restSteps > 10) { velocity = angularVelocity = Vector3.zero; restPosition = transform.position; }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        const float ContactMargin = 0.01f;
        static Dictionary<(int, int, bool), Contact> contacts = new Dictionary<(int, int, bool), Contact>();
        class Contact { public Collider a, b; public Rigidbody ra, rb; public bool trigger; }
        static readonly bool[,] ignoredLayers = new bool[32, 32];   // the project's layer collision matrix, unticked pairs

        /// <summary>Host side (as the project's physics settings): colliders of these two layers no longer touch (no
        /// trigger or collision messages between them).</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore;

        static Physics()
        {
            Engine.FixedSystems += FixedStep;
            Engine.Resetting += () => { contacts.Clear(); gravity = new Vector3(0f, -9.81f, 0f); Array.Clear(ignoredLayers); };
        }
        internal static void Init() { }

        // ---- ray casts: the nearest enabled collider of an active object on a layer in the mask (triggers too) ----
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            if (direction.sqrMagnitude < 1e-12f) return false;
            var dir = direction.normalized;
            bool found = false;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!c.RayHit(origin, dir, out float d, out Vector3 n) || d > maxDistance) continue;
                maxDistance = d;
                found = true;
                hitInfo = new RaycastHit { point = origin + dir * d, normal = n, distance = d, collider = c };
            }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask);

        /// <summary>Colliders taking part in physics now: enabled, on active objects.</summary>
        internal static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is Collider col && !col.destroyed && col.enabled) list.Add(col);
            }
            return list;
        }

        /// <summary>A live collider in a fixed step: its body, solidity and bounds, worked out once and kept up to date as
        /// bodies move (so a step costs one bounds computation per collider and move).</summary>
        internal class Shape
        {
            public readonly Collider collider;
            public readonly Rigidbody body;
            public readonly bool solid;
            public Bounds box;
            public Shape(Collider c) { collider = c; body = c.attachedRigidbody; solid = Solid(c, body); box = c.WorldBounds(); }
            public static void Update(IEnumerable<Shape> moved) { foreach (var s in moved) s.box = s.collider.WorldBounds(); }
        }

        /// <summary>A collider that blocks and touches: not a trigger, its body (if any) detecting collisions.</summary>
        internal static bool Solid(Collider c, Rigidbody body) => !c.isTrigger && (c is CharacterController || body == null || body.detectCollisions);

        // ---- shapes ----
        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            var b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
            return b;
        }

        // A box in the transform's space: the ray is taken into that space, where its parameter is still world distance.
        internal static bool RayBox(Transform t, Vector3 center, Vector3 size, Vector3 origin, Vector3 dir, out float d, out Vector3 normal)
        {
            var s = t.lossyScale;
            var inv = new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);
            var localO = t.InverseTransformPoint(origin);
            var localD = Vector3.Scale(inv, Quaternion.Inverse(t.rotation) * dir);
            if (!RaySlab(localO, localD, center - size * 0.5f, center + size * 0.5f, out d, out var n)) { normal = Vector3.zero; return false; }
            normal = (t.rotation * Vector3.Scale(inv, n)).normalized;
            return true;
        }

        internal static bool RaySlab(Vector3 o, Vector3 dir, Vector3 min, Vector3 max, out float d, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float side = 0;
            d = 0; normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / dir[i], t2 = (max[i] - o[i]) / dir[i];
                float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                if (near > tmin) { tmin = near; axis = i; side = dir[i] > 0 ? -1 : 1; }
                tmax = Mathf.Min(tmax, far);
            }
            if (axis < 0 || tmin < 0 || tmin > tmax) return false;
            d = tmin;
            normal[axis] = side;
            return true;
        }

        static bool Overlap(Collider a, Collider b, Bounds ba, Bounds bb, float margin)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return (sa.worldCenter - sb.worldCenter).magnitude <= sa.worldRadius + sb.worldRadius + margin;
            if (a is SphereCollider || b is SphereCollider)
            {
                var s = a as SphereCollider ?? (SphereCollider)b;
                var box = a is SphereCollider ? bb : ba;
                var c = s.worldCenter;
                var closest = new Vector3(Mathf.Clamp(c.x, box.min.x, box.max.x), Mathf.Clamp(c.y, box.min.y, box.max.y), Mathf.Clamp(c.z, box.min.z, box.max.z));
                return (closest - c).magnitude <= s.worldRadius + margin;
            }
            // Two boxes touch when their world axis-aligned bounds, grown by the margin,
            // intersect, so a rotated box also counts the corners of its bounding box. Unity tests
            // the real oriented shapes.
            return new Bounds(ba.center, ba.size + Vector3.one * (2f * margin)).Intersects(bb);
        }

        // ---- the fixed step: bodies move, then trigger and collision messages ----
        static void FixedStep()
        {
            var live = Live();
            var shapes = live.Select(c => new Shape(c)).ToList();
            foreach (var go in Engine.LiveObjects())
                if (go.activeInHierarchy)
                    foreach (var rb in go.components.OfType<Rigidbody>().ToList())
                        if (!rb.destroyed) rb.Simulate(Time.fixedDeltaTime, shapes);

            var entries = live.Select(c => (c, box: c.WorldBounds(), body: c.attachedRigidbody)).OrderBy(e => e.box.min.x).ToList();
            var now = new Dictionary<(int, int, bool), Contact>();
            for (int i = 0; i < entries.Count; i++)
            {
                var (a, ba, ra) = entries[i];
                for (int j = i + 1; j < entries.Count && entries[j].box.min.x <= ba.max.x + ContactMargin; j++)
                {
                    var (b, bb, rb) = entries[j];
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb)) continue;
                    if (ignoredLayers[a.gameObject.layer, b.gameObject.layer]) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (trigger)
                    {
                        if (ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController)) continue;
                        if (!Overlap(a, b, ba, bb, 0f)) continue;
                    }
                    else
                    {
                        if (a is CharacterController || b is CharacterController || !Solid(a, ra) || !Solid(b, rb)) continue;
                        if (!((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))) continue;
                        if (!Overlap(a, b, ba, bb, ContactMargin)) continue;
                    }
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID(), trigger) : (b.GetInstanceID(), a.GetInstanceID(), trigger);
                    now[key] = contacts.TryGetValue(key, out var old) ? old : new Contact { a = a, b = b, ra = ra, rb = rb, trigger = trigger };
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var pair in now) Send(pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
            // a destroyed collider leaves without a message, as in Unity 5
            foreach (var pair in before) if (!now.ContainsKey(pair.Key) && !Object.IsNull(pair.Value.a) && !Object.IsNull(pair.Value.b)) Send(pair.Value, "Exit");
        }

        static void Send(Contact c, string phase)
        {
            Deliver(c.a, c.ra, c.trigger ? (object)c.b : new Collision { collider = c.b, rigidbody = c.rb }, c.trigger, phase);
            Deliver(c.b, c.rb, c.trigger ? (object)c.a : new Collision { collider = c.a, rigidbody = c.ra }, c.trigger, phase);
        }

        // To the scripts on the collider's object, and on its body's object when that is another one (disabled scripts too, as Unity does).
        static void Deliver(Collider self, Rigidbody body, object other, bool trigger, string phase)
        {
            var name = (trigger ? "OnTrigger" : "OnCollision") + phase;
            var targets = new List<GameObject> { self.gameObject };
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
            {
                if (Object.IsNull(go) || !go.activeInHierarchy) continue;
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Engine.Call(mb, name, other);
            }
        }
    }
}
