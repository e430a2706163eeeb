/*
 * Registers the match scene and its four stage prefabs, then builds the scene when asked. Register
 * passes Build to the host under the scene name and fills Stages through StagePrefab. StagePrefab
 * makes each stage through NewStage and gives it the factions, spawn roots, floor and extras its
 * mode calls for, then adds it as a resource under its path. Build lays out the camera, the event
 * system, the GameManager with its battle royal timings, SceneBase with its child roots and safety
 * zone, and a free camera with a next-player button.
 */
using System.Collections.Generic;
using UnityEngine;
using static Example.Build;

namespace Example
{
    // "1_match": the 3D match scene (GameManager, SceneBase, Jui) and the stage prefabs it instantiates from Resources.
    public static class MatchScene
    {
        public const string Name = "1_match";
        public const string DeathMatch = "Stages/DeathMatch", TeamDeathMatch = "Stages/TeamDeathMatch", Tutorial = "Stages/Tutorial", BattleRoyal = "Stages/BattleRoyal";
        /// <summary>
        /// Register clears this list before adding, so calling Register again still leaves the four
        /// stages once each rather than eight.
        /// </summary>
        public static readonly List<Stage> Stages = new List<Stage>();

        public static void Register()
        {
            // Build is passed here, not run.
            Host.RegisterScene(Name, Build);
            Stages.Clear();
            Stages.Add(StagePrefab(DeathMatch, "Death match", Stage.Mode.DeathMatch));
            Stages.Add(StagePrefab(TeamDeathMatch, "Team death match", Stage.Mode.TeamDeathMatch));
            Stages.Add(StagePrefab(Tutorial, "Tutorial", Stage.Mode.Tutorial));
            Stages.Add(StagePrefab(BattleRoyal, "Battle royal", Stage.Mode.BattleRoyal));
        }

        public static void Build()
        {
            Interactables.AddToJui(TitleScene.JuiCanvas());
            var cam = Add<Camera>("SceneCam");
            EventSystem();
            // The PhotonView and the GameManager share one object. MatchHud.Build gets this
            // manager before its battle royal timings are filled in below.
            var gm = Go("GameManager").AddComponent<PhotonView>().gameObject.AddComponent<GameManager>();
            MatchHud.Build(gm);
            Effects.AddToMatch();
            TitleExtras.Npc();
            // The battle royal round: waiting, ready, playing, finish (seconds each).
            gm.stateInfos[Stage.Mode.BattleRoyal] = new List<GameManager.StateInfo> {
                new GameManager.StateInfo { state = GameManager.State.Waiting, duration = 5 },
                new GameManager.StateInfo { state = GameManager.State.Ready, duration = 10 },
                new GameManager.StateInfo { state = GameManager.State.Playing, duration = 110 },
                new GameManager.StateInfo { state = GameManager.State.Finish, duration = 15 } };
            var sb = Go("SceneBase").AddComponent<PhotonView>().gameObject.AddComponent<SceneBase>();
            sb.sceneCam = cam;
            // Set takes the target field's name as a string. The spawn center, screen and actor
            // root are made as children of SceneBase.
            Set(sb, "spawnCenter", Go("spawnCenter", sb.transform).transform);
            Set(sb, "screen", Go("screen", sb.transform).transform);
            Set(sb, "sceneActorsRoot", Go("sceneActors", sb.transform).transform);
            var zone = Add<SaftyZone>("SaftyZone");
            // FindObjectOfType searches only objects already in the scene, so a UiCompass must
            // exist by this line; if there is none, null is passed on.
            Set(zone, "uiCompass", Object.FindObjectOfType<UiCompass>());
            Set(sb, "saftyZone", zone);
            var freeCam = Add<FreeCam>("FreeCam");
            var freeCamera = Add<Camera>("freeCamera", freeCam.transform).transform;
            Set(freeCam, "camTr", freeCamera);
            // The button calls OnClick_showNextPlayer on the free camera by name, and its canvas
            // hangs under the free camera.
            Button("btn_nextPlayer", Ui("FreeCamCanvas", freeCamera).transform, "Next player", freeCam, "OnClick_showNextPlayer");
            sb.sound_bgm = new Stage.Sound { aClip = Clip("bgm_match"), vol = 0.5f };
            sb.sound_ambient = new Stage.Sound { aClip = Clip("ambient_wind"), vol = 0.3f };
        }

        // A Stage on an object of its name, for the scene sceneName, at its Resources path.
        public static Stage NewStage(string name, Stage.Mode mode, string path, string sceneName, JLang.Data title)
        {
            var st = Add<Stage>(name);
            st.name = name; st.mode = mode; st.path = path; st.sceneName = sceneName; st.title = title;
            return st;
        }

        // A stage prefab with its spawn roots per faction, registered at its Resources path.
        public static Stage StagePrefab(string path, string title, Stage.Mode mode) => Asset(() =>
        {
            // The object name is the part after the first slash, so "Stages/BattleRoyal" gives
            // "BattleRoyal". A path with no slash keeps all of it, because IndexOf returns -1 and
            // -1 + 1 is 0. The title is the same text in both languages.
            var st = NewStage(path.Substring(path.IndexOf('/') + 1), mode, path, Name, new JLang.Data(title, title));
            // Clip names are built from the object name, so the death match stage uses
            // "bgm_DeathMatch" and "ambient_DeathMatch".
            st.sound_bgm = new Stage.Sound { aClip = Clip("bgm_" + st.name), vol = 0.5f };
            st.sound_ambient = new Stage.Sound { aClip = Clip("ambient_" + st.name), vol = 0.3f };
            // Death match allows only H and Tutorial only A. Team death match and battle royal
            // allow A and R.
            st.allowedFactions = mode == Stage.Mode.DeathMatch ? new List<Faction> { Faction.H } : mode == Stage.Mode.Tutorial ? new List<Faction> { Faction.A } : new List<Faction> { Faction.A, Faction.R };
            foreach (var f in new[] { Faction.A, Faction.R, Faction.H })
            {
                var root = Go("spawn_" + f, st.transform).transform;
                // Each root sits on x at ten times its faction's enum value. Roots are made for
                // all three factions whatever the allowed list says.
                root.localPosition = new Vector3((int)f * 10, 0, 0);
                st.spawnRoots[f] = new[] { root };
            }
            var floor = Go("floor", st.transform).AddComponent<BoxCollider>();
            // The floor is 200 by 200 with its center half a unit down, so its top face is at y =
            // 0 (−0.5 + 0.5).
            floor.size = new Vector3(200, 1, 200);
            floor.center = new Vector3(0, -0.5f, 0);
            if (mode == Stage.Mode.BattleRoyal)
            {
                var seeder = Add<SceneReseter>("SceneReseter", st.transform, false);
                Set(seeder, "thingInfos", new List<ThingInfo> { new ThingInfo { thing = HumanPrefab.Hand, quantity = 2, quantityDivide = 1 } });
                Set(st, "sceneReseter", seeder);
                for (int i = 0; i < 2; i++)
                {
                    var box = Add<Container>("box" + i, st.transform).transform;
                    // The two boxes sit at x 5 and x 10, both at z 5.
                    box.localPosition = new Vector3(5 + i * 5, 0, 5);
                    Shop.Counter("interact", box, Vector3.zero, UiPlayer.Type.Safe);     // the wood box: Interact opens its Safe view
                }
            }
            // Tutorial and battle royal both reset slot items, handing out one Hand for UI slot 0
            // and button 0.
            if (mode == Stage.Mode.Tutorial || mode == Stage.Mode.BattleRoyal)
            {
                var reseter = Add<SlotItemReseter>("SlotItemReseter", st.transform, false);
                Set(reseter, "infos", new List<SlotItemReseter.Info> { new SlotItemReseter.Info { si = HumanPrefab.Hand, qunatity = 1, uiSlotIdx = 0, btnIdx = 0 } });
                Set(st, "siReseter", reseter);
            }
            Interactables.AddTo(st);
            Effects.AddToStage(st);
            // Playground, Shop and Rides go on death match only, while Interactables, Effects and
            // Bots go on every stage.
            if (mode == Stage.Mode.DeathMatch) Playground.AddTo(st);
            if (mode == Stage.Mode.DeathMatch) Shop.AddTo(st);
            if (mode == Stage.Mode.DeathMatch) Rides.AddTo(st);
            Bots.AddTo(st);
            Host.AddResource(path, st.gameObject);
            return st;
        });
    }
}
