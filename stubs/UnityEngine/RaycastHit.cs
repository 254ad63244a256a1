// Stand-in for Unity's UnityEngine.RaycastHit, written for this project: what Physics.Raycast hit. A miss
// leaves the default value, whose collider is null.
namespace UnityEngine
{
    public struct RaycastHit
    {
        private Collider m_Collider;
        private Vector3 m_Point;
        private float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Distance = distance;
        }

        /// <summary>The collider hit (null for a miss).</summary>
        public Collider collider { get { return m_Collider; } }

        /// <summary>World point where the ray entered the collider.</summary>
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }

        /// <summary>Distance from the ray's origin to the point.</summary>
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
    }
}
