using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// The AI side of the 3D match (example/Bots.cs): bots in the battle royal round, the turrets and the Spawner behind
// the death match stage's spawn roots.
public class BotTests
{
    [Fact]
    public void BattleRoyalBotsAreNamedFromTheListLootTheBoxesForTheBestWeaponAndFightWhenThePlayBegins()
    {
        Start();
        QuickStart(MatchScene.BattleRoyal);
        Assert.True(Host.RunUntil(() => Bots().Length == 2, 25));   // maxPlayerCnt 3: the player and two bots
        // aiNames is private and is read through Inspector.
        var names = (List<string>)Inspector.Get(GameManager.ins, "aiNames");
        Host.Step();
        foreach (var b in Bots())
        {
            Assert.Contains(b.s.name, names);
            Assert.Contains(Player.Texts(), x => x.Contains(b.s.name + " connected."));
            // Bots belong to the scene, not to this client.
            Assert.False(b.isLocal);
        }
        Assert.True(Host.RunUntil(() => GameManager.ins.state == GameManager.State.Ready, 5));
        // The boxes (hands, knives, pistols) are searched and a bot takes the best it can use in hand: the knife, or
        // the pistol, since the bots carry its ammo.
        Assert.True(Host.RunUntil(() => Bots().Any(b => b.btnThings[0] && b.btnThings[0].priority > 0), 30));
        Assert.True(Object.FindObjectsOfType<Container>().Sum(c => c.thingSs.Count) < 6);
        Assert.True(Host.RunUntil(() => GameManager.ins.state == GameManager.State.Playing, 12));
        // Everyone is H now: a bot's detector finds another pawn, the bot goes for it with what it holds and hits it
        // (the hit one, if a bot, takes its attacker for its target).
        Assert.True(Host.RunUntil(() => Pawns().Any(p => p.hp.c < p.hp.m - 5 && Bots().Any(b => Attacking(b) == p && (!p.ai || Inspector.Get(p.ai, "target") == b))), 90));
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void ThePlayerDeadInTheRoundWatchesTheBotsThroughTheFreeCamAndItsNextPlayerButton()
    {
        Start();
        QuickStart(MatchScene.BattleRoyal);
        // ins is checked first because the manager may not exist yet while the match loads.
        Assert.True(Host.RunUntil(() => GameManager.ins && GameManager.ins.state == GameManager.State.Playing, 45));
        var me = (PawnHuman)GameManager.ins.localCtrl;
        // 1000 damage kills whatever hp the pawn has.
        me.OnHit(new DmgInfo { dmg = 1000 });
        Assert.True(Host.RunUntil(() => FreeCam.ins.enabled, 5));
        // FreeCam's target is private and is read through Inspector.
        Transform Watched() => (Transform)Inspector.Get(FreeCam.ins, "target");
        var first = Watched();
        Assert.Contains(Bots(), b => b.body.tr == first);
        Do(Player.Click("Next player"));
        // Next player moves to a different transform, and the next assert checks that it is still
        // a bot's.
        Assert.NotSame(first, Watched());
        Assert.Contains(Bots(), b => b.body.tr == Watched());
        // Three presses open, close and open the scoreboard again, so it is opened twice. Each
        // release gets its own step, so the next press is a new one.
        for (int i = 0; i < 3; i++) { Input.SetKey(KeyCode.Escape, true); Host.Step(); Input.SetKey(KeyCode.Escape, false); Host.Step(); }
        Assert.Equal(20f, User.ins.csd.gold);                      // the scoreboard opened twice pays the round's reward once
    }

    [Fact]
    public void ThePlayerKillsAHurtBotThatRanAwayAndIsPaidThenTheBotRespawns()
    {
        Start();
        QuickStart(MatchScene.BattleRoyal);
        Assert.True(Host.RunUntil(() => GameManager.ins && GameManager.ins.state == GameManager.State.Playing, 45));
        var me = (PawnHuman)GameManager.ins.localCtrl;
        var bot = Bots()[0];
        Put(me, me.transform.position + new Vector3(0, 0, -50), Vector3.back);     // away from the other bot
        // With hp at 18, the first punch that lands brings it under the 18 passed to Punch.
        bot.hp.c = 18;
        Punch(me, bot, 18);                                        // under half: it runs away
        Assert.True(Host.RunUntil(() => bot.ai.state == Ai.State.RunAway, 5));
        // A bound of 0 punches until it is dead.
        Punch(me, bot, 0);
        Assert.True(bot.hp.c <= 0);
        Host.Step();
        Assert.Contains(Player.Texts(), x => x.Contains("Jay killed " + bot.s.name));
        Assert.Contains(Player.Texts(), x => x.StartsWith("You killed " + bot.s.name));
        // The kill pays 3 gold.
        Assert.Equal(3f, User.ins.csd.gold);
        Assert.Equal((1, 1), (me.kills, bot.deaths));
        GameManager.ins.state = GameManager.State.Finish;          // the round is over while it is dead: its AI will wait
        Assert.True(Host.RunUntil(() => bot.hp.c > 0, 12));        // back at a spawn root, its AI on again
        Assert.True(bot.ai.enabled && bot.enabled);
        Assert.True(bot.btnThings[0] && bot.btnThings[0].gameObject.activeSelf);   // armed in its respawn, as its AI arms
        bot.OnHit(new DmgInfo { dmg = 1 });                        // so a hit before its AI runs finds the weapon
        Assert.Equal(Faction.H, bot.faction);
        // It stands within 0.5 of one of faction H's spawn roots.
        Assert.Contains(Stage.ins.spawnRoots[Faction.H], x => Vector3.Distance(x.position, bot.transform.position) < 0.5f);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TurretsShootThePlayerInTheirSightTheSentryLosesHimFarAwayAndFallsOnTheKillingShot()
    {
        Start();
        var pawn = EnterMatch("Death match");
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<Turret>(), 2));
        var turret = Object.FindObjectOfType<Turret>();
        Put(pawn, turret.transform.position + new Vector3(0, 0, 6), Vector3.back);      // in front of its eye
        Assert.True(Host.RunUntil(() => pawn.hp.c < 100, 15));
        var gun = (Transform)Inspector.Get(turret, "weaponRoot");
        // It must face within 15 degrees of the pawn within 4 s.
        Assert.True(Host.RunUntil(() => Vector3.Angle(gun.forward, pawn.transform.position - gun.position) < 15, 4));   // it turned to aim

        var sentry = Object.FindObjectOfType<Turret2Axis>();
        var light = (Light)Inspector.Get(sentry, "spotLight");
        Put(pawn, sentry.transform.position + new Vector3(0, 0, 6), Vector3.back);
        Assert.True(Host.RunUntil(() => sentry.target == pawn.transform, 2));
        // Red light and the detection clip mark a found target.
        Assert.Equal(Color.red, light.color);
        Assert.Equal("sentry_targetDetected", sentry.GetComponent<AudioSource>().clip.name);
        float hp = pawn.hp.c;
        // A drop of more than 4 shows the sentry's own fire, not noise.
        Assert.True(Host.RunUntil(() => pawn.hp.c < hp - 4, 3));
        Put(pawn, sentry.transform.position + new Vector3(0, 0, 20), Vector3.back);
        Assert.True(Host.RunUntil(() => sentry.target == null, 2));      // past lostDist: OnTargetLost
        Assert.Equal(Color.green, light.color);

        Put(pawn, sentry.transform.position + new Vector3(0, 0, 8), Vector3.back);
        Assert.True(Host.RunUntil(() => sentry.target == pawn.transform, 2));   // back in range: searched for and found again
        Shoot(pawn, 2);                                            // 50 hp, 20 a shot
        // 50 less two shots of 20 leaves 10.
        Assert.Equal(10f, sentry.hp.c);
        // 20 more is beyond its last 10.
        Shoot(pawn, 1);                                            // the killing shot brings it down
        // A destroyed Unity object compares equal to null.
        Assert.True(sentry == null);
        Assert.Equal(0, Host.errorCount);
    }

    // Turned off while it fires at the player, the sentry stops firing, also when it finds him again, till it is turned on;
    // a hit with no attacker (a trap's, an explosion's) hurts it.
    [Fact]
    public void TheSentryTurnedOffStopsFiringTillTurnedOnAndAHitWithNoAttackerHurtsIt()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var sentry = Object.FindObjectOfType<Turret2Axis>();
        // hit within the seconds: hp drops from one frame to the next (it heals between hits)
        bool Hurt(float seconds) { float last = pawn.hp.c; return Host.RunUntil(() => { bool hit = pawn.hp.c < last; last = pawn.hp.c; return hit; }, seconds); }
        Put(pawn, sentry.transform.position + new Vector3(0, 0, 6), Vector3.back);
        Assert.True(Hurt(3));
        sentry.Deactivate();
        // The quiet check starts half a second after Deactivate, so only hits after that count.
        Host.RunSeconds(0.5f);
        Assert.False(Hurt(7));
        Put(pawn, sentry.transform.position + new Vector3(0, 0, 20), Vector3.back);
        Assert.True(Host.RunUntil(() => sentry.target == null, 2));
        Put(pawn, sentry.transform.position + new Vector3(0, 0, 6), Vector3.back);
        Assert.True(Host.RunUntil(() => sentry.target == pawn.transform, 2));
        // Found again while off, it still does not fire.
        Assert.False(Hurt(4));
        sentry.Activate();
        Assert.True(Hurt(3));

        // A DmgInfo with no from is a hit with no attacker: 50 less 10 leaves 40.
        sentry.SendMessage("OnHit", new DmgInfo { dmg = 10 });
        Assert.Equal(40f, sentry.hp.c);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheSpawnerPutsTheTurretUpAgainAtAFreeRootWithALevelInItsRange()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var spawner = Object.FindObjectOfType<Spawner>();
        var info = spawner.s.spawnInfos[0];
        Assert.True(Host.RunUntil(() => info.actors.Count == 1 && info.actors[0], 2));
        var first = info.actors[0];
        // instantiationData holds the level at [0] and the condition at [1], each within the spawn
        // info's range.
        Assert.InRange((int)first.pView.instantiationData[0], info.minLv, info.maxLv);
        Assert.InRange((float)first.pView.instantiationData[1], info.minCon, info.maxCon);
        Host.RunSeconds(2);
        Assert.Single(Object.FindObjectsOfType<Turret>());          // topped up to targetCnt, no more

        Put(pawn, first.transform.position + new Vector3(2, 0, 0), Vector3.left);    // beside it, out of its sight
        Shoot(pawn, 3);                                                                  // 60 hp
        // 3 shots of 20 match the turret's 60 hp.
        Assert.True(first == null);
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<Turret>(), 3));
        var next = Object.FindObjectOfType<Turret>();
        Assert.True(Vector3.Distance(next.transform.position, first.transform.position) > 5);  // the root by the player is taken
        // The spawner's list holds only the new turret; the dead one is out of it.
        Assert.Same(next, info.actors.Single());
        Assert.Equal(0, Host.errorCount);
    }

    /// <summary>
    /// Pawns whose hp is unset are left out.
    /// </summary>
    static PawnHuman[] Pawns() => Object.FindObjectsOfType<PawnHuman>().Where(p => p.hp != null).ToArray();
    static PawnHuman Attacking(PawnHuman bot) => bot.ai.state == Ai.State.MeleeAttack || bot.ai.state == Ai.State.RangeAttack ? Inspector.Get(bot.ai, "target") as PawnHuman : null;
    /// <summary>
    /// AI pawns whose view belongs to the scene are the bots.
    /// </summary>
    static PawnHuman[] Bots() => Pawns().Where(p => p.ai && p.pView.isSceneView).ToArray();

    static void Put(PawnHuman pawn, Vector3 pos, Vector3 facing)
    {
        // The rigidbody and the transform are both set, so the rigidbody does not carry the pawn
        // back on the next step.
        pawn.rg.position = pawn.transform.position = pos;
        pawn.transform.rotation = pawn.rg.rotation = Quaternion.LookRotation(facing);
        // One step lets the move take effect before the caller checks.
        Host.Step();
    }

    // The bot punched (the HUD's btn0 pressed and let go, the bot put a step in front of me, facing me) until its hp
    // is under hp (a few tries: the hit knocks it back).
    static void Punch(PawnHuman me, PawnHuman bot, float hp)
    {
        // Punches at most 3 times and stops as soon as hp is under the bound.
        for (int i = 0; i < 3 && bot.hp.c >= hp; i++)
        {
            UiControl.ins.OnClick_btn0Down(0);
            Host.Step();
            UiControl.ins.OnClick_btn0Up(0);
            Host.RunSeconds(0.15f);                                // the swing's wind-up, then the bot is there
            Put(bot, me.transform.position + me.transform.forward, -me.transform.forward);
            // A second for the swing to land.
            Host.RunSeconds(1);
        }
    }

    // The pistol from the shortcut bar, fired n times by the HUD's Fire button.
    static void Shoot(PawnHuman pawn, int n)
    {
        // Switches to the pistol only if it is not already held.
        if (pawn.btnThings[0].type != Thing.Type.Pistol)
        {
            Do(Player.Click("btn_shortcut2"));
            // canChangeSI must be back, or the first Fire may fall in the middle of the switch.
            Assert.True(Host.RunUntil(() => pawn.btnThings[0].type == Thing.Type.Pistol && pawn.canChangeSI, 3));
        }
        for (int i = 0; i < n; i++)
        {
            Assert.True(Player.Press("Fire"));
            Host.Step();
            Assert.True(Player.Release("Fire"));
            // Half a second between shots.
            Host.RunSeconds(0.5f);
        }
    }
}
