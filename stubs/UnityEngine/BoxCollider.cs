// Stand-in for Unity's UnityEngine.BoxCollider, written for this project: a box of `size` around `center`
// in the transform's local space (so it turns and scales with the transform).
using System;

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 m_Center;
        private Vector3 m_Size = new Vector3(1f, 1f, 1f);

        /// <summary>Centre in local space (default zero).</summary>
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }

        /// <summary>Size in local space (default 1,1,1).</summary>
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override bool TryGetShape(out PhysicsShape shape)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Quaternion rotation = t.rotation;
            Vector3 half = new Vector3(
                Math.Abs(m_Size.x * scale.x) * 0.5f,
                Math.Abs(m_Size.y * scale.y) * 0.5f,
                Math.Abs(m_Size.z * scale.z) * 0.5f);
            Vector3 worldCenter = t.position + rotation * ScaleBy(m_Center, scale);
            shape = PhysicsShape.Box(worldCenter, rotation, half);
            return !(float.IsNaN(half.x) || float.IsNaN(half.y) || float.IsNaN(half.z));
        }
    }
}
