using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static Example.Build;

namespace Example
{
    // The effect and helper components, placed where their code implies, with the inspector values it reads:
    //   title: the spinning ring (LineRenderer drawn by JLine1, turned by JAniSimple), GameUtility (the editor's tool buttons)
    //   match: JLineManager (the lines' material), WeatherFx (rain around the camera), AniManager's hashed states
    //   stage: water (AnimatedNormalMap), trees (BillboardManager), birds (AudioRandomize), a barrel (HitEffectCtrl),
    //          a gate opened by its Trigger; the tutorial also has a free "god" mover (GodMovement) with its BombGuide mark,
    //          and a hover (HoverMotor)
    //   pawn:  VisibilityChecker on each LOD mesh (-> VisibilityCheck_lod), SetTJump on "Dash" (root motion) and
    //          "JumpIdleLand" (none), SetTJump1 on "Jump"
    //   Resources: "fxs/shield" (FxShield.Show)
    public static class Effects
    {
        public const string ShieldPath = "fxs/shield";

        public static void Register() => Host.AddResource(ShieldPath, Asset(() =>
        {
            var go = Add<MeshRenderer>("shield").gameObject;
            var mat = new Material(Shader.Find("Particles/Additive")) { name = "fx_shield" };
            mat.SetColor("_TintColor", new Color(0.3f, 0.6f, 1f, 0.5f));
            go.GetComponent<MeshRenderer>().sharedMaterial = mat;
            go.AddComponent<FxShield>().blinkCurve = new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(0.5f, 1), new Keyframe(1, 0.2f));
            return go;
        }));

        public static void AddToTitle(Transform canvas)
        {
            var ring = Ui("ring", canvas);
            var lr = ring.AddComponent<LineRenderer>();
            lr.useWorldSpace = false;
            lr.material = new Material(Shader.Find("UI/Default")) { name = "ring" };
            lr.startWidth = lr.endWidth = 4f;
            ring.AddComponent<JLine1>().lr = lr;
            var spin = ring.AddComponent<JAniSimple>();
            Set(spin, "target", ring.transform);
            spin.rotateBy = new Vector3(0, 0, -30);

            var util = Add<GameUtility>("GameUtility");
            Set(util, "user", Object.FindObjectOfType<User>());
            Set(util, "pawn", HumanPrefab.Prefab);
            Set(util, "thingss", new List<List<SlotItem>> { new List<SlotItem> { HumanPrefab.Hand } });
            Set(util, "skillss", new List<List<SlotItem>> { new List<SlotItem>() });
        }

        // Call after MatchHud.Build (AniManager is there).
        public static void AddToMatch()
        {
            Add<JLineManager>("JLineManager").mat_line = new Material(Shader.Find("Sprites/Default")) { name = "line" };
            Add<ParticleSystem>("WeatherFx").gameObject.AddComponent<WeatherFx>();
            Object.FindObjectOfType<AniManager>().states["Humanoid_Roll"] = 0;   // the names the 2D pawns cross-fade to by hash
        }

        // Call inside the stage prefab's build, once its spawn roots and factions are set.
        public static void AddToStage(Stage st)
        {
            var t = st.transform;
            // A fountain: its squirt bends down along its points and sends pooled drops along them.
            var squirt = Add<Squirt>("fountain", t);
            squirt.transform.localPosition = new Vector3(-20, 1, 10);
            squirt.segLength = 0.5f;
            squirt.isOn = true;
            Set(squirt, "initPtc", Add<ParticleSystem>("spray", squirt.transform));
            Set(squirt, "p_ptc", Asset(() =>
            {
                var drop = Add<SquirtParticle>("p_drop");
                Add<ParticleSystem>("ptc", drop.transform);
                drop.p_onTrigger = Fx("splash_drop");
                return drop.transform;
            }));
            var water = Add<MeshRenderer>("water", t);
            water.transform.localPosition = new Vector3(-20, 0.01f, 20);
            water.sharedMaterial = new Material(Shader.Find("Standard")) { name = "water" };
            var anm = water.gameObject.AddComponent<AnimatedNormalMap>();
            Set(anm, "texs", new Texture[] { new Texture { name = "water_n0" }, new Texture { name = "water_n1" }, new Texture { name = "water_n2" } });
            Set(anm, "updateInterval", 0.3f);

            var trees = Add<BillboardManager>("billboards", t);
            trees.centerPos = Vector3.zero;
            for (int i = 0; i < 4; i++)
                Add<SpriteRenderer>("tree" + i, trees.transform).transform.localPosition = Quaternion.Euler(0, i * 90 + 30, 0) * new Vector3(0, 0, 40);

            var birds = Add<AudioSource>("sfx_birds", t);
            birds.loop = true;
            var rnd = birds.gameObject.AddComponent<AudioRandomize>();
            rnd.aClips = new[] { Clip("birds0"), Clip("birds1"), Clip("birds2") };
            rnd.minVol = 0.4f; rnd.maxVol = 0.6f; rnd.minPitch = 0.8f; rnd.maxPitch = 0.95f;

            var barrel = Add<BoxCollider>("barrel", t);
            barrel.transform.localPosition = new Vector3(-10, 0.5f, 10);
            barrel.gameObject.AddComponent<MeshRenderer>();
            var fx = barrel.gameObject.AddComponent<HitEffectCtrl>();
            fx.hit.prefabs = new[] { Fx("fx_splinters") };
            fx.hit.sound = Clip("wood_hit");
            fx.explosion.prefabs = new[] { Fx("fx_fireball") };
            fx.destroy.prefabs = new[] { Fx("fx_planks"), Fx("fx_dust") };
            fx.destroy.sound = Clip("wood_break");

            // A gate ahead of the spawn line that opens when the stage's first team walks up to it.
            var gate = Add<MeshRenderer>("gate", t).gameObject;
            gate.transform.localPosition = new Vector3(10, 1, 6);
            var zone = Add<BoxCollider>("trigger_gate", t);
            zone.isTrigger = true;
            zone.gameObject.layer = Playground.IgnoreRaycast;      // shots pass through
            zone.transform.localPosition = new Vector3(10, 1, 3);
            zone.size = new Vector3(40, 2, 2);
            var trigger = zone.gameObject.AddComponent<Trigger>();
            trigger.checkingTag = st.allowedFactions[0].ToString();
            trigger.eOnTriggerEnter.AddPersistentListener(gate, "SetActive", false);

            if (st.mode != Stage.Mode.Tutorial) return;
            // The tutorial's keyboard-driven movers: a free observer and a hover prototype.
            var god = Add<Rigidbody>("god", t);
            god.transform.localPosition = new Vector3(-30, 5, -30);
            god.gameObject.AddComponent<GodMovement>().useGravity = false;
            var guide = god.gameObject.AddComponent<BombGuide>();     // where a bomb dropped now would land
            guide.ctrlRg = god;
            Set(guide, "camTr", god.transform);
            Set(guide, "markTr", Add<SpriteRenderer>("bombMark", god.transform).transform);
            var hover = Add<Rigidbody>("hover", t);
            hover.transform.localPosition = new Vector3(30, 3, -30);
            hover.drag = 2f; hover.angularDrag = 3f;
            hover.gameObject.AddComponent<HoverMotor>();
        }

        // Call inside the pawn prefab's build, after its animator, body and fps rig are set.
        public static void AddToPawn(PawnHuman p)
        {
            var lod = p.GetComponentInChildren<VisibilityCheck_lod>();
            foreach (var r in (Renderer[])Inspector.Get(lod, "renderers"))
            {
                var vc = r.gameObject.AddComponent<VisibilityChecker>();
                ((UnityEvent)Inspector.Get(vc, "eBecameVisible")).AddPersistentListener(lod, "CheckVisivility");
                ((UnityEvent)Inspector.Get(vc, "eBecameInvisible")).AddPersistentListener(lod, "CheckVisivility");
            }

            var dash = new SetTJump { tJump = 0.4f };
            Set(dash, "movedByRMotionIn", true);
            Set(dash, "movedByRMotionOut", false);
            p.anim.AddBehaviour(dash, "Dash");
            var land = new SetTJump { tJump = 0.3f };        // landing: the pawn keeps its own control
            p.anim.AddBehaviour(land, "JumpIdleLand");
            var jump = new SetTJump1();
            Set(jump, "tJump", 0.5f);
            p.anim.AddBehaviour(jump, "Jump");
        }

        static Transform Fx(string name) => Asset(() => Add<ParticleSystem>(name).transform);
    }
}
