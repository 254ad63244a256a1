// Stand-in for Unity's UnityEngine.CapsuleCollider, written for this project: a capsule around `center` in
// local space, `height` long (caps included) along the local axis `direction` (0 = X, 1 = Y, 2 = Z). The
// height scales with that axis of the lossy scale, the radius with the larger of the other two.
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        private Vector3 m_Center;
        private float m_Radius = 0.5f;
        private float m_Height = 2f;
        private int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }

        /// <summary>Radius in local space (default 0.5).</summary>
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        /// <summary>Total height in local space, caps included (default 2).</summary>
        public float height { get { return m_Height; } set { m_Height = value; } }

        /// <summary>Local axis of the height: 0 = X, 1 = Y (default), 2 = Z.</summary>
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        internal override bool TryGetShape(out PhysicsShape shape)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Quaternion rotation = t.rotation;
            Vector3 localAxis;
            float axisScale, radiusScale;
            switch (m_Direction)
            {
                case 0:
                    localAxis = new Vector3(1f, 0f, 0f);
                    axisScale = Math.Abs(scale.x);
                    radiusScale = MaxAbs(scale.y, scale.z);
                    break;
                case 2:
                    localAxis = new Vector3(0f, 0f, 1f);
                    axisScale = Math.Abs(scale.z);
                    radiusScale = MaxAbs(scale.x, scale.y);
                    break;
                default:
                    localAxis = new Vector3(0f, 1f, 0f);
                    axisScale = Math.Abs(scale.y);
                    radiusScale = MaxAbs(scale.x, scale.z);
                    break;
            }
            float r = Math.Abs(m_Radius) * radiusScale;
            float halfHeight = Math.Abs(m_Height) * axisScale * 0.5f;
            float segmentHalf = halfHeight > r ? halfHeight - r : 0f;
            Vector3 worldCenter = t.position + rotation * ScaleBy(m_Center, scale);
            Vector3 axis = rotation * localAxis;
            shape = PhysicsShape.Capsule(worldCenter - axis * segmentHalf, worldCenter + axis * segmentHalf, r);
            return !float.IsNaN(r) && !float.IsNaN(segmentHalf);
        }
    }
}
