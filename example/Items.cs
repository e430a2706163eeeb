using System.Collections.Generic;
using UnityEngine;
using static Example.Build;

namespace Example
{
    // The items of the 3D match besides the weapons (Resources "Things/...", "Skills/..."): bread (Eatable, a stackable
    // Food that heals and then cools down), the "Second wind" skill (Skill, socketed on an automatic rifle, refills
    // stamina) and a beacon (Installable, held in front of the pawn until placed; its durability grows with its level).
    // Each root carries a PhotonView and a collider, so a dumped one is instantiated into the world.
    public static class Items
    {
        public const string BreadPath = "Things/Bread", BeaconPath = "Things/Beacon", SecondWindPath = "Skills/SecondWind";

        public static void Register()
        {
            Item<Eatable>(BreadPath, "Bread", "빵", Slot.Type.Consumable, 10, e => { e.type = Thing.Type.Food; e.canStack = true; },
                (StatType.Hp, 30, 0), (StatType.CoolTime, 3, 0), (StatType.Mass, 0.05f, 0));
            Item<Skill>(SecondWindPath, "Second wind", "재충전", Slot.Type.ActiveSkill, 50, s => s.requiredThingTypes = new List<Thing.Type> { Thing.Type.AutomaticRifle },
                (StatType.Stamina, 40, 10), (StatType.CoolTime, 3, 0));
            Item<Installable>(BeaconPath, "Beacon", "비콘", Slot.Type.Utility, 40, null, (StatType.Hp, 50, 12.5f), (StatType.Mass, 0.1f, 0));
        }

        // What a new user carries besides the weapons: 3 bread, the beacon and the skill in the bag; the skill is also learned.
        public static void AddTo(PawnS s)
        {
            s.thingSs.Add(Weapons.S(BreadPath, Weapons.Inventory, 3));
            s.thingSs.Add(Weapons.S(BeaconPath, Weapons.Inventory));
            var skill = Weapons.S(SecondWindPath, Weapons.Inventory);
            s.thingSs.Add(skill);
            s.skillSs.Add(skill);
        }

        static T Item<T>(string path, string en, string ko, Slot.Type slot, float price, System.Action<T> more, params (StatType t, float i, float f)[] stats) where T : SlotItem => Asset(() =>
        {
            var name = path.Substring(path.IndexOf('/') + 1);
            var item = Add<BoxCollider>(name).gameObject.AddComponent<T>();
            item.gameObject.AddComponent<PhotonView>();
            ((BoxCollider)item.GetComponent<Collider>()).size = new Vector3(0.3f, 0.3f, 0.3f);
            item.fullName = new JLang.Data(en, ko);
            item.description = new JLang.LongData { en = en + ".", ko = ko + "." };
            item.icon = new Sprite { name = "icon_" + name };
            item.path = path;
            item.slotType = slot;
            item.statRs = new List<StatR>();
            foreach (var (t, i, f) in stats) item.statRs.Add(new StatR { t = t, i = i, f = f });
            more?.Invoke(item);
            item.s = Weapons.NewS(path, item.statRs, 1, false);
            item.s.price.r.i = price;
            item.s.ApplyLvAndCondition();
            Host.AddResource(path, item.gameObject);
            return item;
        });
    }
}
