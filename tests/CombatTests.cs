using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// Firing the weapons in the 3D match: the player switches by the shortcut bar and fires by the HUD's btn0 (UiControl),
// at target dummies (a Destroyable on the pawns' layer) put in front of the pawn.
public class CombatTests
{
    // ---- aim, shoot on release, hit ----

    [Fact]
    public void APistolAimsOnPressShootsOnReleaseHitsTheDummyAndCountsDownTheAmmo()
    {
        Start();
        var pawn = ToTheRange(EnterMatch("Death match"));
        var dummy = Dummy(pawn, 10);
        var pistol = Switch(pawn, 2);
        Assert.Equal(Thing.Type.Pistol, pistol.type);
        Host.RunSeconds(0.2f);
        // The HUD shows magazine/reserve: 12 loaded, 36 spare.
        Assert.True(Shows("12/36"));

        // The cross hair's height before the shot; the spread is measured from it.
        float gap = CrossHair.ins.crossHairT.anchoredPosition.y;
        Assert.Equal(0f, CrossHair.ins.img_hitMark.color.a);
        Assert.True(Example.Player.Press("Fire"));     // the HUD's fire button, pressed and held
        Host.Step();
        Assert.Equal(Controllable.State.Aim, pawn.state);
        // Held, the pistol aims but has not fired: the magazine is still 12.
        Assert.Equal(12f, pistol.ammoInMag.val);
        Assert.True(Example.Player.Release("Fire"));
        Host.RunSeconds(0.2f);
        Assert.Equal(11f, pistol.ammoInMag.val);
        // One shot of 20: 100 to 80.
        Assert.Equal(80f, dummy.hp.c);
        Assert.True(CrossHair.ins.img_hitMark.color.a > 0);                   // the hit mark shows, then fades
        Assert.True(CrossHair.ins.crossHairT.anchoredPosition.y > gap + 20);   // the spread opens, then closes again
        Assert.True(Shows("11/36"));
        Assert.Equal(Controllable.State.Idle, pawn.state);
        Host.RunSeconds(1);
        Assert.True(CrossHair.ins.crossHairT.anchoredPosition.y < gap + 5);
        Assert.True(CrossHair.ins.img_hitMark.color.a <= 0);
        Assert.Equal(0, Host.errorCount);
    }

    // ---- reloading from the inventory's ammo ----

    [Fact]
    public void AReloadFillsTheMagazineFromTheReserveAlsoWhenTheReserveIsSmaller()
    {
        Start();
        // 8 loaded and 3 spare.
        Saved(Weapons.PistolPath, 8, Weapons.PistolAmmoPath, 3);
        var pawn = ToTheRange(EnterMatch("Death match"));
        var pistol = Switch(pawn, 2);

        Input.SetKey(KeyCode.R, true);                       // the reload key: 4 short, 3 left
        Host.Step();
        Input.SetKey(KeyCode.R, false);
        Assert.True(pistol.isOnReload);
        // Reloading takes under 1.6 s.
        Host.RunSeconds(1.6f);
        Assert.False(pistol.isOnReload);
        // 8 + 3 = 11, and the reserve is empty.
        Assert.Equal(11f, pistol.ammoInMag.val);
        Assert.Equal(0f, pistol.ammoQuantity.val);

        Tap(0);                                              // the reserve is empty, the magazine still fires
        Assert.Equal(10f, pistol.ammoInMag.val);
        Assert.False(pistol.isOnReload);
    }

    [Fact]
    public void AFullMagazineIsNotReloadedAndAnEmptyOneReloadsOnTheNextPull()
    {
        Start();
        Saved(Weapons.PistolPath, 12, Weapons.PistolAmmoPath, 36);
        var pawn = ToTheRange(EnterMatch("Death match"));
        var pistol = Switch(pawn, 2);
        // Reload on a full magazine.
        Tap(1);
        Assert.True(Shows("Mag is full"));
        Assert.False(pistol.isOnReload);

        // One round is left.
        pistol.ammoInMag.val = 1;
        Tap(0);                                              // the last round: the empty magazine reloads by itself
        Assert.Equal(0f, pistol.ammoInMag.val);
        Assert.True(pistol.isOnReload);
        Tap(0);                                              // pulling while reloading does nothing
        Host.RunSeconds(1.6f);
        Assert.Equal(12f, pistol.ammoInMag.val);
        // The refill of 12 comes from 36, leaving 24.
        Assert.Equal(24f, pistol.ammoQuantity.val);
    }

    [Fact]
    public void FiringAnEmptyGunWithNoAmmoLeftOnlySaysSo()
    {
        Start();
        // Nothing loaded and nothing spare.
        Saved(Weapons.PistolPath, 0, Weapons.PistolAmmoPath, 0);
        var pawn = ToTheRange(EnterMatch("Death match"));
        var dummy = Dummy(pawn, 10);
        var pistol = Switch(pawn, 2);
        UiControl.ins.OnClick_btn0Down(0);
        Host.Step();
        Assert.NotEqual(Controllable.State.Aim, pawn.state);   // nothing to aim with
        UiControl.ins.OnClick_btn0Up(0);
        Host.RunSeconds(0.3f);
        Assert.True(Shows("No Ammo"));
        Assert.Equal(0f, pistol.ammoInMag.val);
        Assert.Equal(100f, dummy.hp.c);
        Assert.DoesNotContain(pawn.s.thingSs, x => x.path == Weapons.PistolAmmoPath);   // the empty stack is thrown away
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void AShotgunFiresBulletsPerShotPelletsAndReloadsShellByShell()
    {
        Start();
        // The shotgun goes into slot 1, the slot Switch picks.
        Carry(Weapons.ShotgunPath, 1);
        // 4 loaded, 1 shell spare.
        Saved(Weapons.ShotgunPath, 4, Weapons.ShellsPath, 1);
        var pawn = ToTheRange(EnterMatch("Death match"));
        // A dummy 2 wide and 5 ahead, so all eight pellets land, as the exact sum below needs.
        var dummy = Dummy(pawn, 5, 1000, 2);
        var shotgun = Switch(pawn, 1);
        Tap(0);
        Host.RunSeconds(0.2f);
        Assert.Equal(1000f - 8 * 8, dummy.hp.c);             // 8 pellets of 8
        Assert.Equal(3f, shotgun.ammoInMag.val);

        Tap(1);                                              // 3 short, 1 shell left
        Host.RunSeconds(3);
        Assert.False(shotgun.isOnReload);
        // 3 + 1 = 4: only the one spare shell goes in.
        Assert.Equal(4f, shotgun.ammoInMag.val);
        Assert.Equal(0f, shotgun.ammoQuantity.val);
    }

    // ---- automatic fire ----

    [Fact]
    public void TheAutomaticRifleFiresWhileHeldStopsOnReleaseAndPausesForAReload()
    {
        Start();
        // 30 loaded, 90 spare.
        Saved(Weapons.RiflePath, 30, Weapons.RifleAmmoPath, 90);
        var pawn = ToTheRange(EnterMatch("Death match"));
        var dummy = Dummy(pawn, 10, 1000);
        var rifle = Switch(pawn, 1);
        Tap(1);                                              // the reload button on a full magazine: no reload, no firing
        Host.RunSeconds(0.5f);
        Assert.True(Shows("Mag is full"));
        Assert.Equal(30f, rifle.ammoInMag.val);

        UiControl.ins.OnClick_btn0Down(0);
        Host.RunSeconds(0.5f);                               // one round each 0.1 s
        float left = rifle.ammoInMag.val;
        // About 5 rounds in 0.5 s: 30 less 5 is 25, and 24 to 26 allows for frame timing.
        Assert.InRange(left, 24f, 26f);
        // More than 45 lost means more than three hits of 15.
        Assert.True(dummy.hp.c < 1000 - 3 * 15);
        UiControl.ins.OnClick_btn0Up(0);
        Host.Step();
        // Read after one step, so a round fired on the release frame does not count.
        left = rifle.ammoInMag.val;
        Host.RunSeconds(0.5f);
        Assert.Equal(left, rifle.ammoInMag.val);
        Assert.Equal(Controllable.State.Idle, pawn.state);

        rifle.ammoInMag.val = 2;                             // held through an empty magazine: reload, then on firing
        UiControl.ins.OnClick_btn0Down(0);
        Assert.True(Host.RunUntil(() => rifle.isOnReload, 1));
        Assert.Equal(0f, rifle.ammoInMag.val);
        Host.RunSeconds(2);
        Assert.Equal(0f, rifle.ammoInMag.val);               // no round while reloading
        Assert.True(Host.RunUntil(() => !rifle.isOnReload, 1));
        // A refill of 30 from 90 leaves 60.
        Assert.Equal(60f, rifle.ammoQuantity.val);
        Host.RunSeconds(0.5f);
        // 30 less about 5 rounds.
        Assert.InRange(rifle.ammoInMag.val, 24f, 26f);       // one firing at the old pace, not two
        UiControl.ins.OnClick_btn0Up(0);
        Host.Step();
        left = rifle.ammoInMag.val;
        Host.RunSeconds(0.5f);
        Assert.Equal(left, rifle.ammoInMag.val);
        Assert.Equal(0, Host.errorCount);
    }

    // ---- melee ----

    [Fact]
    public void TheKnifeSwingsAtWhatIsInFrontHarderFromBehindAndGuardsWithTheShield()
    {
        Start();
        var pawn = ToTheRange(EnterMatch("Death match"));
        // One ahead and facing the pawn.
        var dummy = Dummy(pawn, 1, 100, 1, true);
        var log = dummy.gameObject.AddComponent<HitLog>();
        var knife = Switch(pawn, 4);
        Assert.Equal(Thing.Type.Knife, knife.type);
        Tap(0);
        Host.RunSeconds(0.6f);
        // A swing from the front does 25.
        Assert.Equal(75f, dummy.hp.c);
        Assert.Contains(log.hits[0].crtRate, new[] { 1f, 2f });   // rolled from CrtChance: 1 or CrtRate, never 0

        dummy.transform.rotation = pawn.transform.rotation;       // its back to the pawn
        Tap(0);
        Host.RunSeconds(0.6f);
        // From behind, 25 times 1.5 is 37.5, leaving 37.5.
        Assert.Equal(75f - 25 * 1.5f, dummy.hp.c);

        // Option 1 held guards.
        UiControl.ins.OnClick_btn0Down(1);
        Host.Step();
        Assert.True(knife.isOnDefense && pawn.shieldBoxCol.gameObject.activeSelf);
        UiControl.ins.OnClick_btn0Up(1);
        Host.Step();
        Assert.False(knife.isOnDefense || pawn.shieldBoxCol.gameObject.activeSelf);
    }

    // ---- thrown things ----

    [Fact]
    public void GrenadesAreThrownOneAtATimeExplodeWhereTheFuseEndsAndAreUsedUp()
    {
        Start();
        var pawn = ToTheRange(EnterMatch("Death match"));
        var grenade = Switch(pawn, 3);
        var quantity = grenade.s.datas.Get(ActorData.Type.Quantity);
        Tap(0);
        Host.RunSeconds(0.4f);
        // One throw leaves 2.
        Assert.Equal(2f, quantity.val);
        Tap(0);                                              // too soon after the last throw: nothing
        Host.RunSeconds(0.4f);
        Assert.Equal(2f, quantity.val);
        Host.RunSeconds(0.4f);
        // The HUD count shows 2.
        Assert.True(Shows("2"));

        var thrown = Object.FindObjectsOfType<ThrowableNonPhysics>().Single(x => x.gameObject.activeInHierarchy);
        // It flew more than 8 from the pawn.
        Assert.True(Vector3.Distance(thrown.transform.position, pawn.transform.position) > 8);
        Assert.True(Host.RunUntil(() => thrown.transform.position.y < 0.1f, 3));   // down, and bouncing on
        // The dummy goes 2 beside the landed grenade, inside the blast.
        var dummy = Dummy(thrown.transform.position + Vector3.right * 2, 200);
        Assert.True(Host.RunUntil(() => !thrown.gameObject.activeSelf, 3));
        var boom = Object.FindObjectsOfType<Explosion>().Single();
        Assert.True(Vector3.Distance(boom.transform.position, thrown.transform.position) < 0.1f);
        Assert.Equal(200f - 80, dummy.hp.c);                 // the grenade's power
        // The thrower stands far off and stays unhurt.
        Assert.Equal(100f, pawn.hp.c);

        // Two more throws, 1.5 s apart and so clear of the throw delay, use up the last two.
        for (int i = 0; i < 2; i++) { Tap(0); Host.RunSeconds(1.5f); }
        Assert.DoesNotContain(pawn.s.thingSs, x => x.path == Weapons.GrenadePath);
        // With no grenade left, the hand is back in hand.
        Assert.True(Host.RunUntil(() => pawn.btnThings[0] && pawn.btnThings[0].type == Thing.Type.Hand, 3));
        Assert.False(Shows("Grenade"));
        Assert.Equal(0, Host.errorCount);
    }

    // ---- shots that fly ----

    [Fact]
    public void AnArrowFliesSticksInTheDummyAndTheBowReloadsFromTheQuiver()
    {
        Start();
        Carry(Weapons.BowPath, 1);
        var pawn = ToTheRange(EnterMatch("Death match"));
        var dummy = Dummy(pawn, 15);
        var bow = Switch(pawn, 1);
        UiControl.ins.OnClick_btn0Down(0);
        Host.Step();
        // Pressed, the bow plays its aim state.
        Assert.Equal("aim", bow.fpsAnim.currentState);
        UiControl.ins.OnClick_btn0Up(0);
        Host.Step();
        Assert.Equal(100f, dummy.hp.c);                      // still in the air
        Assert.True(Host.RunUntil(() => dummy.hp.c < 100, 1));
        // An arrow does 40.
        Assert.Equal(60f, dummy.hp.c);
        Assert.Contains(dummy.GetComponentsInChildren<ThrowableNonPhysics>(), x => x.name.StartsWith("Arrow"));
        Assert.True(Host.RunUntil(() => !bow.isOnReload, 2));
        Assert.Equal(1f, bow.ammoInMag.val);
        // One arrow has moved from the quiver into the bow.
        Assert.Equal(9f, bow.ammoQuantity.val);
    }

    [Fact]
    public void ARocketFliesAndItsExplosionHurtsTheDummyButNotTheFarShooter()
    {
        Start();
        Carry(Weapons.RpgPath, 1);
        // 3 rockets go into the bag.
        User.ins.s.pawnSs[0].thingSs.Add(Weapons.S(Weapons.RocketsPath, Weapons.Inventory, 3));
        var pawn = ToTheRange(EnterMatch("Death match"));
        var dummy = Dummy(pawn, 15, 300);
        var rpg = Switch(pawn, 1);
        Tap(0);
        Assert.True(Host.RunUntil(() => dummy.hp.c < 300, 2));
        Assert.Equal(300f - 100 - 100, dummy.hp.c);         // the rocket's hit and its explosion
        Assert.Equal(100f, pawn.hp.c);
        Assert.Equal(0f, rpg.ammoInMag.val);
        Assert.True(Host.RunUntil(() => !rpg.isOnReload, 4));
        Assert.Equal(1f, rpg.ammoInMag.val);
        // The reload took 1 of the 3, leaving 2.
        Assert.Equal(2f, rpg.ammoQuantity.val);
        Assert.Equal(0, Host.errorCount);
    }

    // ---- helpers ----

    // The pawn walks behind its spawn line, where nothing stands between it and the dummies (the stage's gate
    // trigger, a collider on layer 0 just ahead of the spawn roots, would take the shots), and off the lane of the
    // ride park's hovercraft, whose hover height decides whether a falling arrow clears it.
    static PawnHuman ToTheRange(PawnHuman pawn)
    {
        var p = pawn.transform.position;
        // 15 to the side and 30 back.
        pawn.transform.position = new Vector3(p.x - 15, p.y, p.z - 30);
        Host.Step();
        return pawn;
    }

    // The shortcut bar's button idx, then the switch (hide, unequip, equip) done.
    static WeaponHuman Switch(PawnHuman pawn, int idx)
    {
        // The click must wait for any switch still going, or it may be ignored.
        Assert.True(Host.RunUntil(() => pawn.canChangeSI, 3));
        // The slot's item is read before the click, to be compared once the switch is done.
        var si = UiShortCutManager.ins.shortCutBtns[idx].si;
        Do(Example.Player.Click("btn_shortcut" + idx));
        Assert.True(Host.RunUntil(() => pawn.btnThings[0] == si && pawn.canChangeSI, 3));
        return (WeaponHuman)si;
    }

    // btn0 pressed and let go (0 fire, 1 reload, 2 aim).
    static void Tap(int optIdx)
    {
        UiControl.ins.OnClick_btn0Down(optIdx);
        // A step between down and up, so the press is seen for a frame.
        Host.Step();
        UiControl.ins.OnClick_btn0Up(optIdx);
        Host.Step();
    }

    // The saved thing at path goes into slot uiSlotIdx, and what was there into the bag.
    static void Carry(string path, int uiSlotIdx)
    {
        var things = User.ins.s.pawnSs[0].thingSs;
        // Whatever holds that slot goes to the bag, so that only one thing holds it.
        foreach (var t in things.Where(x => x.uiSlotIdx == uiSlotIdx)) t.uiSlotIdx = Weapons.Inventory;
        var s = things.Find(x => x.path == path);
        // A thing that is not in the save is added there.
        if (s == null) things.Add(s = Weapons.S(path, uiSlotIdx));
        s.uiSlotIdx = uiSlotIdx;
    }

    // The saved magazine of the gun and the saved stack of its ammo.
    static void Saved(string gun, float inMag, string ammo, float reserve)
    {
        var things = User.ins.s.pawnSs[0].thingSs;
        // Both gun and ammo must already be saved: Find gives null and this throws.
        things.Find(x => x.path == gun).datas.Get(ActorData.Type.AmmoInMag).val = inMag;
        things.Find(x => x.path == ammo).datas.Get(ActorData.Type.Quantity).val = reserve;
    }

    [Fact]
    public void TheCrateBreaksInStagesAsItIsHitBurstsDebrisThatGoesBackToThePoolAndIsGoneAtZero()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var crate = Host.Find<Destroyable>("crate_destroyable");
        var intact = crate.transform.Find("intact").gameObject;
        var cracked = crate.transform.Find("cracked").gameObject;
        // 90 less 20 is 70.
        crate.SendMessage("OnHit", new DmgInfo { from = pawn, dmg = 20 });
        Host.Step();
        Assert.True(intact.activeSelf && !cracked.activeSelf);          // 70 of 90: still the first stage
        crate.SendMessage("OnHit", new DmgInfo { from = pawn, dmg = 20 });
        Host.Step();
        Assert.True(intact == null && cracked.activeSelf);               // 50 of 90: the second
        var debris = PoolManager.ins.GetComponentsInChildren<Rigidbody>().Where(r => r.name.StartsWith("debris")).ToArray();
        // One burst is 3 pieces of debris from the pool.
        Assert.Equal(3, debris.Length);
        Host.RunSeconds(3.1f);
        Assert.All(debris, d => Assert.False(d.gameObject.activeSelf));  // back in the pool
        // 50 less 60 is below zero.
        crate.SendMessage("OnHit", new DmgInfo { from = pawn, dmg = 60 });
        Host.Step();
        Assert.True(crate == null);
        Assert.Contains(PoolManager.ins.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith("fx_crateDust"));
        Assert.All(debris, d => Assert.True(d.gameObject.activeSelf));   // the last stage bursts them again
        Host.RunSeconds(3.1f);
        Assert.All(debris, d => Assert.False(d.gameObject.activeSelf));  // and they go back although the crate is gone
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TwoStagesBrokenWithinTheDebrisTimeSendBothBurstsBackToThePool()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var crate = Host.Find<Destroyable>("crate_destroyable");
        crate.SendMessage("OnHit", new DmgInfo { from = pawn, dmg = 40 });   // 50 of 90: cracked, a burst
        Host.RunSeconds(1);
        crate.SendMessage("OnHit", new DmgInfo { from = pawn, dmg = 30 });   // 20 of 90: wrecked, a burst while the first is out
        Host.Step();
        var debris = PoolManager.ins.GetComponentsInChildren<Rigidbody>().Where(r => r.name.StartsWith("debris")).ToArray();
        // Two bursts of 3 are both out at once.
        Assert.Equal(6, debris.Length);
        Host.RunSeconds(3.1f);
        Assert.All(debris, d => Assert.False(d.gameObject.activeSelf));
    }

    [Fact]
    public void WalkingIntoTheSpikedWallHurtsThePawnAndPushesItBack()
    {
        // 3 back from the trap and 0.05 up, so the pawn starts off the ground's surface.
        var pawn = WalkUntilHurt(Playground.TrapPos + new Vector3(0, 0.05f, -3));
        Assert.InRange(pawn.hp.c, 89.5f, 90.5f);       // its 10 damage once (hp regenerates slowly)
        Assert.Equal(Controllable.State.KnockBack, pawn.state);
        Host.RunSeconds(0.3f);
        // Pushed back more than 1 on the near side of the trap.
        Assert.True(pawn.transform.position.z < Playground.TrapPos.z - 1f);
    }

    [Fact]
    public void AFallFromHighHurtsByTheSpeedOfTheFallAndAShortOneDoesNot()
    {
        Start();
        var pawn = EnterMatch("Death match");
        // A drop of 3 m must not hurt.
        pawn.rg.position += Vector3.up * 3;
        Host.RunSeconds(2);
        Assert.InRange(pawn.hp.c, 99.9f, 100.1f);
        pawn.rg.position += Vector3.up * 20;
        Host.RunSeconds(3);
        Assert.InRange(pawn.hp.c, 55f, 70f);          // about twice the landing speed of ~19 m/s
    }

    [Fact]
    public void SteppingOnTheMineSetsOffAPooledExplosionThatHurtsThePawnOnceAndGoesBackToThePool()
    {
        var pawn = WalkUntilHurt(Playground.MinePos + new Vector3(0, 0.05f, -2));
        // The blast does 30 once.
        Assert.InRange(pawn.hp.c, 69.5f, 70.5f);
        var blast = Object.FindObjectOfType<Explosion>();
        Assert.NotNull(blast);
        // Back in the pool within 2.5 s.
        Host.RunSeconds(2.5f);
        Assert.False(blast.gameObject.activeSelf);
    }

    [Fact]
    public void TheMinesBlastAlsoBreaksACrateBesideIt()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var crate = Host.Find<Destroyable>("crate_destroyable");
        var mine = Host.Find<TrapMine>("trap_mine").transform.position;
        // 3 to the right, inside the blast.
        crate.transform.position = mine + Vector3.right * 3;                 // a crate put beside the mine
        pawn.rg.position = mine + new Vector3(0, 0.05f, 0);
        Assert.True(Host.RunUntil(() => pawn.hp.c < 100, 1));
        Assert.True(crate.transform.Find("cracked").gameObject.activeSelf);   // 60 of 90: the blast has no attacker
        Assert.Equal(0, Host.errorCount);
    }

    // Into the death match, then walks forward from there until something hurts the pawn.
    static PawnHuman WalkUntilHurt(Vector3 from)
    {
        Start();
        var pawn = EnterMatch("Death match");
        pawn.rg.position = from;
        // Identity faces +z, toward the trap or mine from the -z offsets passed in.
        pawn.rg.rotation = Quaternion.identity;
        Host.RunSeconds(0.3f);
        Input.SetAxis("Vertical", 1);
        Assert.True(Host.RunUntil(() => pawn.hp.c < 100, 3));
        // Let go, so the pawn stops walking.
        Input.SetAxis("Vertical", 0);
        return pawn;
    }

    // A target dummy as a level designer puts one: a Destroyable on the pawns' layer (what shots and swings hit).
    static Target Dummy(PawnHuman pawn, float ahead, float hp = 100, float size = 1, bool facing = false)
    {
        var d = Dummy(pawn.transform.position + pawn.transform.forward * ahead, hp, size);
        if (facing) d.transform.rotation = Quaternion.LookRotation(-pawn.transform.forward);
        return d;
    }

    static Target Dummy(Vector3 pos, float hp, float size = 1)
    {
        // Built while inactive, so Destroyable's Awake and OnEnable run only on SetActive(true),
        // after _hp is set.
        var go = new GameObject("dummy") { layer = Playground.Pawns };
        go.SetActive(false);
        go.transform.position = pos;
        var col = go.AddComponent<BoxCollider>();
        col.size = new Vector3(size, 2, size);
        // 2 high and raised 1, so the box spans the ground to 2 up.
        col.center = Vector3.up;
        go.AddComponent<UiMarkController>();
        var d = go.AddComponent<Destroyable>();
        // Target keeps this same StatS, so its hp shows the dummy's damage.
        var s = new StatS { t = StatType.Hp, c = hp };
        Inspector.Set(d, "_hp", s);
        go.SetActive(true);
        // A step so the dummy is live before shots.
        Host.Step();
        return new Target { d = d, hp = s };
    }
}

/// <summary>
/// The dummy's Destroyable and its hp stat, with the few component members the checks use.
/// </summary>
public class Target
{
    public Destroyable d;
    public StatS hp;
    public Transform transform => d.transform;
    public GameObject gameObject => d.gameObject;
    public T[] GetComponentsInChildren<T>() where T : Component => d.GetComponentsInChildren<T>();
}

// Keeps what hits the dummy.
public class HitLog : MonoBehaviour
{
    public List<DmgInfo> hits = new List<DmgInfo>();
    void OnHit(DmgInfo d) => hits.Add(d);
}
