using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using P = Example.Player;

// Items in the 3D match: the inventory and its tabs, trading with the trader, the shortcut bar and skill sockets.
public class InventoryTests
{
    static void Drag(string what, string where) => Do(P.Drag(what, where));
    static void Yes() { Do(P.Click("btn_yes")); Host.RunSeconds(0.5f); }

    // Walks forward (or back) past what is near now until the interact button shows, and presses it.
    static void InteractAhead(float dir)
    {
        Input.SetAxis("Vertical", dir);
        Assert.True(Host.RunUntil(() => !UiControl.ins.r.btn_interact.activeSelf, 5));
        Assert.True(Host.RunUntil(() => UiControl.ins.r.btn_interact.activeSelf, 5));
        Input.SetAxis("Vertical", 0);
        Do(P.Click("Interact"));
        Assert.True(Host.RunUntil(() => UiPlayer.ins.r.root.activeSelf, 3));
    }

    [Fact]
    public void TheInventoryShowsSlotsAndItemsEquipsByDraggingAndUsesAndDumpsTheSelectedItem()
    {
        Start();
        var pawn = EnterMatch("Death match");
        Do(P.Click("Inventory"));
        Assert.True(Shows("4. Consumable") && Shows("5. Utility") && Shows("0G") && Shows("x3"));
        Assert.True(Shows("9.75 / 10KG"));                                   // 3 grenades weigh 3 x 0.4

        Drag("icon_Bread", "4. Consumable");                                 // equip: the grenades go back to the bag
        Assert.IsType<Eatable>(pawn.slots[3].si);
        Assert.Equal(1000, pawn.s.thingSs.Find(x => x.path == Example.Weapons.GrenadePath).uiSlotIdx);
        Drag("icon_Knife", "uiSlot_inventory");                              // unequip
        Assert.Null(pawn.slots[4].si);
        Drag("icon_Beacon", "4. Consumable");                                // a Utility thing does not go there
        Assert.True(Shows("It can't be equipped here."));

        Host.RunSeconds(3);                                                   // the bread's cool time runs down on the shortcut bar
        pawn.hp.c = 50;
        Do(P.Click("4. Consumable/icon_Bread"));
        Do(P.Click("Use"));
        Assert.InRange(pawn.hp.c, 80, 80.5f);                                // 30 healed (and the regen)
        Assert.True(Shows("x2"));

        Do(P.Click("icon_Beacon"));
        Assert.True(Shows("Beacon Lv.1"));
        Do(P.Click("Upgrade"));
        Assert.True(Shows("Not enough gold."));
        Do(P.Click("Dump"));
        Host.RunSeconds(0.2f);
        Assert.DoesNotContain(pawn.s.thingSs, x => x.path == Example.Items.BeaconPath);
        Assert.Contains(Object.FindObjectsOfType<Installable>(), x => x.name == "Beacon(Clone)");
        Assert.Equal(9.6f, pawn.curThingsMass, 3);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheTraderBuysAndSellsForThePawnsGoldAndTheAnvilUpgrades()
    {
        Start();
        var pawn = EnterMatch("Death match");
        InteractAhead(1);
        Assert.True(Shows("Trader") && Shows("500G") && Shows("0G"));

        Drag("uiSlot_others/icon_Bread", "uiSlot_inventory");
        Assert.True(Shows("Not enough gold."));
        Drag("uiSlot_inventory/icon_Shotgun", "uiSlot_others");
        Assert.True(Shows("Do you want to sell it at 70G?"));
        Yes();
        Assert.True(Shows("70G") && Shows("430G") && Shows("6.75 / 10KG"));
        Drag("uiSlot_others/icon_Rpg", "uiSlot_inventory");
        Yes();
        Assert.True(Shows("Too heavy."));
        Assert.Equal(70, pawn.s.gold);
        Drag("uiSlot_others/icon_Bread", "uiSlot_inventory");
        Yes();
        Assert.Equal(55, pawn.s.gold);
        Assert.Equal(8, pawn.s.thingSs.Find(x => x.path == Example.Items.BreadPath).GetQuantity());   // stacked onto the 3 carried

        Do(P.Click("Close"));
        InteractAhead(-1);
        Do(P.Click("icon_Beacon"));
        Assert.True(Shows("Upgrade : 12G"));
        Do(P.Click("Upgrade"));
        Yes();
        Assert.Equal(43, pawn.s.gold);
        Assert.True(Shows("Beacon Lv.2") && Shows("HP : 62.5\nMass : 0.1"));          // 50 + 12.5 a level
        Assert.Equal(0, Host.errorCount);
    }
}
