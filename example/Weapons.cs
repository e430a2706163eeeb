using System.Collections.Generic;
using UnityEngine;
using static Example.Build;

namespace Example
{
    // The weapons of the 3D match as the Unity editor saved them (Resources "Things/..."), one for each way WeaponHuman
    // fires: the pistol and the pump shotgun aim on press and shoot on release (the shotgun fires bulletsPerShot pellets
    // and reloads shell by shell), the automatic rifle fires while held, the knife swings (SphereCastAll), the grenade is
    // thrown and used up, the bow and the RPG shoot arrows and rockets that fly and hit. With them their ammo stacks, the
    // shots the pool hands out by prefab ("Shots/..."), the explosion and the shell casing ("Fx/..."), and what a new user
    // carries (AddTo).
    //
    // A gun: root (Rigidbody, WeaponHuman)
    //   fps (Animator; InitInstance moves it to the pawn's fpsMeshRoot) / fireRoot, muzzle (ParticleSystem), shellRoot
    //   tps (BoxCollider; InitInstance turns it off and moves it to the right hand) / fireRootTps
    // The knife and the grenade have only the tps part.
    public static class Weapons
    {
        public const string PistolPath = "Things/Pistol", RiflePath = "Things/AutomaticRifle", ShotgunPath = "Things/Shotgun",
            KnifePath = "Things/Knife", GrenadePath = "Things/Grenade", BowPath = "Things/Bow", RpgPath = "Things/Rpg";
        public const string PistolAmmoPath = "Things/PistolAmmo", RifleAmmoPath = "Things/RifleAmmo", ShellsPath = "Things/Shells",
            ArrowsPath = "Things/Arrows", RocketsPath = "Things/Rockets";
        public const string BulletPath = "Shots/Bullet", ArrowPath = "Shots/Arrow", RocketPath = "Shots/Rocket", ThrownGrenadePath = "Shots/Grenade",
            ExplosionPath = "Fx/Explosion", ShellPath = "Fx/Shell";
        public const int Inventory = 1000;                      // the uiSlotIdx of a thing in the bag, not in a slot
        public const int Attackable = 1 << 0 | 1 << 8;         // what shots hit: ground and walls (layer 0), pawns and targets (8)

        public static void Register()
        {
            var explosion = ExplosionPrefab();
            var shell = ShellPrefab();
            var bullet = Bullet();
            var arrow = Arrow();
            var rocket = Rocket(explosion);
            var thrown = ThrownGrenade(explosion);
            var pistolAmmo = AmmoPrefab(PistolAmmoPath, "Pistol ammo", "권총탄");
            var rifleAmmo = AmmoPrefab(RifleAmmoPath, "Rifle ammo", "소총탄");
            var shells = AmmoPrefab(ShellsPath, "Shells", "산탄");
            var arrows = AmmoPrefab(ArrowsPath, "Arrows", "화살");
            var rockets = AmmoPrefab(RocketsPath, "Rockets", "로켓");

            Gun(PistolPath, "Pistol", "권총", Thing.Type.Pistol, Slot.Type.WeaponB, Stats(20, 12, 0.3f, 50, 1, 0.1f, 2, 1, 1), bullet, pistolAmmo, w =>
            {
                Set(w, "reloadingDuration", 1.5f);
                Set(w, "shellInfo", new WeaponHuman.ShellInfo { shellTr = shell.transform, shellRoot = w.fpsWeapon.Find("shellRoot"), shellPower = 1 });
            });
            Gun(RiflePath, "Automatic rifle", "자동소총", Thing.Type.AutomaticRifle, Slot.Type.WeaponA, Stats(15, 30, 0.1f, 80, 1, 0.05f, 2, 2, 3), bullet, rifleAmmo, w =>
                Set(w, "shellInfo", new WeaponHuman.ShellInfo { shellTr = shell.transform, shellRoot = w.fpsWeapon.Find("shellRoot"), shellPower = 1 }));
            Gun(ShotgunPath, "Pump shotgun", "펌프 샷건", Thing.Type.ManualRifle, Slot.Type.WeaponA, Stats(8, 6, 0.8f, 20, 3, 0, 1, 0, 3), bullet, shells, w =>
            {
                Set(w, "bulletsPerShot", 8);
                Set(w, "valutActionInfo", new WeaponHuman.VaultActionInfo { isVaultAction = true, aClip_reloadOnce = Clip("shotgun_reloadOnce"), aClip_reloadLast = Clip("shotgun_reloadLast") });
            });
            Gun(BowPath, "Bow", "활", Thing.Type.Bow, Slot.Type.WeaponA, Stats(40, 1, 1, 60, 2, 0.1f, 2, 0.5f, 1), arrow, arrows, w => Set(w, "reloadingDuration", 1f));
            Gun(RpgPath, "RPG", "로켓포", Thing.Type.Rpg, Slot.Type.WeaponA, Stats(100, 1, 1, 150, 10, 0, 1, 0.5f, 5), rocket, rockets, w => Set(w, "reloadingDuration", 3f));

            var knife = Weapon(KnifePath, "Knife", "칼", Thing.Type.Knife, Slot.Type.Utility, Stats(25, 0, 0.5f, 1.5f, 2, 0.2f, 2, 0, 0.3f));
            knife.isMelee = true;
            knife.defensePoint = 20;
            Tps(knife);
            var grenade = Weapon(GrenadePath, "Grenade", "수류탄", Thing.Type.Grenade, Slot.Type.Consumable, Stats(80, 0, 1, 4, 10, 0, 1, 0, 0.4f));
            grenade.canStack = true;
            grenade.overridePShot = thrown;                     // InitInstance makes it p_shot for a thrown thing
            Tps(grenade);
        }

        // What a new user carries: the hand (slot 0, in hand), the automatic rifle (WeaponA), the pistol (WeaponB),
        // 3 grenades (Consumable), the knife (Utility); the shotgun, the bow and the ammo stacks in the bag.
        public static void AddTo(PawnS s)
        {
            s.thingSs.Add(S(RiflePath, 1));
            s.thingSs.Add(S(PistolPath, 2));
            s.thingSs.Add(S(GrenadePath, 3, 3));
            s.thingSs.Add(S(KnifePath, 4));
            s.thingSs.Add(S(ShotgunPath, Inventory));
            s.thingSs.Add(S(BowPath, Inventory));
            s.thingSs.Add(S(RifleAmmoPath, Inventory, 90));
            s.thingSs.Add(S(PistolAmmoPath, Inventory, 36));
            s.thingSs.Add(S(ShellsPath, Inventory, 16));
            s.thingSs.Add(S(ArrowsPath, Inventory, 10));
        }

        // A saved SlotItemS of the registered thing at path: its stats from the prefab's recipes (ApplyLvAndCondition fills
        // m and c), not on a button, the quantity, and a full magazine for a gun.
        public static SlotItemS S(string path, int uiSlotIdx, int quantity = 1)
        {
            var p = Resources.Load<SlotItem>(path);
            var s = NewS(path, p.statRs, quantity, p is WeaponHuman);
            s.uiSlotIdx = uiSlotIdx;
            s.price.r = p.s.price.r;
            return s;
        }

        public static SlotItemS NewS(string path, List<StatR> statRs, int quantity, bool onButton)
        {
            var stats = new List<StatS>();
            foreach (var r in statRs) stats.Add(new StatS { t = r.t, r = r, l = 1, m = r.i, c = r.i });
            var datas = new List<ActorData> { new ActorData { type = ActorData.Type.Quantity, val = quantity } };
            if (onButton) datas.Add(new ActorData { type = ActorData.Type.BtnIdx, val = -1 });
            var mag = stats.Get(StatType.MagCapa);
            if (mag != null) datas.Add(new ActorData { type = ActorData.Type.AmmoInMag, val = mag.c });
            var s = new SlotItemS
            {
                path = path,
                lv = 1,
                uiSlotIdx = Inventory,
                subSiUiSlotIdxs = new List<int>(),
                price = new StatS { t = StatType.Price, r = new StatR { t = StatType.Price, i = 100, f = 1 } },
                stats = stats,
                datas = datas,
                socketeds = new List<string> { "", "" },     // the two skill sockets (UiSkillLiSlot)
            };
            s.ApplyLvAndCondition();                          // the saved price and stats at its level
            return s;
        }

        static List<StatR> Stats(float power, float magCapa, float atkInterval, float atkRange, float knockBack, float crtChance, float crtRate, float accuracyFactor, float mass)
        {
            var l = new List<StatR>();
            void Add(StatType t, float v) => l.Add(new StatR { t = t, i = v, f = 0 });
            Add(StatType.Power, power);
            if (magCapa > 0) Add(StatType.MagCapa, magCapa);
            Add(StatType.AtkInterval, atkInterval);
            Add(StatType.AtkRange, atkRange);
            Add(StatType.KnockBack, knockBack);
            Add(StatType.CrtChance, crtChance);
            Add(StatType.CrtRate, crtRate);
            Add(StatType.AccuracyFactor, accuracyFactor);
            Add(StatType.Mass, mass);
            return l;
        }

        // The WeaponHuman root, registered at its path: name, type, the button it goes on (0), its slot, its sounds and stats.
        static WeaponHuman Weapon(string path, string en, string ko, Thing.Type type, Slot.Type slot, List<StatR> stats) => Asset(() =>
        {
            var name = path.Substring(path.IndexOf('/') + 1);
            var rg = Add<Rigidbody>(name);
            rg.isKinematic = true; rg.useGravity = false;
            var w = rg.gameObject.AddComponent<WeaponHuman>();
            w.fullName = new JLang.Data(en, ko);
            w.description = new JLang.LongData { en = en + ".", ko = ko + "." };
            w.icon = new Sprite { name = "icon_" + name };
            w.path = path;
            w.type = type;
            w.btnIndex = 0;
            w.slotType = slot;
            w.offensePoint = stats.Get(StatType.Power).i;
            w.ac_ready = Clip(name + "_ready");
            w.ac_hide = Clip(name + "_hide");
            w.ac_fire = Clip(name + "_fire");
            w.ac_reload = Clip(name + "_reload");
            w.ac_aim = Clip(name + "_aim");
            w.statRs = stats;
            w.s = NewS(path, stats, 1, true);
            Host.AddResource(path, w.gameObject);
            return w;
        });

        // The third person mesh (a blank placeholder with the collider InitInstance turns off); returns its fire root.
        static Transform Tps(WeaponHuman w)
        {
            var tps = Go("tps", w.transform).transform;
            tps.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 0.5f);
            w.tpsWeapon = tps;
            var root = Go("fireRootTps", tps).transform;
            root.localPosition = new Vector3(0, 0.05f, 0.4f);
            return root;
        }

        // A gun: both meshes, the fire roots, muzzle flash, the shot it fires and the ammo it reloads from.
        static void Gun(string path, string en, string ko, Thing.Type type, Slot.Type slot, List<StatR> stats, Shot shot, Ammo ammo, System.Action<WeaponHuman> more)
        {
            var w = Weapon(path, en, ko, type, slot, stats);
            Asset(() =>
            {
                Set(w, "fireRootTps", Tps(w));
                var fps = Go("fps", w.transform).transform;
                fps.gameObject.AddComponent<Animator>();
                w.fpsWeapon = fps;
                w.fpsAnim = fps.GetComponent<Animator>();
                var fireRoot = Go("fireRoot", fps).transform;
                fireRoot.localPosition = new Vector3(0, 0.05f, 0.4f);
                Set(w, "fireRoot", fireRoot);
                var muzzle = Add<ParticleSystem>("muzzle", fireRoot);
                Set(w, "muzzlePtc", muzzle);
                Go("shellRoot", fps).transform.localPosition = new Vector3(0.05f, 0.05f, 0.1f);
                Set(w, "lPos_normal", new Vector3(0.15f, -0.15f, 0.3f));
                Set(w, "lPos_zoom", new Vector3(0, -0.1f, 0.25f));
                Set(w, "lPos_sprint", new Vector3(0.1f, -0.25f, 0.2f));
                Set(w, "lAng_sprint", new Vector3(20, -30, 0));
                Set(w, "lPos_reload", new Vector3(0.1f, -0.3f, 0.3f));
                Set(w, "lAng_reload", new Vector3(30, 0, 0));
                Set(w, "recoilCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0)));
                w.p_shot = shot;
                w.ammo = ammo;
                more(w);
                return w;
            });
        }

        static Ammo AmmoPrefab(string path, string en, string ko) => Asset(() =>
        {
            var a = Add<Ammo>(path.Substring(path.IndexOf('/') + 1));
            a.fullName = new JLang.Data(en, ko);
            a.description = new JLang.LongData { en = en + ".", ko = ko + "." };
            a.icon = new Sprite { name = "icon_" + a.name };
            a.path = path;
            a.type = Thing.Type.Ammo;
            a.canStack = true;
            a.slotType = Slot.Type.Ammo;
            a.statRs = new List<StatR> { new StatR { t = StatType.Mass, i = 0.001f } };      // a gram a round
            a.s = NewS(path, a.statRs, 1, false);
            Host.AddResource(path, a.gameObject);
            return a;
        });

        // A bullet or pellet: flies straight and fast, hurts the first thing it meets and goes back to the pool.
        static ThrowableNonPhysics Bullet() => Asset(() =>
        {
            var b = Add<ThrowableNonPhysics>("Bullet");
            ShotPrefab(b, BulletPath, 300, 1);
            Set(b, "maxBounceCnt", 0);
            Set(b, "isDestroyOnHit", true);
            return b;
        });

        // An arrow: a slower shot that drops, faces where it flies and stays stuck in what it hits.
        static ThrowableNonPhysics Arrow() => Asset(() =>
        {
            var a = Add<ThrowableNonPhysics>("Arrow");
            ShotPrefab(a, ArrowPath, 50, 3);
            Set(a, "maxBounceCnt", 0);
            Set(a, "isDestroyOnHit", true);
            Set(a, "isArrow", true);
            Set(a, "isFaceVelDir", true);
            Set(a, "meshRoot", Go("mesh", a.transform).transform);
            return a;
        });

        // The thrown grenade: flies, bounces (twice at most, then lies still) and at the end of its fuse explodes where it is.
        static ThrowableNonPhysics ThrownGrenade(Explosion explosion) => Asset(() =>
        {
            var g = Add<ThrowableNonPhysics>("Grenade");
            ShotPrefab(g, ThrownGrenadePath, 12, 2);
            Set(g, "maxBounceCnt", 2);
            Set(g, "bounceFactor", 0.3f);
            g.p_hit = explosion.transform;
            return g;
        });

        // The rocket: pushed out of the tube, then boosts straight on and explodes on what it hits.
        static Missile Rocket(Explosion explosion) => Asset(() =>
        {
            var m = Add<Rigidbody>("Rocket").gameObject.AddComponent<Missile>();
            ShotPrefab(m, RocketPath, 60, 3);
            Set(m, "mesh", Go("mesh", m.transform));
            Set(m, "ptc_afterBurner", Add<ParticleSystem>("afterBurner", m.transform));
            Set(m, "isExplosiveOnDead", true);
            m.forceAtShot = 40;
            m.nonBoostDuration = 0.2f;
            m.p_hit = explosion.transform;
            return m;
        });

        static void ShotPrefab(Shot s, string path, float speed, float life)
        {
            s.speed = speed;
            s.life = life;
            s.lmask_attackable = Attackable;
            Host.AddResource(path, s.gameObject);
        }

        static Explosion ExplosionPrefab() => Asset(() =>
        {
            var e = Add<Explosion>("Explosion");
            Set(e, "radius", 4f);
            Set(e, "force", 10f);
            Host.AddResource(ExplosionPath, e.gameObject);
            return e;
        });

        static Shell ShellPrefab() => Asset(() =>
        {
            var s = Add<Rigidbody>("Shell").gameObject.AddComponent<Shell>();
            s.GetComponent<Rigidbody>().mass = 0.01f;
            Host.AddResource(ShellPath, s.gameObject);
            return s;
        });
    }
}
