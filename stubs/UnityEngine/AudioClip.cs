// Stand-in for Unity's UnityEngine.AudioClip, written for this project: a placeholder clip with a length
// in seconds; nothing is heard. The public constructor and settable length let the host make placeholders.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float m_Length;

        public AudioClip() { }

        /// <summary>Length in seconds (never negative).</summary>
        public float length { get { return m_Length; } set { m_Length = value < 0f ? 0f : value; } }
    }
}
