/*
 * Builds the 2D platformer scene and its prefabs. Register makes two thrown shots and an aura
 * effect, then the Knight and Archer pawns with their skills, then the stage prefab. It adds the
 * pawns and the stage as resources under their paths and keeps the stage in a static field. Build,
 * run later for the scene, instantiates that stage and adds the managers, the orthographic follow
 * camera, the GameManager with its sounds and particles, and a HUD canvas. Control and Selector
 * fill that canvas with the input driver and the character select. Register must come before
 * Build, or the stage field is still null when Build instantiates it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    // "2_platformer": the 2D platformer fighter. GameManager_2dPlatformer, the 2D stage (spawn roots, ground, walls, a ladder,
    // moving platforms, parallax layers), the character select (PawnSelector_2d), CamControl_2dPlatformer, AniManager, BuffManager,
    // the HUD (UiControl with the skill buttons, chat, marks, gold), and the PawnSimple2D prefabs in Resources.
    public static class Platformer2DScene
    {
        public const string Name = "2_platformer", StagePath = "Stages/Platformer2D", Knight = "Pawns2D/Knight", Archer = "Pawns2D/Archer";
        /// <summary>
        /// Set by Register and cloned by Build.
        /// </summary>
        static Stage stage;

        /// <summary>
        /// Each read builds a new StageInfo whose path and scene name match the stage prefab made
        /// below.
        /// </summary>
        public static SceneControl.StageInfo Info => new SceneControl.StageInfo { path = StagePath, name = "Platformer2D", sceneName = Name, mode = Stage.Mode.Domination };
        /// <summary>
        /// Loads whatever is at the Knight path and returns Duplicate of its PawnS.
        /// </summary>
        public static PawnS FreePawnS() => Resources.Load<PawnSimple2D>(Knight).s.Duplicate();

        public static void Register()
        {
            Host.RegisterScene(Name, Build);
            // One dagger shot and one arrow shot are made once and shared by every Throw skill
            // that names them.
            var dagger = Thrown("p_dagger");
            var arrow = Thrown("p_arrow");
            var aura = Asset(() => Add<SpriteRenderer>("p_aura").gameObject.AddComponent<SpriteEffect>());
            // The Knight has idx 0, price 0 and defense 20, plus five skills. The Guard skill has
            // isUseToggleOn set to false after it is built.
            Host.AddResource(Knight, Pawn(Knight, "Knight", "A sword fighter. Free.", 0, 0, 20, new List<PawnSimple2D.Skill> {
                Skill("Slash", "Cuts what is in front.", Act(new PawnSimple2D.Skill.Action.Melee(), "Attack", ("duration", 0.2f), ("knockBackForce", new Vector3(3, 3, 0)), ("buffType", BuffType.Hit), ("buffLv", 1)),
                    (StatType.Power, 30), (StatType.AtkRange, 1.5f), (StatType.KnockBack, 2), (StatType.StaminaConsume, 10)),
                Dash(), Throw("Throw dagger", dagger, 15),
                Skill("Guard", "Hold to block.", Act(new PawnSimple2D.Skill.Action.Guard(), "")).With(s => Set(s, "isUseToggleOn", false)),
                Skill("Iron stance", "Slow but steady for a while.", Act(new PawnSimple2D.Skill.Action.CastBuff(), "Cast", ("buffType", BuffType.Slow), ("buffLv", 1), ("duration", 3f), ("effectOnLaunch", aura))) }).gameObject);
            // The Archer has idx 1, price 30 and defense 10, plus two skills.
            Host.AddResource(Archer, Pawn(Archer, "Archer", "Shoots arrows from afar.", 1, 30, 10, new List<PawnSimple2D.Skill> {
                Throw("Shoot", arrow, 25), Dash() }).gameObject);
            stage = StagePrefab();
        }

        /// <summary>
        /// Skill is given a null action, so acts stays empty. The Transfer move is added to
        /// actsMove afterwards through With: 0.3 s at velocity (12, 0) with defense 50, a
        /// half-transparent color and a trail. It costs 20 stamina.
        /// </summary>
        static PawnSimple2D.Skill Dash() => Skill("Dash", "", null, (StatType.StaminaConsume, 20)).With(s => s.actsMove.Add(Act(new PawnSimple2D.Skill.Action.Transfer(), "",
            ("duration", 0.3f), ("vel", new Vector2(12, 0)), ("defense", 50f), ("color", new Color(1, 1, 1, 0.5f)), ("isShowTrail", true))));
        /// <summary>
        /// The Knight's dagger passes power 15 and the Archer's arrow power 25. Both use speed 15,
        /// knock-back force (1, 1, 0) and KnockBack 1.
        /// </summary>
        static PawnSimple2D.Skill Throw(string title, Shot shot, float power) => Skill(title, "", Act(new PawnSimple2D.Skill.Action.Range(), "Throw",
            ("speed", 15f), ("shotP", shot), ("knockBackForce", new Vector3(1, 1, 0))), (StatType.Power, power), (StatType.KnockBack, 1));

        // A thrown shot: flies at the throw's speed for its life (3 s) and hits the pawns' layers (8 and 9).
        static Shot2D Thrown(string name) => Asset(() => Add<SpriteRenderer>(name).gameObject.AddComponent<Shot2D>().With(s => s.lmask_attackable = 1 << 8 | 1 << 9));

        /// <summary>
        /// The title and description use the same text in both languages. All three lists are made
        /// fresh for each skill, and the stat pairs are added in the order given.
        /// </summary>
        static PawnSimple2D.Skill Skill(string title, string desc, PawnSimple2D.Skill.Action act, params (StatType t, float i)[] stats)
        {
            var s = new PawnSimple2D.Skill { title = new JLang.Data(title, title), description = new JLang.LongData { en = desc, ko = desc },
                statRs = new List<StatR>(), actsMove = new List<PawnSimple2D.Skill.Action.Transfer>(), acts = new List<PawnSimple2D.Skill.Action>() };
            foreach (var (t, i) in stats) s.statRs.Add(new StatR { t = t, i = i });
            // A null action leaves acts empty rather than holding a null.
            if (act != null) s.acts.Add(act);
            return s;
        }
        /// <summary>
        /// Runs set on the object and returns that same object, so setup can be chained inside an
        /// expression.
        /// </summary>
        static T With<T>(this T o, System.Action<T> set) { set(o); return o; }
        /// <summary>
        /// aniName is set first, so a pair that also names "aniName" would overwrite it. The pairs
        /// are applied in order, each by field name.
        /// </summary>
        static T Act<T>(T act, string ani, params (string f, object v)[] values) where T : PawnSimple2D.Skill.Action
        {
            Set(act, "aniName", ani);
            foreach (var (f, v) in values) Set(act, f, v);
            return act;
        }

        // A PawnSimple2D: feet at its pivot, its collider on the root (ladders and the select screen's cast find it there).
        static PawnSimple2D Pawn(string path, string title, string desc, int idx, float price, float defense, List<PawnSimple2D.Skill> skills) => Asset(() =>
        {
            var go = Go(title);
            // Layer 8 is one of the two layers in the shots' lmask_attackable, so thrown shots can
            // hit these pawns.
            go.layer = 8;
            var rb = go.AddComponent<Rigidbody2D>();
            rb.gravityScale = 2f;
            var col = go.AddComponent<BoxCollider2D>();
            col.size = new Vector2(0.5f, 1f);
            // The collider is 1 high with a center offset of 0.5, so its bottom edge is at 0.5 −
            // 0.5 = 0.
            col.offset = new Vector2(0, 0.5f);
            go.AddComponent<PhotonView>();
            go.AddComponent<Animator>();
            go.AddComponent<UiMarkController>();
            Add<SpriteRenderer>("body", go.transform);
            Add<TrailRenderer>("trail", go.transform);
            // The LaunchPoint child sits 0.4 ahead and halfway up the collider.
            Go("LaunchPoint", go.transform).transform.localPosition = new Vector3(0.4f, 0.5f, 0);
            var p = go.AddComponent<PawnSimple2D>();
            p.fullName = new JLang.Data(title, title);
            p.description = new JLang.LongData { en = desc, ko = desc };
            p.idx = idx;
            p.isExposeInPlayerList = true;
            // Every pawn starts in faction A at level 1, with its path set to its own resource
            // path.
            p.s = new PawnS { name = title, path = path, faction = Faction.A, lv = 1 };
            // The base stats are the same for every pawn, except Defense and Price, which come
            // from the arguments.
            foreach (var (t, i) in new[] { (StatType.Hp, 100f), (StatType.Stamina, 100f), (StatType.HpRegen, 0f), (StatType.StaminaRegen, 10f),
                (StatType.Speed, 5f), (StatType.Defense, defense), (StatType.Mass, 1f), (StatType.Price, price) })
                p.statRs.Add(new StatR { t = t, i = i });
            p.skills = skills;
            return p;
        });

        // The stage: ground from x -12 to 12 with walls at both ends, spawn roots for both teams, a ladder up to a ledge,
        // a platform moving up and down and one going round a spline backwards, and two parallax layers.
        static Stage StagePrefab() => Asset(() =>
        {
            var st = MatchScene.NewStage("Platformer2D", Stage.Mode.Domination, StagePath, Name, new JLang.Data("2D platformer", "2D 플랫포머"));
            // The stage has idx 4 and allows levels 1 to 10.
            st.idx = 4;
            st.allowedLv = new MinMax(1, 10);
            Interactables.AddTo(st);                                       // its QuestManager and ResourceManager
            st.sound_bgm = new Stage.Sound { aClip = Clip("bgm_platformer"), vol = 0.5f };
            st.sound_ambient = new Stage.Sound { aClip = Clip("ambient_platformer"), vol = 0.3f };
            st.allowedFactions = new List<Faction> { Faction.A, Faction.R };
            var t = st.transform;
            // Team A spawns at x −4 facing +x. Team R spawns at x 4, turned 180° about y so it
            // faces the other way. The y of 0.05 is just above the ground's top at 0.
            foreach (var (f, x) in new[] { (Faction.A, -4f), (Faction.R, 4f) })
            {
                var root = Go("spawn_" + f, t).transform;
                root.localPosition = new Vector3(x, 0.05f, 0);
                root.localRotation = Quaternion.Euler(0, x < 0 ? 0 : 180, 0);
                st.spawnRoots[f] = new[] { root };
            }
            // The ground is 24 wide and centered on 0, so it spans x −12 to 12 with its top at y
            // 0. The walls are 1 wide at ±12.5, so their inner faces meet the ground's ends; they
            // are 10 tall centered at 4, so they reach from y −1 to 9.
            Box("ground", t, new Vector2(0, -0.5f), new Vector2(24, 1));
            Box("wall_left", t, new Vector2(-12.5f, 4), new Vector2(1, 10));
            Box("wall_right", t, new Vector2(12.5f, 4), new Vector2(1, 10));
            // The ledge spans x −12 to −8, and its top is at 2.75 + 0.25 = 3.
            Box("ledge", t, new Vector2(-10, 2.75f), new Vector2(4, 0.5f));
            // The ladder is centered at y 1.75 and is 3.5 tall, so it runs from the ground (0) to
            // 3.5, beside the ledge's right edge at x −8.
            var ladder = Box("ladder", t, new Vector2(-8.5f, 1.75f), new Vector2(1, 3.5f)).gameObject.AddComponent<Ladder2D>();
            ladder.GetComponent<BoxCollider2D>().isTrigger = true;
            ladder.gameObject.layer = Playground.IgnoreRaycast;   // the pawns' ground check (layer 0) must not stand on it
            ladder.downPoint = Go("downPoint", ladder.transform).transform;
            // The down point ends up at y 1.75 − 1.65 = 0.1 and the up point at 1.75 + 1.35 = 3.1,
            // just above the ground and just above the ledge top.
            ladder.downPoint.localPosition = new Vector3(0, -1.65f, 0);
            ladder.upPoint = Go("upPoint", ladder.transform).transform;
            ladder.upPoint.localPosition = new Vector3(0, 1.35f, 0);
            // The lift is centered at y 0.25 and is 0.5 tall, so its bottom rests on the ground at
            // 0. Its curve is linear from 0 to 1, and its end offset lies 2 units above the start.
            var lift = Box("platform", t, new Vector2(8, 0.25f), new Vector2(2, 0.5f)).gameObject.AddComponent<Platform2D>();
            lift.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Set(lift, "curve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
            Set(lift, "endOffset", new Vector3(0, 2, 0));
            var loop = Box("platform_loop", t, new Vector2(0, 5), new Vector2(2, 0.5f)).gameObject.AddComponent<Platform2D>();
            loop.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            // The last spline point repeats the first, (−2, 5, 0), so the path closes. interval is
            // 4 and isInverse is true.
            loop.gameObject.AddComponent<Dreamteck.Splines.SplineUser>().points.AddRange(new[] { new Vector3(-2, 5, 0), new Vector3(2, 5, 0), new Vector3(2, 6, 0), new Vector3(-2, 5, 0) });
            Set(loop, "interval", 4f);
            Set(loop, "isInverse", true);
            // The far layer sits at z 20 with move factor 0.9, and the near layer at z 10 with
            // 0.5. Both are at y 2.
            foreach (var (n, z, f) in new[] { ("bg_far", 20f, 0.9f), ("bg_near", 10f, 0.5f) })
            {
                var layer = Add<SpriteRenderer>(n, t).gameObject.AddComponent<ParallaxObj>();
                layer.transform.localPosition = new Vector3(0, 2, z);
                Set(layer, "moveFactor", f);
            }
            Host.AddResource(StagePath, st.gameObject);
            return st;
        });

        /// <summary>
        /// Each box is a BoxCollider2D on its own child, placed by local position and sized by the
        /// given size.
        /// </summary>
        static BoxCollider2D Box(string name, Transform parent, Vector2 pos, Vector2 size)
        {
            var b = Add<BoxCollider2D>(name, parent);
            b.transform.localPosition = pos;
            b.size = size;
            return b;
        }

        static void Build()
        {
            // The respawn countdown shows Jui's main text on its own (ShowCountDown never shows its banner), so here it sits beside it.
            var jui = TitleScene.JuiCanvas();
            // SetParent with false keeps the text's local position, rotation and scale under its
            // new parent.
            jui.ui.txt_mainMsg.transform.SetParent(jui.transform, false);
            EventSystem();
            // This clones the stage kept by Register.
            Object.Instantiate(stage);
            Add<PoolManager>("PoolManager");
            var ani = Add<AniManager>("AniManager");
            // These keys match the aniName values given by Act above: Attack, Throw and Cast.
            // Guard and Dash pass an empty name.
            ani.states = new Dictionary<string, int> { { "Humanoid_Roll", 0 }, { "Attack", 0 }, { "Throw", 0 }, { "Cast", 0 } };
            var buffs = Add<BuffManager>("BuffManager");
            // Slash applies BuffType.Hit, which maps to a 0.5 s stun shown in red. Stun lasts 1.5
            // s in yellow.
            buffs.buffRs[BuffType.Hit] = new BuffR { type = BuffType.Hit, buff = new Buff.Stun { duration = 0.5f }, color = Color.red };
            buffs.buffRs[BuffType.Stun] = new BuffR { type = BuffType.Stun, buff = new Buff.Stun { duration = 1.5f }, color = Color.yellow };
            // Iron stance applies BuffType.Slow, which multiplies Speed by 0.5 and shows in blue.
            buffs.buffRs[BuffType.Slow] = new BuffR { type = BuffType.Slow, buff = new Buff.MultiplyStat { statType = StatType.Speed, val = 0.5f }, color = Color.blue };

            var cam = Add<CamControl_2dPlatformer>("CamControl");
            // The camera rig starts at (0, 1, −10) with the orthographic camera as its child,
            // tagged MainCamera.
            cam.transform.position = new Vector3(0, 1, -10);
            var c = Add<Camera>("Camera", cam.transform);
            c.tag = "MainCamera";
            c.orthographic = true;
            c.gameObject.AddComponent<CamEffect>();
            // The curve rises from 0 to 1 by 0.1, falls back to 0 by 0.3 and stays at 0 until 1.
            Add<ACurveManager>("ACurveManager").zozzz = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(0.3f, 0), new Keyframe(1, 0));
            Set(cam, "offset", new Vector3(0, 1, 0));
            // The rig is limited to x −6 to 6 and y 0 to 4, and its size ranges from 5 to 6.
            Set(cam, "limitX", new MinMax(-6, 6));
            Set(cam, "limitY", new MinMax(0, 4));
            Set(cam, "camSize", new MinMax(5, 6));

            var gm = Go("GameManager").AddComponent<PhotonView>().gameObject.AddComponent<GameManager_2dPlatformer>();
            gm.sound = new GameManager_2dPlatformer.Sound { jump = Clip("jump"), hit = Clip("hit"), land = Clip("land"), swordSlash = Clip("swordSlash"), swordHit = Clip("swordHit"), throwMelee = Clip("throw") };
            gm.ptc = new GameManager_2dPlatformer.Ptc { land = Asset(() => Go("ptc_land").transform), impact_sword = Asset(() => Go("ptc_impact").transform) };

            // The HUD canvas is made with no parent.
            var canvas = Ui("HudCanvas", null).transform;
            Set(Add<UiGold>("UiGold", canvas), "txt_gold", Text("txt_gold", canvas));
            var chat = Add<ChatManager>("ChatManager", canvas);
            Set(chat, "txt_chat", Text("txt_chat", chat.transform));
            var styles = (Dictionary<ChatType, ChatStyle>)Inspector.Get(chat, "styles");
            // Every ChatType value gets the same style: yellow names and white messages.
            foreach (ChatType ct in System.Enum.GetValues(typeof(ChatType))) styles[ct] = new ChatStyle { nameColor = Color.yellow, msgColor = Color.white };
            var marks = Add<UiMarkManager>("UiMarkManager", canvas);
            Set(marks, "root", marks.transform);
            Set(marks, "p_uiMark", MatchHud.MarkPrefab());
            Control(canvas);
            MatchHud.Factions();
            MatchHud.PlayerList(canvas, false);
            // The character select built by Selector is stored in the GameManager's pawnSelector
            // field.
            Set(gm, "pawnSelector", Selector(canvas));
        }

        // The local input driver: arrows/WASD walk and climb, Space jumps, the skill buttons send their index (PawnSimple2D reads optIdx).
        static void Control(Transform canvas)
        {
            var uc = Add<UiControl>("UiControl_2d", canvas);
            // Keyboard and mouse is the input set on this control.
            uc.curInput = new JInputKeyboardAndMouse();
            var hud = Ui("hud", uc.transform);
            Set(uc, "rootGo", hud);
            uc.r.btn_interact = Ui("btn_interact", hud.transform, false);
            // The Jump button calls the control's Jump by name.
            Button("btn_jump", hud.transform, "Jump", uc, "Jump");
            string[] skills = { "Skill 1", "Skill 2", "Skill 3", "Skill 4", "Skill 5" };
            // Five buttons, btn_skill0 to btn_skill4, send the indexes 0 to 4. The Knight has five
            // skills and the Archer two.
            for (int i = 0; i < skills.Length; i++) MatchHud.PressAndRelease(Ui("btn_skill" + i, hud.transform), skills[i], uc, i);
            uc.r.img_dmg = Add<Image>("img_dmg", hud.transform);
            uc.r.img_buff = Add<Image>("img_buff", hud.transform);
            // The chained assignment gives both images the same fully transparent color.
            uc.r.img_dmg.color = uc.r.img_buff.color = new Color(1, 1, 1, 0);
        }

        // The character select: previews of every PawnSimple2D in a world-space grid, their details, Select or Buy.
        static PawnSelector_2d Selector(Transform canvas)
        {
            var sel = Add<PawnSelector_2d>("PawnSelector_2d", canvas, false);
            var t = sel.transform;
            // The reference block is read by its field name "r", and its fields are filled below.
            var r = (PawnSelector_2d.R)Inspector.Get(sel, "r");
            r.txt_name = Text("txt_name", t);
            r.txt_descritpon = Text("txt_description", t);
            r.txt_info0 = Text("txt_stats", t);
            r.sc_info1 = Ui("sc_info1", t).AddComponent<ScrollRect>();
            r.txt_info1 = Text("txt_skills", r.sc_info1.transform);
            r.tr_selectMark = Go("selectMark", t).transform;
            r.pawnsRoot = Go("pawnsRoot", t).transform;
            r.btn_select = Button("btn_select", t, "Select", sel, "OnClick_select");
            r.btn_buy = Button("btn_buy", t, "Buy", sel, "OnClick_buy");
            // The price label is the Text inside the Buy button.
            r.txt_price = r.btn_buy.GetComponentInChildren<Text>();
            r.btn_select.gameObject.SetActive(false);   // shown by the details of the pawn picked
            r.btn_buy.gameObject.SetActive(false);
            // The coming-soon text is created hidden.
            r.go_comingSoon = Text("txt_comingSoon", t, "Coming soon", false).gameObject;
            return sel;
        }
    }
}
