// Stand-in for Unity's UnityEngine.Light, written for this project: the intensity value only; nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        private float m_Intensity = 1f;

        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
    }
}
