using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    // "2_race": the 2D side-scroller race. GameManager_2dSideScrollerRacing loads its stage from Resources by testStageIdx,
    // the waiting room (UiWaiting: the start slots, the countdown, the master's start button), the mini ranking
    // (UiRaceRankingMini), the match HUD (the local input driver, scoreboard, chat); the ride prefab the player races.
    public static class RaceScene
    {
        public const string Name = "2_race", Path = "Stages/Race", RidePath = "Rides/Bike";
        public const int StageIdx = 3;

        public static void Register()
        {
            Host.RegisterScene(Name, Build);
            Host.AddResource(RidePath, Ride().gameObject);
            MatchScene.Stages.Add(StagePrefab());
        }

        // The player's ride in their pawn's data, which SpawnLocalCtrl takes for a race.
        public static void AddTo(PawnS pawnS) => pawnS.rideSs.Add(NewRideS());

        static RideS NewRideS() => new RideS
        {
            path = RidePath, lv = 1, capacity = 1,
            stats = new List<StatS> { new StatS { t = StatType.Hp, c = 100, m = 100 } },
            thingSs = new List<SlotItemS>(), buffSs = new List<BuffS>(),
        };

        static void Build()
        {
            TitleScene.JuiCanvas();
            EventSystem();
            var gm = Go("GameManager").AddComponent<PhotonView>().gameObject.AddComponent<GameManager_2dSideScrollerRacing>();
            Set(gm, "testStageIdx", StageIdx);
            MatchHud.Build(gm);
            var canvas = Ui("RaceCanvas", null).transform;
            Waiting(canvas);
            Ranking(canvas);
            var clear = Add<UiStageClear>("UiStageClear", canvas, false);     // the record list, once a rider has finished
            Set(clear, "panel", Ui("panel", clear.transform));
            Set(clear, "txt_records", Text("txt_records", clear.transform.Find("panel")));
            clear.gameObject.SetActive(true);
        }

        // The waiting room: its own camera, the stage title, the countdown, the start button (hidden until the master may
        // start) and one list item a player, side by side on the start line (one a lane); a ride is put at its item's "root".
        static void Waiting(Transform canvas)
        {
            var w = Add<UiWaiting>("UiWaiting", canvas);
            Set(w, "cam", Add<Camera>("waitingCam", w.transform));
            var root = Ui("uiRoot", w.transform).transform;
            Set(w, "uiRoot", root);
            Set(w, "txt_stageTitle", Text("txt_stageTitle", root));
            Set(w, "txt_waitingState", Text("txt_waitingState", root));
            Set(w, "btnGo_forceStart", Button("btn_forceStart", root, "Start", w, "OnClick_forceGameStart").gameObject);
            var slots = Ui("root_playerLIs", root);
            slots.transform.position = new Vector3(1, 0.5f, 0);
            slots.transform.rotation = Quaternion.Euler(0, 90, 0);       // the start line across the track: facing down it (+x)
            slots.transform.localScale = Vector3.one * 0.03f;          // 100 wide items: one lane every 3 m
            slots.AddComponent<HorizontalLayoutGroup>();
            Set(w, "root_playerLIs", slots.transform);
            var li = Ui("p_playerLI", root);
            Go("root", li.transform);
            Set(w, "playerLIP", li);
        }

        // The mini ranking: a row a rider with its name (Awake reads the wiring, so it is made inactive and wired first).
        static void Ranking(Transform canvas)
        {
            var rk = Add<UiRaceRankingMini>("UiRaceRankingMini", canvas, false);
            Set(rk, "liRoot", Ui("liRoot", rk.transform).transform);
            var li = Ui("p_rankLi", rk.transform);
            Text("txt_name", li.transform);
            Set(rk, "pLi", li);
            rk.gameObject.SetActive(true);
        }

        // The race stage: a long straight track along +x, four lanes wide, its finish (the last checkpoint) at x 900 and a
        // wall at its end (x 990) that stops a ride.
        static Stage StagePrefab() => Asset(() =>
        {
            var st = MatchScene.NewStage("Race", Stage.Mode.Race, Path, Name, new JLang.Data("Hill race", "언덕 레이스"));
            st.idx = StageIdx;
            st.maxPlayerCnt = 4;
            st.allowedFactions = new List<Faction> { Faction.A };
            st.allowedLv = new MinMax(1, 10);
            Interactables.AddTo(st);                                       // its QuestManager and ResourceManager
            st.sound_bgm = new Stage.Sound { aClip = Clip("bgm_race"), vol = 0.5f };
            st.sound_ambient = new Stage.Sound { aClip = Clip("ambient_race"), vol = 0.3f };
            var track = Go("track", st.transform).AddComponent<BoxCollider>();
            track.size = new Vector3(1000, 1, 20);
            track.center = new Vector3(490, -0.5f, -5);
            st.checkPoints.Add(Go("finish", st.transform).transform);
            st.checkPoints[0].localPosition = new Vector3(900, 0, 0);
            var wall = Go("wall_end", st.transform).AddComponent<BoxCollider>();
            wall.size = new Vector3(10, 10, 20);
            wall.center = new Vector3(995, 4.5f, -5);
            Host.AddResource(Path, st.gameObject);
            return st;
        });

        // The ride: a car driven along its forward axis by the local input (RideCar), synced (RideCarNet), shown in the player list.
        static RideCar Ride() => Asset(() =>
        {
            var go = Go("Bike");
            go.AddComponent<PhotonView>();
            var rg = go.AddComponent<Rigidbody>();
            rg.mass = 100;
            go.AddComponent<BoxCollider>().size = Vector3.one;
            go.AddComponent<RideCarNet>();                                 // its position to the other clients
            var body = Add<BodyFlight>("body", go.transform);
            body.tr = body.transform;
            Add<UiMarkController>("mark", go.transform);                   // its mark and its row in the scoreboard
            var ride = go.AddComponent<RideCar>();
            ride.path = RidePath;
            ride.isExposeInPlayerList = true;
            ride.body = body;
            ride.aSource = go.AddComponent<AudioSource>();
            ride.s = NewRideS();
            ride.fullName = new JLang.Data("Bike", "바이크");
            return ride;
        });
    }
}
