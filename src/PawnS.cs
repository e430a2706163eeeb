/*
 * Serializable state for one pawn: identity, progress, currencies, stats, carried and stored
 * items, rides, buffs, quests and social standing, plus its last world position and rotation. The
 * back reference p is marked NonSerialized.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PawnS
{
    [NonSerialized, HideInInspector]
    public Pawn p;

    public string name;
    public string path;
    public Faction faction;
    public string stage;
    public int lv;
    [HideInInspector]
    public int kills;
    [HideInInspector]
    public int deaths;
    public float exp;
    public float gold;
    public float capacity;
    public float skillPoint;

    public int stageIdx;
    public int storyIdx;
    public bool isStoryShown;
    public List<int> appliedSkins;
    public List<int> skins;
    public List<Mastery> masteries;
    public List<StatS> statSs;
    public List<SlotItemS> thingSs;
    public List<SlotItemS> skillSs;
    public List<SlotItemS> thingSsOnSafe;
    public List<RideS> rideSs;
    public List<BuffS> buffSs;
    public List<QuestS> questSs;
    public List<Relation> relations;
    public List<Reputation> factionScores;
    public List<string> collegues;
    public string data;

    //world data
    [HideInInspector]
    public Vector3 pos;

    [HideInInspector]
    public Quaternion rot;

    /// <summary>
    /// Round-trips through JSON to build a deep copy that shares no lists with the original, so
    /// changing one leaves the other untouched.
    /// </summary>
    public PawnS Duplicate()
    {
        return JsonConvert.DeserializeObject<PawnS>(JsonConvert.SerializeObject(this));
    }
}
