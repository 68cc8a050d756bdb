// Stand-in for Unity's UnityEngine.LayerMask, over the fixed layer table of this project.
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_Names = CreateTable();

        [SerializeField] int m_Bits;

        public int value
        {
            get => m_Bits;
            set => m_Bits = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Bits;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Bits = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            for (int i = 0; i < s_Names.Length; i++)
                if (s_Names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            // A null array gives 0 in this stub, unlike Unity, which throws ArgumentNullException.
            if (layerNames == null) return 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }

        static string[] CreateTable()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[6] = "Terrain";
            names[7] = "Environment";
            names[8] = "Player";
            names[9] = "Enemy";
            names[11] = "Shells";
            return names;
        }
    }
}
