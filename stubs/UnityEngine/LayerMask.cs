// Stand-in for UnityEngine's LayerMask (Unity cannot be had here): the members the game calls, with a small fixed layer table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
            }
            // Layers 8 to 31 have no names here and go only by their number as text, so "12" gives
            // 12 and LayerToName(12) gives "12"; Unity uses the names set in the project's layer
            // settings.
            if (layerName != null && layerName.Length <= 2 && int.TryParse(layerName, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int n) && n >= 8 && n <= 31 && n.ToString(System.Globalization.CultureInfo.InvariantCulture) == layerName) return n;
            return -1;
        }

        public static string LayerToName(int layer)
        {
            switch (layer)
            {
                case 0: return "Default";
                case 1: return "TransparentFX";
                case 2: return "Ignore Raycast";
                case 4: return "Water";
                case 5: return "UI";
            }
            return layer >= 8 && layer <= 31 ? layer.ToString(System.Globalization.CultureInfo.InvariantCulture) : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames) { int layer = NameToLayer(name); if (layer != -1) mask |= 1 << layer; }
            return mask;
        }
    }
}
