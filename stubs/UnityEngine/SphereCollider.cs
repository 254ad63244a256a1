// Stand-in for Unity's UnityEngine.SphereCollider, written for this project: a sphere of radius 0.5 at
// the transform's position; the radius scales with the largest axis of the lossy scale, as in Unity.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        internal override bool TryGetShape(out PhysicsShape shape)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            float r = 0.5f * MaxAbs(MaxAbs(scale.x, scale.y), scale.z);
            shape = PhysicsShape.Sphere(t.position, r);
            return !float.IsNaN(r);
        }
    }
}
