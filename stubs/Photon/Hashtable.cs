// Stand-in for ExitGames.Client.Photon.Hashtable and PUN's namespace Photon (Photon's libraries cannot be had here): a dictionary whose indexer answers null for a missing key.
using System.Collections.Generic;

namespace Photon
{
    // src imports the namespace but uses nothing from it; a Photon.MonoBehaviour here would clash with UnityEngine's.
    public static class PunNamespacePlaceholder { }
}

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key] { get => TryGetValue(key, out var v) ? v : null; set => base[key] = value; }

        // PUN's property update: only string keys count, a null value removes the key; returns what was applied.
        internal Hashtable Merge(Hashtable props)
        {
            var applied = new Hashtable();
            foreach (var kv in props)
            {
                if (!(kv.Key is string)) continue;
                applied[kv.Key] = kv.Value;
                if (kv.Value == null) Remove(kv.Key); else base[kv.Key] = kv.Value;
            }
            return applied;
        }
    }
}
