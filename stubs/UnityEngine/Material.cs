// Stand-in for Unity's UnityEngine.Material, written for this project: colour properties by name; nothing is
// drawn. A new material's shader has the "_Color" (white) and "_EmissionColor" (black) properties.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly string[] s_ShaderColorProperties = { "_Color", "_EmissionColor" };

        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material()
        {
            m_Colors["_Color"] = new Color(1f, 1f, 1f, 1f);
            m_Colors["_EmissionColor"] = new Color(0f, 0f, 0f, 1f);
        }

        /// <summary>A copy of source with the same property values (as Unity's Material(Material)).</summary>
        public Material(Material source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            foreach (KeyValuePair<string, Color> pair in source.m_Colors)
                m_Colors[pair.Key] = pair.Value;
            name = source.name;
        }

        /// <summary>True when the material's shader has the property.</summary>
        public bool HasProperty(string name)
        {
            if (name == null)
                return false;
            return Array.IndexOf(s_ShaderColorProperties, name) >= 0;
        }

        public void SetColor(string name, Color value)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            m_Colors[name] = value;
        }

        /// <summary>The value set for the property; a property never set reads as clear (0,0,0,0).</summary>
        public Color GetColor(string name)
        {
            Color value;
            if (name != null && m_Colors.TryGetValue(name, out value))
                return value;
            return new Color(0f, 0f, 0f, 0f);
        }
    }
}
