// Stand-in for Unity's UnityEngine.SphereCollider, written for this project: a sphere of `radius` around
// `center` in local space; the radius scales with the largest axis of the lossy scale, as in Unity.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        private Vector3 m_Center;
        private float m_Radius = 0.5f;

        internal override bool TryGetShape(out PhysicsShape shape)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            float s = MaxAbs(MaxAbs(scale.x, scale.y), scale.z);
            float r = Math.Abs(m_Radius) * s;
            Vector3 worldCenter = t.position + t.rotation * ScaleBy(m_Center, scale);
            shape = PhysicsShape.Sphere(worldCenter, r);
            return !float.IsNaN(r);
        }
    }
}
