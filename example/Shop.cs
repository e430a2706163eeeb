using System.Collections.Generic;
using UnityEngine;
using static Example.Build;

namespace Example
{
    // A market stall by each spawn root of the Death match stage: a trader 3 m ahead (a Pawn with its own purse and stock,
    // PawnNpc, a name mark and an Interactable whose Transaction opens the inventory with the trader on the other side)
    // and a blacksmith's anvil 3 m behind (a Transaction of type RepairAndUpgrade: the inventory with the upgrade prices).
    // Interactables are on layer 20, which UiControl looks for within 2 m.
    public static class Shop
    {
        public const int Interactables = 20;
        public static readonly Vector3 TraderOffset = new Vector3(0, 0, 3), AnvilOffset = new Vector3(0, 0, -3);

        public static void AddTo(Stage stage)
        {
            foreach (var roots in stage.spawnRoots.Values)
            foreach (var root in roots)
            {
                Trader(root.parent, root.localPosition + TraderOffset);
                Counter("Anvil", root.parent, root.localPosition + AnvilOffset, UiPlayer.Type.RepairAndUpgrade);
            }
        }

        static void Trader(Transform parent, Vector3 pos)
        {
            var trader = Add<Pawn>("Trader", parent);
            trader.transform.localPosition = pos;
            trader.fullName = new JLang.Data("Trader", "상인");
            trader.massCapa = 100;
            trader.s = new PawnS
            {
                name = "Trader", gold = 500, lv = 1,
                statSs = StatStatic.UpdateStatSs(null, new List<StatR> { new StatR { t = StatType.Hp, i = 100 } }),
                thingSs = new List<SlotItemS> { Stock(Weapons.RpgPath, 1, 60), Stock(Items.BreadPath, 5, 15), Stock(Weapons.RocketsPath, 3, 30) },
                skillSs = new List<SlotItemS>(),
            };
            trader.gameObject.AddComponent<Rigidbody>().isKinematic = true;      // a pawn's body, standing
            trader.gameObject.AddComponent<PawnNpc>();
            Add<UiMarkController>("mark", trader.transform).displayedName = "Trader";
            Counter("interact", trader.transform, Vector3.zero, UiPlayer.Type.Transaction);
        }

        // A saved stock entry: the thing on the trader's side (2000) at its price.
        static SlotItemS Stock(string path, int quantity, float price)
        {
            var s = Weapons.S(path, 2000, quantity);
            s.price.r = new StatR { t = StatType.Price, i = price, f = 1 };
            s.ApplyLvAndCondition();
            return s;
        }

        internal static void Counter(string name, Transform parent, Vector3 pos, UiPlayer.Type type)
        {
            var col = Add<BoxCollider>(name, parent);
            col.transform.localPosition = pos;
            col.size = new Vector3(1, 2, 1);
            col.center = new Vector3(0, 1, 0);
            col.gameObject.layer = Interactables;
            col.gameObject.AddComponent<Interactable>().interactions = new List<Interaction> { new Interaction.Transaction { type = type } };
        }
    }
}
