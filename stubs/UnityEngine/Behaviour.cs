// Stand-in for Unity's UnityEngine.Behaviour, written for this project: a component that can be enabled
// and disabled. A disabled MonoBehaviour gets no Start, Update or FixedUpdate.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (!ReferenceEquals(mb, null))
                    Engine.OnEnabledChanged(mb, value);
            }
        }
    }
}
