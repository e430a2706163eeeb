/*
 * Enters a Death match and sends the pawn into one Hazards piece, then checks the texts shown, hp
 * and stat values, death counts or damage log lines. Walk is the shared entry: it places the pawn
 * 3 m south of a hazard facing north, walks it forward until a condition holds within 3 s and
 * releases the input. The tests then continue with the pawn inside or just past the hazard.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// The death match stage's hazards (example/Hazards.cs): dying in the lava and coming back, the buff zones, the steam.
public class HazardTests
{
    [Fact]
    public void DyingInTheLavaIsToldAndCountedThenTheAdOfferLeadsToARespawnAtASpawnRoot()
    {
        // Walks into the lava until the local controller's hp is at or below zero.
        var pawn = Walk(Hazards.LavaPos, () => GameManager.ins.localCtrl.hp.c <= 0);
        Host.Step();
        Assert.Contains(Player.Texts(), x => x.Contains("Player Died."));
        Assert.Equal(1, pawn.deaths);
        // Dead hp sits below -1000. A further 10 damage must neither revive the pawn nor count a
        // second death.
        pawn.OnHit(new DmgInfo { dmg = 10 });                  // an already dead pawn takes no more hits
        Assert.True(pawn.hp.c < -1000);
        Assert.Equal(1, pawn.deaths);

        Assert.True(Host.RunUntil(() => Player.Texts().Any(x => x.StartsWith("After watching AD")), 12));
        Do(Player.Click("Yes"));                               // no ad network: the failed load still pays the reward
        Assert.True(Host.RunUntil(() => pawn.hp.c > 0, 1));
        Assert.True(Shows("Buff applied."));
        Assert.Equal(1.5f, AdRewardManager.ins.goldBoost);
        Assert.Equal(100f, pawn.hp.c);
        // The pawn must stand within 0.5 m of some spawn root, taken from every list in
        // spawnRoots.
        Assert.Contains(Stage.ins.spawnRoots.Values.SelectMany(x => x), x => Vector3.Distance(x.position, pawn.transform.position) < 0.5f);
        Host.RunSeconds(6);
        Assert.True(pawn.enabled);                             // still playing after the corpse's hiding time

        Input.SetAxis("Vertical", 0);
        // Input is cleared before the move, so the second walk starts from a standstill 2 m south
        // of the lava.
        pawn.rg.position = Hazards.LavaPos + new Vector3(0, 0.05f, -2);
        Input.SetAxis("Vertical", 1);
        Assert.True(Host.RunUntil(() => pawn.hp.c <= 0, 3));
        Input.SetAxis("Vertical", 0);
        Assert.True(Host.RunUntil(() => pawn.hp.c > 0, 12));   // the offer comes only every fifth death
        Assert.Equal(2, pawn.deaths);
        Assert.Equal(4, AdRewardManager.ins.rewardCnt);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void ThePoisonPitHurtsEverySecondWithItsIconAndKillsWhenHpReachesZero()
    {
        var pawn = Walk(Hazards.PoisonPos, () => GameManager.ins.localCtrl.buffs.Count > 0);
        Input.SetAxis("Vertical", 0);
        Assert.NotNull(Object.FindObjectOfType<UiBuffIcon>());
        // HpRegen is zeroed so each poison tick shows as exactly 10: 30 falls to 20 after a
        // second, then to 0 two seconds later.
        var hpRegen = StatStatic.Get(pawn.s.statSs, StatType.HpRegen);
        hpRegen.c = 0;
        pawn.hp.c = 30;
        Host.RunSeconds(1.01f);
        Assert.Equal(20f, pawn.hp.c);
        Host.RunSeconds(2);
        Assert.Equal(0f, pawn.hp.c);                          // exactly zero is dead
        Assert.True(Host.RunUntil(() => pawn.state == Controllable.State.Dead, 3));
        Assert.Contains(Player.Texts(), x => x.Contains("Player Died."));
    }

    [Fact]
    public void TheMudHalvesTheStaminaRegenerationOnlyWhileThePawnIsInIt()
    {
        var pawn = Walk(Hazards.MudPos, () => GameManager.ins.localCtrl.buffs.Count > 0);
        var regen = StatStatic.Get(pawn.s.statSs, StatType.StaminaRegen);
        // The value read inside the mud is half, so doubling it gives what must come back after
        // leaving.
        float full = regen.c * 2;
        Input.SetAxis("Vertical", 1);
        Assert.True(Host.RunUntil(() => pawn.buffs.Count == 0, 3));   // walked out the far side
        Input.SetAxis("Vertical", 0);
        Assert.Equal(full, regen.c);
    }

    [Fact]
    public void TheSteamFindsThePawnInFrontOfTheVentButNotOneBehindIt()
    {
        Start();
        var pawn = EnterMatch("Death match");
        int blows = 0;
        // Counts the log line written on each steam damage tick.
        Host.onLog += m => { if (m == "apply steam dmg!") blows++; };
        // 3 m south of the vent gets no tick in 2.1 s, while 3 m north gets two.
        pawn.rg.position = Hazards.SteamPos + new Vector3(0, 0, -3);
        Host.RunSeconds(2.1f);
        Assert.Equal(0, blows);
        pawn.rg.position = Hazards.SteamPos + new Vector3(0, 0, 3);
        Host.RunSeconds(2.1f);
        Assert.Equal(2, blows);
    }

    // Into the death match, then walking north from just south of the hazard until done.
    static PawnHuman Walk(Vector3 hazard, System.Func<bool> done)
    {
        Start();
        var pawn = EnterMatch("Death match");
        pawn.rg.position = hazard + new Vector3(0, 0.05f, -3);
        // Identity rotation faces +z, so the Vertical axis walks the pawn north into the hazard.
        pawn.rg.rotation = Quaternion.identity;
        Host.RunSeconds(0.3f);
        Input.SetAxis("Vertical", 1);
        Assert.True(Host.RunUntil(done, 3));
        Input.SetAxis("Vertical", 0);
        return pawn;
    }
}
