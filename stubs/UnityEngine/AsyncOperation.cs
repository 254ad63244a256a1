// Stand-in for Unity's UnityEngine.AsyncOperation, written for this project: the progress of a background
// operation run by the stand-in's frame loop (a scene load), or one that is done at once.
namespace UnityEngine
{
    public class AsyncOperation
    {
        private float m_Progress;
        private bool m_IsDone;

        internal AsyncOperation(bool done)
        {
            if (done)
                SetDone();
        }

        /// <summary>0 to 1; a scene load stays at 0.9 until it is activated.</summary>
        public float progress { get { return m_Progress; } }

        public bool isDone { get { return m_IsDone; } }

        internal void SetProgress(float value) { m_Progress = value; }

        internal void SetDone()
        {
            m_Progress = 1f;
            m_IsDone = true;
        }
    }
}
