// Stand-in for Unity's UnityEngine.Camera, written for this project: a perspective camera at its
// transform (looking along its forward, up along its up) for the viewport conversions; nothing
// is drawn. The screen size is Host.ScreenWidth x Host.ScreenHeight.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float m_FieldOfView = 60f;
        private float m_Aspect;
        private bool m_AspectSet;

        /// <summary>The first enabled Camera on an active object tagged "MainCamera", else null.</summary>
        public static Camera main
        {
            get
            {
                GameObject[] tagged = GameObject.FindGameObjectsWithTag("MainCamera");
                if (tagged == null)
                    return null;
                foreach (GameObject go in tagged)
                {
                    if (go == null || !go.activeInHierarchy)
                        continue;
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                        return camera;
                }
                return null;
            }
        }

        /// <summary>Vertical field of view in degrees (default 60, kept within 0.00001..179).</summary>
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value < 1e-5f ? 1e-5f : (value > 179f ? 179f : value); }
        }

        /// <summary>Width / height; the screen's until set.</summary>
        public float aspect
        {
            get
            {
                if (m_AspectSet)
                    return m_Aspect;
                float height = Host.ScreenHeight;
                return height > 0f ? Host.ScreenWidth / height : 1f;
            }
            set
            {
                m_Aspect = value;
                m_AspectSet = true;
            }
        }

        /// <summary>The world point at viewport (x, y) (0..1 from the bottom left) and z units in front of the
        /// camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float tanHalf = TanHalfFov();
            float halfHeight = position.z * tanHalf;
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3(
                (position.x * 2f - 1f) * halfWidth,
                (position.y * 2f - 1f) * halfHeight,
                position.z);
            return LocalToWorld(local);
        }

        /// <summary>The viewport point of a world point: x, y 0..1 inside the view, z its distance in front of
        /// the camera (negative behind it).</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = WorldToLocal(position);
            float z = local.z;
            float depth = Math.Abs(z) < 1e-9f ? (z < 0f ? -1e-9f : 1e-9f) : z;
            float tanHalf = TanHalfFov();
            float x = local.x / (depth * tanHalf * aspect);
            float y = local.y / (depth * tanHalf);
            return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, z);
        }

        private float TanHalfFov()
        {
            return (float)Math.Tan(m_FieldOfView * 0.5f * Math.PI / 180.0);
        }

        private Vector3 LocalToWorld(Vector3 local)
        {
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        private Vector3 WorldToLocal(Vector3 world)
        {
            Transform t = transform;
            Quaternion rotation = t.rotation;
            Vector3 d = world - t.position;
            Vector3 right = rotation * new Vector3(1f, 0f, 0f);
            Vector3 up = rotation * new Vector3(0f, 1f, 0f);
            Vector3 forward = rotation * new Vector3(0f, 0f, 1f);
            return new Vector3(Dot(d, right), Dot(d, up), Dot(d, forward));
        }

        private static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    }
}
