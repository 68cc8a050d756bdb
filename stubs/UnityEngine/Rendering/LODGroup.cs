// Stand-in for Unity's UnityEngine.LODGroup and LOD: the levels and their renderers kept as values; no level switching.
using System;

namespace UnityEngine
{
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public class LODGroup : Component
    {
        bool enabledValue = true;
        LOD[] levels = new LOD[0];

        public bool enabled
        {
            get => enabledValue;
            set => enabledValue = value;
        }

        public int lodCount => levels.Length;

        /// <summary>
        /// Always empty here, since nothing in this class sets the levels; Unity returns the levels
        /// given to SetLODs.
        /// </summary>
        public LOD[] GetLODs()
        {
            LOD[] copy = new LOD[levels.Length];
            for (int i = 0; i < levels.Length; i++)
                copy[i] = new LOD(levels[i].screenRelativeTransitionHeight, levels[i].renderers != null ? (Renderer[])levels[i].renderers.Clone() : new Renderer[0]);
            return copy;
        }
    }
}
