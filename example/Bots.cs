using System.Collections.Generic;
using UnityEngine;
using static Example.Build;

namespace Example
{
    // The AI side of the 3D match as the Unity editor saved it: the bot ("survivor", the path GameManager.SpawnAiCtrl
    // loads: the player's PawnHuman prefab with PawnHumanAi, saved off, and its DetectorDistAndAngle), the turret
    // (Resources "Actors/Turret": a Destroyable Turret with a DetectorDistAngRay and the gun it loads from weaponS), the
    // two-axis turret (Turret2Axis with a DetectorOnlyDistance, a spot light and sounds) and the Spawner that keeps the
    // turrets up. AddTo puts them into the stages: bots fill the battle royal rooms (Stage.isSpawnBots, maxPlayerCnt)
    // and loot its boxes; the death match stage's far end behind the spawn roots (z -60 to -90) holds the turrets
    // (nothing there brings bots: GameManager spawns them only in a battle royal round).
    public static class Bots
    {
        public const string SurvivorPath = "survivor", TurretPath = "Actors/Turret", TurretGunPath = "Things/TurretGun", MachineGunPath = "Things/MachineGun";
        public const int Pawns = 1 << 8;
        public static readonly Vector3 TurretPos = new Vector3(0, 0, -90), Turret2AxisPos = new Vector3(10, 0, -60);

        public static PawnHuman Survivor { get; private set; }
        public static Turret Turret { get; private set; }

        public static void Register()
        {
            // The priorities GetBestWeapon orders by: the hand, the knife, the guns.
            Resources.Load<Thing>(Weapons.KnifePath).priority = 1;
            Resources.Load<Thing>(Weapons.PistolPath).priority = 2;
            Resources.Load<Thing>(Weapons.RiflePath).priority = 3;
            Survivor = SurvivorPrefab();
            Host.AddResource(SurvivorPath, Survivor.gameObject);
            var db = Resources.Load<SkinDB>(HumanPrefab.SkinDbPath);
            db.skinSets.Add(new SkinSet { ctrl = Survivor, skins = db.skinSets[0].skins });
            VehicleGun(TurretGunPath, "Turret gun", "터렛 기관총", Thing.Type.Gun, 15, 1);
            VehicleGun(MachineGunPath, "Machine gun", "기관총", Thing.Type.AutomaticRifle, 5, 0.5f);
            Turret = TurretPrefab();
        }

        public static void AddTo(Stage st)
        {
            if (st.mode == Stage.Mode.BattleRoyal)
            {
                st.isSpawnBots = true;
                st.maxPlayerCnt = 3;
                var infos = (List<ThingInfo>)Inspector.Get(Inspector.Get(st, "sceneReseter"), "thingInfos");
                infos.Add(new ThingInfo { thing = Resources.Load<Thing>(Weapons.KnifePath), quantity = 2, quantityDivide = 1 });
                infos.Add(new ThingInfo { thing = Resources.Load<Thing>(Weapons.PistolPath), quantity = 2, quantityDivide = 1 });
            }
            if (st.mode != Stage.Mode.DeathMatch) return;
            var sp = Add<PhotonView>("Spawner", st.transform).gameObject.AddComponent<Spawner>();
            sp.s = new Spawner.S { spawnInfos = new[] { new Spawner.SpawnInfo { actor = Turret, minLv = 1, maxLv = 3, minCon = 0.5f, maxCon = 1, targetCnt = 1, roots = Roots(st.transform, TurretPos, 2), actors = new List<Actor>() } } };
            Sentry(st.transform, Turret2AxisPos);
        }

        static Transform[] Roots(Transform parent, Vector3 pos, int n)
        {
            var l = new Transform[n];
            for (int i = 0; i < n; i++) (l[i] = Go("spawnRoot" + i, parent).transform).localPosition = pos + new Vector3(i * 20, 0, 0);
            return l;
        }

        // The bot: the player's prefab, its own path and PawnS, the AI (on only for the master's bots) and what it sees with.
        static PawnHuman SurvivorPrefab() => Asset(() =>
        {
            var p = HumanPrefab.Human();
            p.gameObject.name = "Survivor";
            p.fullName = new JLang.Data("Survivor", "생존자");
            p.path = SurvivorPath;
            p.s.name = "Survivor";
            p.s.path = SurvivorPath;
            p.s.thingSs.Add(Weapons.S(Weapons.PistolAmmoPath, Weapons.Inventory, 24));    // ammo, but the pistol is in the boxes
            var ai = p.gameObject.AddComponent<PawnHumanAi>();
            ai.enabled = false;
            ai.detector = NewDetector(new DetectorDistAndAngle(), p.transform, ai, "OnTargetDetected", "OnTargetLost");
            return p;
        });

        // A detector looking from tr for pawns, its events wired to the caller's handlers (none for a polling turret).
        static Detector NewDetector(Detector d, Transform tr, MonoBehaviour caller, string onDetected = null, string onLost = null)
        {
            Set(d, "tr", tr);
            Set(d, "caller", caller);
            Set(d, "lMask", (LayerMask)Pawns);
            var detected = new ActorEvent();
            var lost = new ActorEvent();
            if (onDetected != null) detected.AddPersistentListener(caller, onDetected);
            if (onLost != null) lost.AddPersistentListener(caller, onLost);
            Set(d, "e_detected", detected);
            Set(d, "e_detectionLost", lost);
            return d;
        }

        // A vehicle weapon (WeaponVehicle) firing bullets from one fire root, registered at its path.
        static WeaponVehicle VehicleGun(string path, string en, string ko, Thing.Type type, float power, float interval, Transform parent = null) => Asset(() =>
        {
            var name = path.Substring(path.IndexOf('/') + 1);
            var go = Go(name, parent);
            go.AddComponent<AudioSource>();
            var root = Go("fireRoot", go.transform).transform;
            root.localPosition = new Vector3(0, 0, 0.6f);
            var w = go.AddComponent<WeaponVehicle>();
            w.fullName = new JLang.Data(en, ko);
            w.path = path;
            w.type = type;
            w.offensePoint = power;
            w.ac_fire = Clip(name + "_fire");
            w.p_shot = Resources.Load<Shot>(Weapons.BulletPath);
            Set(w, "fireRoots", new[] { root });
            w.statRs = new List<StatR> {
                new StatR { t = StatType.Power, i = power }, new StatR { t = StatType.AtkInterval, i = interval }, new StatR { t = StatType.AccuracyFactor, i = 0.5f } };
            if (parent == null) Host.AddResource(path, go);
            w.s = Weapons.S(path, Weapons.Inventory);
            return w;
        });

        // The turret: a box on the ground (layer 0, so bots don't take it for a pawn), the gun root above it, the eye
        // its DetectorDistAngRay looks from (forward, +z), and its own Controllable that the shots come from.
        static Turret TurretPrefab() => Asset(() =>
        {
            var go = Add<PhotonView>("Turret").gameObject;
            var col = go.AddComponent<BoxCollider>();
            col.size = new Vector3(1, 1.5f, 1);
            col.center = new Vector3(0, 0.75f, 0);
            go.AddComponent<UiMarkController>();
            var t = go.AddComponent<Turret>();                  // before its Controllable: the Actor that GetComponent finds
            var ctrl = go.AddComponent<Controllable>();
            t.fullName = new JLang.Data("Turret", "터렛");
            t.path = TurretPath;
            t.centerOffset = new Vector3(0, 1, 0);
            Set(t, "_hp", new StatS { t = StatType.Hp, c = 60, m = 60 });
            var weaponRoot = Go("weaponRoot", go.transform).transform;
            weaponRoot.localPosition = new Vector3(0, 2, 0);
            Set(t, "weaponRoot", weaponRoot);
            Set(t, "fireRoot", weaponRoot);
            var eye = Go("eye", go.transform).transform;
            eye.localPosition = new Vector3(0, 2, 0);
            Set(t, "ctrl", ctrl);
            Set(t, "detector", NewDetector(new DetectorDistAngRay(), eye, t));
            Set(Inspector.Get(t, "detector"), "lMask_ray", (LayerMask)(1 | Pawns));
            t.weaponS = Weapons.S(TurretGunPath, Weapons.Inventory);
            Host.AddResource(TurretPath, go);
            return t;
        });

        // The two-axis turret: the base turns round y, the barrel root tilts round x (its model stands on z, hence the
        // fire root's 90°), the machine gun under it; the spot light and the sounds tell its state.
        static Turret2Axis Sentry(Transform parent, Vector3 pos)
        {
            var go = Add<PhotonView>("Turret2Axis", parent).gameObject;
            go.transform.localPosition = pos;
            var col = go.AddComponent<BoxCollider>();
            col.size = new Vector3(1, 1.5f, 1);
            col.center = new Vector3(0, 0.75f, 0);
            go.AddComponent<AudioSource>();
            go.AddComponent<UiMarkController>();
            var t = go.AddComponent<Turret2Axis>();
            t.fullName = new JLang.Data("Sentry", "센트리");
            t.s = new Turret2Axis.S { lv = 1, stats = new List<StatS> { new StatS { t = StatType.Hp, c = 50, m = 50 } } };
            t.yAxisRoot = Go("yAxis", go.transform).transform;
            t.yAxisRoot.localPosition = new Vector3(0, 2, 0);
            t.xAxisRoot = Go("xAxis", t.yAxisRoot).transform;
            var gun = VehicleGun(MachineGunPath, "Machine gun", "기관총", Thing.Type.AutomaticRifle, 5, 0.5f, t.xAxisRoot);
            gun.transform.localRotation = Quaternion.Euler(90, 0, 0);
            t.weapon = gun;
            t.detector = NewDetector(new DetectorOnlyDistance(), go.transform, t);
            Set(t.detector, "lostDist", 15f);
            Set(t, "spotLight", Add<Light>("spotLight", t.xAxisRoot));
            Set(t, "color_activated", Color.red);
            Set(t, "color_deactivated", Color.green);
            foreach (var a in new[] { "ac_onActivate", "ac_onDeactivate", "ac_operation", "ac_targetDetected" }) Set(t, a, Clip("sentry_" + a.Substring(3)));
            return t;
        }
    }
}
