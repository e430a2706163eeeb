/*
 * Drives the 3D death match through Play's simulated player to check items: equipping and
 * unequipping by drag, using, upgrading and dumping, trading with the trader and the anvil, the
 * shortcut bar's ammo, counts and cool-downs, and skill sockets. Each test starts the game and
 * enters a match. It acts only through clicks, drags and input axes, then reads the pawn's saved
 * entries, carried mass and gold. Masses, gold and HP are checked against values traced step by
 * step from the same starting loadout, so each expected number builds on the ones before it. Each
 * test ends by asserting that Host.errorCount is 0.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using P = Example.Player;

// Items in the 3D match: the inventory and its tabs, trading with the trader, the shortcut bar and skill sockets.
public class InventoryTests
{
    /// <summary>
    /// Both helpers act through Do, as the tests do; Yes also lets 0.5 s of game time pass after
    /// the confirm button, so the deal it confirms has settled before the next check.
    /// </summary>
    static void Drag(string what, string where) => Do(P.Drag(what, where));
    static void Yes() { Do(P.Click("btn_yes")); Host.RunSeconds(0.5f); }

    // Walks forward (or back) past what is near now until the interact button shows, and presses it.
    static void InteractAhead(float dir)
    {
        Input.SetAxis("Vertical", dir);
        // Waits first for the button to hide and only then for it to show, so a button already lit
        // by what is near at the start is not the one pressed; each wait fails the test after 5 s.
        // In the trader test, 1 reaches the trader and -1 goes back to the anvil.
        Assert.True(Host.RunUntil(() => !UiControl.ins.r.btn_interact.activeSelf, 5));
        Assert.True(Host.RunUntil(() => UiControl.ins.r.btn_interact.activeSelf, 5));
        // The axis is cleared before the click so the pawn stops where the button lit up.
        Input.SetAxis("Vertical", 0);
        Do(P.Click("Interact"));
        // The interaction counts only if the UiPlayer panel opens within 3 s.
        Assert.True(Host.RunUntil(() => UiPlayer.ins.r.root.activeSelf, 3));
    }

    [Fact]
    public void TheInventoryShowsSlotsAndItemsEquipsByDraggingAndUsesAndDumpsTheSelectedItem()
    {
        Start();
        var pawn = EnterMatch("Death match");
        Do(P.Click("Inventory"));
        Assert.True(Shows("4. Consumable") && Shows("5. Utility") && Shows("0G") && Shows("x3"));
        Assert.True(Shows("9.902 / 10KG"));                                  // 3 grenades weigh 3 x 0.4, 152 rounds 0.152

        Drag("icon_Bread", "4. Consumable");                                 // equip: the grenades go back to the bag
        // Slots are indexed from zero, so slots[3] is the row labelled 4.
        Assert.IsType<Eatable>(pawn.slots[3].si);
        Assert.Equal(Example.Weapons.Inventory, pawn.s.thingSs.Find(x => x.path == Example.Weapons.GrenadePath).uiSlotIdx);
        Drag("icon_Knife", "uiSlot_inventory");                              // unequip
        Assert.Null(pawn.slots[4].si);
        Drag("icon_Beacon", "4. Consumable");                                // a Utility thing does not go there
        Assert.True(Shows("It can't be equipped here."));

        // HP is lowered from the 100 a pawn spawns with, so the heal is not capped and shows in
        // the range checked below.
        pawn.hp.c = 50;
        // Mass is read before eating; one bread weighs 0.05, as the check after the Use shows.
        float mass = pawn.curThingsMass;
        Do(P.Click("4. Consumable/icon_Bread"));
        Do(P.Click("Use"));                                                   // food starts ready
        Assert.InRange(pawn.hp.c, 80, 80.5f);                                // 30 healed (and the regen)
        Assert.True(Shows("x2"));
        Assert.Equal(mass - 0.05f, pawn.curThingsMass, 3);
        Do(P.Click("Use"));                                                   // cooling down: not eaten
        Assert.InRange(pawn.hp.c, 80, 80.5f);

        Do(P.Click("icon_Beacon"));
        Assert.True(Shows("Beacon Lv.1"));
        Do(P.Click("Upgrade"));
        // The pawn holds 0G, so the upgrade price is refused.
        Assert.True(Shows("Not enough gold."));
        Do(P.Click("Use"));                                                   // an installable is held in front of the pawn
        Assert.Contains(Object.FindObjectsOfType<Installable>(), x => x.transform.parent == pawn.transform);
        Do(P.Click("Dump"));
        // The short wait lets the dump finish before the bag and the world are checked.
        Host.RunSeconds(0.2f);
        Assert.DoesNotContain(pawn.s.thingSs, x => x.path == Example.Items.BeaconPath);
        Assert.Contains(Object.FindObjectsOfType<Installable>(), x => x.transform.parent == null);   // dropped into the world
        // 9.902 at the start, minus 0.05 for the bread eaten and 0.1 for the beacon dumped, gives
        // 9.752.
        Assert.Equal(9.752f, pawn.curThingsMass, 3);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheBeaconTakenFromTheBagIsHeldAndFireInstallsItOutOfTheBag()
    {
        Start();
        var pawn = EnterMatch("Death match");
        float mass = pawn.curThingsMass;
        Do(P.Click("Inventory"));
        Do(P.Click("icon_Beacon"));
        Do(P.Click("Use"));
        Do(P.Click("Use"));                                                   // already in hand: not a second one
        Do(P.Click("Close"));
        // Single fails on zero or on two held beacons, so it also proves the second Use added
        // none.
        var beacon = Object.FindObjectsOfType<Installable>().Single(x => x.transform.parent == pawn.transform);
        Do(P.Click("Fire"));
        Assert.Null(beacon.transform.parent);                                 // placed where it was held
        Assert.DoesNotContain(pawn.s.thingSs, x => x.path == Example.Items.BeaconPath);
        // The beacon weighs 0.1, so installing it takes exactly that off the carried mass.
        Assert.Equal(mass - 0.1f, pawn.curThingsMass, 3);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheBowDraggedFromTheBagOntoTheWeaponARowIsOnTheShortcutBarAndShootsAnArrow()
    {
        Start();
        var pawn = EnterMatch("Death match");
        Do(P.Click("Inventory"));
        Drag("icon_Bow", "2. WeaponA");
        Do(P.Click("Close"));
        // The bar button is clicked only once the pawn can change what it holds, within 3 s.
        Assert.True(Host.RunUntil(() => pawn.canChangeSI, 3));
        Do(P.Click("Bow"));
        // btnThings[0] is what is in hand; the wait also covers the swap to the bow finishing.
        Assert.True(Host.RunUntil(() => pawn.btnThings[0].type == Thing.Type.Bow && pawn.canChangeSI, 3));
        Do(P.Press("Fire"));
        Do(P.Release("Fire"));
        Assert.Contains(Object.FindObjectsOfType<ThrowableNonPhysics>(), x => x.name.StartsWith("Arrow"));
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
        // 70G goes to the pawn, and 500 − 70 = 430G stays with the trader.
        Assert.True(Shows("70G") && Shows("430G"));
        // 9.902 − 6.902 means the shotgun sold weighed 3 kg.
        Assert.Equal(6.902f, pawn.curThingsMass, 3);
        Drag("uiSlot_others/icon_Rpg", "uiSlot_inventory");
        Yes();
        Assert.True(Shows("Too heavy."));
        // The refused rocket launcher leaves the 70G from the sale untouched.
        Assert.Equal(70, pawn.s.gold);
        Drag("uiSlot_others/icon_Bread", "uiSlot_inventory");
        Yes();
        // 70 − 55: the bread bought cost 15G.
        Assert.Equal(55, pawn.s.gold);
        Assert.Equal(8, pawn.s.thingSs.Find(x => x.path == Example.Items.BreadPath).GetQuantity());   // stacked onto the 3 carried
        // Every pawn named Trader is capped at what it already carries, so the sale below fails on
        // weight and not on gold.
        foreach (var t in Stage.ins.GetComponentsInChildren<Pawn>().Where(x => x.name == "Trader"))
            t.massCapa = t.curThingsMass;                                    // the traders can carry no more
        Drag("uiSlot_inventory/icon_Knife", "uiSlot_others");
        Yes();
        Assert.True(Shows("Too heavy."));
        Assert.NotNull(pawn.slots[4].si);                                    // refused: the knife stays equipped

        Do(P.Click("Close"));
        InteractAhead(-1);
        Do(P.Click("icon_Beacon"));
        Assert.True(Shows("Upgrade : 12G"));
        Do(P.Click("Upgrade"));
        Yes();
        // 55 − 12 = 43 after the upgrade.
        Assert.Equal(43, pawn.s.gold);
        Assert.True(Shows("Beacon Lv.2") && Shows("HP : 62.5\nMass : 0.1"));          // 50 + 12.5 a level
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheShortcutBarShowsAmmoAndQuantityAndSwitchesWeaponsAndEatsWithACoolDown()
    {
        Start();
        var pawn = EnterMatch("Death match");
        Host.RunSeconds(0.5f);
        // The first number of each ammo pair is the one a shot lowers, as the pistol check below
        // shows.
        Assert.True(Shows("Automatic rifle") && Shows("30/90") && Shows("Pistol") && Shows("12/36") && Shows("Grenade") && Shows("3"));
        Do(P.Click("Pistol"));
        Assert.True(Host.RunUntil(() => pawn.btnThings[0].type == Thing.Type.Pistol && pawn.canChangeSI, 3));
        Do(P.Press("Fire"));
        Do(P.Release("Fire"));
        Host.RunSeconds(0.5f);
        // One shot takes the pistol from 12 to 11; the 36 stays.
        Assert.True(Shows("11/36"));

        Do(P.Click("Inventory"));
        Drag("icon_Bread", "4. Consumable");
        Do(P.Click("Close"));
        Assert.True(Shows("Bread"));
        Host.RunSeconds(3.5f);                                                // its cool time runs down on the bar first
        // HP 40 plus the bread's 30 gives the 70 expected after the click.
        pawn.hp.c = 40;
        Do(P.Click("Bread"));
        Host.RunSeconds(0.2f);
        Assert.InRange(pawn.hp.c, 70, 70.5f);
        Assert.True(Shows("2"));
        // Right after eating, more than half of the cool-down fill remains on the bar button.
        Assert.True(pawn.slots[3].shortCutBtn.transform.Find("img_coolTime").GetComponent<UnityEngine.UI.Image>().fillAmount > 0.5f);
        Do(P.Click("Bread"));                                                 // still cooling down: not eaten
        Assert.InRange(pawn.hp.c, 70, 70.5f);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void ASkillGoesIntoTheSocketOfAWeaponOfItsTypeAndIsUsedFromTheBarWhenTheWeaponIsInHand()
    {
        Start();
        var pawn = EnterMatch("Death match");
        // The rifle's saved entry is kept so its sockets can be read directly.
        var rifle = pawn.s.thingSs.Find(x => x.path == Example.Weapons.RiflePath);
        Do(P.Click("Inventory"));
        Do(P.Click("Skill"));
        Assert.True(Shows("Automatic rifle") && Shows("Pistol"));
        Drag("icon_SecondWind", "Pistol/socket0");
        // The skill is not of the pistol's type, so the pistol's socket refuses it.
        Assert.True(Shows("Invalid equipment type"));
        Drag("icon_SecondWind", "Automatic rifle/socket0");
        Assert.Equal(Example.Items.SecondWindPath, rifle.socketeds[0]);
        Drag("Automatic rifle/socket0", "nowhere");                          // dragged out: the socket is empty again
        // An empty socket holds the empty string, not null.
        Assert.Equal("", rifle.socketeds[0]);
        Drag("icon_SecondWind", "Automatic rifle/socket0");
        Drag("Automatic rifle/socket1", "Automatic rifle/socket0");          // an empty socket dropped on it empties it
        Assert.Equal("", rifle.socketeds[0]);
        Drag("icon_SecondWind", "Automatic rifle/socket1");
        Do(P.Click("Close"));

        Assert.True(Host.RunUntil(() => pawn.canChangeSI, 3));              // the hand is out
        Do(P.Click("Automatic rifle"));
        // The skill's button reaches the bar only once the rifle it sits in is in hand.
        Assert.True(Host.RunUntil(() => Shows("Second wind"), 3));
        Host.RunSeconds(3.5f);                                                // it cools down once it is on the bar
        // Stamina 20 plus the 40 restored, with up to 1 of regen, must land between 60 and 61.
        pawn.stamina.c = 20;
        Do(P.Click("Second wind"));
        Assert.InRange(pawn.stamina.c, 60, 61);
        Do(P.Click("Second wind"));                                           // cooling down
        Assert.InRange(pawn.stamina.c, 60, 61);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheTraderBuysTheArrowsAndSellsRocketsByTheirWeight()
    {
        Start();
        var pawn = EnterMatch("Death match");
        InteractAhead(1);
        Drag("uiSlot_inventory/icon_Arrows", "uiSlot_others");
        Yes();
        Drag("uiSlot_others/icon_Rockets", "uiSlot_inventory");
        Yes();
        Assert.True(Shows("40G") && Shows("9.895 / 10KG"));                  // 10 arrows out, 3 rockets in, a gram each
        Assert.Equal(3, pawn.s.thingSs.Find(x => x.path == Example.Weapons.RocketsPath).GetQuantity());
        // All the carried arrows were sold, so no entry with their path remains.
        Assert.DoesNotContain(pawn.s.thingSs, x => x.path == Example.Weapons.ArrowsPath);
        Assert.Equal(0, Host.errorCount);
    }
}
