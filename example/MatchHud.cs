using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    // The match scene's managers and HUD: factions, slot types, the local input driver (UiControl with its
    // keyboard/mouse input), crosshair, scoreboard, chat, inventory, shortcut bar, marks, compass, quests, pools.
    public static class MatchHud
    {
        /// <summary>
        /// Builds the match managers first, then the HUD canvas. The UiCompass made here must exist
        /// before MatchScene.Build looks it up for the SaftyZone.
        /// </summary>
        public static void Build(GameManager gm)
        {
            Factions();
            var sim = Add<SlotItemManager>("SlotItemManager");
            var slotTypes = new List<SlotItemManager.SlotTypeInfo>();
            // Every Slot.Type gets an entry. Only Amor, Accesary and PassiveSkill are kept off the
            // shortcut bar, so a new enum value can go on it unless it is added to this list.
            foreach (Slot.Type t in System.Enum.GetValues(typeof(Slot.Type)))
                slotTypes.Add(new SlotItemManager.SlotTypeInfo { type = t, isShortcutAvailable = t != Slot.Type.Amor && t != Slot.Type.Accesary && t != Slot.Type.PassiveSkill });
            Set(sim, "slotTypeInfos", slotTypes);
            Add<PoolManager>("PoolManager");
            Set(Add<GameSoundManager>("GameSoundManager"), "aClips_shell", new[] { Clip("shell") });
            Add<AniManager>("AniManager");
            Hazards.BuffManager(null);
            // The curve rises from 0 to 1 by t 0.1, falls back to 0 by t 0.3, and stays 0 up to t
            // 1. Platformer2DScene builds the same curve.
            Add<ACurveManager>("ACurveManager").zozzz = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(0.3f, 0), new Keyframe(1, 0));

            var canvas = Ui("HudCanvas", null).transform;
            // This replaces gm.uiCtrls with a map holding only humanFps, so a lookup of any other
            // CtrlType finds no entry.
            gm.uiCtrls = new Dictionary<GameManager.CtrlType, UiControl> { { GameManager.CtrlType.humanFps, Control(canvas) } };
            CrossHair(canvas);
            PlayerList(canvas);
            var chat = Add<ChatManager>("ChatManager", canvas);
            Set(chat, "txt_chat", Text("txt_chat", chat.transform));
            // The cast throws if styles is not this dictionary type.
            var styles = (Dictionary<ChatType, ChatStyle>)Inspector.Get(chat, "styles");
            // Every ChatType gets the same style, yellow names and white messages, overwriting any
            // entry already there.
            foreach (ChatType c in System.Enum.GetValues(typeof(ChatType))) styles[c] = new ChatStyle { nameColor = Color.yellow, msgColor = Color.white };
            Ui("InputField_chat", chat.transform).AddComponent<InputField>().onEndEdit.AddPersistentListener(chat, "OnEndEdit");
            Inventory(canvas);
            Interactables.QuestHud(canvas);
            ShortCuts(canvas);
            var marks = Add<UiMarkManager>("UiMarkManager", canvas);
            Set(marks, "root", marks.transform);
            Set(marks, "p_uiMark", MarkPrefab());
            var compass = Add<UiCompass>("UiCompass", canvas);
            Set(compass, "panel", Ui("panel", compass.transform));
            Set(compass, "rtr_needle", Ui("needle", compass.transform).GetComponent<RectTransform>());
            var buffs = Add<UiBuffManager>("UiBuffManager", canvas);
            Set(buffs, "root", buffs.transform);
            Set(buffs, "p_icon", Asset(() => { var icon = Add<UiBuffIcon>("UiBuffIcon"); Set(icon, "img_icon", Add<Image>("img_icon", icon.transform)); Set(icon, "img_timer", Add<Image>("img_timer", icon.transform)); return icon; }));
        }

        // The factions' colours and titles (the scoreboard's headers, the marks).
        internal static void Factions()
        {
            var fm = Add<FactionManager>("FactionManager");
            foreach (var f in new[] { Faction.A, Faction.R, Faction.H, Faction.None })
                fm.factionInfos.Add(new FactionInfo { faction = f, color = f == Faction.R ? Color.red : Color.green, title = new JLang.Data("Team " + f, f + "팀") });
        }

        /// <summary>
        /// This is the FPS input driver and its touch buttons. Fire and Reload report option 0 and
        /// 1 through PressAndRelease.
        /// </summary>
        static UiControl Control(Transform canvas)
        {
            var uc = Add<UiControl>("UiControl_humanFps", canvas);
            // The phone builds drive the pawn with two thumbs, the desktop ones with keyboard and mouse.
            bool touch = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
            // Any other platform, the editor included, gets keyboard and mouse.
            uc.curInput = touch ? new JInputDualTouch() : new JInputKeyboardAndMouse();
            var hud = Ui("hud", uc.transform);
            Set(uc, "rootGo", hud);
            uc.r.btn_interact = Button("btn_interact", hud.transform, "Interact", uc, "OnClick_interact").gameObject;
            // Interact starts hidden.
            uc.r.btn_interact.SetActive(false);
            // Aim calls the down handler only, on a click, with no release and no option index.
            uc.r.btn_aim = Button("btn_aim", hud.transform, "Aim", uc, "OnClick_btn0Down");
            PressAndRelease(Ui("btn_fire", hud.transform), "Fire", uc, 0);
            PressAndRelease(Ui("btn_reload", hud.transform), "Reload", uc, 1);
            Button("btn_jump", hud.transform, "Jump", uc, "Jump");
            Button("btn_crouch", hud.transform, "Crouch", uc, "OnClick_crouch");
            Button("btn_dash", hud.transform, "Dash", uc, "OnClick_dash");
            Button("btn_sprint", hud.transform, "Sprint", uc, "OnClick_sprint");
            uc.r.img_dmg = Add<Image>("img_dmg", hud.transform);
            uc.r.img_buff = Add<Image>("img_buff", hud.transform);
            // Both overlays start white at alpha 0, so they show nothing until UiControl changes
            // their colour.
            uc.r.img_dmg.color = uc.r.img_buff.color = new Color(1, 1, 1, 0);
            return uc;
        }

        // A HUD button whose EventTrigger calls btn0Down on press and btn0Up on release with the option index.
        internal static void PressAndRelease(GameObject go, string label, UiControl uc, int optIdx)
        {
            Text("txt_msg", go.transform, label);
            var et = go.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            // Both entries pass the same optIdx, so a release always refers to the option that was
            // pressed.
            foreach (var (type, method) in new[] { (UnityEngine.EventSystems.EventTriggerType.PointerDown, "OnClick_btn0Down"), (UnityEngine.EventSystems.EventTriggerType.PointerUp, "OnClick_btn0Up") })
            {
                var e = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = type };
                e.callback.AddPersistentListener(uc, method, optIdx);
                et.triggers.Add(e);
            }
        }

        /// <summary>
        /// The four arms, the hit mark, the heat bars, the scope and the ammo text are wired into
        /// CrossHair's fields directly.
        /// </summary>
        static void CrossHair(Transform canvas)
        {
            var ch = Add<CrossHair>("CrossHair", canvas);
            var t = ch.transform;
            ch.crossHairT = Ui("T", t).GetComponent<RectTransform>();
            ch.crossHairB = Ui("B", t).GetComponent<RectTransform>();
            ch.crossHairR = Ui("R", t).GetComponent<RectTransform>();
            ch.crossHairL = Ui("L", t).GetComponent<RectTransform>();
            ch.img_hitMark = Add<Image>("img_hitMark", t);
            ch.img_hitMark.color = new Color(1, 0, 0, 0);        // clear until a hit, as CrossHair leaves it after one
            ch.img_heatR = Add<Image>("img_heatR", t);
            ch.img_heatL = Add<Image>("img_heatL", t);
            ch.cr_scope = Ui("scope", t, false).AddComponent<CanvasRenderer>();
            ch.txt_ammo = Text("txt_ammo", t);
            Set(ch, "isOnMasterCanvas", true);
        }

        // The scoreboard (Escape); its Quit disconnects, and GameManager then saves and goes back to the title
        // (GameManager_2dPlatformer does nothing on a disconnect, so its scene has no Quit).
        internal static void PlayerList(Transform canvas, bool quit = true)
        {
            var pl = Add<UiPlayerList>("UiPlayerList", canvas);
            var root = Ui("root", pl.transform);
            Set(pl, "rootGo", root);
            var popup = Ui("popup", root.transform).GetComponent<RectTransform>();
            Set(pl, "popupRt", popup);
            var result = Ui("result", root.transform).GetComponent<RectTransform>();
            Set(pl, "resultRt", result);
            // p_playerList (header plus content) and p_playerLi are templates stored on the
            // UiPlayerList. Their child names are the ones it is given here.
            var list = Ui("p_playerList", popup);
            var header = Add<Image>("header", list.transform).transform;
            Text("txt_factionName", header);
            Add<Image>("img_factionIcon", header);
            Ui("content", list.transform);
            Set(pl, "p_playerList", list);
            var li = Ui("p_playerLi", root.transform);
            Text("txt_name", li.transform); Text("txt_kd", li.transform); Text("txt_record", li.transform);
            Add<Image>("img_faction", li.transform);
            Set(pl, "p_playerLi", li);
            Set(pl, "txt_roomName", Text("txt_roomName", popup));
            Set(pl, "txt_info", Text("txt_info", popup));
            Set(pl, "txt_roomInfo", Text("txt_roomInfo", popup));
            Set(pl, "txt_localRank", Text("txt_localRank", result));
            Set(pl, "txt_rewardGold", Text("txt_rewardGold", result));
            Set(pl, "txt_rewardExp", Text("txt_rewardExp", result));
            Button("btn_close", popup, "Close", pl, "OnClick_close");
            Button("btn_globalRanking", popup, "Ranking", pl, "OnClick_globalRanking");
            if (quit) Button("btn_quit", popup, "Quit", pl, "OnClick_quit");
        }

        static void Inventory(Transform canvas)
        {
            var up = Add<UiPlayer>("UiPlayer", canvas);
            var r = up.r;
            r.root = Ui("root", up.transform, false);
            var rt = r.root.transform;
            // Each string names both the child object and the member of r it is stored in. The
            // texts and scroll views below parent to these roots, so this loop must come first.
            foreach (var n in new[] { "root_others", "root_craft", "root_equiped", "root_equipedSkills", "root_unequiped", "root_journal", "root_stat" })
                Inspector.Set(r, n, Ui(n, rt));
            r.openBtn = Button("btn_openInven", up.transform, "Inventory").gameObject;
            r.closeBtn = Button("btn_closeInven", rt, "Close").gameObject;
            // Close calls ToggleOff with true. Open gets no listener here.
            r.closeBtn.GetComponent<Button>().onClick.AddPersistentListener(up, "ToggleOff", true);
            r.txt_othersName = Text("txt_othersName", r.root_others.transform);
            r.txt_othersGold = Text("txt_othersGold", r.root_others.transform);
            r.txt_playersName = Text("txt_playersName", rt);
            r.txt_playerGold = Text("txt_playerGold", rt);
            r.txt_playerInvenWeight = Text("txt_playerInvenWeight", rt);
            r.txt_playerSkillGold = Text("txt_playerSkillGold", rt);
            r.sr_uiSlotLis = Ui("sr_uiSlotLis", r.root_equiped.transform).AddComponent<ScrollRect>();
            r.root_uiSlotLis = Ui("content", r.sr_uiSlotLis.transform).transform;
            r.sr_uiSkillLis = Ui("sr_uiSkillLis", r.root_equipedSkills.transform).AddComponent<ScrollRect>();
            r.root_uiSkillLis = Ui("content", r.sr_uiSkillLis.transform).transform;
            r.p_slotLi = Add<UiSlotLi>("p_slotLi", rt);
            Set(r.p_slotLi, "txt_slotType", Text("txt_slotType", r.p_slotLi.transform));
            r.p_slotLi.uiSlot = SlotUi("uiSlot", r.p_slotLi.transform);
            // The slot item prefab is built once through Host.Asset, with its icon, quantity,
            // selection mark and an OnClick button.
            r.p_itemSlot = Host.Asset(() =>
            {
                var usi = Add<UiSlotItem>("p_itemSlot");
                Set(usi, "img_icon", Add<Image>("img_icon", usi.transform));
                Set(usi, "txt_quantity", Text("txt_quantity", usi.transform));
                Set(usi, "go_selected", Ui("go_selected", usi.transform, false));
                usi.gameObject.AddComponent<Button>().onClick.AddPersistentListener(usi, "OnClick");
                return usi;
            });
            // The uiSlots keys are 1000 for the unequiped list and 2000 for the others view.
            up.uiSlots[1000] = SlotUi("uiSlot_inventory", r.root_unequiped.transform);
            var detail = Add<UiSlotItemDetail>("UiSlotItemDetail", rt);
            Set(detail, "img_icon", Add<Image>("img_icon", detail.transform));
            foreach (var n in new[] { "txt_name", "txt_description", "txt_stats", "txt_price" }) Set(detail, n, Text(n, detail.transform));
            up.uiSlots[2000] = SlotUi("uiSlot_others", r.root_others.transform);
            // This runs last, once the detail panel and both slots exist.
            InventoryHud.AddTo(up, detail);
        }

        static UiSlot SlotUi(string name, Transform parent)
        {
            var s = Add<UiSlot>(name, parent);
            s.uiSlotItemRoot = Ui("items", s.transform).transform;
            return s;
        }

        static void ShortCuts(Transform canvas)
        {
            var sm = Add<UiShortCutManager>("UiShortCutManager", canvas);
            var right = Ui("rightBtns", sm.transform);
            Set(sm, "rightBtnsRoot", right);
            // Six left buttons take indices 0 to 5 and five right buttons take 6 to 10. For
            // example, right button 0 is btn_shortcut6 and sends 6 to OnClick_shortCut.
            var left = new UiShortCutBtn[6];
            var rights = new UiShortCutBtn[5];
            for (int i = 0; i < 6; i++) left[i] = ShortCut("btn_shortcut" + i, sm.transform, sm, i);
            for (int i = 0; i < 5; i++) rights[i] = ShortCut("btn_shortcut" + (i + 6), right.transform, sm, i + 6);
            Set(sm, "leftBtns", left);
            Set(sm, "rightBtns", rights);
        }

        static UiShortCutBtn ShortCut(string name, Transform parent, UiShortCutManager sm, int idx)
        {
            var b = Add<UiShortCutBtn>(name, parent);
            var t = b.transform;
            Set(b, "img_icon", Add<Image>("img_icon", t));
            Set(b, "img_coolTime", Add<Image>("img_coolTime", t));
            Set(b, "img_disable", Add<Image>("img_disable", t));
            // The selection marks are an array, here with a single entry.
            Set(b, "img_selectedMarks", new[] { Add<Image>("img_selected", t) });
            Set(b, "txt_name", Text("txt_name", t));
            Set(b, "txt_ammo", Text("txt_ammo", t));
            b.gameObject.AddComponent<Button>().onClick.AddPersistentListener(sm, "OnClick_shortCut", idx);
            return b;
        }

        /// <summary>
        /// This mark prefab is shared by the match and the 2D scene, and is built through
        /// Host.Asset.
        /// </summary>
        internal static UiMark MarkPrefab() => Host.Asset(() =>
        {
            var m = Ui("p_uiMark", null).AddComponent<UiMark>();
            var root = Ui("root", m.transform);
            Set(m, "root", root);
            // The order gives typeRoots index 0 to normal and 1 to quest.
            Set(m, "typeRoots", new[] { Ui("normal", root.transform), Ui("quest", root.transform) });
            Set(m, "txt_name", Text("txt_name", root.transform));
            Set(m, "img_hp", Add<Image>("img_hp", root.transform));
            Set(m, "img_hit", Add<Image>("img_hit", root.transform));
            return m;
        });
    }
}
