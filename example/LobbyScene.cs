using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    // "2_lobby": the match scene's managers (a Lobby stage is a room where the player's pawn spawns) with the lobby's own:
    // LobbyManager showing the rides shop pawn's rides one at a time, its buttons, the single and multi portals and the
    // stage list they open (UiStageSelect with UiPortalLi rows). The lobby stage ("Stages/Lobby") is listed with the others.
    public static class LobbyScene
    {
        public const string Name = "2_lobby", Path = "Stages/Lobby";

        public static void Register()
        {
            Host.RegisterScene(Name, Build);
            var lobby = MatchScene.StagePrefab(Path, "Lobby", Stage.Mode.Lobby);
            lobby.sceneName = Name;
            MatchScene.Stages.Add(lobby);
            lobby.allowedLv = new MinMax(1, 99);                         // the other stages' order and levels: TitleExtras
            lobby.spawnRoots[Faction.A][0].localPosition = new Vector3(0, 0, -12);   // the pawn stands before the showroom ride at the origin
        }

        static void Build()
        {
            MatchScene.Build();
            var canvas = Ui("LobbyCanvas", null).transform;
            var lm = Add<LobbyManager>("LobbyManager", canvas);
            lm.uiPlayer = Object.FindObjectOfType<UiPlayer>();
            lm.pawn_thingsShop = Shop("pawn_thingsShop", new List<RideS>());
            lm.pawn_ridesShop = Shop("pawn_ridesShop", new List<RideS> { Rides.S(Rides.CarPath, 200), Rides.S(Rides.FlightPath, 100) });
            Set(lm, "camTr", Add<Camera>("LobbyCam").transform);
            var all = new List<Stage>();
            foreach (var p in new[] { MatchScene.DeathMatch, MatchScene.TeamDeathMatch, MatchScene.BattleRoyal }) all.Add(Resources.Load<Stage>(p));
            lm.portal_single = Portal("portal_single", new List<Stage> { all[0] });
            lm.portal_multi = Portal("portal_multi", all);
            foreach (var (label, method) in new[] { ("Next ride", "OnClick_nextRide"), ("Prev ride", "OnClick_prevRide"), ("Ride detail", "OnClick_showRideDetail"),
                ("Things shop", "OnClick_thingsShop"), ("Rides shop", "OnClick_rideShop"), ("Pawns shop", "OnClick_pawnsShop"), ("Upgrade", "OnClick_upgrade"),
                ("Single", "OnClick_single"), ("Multi", "OnClcik_multi") })
                Button("btn_" + method, canvas, label, lm, method);
            StageSelect(canvas);
        }

        static Pawn Shop(string name, List<RideS> rides)
        {
            var p = Add<Pawn>(name);
            p.s = new PawnS { name = name, path = "", rideSs = rides, thingSs = new List<SlotItemS>(), statSs = new List<StatS>() };
            p.slots = new List<Slot>();
            return p;
        }

        static Portal Portal(string name, List<Stage> stages)
        {
            var p = Add<Portal>(name);
            p.stages = stages;
            p.interactions = new List<Interaction>();
            return p;
        }

        // The stage list: a row a stage with its title, level range, room and player counts, quest mark, lock and icons.
        static void StageSelect(Transform canvas)
        {
            var ss = Add<UiStageSelect>("UiStageSelect", canvas);
            var root = Ui("root", ss.transform);
            Set(ss, "root", root);
            Set(ss, "root_portalLis", Ui("content", root.transform).transform);
            Set(ss, "p_portalLi", Asset(() =>
            {
                var li = Ui("p_portalLi", null).AddComponent<UiPortalLi>();
                var t = li.transform;
                li.txt_title = Text("txt_title", t);
                li.gameObject.AddComponent<Button>().onClick.AddPersistentListener(li, "OnClick_enterDestination");
                li.txt_lv = Text("txt_lv", t);
                li.txt_roomCnt = Text("txt_roomCnt", t);
                li.txt_playerCnt = Text("txt_playerCnt", t);
                li.img_hasQuest = Add<Image>("img_hasQuest", t);
                li.img_lock = Add<Image>("img_lock", t);
                li.emptyFactionIcons = new[] { Add<Image>("img_faction0", t, false), Add<Image>("img_faction1", t, false) };
                li.emptyThingTypeIcons = new Image[0];
                return li;
            }));
        }
    }
}
