// Stand-in for Unity's UnityEngine.UI.Graphic, written for this project: the colour state only; nothing is
// drawn.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        private Color m_Color = new Color(1f, 1f, 1f, 1f);

        /// <summary>Tint colour (default white).</summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
