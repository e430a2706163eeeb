/*
 * Provides list lookups by stat type, builds or resets live stats from recipes, and formats a stat
 * as its localized title plus value. The title table is fixed and read only through GetRef.
 */
using System.Collections.Generic;

//스탯 찾기와 설정
public static class StatStatic {

    /// <summary>
    /// Display titles by stat type. GetRef indexes this table directly, so a type missing here
    /// throws.
    /// </summary>
    static readonly Dictionary<StatType, StatRef> refs = new Dictionary<StatType, StatRef>() {
        { StatType.Hp, new StatRef() { title = new JLang.Data("HP", "체력") } },
        { StatType.Mp, new StatRef() { title = new JLang.Data("MP", "마나") } },
        { StatType.Stamina, new StatRef() { title = new JLang.Data("Stamina", "스태미나") } },
        { StatType.HpRegen, new StatRef() { title = new JLang.Data("HP regen", "체력 회복") } },
        { StatType.StaminaRegen, new StatRef() { title = new JLang.Data("Stamina regen", "스태미나 회복") } },
        { StatType.StaminaConsume, new StatRef() { title = new JLang.Data("Stamina use", "스태미나 소모") } },
        { StatType.Condition, new StatRef() { title = new JLang.Data("Condition", "내구도") } },
        { StatType.CoolTime, new StatRef() { title = new JLang.Data("Cool time", "쿨타임") } },
        { StatType.Mass, new StatRef() { title = new JLang.Data("Mass", "무게") } },
        { StatType.Power, new StatRef() { title = new JLang.Data("Power", "공격력") } },
        { StatType.Defense, new StatRef() { title = new JLang.Data("Defense", "방어력") } },
        { StatType.KnockBack, new StatRef() { title = new JLang.Data("Knockback", "넉백") } },
        { StatType.AtkRange, new StatRef() { title = new JLang.Data("Range", "사거리") } },
        { StatType.Speed, new StatRef() { title = new JLang.Data("Speed", "속도") } },
        { StatType.Price, new StatRef() { title = new JLang.Data("Price", "가격") } },
        { StatType.MagCapa, new StatRef() { title = new JLang.Data("Magazine", "탄창") } },
        { StatType.ReloadTime, new StatRef() { title = new JLang.Data("Reload time", "재장전 시간") } },
        { StatType.HeatDelay, new StatRef() { title = new JLang.Data("Heat delay", "과열 지연") } },
        { StatType.HeatCapa, new StatRef() { title = new JLang.Data("Heat capacity", "과열 용량") } },
        { StatType.AtkInterval, new StatRef() { title = new JLang.Data("Attack interval", "공격 간격") } },
        { StatType.AccuracyFactor, new StatRef() { title = new JLang.Data("Accuracy", "정확도") } },
        { StatType.CrtChance, new StatRef() { title = new JLang.Data("Critical chance", "치명타 확률") } },
        { StatType.CrtRate, new StatRef() { title = new JLang.Data("Critical damage", "치명타 배율") } },
    };

    /// <summary>
    /// Returns null for a null list or when no entry has that type; otherwise returns the first
    /// match.
    /// </summary>
    public static StatS Get(this List<StatS> l, StatType t) {
        return l == null ? null : l.Find(x => x.t == t);
    }

    public static StatR Get(this List<StatR> l, StatType t) {
        return l == null ? null : l.Find(x => x.t == t);
    }

    //레시피로 스탯을 만들거나 갱신한다 (m = c = r.i)
    public static List<StatS> UpdateStatSs(List<StatS> statSs, List<StatR> statRs) {
        // A null list becomes a new list. Each recipe finds or appends the stat of its type and
        // resets both max and current to the base value i, so f and l are not applied here. Stats
        // without a recipe are left untouched, and a duplicate recipe type overwrites the same
        // stat.
        if (statSs == null) {
            statSs = new List<StatS>();
        }
        for (int i = 0; i < statRs.Count; i++) {
            StatR r = statRs[i];
            StatS s = statSs.Get(r.t);
            if (s == null) {
                s = new StatS();
                s.t = r.t;
                statSs.Add(s);
            }
            s.r = r;
            s.m = r.i;
            s.c = r.i;
        }
        return statSs;
    }

    /// <summary>
    /// Passes straight through to the item's own level and condition application.
    /// </summary>
    public static void InitStatSs(SlotItemS s) {
        s.ApplyLvAndCondition();
    }

    /// <summary>
    /// Shows the max m, not the current value. For example, m = 100 gives the title followed by " :
    /// 100".
    /// </summary>
    public static string GetStatString(StatS s) {
        return JLang.ToStr(GetRef(s.t).title) + " : " + s.m;
    }

    public static StatRef GetRef(StatType t) {
        return refs[t];
    }
}
