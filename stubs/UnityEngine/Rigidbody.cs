// Stand-in for Unity's UnityEngine.Rigidbody, written for this project: velocity, gravity and forces,
// integrated by Physics at each fixed step (no collision response, no rotation).
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private Vector3 m_Velocity;
        private bool m_UseGravity = true;
        private bool m_IsKinematic;
        private float m_Mass = 1f;
        // Queued for the next fixed step: acceleration from Force/Acceleration, velocity change from
        // Impulse/VelocityChange.
        private Vector3 m_PendingAcceleration;
        private Vector3 m_PendingVelocityChange;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        /// <summary>Adds a world-space force, applied at the next fixed step.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic)
                return;
            switch (mode)
            {
                case ForceMode.Force:
                    m_PendingAcceleration = m_PendingAcceleration + force / m_Mass;
                    break;
                case ForceMode.Acceleration:
                    m_PendingAcceleration = m_PendingAcceleration + force;
                    break;
                case ForceMode.Impulse:
                    m_PendingVelocityChange = m_PendingVelocityChange + force / m_Mass;
                    break;
                case ForceMode.VelocityChange:
                    m_PendingVelocityChange = m_PendingVelocityChange + force;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("mode");
            }
        }

        /// <summary>Adds a force given in the body's local space (turned by its rotation).</summary>
        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            AddForce(transform.rotation * force, mode);
        }

        /// <summary>One fixed step: velocity += queued changes + (gravity + queued acceleration) * dt,
        /// then position += velocity * dt.</summary>
        internal void Integrate(float dt, Vector3 gravity)
        {
            Vector3 acceleration = m_PendingAcceleration;
            Vector3 velocityChange = m_PendingVelocityChange;
            m_PendingAcceleration = default(Vector3);
            m_PendingVelocityChange = default(Vector3);
            if (m_IsKinematic)
                return;
            if (m_UseGravity)
                acceleration = acceleration + gravity;
            m_Velocity = m_Velocity + velocityChange + acceleration * dt;
            Transform t = transform;
            t.position = t.position + m_Velocity * dt;
        }
    }
}
