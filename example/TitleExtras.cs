using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    // Around the match, on the title: the skin shop (SkinChanger and its preview light), the character change
    // (PawnSelector), the ranking and preferences buttons (UiPreference with its three sliders), more owned pawns (a scout,
    // the hovercrafts), more skins in the skin DB, and "0_title_stages": the same title with TitleManagerSimple choosing a
    // stage (UiStageSelect with UiPortalLi rows).
    public static class TitleExtras
    {
        public const string StagesTitle = "0_title_stages";

        public static void Register()
        {
            var skins = Resources.Load<SkinDB>(HumanPrefab.SkinDbPath).skinSets[0].skins;
            skins.Add(Skin("Desert", "사막", 100));
            skins.Add(Skin("Night", "야간", 300));
            // Stage order (idx) and level ranges; a stage past the pawn's stageIdx is locked, the tutorial (1000+) never.
            Stage(MatchScene.DeathMatch, 0, 1, 10);
            Stage(MatchScene.TeamDeathMatch, 1, 5, 20);
            Stage(MatchScene.BattleRoyal, 2, 10, 30);
            Stage(MatchScene.Tutorial, 1000, 1, 1);
            Host.RegisterScene(StagesTitle, () => { TitleScene.Build(); StageSelect(); });
        }

        static Skin Skin(string en, string ko, float price) =>
            new Skin { type = global::Skin.Type.FullBody, name = new JLang.Data(en, ko), price = price, mat = new Material(Shader.Find("Standard")) { name = "human_" + en.ToLower() } };

        static void Stage(string path, int idx, float minLv, float maxLv)
        {
            var st = Resources.Load<Stage>(path);
            st.idx = idx;
            st.allowedLv = new MinMax(minLv, maxLv);
        }

        // The App's ads settings; the user's inspector values: more owned pawns, and the preferences' defaults.
        public static void AddTo(User user)
        {
            var app = user.GetComponent<App>();          // the ads: AdMob banner, interstitial and rewarded video, Unity Ads
            foreach (var f in new[] { "useAdmobBanner", "useAdmobInterstitial", "useAdmobVideo" }) Set(app, f, true);
            Set(app, "unityAdsGameId", "1234567");
            app.isShowBannerOnInvenOpen = true;
            var scout = HumanPrefab.NewPawnS();
            scout.name = "Scout";
            scout.lv = 3;
            user.s.pawnSs.Add(scout);
            foreach (var path in new[] { Rides.HoverPath, Rides.SpiderPath }) user.s.pawnSs.Add(Rides.HoverS(path));   // the hovercrafts, owned from the first start
            user.s.preferences[Preference.Type.LookSense] = 0.5f;
            user.s.preferences[Preference.Type.LookZoomSense] = 0.5f;
            user.s.preferences[Preference.Type.MoveSense] = 0.5f;
        }

        public static void Build(Transform canvas, TitleManagerSimple title)
        {
            Button("btn_changeSkin", canvas, "Skins", title, "OnClick_changeSkin");
            Button("btn_changeCharacter", canvas, "Character", title, "OnClick_changeCharacter");
            Button("btn_ranking", canvas, "Ranking", title, "OnClick_ranking");
            Add<PawnSelector>("PawnSelector", canvas);
            SkinShop(canvas);
            Preferences(canvas);
        }

        static void SkinShop(Transform canvas)
        {
            var sc = Add<SkinChanger>("SkinChanger", canvas);
            var root = Ui("root", sc.transform);
            Set(sc, "root", root);
            Set(sc, "mainLight", Add<Light>("mainLight", sc.transform));
            Set(sc, "btnGo_applied", Button("btn_applied", root.transform, "Applied").gameObject);
            Set(sc, "btnGo_apply", Button("btn_apply", root.transform, "Apply", sc, "OnClick_apply").gameObject);
            var buy = Button("btn_buy", root.transform, "Buy", sc, "OnClick_buy");
            Text("txt_price", buy.transform);
            Set(sc, "btnGo_buy", buy.gameObject);
            Button("btn_next", root.transform, "Next", sc, "OnClick_next");
            Button("btn_prev", root.transform, "Prev", sc, "OnClick_prev");
            Button("btn_close", root.transform, "Close", sc, "OnClick_toggleOff");
        }

        static void Preferences(Transform canvas)
        {
            var pref = Add<UiPreference>("UiPreference", canvas);
            pref.rootGo = Ui("root", pref.transform, false);
            foreach (Preference.Type t in System.Enum.GetValues(typeof(Preference.Type)))
                pref.slides[t] = Ui("slider_" + t, pref.rootGo.transform).AddComponent<Slider>();
            Button("btn_preferences", canvas, "Preferences", pref, "Toggle");
            var ok = Button("btn_save", pref.rootGo.transform, "Save", pref, "OnClikck_ok");
            ok.onClick.AddPersistentListener(pref, "Toggle");
        }

        // In the match: a trader NPC whose chatter (two talks of a few lines) goes to the chat box.
        public static void Npc()
        {
            var npc = Add<PawnNpc>("npc_trader");
            Add<Animator>("body", npc.transform);
            Set(npc, "fullName", new JLang.Data("Trader", "상인"));
            Set(npc, "initAniName", "Idle");
            Set(npc, "chatType", ChatType.Notice);
            Set(npc, "interval", 4f);
            Set(npc, "msgss", new List<List<JLang.Data>> {
                new List<JLang.Data> { new JLang.Data("Fresh ammo here!", "탄약 있어요!"), new JLang.Data("Cheap!", "싸요!") },
                new List<JLang.Data> { new JLang.Data("Stay out of the storm.", "폭풍을 피하세요.") } });
        }

        // The stage-select title: TitleManagerSimple of type SelectStage, the faction icons the rows show, UiStageSelect.
        static void StageSelect()
        {
            var title = Object.FindObjectOfType<TitleManagerSimple>();
            Set(title, "type", TitleManagerSimple.Type.SelectStage);
            var canvas = title.transform.parent;
            var fm = Add<FactionManager>("FactionManager");
            foreach (var f in new[] { Faction.A, Faction.R, Faction.H })
                fm.factionInfos.Add(new FactionInfo { faction = f, title = new JLang.Data(f.ToString(), f.ToString()), icon = new Sprite { name = "icon_" + f } });
            var ss = Add<UiStageSelect>("UiStageSelect", canvas);
            var root = Ui("root", ss.transform);
            Set(ss, "root", root);
            Set(ss, "root_portalLis", Ui("content", root.transform).transform);
            Set(ss, "p_portalLi", PortalLi());
            Button("btn_close", root.transform, "Close", ss, "ToggleOff");
        }

        // A stage row: its button (entering the stage, labelled with the title) and the lock laid over it, the level range,
        // the room and player counts, the quest mark and the faction icons.
        static UiPortalLi PortalLi() => Asset(() =>
        {
            var li = Ui("p_portalLi", null).AddComponent<UiPortalLi>();
            var t = li.transform;
            var enter = Button("btn_enter", t, "", li, "OnClick_enterDestination");
            li.txt_title = enter.GetComponentInChildren<Text>();
            li.img_lock = Add<Image>("img_lock", t);
            ((RectTransform)enter.transform).sizeDelta = li.img_lock.rectTransform.sizeDelta = new Vector2(600, 80);
            li.txt_lv = Text("txt_lv", t);
            li.txt_roomCnt = Text("txt_roomCnt", t);
            li.txt_playerCnt = Text("txt_playerCnt", t);
            li.img_hasQuest = Add<Image>("img_hasQuest", t);
            li.emptyFactionIcons = new[] { Add<Image>("faction0", t, false), Add<Image>("faction1", t, false), Add<Image>("faction2", t, false) };
            li.emptyThingTypeIcons = new Image[0];
            return li;
        });
    }
}
