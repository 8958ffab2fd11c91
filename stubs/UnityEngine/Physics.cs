// Stand-in for Unity's physics: colliders, Rigidbody, layers, overlap and ray queries, trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's enum also has Collide, which this one lacks. Here UseGlobal always lets triggers
    /// through, while Unity's UseGlobal follows Physics.queriesHitTriggers, which is true by
    /// default.
    /// </summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1
    }

    /// <summary>
    /// Unity's ForceMode also has Acceleration, with value 5, which this enum lacks.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2
    }

    public struct LayerMask
    {
        int mask;

        // The one layer table. Unity's built-in names, then the project's.
        // The scripts compare raw numbers (CProjectile: 19, 12, 11; CMapDrawer: 13), so:
        // 12 Attackable: a bullet damages and vanishes (creatures, NPCs, the player);
        // 11 Building: a bullet damages, sticks for a second with debris (static walls, so sticking looks right);
        // 13 Gatherable: trees and rocks darken their cell on the map (forests read darker);
        // 19 Obstacle: a bullet just vanishes.
        static readonly string[] names = BuildNames();

        static string[] BuildNames()
        {
            string[] n = new string[32];
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[5] = "UI";
            n[8] = "Navigation";
            n[9] = "PickableItems";
            n[10] = "Clickable";
            n[11] = "Building";
            n[12] = "Attackable";
            n[13] = "Gatherable";
            n[14] = "InteractiveContainers";
            n[15] = "Light";
            n[19] = "Obstacle";
            return n;
        }

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask m)
        {
            return m.mask;
        }

        public static implicit operator LayerMask(int value)
        {
            LayerMask m = new LayerMask();
            m.mask = value;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] != null && names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        // Unknown names add nothing.
        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            if (layerNames == null)
            {
                return 0;
            }
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    result |= 1 << layer;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Normal and distance are stored but have no public getters here, unlike Unity's RaycastHit,
    /// which exposes both as normal and distance.
    /// </summary>
    public struct RaycastHit
    {
        Collider hitCollider;
        Vector3 hitPoint;
        Vector3 hitNormal;
        float hitDistance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            hitCollider = collider;
            hitPoint = point;
            hitNormal = normal;
            hitDistance = distance;
        }

        public Collider collider
        {
            get { return hitCollider; }
        }

        public Transform transform
        {
            get { return hitCollider != null ? hitCollider.transform : null; }
        }

        public Vector3 point
        {
            get { return hitPoint; }
            set { hitPoint = value; }
        }
    }

    public class Collider : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool isTrigger;

        // A Component property here, as in Unity (Collider is not a Behaviour).
        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        internal override void AttachTo(GameObject go)
        {
            base.AttachTo(go);
            PhysicsWorld.Register(this);
        }

        public Bounds bounds
        {
            get { return ComputeBounds(); }
        }

        // The Rigidbody on this object, else on the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                if (gameObject == null)
                {
                    return null;
                }
                for (Transform t = transform; t != null; t = t.parentValue)
                {
                    Rigidbody rb = (Rigidbody)t.gameObject.GetComponent(typeof(Rigidbody));
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal bool IsLive
        {
            get { return !destroyed && m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal virtual Bounds ComputeBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        // Whether a sphere touches the shape; the base shape is its bounds box.
        internal virtual bool OverlapsSphere(Vector3 point, float radius)
        {
            Bounds b = ComputeBounds();
            Vector3 lo = b.min;
            Vector3 hi = b.max;
            Vector3 closest = new Vector3(
                Mathf.Clamp(point.x, lo.x, hi.x),
                Mathf.Clamp(point.y, lo.y, hi.y),
                Mathf.Clamp(point.z, lo.z, hi.z));
            return (closest - point).sqrMagnitude <= radius * radius;
        }

        // Ray (unit direction) against the shape. As in Unity, a ray that starts inside does not hit.
        internal virtual bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            return PhysicsWorld.RayBox(ComputeBounds(), origin, dir, maxDistance, out distance, out normal);
        }

        // Axis-aligned box around a box of the given local centre and size, rotated and scaled.
        internal Bounds OrientedBoxBounds(Vector3 localCenter, Vector3 localSize)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 half = new Vector3(
                Mathf.Abs(localSize.x * s.x) * 0.5f,
                Mathf.Abs(localSize.y * s.y) * 0.5f,
                Mathf.Abs(localSize.z * s.z) * 0.5f);
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(half.x, 0f, 0f);
            Vector3 ay = r * new Vector3(0f, half.y, 0f);
            Vector3 az = r * new Vector3(0f, 0f, half.z);
            Vector3 ext = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(t.TransformPoint(localCenter), ext * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Queries and trigger checks use this world axis-aligned box, so a turned box is hit over
        /// a larger volume than in Unity, which tests the rotated box itself. For example, a unit
        /// cube turned 45 degrees about Y spans about 1.41 in X and Z here, not 1.
        /// </summary>
        internal override Bounds ComputeBounds()
        {
            return OrientedBoxBounds(center, size);
        }
    }

    // Spheres and capsules are both tested as a segment with a radius.
    public abstract class RoundCollider : Collider
    {
        internal override Bounds ComputeBounds()
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            return PhysicsWorld.SegmentBounds(a, b, r);
        }

        internal override bool OverlapsSphere(Vector3 point, float radius)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            return PhysicsWorld.SegmentOverlapsSphere(a, b, r, point, radius);
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            return PhysicsWorld.RayCapsule(a, b, r, origin, dir, maxDistance, out distance, out normal);
        }

        internal abstract void Segment(out Vector3 a, out Vector3 b, out float r);
    }

    public class SphereCollider : RoundCollider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        // A sphere is a capsule of no length.
        internal override void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            r = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            a = transform.TransformPoint(center);
            b = a;
        }
    }

    public class CapsuleCollider : RoundCollider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        // 0 = X, 1 = Y, 2 = Z.
        public int direction = 1;

        // The axis segment between the centres of the two end spheres.
        internal override void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            float sx = Mathf.Abs(s.x);
            float sy = Mathf.Abs(s.y);
            float sz = Mathf.Abs(s.z);
            Vector3 axis;
            float along;
            float across;
            if (direction == 0)
            {
                axis = Vector3.right;
                along = sx;
                across = Mathf.Max(sy, sz);
            }
            else if (direction == 2)
            {
                axis = Vector3.forward;
                along = sz;
                across = Mathf.Max(sx, sy);
            }
            else
            {
                axis = Vector3.up;
                along = sy;
                across = Mathf.Max(sx, sz);
            }
            r = Mathf.Abs(radius) * across;
            float half = Mathf.Max(0f, Mathf.Abs(height) * along * 0.5f - r);
            Vector3 c = transform.TransformPoint(center);
            Vector3 worldAxis = transform.rotation * axis;
            a = c - worldAxis * half;
            b = c + worldAxis * half;
        }
    }

    // The meshes here are the level's open border walls, which a solid box of their bounds would
    // wrongly fill. So the collider is a ground slab 1 thick: the mesh's footprint, its top at the
    // mesh's lowest point; with no mesh, a large slab whose top is the object's height.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        // As Unity bakes the collider when the mesh is assigned, the mesh is read once per mesh.
        Mesh bakedMesh;
        Bounds bakedBounds;
        bool bakedEmpty;

        internal override Bounds ComputeBounds()
        {
            Vector3 p = transform.position;
            if (sharedMesh != null && !ReferenceEquals(sharedMesh, bakedMesh))
            {
                bakedMesh = sharedMesh;
                bakedEmpty = sharedMesh.vertices.Length == 0;
                bakedBounds = sharedMesh.bounds;
            }
            if (sharedMesh == null || bakedEmpty)
            {
                return new Bounds(new Vector3(p.x, p.y - 0.5f, p.z), new Vector3(10000f, 1f, 10000f));
            }
            Bounds local = bakedBounds;
            Bounds world = OrientedBoxBounds(local.center, local.size);
            Vector3 lo = world.min;
            Vector3 hi = world.max;
            return new Bounds(new Vector3((lo.x + hi.x) * 0.5f, lo.y - 0.5f, (lo.z + hi.z) * 0.5f),
                new Vector3(hi.x - lo.x, 1f, hi.z - lo.z));
        }
    }

    // Plain: stores velocity, nothing is simulated.
    public class Rigidbody : Component
    {
        Vector3 velocityValue;

        public bool useGravity = true;
        public bool isKinematic;

        internal override void AttachTo(GameObject go)
        {
            base.AttachTo(go);
            PhysicsWorld.RegisterBody(this);
        }

        public Vector3 velocity
        {
            get { return velocityValue; }
            set { velocityValue = value; }
        }

        public void MovePosition(Vector3 position)
        {
            // This sets the position at once, while Unity's Rigidbody.MovePosition applies the
            // move during the next physics step.
            transform.position = position;
        }

        // Mass is taken as 1.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse || mode == ForceMode.VelocityChange)
            {
                velocityValue += force;
            }
            else
            {
                velocityValue += force * Time.fixedDeltaTime;
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in PhysicsWorld.Candidates(layerMask, queryTriggerInteraction))
            {
                if (c.OverlapsSphere(position, radius))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, out RaycastHit hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return PhysicsWorld.Cast(start, d, d.magnitude, layerMask, queryTriggerInteraction, out hitInfo);
        }
    }

    // The stand-in's world: the collider registry, the queries' shape maths and the trigger pass.
    internal static class PhysicsWorld
    {
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<Pair> overlaps = new List<Pair>();
        static readonly HashSet<long> overlapKeys = new HashSet<long>();

        struct Pair
        {
            public Collider a;
            public Collider b;
            public long key;
        }

        struct Entry
        {
            public Collider collider;
            public Rigidbody body;
            public bool hasBounds;
            public Bounds bounds;
        }

        internal static void Register(Collider c)
        {
            colliders.Add(c);
        }

        internal static void RegisterBody(Rigidbody rb)
        {
            bodies.Add(rb);
        }

        internal static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
            overlaps.Clear();
            overlapKeys.Clear();
        }

        // Enabled colliders on active objects, on a layer in the mask, triggers as asked.
        internal static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction qti)
        {
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider c = colliders[i];
                if (c.destroyed)
                {
                    continue;
                }
                GameObject go = c.gameObject;
                if (go == null || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                if (c.isTrigger && qti == QueryTriggerInteraction.Ignore)
                {
                    continue;
                }
                if (!c.IsLive)
                {
                    continue;
                }
                yield return c;
            }
        }

        // The nearest hit along a ray.
        internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction qti, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float length = direction.magnitude;
            if (length < 1e-6f || maxDistance < 0f)
            {
                return false;
            }
            Vector3 dir = direction / length;
            bool found = false;
            float best = float.PositiveInfinity;
            foreach (Collider c in Candidates(layerMask, qti))
            {
                if (c.RaycastShape(origin, dir, maxDistance, out float d, out Vector3 n) && d < best)
                {
                    best = d;
                    hit = new RaycastHit(c, origin + dir * d, n, d);
                    found = true;
                }
            }
            return found;
        }

        internal static Bounds SegmentBounds(Vector3 a, Vector3 b, float r)
        {
            Vector3 ext = new Vector3(r, r, r);
            Vector3 lo = new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)) - ext;
            Vector3 hi = new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)) + ext;
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        internal static bool SegmentOverlapsSphere(Vector3 a, Vector3 b, float r, Vector3 point, float radius)
        {
            Vector3 c = ClosestOnSegment(a, b, point);
            float reach = r + radius;
            return (c - point).sqrMagnitude <= reach * reach;
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f)
            {
                return a;
            }
            float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
            return a + ab * t;
        }

        // Slab test; the origin strictly inside the box is no hit.
        internal static bool RayBox(Bounds box, Vector3 o, Vector3 d, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 min = box.min;
            Vector3 max = box.max;
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            float[] os = { o.x, o.y, o.z };
            float[] ds = { d.x, d.y, d.z };
            if (o.x > lo[0] && o.x < hi[0] && o.y > lo[1] && o.y < hi[1] && o.z > lo[2] && o.z < hi[2])
            {
                return false;
            }
            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = os[axis];
                float da = ds[axis];
                float la = lo[axis];
                float ha = hi[axis];
                if (Mathf.Abs(da) < 1e-9f)
                {
                    if (oa < la || oa > ha)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (la - oa) / da;
                float t2 = (ha - oa) / da;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = axis;
                    enterSign = sign;
                }
                if (t2 < tExit)
                {
                    tExit = t2;
                }
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            if (enterAxis < 0 || tEnter < 0f || tEnter > maxDistance)
            {
                return false;
            }
            distance = tEnter;
            normal = enterAxis == 0 ? new Vector3(enterSign, 0f, 0f)
                : enterAxis == 1 ? new Vector3(0f, enterSign, 0f) : new Vector3(0f, 0f, enterSign);
            return true;
        }

        // Ray against the union of two end spheres and the cylinder between them.
        internal static bool RayCapsule(Vector3 a, Vector3 b, float r, Vector3 o, Vector3 d, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 closest = ClosestOnSegment(a, b, o);
            if ((o - closest).sqrMagnitude < r * r)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            Vector3 bestNormal = Vector3.zero;
            RaySphere(a, r, o, d, ref best, ref bestNormal);
            RaySphere(b, r, o, d, ref best, ref bestNormal);
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 axis = ab / len;
                Vector3 oa = o - a;
                Vector3 dPerp = d - axis * Vector3.Dot(d, axis);
                Vector3 oPerp = oa - axis * Vector3.Dot(oa, axis);
                float qa = Vector3.Dot(dPerp, dPerp);
                float qb = 2f * Vector3.Dot(dPerp, oPerp);
                float qc = Vector3.Dot(oPerp, oPerp) - r * r;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float t = (-qb - Mathf.Sqrt(disc)) / (2f * qa);
                    if (t >= 0f && t < best)
                    {
                        Vector3 p = o + d * t;
                        float along = Vector3.Dot(p - a, axis);
                        if (along >= 0f && along <= len)
                        {
                            best = t;
                            bestNormal = (p - (a + axis * along)).normalized;
                        }
                    }
                }
            }
            if (best > maxDistance)
            {
                return false;
            }
            distance = best;
            normal = bestNormal;
            return true;
        }

        static void RaySphere(Vector3 c, float r, Vector3 o, Vector3 d, ref float best, ref Vector3 bestNormal)
        {
            Vector3 oc = o - c;
            float bq = Vector3.Dot(oc, d);
            float cq = Vector3.Dot(oc, oc) - r * r;
            float disc = bq * bq - cq;
            if (disc < 0f)
            {
                return;
            }
            float t = -bq - Mathf.Sqrt(disc);
            if (t >= 0f && t < best)
            {
                best = t;
                Vector3 p = o + d * t;
                bestNormal = r > 0f ? (p - c) / r : -d;
            }
        }

        static long Key(Collider x, Collider y)
        {
            int i = x.GetInstanceID();
            int j = y.GetInstanceID();
            int lo = Math.Min(i, j);
            int hi = Math.Max(i, j);
            return ((long)lo << 32) | (uint)hi;
        }

        static Bounds BoundsOf(List<Entry> live, int index)
        {
            Entry e = live[index];
            if (!e.hasBounds)
            {
                e.bounds = e.collider.ComputeBounds();
                e.hasBounds = true;
                live[index] = e;
            }
            return e.bounds;
        }

        // Once a fixed step: OnTriggerEnter / OnTriggerExit for trigger pairs where a side has a Rigidbody.
        internal static void Step()
        {
            // Only enter and exit messages come from here. Unity also sends OnTriggerStay, sends
            // OnCollision messages for solid colliders and filters pairs by its layer collision
            // matrix, and none of these happens in this stub.
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(r => r.destroyed);
            List<Entry> live = new List<Entry>();
            Dictionary<Collider, int> index = new Dictionary<Collider, int>();
            List<int> triggers = new List<int>();
            foreach (Collider c in colliders)
            {
                if (c.isTrigger && c.IsLive)
                {
                    triggers.Add(Index(live, index, c, c.attachedRigidbody));
                }
            }
            if (triggers.Count == 0)
            {
                Finish(new List<Pair>(), new HashSet<long>());
                return;
            }
            // Colliders with a Rigidbody, found from the bodies (few) rather than from every collider.
            List<int> withBody = new List<int>();
            foreach (Rigidbody rb in bodies)
            {
                if (!rb.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Collider c in rb.gameObject.GetComponentsInChildren<Collider>())
                {
                    if (c.IsLive && ReferenceEquals(c.attachedRigidbody, rb))
                    {
                        int i = Index(live, index, c, rb);
                        if (!withBody.Contains(i))
                        {
                            withBody.Add(i);
                        }
                    }
                }
            }

            List<Pair> current = new List<Pair>();
            HashSet<long> currentKeys = new HashSet<long>();
            List<int> everyone = null;
            foreach (int ti in triggers)
            {
                Entry t = live[ti];
                List<int> others = withBody;
                if (t.body != null)
                {
                    // A trigger that moves with a body meets every collider; those not found
                    // above have no body.
                    if (everyone == null)
                    {
                        everyone = new List<int>();
                        foreach (Collider c in colliders)
                        {
                            if (c.IsLive)
                            {
                                everyone.Add(Index(live, index, c, null));
                            }
                        }
                    }
                    others = everyone;
                }
                foreach (int oi in others)
                {
                    if (oi == ti)
                    {
                        continue;
                    }
                    Entry o = live[oi];
                    // Colliders of one Rigidbody never trigger each other.
                    if (t.body != null && ReferenceEquals(t.body, o.body))
                    {
                        continue;
                    }
                    long key = Key(t.collider, o.collider);
                    if (currentKeys.Contains(key))
                    {
                        continue;
                    }
                    // Overlap is judged on bounds boxes alone, so spheres, capsules and turned
                    // boxes count as touching sooner than in Unity, which tests the shapes
                    // themselves.
                    if (BoundsOf(live, ti).Intersects(BoundsOf(live, oi)))
                    {
                        currentKeys.Add(key);
                        current.Add(new Pair { a = t.collider, b = o.collider, key = key });
                    }
                }
            }

            Finish(current, currentKeys);
        }

        static int Index(List<Entry> live, Dictionary<Collider, int> index, Collider c, Rigidbody body)
        {
            if (!index.TryGetValue(c, out int i))
            {
                i = live.Count;
                live.Add(new Entry { collider = c, body = body });
                index[c] = i;
            }
            return i;
        }

        // Compares this step's overlaps with the last step's and sends the messages.
        static void Finish(List<Pair> current, HashSet<long> currentKeys)
        {
            List<Pair> exits = new List<Pair>();
            foreach (Pair p in overlaps)
            {
                if (!currentKeys.Contains(p.key) && p.a.IsLive && p.b.IsLive)
                {
                    exits.Add(p);
                }
            }
            List<Pair> enters = new List<Pair>();
            foreach (Pair p in current)
            {
                if (!overlapKeys.Contains(p.key))
                {
                    enters.Add(p);
                }
            }
            overlaps.Clear();
            overlaps.AddRange(current);
            overlapKeys.Clear();
            overlapKeys.UnionWith(currentKeys);

            // Exits first, so moving from one zone into the next leaves the next one in charge.
            foreach (Pair p in exits)
            {
                Notify("OnTriggerExit", p);
            }
            foreach (Pair p in enters)
            {
                Notify("OnTriggerEnter", p);
            }
        }

        static void Notify(string message, Pair p)
        {
            if (!p.a.IsLive || !p.b.IsLive)
            {
                return;
            }
            SendSide(message, p.a, p.b);
            if (p.a.IsLive && p.b.IsLive)
            {
                SendSide(message, p.b, p.a);
            }
        }

        // To the collider's object, and to its Rigidbody's object when that is another one.
        static void SendSide(string message, Collider to, Collider other)
        {
            GameObject go = to.gameObject;
            Rigidbody body = to.attachedRigidbody;
            Messages.Send(go, message, other, true, false);
            if (body != null && !ReferenceEquals(body.gameObject, go) && body.gameObject)
            {
                Messages.Send(body.gameObject, message, other, true, false);
            }
        }
    }
}
