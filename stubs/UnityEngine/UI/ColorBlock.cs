// Stand-in for Unity's UnityEngine.UI.ColorBlock, written for this project: the tint colours of a Selectable
// (a struct, edited as a copy and assigned back).
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        private Color m_NormalColor;
        private Color m_HighlightedColor;
        private Color m_PressedColor;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }

        /// <summary>Unity's defaults: white, light grey when highlighted, grey when pressed.</summary>
        public static ColorBlock defaultColorBlock
        {
            get
            {
                ColorBlock block = new ColorBlock();
                block.m_NormalColor = new Color(1f, 1f, 1f, 1f);
                block.m_HighlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f);
                block.m_PressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f);
                return block;
            }
        }
    }
}
