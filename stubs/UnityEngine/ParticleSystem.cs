// Stand-in for Unity's UnityEngine.ParticleSystem, written for this project: play/pause/stop state only;
// nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_Playing;
        private bool m_Paused;

        public bool isPlaying { get { return m_Playing; } }

        public bool isPaused { get { return m_Paused; } }

        /// <summary>
        /// Play, Pause and Stop ignore child systems, which Unity's include by default.
        /// </summary>
        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Playing)
            {
                m_Playing = false;
                m_Paused = true;
            }
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }
    }
}
