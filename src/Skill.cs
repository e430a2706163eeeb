/*
 * Makes a socketed skill item that adds its own stat values to the user's matching stats when
 * pressed. Its CoolTime stat's current value works as the remaining cooldown. Both slotting and
 * use start a per-frame countdown on the controller, and Use does nothing until that value reaches
 * zero.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

//소켓에 끼우는 스킬 아이템. 쓰면 스탯(Hp, Stamina)만큼 채우고, 쿨타임(CoolTime.c, 남은 시간)이 0이 될 때까지 못 쓴다.
public class Skill : SlotItem
{
    [FoldoutGroup("SlotItem")]
    public List<Thing.Type> requiredThingTypes;

    //슬롯에 들어오면 남은 쿨타임부터 줄어든다
    public override SlotItem InitInstance(Controllable _ctrl, SlotItemS _s)
    {
        base.InitInstance(_ctrl, _s);
        // Resumes from the stored remaining value, so a skill slotted mid-cooldown continues where
        // it stopped.
        _ctrl.StartCoroutine(IEnum_coolDown(s.stats.Get(StatType.CoolTime)));
        return this;
    }

    public override SlotItem Use(Controllable _ctrl, bool _isOn, Actor _to = null, int _idx = 0)
    {
        StatS coolTime = s.stats.Get(StatType.CoolTime);
        // Release events and presses during cooldown return without any effect.
        if (!_isOn || coolTime.c > 0)
            return this;

        // Each item stat raises the pawn stat of the same type, capped at its max. For example, Hp
        // 80/100 with a gain of 30 becomes 100. CoolTime and types the pawn lacks are skipped, and
        // _ctrl must be a Pawn.
        foreach (StatS gain in s.stats)
        {
            StatS stat = ((Pawn)_ctrl).s.statSs.Get(gain.t);
            if (stat != null && gain.t != StatType.CoolTime)
                stat.c = Mathf.Min(stat.c + gain.c, stat.m);
        }
        coolTime.c = coolTime.m;
        _ctrl.StartCoroutine(IEnum_coolDown(coolTime));
        return this;
    }

    /// <summary>
    /// Runs on the controller, not on this item. It subtracts frame time until the value is not
    /// positive, then clamps it to exactly 0.
    /// </summary>
    IEnumerator IEnum_coolDown(StatS _coolTime)
    {
        for (; _coolTime.c > 0; _coolTime.c -= Time.deltaTime)
            yield return null;
        _coolTime.c = 0;
    }
}
