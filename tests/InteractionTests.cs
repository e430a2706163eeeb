/*
 * Plays the HUD as a player would. Each test enters a match, stands the pawn by a stage object
 * with At and clicks Interact, then checks the popup texts, inventory, world objects or quest
 * progress that follow. At turns stage-local coordinates into world space and waits three frames,
 * so the Interact button has a chance to appear before the click. The quest and loot tests chain
 * many such steps and wait with Host.RunUntil on shown texts, because dialogs, quest steps and
 * panels arrive over several frames.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// Interacting with the Death match stage's yard by the HUD's interact button, the herbalist's quest, loot and reset.
public class InteractionTests
{
    // ---- interacting ----

    [Fact]
    public void TheInteractButtonTalksTakesAndTogglesWhatIsNearAndSeveralInteractionsGiveTheSelectPopup()
    {
        Start();
        var pawn = EnterMatch("Death match");
        Assert.False(Shows("Interact"));
        // The villager has two interactions, Chat and Talk, so Interact opens the select popup
        // rather than running one.
        At(pawn, Interactables.VillagerPos);
        Do(Example.Player.Click("Interact"));
        Assert.True(Shows("???") && Shows("Chat") && Shows("Talk"));
        Do(Example.Player.Click("Chat"));
        Assert.True(Host.RunUntil(() => Shows("Hello there."), 5));
        Assert.True(Host.RunUntil(() => !Shows("Hello there.") && Shows("Interact"), 5));    // the dialog over
        Do(Example.Player.Click("Interact"));
        Do(Example.Player.Click("Talk"));
        // Talk may give either line, so both are accepted.
        Assert.True(Host.RunUntil(() => Shows("Nice day.") || Shows("Mind the pool."), 5));

        // Found by prefab path. Its localPosition is passed because At converts from stage space.
        var herb = Object.FindObjectsOfType<Thing>().First(t => t.path == Interactables.HerbPath);
        At(pawn, herb.transform.localPosition);
        Interact();
        Assert.True(Shows("Processing"));
        Host.RunSeconds(1);
        // Unity's bool operator is false for a destroyed object, so this proves the herb was taken
        // out of the scene.
        Assert.False(herb);
        Assert.Equal(1, pawn.s.thingSs.Single(s => s.path == Interactables.HerbPath).GetQuantity());

        var lamp = Host.Find<Transform>("lamp_light").gameObject;
        TurnsOffAndOn(pawn, Interactables.LampSwitchPos, () => lamp.activeSelf);
        var steam = Object.FindObjectOfType<Steam>();
        // The valve counts as on only while the Steam component is enabled and its first particle
        // system is playing.
        TurnsOffAndOn(pawn, Interactables.ValvePos, () => steam.enabled && steam.ptcs[0].isPlaying);
        var gate = Host.Find<Transform>("yard_gate").gameObject;
        TurnsOffAndOn(pawn, Interactables.LeverPos, () => gate.activeSelf);
        // The bell and board are only interacted with; they pass if no error is logged.
        foreach (var p in new[] { Interactables.BellPos, Interactables.BoardPos }) { At(pawn, p); Interact(); Host.RunSeconds(1.5f); }
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void AnAnvilTooHeavyIsNotTakenAndStaysWhereItLies()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var anvil = Object.FindObjectsOfType<Thing>().First(t => t.path == Interactables.AnvilPath);
        At(pawn, anvil.transform.localPosition);
        Interact(); Host.RunSeconds(1);
        // The anvil object still exists, and no inventory entry carries its path.
        Assert.True(anvil);
        Assert.DoesNotContain(pawn.s.thingSs, s => s.path == Interactables.AnvilPath);
    }

    [Fact]
    public void AHeldCrateFloatsBeforeTheCameraTurnsWhenClickedAndDraggedAndIsThrownByTheFireButton()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var crate = Host.Find<Transform>("crate_hold").gameObject;
        At(pawn, crate.transform.localPosition);
        Interact(); Host.RunSeconds(3);
        Assert.Equal(10, crate.layer);
        var cam = pawn.control.curCam.camTr;
        // Held about 3 m ahead along the camera's forward, within 1 m.
        Assert.True(Vector3.Distance(crate.transform.position, cam.position + cam.forward * 3) < 1f);

        var rot = crate.transform.rotation;
        var pawnRot = pawn.transform.rotation;
        Input.SetMousePosition(new Vector3(640, 360));
        Input.SetMouseButton(0, true);
        Host.Step();                                        // clicked on the crate, then dragged
        Input.SetAxis("Mouse X", 1);
        Host.RunFrames(5);
        Input.SetAxis("Mouse X", 0);
        Host.Step();
        Assert.True(Quaternion.Angle(rot, crate.transform.rotation) > 10);     // the crate turns, not the pawn's look
        Assert.True(Quaternion.Angle(pawnRot, pawn.transform.rotation) < 1);

        Assert.True(Example.Player.Press("Fire")); Host.Step();                // thrown while the mouse still turns it
        // The distance while still held is the baseline the throw must beat by more than 1 m.
        float held = Vector3.Distance(crate.transform.position, pawn.transform.position);
        Assert.True(Example.Player.Release("Fire")); Host.RunSeconds(1);
        Input.SetMouseButton(0, false);
        Host.Step();
        Assert.True(crate.GetComponent<Rigidbody>().useGravity);
        Assert.True(Vector3.Distance(crate.transform.position, pawn.transform.position) > held + 1);
        Input.SetMouseButton(0, true);                                         // the look is back: dragging turns the pawn
        Host.Step();
        Input.SetAxis("Mouse X", 1);
        Host.RunFrames(10);
        Input.SetAxis("Mouse X", 0);
        Input.SetMouseButton(0, false);
        Assert.True(Quaternion.Angle(pawnRot, pawn.transform.rotation) > 5);
    }

    [Fact]
    public void SittingOnTheBenchPutsThePawnOnItsSeatAndTheSeatTakesTheInput()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var bench = Object.FindObjectOfType<Chair>();
        At(pawn, bench.transform.localPosition);
        Interact(); Host.RunSeconds(1.5f);
        // Seated means parented to rootOnSit with the pawn component disabled, and the bench's
        // ride reading its input from UiControl.
        Assert.Same(bench.rootOnSit, pawn.transform.parent);
        Assert.False(pawn.enabled);
        Assert.Same(UiControl.ins, bench.ride.control);
        Assert.Equal(0, Host.errorCount);
    }

    // ---- quests ----

    [Fact]
    public void TheHerbalistsErrandIsReceivedEachStepAdvancesAndCompletingItPaysGoldExpAndGems()
    {
        Start();
        User.ins.s.pawnSs[0].questSs = null;                // a pawn saved before it ever had a quest
        var pawn = EnterMatch("Death match");
        At(pawn, Interactables.HerbalistPos);
        for (int i = 0; i < 2; i++)                         // declined first (the offer stays), then accepted
        {
            Interact();
            Do(Example.Player.Click("Quest (The herbalist's errand)"));
            Assert.True(Host.RunUntil(() => Shows("Accept"), 10));
            // The offer shows its description and the gold, experience and gem reward texts before
            // either choice is made.
            Assert.True(Shows("Help the herbalist gather herbs.") && Shows("50G") && Shows("150") && Shows("Gem") && Shows("X2"));
            Do(Example.Player.Click(i == 0 ? "Decline" : "Accept"));
            // Declining leaves questSs null, as the saved pawn had it.
            if (i == 0) Assert.Null(pawn.s.questSs);
            Host.RunSeconds(1);
        }
        Assert.Equal(Interactables.QuestId, pawn.s.questSs.Single().id);
        Assert.True(Host.RunUntil(() => Shows("Go to the well"), 3));

        At(pawn, Interactables.WellPos);
        // Reaching the well advances the quest to asking the villager, whose quest choice then
        // sets herb picking at 0 of 3.
        Assert.True(Host.RunUntil(() => Shows("Ask the villager"), 5));
        At(pawn, Interactables.VillagerPos);
        Interact();
        Do(Example.Player.Click("Ask the villager"));
        Assert.True(Host.RunUntil(() => Shows("Pick herbs") && Shows("Herb 0/3"), 10));

        foreach (var herb in Object.FindObjectsOfType<Thing>().Where(t => t.path == Interactables.HerbPath).ToArray())
        {
            At(pawn, herb.transform.localPosition);
            Interact(); Host.RunSeconds(1.5f);
        }
        Assert.True(Host.RunUntil(() => Shows("Knock down the scarecrows") && Shows("Scarecrow 0/2"), 5));

        // The scarecrows are shot with the pistol, so the switch must have finished and
        // canChangeSI be true again before firing.
        Assert.True(Host.RunUntil(() => pawn.canChangeSI, 3));
        Do(Example.Player.Click("btn_shortcut2"));
        Assert.True(Host.RunUntil(() => pawn.btnThings[0].type == Thing.Type.Pistol && pawn.canChangeSI, 3));
        // Stands 3 m south of the scarecrows and fires twice, one second apart, once for each
        // scarecrow.
        At(pawn, Interactables.ScarecrowPos - new Vector3(0, 0, 3));
        for (int i = 0; i < 2; i++)
        {
            Assert.True(Example.Player.Press("Fire")); Host.Step();
            Assert.True(Example.Player.Release("Fire")); Host.RunSeconds(1);
        }
        Assert.True(Host.RunUntil(() => Shows("Bring the herbs"), 5));

        var herb4 = Resources.Load<Thing>(Interactables.HerbPath).s.Duplicate();     // a fourth herb carried: 3 of the 4 delivered
        herb4.p = Resources.Load<Thing>(Interactables.HerbPath);
        pawn.AddSiS(herb4);
        // Carried mass before delivery. Each herb and each gem counts 0.02 in the check below.
        float mass = pawn.curThingsMass;
        At(pawn, Interactables.HerbalistPos);
        Interact();
        Do(Example.Player.Click("Deliver"));
        Assert.True(Host.RunUntil(() => Shows("Errand done"), 10));
        Assert.True(Shows("The herbalist thanks you."));
        Assert.Equal(1, pawn.s.thingSs.Single(s => s.path == Interactables.HerbPath).GetQuantity());
        Assert.Equal(mass - 3 * 0.02f + 2 * 0.02f, pawn.curThingsMass, 3);  // 3 herbs given, 2 gems got
        Assert.Equal(2, pawn.s.thingSs.Single(s => s.path == Interactables.GemPath).GetQuantity());
        Assert.Equal(1, Resources.Load<Thing>(Interactables.GemPath).s.GetQuantity());    // the prefab's own stays
        Assert.Equal(50f, pawn.s.gold);
        Assert.Equal(2, pawn.s.lv);
        Assert.True(pawn.s.questSs[0].isCompleted);
        Do(Example.Player.Click("Accept"));

        UiPlayer.ins.ToggleOn(UiPlayer.Type.Character, null);     // the Character tab (UiPlayerInfoManager) opens the journal
        Host.Step();
        Assert.True(Shows("The herbalist's errand(Complete)"));
        Assert.Equal(0, Host.errorCount);
    }

    // ---- loot and reset ----

    [Fact]
    public void ABattleRoyalRoundFillsTheBoxesButNotTheLockedChestAndResetsThePawnsItemsToTheHand()
    {
        Start();
        // The saved pawn carries more than one item, so a single hand afterwards shows the reset.
        Assert.True(User.ins.s.pawnSs[0].thingSs.Count > 1);
        QuickStart(MatchScene.BattleRoyal);
        Assert.True(Host.RunUntil(() => Stage.ins, 10));
        Stage.ins.isSpawnBots = false;                       // no bots looting them first
        // Waits up to 30 s for the local pawn and its first hand slot.
        Assert.True(Host.RunUntil(() => GameManager.ins && GameManager.ins.localCtrl && GameManager.ins.localCtrl.btnThings[0], 30));
        var boxes = Object.FindObjectsOfType<Container>();
        Assert.Equal(3, boxes.Length);
        Assert.Equal(6, boxes.Where(b => b.isResetBySceneSetter).Sum(b => b.thingSs.Sum(t => t.GetQuantity())));   // 2 hands, 2 knives, 2 pistols
        // The one box the scene setter does not reset must stay empty.
        Assert.Empty(boxes.Single(b => !b.isResetBySceneSetter).thingSs);
        var pawn = (PawnHuman)GameManager.ins.localCtrl;
        // Single throws unless exactly one item is left.
        Assert.Equal(HumanPrefab.HandPath, pawn.s.thingSs.Single().path);
        Assert.Equal(Thing.Type.Hand, pawn.btnThings[0].type);
    }

    [Fact]
    public void AtAWoodBoxInteractShowsItsItemsAndOneDraggedIntoTheBagLeavesItWithinTheMassLimit()
    {
        Start();
        QuickStart(MatchScene.BattleRoyal);
        Assert.True(Host.RunUntil(() => Stage.ins, 10));
        Stage.ins.isSpawnBots = false;                       // no bots looting it first
        Assert.True(Host.RunUntil(() => GameManager.ins && GameManager.ins.localCtrl && GameManager.ins.localCtrl.btnThings[0], 30));
        var pawn = (PawnHuman)GameManager.ins.localCtrl;
        // Takes the first box that holds a pistol. n is its entry count before the drags.
        var box = Object.FindObjectsOfType<Container>().First(b => b.thingSs.Any(t => t.path == Weapons.PistolPath));
        int n = box.thingSs.Count;
        At(pawn, box.transform.localPosition);
        Interact();
        Assert.True(Host.RunUntil(() => Shows(box.name), 3));
        // Capacity 0.5 above the current load makes the first drag refused. Raised to 10, the
        // second drag goes through.
        pawn.massCapa = pawn.curThingsMass + 0.5f;
        Do(Example.Player.Drag("uiSlot_others/icon_Pistol", "uiSlot_inventory"));
        Assert.True(Shows("Too heavy."));                    // a pistol weighs 1
        pawn.massCapa = 10;
        Do(Example.Player.Drag("uiSlot_others/icon_Pistol", "uiSlot_inventory"));
        // The box loses one entry and the bag gains the pistol. Dragging it back must restore the
        // count.
        Assert.Equal(n - 1, box.thingSs.Count);
        Assert.Contains(pawn.s.thingSs, t => t.path == Weapons.PistolPath);
        Do(Example.Player.Drag("uiSlot_inventory/icon_Pistol", "uiSlot_others"));    // and put back
        Assert.Equal(n, box.thingSs.Count);
        Assert.Equal(0, Host.errorCount);
    }

    // Stands the pawn (and its body, which leads it by root motion) 1.5 m south of a stage position and lets UiControl find what is near.
    static void At(PawnHuman pawn, Vector3 pos)
    {
        pawn.transform.position = pawn.body.transform.position = Stage.ins.transform.TransformPoint(new Vector3(pos.x, 0, pos.z - 1.5f));
        Host.RunFrames(3);
    }

    // Interacting once turns it off, once more (when the button is back) on again.
    static void TurnsOffAndOn(PawnHuman pawn, Vector3 pos, System.Func<bool> isOn)
    {
        At(pawn, pos);
        Interact(); Host.RunSeconds(1);
        Assert.False(isOn());
        // The extra second before the second press gives the Interact button time to return.
        Host.RunSeconds(1); Interact(); Host.RunSeconds(1);
        Assert.True(isOn());
    }

    static void Interact() => Do(Example.Player.Click("Interact"));
}
