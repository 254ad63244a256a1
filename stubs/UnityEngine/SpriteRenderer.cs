// Stand-in for Unity's UnityEngine.SpriteRenderer, written for this project: sprite and colour state only;
// nothing is drawn.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        private Sprite m_Sprite;
        private Color m_Color = new Color(1f, 1f, 1f, 1f);

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>Tint colour (default white).</summary>
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
