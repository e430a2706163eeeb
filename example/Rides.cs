/*
 * Builds the ride, vehicle-weapon and missile prefabs in code, registers them with Host under the
 * path constants, and places copies on a stage. Register must run before AddTo: AddTo instantiates
 * the Car and Flight it stores and loads the hovercrafts by path, and TurretSeat loads the gun by
 * path. Inside Register, the missile is built before the launcher that shoots it, and both weapons
 * are registered before the flight, whose saved things are loaded back from their paths. Ride<T>
 * builds the parts the car and flight share. HoverPawn does the same for the pawn-based
 * hovercrafts, which get no boarding seat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using static Example.Build;

namespace Example
{
    // The rides as the Unity editor saved them (Resources "Rides/..."), their weapons ("Things/Vehicle...") and the guided
    // missile ("Shots/GuidedMissile"), and the ride park MatchScene puts on the Death match stage.
    //
    // A ride: root (layer 8: Rigidbody kinematic until boarded, BoxCollider, PhotonView, AudioSource, the Ride, saved
    // disabled: GetIn enables it)
    //   body (BodyFlight: RideCar/RideFlight move it after the rigidbody; unparented on Start/GetIn)
    //   root_getOut, seat (layer 20: Interactable with Interaction.Board -> Rpc_rideIn)
    //   camRoot / cam (Camera): the ride's Cam (CamCarTps, CamFlightTps, CamHoverCraftFps)
    //   control (UiControl, saved disabled: the ride's own control, keyboard input, its cam; GetIn hands the rider's
    //     control over to it) / hud (saved off): Get out, Fire, Missile, Accel, Decel, Boost, Evade, UiRideHud's texts, LockOnMark
    public static class Rides
    {
        /// <summary>
        /// HoverPath and SpiderPath must equal "Rides/" plus the names passed to HoverPawn, because
        /// HoverPawn builds each hovercraft's path from its name.
        /// </summary>
        public const string CarPath = "Rides/Car", FlightPath = "Rides/Flight", HoverPath = "Rides/Hovercraft", SpiderPath = "Rides/HovercraftSpider";
        public const string GunPath = "Things/VehicleGun", LauncherPath = "Things/VehicleMissile", MissilePath = "Shots/GuidedMissile";
        /// <summary>
        /// Local positions under the stage's transform. The drone sits 30 m below and far ahead of
        /// the flight, out over the drop.
        /// </summary>
        public static readonly Vector3 CarPos = new Vector3(-50, 0, -40), FlightPos = new Vector3(60, 2, -102.5f), DronePos = new Vector3(60, -30, -650),
            HoverPos = new Vector3(20, 0, -20), SpiderPos = new Vector3(30, 0, -20), TurretPos = new Vector3(-30, 0, -20);

        /// <summary>
        /// Null until Register runs. AddTo instantiates these directly.
        /// </summary>
        public static RideCar Car { get; private set; }
        public static RideFlight Flight { get; private set; }

        public static void Register()
        {
            // Built first because the launcher's shot is this missile. GuidedMissile also
            // registers it under MissilePath.
            var missile = GuidedMissile();
            Host.AddResource(GunPath, VehicleWeapon(GunPath, "Vehicle gun", Thing.Type.AutomaticRifle, Slot.Type.WeaponA, LineShot(), false).gameObject);
            Host.AddResource(LauncherPath, VehicleWeapon(LauncherPath, "Guided missile", Thing.Type.Missile, Slot.Type.WeaponB, missile, true).gameObject);
            // The flight is built after both weapons are added, because its S call loads them by
            // GunPath and LauncherPath.
            Car = CarPrefab();
            Flight = FlightPrefab();
            Host.AddResource(CarPath, Car.gameObject);
            Host.AddResource(FlightPath, Flight.gameObject);
            Host.AddResource(HoverPath, HoverPrefab().gameObject);
            Host.AddResource(SpiderPath, SpiderPrefab().gameObject);
        }

        // The saved RideS of a ride at path: hp and the things on its buttons.
        public static RideS S(string path, float hp, params SlotItemS[] things) => new RideS
        {
            path = path, lv = 1, capacity = 10, data = "",
            stats = new List<StatS> { new StatS { t = StatType.Hp, r = new StatR { t = StatType.Hp, i = hp }, m = hp, c = hp } },
            thingSs = new List<SlotItemS>(things), buffSs = new List<BuffS>(),
        };

        // The ride park south of the spawn roots: a car, a flight hanging nose down over the floor's south edge (boarded, it
        // drops and gathers the speed its thrust and controls need) with an enemy drone ahead of it out over the drop, two
        // hovercrafts and a turret seat.
        public static void AddTo(Stage st)
        {
            // Everything placed here becomes a child of the stage, so the positions below are
            // relative to the stage.
            var t = st.transform;
            Place(Car, t, CarPos, Quaternion.identity);
            Place(Flight, t, FlightPos, Quaternion.Euler(60, 180, 0));
            // The drone is a second copy of the flight prefab. Unity only accepts the "R" tag if
            // it is defined in the project's tag list.
            var drone = Place(Flight, t, DronePos, Quaternion.identity);
            drone.name = "drone";
            drone.gameObject.tag = "R";
            // These prefabs come back by path, so they are found only if Register has added them
            // first.
            Place(Resources.Load<Pawn>(HoverPath), t, HoverPos, Quaternion.identity);
            Place(Resources.Load<Pawn>(SpiderPath), t, SpiderPos, Quaternion.identity);
            TurretSeat(t);
        }

        /// <summary>
        /// Instantiate would otherwise name the copy "Name(Clone)". Restoring prefab.name keeps
        /// names like "Car" and "drone" predictable.
        /// </summary>
        static T Place<T>(T prefab, Transform parent, Vector3 pos, Quaternion rot) where T : Component
        {
            var r = Object.Instantiate(prefab, parent);
            r.name = prefab.name;
            r.transform.localPosition = pos;
            r.transform.localRotation = rot;
            return r;
        }

        // The common part: rigidbody, collider, view, audio, body, get-out root, the boarding seat, cam root and the ride's control.
        static T Ride<T>(string name, string path, Vector3 size, bool gravity, out Transform camRoot, out Transform hud) where T : Ride
        {
            // Layer 8 is the pawn layer. Mass 100 is kept by the car; the flight overrides it to
            // 1.
            var go = Add<Rigidbody>(name).gameObject;
            go.layer = 8;
            var rg = go.GetComponent<Rigidbody>();
            rg.isKinematic = true; rg.useGravity = gravity; rg.mass = 100;
            var col = go.AddComponent<BoxCollider>();
            // The collider is raised by half its height, so its bottom sits at the root's origin.
            // For the car (2, 1.5, 4) the center is at y 0.75, so the collider spans y 0 to 1.5.
            col.size = size; col.center = new Vector3(0, size.y * 0.5f, 0);
            go.AddComponent<PhotonView>();
            var aSource = go.AddComponent<AudioSource>();
            var body = Go("body", go.transform).AddComponent<BodyFlight>();
            var getOut = Go("root_getOut", go.transform).transform;
            // The get-out point is one ride width to the left: x -2 for the car, x -6 for the
            // flight.
            getOut.localPosition = new Vector3(-size.x, 0, 0);
            camRoot = Go("camRoot", go.transform).transform;
            // The camera root sits 3 m above and 8 m behind the ride. The cam added next is its
            // only child, which FlightPrefab relies on through GetChild(0).
            camRoot.localPosition = new Vector3(0, 3, -8);
            Add<Camera>("cam", camRoot);
            var ride = go.AddComponent<T>();
            ride.fullName = new JLang.Data(name, name);
            ride.description = new JLang.LongData { en = "A " + name + ".", ko = name };
            ride.icon = new Sprite { name = "icon_" + name };
            ride.path = path;
            ride.body = body;
            ride.aSource = aSource;
            ride.slots = new List<Slot>();
            // There are two button slots, both empty until things are assigned.
            ride.btnThings = new List<Thing> { null, null };
            Set(ride, "root_getOut", getOut);
            ride.enabled = false;
            Add<UiMarkController>("mark", go.transform).transform.localPosition = Vector3.up * size.y;

            // The seat trigger has the ride collider's size, on the interactables layer. Its
            // single Board interaction is how a pawn gets in.
            var seat = Go("seat", go.transform);
            seat.layer = Shop.Interactables;
            var seatCol = seat.AddComponent<BoxCollider>();
            seatCol.isTrigger = true; seatCol.size = size;
            seat.AddComponent<Interactable>().interactions = new List<Interaction> { Board(ride) };

            var uc = Add<UiControl>("control", go.transform);
            uc.curInput = new JInputKeyboardAndMouse();
            // The HUD is created inactive and its interact button starts hidden. Both the HUD and
            // the control stay off until the ride is boarded.
            hud = Ui("hud", uc.transform, false).transform;
            Set(uc, "rootGo", hud.gameObject);
            uc.r.btn_interact = Button("btn_interact", hud, "Interact", uc, "OnClick_interact").gameObject;
            uc.r.btn_interact.SetActive(false);
            Button("btn_getOut", hud, "Get out", uc, "OnClick_getOut");
            uc.enabled = false;
            return ride;
        }

        static Interaction Board(Ride ride)
        {
            // This ties the boarding interaction to this ride, so using the seat boards this
            // particular ride.
            var b = new Interaction.Board();
            Set(b, "ride", ride);
            return b;
        }

        // A HUD button calling method(true) on press and method(false) on release (or btn down/up with the option index).
        static void Hold(Transform hud, string label, UiControl uc, string down, string up, object downArg, object upArg)
        {
            // The label sets the names: "Fire" makes "btn_fire" with a "txt_msg" text reading
            // "Fire".
            var go = Ui("btn_" + label.ToLower(), hud);
            Text("txt_msg", go.transform, label);
            var et = go.AddComponent<EventTrigger>();
            // Two entries are added, press first and then release. Each passes its own argument,
            // so Accel calls Toggle_accel(true) on press and Toggle_accel(false) on release.
            foreach (var (type, method, arg) in new[] { (EventTriggerType.PointerDown, down, downArg), (EventTriggerType.PointerUp, up, upArg) })
            {
                var e = new EventTrigger.Entry { eventID = type };
                // A null argument chooses the parameterless listener, as the Missile button uses
                // for OnClick_btn1Down and OnClick_btn1Up.
                if (arg == null) e.callback.AddPersistentListener(uc, method);
                else e.callback.AddPersistentListener(uc, method, arg);
                et.triggers.Add(e);
            }
        }

        static RideCar CarPrefab() => Asset(() =>
        {
            // The HUD is discarded, so the car's HUD holds only the interact and get-out buttons
            // from Ride<T>.
            var car = Ride<RideCar>("Car", CarPath, new Vector3(2, 1.5f, 4), true, out var camRoot, out _);
            car.maxSpeed = 20;
            Set(car, "ac_engineStart", Clip("car_engineStart"));
            Set(car, "ac_engineOn", Clip("car_engineOn"));
            car.s = S(CarPath, 200);
            // The car's cam offset is taken from the camRoot position, (0, 3, -8).
            car.GetComponentInChildren<UiControl>().curCam = new CamCarTps { camRoot = camRoot, ride = car, offset = camRoot.localPosition };
            return car;
        });

        static RideFlight FlightPrefab() => Asset(() =>
        {
            var f = Ride<RideFlight>("Flight", FlightPath, new Vector3(6, 2, 8), false, out var camRoot, out var hud);
            // Mass 1 replaces the 100 set in Ride<T>.
            f.GetComponent<Rigidbody>().mass = 1;
            // The evade curve peaks at 1 halfway through. The hit curve peaks early, at 0.2, and
            // both return to 0 at the end.
            f.curve_evade = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            f.curve_hit = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1), new Keyframe(1, 0));
            // The slot types match the weapons: the gun is WeaponA on button 0 (Fire) and the
            // launcher is WeaponB on button 1 (Missile).
            f.slots = new List<Slot> { new Slot { type = Slot.Type.WeaponA }, new Slot { type = Slot.Type.WeaponB } };
            f.s = S(FlightPath, 100, Weapon(GunPath, 0), Weapon(LauncherPath, 1));
            var body = (BodyFlight)f.body;
            var boost = Add<ParticleSystem>("boost", body.transform);
            var trail = Add<TrailRenderer>("trail", body.transform);
            body.boosts = new[] { new BodyFlight.Boost { ptc = boost } };
            body.trails = new[] { new BodyFlight.Trail { trail = trail } };
            f.enabled = true;                                   // flying from the start: a player's own flight runs its local Start
            var uc = f.GetComponentInChildren<UiControl>();
            uc.curCam = new CamFlightTps { camRoot = camRoot, offset = camRoot.localPosition };
            Hold(hud, "Fire", uc, "OnClick_btn0Down", "OnClick_btn0Up", 0, 0);
            Hold(hud, "Missile", uc, "OnClick_btn1Down", "OnClick_btn1Up", null, null);
            Hold(hud, "Accel", uc, "Toggle_accel", "Toggle_accel", true, false);
            Hold(hud, "Decel", uc, "Toggle_decel", "Toggle_decel", true, false);
            Hold(hud, "Boost", uc, "Toggle_boost", "Toggle_boost", true, false);
            Button("btn_evade", hud, "Evade", uc, "Evade");
            f.hud = hud.gameObject.AddComponent<UiRideHud>();
            f.hud.txt_speed = Text("txt_speed", hud);
            f.hud.txt_accel = Text("txt_accel", hud);
            f.hud.txt_threatDist = Text("txt_threatDist", hud);
            var lockOn = Ui("lockOn", hud).AddComponent<LockOnMark>();
            lockOn.gameObject.AddComponent<AudioSource>();
            Set(lockOn, "ac_progress", Clip("lockOn_progress"));
            Set(lockOn, "ac_lockedOn", Clip("lockOn_lockedOn"));
            Set(lockOn, "root_lockOnMark", Go("root_lockOnMark", lockOn.transform, false).transform);
            Set(lockOn, "txt_lockOnInfo", Text("txt_lockOnInfo", lockOn.transform));
            lockOn.ctrl = f.transform;
            // Index 0 is the cam Ride<T> added under camRoot, its only child.
            lockOn.camTr = camRoot.GetChild(0);
            return f;
        });

        static SlotItemS Weapon(string path, int btnIdx)
        {
            // Starts from the saved state of the weapon registered at path, which VehicleWeapon
            // gave a BtnIdx entry of -1. Both the UI slot index and that entry are set to the
            // button index.
            var s = Resources.Load<WeaponVehicle>(path).s.Duplicate();
            s.uiSlotIdx = btnIdx;
            s.datas.Get(ActorData.Type.BtnIdx).val = btnIdx;
            return s;
        }

        // The gun heats up as it fires (HeatCapa, cooled after HeatDelay); the launcher has a 2-missile magazine it reloads.
        static WeaponVehicle VehicleWeapon(string path, string en, Thing.Type type, Slot.Type slot, Shot shot, bool magazine) => Asset(() =>
        {
            // The object is named by en, so the fire clip becomes, for example, "Vehicle
            // gun_fire".
            var go = Add<AudioSource>(en).gameObject;
            var w = go.AddComponent<WeaponVehicle>();
            Set(w, "fireRoots", new[] { Go("fireRoot", go.transform).transform });
            w.fullName = new JLang.Data(en, en);
            w.path = path;
            w.type = type;
            w.slotType = slot;
            w.p_shot = shot;
            w.ac_fire = Clip(go.name + "_fire");
            w.offensePoint = 10;
            var stats = new List<StatS>();
            // Each stat gets v as its base, maximum and current value.
            void Stat(StatType t, float v) => stats.Add(new StatS { t = t, r = new StatR { t = t, i = v }, m = v, c = v });
            // The launcher hits harder and slower: power 50 every 0.5 s. The gun does power 5
            // every 0.05 s, which is 20 shots a second.
            Stat(StatType.Power, magazine ? 50 : 5);
            Stat(StatType.AtkInterval, magazine ? 0.5f : 0.05f);   // the gun fires faster than it cools (a tenth a 0.1 s)
            Stat(StatType.AccuracyFactor, 0.5f);
            // Only the launcher has a magazine (2 missiles, 2 s reload). Only the gun has heat.
            if (magazine) { Stat(StatType.MagCapa, 2); Stat(StatType.ReloadTime, 2); }
            else { Stat(StatType.HeatCapa, 10); Stat(StatType.HeatDelay, 1); }
            var datas = new List<ActorData> { new ActorData { type = ActorData.Type.BtnIdx, val = -1 }, new ActorData { type = ActorData.Type.Quantity, val = 1 } };
            // The launcher's magazine starts full at 2, matching MagCapa.
            if (magazine) datas.Add(new ActorData { type = ActorData.Type.AmmoInMag, val = 2 });
            // Buy price 500.
            w.s = new SlotItemS { path = path, lv = 1, stats = stats, datas = datas, subSiUiSlotIdxs = new List<int>(), socketeds = new List<string>(),
                price = new StatS { t = StatType.Price, r = new StatR { t = StatType.Price, i = 500, f = 1 } } };
            return w;
        });

        // The gun's shot: a fast straight bullet.
        static Shot LineShot() => Asset(() =>
        {
            var b = Add<ThrowableNonPhysics>("VehicleBullet");
            b.lmask_attackable = Weapons.Attackable;
            // At 400 m/s with a 1 s life, a bullet reaches at most 400 m. With no bounces, it is
            // removed on its first hit.
            b.speed = 400; b.life = 1;
            Set(b, "maxBounceCnt", 0);
            Set(b, "isDestroyOnHit", true);
            return b;
        });

        // The guided missile: turns toward DmgInfo.to and explodes (p_hit) when an enemy is within its check radius.
        static Missile GuidedMissile() => Asset(() =>
        {
            var m = Add<Rigidbody>("GuidedMissile").gameObject.AddComponent<Missile>();
            m.lmask_attackable = Weapons.Attackable;
            // The missile flies at 80 m/s for at most 6 s. It is pushed with force 30 at launch,
            // spends 0.2 s before boosting, and turns at 3 times its base rate.
            m.speed = 80; m.life = 6;
            m.p_hit = Asset(() => Add<Explosion>("fx_missileHit").transform);
            Set(m, "mesh", Go("mesh", m.transform));
            Set(m, "ptc_afterBurner", Add<ParticleSystem>("afterBurner", m.transform));
            Set(m, "isGuided", true);
            m.explosionCheckRadius = 4;
            m.forceAtShot = 30;
            m.nonBoostDuration = 0.2f;
            m.rotSpeedFactor = 3;
            Host.AddResource(MissilePath, m.gameObject);
            return m;
        });

        /// <summary>
        /// Substring(6) removes the "Rides/" prefix: "Rides/Hovercraft" gives the name
        /// "Hovercraft". A path shorter than 6 characters would throw.
        /// </summary>
        public static PawnS HoverS(string path) => new PawnS { path = path, name = path.Substring(6), lv = 1, faction = Faction.R, statSs = new List<StatS> { new StatS { t = StatType.Hp, m = 100, c = 100 } },
            thingSs = new List<SlotItemS>(), rideSs = new List<RideS>(), skillSs = new List<SlotItemS>(), buffSs = new List<BuffS>() };

        // The hovercrafts are pawns driven like rides: a ride's control with the hovercraft's cockpit cam.
        static RideHovercraft HoverPrefab() => Asset(() =>
        {
            var h = HoverPawn<RideHovercraft>("Hovercraft");
            Set(h, "meshRoot", Go("mesh", h.transform).transform);
            h.hoverHeight = 2;
            // The angular drag of 3 stops the hovercraft spinning after a turn.
            h.GetComponent<Rigidbody>().angularDrag = 3;       // the spider sets its own (angDragOnControl); this one keeps the prefab's
            return h;
        });

        static RideHovercraftSpider SpiderPrefab() => Asset(() =>
        {
            var h = HoverPawn<RideHovercraftSpider>("HovercraftSpider");
            Set(h, "meshRoot", Go("mesh", h.transform).transform);
            var pts = new List<Transform>();
            // The four hover points sit at the corners of the 2 x 3 collider footprint (x ±1, z
            // ±1.5), at its mid-height of 0.5.
            foreach (var p in new[] { new Vector3(-1, 0.5f, 1.5f), new Vector3(1, 0.5f, 1.5f), new Vector3(-1, 0.5f, -1.5f), new Vector3(1, 0.5f, -1.5f) })
            { var tr = Go("hoverPoint", h.transform).transform; tr.localPosition = p; pts.Add(tr); }
            h.hoverPoints = pts.ToArray();
            return h;
        });

        /// <summary>
        /// Unlike Ride&lt;T&gt;, this sets neither a kinematic body nor a seat nor a get-out point.
        /// The cam sits 1.5 m up inside the craft for a first-person view.
        /// </summary>
        static T HoverPawn<T>(string name) where T : Pawn
        {
            var go = Add<Rigidbody>(name).gameObject;
            go.layer = 8;
            go.GetComponent<Rigidbody>().mass = 1;
            var col = go.AddComponent<BoxCollider>();
            col.size = new Vector3(2, 1, 3); col.center = new Vector3(0, 0.5f, 0);
            go.AddComponent<PhotonView>();
            Add<UiMarkController>("mark", go.transform);
            var h = go.AddComponent<T>();
            h.fullName = new JLang.Data(name, name);
            // This must match HoverPath or SpiderPath, which AddTo loads.
            h.path = "Rides/" + name;
            h.slots = new List<Slot>();
            h.btnThings = new List<Thing> { null, null };
            h.s = HoverS(h.path);
            var camRoot = Go("camRoot", go.transform).transform;
            camRoot.localPosition = new Vector3(0, 1.5f, 0);
            Add<Camera>("cam", camRoot);
            var uc = Add<UiControl>("control", go.transform);
            uc.curInput = new JInputKeyboardAndMouse();
            uc.curCam = new CamHoverCraftFps { camRoot = camRoot };
            var hud = Ui("hud", uc.transform, false);
            Set(uc, "rootGo", hud);
            uc.r.btn_interact = Button("btn_interact", hud.transform, "Interact", uc, "OnClick_interact").gameObject;
            uc.enabled = false;
            return h;
        }

        // The turret seat: a Chair the pawn sits on, driving its RideTurret's yaw and pitch roots and its gun.
        static void TurretSeat(Transform parent)
        {
            var root = Go("turret", parent);
            root.transform.localPosition = TurretPos;
            root.AddComponent<PhotonView>();
            root.AddComponent<Rigidbody>().isKinematic = true;
            var turret = root.AddComponent<RideTurret>();
            turret.yAxisRoot = Go("yAxisRoot", root.transform).transform;
            // The pitch root is a child of the yaw root, so pitch turns with yaw. The gun is
            // placed under the pitch root, so it follows both.
            turret.xAxisRoot = Go("xAxisRoot", turret.yAxisRoot).transform;
            // This loads the registered gun, so Register must have run before AddTo.
            var gun = Object.Instantiate(Resources.Load<WeaponVehicle>(GunPath), turret.xAxisRoot);
            gun.name = "gun";
            // The gun goes on button 0, the second button stays empty.
            turret.btnThings = new List<Thing> { gun, null };
            turret.slots = new List<Slot>();
            turret.s = S("turret", 300);
            // Getting out returns the rider to the turret root itself.
            Set(turret, "root_getOut", root.transform);
            var chairGo = Go("chair", root.transform);
            chairGo.layer = Shop.Interactables;
            // The chair's trigger is Unity's default unit box.
            chairGo.AddComponent<BoxCollider>().isTrigger = true;
            var chair = chairGo.AddComponent<Chair>();
            chair.rootOnSit = Go("rootOnSit", chairGo.transform).transform;
            chair.ride = turret;
            chair.interactions = new List<Interaction>();
        }
    }
}
