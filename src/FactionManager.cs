/*
 * Holds per-faction display data (colour, icon, title) and lets callers look it up by faction
 * through the first-awakened instance in ins.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[System.Serializable]
public class FactionInfo
{
    public Faction faction;
    public Color color;
    public Sprite icon;
    public JLang.Data title;
}

public class FactionManager : MonoBehaviour
{
    public static FactionManager ins;
    public List<FactionInfo> factionInfos;


    private void Awake()
    {
        if (ins)
        {
            return;
        }
        else
            ins = this;
    }

    public FactionInfo GetFactionInfo(Faction _faction)
    {
        // Returns the first entry for _faction, or null if the list has none.
        return factionInfos.Find(x => x.faction == _faction);
    }

    public bool IsEnemy(Controllable a, Controllable b)
    {
        return false;
    }
}
