/*
 * Holds the serializable data for one item: resource path, level, UI slot indexes, price, stats,
 * typed data entries and socket strings. The runtime links owner, p, ins and canUse are
 * NonSerialized and left out of JSON, so after loading LinkPrefab restores p from path and sets
 * owner. ApplyLvAndCondition recomputes price and stats from the level and then scales the stats
 * by condition. The static helpers link prefabs and add items to lists with stacking.
 */
using System.Collections.Generic;
using System;
using Sirenix.OdinInspector;
using Newtonsoft.Json;

#pragma warning disable 618

[Serializable]
public class SlotItemS : System.ICloneable
{
    // the path which is  on Resource folder 
    // the path is required to make a copy of SlotItem
    public string path;
    public int lv = 1;
    public int uiSlotIdx = 1000;
    public List<int> subSiUiSlotIdxs;

    [NonSerialized]
    public Actor owner;
    [NonSerialized]
    public SlotItem p;
    [NonSerialized]
    public SlotItem ins;
    [NonSerialized]
    public bool canUse = true;

    public StatS price;
    public List<StatS> stats;
    public List<ActorData> datas;
    public List<string> socketeds;

    public SlotItemS() { }

    /// <summary>
    /// Shallow copy: the lists and price are shared with the original.
    /// </summary>
    public object Clone() { return base.MemberwiseClone(); }

    public SlotItemS Duplicate()
    {
        // Deep copy through a JSON round trip: NonSerialized links are dropped, then owner and p
        // are reattached, while ins stays null and canUse is back to true.
        var copy = JsonConvert.DeserializeObject<SlotItemS>(JsonConvert.SerializeObject(this));
        copy.owner = owner;
        copy.p = p;

        return copy;
    }


    public void ApplyLvAndCondition()
    {
        price.l = lv;
        // The price maximum is the rounded geometric term for the level from price.r.i and
        // price.r.f, and the current price is set to it.
        price.m = UnityEngine.Mathf.Round(JMethod.GetGeometricSequence(price.r.i, price.r.f, price.l));
        price.c = price.m;

        if (stats != null)
        {
            // set stat initial value
            for (int i = 0; i < stats.Count; i++)
            {
                StatS s = stats[i];

                s.l = lv;
                // Linear growth per level: r.i 10 and r.f 2 at level 3 give 10 + 2 * 2 = 14.
                s.m = s.r.i + s.r.f * (s.l - 1);

                switch (s.t)
                {
                    // Hp, Mp, Stamina and Condition keep their current amount, cooldowns reset to
                    // 0, and all others fill to the new maximum.
                    case StatType.Hp:
                    case StatType.Mp:
                    case StatType.Stamina:
                    case StatType.Condition:
                        break;
                    case StatType.CoolTime:
                        s.c = 0;
                        break;
                    default:
                        s.c = s.m;
                        break;
                }
            }
        }

        // apply condition
        StatS condition = stats.Get(StatType.Condition);

        if (condition != null)
        {
            // Mathf.Lerp clamps its factor, so the ratio runs from 0.5 at zero condition to 1 at
            // full. Condition 50 of 100 gives 0.75, which turns a maximum of 14 into 10.5 and caps
            // the current value there.
            float conditionRatio = UnityEngine.Mathf.Lerp(.5f, 1, condition.c / condition.m);

            for (int i = 0; i < stats.Count; i++)
            {
                StatS s = stats[i];

                switch (s.t)
                {
                    case StatType.Condition:
                        break;

                    default:
                        s.m *= conditionRatio;
                        s.c = Math.Min(s.c, s.m);
                        break;
                }
            }
        }
    }
}

public static class SlotItemStatic
{
    // - after loading sis from json, use this method for linking prefab for each sis' path
    public static void LinkPrefab(this List<SlotItemS> _slotItemSs, Controllable _owner)
    {
        for (int i = 0; i < _slotItemSs.Count; i++)
        {
            SlotItemS s = _slotItemSs[i];

            // Loads p from the Resources path; a path with no asset leaves p null.
            s.p = UnityEngine.Resources.Load<SlotItem>(s.path);
            s.owner = _owner;

            // This only applies when the stage restricts thing types. Food gets its cooldown
            // cleared and skips the check, keeping canUse, while any other Thing is usable only if
            // its type is allowed.
            if (Stage.ins.allowedThingTypes.Count > 0)
            {
                if (s.p is Thing)
                {
                    Thing thing = (Thing)s.p;

                    switch (thing.type)
                    {
                        case Thing.Type.Food:
                            {
                                UnityEngine.Debug.Log("aslkdsfasldfjljasdflasfj");
                                s.stats.Get(StatType.CoolTime).c = 0;
                                continue;
                            }

                        default:
                            break;
                    }

                    s.canUse = Stage.ins.allowedThingTypes.Contains(thing.type);
                }
            }
        }
    }

    public static void AddSlotItemS(this List<SlotItemS> _toSisS, SlotItemS _siS, int _qunatity)
    {
        // do stacking if the thing item can be stacked
        bool _isStackable = false;

        if (_siS.p is Thing)
        {
            _isStackable = ((Thing)_siS.p).canStack;
        }

        // Stackable Things merge into an entry with the same path and level by adding quantity,
        // and the incoming entry is not added. Otherwise the entry is added with its quantity set.
        if (_isStackable)
        {
            // try stacking
            SlotItemS stackableSi = _toSisS.Find(x => x.path == _siS.path && x.lv == _siS.lv);

            // if stackable
            if (stackableSi != null)
            {
                stackableSi.AddQuantity(_qunatity);
                _siS = null;
            }
            else
            {
                // SetQuantity changes only an existing Quantity entry, so an item without one
                // still reads as 1.
                _siS.SetQuantity(_qunatity);
                _toSisS.Add(_siS);
            }
        }
        else
        {
            _siS.SetQuantity(_qunatity);
            _toSisS.Add(_siS);
        }
    }
}
