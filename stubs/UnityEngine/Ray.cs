// Stand-in for Unity's UnityEngine.Ray, written for this project.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }

        // Stored normalized, as in Unity.
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
    }
}
