// Stand-in for Unity's UnityEngine.Collider, written for this project: the base of the box and sphere
// colliders. A collider's world shape follows its transform's position, rotation and lossy scale;
// Physics uses it for raycasts, overlap queries and trigger messages.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;
        private bool m_IsTrigger;

        /// <summary>A disabled collider is left out of raycasts, overlaps and triggers.</summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        /// <summary>The Rigidbody on this GameObject or the nearest parent that has one, else null.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                        return rb;
                }
                return null;
            }
        }

        /// <summary>True when the collider takes part in physics: enabled, on an active object.</summary>
        internal bool IsLive
        {
            get
            {
                if (this == null || !m_Enabled)
                    return false;
                GameObject go = gameObject;
                return go != null && go.activeInHierarchy;
            }
        }

        /// <summary>The world shape, or false when the collider has no volume (e.g. a zero scale).</summary>
        internal virtual bool TryGetShape(out PhysicsShape shape)
        {
            shape = default(PhysicsShape);
            return false;
        }

        internal static float MaxAbs(float a, float b)
        {
            a = Math.Abs(a);
            b = Math.Abs(b);
            return a > b ? a : b;
        }

        internal static Vector3 ScaleBy(Vector3 a, Vector3 s)
        {
            return new Vector3(a.x * s.x, a.y * s.y, a.z * s.z);
        }
    }

    internal enum PhysicsShapeKind { Box, Sphere }

    /// <summary>A collider's shape in world space.</summary>
    internal struct PhysicsShape
    {
        public PhysicsShapeKind kind;
        /// <summary>World centre (box, sphere).</summary>
        public Vector3 center;
        /// <summary>Box: unit world axes and half extents along them (world units).</summary>
        public Vector3 axisX, axisY, axisZ;
        public Vector3 half;
        /// <summary>Sphere radius (world units).</summary>
        public float radius;
        /// <summary>World axis-aligned bounds.</summary>
        public Vector3 min, max;

        internal static PhysicsShape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            PhysicsShape s = new PhysicsShape();
            s.kind = PhysicsShapeKind.Box;
            s.center = center;
            s.axisX = rotation * new Vector3(1f, 0f, 0f);
            s.axisY = rotation * new Vector3(0f, 1f, 0f);
            s.axisZ = rotation * new Vector3(0f, 0f, 1f);
            s.half = half;
            Vector3 e = new Vector3(
                Math.Abs(s.axisX.x) * half.x + Math.Abs(s.axisY.x) * half.y + Math.Abs(s.axisZ.x) * half.z,
                Math.Abs(s.axisX.y) * half.x + Math.Abs(s.axisY.y) * half.y + Math.Abs(s.axisZ.y) * half.z,
                Math.Abs(s.axisX.z) * half.x + Math.Abs(s.axisY.z) * half.y + Math.Abs(s.axisZ.z) * half.z);
            s.min = center - e;
            s.max = center + e;
            return s;
        }

        internal static PhysicsShape Sphere(Vector3 center, float radius)
        {
            PhysicsShape s = new PhysicsShape();
            s.kind = PhysicsShapeKind.Sphere;
            s.center = center;
            s.radius = radius;
            Vector3 e = new Vector3(radius, radius, radius);
            s.min = center - e;
            s.max = center + e;
            return s;
        }
    }
}
