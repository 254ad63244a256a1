// Stand-in for Unity's UnityEngine.WaitForSeconds, written for this project: yielded by a coroutine to wait
// that many seconds of scaled time.
namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}
