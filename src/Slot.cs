/*
 * A Slot of a given Type holds one SlotItem for a Controllable, and static helpers move and swap
 * items between slots. Filling a slot reuses the SlotItem already showing the same SlotItemS in
 * any of the owner's slots, or takes a new one from the pool. Filling adds the item's Defense stat
 * to the owner's totalDefense and clearing subtracts it again, so fills and clears must pair up to
 * keep the total right.
 */
using System;
using UnityEngine;
#pragma warning disable 618

public static class SlotStatic
{
    /// <summary>
    /// Plain equality: Type members are not bit flags, so only the identical type matches.
    /// </summary>
    public static bool HasFlag(this Slot.Type a, Slot.Type _type)
    {
        return a == _type;
    }

    public static void MoveTo(this SlotItem _slotItem, Slot _to)
    {
        _slotItem.slot = _to;
        _to.si = _slotItem;
        // Links item and slot in both directions and hides the item's GameObject.
        _slotItem.gameObject.SetActive(false);
    }

    public static void Swap(this SlotItem _slotItemA, SlotItem _slotItemB)
    {
        Slot slotA = _slotItemA.slot;
        Slot slotB = _slotItemB.slot;

        _slotItemA.slot = slotB;
        slotB.si = _slotItemA;
        // Each item is attached under the other slot's transform and hidden.
        JMethod.AttachTo(_slotItemA.gameObject, slotB.tr, Vector3.zero, Vector3.zero, Vector3.one);
        _slotItemA.gameObject.SetActive(false);

        _slotItemB.slot = slotA;
        slotA.si = _slotItemB;
        JMethod.AttachTo(_slotItemB.gameObject, slotA.tr, Vector3.zero, Vector3.zero, Vector3.one);
        _slotItemB.gameObject.SetActive(false);
    }
}

[Serializable]
public class Slot
{
    public enum Type
    {
        ActiveSkill,
        PassiveSkill,
        Consumable,
        Ammo,
        Utility,
        WeaponA,
        WeaponB,
        HandR,
        HandL,
        Amor,
        Accesary,
    }

    public enum ClearType
    {
        ToInventory,
        ToOther,
        Dump,
    }

    public Type type;

    [HideInInspector]
    public int maxLv;

    [HideInInspector]
    public Controllable ctrl;

    [HideInInspector]
    public UnityEngine.Transform tr;

    [HideInInspector]
    public UiShortCutBtn shortCutBtn;

    public SlotItem si;

    public SlotItem SetSlotItemInThisSlot(Controllable _ctrl, SlotItemS _siS, Action _actOnComplete = null)
    {
        ctrl = _ctrl;

        SlotItem newSi = null;

        for (int i = 0; i < ctrl.slots.Count; i++)
        {
            // Matches by SlotItemS instance; if several slots show it, the last one found is
            // reused.
            if (ctrl.slots[i].si != null && ctrl.slots[i].si.s == _siS)
            {
                newSi = ctrl.slots[i].si;
            }
        }

        if (newSi == null)
        {
            si = CreateSlotItemInThisSlot(_siS);
        }
        else
        {
            si = newSi;
        }

        StatS newDefense = _siS.stats.Get(StatType.Defense);

        if (newDefense != null)
        {
            _ctrl.totalDefense += newDefense.c;
            UnityEngine.Debug.Log(_ctrl.totalDefense);
        }

        return si;
    }

    public void ClearSlotItemInThisSlot(Action _actOnComplete, ClearType _clearType)
    {
        // Unity's bool conversion also treats a destroyed SlotItem as empty; ctrl comes from the
        // earlier SetSlotItemInThisSlot.
        if (!si) return;


        StatS oldDefense = si.s.stats.Get(StatType.Defense);

        if (oldDefense != null)
        {
            ctrl.totalDefense -= oldDefense.c;
            UnityEngine.Debug.Log(ctrl.totalDefense);
        }

        si = null;
    }

    private SlotItem CreateSlotItemInThisSlot(SlotItemS _slotItemS)
    {
        SlotItem slotItem = PoolManager.ins.GetObjectFromPool(_slotItemS.p.transform, Vector3.zero, Quaternion.identity)
            .GetComponent<SlotItem>();

        slotItem.s = _slotItemS;

        slotItem.MoveTo(this);
        slotItem.InitInstance(ctrl, _slotItemS);

        return slotItem;
    }
}
