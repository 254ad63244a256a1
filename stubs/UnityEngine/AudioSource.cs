// Stand-in for Unity's UnityEngine.AudioSource, written for this project: playing state the code sets and
// reads; nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private bool m_Playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        /// <summary>True from Play until Stop (Play on a disabled source or an inactive object does nothing,
        /// as in Unity).</summary>
        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            if (!CanPlay())
                return;
            m_Playing = true;
        }

        public void PlayOneShot(AudioClip clip)
        {
            // A one-shot sound leaves clip and isPlaying as they are; nothing is heard.
        }

        public void Stop()
        {
            m_Playing = false;
        }

        private bool CanPlay()
        {
            return enabled && gameObject != null && gameObject.activeInHierarchy;
        }
    }
}
