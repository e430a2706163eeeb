/*
 * Consumes one food item: after the cooldown check it heals up to max hp, restarts the cooldown,
 * removes one unit's mass and quantity, then clears the slot or refreshes the button.
 */
using UnityEngine;

//먹을 수 있는 아이템 (Thing.Type.Food). 체력(Hp 스탯)을 채우고 하나 줄어든다. 쿨타임은 UiShortCutBtn이 줄인다.
public class Eatable : Thing
{
    public override SlotItem Use(Controllable _ctrl, bool _isOn, Actor _to = null, int _idx = 0)
    {
        if (_isOn)
            Eat(_ctrl, s);
        return this;
    }

    public void Eat(Controllable _ctrl, SlotItemS _s)
    {
        StatS coolTime = _s.stats.Get(StatType.CoolTime);
        if (coolTime != null && coolTime.c > 0)
            return;

        _ctrl.hp.c = Mathf.Min(_ctrl.hp.c + _s.stats.Get(StatType.Hp).c, _ctrl.hp.m);
        if (coolTime != null)
            coolTime.c = coolTime.m;
        // Divides before the quantity drops, so only one unit's share goes; e.g. mass 3 over 3
        // units removes 1.
        _ctrl.TryAddMass(-_s.GetMass() / _s.GetQuantity());
        _s.AddQuantity(-1);

        if (_s.GetQuantity() <= 0)
        {
            _ctrl.GetSiSs().Remove(_s);
            // Below 1000 the item sits in a slot; 1000 and above means it is in the bag.
            if (_s.uiSlotIdx < 1000)
            {
                Slot slot = _ctrl.slots[_s.uiSlotIdx];
                slot.ClearSlotItemInThisSlot(null, Slot.ClearType.Dump);
                if (slot.shortCutBtn) slot.shortCutBtn.Init(slot);
            }
        }
        else if (_s.ins && _s.ins.shortCutBtn)
            _s.ins.shortCutBtn.Init(_s.ins.slot);
    }
}
