/*
 * Provides the MonoBehaviour side of an item that can sit in a Slot, while its data lives in a
 * SlotItemS. InitInstance links that data to this instance and to its owning Controllable. The
 * base price methods derive every price from the current value of s.price: with a price of 200,
 * buy is 200, sell 140, upgrade 60 and repair 20.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine.Events;

public class SlotItem : Actor, ITradable, IUpgradable
{
    [FoldoutGroup("SlotItem")]
    public Slot.Type slotType;
    [FoldoutGroup("SlotItem")]
    public int priority;
    [FoldoutGroup("SlotItem")]
    public List<StatR> statRs;
    [FoldoutGroup("SlotItem")]
    public SlotItemS s;
    [FoldoutGroup("SlotItem")]
    public Requirement requirement;
    [FoldoutGroup("SlotItem")]
    public List<Buff> optionsOnEquip;
    [FoldoutGroup("SlotItem")]
    public List<Buff> optionsOnPossess;
    [FoldoutGroup("SlotItem")]
    public List<BuffR> buffRsOnUse;
    [FoldoutGroup("SlotItem")]
    public bool canDragUSI = true;
    [FoldoutGroup("SlotItem")]
    public Dictionary<StatType, StatRef> statRefs;
    [HideInInspector]
    public UiShortCutBtn shortCutBtn;
    [HideInInspector]
    public Slot slot;

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Also points s.ins back at this object, so the data can reach its live instance; returns this
    /// for chaining.
    /// </summary>
    public virtual SlotItem InitInstance(Controllable _ctrl, SlotItemS _s)
    {
        s = _s;
        s.ins = this;
        s.owner = _ctrl;
        return this;
    }

    public virtual SlotItem Use(Controllable _ctrl, bool _isOn, Actor _to = null, int _idx = 0)
    {
        return this;
    }

    public virtual float GetChanceToUpgradeSuccess(int lv)
    {
        // The chance comes from JMethod.GetGeometricSequence with 0.9 and 0.5 at the given level.
        return JMethod.GetGeometricSequence(0.9f, 0.5f, lv);
    }    

    public virtual void OnPossessBy(Pawn _pawn)
    {
    }

    public virtual void OnEquiepedBy(Pawn _pawn)
    {     

    }

    public virtual void OnRemovedFromSlot()
    {
    }

    public virtual void SetShortcutBtn(UiShortCutBtn _shortCutBtn)
    {
        shortCutBtn = _shortCutBtn;
    }

    public virtual float GetBuyPrice(int lv)
    {
        return s.price.c;
    }

    public virtual float GetSellPrice(int lv)
    {
        return s.price.c * 0.7f;
    }

    public virtual float GetUpgradePrice(int lv)
    {
        return s.price.c * 0.3f;
    }

    public virtual float GetRepairPrice(int lv)
    {
        return s.price.c * 0.1f;
    }
}
