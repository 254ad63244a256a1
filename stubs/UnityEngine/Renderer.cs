// Stand-in for Unity's UnityEngine.Renderer, written for this project: enabled state and materials; nothing
// is drawn. Each renderer starts with one material. Reading materials hands back materials owned
// by this renderer (copied on first read, as Unity instantiates them), so changing them never tints another
// renderer, including the original of a clone.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials;
        // Instance id of the renderer for which m_Materials are instances (an id, not a reference, so that
        // Instantiate's field copy keeps pointing at the original): a clone sees another id and makes its own
        // instances on first read.
        private int m_InstancedFor;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>A new array of this renderer's own material instances.</summary>
        public Material[] materials
        {
            get { return (Material[])InstancedMaterials().Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_InstancedFor = m_InstanceId;
            }
        }

        private Material[] InstancedMaterials()
        {
            if (m_Materials == null)
            {
                m_Materials = new Material[] { new Material() };
                m_InstancedFor = m_InstanceId;
            }
            else if (m_InstancedFor != m_InstanceId)
            {
                Material[] copies = new Material[m_Materials.Length];
                for (int i = 0; i < copies.Length; i++)
                    copies[i] = m_Materials[i] == null ? null : new Material(m_Materials[i]);
                m_Materials = copies;
                m_InstancedFor = m_InstanceId;
            }
            return m_Materials;
        }
    }
}
