/*
 * Serializable requirement data: a minimum level plus lists of stats, masteries, slot items and
 * relations, with methods taking a pawn or its stats to test against it.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[System.Serializable]
public class Requirement
{
    public int lv = 0;

    public List<StatS> stats;
    public List<Mastery> masteries;
    public List<SlotItemS> slotItems;
    public List<Relation> relations;

    /// <summary>
    /// A plain serialized value and separate from GetSatisfiedConditionItemsPoint, which computes
    /// its own local total.
    /// </summary>
    public int satisfiedConditionItemsPoint = 0;

    public Requirement() { }

    public int GetSatisfiedConditionItemsPoint(Pawn pawn)
    {
        int itemPoint = 0;

        for (int i = 0; i < slotItems.Count; i++)
        {
            var e = slotItems[i];
        }
        return itemPoint;
    }

    public bool IsSatisfiedBy(PawnS _pawnS)
    {
        return false;
    }

    public bool CheckCondition(
        float relation,
        List<StatS> stats,
        List<SlotItemS> pickupSs,
        List<SlotItemS> skillSs
    )
    {
        return true;
    }
}
