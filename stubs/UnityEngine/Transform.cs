// Stand-in for Unity's UnityEngine.Transform, written for this project: position, rotation and scale in a
// parent/child hierarchy. Local values are stored; world values are computed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        protected Transform() { }

        // ---------------------------------------------------------------- local values

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        // ---------------------------------------------------------------- world values

        public Vector3 position
        {
            get { return ReferenceEquals(m_Parent, null) ? m_LocalPosition : m_Parent.LocalToWorldPoint(m_LocalPosition); }
            set { m_LocalPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.WorldToLocalPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(m_Parent, null) ? m_LocalRotation : Normalize(m_Parent.rotation * m_LocalRotation); }
            set
            {
                Quaternion q = Normalize(value);
                m_LocalRotation = ReferenceEquals(m_Parent, null) ? q : Normalize(Quaternion.Inverse(m_Parent.rotation) * q);
            }
        }

        /// <summary>World scale: the product of the local scales up the hierarchy (as Unity's lossyScale).</summary>
        internal Vector3 lossyScale
        {
            get
            {
                if (ReferenceEquals(m_Parent, null))
                    return m_LocalScale;
                Vector3 p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }

        /// <summary>The local Y axis in world space; setting it turns the object so its Y axis points there.</summary>
        public Vector3 up
        {
            get { return rotation * new Vector3(0f, 1f, 0f); }
            set { rotation = FromToRotation(new Vector3(0f, 1f, 0f), value); }
        }

        // A point in this transform's local space, in world space.
        internal Vector3 LocalToWorldPoint(Vector3 p)
        {
            Vector3 r = m_LocalRotation * new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z) + m_LocalPosition;
            return ReferenceEquals(m_Parent, null) ? r : m_Parent.LocalToWorldPoint(r);
        }

        // A world point in this transform's local space.
        internal Vector3 WorldToLocalPoint(Vector3 p)
        {
            Vector3 q = ReferenceEquals(m_Parent, null) ? p : m_Parent.WorldToLocalPoint(p);
            q = Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition);
            return new Vector3(SafeDiv(q.x, m_LocalScale.x), SafeDiv(q.y, m_LocalScale.y), SafeDiv(q.z, m_LocalScale.z));
        }

        private static float SafeDiv(float a, float b) { return b == 0f ? 0f : a / b; }

        // ---------------------------------------------------------------- hierarchy

        /// <summary>The parent; setting it keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Moves this transform under parent (null: to the root). With worldPositionStays the world
        /// position, rotation and scale are kept; otherwise the local values are.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (m_Destroyed)
                return;
            if (!ReferenceEquals(parent, null) && parent.m_Destroyed)
            {
                Debug.LogError("SetParent: the new parent of '" + name + "' has been destroyed.");
                return;
            }
            if (ReferenceEquals(parent, m_Parent))
                return;
            for (Transform t = parent; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: '" + parent.name + "' is '" + name + "' itself or one of its children.");
                    return;
                }
            }

            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;

            if (!ReferenceEquals(m_Parent, null))
                m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (!ReferenceEquals(parent, null))
                parent.m_Children.Add(this);

            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                if (ReferenceEquals(parent, null))
                {
                    m_LocalScale = worldScale;
                }
                else
                {
                    Vector3 ps = parent.lossyScale;
                    m_LocalScale = new Vector3(SafeDiv(worldScale.x, ps.x), SafeDiv(worldScale.y, ps.y), SafeDiv(worldScale.z, ps.z));
                }
            }

            if (!ReferenceEquals(parent, null))
            {
                GameObject pgo = parent.m_GameObject;
                Engine.SetSceneFlags(go, pgo.m_DontDestroyOnLoad, pgo.m_IsPrefab);
            }

            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive)
                Engine.OnActiveInHierarchyChanged(go, nowActive);
        }

        /// <summary>The direct children, in hierarchy order (a snapshot: changes while enumerating are safe).</summary>
        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        // ---------------------------------------------------------------- turning and moving

        public void LookAt(Transform target)
        {
            LookAt(target.position, new Vector3(0f, 1f, 0f));
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, new Vector3(0f, 1f, 0f));
        }

        /// <summary>Turns the forward axis toward worldPosition, the up axis as near worldUp as it can be.</summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 f = worldPosition - position;
            if (f.sqrMagnitude < 1e-12f)
                return;
            rotation = Quaternion.LookRotation(f, worldUp);
        }

        /// <summary>Moves by (x, y, z) along this transform's own axes.</summary>
        public void Translate(float x, float y, float z)
        {
            position = position + rotation * new Vector3(x, y, z);
        }

        /// <summary>Turns by the euler angles (degrees) about this transform's own axes.</summary>
        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = Normalize(m_LocalRotation * Quaternion.Euler(eulers));
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        // ---------------------------------------------------------------- math helpers

        internal static Quaternion Normalize(Quaternion q)
        {
            double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
            if (n < 1e-12)
                return Quaternion.identity;
            if (Math.Abs(n - 1.0) < 1e-7)
                return q;
            return new Quaternion((float)(q.x / n), (float)(q.y / n), (float)(q.z / n), (float)(q.w / n));
        }

        // The shortest rotation that turns direction from onto direction to.
        private static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 a = from.normalized;
            Vector3 b = to.normalized;
            if (a.sqrMagnitude == 0f || b.sqrMagnitude == 0f)
                return Quaternion.identity;
            float dot = Vector3.Dot(a, b);
            if (dot < -0.999999f)
            {
                // Opposite directions: half a turn about any axis perpendicular to from.
                Vector3 axis = Vector3.Cross(new Vector3(1f, 0f, 0f), a);
                if (axis.sqrMagnitude < 1e-6f)
                    axis = Vector3.Cross(new Vector3(0f, 1f, 0f), a);
                axis = axis.normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            Vector3 c = Vector3.Cross(a, b);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + dot));
        }
    }
}
