/*
 * BuffR groups per-type presentation data, and BuffS holds one instance's type, level and
 * remaining time. Clone copies BuffS field by field, so a copy's lv and leftT change on their own.
 */
using UnityEngine;

[System.Serializable]
public class BuffR {
    public BuffType type;
    public Sprite icon;
    public Transform p_effect;
    public Buff buff;
    public Color color;
}
[System.Serializable]
public class BuffS : System.ICloneable {
    public BuffType type;
    public int lv;
    public float leftT;

    public object Clone() {
        return this.MemberwiseClone();
    }
}
