// Stand-in for Unity's UnityEngine.UI.Text, written for this project: the text state only; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string m_Text = string.Empty;

        /// <summary>The shown string (null is kept as empty, as Unity does).</summary>
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }
}
