// Stand-in for Unity's UnityEngine.LayerMask, written for this project: one layer name table shared by
// GetMask and NameToLayer; a name not seen before gets the next free layer index.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers; user layers start at 8.
        private const int FirstUserLayer = 8;
        private const int LayerCount = 32;

        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };
        private static int s_NextFree = FirstUserLayer;

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
                throw new ArgumentNullException("layerNames");
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                    mask |= 1 << layer;
            }
            return mask;
        }

        /// <summary>The layer index of the name; a new name takes the next free user layer (8..31).</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            lock (s_Lock)
            {
                int layer;
                if (s_Layers.TryGetValue(layerName, out layer))
                    return layer;
                if (s_NextFree >= LayerCount)
                    throw new InvalidOperationException("No free layer left for \"" + layerName + "\" (32 layers at most).");
                layer = s_NextFree++;
                s_Layers.Add(layerName, layer);
                return layer;
            }
        }
    }
}
