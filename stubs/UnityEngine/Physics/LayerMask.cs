// Stand-in for Unity's LayerMask: a 32-bit set of layers that converts to and from int, and the
// table of layer names (Unity's built-in ones, plus user layers 8..31 that an unknown name claims
// on first look-up).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] names = CreateNames();

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        private static string[] CreateNames()
        {
            string[] n = new string[32];
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[5] = "UI";
            return n;
        }

        /// <summary>
        /// The layer with this name. An unknown name takes the next free user layer, so names
        /// the host did not set up still get a layer of their own; -1 when none is left.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (int i = 0; i < 32; i++)
            {
                if (names[i] == layerName)
                {
                    return i;
                }
            }
            for (int i = 8; i < 32; i++)
            {
                if (names[i] == null)
                {
                    names[i] = layerName;
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null)
            {
                return mask;
            }
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
