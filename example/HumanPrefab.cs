using System.Collections.Generic;
using UnityEngine;
using static Example.Build;

namespace Example
{
    // The player's PawnHuman prefab as the Unity editor saved it (Resources "Pawns/Human"), the items its saved PawnS
    // starts with (the bare hand, "Things/Hand") and the skin DB the pawn loads ("skinDB"), and the PawnS a new user
    // starts with (the title scene puts it into User's inspector s.pawnSs).
    //
    // PawnHuman (layer 8: Rigidbody, CapsuleCollider, PhotonView, AudioSource, PawnHuman, SkinController)
    //   body (BodyHumanTps, Animator, LODGroup, VisibilityCheck_lod; PawnHuman.Start unparents it)
    //     mesh_lod0, mesh_lod1 (SkinnedMeshRenderer), breath (AudioSource)
    //     spine / head (fpsCamRoot_head), handL / handL_equip, handR / handR_equip
    //   fpsBody / fpsCamRoot (saved off; Start turns it on for the local player) / fpsCam (Camera, CamEffect) / fpsMeshRoot
    //   headScreen, shield (BoxCollider, off), mark (UiMarkController), aSource_weapon (AudioSource)
    public static class HumanPrefab
    {
        public const string Path = "Pawns/Human";
        public const string HandPath = "Things/Hand";
        public const string SkinDbPath = "skinDB";     // the path PawnHuman.OnSSetted and SkinController.SetSkin load

        // The slots' order is the uiSlotIdx a SlotItemS points at (0: the bare hand).
        public static readonly Slot.Type[] SlotTypes = { Slot.Type.HandR, Slot.Type.WeaponA, Slot.Type.WeaponB, Slot.Type.Consumable, Slot.Type.Utility, Slot.Type.Amor, Slot.Type.ActiveSkill, Slot.Type.ActiveSkill };

        public static PawnHuman Prefab { get; private set; }
        public static WeaponHuman Hand { get; private set; }

        public static void Register()
        {
            Hand = HandPrefab();
            Host.AddResource(HandPath, Hand.gameObject);
            Prefab = Human();
            Host.AddResource(Path, Prefab.gameObject);
            Host.AddResource(SkinDbPath, SkinDb(Prefab).gameObject);
        }

        // What a new user's first pawn is saved as: the prefab's path and stats, the bare hand in slot 0 and in hand
        // (btnIdx 0, so OnSSetted equips it), the default skin, empty lists elsewhere.
        public static PawnS NewPawnS()
        {
            var hand = HandS();
            hand.uiSlotIdx = 0;
            hand.datas.Get(ActorData.Type.BtnIdx).val = 0;
            return new PawnS
            {
                name = "Player",
                path = Path,
                faction = Faction.A,
                stage = "",
                lv = 1,
                capacity = 10,
                appliedSkins = new List<int> { 0 },
                skins = new List<int> { 0 },
                masteries = new List<Mastery>(),
                statSs = StatStatic.UpdateStatSs(null, PawnStatRs()),
                thingSs = new List<SlotItemS> { hand },
                skillSs = new List<SlotItemS>(),
                thingSsOnSafe = new List<SlotItemS>(),
                rideSs = new List<RideS>(),
                buffSs = new List<BuffS>(),
                questSs = new List<QuestS>(),
                relations = new List<Relation>(),
                factionScores = new List<Reputation>(),
                collegues = new List<string>(),
                data = "",
                rot = Quaternion.identity,
            };
        }

        // Hp (hp.m comes from its recipe), the regens and stamina that ApplyInput reads each frame.
        static List<StatR> PawnStatRs() => new List<StatR>
        {
            new StatR { t = StatType.Hp, i = 100, f = 10 },
            new StatR { t = StatType.HpRegen, i = 1, f = 0.1f },
            new StatR { t = StatType.Stamina, i = 100, f = 5 },
            new StatR { t = StatType.StaminaRegen, i = 10, f = 0.5f },
        };

        internal static PawnHuman Human() => Asset(() =>
        {
            var h = Add<Rigidbody>("PawnHuman").gameObject;
            var t = h.transform;
            h.layer = Playground.Pawns;                     // the ground checks cast on layers 0 and 20, melee hits layer 8
            // The body keeps Unity's default mass, 1: the swim forces (PawnHuman.ApplyInput) are written for it.
            var col = h.AddComponent<CapsuleCollider>();
            col.height = 1.8f; col.radius = 0.4f; col.center = new Vector3(0, 0.9f, 0);   // pivot at the feet, as JMethod.SetSize
            h.AddComponent<PhotonView>();
            var aSource = h.AddComponent<AudioSource>();    // Controllable.aSource, and BodyHumanTps' (GetComponentInParent)

            // The third person body: the Animator, the LOD skins, the bones the spine/hand/head code moves.
            var bodyGo = Go("body", t);
            var body = bodyGo.AddComponent<BodyHumanTps>();
            var anim = bodyGo.AddComponent<Animator>();
            bodyGo.AddComponent<LODGroup>();
            var skin0 = Add<SkinnedMeshRenderer>("mesh_lod0", bodyGo.transform);
            var skin1 = Add<SkinnedMeshRenderer>("mesh_lod1", bodyGo.transform);
            var bodyMat = new Material(Shader.Find("Standard")) { name = "human_body" };
            var headMat = new Material(Shader.Find("Standard")) { name = "human_head" };
            skin0.materials = new[] { bodyMat, headMat };
            skin1.materials = new[] { bodyMat, headMat };
            var vis = bodyGo.AddComponent<VisibilityCheck_lod>();
            Set(vis, "renderers", new Renderer[] { skin0, skin1 });
            var spine = Go("spine", bodyGo.transform).transform;
            spine.localPosition = new Vector3(0, 1.1f, 0);
            var head = Go("head", spine).transform;
            head.localPosition = new Vector3(0, 0.5f, 0.1f);
            body.handL = Go("handL", spine).transform;
            body.handL.localPosition = new Vector3(-0.4f, 0.2f, 0.2f);
            body.handR = Go("handR", spine).transform;
            body.handR.localPosition = new Vector3(0.4f, 0.2f, 0.2f);
            body.handLEquipRoot = Go("handL_equip", body.handL).transform;
            body.handREquipRoot = Go("handR_equip", body.handR).transform;
            Set(body, "skins", new[] { skin0, skin1 });
            Set(body, "headMatIdx", 1);
            Set(body, "headMatFps", new Material(Shader.Find("Standard")) { name = "human_head_fps" });
            body.sound.aSourche_breath = Audio("breath", head);
            body.sound.underWater = Clip("human_underWater");
            body.sound.swim = Clip("human_swim");
            body.sound.breathNormal = Clip("human_breathNormal");
            body.sound.breathRun = Clip("human_breathRun");
            body.sound.breathExhaust = Clip("human_breathExhaust");
            body.sound.voiceSurprise = Clip("human_voiceSurprise");
            body.sound.ac_hurts = new[] { Clip("human_hurt0"), Clip("human_hurt1") };
            body.sound.ac_dies = new[] { Clip("human_die0") };
            body.sound.ac_shouts = new[] { Clip("human_shout0"), Clip("human_shout1") };
            body.ac_footSteps = new[] { Clip("footstep0"), Clip("footstep1") };
            body.ac_footStepsOnWater = new[] { Clip("footstepWater0") };

            // The first person rig: fpsBody pitches, fpsCamRoot carries the camera and the fps weapon meshes.
            var fpsBody = Go("fpsBody", t).transform;
            fpsBody.localPosition = new Vector3(0, 1, 0);
            var fpsCamRoot = Go("fpsCamRoot", fpsBody, false).transform;    // saved off: only the local player's turns on
            fpsCamRoot.localPosition = new Vector3(0, 0.4f, 0);
            var camGo = Go("fpsCam", fpsCamRoot);
            var cam = camGo.AddComponent<Camera>();
            cam.fieldOfView = 50;
            cam.nearClipPlane = 0.05f;
            camGo.AddComponent<CamEffect>();
            var fpsMeshRoot = Go("fpsMeshRoot", camGo.transform).transform;
            var headScreen = Go("headScreen", t).transform;
            headScreen.localPosition = head.localPosition + spine.localPosition;
            var shield = Add<BoxCollider>("shield", t, false);              // saved off: on while a weapon guards (WeaponHuman.isOnDefense)
            shield.gameObject.layer = 8;
            shield.center = new Vector3(0, 1.2f, 0.5f);
            shield.size = new Vector3(1, 1.6f, 0.2f);
            var mark = Add<UiMarkController>("mark", t);
            mark.transform.localPosition = new Vector3(0, 2.1f, 0);
            var aSourceWeapon = Audio("aSource_weapon", t);

            var p = h.AddComponent<PawnHuman>();
            p.fullName = new JLang.Data("Human", "사람");
            p.description = new JLang.LongData { en = "A survivor.", ko = "생존자." };
            p.icon = new Sprite { name = "icon_human" };
            p.path = Path;
            p.centerOffset = new Vector3(0, 1, 0);
            p.pickupPosOffset = new Vector3(0, 0.2f, 1);    // an installable (UiPlayer.Use) is held there, on the floor in front, until placed
            p.isExposeInPlayerList = true;
            p.state = Controllable.State.Idle;
            p.statRs = PawnStatRs();
            foreach (var type in SlotTypes) p.slots.Add(new Slot { type = type });
            p.btnThings = new List<Thing> { null, null };   // [0] in hand, [1] the second button's thing
            p.anim = anim;
            p.body = body;
            p.aSource = aSource;
            p.aSource_weapon = aSourceWeapon;
            p.spine = spine;
            p.fpsBody = fpsBody;
            p.fpsCamRoot = fpsCamRoot;
            p.fpsMeshRoot = fpsMeshRoot;
            p.fpsCamRoot_head = head;
            p.headScreen = headScreen;
            p.shieldBoxCol = shield;
            Set(p, "fpsCam", new CamHumanFps { camRoot = fpsCamRoot });
            Set(p, "spineOffsetForGun", new Vector3(0, 90, 0));
            p.s = NewPawnS();                               // the prefab's own PawnS: SkinDB matches pawns by s.path, AI spawns duplicate it

            // The skin: SetSkin puts the skin's material on the FullBody renderers, then the event lets the body keep its fps head.
            var skins = h.AddComponent<SkinController>();
            ((Dictionary<Skin.Type, List<Renderer>>)Inspector.Get(skins, "renderers"))[Skin.Type.FullBody] = new List<Renderer> { skin0, skin1 };
            ((UnityEngine.Events.UnityEvent)Inspector.Get(skins, "e_onSkinChanged")).AddPersistentListener(body, "OnSkinChanged");
            Effects.AddToPawn(p);
            return p;
        });

        static SkinDB SkinDb(PawnHuman human) => Asset(() =>
        {
            var db = Add<SkinDB>("skinDB");
            db.skinSets.Add(new SkinSet
            {
                ctrl = human,
                skins = new List<Skin> { new Skin { type = Skin.Type.FullBody, name = new JLang.Data("Default", "기본"), mat = new Material(Shader.Find("Standard")) { name = "human_default" } } },
            });
            return db;
        });

        // The bare hand: a WeaponHuman of type Hand with no fps/tps mesh, punching with its stats.
        static WeaponHuman HandPrefab() => Asset(() =>
        {
            var w = Add<Rigidbody>("Hand").gameObject.AddComponent<WeaponHuman>();
            var rg = w.GetComponent<Rigidbody>();
            rg.isKinematic = true; rg.useGravity = false;
            w.fullName = new JLang.Data("Hand", "맨손");
            w.description = new JLang.LongData { en = "Bare fists.", ko = "맨주먹." };
            w.icon = new Sprite { name = "icon_hand" };
            w.path = HandPath;
            w.type = Thing.Type.Hand;
            w.btnIndex = 0;
            w.slotType = Slot.Type.HandR;
            w.canDragUSI = false;
            w.isMelee = true;
            w.offensePoint = 10;
            w.defensePoint = 10;
            w.ac_ready = Clip("hand_ready");
            w.ac_hide = Clip("hand_hide");
            w.ac_fire = Clip("hand_swing");
            w.statRs = HandStatRs();
            w.s = HandS();
            return w;
        });

        static List<StatR> HandStatRs() => new List<StatR>
        {
            new StatR { t = StatType.Power, i = 10, f = 1 },
            new StatR { t = StatType.KnockBack, i = 3, f = 0 },
            new StatR { t = StatType.AtkRange, i = 1.3f, f = 0 },
            new StatR { t = StatType.CrtChance, i = 0.1f, f = 0 },
            new StatR { t = StatType.CrtRate, i = 1.5f, f = 0 },
            new StatR { t = StatType.Mass, i = 0, f = 0 },
        };

        // The hand's saved SlotItemS (the prefab's own, in the inventory and not in hand); ApplyLvAndCondition fills m and c.
        static SlotItemS HandS()
        {
            var stats = new List<StatS>();
            foreach (var r in HandStatRs()) stats.Add(new StatS { t = r.t, r = r, l = 1, m = r.i, c = r.i });
            return new SlotItemS
            {
                path = HandPath,
                lv = 1,
                uiSlotIdx = Weapons.Inventory,
                subSiUiSlotIdxs = new List<int>(),
                price = new StatS { t = StatType.Price, r = new StatR { t = StatType.Price, i = 0, f = 1 } },
                stats = stats,
                datas = new List<ActorData> { new ActorData { type = ActorData.Type.BtnIdx, val = -1 }, new ActorData { type = ActorData.Type.Quantity, val = 1 } },
                socketeds = new List<string>(),
            };
        }
    }
}
