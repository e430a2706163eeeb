/*
 * Runs a multiplayer side-scrolling race on Photon. Start connects, or creates or joins a room,
 * following the same lobby logic as the platformer manager. It also shows the waiting UI and, when
 * the scene has no Stage, instantiates a test stage chosen by index. Once in a room, the local
 * rider is spawned straight away in faction A. Each frame, Update checks whether that rider has
 * passed the last checkpoint and, only once, sends its elapsed Photon time to the master client as
 * a JSON record.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Photon;
using ExitGames.Client.Photon;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

public class GameManager_2dSideScrollerRacing : GameManager {
  [SerializeField]
  private CamControl_2dPlatformer cam;
  /// <summary>
  /// Used only on a direct start with no Stage present; it must match some Stage.idx among the
  /// Resources assets, or Find yields null.
  /// </summary>
  [SerializeField]
  private int testStageIdx;

  protected override IEnumerator Start() {
    if (UiGold.ins) { UiGold.ins.UpdateUI(User.ins.csd.gold); }
    if (PhotonNetwork.insideLobby) {
      while (!SceneControl.ins.isSceneLoadComplete) { yield return null; }
      // The waiting UI is shown here before the room exists and again in OnJoinedRoom.
      UiWaiting.ins.ToggleOn(Stage.ins);
      
      if(SceneControl.ins.photonRoomName == string.Empty) {
        SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Creating a game room...", "게임룸을 생성중입니다."));
        RoomOptions roomOptions =
          new RoomOptions () { MaxPlayers = 10, CustomRoomProperties = new ExitGames.Client.Photon.Hashtable { { "stage", SceneControl.ins.stage.name }, { "mode", (int)SceneControl.ins.stage.mode },  { "version", App.ins.version } }, CustomRoomPropertiesForLobby = new string[3] { "stage", "mode", "version" }, IsVisible = true, IsOpen = true };
        PhotonNetwork.CreateRoom(Random.Range(0f, 9999999f).ToString(), roomOptions, TypedLobby.Default);
      } else {
        print(SceneControl.ins.photonRoomName);
        PhotonNetwork.JoinRoom(SceneControl.ins.photonRoomName);
      }
    } else {
      // 이곳에 입장
      if (!Stage.ins) {
        var _stage = Resources.LoadAll<Stage>(string.Empty).ToList().Find(x => x.idx == testStageIdx);
        Instantiate(_stage);
      }
      PhotonNetwork.autoJoinLobby = true;
      // The test flag appends "_test" to the game version, which keeps test clients in a separate
      // pool from clients on the plain game name.
      if (App.ins.isUsePhotonServerAsTest) {
        PhotonNetwork.ConnectUsingSettings(App.ins.gameName + "_test");
      } else {
        PhotonNetwork.ConnectUsingSettings(App.ins.gameName);
      }
      SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Connecting...", "접속중..."));
    }
  }

  float t_update;
  /// <summary>
  /// Set on the first crossing of the finish so the record RPC goes out a single time per run.
  /// </summary>
  bool isFinished;
  protected override void Update() {
    base.Update();
    // 결승선(마지막 체크포인트)을 지난 로컬 라이더는 출발부터의 시간을 한 번 기록한다
    if (state == State.Playing && !isFinished && localCtrl && Stage.ins.checkPoints.Count > 0
      && localCtrl.tr.position.x >= Stage.ins.checkPoints[Stage.ins.checkPoints.Count - 1].position.x) {
      isFinished = true;
      // The record goes only to the master client and carries this player's Photon ID and the
      // current photonT as its time.
      pView.RPC("Rpc_registRecord", PhotonTargets.MasterClient, Newtonsoft.Json.JsonConvert.SerializeObject(new Record { ownerPId = PhotonNetwork.player.ID, record = photonT }));
    }
    t_update += Time.deltaTime;
    if (t_update > 0.5f) {
      t_update = 0f;
    }
  }

  protected override void OnJoinedRoom() {
    ChatManager.ins.AddMsg("System : ", JLang.Get("Game room connected. ", "접속완료"), ChatType.System);
    SceneControl.ins.ToggleLodingUiMini(false, string.Empty);
    // 배경음 재생
    SceneControl.ins.r.aSources_bgm[0].clip = Stage.ins.sound_bgm.aClip;
    SceneControl.ins.r.aSources_bgm[0].volume = 0.5f;
    SceneControl.ins.r.aSources_bgm[0].Play();
    PhotonNetwork.player.SetCustomProperties(
      new ExitGames.Client.Photon.Hashtable { 
        { "lv", User.ins.csd.lv },
        { "kills", 0 }, 
        { "deaths", 0 }
      }
    );

    UiWaiting.ins.ToggleOn(Stage.ins);

    // Unlike the platformer, there is no pawn selection step; every local rider spawns in faction
    // A.
    SpawnLocalCtrl(Faction.A);
  }

  /// <summary>
  /// Rewrites the title of every Stage asset in Resources as idx + 1, so a stage with idx 0 becomes
  /// "Stage 1" / "스테이지 1"; nothing else is changed.
  /// </summary>
  public void UpdateStageTitleAndSpawnRoot() {
    Stage[] stages = Resources.LoadAll<Stage>(string.Empty);
    for (int i = 0; i < stages.Length; i++) {
      stages[i].title = new JLang.Data() { en = "Stage " + (stages[i].idx + 1), ko = "스테이지 " + (stages[i].idx + 1) };
    }
  }
}
