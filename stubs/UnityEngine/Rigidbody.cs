// Stand-in for Unity's UnityEngine.Rigidbody, written for this project: velocity, gravity, forces and
// drag, integrated by Physics at each fixed step (no collision response, no rotation).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private Vector3 m_Velocity;
        private float m_Drag;
        // Queued for the next fixed step: acceleration from AddForce.
        private Vector3 m_PendingAcceleration;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        /// <summary>Linear drag, scene data (default 0): each fixed step keeps 1 - drag * dt of the velocity.</summary>
        public float drag { get { return m_Drag; } set { m_Drag = value; } }

        /// <summary>Adds a world-space force, applied at the next fixed step.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            m_PendingAcceleration = m_PendingAcceleration + force;
        }

        /// <summary>Adds a force given in the body's local space (turned by its rotation).</summary>
        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            AddForce(transform.rotation * force, mode);
        }

        /// <summary>One fixed step, as PhysX does it: velocity += (gravity + queued acceleration) * dt,
        /// velocity *= max(0, 1 - drag * dt), then position += velocity * dt.</summary>
        internal void Integrate(float dt, Vector3 gravity)
        {
            Vector3 acceleration = m_PendingAcceleration;
            m_PendingAcceleration = default(Vector3);
            acceleration = acceleration + gravity;
            m_Velocity = (m_Velocity + acceleration * dt) * System.Math.Max(0f, 1f - m_Drag * dt);
            Transform t = transform;
            t.position = t.position + m_Velocity * dt;
        }
    }
}
