using UnityEngine;
using static Example.Build;

namespace Example
{
    // The ground's pieces as a level designer lays them out on a stage prefab, north of the spawn roots (z >= 30):
    // a pool (Water) with a floating crate, a turning and a sliding platform (PlatformMoving), a jump pad (PlatformJump)
    // that throws the pawn onto a cushion (PlatformCusion), a zone that forces an animation (PlatformForceAnim) and two
    // pendulums (TrapPandulum) swinging out of step. MatchScene adds them to the Death match stage.
    //
    // Layers: 0 Default (ground, crate), 2 Ignore Raycast (the pads' triggers, so PawnHuman's ground check on 0|20
    // does not stand on them), 4 Water, 8 pawns, 20 platforms (PawnHuman's ground check).
    public static class Playground
    {
        /// <summary>
        /// The layer numbers the masks below are built from as 1 &lt;&lt; layer; with Pawns = 8 a
        /// pawn-only mask is 256.
        /// </summary>
        public const int Default = 0, IgnoreRaycast = 2, WaterLayer = 4, Pawns = 8, Platforms = 20;

        public static readonly Vector3 PoolPos = new Vector3(0, 0, 40), CratePos = new Vector3(3, 5, 40);
        public const float PoolSurfaceY = 3f;
        public static readonly Vector3 TurningPos = new Vector3(-20, 2, 40), SlidingPos = new Vector3(-20, 2, 60), SlidingEnd = new Vector3(10, 0, 0);
        public static readonly Vector3 JumpPadPos = new Vector3(20, 0, 40), CushionPos = new Vector3(20, 0, 70), ForceAnimPos = new Vector3(40, 0, 40);
        public static readonly Vector2 CushionSize = new Vector2(12, 30);
        public static readonly Vector3 PendulumPos = new Vector3(40, 7, 60);
        public const string ForcedAnim = "Slide";

        /// <summary>
        /// Hazards.AddTo reads stage.allowedFactions[0], so the stage needs at least one allowed
        /// faction or this throws.
        /// </summary>
        public static void AddTo(Stage stage)
        {
            var t = stage.transform;
            Pool(t);
            // Turns at 20 and never slides: with a zero moveInterval and zero end offset it stays
            // where it is.
            Platform("platform_turning", t, TurningPos, 20f, 0f, Vector3.zero);
            // Never turns, and slides between its spot and 10 m along x from it over a 4 s
            // interval.
            Platform("platform_sliding", t, SlidingPos, 0f, 4f, SlidingEnd);
            JumpPad(t);
            Cushion(t);
            ForceAnim(t);
            Crate(t);
            Trap(t);
            Mine(t);
            Hazards.AddTo(t, stage.allowedFactions[0]);
            Pendulum("pendulum_0", t, PendulumPos, 0f);
            // Hung 4 m to the side with a 1.5 s time offset, so the two blades do not swing
            // together.
            Pendulum("pendulum_1", t, PendulumPos + new Vector3(4, 0, 0), 1.5f);
        }

        // A spiked wall: what walks into it is hurt and pushed back.
        public static readonly Vector3 TrapPos = new Vector3(-20, 0, 0);
        static void Trap(Transform t)
        {
            var trap = Go("trap_spikes", t);
            trap.transform.localPosition = TrapPos;
            var col = trap.AddComponent<BoxCollider>();
            col.size = new Vector3(4, 2, 0.5f);
            // Lifting the 2 m tall box by 1 puts its bottom on the floor and its top at 2 m.
            col.center = Vector3.up;
            var tc = trap.AddComponent<TrapCollision>();
            // Only layer 8 is hurt and pushed back.
            Set(tc, "lMasks", (LayerMask)(1 << Pawns));
            Set(tc, "dmg", 10f);
            Set(tc, "forceAmount", 8f);
        }

        // A mine: what steps on it sets off a pooled explosion that hurts all around.
        public static readonly Vector3 MinePos = new Vector3(-30, 0, 0);
        static void Mine(Transform t)
        {
            var mine = Go("trap_mine", t);
            mine.transform.localPosition = MinePos;
            var col = mine.AddComponent<BoxCollider>();
            col.isTrigger = true;
            col.size = new Vector3(1, 0.3f, 1);
            // Keeps PawnHuman's ground check from standing on the mine's trigger.
            mine.layer = IgnoreRaycast;
            var tm = mine.AddComponent<TrapMine>();
            tm.dmg = 30;
            tm.explosion = Asset(() => Add<Explosion>("p_explosion"));
        }

        // A crate that breaks in stages as it is hit: intact, cracked, wrecked; debris from the pool, dust when destroyed.
        public static readonly Vector3 CratePosOnFloor = new Vector3(-10, 0, 20);
        static void Crate(Transform t)
        {
            var crate = Go("crate_destroyable", t);
            // On the pawns' layer, so masks built with Pawns, like the trap's and the pool's, take
            // the crate in too.
            crate.layer = Pawns;
            crate.transform.localPosition = CratePosOnFloor;
            var col = crate.AddComponent<BoxCollider>();
            col.center = new Vector3(0, 0.5f, 0);
            crate.AddComponent<UiMarkController>();
            var d = crate.AddComponent<Destroyable>();
            d.fullName = new JLang.Data("Crate", "상자");
            Set(d, "_hp", new StatS { t = StatType.Hp, c = 90 });
            // Listed from the last stage back to the first; only "intact" starts active.
            Set(d, "destroyedGos", new[] { Go("wrecked", crate.transform, false), Go("cracked", crate.transform, false), Go("intact", crate.transform) });
            Set(d, "p_onHit", Asset(() => { var debris = Go("debris"); debris.AddComponent<BoxCollider>().size = Vector3.one * 0.2f; debris.AddComponent<Rigidbody>(); return debris.transform; }));
            Set(d, "p_onDestroy", Asset(() => Add<ParticleSystem>("fx_crateDust").transform));
        }

        internal static Transform At(string name, Transform parent, Vector3 pos, int layer)
        {
            var go = Go(name, parent);
            go.layer = layer;
            go.transform.localPosition = pos;
            return go.transform;
        }

        internal static BoxCollider Box(Transform tr, Vector3 center, Vector3 size, bool trigger)
        {
            var b = tr.gameObject.AddComponent<BoxCollider>();
            b.center = center; b.size = size; b.isTrigger = trigger;
            return b;
        }

        // The pool: a water volume (trigger) up to its surface, on the floor; a crate dropped above it.
        static void Pool(Transform parent)
        {
            var tr = At("pool", parent, PoolPos, WaterLayer);
            // Centred at half the surface height, the 3 m tall box fills the pool from the floor
            // up to y 3, its surface.
            Box(tr, new Vector3(0, PoolSurfaceY * 0.5f, 0), new Vector3(8, PoolSurfaceY, 8), true);
            var w = tr.gameObject.AddComponent<Water>();
            // (1 << 0) | (1 << 8) = 257: the floating crate on Default and the pawns.
            w.lMask = (1 << Default) | (1 << Pawns);
            w.surfacePosY = PoolSurfaceY;
            w.splashes = new[] { Asset(() => Go("fx_splash").transform) };
            w.fogColor = new Color(0.1f, 0.3f, 0.4f, 1f);
            w.fogDensity = 0.08f;

            // Starts 2 m above the 3 m surface, so with its 10 kg rigidbody it falls into the
            // water.
            var crate = At("crate", parent, CratePos, Default);
            crate.gameObject.AddComponent<Rigidbody>().mass = 10;
            Box(crate, Vector3.zero, Vector3.one, false);
            crate.gameObject.AddComponent<WaterFloatingObj>();
        }

        // A platform model is Z-up (PlatformMoving turns it with Euler(-90, 0, angY)): a 6 x 6 deck, 0.5 thick, kinematic.
        static void Platform(string name, Transform parent, Vector3 pos, float angSpeed, float moveInterval, Vector3 relEndPos)
        {
            var tr = At(name, parent, pos, Platforms);
            // Rotating -90 about x turns the model's local z to world up.
            tr.localRotation = Quaternion.Euler(-90, 0, 0);
            // With the -0.25 centre, the 0.5 thick deck spans local z -0.5 to 0, so its top face
            // lies at the platform's own height (2).
            Box(tr, new Vector3(0, 0, -0.25f), new Vector3(6, 6, 0.5f), false);
            var rg = tr.gameObject.AddComponent<Rigidbody>();
            // Gravity and collisions never move it; only its own position and rotation, as
            // PlatformMoving sets them, do.
            rg.isKinematic = true; rg.useGravity = false;
            var p = tr.gameObject.AddComponent<PlatformMoving>();
            Set(p, "angSpeed", angSpeed);
            Set(p, "moveInterval", moveInterval);
            Set(p, "relEndPos", relEndPos);
            Set(p, "curve", Ease());
            Set(p, "tr", tr);
            Set(p, "rg", rg);
        }

        // A pad on the floor; the trigger over it throws a pawn that jumps onto it along jumpDir (up, and forward toward
        // the cushion) at jumpVelY.
        static void JumpPad(Transform parent)
        {
            var tr = At("jumpPad", parent, JumpPadPos, IgnoreRaycast);
            // A 3 m cube resting on the floor: the centre at 1.5 makes it span 0 to 3 m.
            Box(tr, new Vector3(0, 1.5f, 0), new Vector3(3, 3, 3), true);
            var dir = Go("jumpDir", tr).transform;
            // Pitching -75 about x turns the child's forward to about (0, 0.97, 0.26): mostly up,
            // a little toward +z and the cushion at z 70.
            dir.localRotation = Quaternion.Euler(-75, 0, 0);
            var j = tr.gameObject.AddComponent<PlatformJump>();
            Set(j, "jumpDirRoot", dir);
            Set(j, "jumpVelY", 12f);
        }

        // The landing ground ahead of the pad: a deep trigger whose push (the fall reflected about its up, times
        // cusionFactor) takes out the human pawn's fall in one physics step: cusionFactor = mass / fixed step.
        static void Cushion(Transform parent)
        {
            var tr = At("cushion", parent, CushionPos, IgnoreRaycast);
            // 12 wide, 30 deep and 2 high from the floor; around z 70 it spans z 55 to 85.
            Box(tr, new Vector3(0, 1, 0), new Vector3(CushionSize.x, 2, CushionSize.y), true);
            // HumanPrefab.Prefab must be built first and carry a Rigidbody. Both values are read
            // once, here; with a 0.02 s fixed step the factor is 50 times the mass.
            tr.gameObject.AddComponent<PlatformCusion>().cusionFactor = HumanPrefab.Prefab.GetComponent<Rigidbody>().mass / Time.fixedDeltaTime;
        }

        // A chute where the pawn is forced into its slide animation.
        static void ForceAnim(Transform parent)
        {
            var tr = At("slideZone", parent, ForceAnimPos, IgnoreRaycast);
            Box(tr, new Vector3(0, 1, 0), new Vector3(3, 2, 8), true);
            tr.gameObject.AddComponent<PlatformForceAnim>().ani = ForcedAnim;
        }

        // A pendulum's pivot high above the path; the blade hangs 5 m below it and swings about x.
        static void Pendulum(string name, Transform parent, Vector3 pos, float tOffset)
        {
            var tr = At(name, parent, pos, Default);
            // Pivot at y 7, so the blade hangs at y 2.
            At("blade", tr, new Vector3(0, -5, 0), Default);
            var p = tr.gameObject.AddComponent<TrapPandulum>();
            p.tOffset = tOffset;
            p.curve = Ease();
        }

        // The ease in/out the sliding platform and the pendulums move by (their AnimationCurve in the inspector).
        public static AnimationCurve Ease() => new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 0.15f), new Keyframe(0.75f, 0.85f), new Keyframe(1, 1));
    }
}
