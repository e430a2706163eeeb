/*
 * Connects a 2D platformer scene to Photon, puts the local player into a room, and then hands
 * control to the pawn selector. Start refreshes the gold UI first. If the client is already in the
 * lobby, it waits for the scene to finish loading and then either creates a new room tagged with
 * stage, mode and version, or joins the room name held by SceneControl. Otherwise it starts a
 * fresh connection with auto-join lobby on. OnJoinedRoom starts the background music, publishes
 * the player's nickname, level and zeroed kill/death counts, and opens the selector, which does
 * the spawning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon;
using ExitGames.Client.Photon;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

public class GameManager_2dPlatformer : GameManager {
  [System.Serializable]
  public class Sound {
    public AudioClip jump;
    public AudioClip hit;
    public AudioClip land;
    public AudioClip swordSlash;
    public AudioClip swordHit;
    public AudioClip throwMelee;
  }
  public Sound sound;
  /// <summary>
  /// Particle prefab transforms for landing and sword impacts, assigned in the inspector.
  /// </summary>
  [System.Serializable]
  public class Ptc {
    public Transform land;
    public Transform impact_sword;
  }
  public Ptc ptc;

  [SerializeField]
  private PawnSelector_2d pawnSelector;

  protected override IEnumerator Start() {
    if (UiGold.ins) { UiGold.ins.UpdateUI(User.ins.csd.gold); }
    if (PhotonNetwork.insideLobby) {
      // Room properties below read SceneControl.ins.stage, so this waits one frame at a time until
      // the scene load is complete.
      while (!SceneControl.ins.isSceneLoadComplete) { yield return null; }
      
      // An empty stored room name means no room was picked from the lobby, so a new room is
      // created.
      if(SceneControl.ins.photonRoomName == string.Empty) {
        SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Creating a game room...", "게임룸을 생성중입니다."));
        // Listing the three keys in CustomRoomPropertiesForLobby makes stage, mode and version
        // visible in lobby room lists without joining.
        RoomOptions roomOptions =
          new RoomOptions () { MaxPlayers = 10, CustomRoomProperties = new ExitGames.Client.Photon.Hashtable { { "stage", SceneControl.ins.stage.name }, { "mode", (int)SceneControl.ins.stage.mode },  { "version", App.ins.version } }, CustomRoomPropertiesForLobby = new string[3] { "stage", "mode", "version" }, IsVisible = true, IsOpen = true };
        // The room name is a random float between 0 and 9999999 turned into a string.
        PhotonNetwork.CreateRoom(Random.Range(0f, 9999999f).ToString(), roomOptions, TypedLobby.Default);
      } else {
        PhotonNetwork.JoinRoom(SceneControl.ins.photonRoomName);
      }
    } else {
      // 이곳에 입장
      PhotonNetwork.autoJoinLobby = true;
      // "0.9" is passed as the Photon game version, so only clients with the same string see each
      // other.
      PhotonNetwork.ConnectUsingSettings("0.9");
      SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Connecting...", "접속중..."));
    }
  }

  protected override void OnJoinedRoom() {
    SceneControl.ins.ToggleLodingUiMini(false, string.Empty);
    // 배경음 재생
    SceneControl.ins.r.aSources_bgm[0].clip = Stage.ins.sound_bgm.aClip;
    SceneControl.ins.r.aSources_bgm[0].volume = Stage.ins.sound_bgm.vol;
    SceneControl.ins.r.aSources_bgm[0].volume = 0.2f;
    SceneControl.ins.r.aSources_bgm[0].Play();
    PhotonNetwork.player.NickName = User.ins.csd.nick;
    // Kills and deaths are reset to 0 on every room join.
    PhotonNetwork.player.SetCustomProperties(
      new ExitGames.Client.Photon.Hashtable { 
        { "lv", User.ins.csd.lv },
        { "kills", 0 }, 
        { "deaths", 0 }
      }
    );

    // No pawn is spawned here; spawning waits for the select button in PawnSelector_2d.
    pawnSelector.Toggle(true);
  }
  

  public override void OnDisconnectedFromPhoton() {
  }
}
