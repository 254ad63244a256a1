// Stand-in for Unity's UnityEngine.Physics, written for this project: raycasts (nearest hit, layer mask,
// triggers included), sphere overlaps, gravity, and the fixed step the engine loop runs: rigidbody
// integration, then OnTriggerEnter for colliders that start to overlap when one of them is a trigger.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        private static readonly Vector3 s_DefaultGravity = new Vector3(0f, -9.81f, 0f);
        private static Vector3 s_Gravity = s_DefaultGravity;

        // Pairs of colliders that overlapped (one of them a trigger) at the end of the last fixed step.
        private static HashSet<ColliderPair> s_Overlapping = new HashSet<ColliderPair>();

        /// <summary>Acceleration of every rigidbody (default (0, -9.81, 0)).</summary>
        public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

        /// <summary>
        /// Casts a ray from origin along direction up to maxDistance against the enabled colliders of
        /// active objects whose layer is in layerMask, triggers included, and reports the nearest hit.
        /// A collider the origin lies inside is not hit, as in Unity.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float length = direction.magnitude;
            if (!(length > 1e-12f) || float.IsNaN(maxDistance) || maxDistance < 0f)
                return false;
            Vector3 dir = direction / length;

            Collider best = null;
            float bestT = float.PositiveInfinity;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                PhysicsShape shape;
                if (!c.TryGetShape(out shape))
                    continue;
                float t;
                if (!Geometry.RayShape(origin, dir, shape, out t))
                    continue;
                if (t <= maxDistance && t < bestT)
                {
                    bestT = t;
                    best = c;
                }
            }
            if ((object)best == null)
                return false;
            hitInfo = new RaycastHit(best, origin + dir * bestT, bestT);
            return true;
        }

        /// <summary>Raycast along the ray against all layers.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // This overload tests all layers, Ignore Raycast included; Unity's overload defaults
            // to DefaultRaycastLayers, which leaves out the Ignore Raycast layer.
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, ~0);
        }

        /// <summary>The enabled colliders of active objects (all layers, triggers included) whose shape
        /// touches the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> result = new List<Collider>();
            if (float.IsNaN(radius) || radius < 0f)
                return result.ToArray();
            PhysicsShape sphere = PhysicsShape.Sphere(position, radius);
            foreach (Collider c in LiveColliders())
            {
                PhysicsShape shape;
                if (!c.TryGetShape(out shape))
                    continue;
                if (!Geometry.BoundsOverlap(sphere, shape))
                    continue;
                if (Geometry.Overlap(sphere, shape))
                    result.Add(c);
            }
            return result.ToArray();
        }

        /// <summary>
        /// The physics part of one fixed step, called by the engine loop after the FixedUpdate calls:
        /// integrates each rigidbody of an active object, then sends OnTriggerEnter(Collider)
        /// to both objects of every pair of colliders that started to overlap, one of them a trigger.
        /// </summary>
        internal static void SimulateForHost(float dt)
        {
            Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
            foreach (Rigidbody rb in bodies)
            {
                if (rb == null)
                    continue;
                GameObject go = rb.gameObject;
                if (go == null || !go.activeInHierarchy)
                    continue;
                rb.Integrate(dt, s_Gravity);
            }
            DetectTriggerEnters();
        }

        /// <summary>Host.Reset: default gravity, no remembered overlaps.</summary>
        internal static void ResetForHost()
        {
            s_Gravity = s_DefaultGravity;
            s_Overlapping = new HashSet<ColliderPair>();
        }

        private static IEnumerable<Collider> LiveColliders()
        {
            Collider[] all = Object.FindObjectsOfType<Collider>();
            foreach (Collider c in all)
            {
                if (c.IsLive)
                    yield return c;
            }
        }

        private sealed class Entry
        {
            public Collider collider;
            public PhysicsShape shape;
            public GameObject gameObject;
            public Rigidbody rigidbody;
            public bool isTrigger;
            public float sweepMin, sweepMax;
        }

        private static void DetectTriggerEnters()
        {
            List<Entry> entries = new List<Entry>();
            bool anyTrigger = false;
            foreach (Collider c in LiveColliders())
            {
                PhysicsShape shape;
                if (!c.TryGetShape(out shape))
                    continue;
                Entry e = new Entry();
                e.collider = c;
                e.shape = shape;
                e.gameObject = c.gameObject;
                e.isTrigger = c.isTrigger;
                anyTrigger |= e.isTrigger;
                entries.Add(e);
            }

            HashSet<ColliderPair> current = new HashSet<ColliderPair>();
            if (anyTrigger)
            {
                foreach (Entry e in entries)
                    e.rigidbody = e.collider.attachedRigidbody;
                // Sweep and prune along the axis where the shapes spread most.
                int axis = SpreadAxis(entries);
                foreach (Entry e in entries)
                {
                    e.sweepMin = Geometry.Component(e.shape.min, axis);
                    e.sweepMax = Geometry.Component(e.shape.max, axis);
                }
                entries.Sort((a, b) => a.sweepMin.CompareTo(b.sweepMin));
                for (int i = 0; i < entries.Count; i++)
                {
                    Entry a = entries[i];
                    for (int j = i + 1; j < entries.Count; j++)
                    {
                        Entry b = entries[j];
                        if (b.sweepMin > a.sweepMax)
                            break;
                        // A pair counts here even when neither collider has a Rigidbody; Unity
                        // sends trigger messages only when at least one of the two colliders has a
                        // Rigidbody attached.
                        if (!a.isTrigger && !b.isTrigger)
                            continue;
                        // Colliders of one object or one rigidbody are parts of one body.
                        if (ReferenceEquals(a.gameObject, b.gameObject))
                            continue;
                        if ((object)a.rigidbody != null && ReferenceEquals(a.rigidbody, b.rigidbody))
                            continue;
                        if (!Geometry.BoundsOverlap(a.shape, b.shape))
                            continue;
                        if (Geometry.Overlap(a.shape, b.shape))
                            current.Add(new ColliderPair(a.collider, b.collider));
                    }
                }
            }

            List<ColliderPair> entered = new List<ColliderPair>();
            foreach (ColliderPair pair in current)
            {
                if (!s_Overlapping.Contains(pair))
                    entered.Add(pair);
            }
            s_Overlapping = current;

            // Only OnTriggerEnter is sent, once when a pair starts to overlap; unlike Unity, no
            // OnTriggerStay follows while the pair keeps overlapping and no OnTriggerExit comes
            // when it separates.
            foreach (ColliderPair pair in entered)
            {
                SendTriggerEnter(pair.a, pair.b);
                SendTriggerEnter(pair.b, pair.a);
            }
        }

        private static int SpreadAxis(List<Entry> entries)
        {
            if (entries.Count < 2)
                return 0;
            double[] sum = new double[3];
            double[] sumSq = new double[3];
            foreach (Entry e in entries)
            {
                Vector3 c = (e.shape.min + e.shape.max) * 0.5f;
                for (int k = 0; k < 3; k++)
                {
                    double v = Geometry.Component(c, k);
                    sum[k] += v;
                    sumSq[k] += v * v;
                }
            }
            int best = 0;
            double bestVar = double.NegativeInfinity;
            for (int k = 0; k < 3; k++)
            {
                double var = sumSq[k] - sum[k] * sum[k] / entries.Count;
                if (var > bestVar)
                {
                    bestVar = var;
                    best = k;
                }
            }
            return best;
        }

        // OnTriggerEnter(other) to the collider's GameObject and, when it differs, its rigidbody's.
        private static void SendTriggerEnter(Collider self, Collider other)
        {
            if (self == null)
                return;
            GameObject go = self.gameObject;
            if (go != null && go.activeInHierarchy)
                Engine.SendMessageInternal(go, "OnTriggerEnter", other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null)
            {
                GameObject rbObject = rb.gameObject;
                if (!ReferenceEquals(rbObject, go) && rbObject != null && rbObject.activeInHierarchy)
                    Engine.SendMessageInternal(rbObject, "OnTriggerEnter", other);
            }
        }

        /// <summary>An unordered pair of colliders, compared by reference.</summary>
        private struct ColliderPair : IEquatable<ColliderPair>
        {
            public readonly Collider a;
            public readonly Collider b;

            public ColliderPair(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(ColliderPair other)
            {
                return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b))
                    || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
            }

            public override bool Equals(object obj) { return obj is ColliderPair && Equals((ColliderPair)obj); }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        /// <summary>Ray and overlap tests on world shapes.</summary>
        private static class Geometry
        {
            private const float Epsilon = 1e-6f;

            public static float Component(Vector3 v, int axis)
            {
                return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
            }

            public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

            public static bool BoundsOverlap(PhysicsShape a, PhysicsShape b)
            {
                return a.min.x <= b.max.x && b.min.x <= a.max.x
                    && a.min.y <= b.max.y && b.min.y <= a.max.y
                    && a.min.z <= b.max.z && b.min.z <= a.max.z;
            }

            // ---- boxes ----

            private static Vector3 ToBoxLocal(PhysicsShape box, Vector3 p)
            {
                Vector3 d = p - box.center;
                return new Vector3(Dot(d, box.axisX), Dot(d, box.axisY), Dot(d, box.axisZ));
            }

            private static Vector3 ClampToBox(PhysicsShape box, Vector3 local)
            {
                return new Vector3(
                    Clamp(local.x, box.half.x), Clamp(local.y, box.half.y), Clamp(local.z, box.half.z));
            }

            private static float Clamp(float v, float h) { return v < -h ? -h : (v > h ? h : v); }

            public static float SqrDistancePointBox(Vector3 p, PhysicsShape box)
            {
                Vector3 local = ToBoxLocal(box, p);
                Vector3 d = local - ClampToBox(box, local);
                return Dot(d, d);
            }

            /// <summary>Separating-axis test of two oriented boxes (Ericson 4.4.1).</summary>
            public static bool BoxBox(PhysicsShape a, PhysicsShape b)
            {
                Vector3[] au = { a.axisX, a.axisY, a.axisZ };
                Vector3[] bu = { b.axisX, b.axisY, b.axisZ };
                float[] ae = { a.half.x, a.half.y, a.half.z };
                float[] be = { b.half.x, b.half.y, b.half.z };
                float[,] R = new float[3, 3];
                float[,] AbsR = new float[3, 3];
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++)
                    {
                        R[i, j] = Dot(au[i], bu[j]);
                        AbsR[i, j] = Math.Abs(R[i, j]) + Epsilon;
                    }
                Vector3 tw = b.center - a.center;
                float[] t = { Dot(tw, au[0]), Dot(tw, au[1]), Dot(tw, au[2]) };
                float ra, rb;
                for (int i = 0; i < 3; i++)
                {
                    ra = ae[i];
                    rb = be[0] * AbsR[i, 0] + be[1] * AbsR[i, 1] + be[2] * AbsR[i, 2];
                    if (Math.Abs(t[i]) > ra + rb)
                        return false;
                }
                for (int j = 0; j < 3; j++)
                {
                    ra = ae[0] * AbsR[0, j] + ae[1] * AbsR[1, j] + ae[2] * AbsR[2, j];
                    rb = be[j];
                    if (Math.Abs(t[0] * R[0, j] + t[1] * R[1, j] + t[2] * R[2, j]) > ra + rb)
                        return false;
                }
                for (int i = 0; i < 3; i++)
                {
                    int i1 = (i + 1) % 3, i2 = (i + 2) % 3;
                    for (int j = 0; j < 3; j++)
                    {
                        int j1 = (j + 1) % 3, j2 = (j + 2) % 3;
                        // axis a_i x b_j
                        ra = ae[i1] * AbsR[i2, j] + ae[i2] * AbsR[i1, j];
                        rb = be[j1] * AbsR[i, j2] + be[j2] * AbsR[i, j1];
                        if (Math.Abs(t[i2] * R[i1, j] - t[i1] * R[i2, j]) > ra + rb)
                            return false;
                    }
                }
                return true;
            }

            // ---- overlap of two shapes (touching counts) ----

            public static bool Overlap(PhysicsShape a, PhysicsShape b)
            {
                if (a.kind > b.kind)
                {
                    PhysicsShape tmp = a;
                    a = b;
                    b = tmp;
                }
                // Now a.kind <= b.kind with Box < Sphere.
                if (a.kind == PhysicsShapeKind.Box)
                {
                    if (b.kind == PhysicsShapeKind.Box)
                        return BoxBox(a, b);
                    return SqrDistancePointBox(b.center, a) <= b.radius * b.radius;
                }
                Vector3 d = a.center - b.center;
                float r = a.radius + b.radius;
                return Dot(d, d) <= r * r;
            }

            // ---- rays (dir is a unit vector; a shape containing the origin is not hit) ----

            public static bool RayShape(Vector3 origin, Vector3 dir, PhysicsShape shape, out float t)
            {
                if (shape.kind == PhysicsShapeKind.Box)
                    return RayBox(origin, dir, shape, out t);
                return RaySphere(origin, dir, shape.center, shape.radius, out t);
            }

            private static bool RayBox(Vector3 origin, Vector3 dir, PhysicsShape box, out float t)
            {
                t = 0f;
                Vector3 o = ToBoxLocal(box, origin);
                Vector3 d = new Vector3(Dot(dir, box.axisX), Dot(dir, box.axisY), Dot(dir, box.axisZ));
                if (Math.Abs(o.x) <= box.half.x && Math.Abs(o.y) <= box.half.y && Math.Abs(o.z) <= box.half.z)
                    return false;
                float tMin = 0f;
                float tMax = float.PositiveInfinity;
                for (int k = 0; k < 3; k++)
                {
                    float ok = Component(o, k);
                    float dk = Component(d, k);
                    float h = Component(box.half, k);
                    if (Math.Abs(dk) < 1e-12f)
                    {
                        if (ok < -h || ok > h)
                            return false;
                        continue;
                    }
                    float t1 = (-h - ok) / dk;
                    float t2 = (h - ok) / dk;
                    if (t1 > t2)
                    {
                        float tmp = t1;
                        t1 = t2;
                        t2 = tmp;
                    }
                    if (t1 > tMin)
                        tMin = t1;
                    if (t2 < tMax)
                        tMax = t2;
                    if (tMin > tMax)
                        return false;
                }
                t = tMin;
                return true;
            }

            private static bool RaySphere(Vector3 origin, Vector3 dir, Vector3 center, float radius, out float t)
            {
                t = 0f;
                Vector3 oc = origin - center;
                float b = Dot(oc, dir);
                float c = Dot(oc, oc) - radius * radius;
                if (c <= 0f)
                    return false; // origin inside
                if (b > 0f)
                    return false; // outside and pointing away
                float disc = b * b - c;
                if (disc < 0f)
                    return false;
                float tt = -b - (float)Math.Sqrt(disc);
                if (tt < 0f)
                    return false;
                t = tt;
                return true;
            }
        }
    }
}
