/*
 * Builds the title scene: the long-lived App object, Jui's popups, a camera and event system, then
 * a canvas with the gold and profile panels and TitleManagerSimple. Private fields are wired by
 * name through Set before Effects and TitleExtras add their buttons. Persistent fills User's pawns
 * and copies SceneControl's stage list from MatchScene.Stages, so stages must be registered before
 * Build runs. The stage-select title reuses Build and then switches the same TitleManagerSimple to
 * another type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    // "0_title": the persistent App root (App, User, AdRewardManager, SceneControl), Jui's popups, the profile and gold panels,
    // and TitleManagerSimple choosing the game mode.
    public static class TitleScene
    {
        public const string Name = "0_title";

        public static void Build()
        {
            Persistent();
            JuiCanvas();
            var cam = Add<Camera>("Camera");
            EventSystem();

            var canvas = Ui("Canvas", null).transform;
            var gold = Add<UiGold>("UiGold", canvas);
            Set(gold, "txt_gold", Text("txt_gold", gold.transform));
            var profile = Add<UiUserProfile>("UiUserProfile", canvas);
            Set(profile, "txt_nick", Text("txt_nick", profile.transform));
            Set(profile, "txt_lv", Text("txt_lv", profile.transform));

            var title = Add<TitleManagerSimple>("TitleManager", canvas);
            Set(title, "type", TitleManagerSimple.Type.SelectGameMode);
            Set(title, "camGo", cam.gameObject);
            Set(title, "txt_title", Text("txt_title", canvas));
            Set(title, "txt_version", Text("txt_version", canvas));
            Set(title, "txt_connectState", Text("txt_connectState", canvas));
            var autoConnect = Group("rt_autoConnectPopup", canvas, true);
            Set(title, "rt_autoConnectPopup", autoConnect.GetComponent<RectTransform>());
            Set(title, "ac_bgm", Clip("bgm_title"));
            // Loaded from Resources by path, so the tutorial stage must already have been added as
            // a resource.
            Set(title, "tutoStage", Resources.Load<Stage>(MatchScene.Tutorial));
            Button("btn_quickStart", canvas, "Quick start", title, "OnClick_quickStart");
            Button("btn_tutorial", canvas, "Tutorial", title, "OnClick_tutorial");
            // Added after TitleManagerSimple is wired, because TitleExtras.Build takes it as the
            // target of its buttons.
            Effects.AddToTitle(canvas);
            TitleExtras.Build(canvas, title);
        }

        // App, User and SceneControl live on one object that outlives the scene (User.Awake keeps it).
        static void Persistent()
        {
            var root = Go("App");
            var app = root.AddComponent<App>();
            app.gameName = "Battle Royale";
            app.version = 1.0f;
            // The three stage resource paths: battle royale, race and 2D platformer.
            app.stagePaths = new[] { MatchScene.BattleRoyal, RaceScene.Path, Platformer2DScene.StagePath };
            var user = root.AddComponent<User>();
            user.locale = Locale.en;
            // The human pawn must be pawnSs[0], because the weapons, items and race ride below are
            // all added to index 0.
            user.s.pawnSs.Add(HumanPrefab.NewPawnS());
            Weapons.AddTo(user.s.pawnSs[0]);
            Items.AddTo(user.s.pawnSs[0]);
            // Reads App from the same object, so it must come after App and User are added; it
            // also appends the scout and hovercrafts ahead of the platformer pawn.
            TitleExtras.AddTo(user);
            RaceScene.AddTo(user.s.pawnSs[0]);
            user.s.pawnSs.Add(Platformer2DScene.FreePawnS());
            var ad = root.AddComponent<AdRewardManager>();
            // A rewarded ad boosts Hp by a factor of 1.2.
            Set(ad, "statBoostTargets", new Dictionary<StatType, float> { { StatType.Hp, 1.2f } });

            var sc = root.AddComponent<SceneControl>();
            // One StageInfo is made per registered stage, copying its path, name, scene name and
            // mode; the platformer's info is added after them.
            foreach (var st in MatchScene.Stages)
                sc.stageInfos.Add(new SceneControl.StageInfo { path = st.path, name = st.name, sceneName = st.sceneName, mode = st.mode });
            sc.stageInfos.Add(Platformer2DScene.Info);
            sc.r.aSources_bgm = new[] { Audio("bgm", root.transform) };
            sc.r.aSources_ambient = new[] { Audio("ambient", root.transform) };
            var ui = Ui("SceneControlCanvas", root.transform).transform;
            // The fade screen and loading panel start inactive.
            sc.r.go_fadeScreen = Add<Image>("img_fadeScreen", ui, false).gameObject;
            sc.r.go_loadingUiMini = Ui("loadingUiMini", ui, false);
            sc.r.txt_loadingUiMini = Text("txt_loading", sc.r.go_loadingUiMini.transform);
        }

        // Jui's toast, yes/no, OK, input and select popups, with the names Jui looks up.
        public static Jui JuiCanvas()
        {
            // RaceScene also calls this, so each scene that needs popups builds its own Jui.
            var jui = Add<Jui>("Jui");
            jui.gameObject.AddComponent<AudioSource>();
            var t = jui.transform;
            jui.aClip.error = Clip("error");
            jui.aClip.notice = Clip("notice");
            jui.aClip.typeWriter = Clip("typeWriter");
            // Clips for the countdown numbers 1, 2 and 3.
            jui.aClip.number = new[] { Clip("1"), Clip("2"), Clip("3") };
            jui.aClip.ready = Clip("ready");
            jui.aClip.start = Clip("start");
            var u = jui.ui;

            u.img_screen = Add<Image>("img_screen", t, false);
            u.cg_toast = Group("cg_toast", t);
            Text("txt_toast", u.cg_toast.transform);

            u.cg_yesNoPopup = Group("cg_yesNoPopup", t);
            Text("txt_msg", u.cg_yesNoPopup.transform);
            Button("btn_yes", u.cg_yesNoPopup.transform, "Yes");
            Button("btn_no", u.cg_yesNoPopup.transform, "No");

            u.root_popupOk = Ui("root_popupOk", t, false).transform;
            Text("txt_msg", u.root_popupOk);
            Button("btn_ok", u.root_popupOk, "OK");

            u.root_popupInputField = Ui("root_popupInputField", t, false).transform;
            Text("txt_title", u.root_popupInputField);
            Ui("InputField", u.root_popupInputField).AddComponent<InputField>();
            Button("btn_ok", u.root_popupInputField, "OK");

            // The select popup is nested as rt_select > popup > sr > content, with its title text
            // directly under popup.
            u.rt_select = Ui("rt_select", t).GetComponent<RectTransform>();
            var popup = Ui("popup", u.rt_select).transform;
            Text("txt_title", popup);
            Ui("content", Ui("sr", popup).transform);
            u.p_selectBtn = Button("p_selectBtn", t, "").gameObject;

            u.root_mainMsg = Add<Image>("root_mainMsg", t).transform;
            u.txt_mainMsg = Text("txt_mainMsg", u.root_mainMsg);
            u.txt_subMsg = Text("txt_subMsg", t);
            u.txt_gameMsg = Text("txt_gameMsg", t);
            return jui;
        }
    }
}
