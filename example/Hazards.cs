using System.Collections.Generic;
using UnityEngine;
using static Example.Build;

namespace Example
{
    // The death match stage's hazards beside the traps of Playground, west of the spawn roots: a lava block (ZoneDead),
    // two buff zones for the stage's faction (ZoneBuff: a poison pit hurting over time, a mud patch that slows) and a
    // steam vent (Steam) blowing along +z. The buffs come from the match's BuffManager (MatchHud).
    public static class Hazards
    {
        public static readonly Vector3 LavaPos = new Vector3(-40, 0, 0), PoisonPos = new Vector3(-50, 0, 0), MudPos = new Vector3(-60, 0, 0), SteamPos = new Vector3(-70, 0, 0);

        public static void AddTo(Transform t, Faction faction)
        {
            var lava = Playground.At("lava", t, LavaPos, Playground.Default);
            Playground.Box(lava, new Vector3(0, 0.5f, 0), new Vector3(4, 1, 2), false);
            lava.gameObject.AddComponent<ZoneDead>();

            Zone("zone_poison", t, PoisonPos, BuffType.Hit, faction);
            Zone("zone_mud", t, MudPos, BuffType.Slow, faction);

            var vent = Go("steam", t);
            vent.transform.localPosition = SteamPos;
            var steam = vent.AddComponent<Steam>();
            steam.ptcs = new[] { Add<ParticleSystem>("fx_steam", vent.transform) };
            steam.lMask = 1 << Playground.Pawns;
            steam.dist = 6;
        }

        static void Zone(string name, Transform t, Vector3 pos, BuffType type, Faction faction)
        {
            var zone = Playground.At(name, t, pos, Playground.IgnoreRaycast);
            zone.tag = faction.ToString();
            Playground.Box(zone, Vector3.up, new Vector3(4, 2, 4), true);
            Set(zone.gameObject.AddComponent<ZoneBuff>(), "buffType", type);
        }

        // The BuffManager's table: a poison that takes 10 hp a second for 5 s, and a slow that halves the stamina's
        // regeneration until cancelled.
        public static BuffManager BuffManager(Transform parent)
        {
            var bm = Add<BuffManager>("BuffManager", parent);
            var poison = new Buff.StatValChangeOnPeriod { statType = StatType.Hp };
            Set(poison, "delV", -10f);
            Set(poison, "interval", 1f);
            Set(poison, "lCnt", 5);
            var slow = new Buff.MultiplyStat { statType = StatType.StaminaRegen, val = 0.5f };
            bm.buffRs = new Dictionary<BuffType, BuffR> {
                { BuffType.Hit, new BuffR { type = BuffType.Hit, buff = poison, color = Color.green, p_effect = Asset(() => Go("fx_poison").transform), icon = new Sprite { name = "buff_poison" } } },
                { BuffType.Slow, new BuffR { type = BuffType.Slow, buff = slow, color = Color.gray, icon = new Sprite { name = "buff_slow" } } },
            };
            return bm;
        }
    }
}
