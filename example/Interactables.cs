using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    // What the player meets in the Death match stage's yard, south-west of the spawn roots (x -40..-10, z -8..-40), each
    // an Interactable on layer 20 that UiControl's interact button reaches: the herbalist (a quest giver), the villager
    // (Talk and TalkRandom: the select popup), herbs to Take and an anvil too heavy to, a crate to Hold and throw, a bell
    // (Action), a lamp switch (ToggleGameobjects), a steam valve (ToggleMonobehaviors on Steam), a gate lever
    // (ToggleUnityEvent), a notice board (Investigate), a bench (Chair), the well and two scarecrows of the quest.
    // Every stage holds its QuestManager and ResourceManager (its quests); the battle royal stage gets a chest that the
    // SceneReseter leaves alone. Jui gets its dialog and progress circle, the HUD its UiQuest.
    public static class Interactables
    {
        public const string HerbPath = "Things/Herb", GemPath = "Things/Gem", AnvilPath = "Things/Anvil";
        public const int QuestId = 1;
        public static readonly Vector3 HerbalistPos = new Vector3(-20, 0, -15), VillagerPos = new Vector3(-14, 0, -15), HerbPos = new Vector3(-26, 0, -12),
            AnvilPos = new Vector3(-34, 0, -12), CratePos = new Vector3(-17, 0.5f, -22), LampSwitchPos = new Vector3(-14, 0, -22), ValvePos = new Vector3(-12, 0, -27),
            LeverPos = new Vector3(-14, 0, -32), BellPos = new Vector3(-20, 0, -30), BoardPos = new Vector3(-24, 0, -30), BenchPos = new Vector3(-34, 0, -22),
            WellPos = new Vector3(-26, 0, -38), ScarecrowPos = new Vector3(-40, 0, -32), FencePos = new Vector3(-44, 0, -25);

        public static void AddTo(Stage st)
        {
            var rm = st.gameObject.AddComponent<ResourceManager>();
            st.gameObject.AddComponent<QuestManager>();
            if (st.mode == Stage.Mode.BattleRoyal)
                Add<Container>("chest_locked", st.transform).isResetBySceneSetter = false;
            if (st.mode != Stage.Mode.DeathMatch) return;

            var t = st.transform;
            var herb = Item(HerbPath, "Herb", "약초", 0.02f, true, null);
            Item(GemPath, "Gem", "보석", 0.02f, true, null);
            Item(AnvilPath, "Anvil", "모루", 50, false, null);
            var herbalist = Npc("Herbalist", t, HerbalistPos, Talk(true, "Fine weather.", "Herbs heal, friend."));
            var villager = Npc("Villager", t, VillagerPos, Talk(false, "Hello there."), Talk(true, "Nice day.", "Mind the pool."));
            ((Interaction.Talk)villager.interactions[0]).overridedTitle = new JLang.Data("Chat", "잡담");
            for (int i = 0; i < 3; i++) Item(HerbPath, "Herb", "약초", 0.02f, true, t).transform.localPosition = HerbPos + new Vector3(-i, 0, 0);
            Item(AnvilPath, "Anvil", "모루", 50, false, t).transform.localPosition = AnvilPos;

            var crate = Spot("crate_hold", t, CratePos, Vector3.one, false);
            crate.gameObject.AddComponent<Rigidbody>().mass = 5;
            crate.interactions.Add(new Interaction.Hold { requiredTime = 0.3f, interctionT = 0.1f });
            Spot("bell", t, BellPos, Vector3.one, true).interactions.Add(new Interaction.Action { overridedTitle = new JLang.Data("Ring", "울리기") });
            Spot("noticeBoard", t, BoardPos, Vector3.one, true).interactions.Add(new Interaction.Investigate { requiredTime = 1, interctionT = 1 });
            var lamp = Go("lamp_light", t);
            lamp.transform.localPosition = LampSwitchPos + Vector3.up * 3;
            Spot("lampSwitch", t, LampSwitchPos, Vector3.one, true).interactions.Add(new Interaction.ToggleGameobjects { gos = new[] { lamp }, isOn = true, interctionT = 1 });
            var steam = Go("steamPipe", t).AddComponent<Steam>();
            steam.transform.localPosition = ValvePos + new Vector3(0, 1, 3);
            steam.ptcs = new[] { Add<ParticleSystem>("steam", steam.transform) };
            steam.lMask = 1 << Playground.Pawns;
            steam.dist = 3;
            Spot("steamValve", t, ValvePos, Vector3.one, true).interactions.Add(new Interaction.ToggleMonobehaviors { mbs = new MonoBehaviour[] { steam }, isOn = true, interctionT = 1 });
            var gate = Go("yard_gate", t);
            gate.transform.localPosition = LeverPos + new Vector3(0, 1, 2);
            Box(gate, new Vector3(4, 2, 0.3f), false);
            var lever = new Interaction.ToggleUnityEvent { e_onOn = new InteractableEvent(), e_onOff = new InteractableEvent(), interctionT = 1 };
            lever.e_onOn.AddPersistentListener(gate, "SetActive", false);
            lever.e_onOff.AddPersistentListener(gate, "SetActive", true);
            Spot("gateLever", t, LeverPos, Vector3.one, true).interactions.Add(lever);
            Bench(t);
            var fence = Go("fence", t);                      // the yard's west side
            fence.transform.localPosition = FencePos;
            Box(fence, new Vector3(0.3f, 2, 34), false);

            var well = Go("well", t).transform;
            well.localPosition = WellPos;
            var scarecrow = Asset(() => Scarecrow("scarecrow", null));
            Scarecrow("scarecrow_near", t).transform.localPosition = ScarecrowPos;
            Scarecrow("scarecrow_far", t).transform.localPosition = ScarecrowPos + new Vector3(0, 0, 4);
            rm.quests = new List<Quest> { Errand(t, herb, scarecrow, well) };
        }

        // The herbalist's errand: go to the well, ask the villager, pick 3 herbs, knock down the 2 scarecrows, bring the
        // herbs; 50 gold, 150 exp (a level) and 2 gems.
        static Quest Errand(Transform t, Thing herb, Actor scarecrow, Transform well)
        {
            var q = Add<Quest>("quest_errand", t);
            q.id = QuestId;
            var i = q.info;
            i.casterName = "Herbalist";
            i.title = new JLang.Data("The herbalist's errand", "약초꾼의 심부름");
            i.description = Long("Help the herbalist gather herbs.");
            i.resultTitle = new JLang.Data("Errand done", "심부름 완료");
            i.resultDescription = Long("The herbalist thanks you.");
            i.dials = Dials("Could you help me, traveller?");
            i.dials_onIng = Dials("Any luck with the herbs?");
            i.reward.gold = 50;
            i.reward.exp = 150;
            i.reward.thingInfos.Add(new ThingInfo { thing = Resources.Load<Thing>(GemPath), quantity = 2 });
            q.steps = new List<QuestStep>
            {
                Step(new QuestStep.MoveTo { datas = new List<QuestStep.MoveTo.Data> { new QuestStep.MoveTo.Data { tr = well, radius = 2 } } }, "Go to the well"),
                Step(new QuestStep.TalkTo { datas = new List<QuestStep.TalkTo.Data> { new QuestStep.TalkTo.Data { actorName = "Villager", dials = Dials("Herbs grow by the fence.") } } }, "Ask the villager"),
                Step(new QuestStep.Gather { datas = new List<QuestStep.Gather.Data> { new QuestStep.Gather.Data { thing = herb, minLv = 1, targetCnt = 3 } } }, "Pick herbs"),
                Step(new QuestStep.Kill { datas = new List<QuestStep.Kill.Data> { new QuestStep.Kill.Data { actor = scarecrow, targetCnt = 2 } } }, "Knock down the scarecrows"),
                Step(new QuestStep.SendTo { datas = new List<QuestStep.SendTo.Data> { new QuestStep.SendTo.Data { to = "Herbalist", thing = herb, minLv = 1, targetCnt = 3 } } }, "Bring the herbs"),
            };
            return q;
        }

        static QuestStep Step(QuestStep s, string title)
        {
            s.title = new JLang.Data(title, title);
            s.description = Long("");
            s.dials = new List<JLang.LongData>();
            return s;
        }

        static JLang.LongData Long(string s) => new JLang.LongData { en = s, ko = s };
        static List<JLang.LongData> Dials(params string[] ss) => new List<string>(ss).ConvertAll(Long);

        static Interaction Talk(bool random, params string[] lines) => random ? new Interaction.TalkRandom { dials = Dials(lines) } : new Interaction.Talk { dials = Dials(lines) };

        // An Interactable on layer 20 at pos: a trigger box, or a solid one.
        static Interactable Spot(string name, Transform parent, Vector3 pos, Vector3 size, bool trigger)
        {
            var go = Go(name, parent);
            go.layer = Shop.Interactables;
            go.transform.localPosition = pos;
            Box(go, size, trigger);
            return go.AddComponent<Interactable>();
        }

        static void Box(GameObject go, Vector3 size, bool trigger) => Playground.Box(go.transform, new Vector3(0, size.y / 2, 0), size, trigger);

        // A person: a Controllable with its mark (the quest giver's needs it) and the Interactable named as the quests call it.
        static Interactable Npc(string name, Transform parent, Vector3 pos, params Interaction[] itrs)
        {
            var ctrl = Add<Controllable>(name.ToLower(), parent);
            ctrl.transform.localPosition = pos;
            ctrl.fullName = new JLang.Data(name, name);
            Add<UiMarkController>("mark", ctrl.transform);
            var itr = Spot(name, ctrl.transform, Vector3.zero, new Vector3(1, 2, 1), true);
            itr.interactions.AddRange(itrs);
            return itr;
        }

        // An item: the prefab registered at its path (parent null), or a copy lying in the stage.
        static Thing Item(string path, string en, string ko, float mass, bool stack, Transform parent)
        {
            System.Func<Thing> build = () =>
            {
                var th = Add<Thing>(path.Substring(path.IndexOf('/') + 1).ToLower(), parent);
                th.fullName = new JLang.Data(en, ko);
                th.icon = new Sprite { name = "icon_" + th.name };
                th.path = path;
                th.canStack = stack;
                th.type = Thing.Type.Ammo;             // a material: in the bag, never on a button
                th.slotType = Slot.Type.Ammo;
                th.statRs = new List<StatR> { new StatR { t = StatType.Mass, i = mass } };
                if (parent == null) Host.AddResource(path, th.gameObject);
                th.s = Weapons.S(path, Weapons.Inventory);
                th.gameObject.layer = Shop.Interactables;     // lying in the world it is taken by the interact button
                Box(th.gameObject, new Vector3(0.5f, 0.5f, 0.5f), true);
                var take = new Interaction.Take { requiredTime = 0.5f };
                Set(take, "thing", th);
                th.gameObject.AddComponent<Interactable>().interactions.Add(take);
                if (parent == null) th.gameObject.AddComponent<PhotonView>();   // PawnHuman.DumpSiS drops it as a scene object
                return th;
            };
            return parent == null ? Asset(build) : build();
        }

        // A bench to sit on: the Chair (with no interactions of its own) and the seat's Ride.
        static void Bench(Transform t)
        {
            var go = Go("bench", t);
            go.layer = Shop.Interactables;
            go.transform.localPosition = BenchPos;
            Box(go, new Vector3(2, 0.5f, 1), false);
            var chair = go.AddComponent<Chair>();
            chair.rootOnSit = Go("rootOnSit", go.transform).transform;
            chair.rootOnSit.localPosition = new Vector3(0, 0.5f, 0);
            go.AddComponent<PhotonView>();                             // the seat's Ride is found by its view (Rpc_rideIn)
            chair.ride = go.AddComponent<Ride>();
        }

        static Destroyable Scarecrow(string name, Transform parent)
        {
            var go = Go(name, parent);
            go.layer = Playground.Pawns;
            Box(go, new Vector3(1, 2, 1), false);
            go.AddComponent<UiMarkController>();
            var d = go.AddComponent<Destroyable>();
            d.fullName = new JLang.Data("Scarecrow", "허수아비");
            Set(d, "_hp", new StatS { t = StatType.Hp, c = 20 });
            return d;
        }

        // Jui's dialog (its text, the seconds left, a click to skip) and progress circle, as Jui looks them up.
        public static void AddToJui(Jui jui)
        {
            var u = jui.ui;
            u.cg_dialog = Group("cg_dialog", jui.transform);
            Text("txt_msg", u.cg_dialog.transform);
            u.txt_dialogLeftT = Text("txt_dialogLeftT", u.cg_dialog.transform);
            Button("btn_dialog", u.cg_dialog.transform, "Next", jui, "OnClick_dialog");
            u.cg_progress = Group("cg_progress", jui.transform);
            Text("Text_msg", u.cg_progress.transform);
            Ui("Slider", u.cg_progress.transform).AddComponent<Slider>();
        }

        // UiQuest: the receive/complete popup with its rewards, the step panel, and the journal's rows in UiPlayer's root_journal.
        public static void QuestHud(Transform canvas)
        {
            var uq = Add<UiQuest>("UiQuest", canvas, false);
            var t = uq.transform;
            var r = (UiQuest.R)Inspector.Get(uq, "r");
            r.rtr_questReceivePopup = Ui("rtr_questReceivePopup", t).GetComponent<RectTransform>();
            var popup = r.rtr_questReceivePopup.transform;
            r.txt_questTitle = Text("txt_questTitle", popup);
            r.txt_questDescription = Text("txt_questDescription", popup);
            r.root_rewards = Ui("root_rewards", popup).transform;
            r.iconTr_gold = Icon("gold", r.root_rewards);
            r.iconTr_exp = Icon("exp", r.root_rewards);
            r.iconTr_things = new[] { Icon("thing0", r.root_rewards), Icon("thing1", r.root_rewards) };
            Button("btn_questRecieve", popup, "Accept", uq, "OnClick_recieveQuest");
            r.btn_questRecieveCancel = Button("btn_questRecieveCancel", popup, "Decline", uq, "OnClick_cancleQuest");
            r.cg_questInfo = Group("cg_questInfo", t, true);
            r.img_stepBg = Add<Image>("img_stepBg", r.cg_questInfo.transform, false);
            r.txt_stepTitle = Text("txt_stepTitle", r.cg_questInfo.transform);
            r.txt_stepDescription = Text("txt_stepDescription", r.cg_questInfo.transform);
            Set(uq, "p_uiQuestLi", Asset(() =>
            {
                var li = Button("p_uiQuestLi", null, "");
                li.transform.Find("txt_msg").name = "txt_quest";
                return li.gameObject;
            }));
            Set(uq, "uiQuestLiRoot", Ui("uiQuestLis", Object.FindObjectOfType<UiPlayer>().r.root_journal.transform).transform);
            uq.gameObject.SetActive(true);
        }

        static Transform Icon(string name, Transform parent)
        {
            var tr = Ui("iconTr_" + name, parent).transform;
            Add<Image>("img_icon", tr);
            foreach (var n in new[] { "txt_lv", "txt_name", "txt_quantity" }) Text(n, tr);
            return tr;
        }

        // The concrete UnityEvent<Interactable> the inspector puts in ToggleUnityEvent's abstract fields.
        [System.Serializable]
        public class InteractableEvent : UnityEngine.Events.UnityEvent<Interactable> { }
    }
}
