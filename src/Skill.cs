using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

//소켓에 끼우는 스킬 아이템. 쓰면 스탯(Hp, Stamina)만큼 채우고 쿨타임 동안 못 쓴다.
public class Skill : SlotItem
{
    [FoldoutGroup("SlotItem")]
    public List<Thing.Type> requiredThingTypes;

    public override SlotItem Use(Controllable _ctrl, bool _isOn, Actor _to = null, int _idx = 0)
    {
        StatS coolTime = s.stats.Get(StatType.CoolTime);
        if (!_isOn || coolTime.c > 0)
            return this;

        foreach (StatS gain in s.stats)
        {
            StatS stat = ((Pawn)_ctrl).s.statSs.Get(gain.t);
            if (stat != null && gain.t != StatType.CoolTime)
                stat.c = Mathf.Min(stat.c + gain.c, stat.m);
        }
        _ctrl.StartCoroutine(IEnum_coolDown(coolTime));
        return this;
    }

    IEnumerator IEnum_coolDown(StatS _coolTime)
    {
        for (_coolTime.c = _coolTime.m; _coolTime.c > 0; _coolTime.c -= Time.deltaTime)
            yield return null;
        _coolTime.c = 0;
    }
}
