// Stand-in for Unity's UnityEngine.UI.Selectable, written for this project: interactable state and colours;
// nothing is drawn.
namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        private bool m_Interactable = true;
        private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        /// <summary>Whether the element takes clicks (default true).</summary>
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
    }
}
