/*
 * Runs the title screen from launch to scene change. Awake picks offline or online Photon mode
 * from network reachability, and Start remaps the stored best region, waits a second, then sets
 * title, version, music and gold/profile UI. Once a nickname exists, from save or from the popup
 * chain, ConnectToServer runs; offline it calls OnJoinedLobby directly. OnJoinedLobby then shows
 * the mode popup, stage list or auto-connect panel according to type. Every start button and
 * selection ends in IEnum_tryConnectToGameRoom, which isGameStarted lets run once, polls the room
 * list for up to five seconds and then loads a scene or asks for an update.
 */
#pragma warning disable 0414

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using Photon;
using static HudActorStatus;
using Sirenix.OdinInspector;
using UnityEngine.Advertisements;

public class TitleManagerSimple : MonoBehaviour {

    /// <summary>
    /// Chooses what OnJoinedLobby shows and what a click does in Update; SelectStage also makes
    /// Start load the stage assets.
    /// </summary>
    [SerializeField] Type type;

    [SerializeField] GameObject camGo;

    [SerializeField] Text txt_title;
    [SerializeField] Text txt_version;
    [SerializeField] Text txt_connectState;
    [SerializeField] RectTransform rt_autoConnectPopup;
    [SerializeField] AudioClip ac_bgm;

    [SerializeField] Stage tutoStage;
    /// <summary>
    /// Set once a nickname is stored or confirmed; until then a click reopens the nickname popup
    /// and no server connection is made.
    /// </summary>
    bool isNicknameSetted;
    /// <summary>
    /// Set by the first room attempt and not cleared here, so later attempts end at once and Update
    /// stops reopening the mode popup.
    /// </summary>
    bool isGameStarted;

    /// <summary>
    /// True while the nickname popup chain is open, so Update does not stack a second one; cleared
    /// on cancel, on No and after the final OK.
    /// </summary>
    bool isNicknamePopupShown;
    /// <summary>
    /// Only set for SelectGameMode; Update reactivates it if the player closes it before a game
    /// starts.
    /// </summary>
    GameObject go_modeSelectPopup;

    List<Stage> stages;

    [SerializeField] float bgmVol = 0.3f;

    public enum Type {
        SelectGameMode,
        SelectStage,
        AutoConnect,
        Sandbox,
    }

    void Awake() {
        NetworkReachability networkReachability = Application.internetReachability;

        if (networkReachability == NetworkReachability.NotReachable) {
            // Set before Start runs ConnectToServer, which then skips ConnectUsingSettings and
            // goes straight to OnJoinedLobby.
            PhotonNetwork.offlineMode = true;
            Jui.ins.ShowToast(Jui.Type.Error,
                              JLang.Get("Internet not connected. Proceed in offline mode.", "인터넷이 연결되지 않았습니다. 오프라인 모드로 진행됩니다."),
                              3);
            txt_connectState.text = JLang.Get("Offline mode", "오프라인 모드");
        }
        else {

            if (PhotonNetwork.connected) {
                txt_connectState.text = "Connected";
            }
            else {
                txt_connectState.text = "Not connected";
            }

            PhotonNetwork.offlineMode = false;
        }

        // Stays hidden until OnJoinedLobby slides it in for AutoConnect.
        rt_autoConnectPopup.gameObject.SetActive(false);

    }

    IEnumerator Start() {

        ServerSettings serverSetting = PhotonNetwork.PhotonServerSettings;

        // Rewrites some stored region codes: "kr" or "au" become "jp", "usw", "sa" or "cae" become
        // "us", and "in" becomes "asia". Any other stored value is left as it is.
        switch (PlayerPrefs.GetString("PUNCloudBestRegion")) {
            case "kr":
            case "au":
                PlayerPrefs.SetString("PUNCloudBestRegion", "jp");
                break;
            case "usw":
            case "sa":
            case "cae":
                PlayerPrefs.SetString("PUNCloudBestRegion", "us");
                break;

            case "in":
                PlayerPrefs.SetString("PUNCloudBestRegion", "asia");
                break;



            default:

                break;
        }

        yield return new WaitForSeconds(1);

        App.ins.ToggleBanner(true);
        txt_title.text = App.ins.gameName;
        txt_version.text = "Ver." + App.ins.version;
        // Only the first bgm source is used: it gets this clip and bgmVol (0.3 by default) and
        // starts, and the first ambient source is stopped.
        SceneControl.ins.r.aSources_bgm[0].clip = ac_bgm;
        SceneControl.ins.r.aSources_bgm[0].volume = bgmVol;
        SceneControl.ins.r.aSources_bgm[0].Play();
        SceneControl.ins.r.aSources_ambient[0].Stop();

        if (UiGold.ins) {
            UiGold.ins.UpdateUI(User.ins.csd.gold);
        }

        if (UiUserProfile.ins) {
            UiUserProfile.ins.UpdateUi();
        }

        // On Android with a network, waits frame by frame until App.ins.isTryGooglePlayConnect is
        // true; on other platforms or offline it passes at once.
        while (Application.platform == RuntimePlatform.Android && Application.internetReachability != NetworkReachability.NotReachable && !App.ins.isTryGooglePlayConnect) {
            yield return null;
        }

        App.ins.isTryGooglePlayConnect = true;

        switch (type) {

            case Type.AutoConnect:

                break;

            case Type.SelectStage:
                yield return null;
                // Loaded one frame later; OnJoinedLobby hands this list to UiStageSelect, so it
                // must be filled before the connection completes.
                stages = Resources.LoadAll<Stage>("Stages").ToList();
                break;
        }

        // A null or empty nick opens the popup chain, which connects after confirmation; a saved
        // nick connects at once.
        if (User.ins.csd.nick == null || User.ins.csd.nick == string.Empty) {
            ShowNickNamePopup();
        }
        else {
            isNicknameSetted = true;
            ConnectToServer();
        }
    }


    void Update() {
        // Only clicks that land outside UI elements count.
        if (Input.GetMouseButtonDown(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {

            // Without a nickname, any free click reopens the popup and skips the mode logic below.
            if (!isNicknameSetted && !isNicknamePopupShown) {
                ShowNickNamePopup();
                return;
            }

            switch (type) {
                default:
                    break;

                case Type.SelectStage:

                    // Reopens the stage list only when in the lobby, named, with no popup open and
                    // the list currently off.
                    if (PhotonNetwork.insideLobby && isNicknameSetted && !isNicknamePopupShown && UiStageSelect.ins && !UiStageSelect.ins.isOn) {
                        UiStageSelect.ins.Toggle(true);
                    }
                    break;



            }


            if (!isGameStarted && go_modeSelectPopup && !go_modeSelectPopup.activeSelf) {
                go_modeSelectPopup.SetActive(true);
            }
        }
    }


    /// <summary>
    /// Three popups in a row: input field, then yes/no confirmation of the typed name, then an OK
    /// notice. Only that OK stores anything; cancel or No just clear the flag so a later click
    /// starts over.
    /// </summary>
    void ShowNickNamePopup() {
        isNicknamePopupShown = true;
        string en = "Nickname please";
        string ko = "닉네임을 입력하세요.";

        Jui.ins.ShowInputField(JLang.Get(en, ko),
                               InputField.ContentType.Name,
                               2, 16, (_str) => {
                                   // Reassigns the captured locals, so en and ko now hold the
                                   // confirmation text for the next popup.
                                   en = "Confirm '" + _str + "' as a nickname?";
                                   ko = _str + "을 닉네임으로 사용하시겠습니까?";

                                   //닉네임_컨펌
                                   Jui.ins.ShowPopupYesNo(JLang.Get(en, ko), () => {

                                       en = "Game data will be saved only in this device at current version.";
                                       ko = "현재 버전에서 데이터는 해당 기기에만 저장됩니다.";

                                       Jui.ins.Show_popupOk(JLang.Get(en, ko), () => {

                                           isNicknameSetted = true;
                                           isNicknamePopupShown = false;
                                           // The nick is set and the level reset to 1, then both
                                           // csd and s are written to PlayerPrefs before
                                           // connecting, so the next launch's Start skips the
                                           // popup.
                                           User.ins.csd.nick = _str;
                                           User.ins.csd.lv = 1;
                                           User.ins.SaveAllAndSync();
                                           ConnectToServer();
                                           if (UiUserProfile.ins) {
                                               UiUserProfile.ins.UpdateUi();
                                           }
                                       });
                                   },

                                         //cb _no
                                         () => {
                                             isNicknamePopupShown = false;
                                         });
                               },

                               //cb _cancel
                               () => {
                                   isNicknamePopupShown = false;
                               });
    }


    void ConnectToServer() {

        // Set before connecting so the client enters the lobby after connecting.
        PhotonNetwork.autoJoinLobby = true;

        // Offline mode never touches the network; the lobby setup runs immediately.
        if (PhotonNetwork.offlineMode) {
            OnJoinedLobby();
            return;
        }

        // Test and main use different AppIDs, and the test game version gets a "_test" suffix; PUN
        // only matches players with the same version string.
        if (App.ins.isUsePhotonServerAsTest) {
            PhotonNetwork.PhotonServerSettings.AppID = App.ins.photonAppId_test;
            PhotonNetwork.ConnectUsingSettings(App.ins.gameName + "_test");
        }
        else {
            PhotonNetwork.PhotonServerSettings.AppID = App.ins.photonAppId_main;
            PhotonNetwork.ConnectUsingSettings(App.ins.gameName);
        }

        // Hidden again in OnJoinedLobby.
        SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Connecting", "서버에 접속중입니다."));

        txt_connectState.text = JLang.Get("Connecting", "접속중");
    }

    void OnJoinedLobby() {

        if (PhotonNetwork.offlineMode) {
            txt_connectState.text = JLang.Get("Offline mode", "오프라인 모드");
        }
        else {
            // Example text: "Connected : JP - " plus gameName plus "_mainServer".
            txt_connectState.text = JLang.Get("Connected : ", "접속완료 : ") + PhotonNetwork.CloudRegion.ToString().ToUpper() + " - " + App.ins.gameName;

            if (App.ins.isUsePhotonServerAsTest) {
                txt_connectState.text += "_testServer";
            }
            else {
                txt_connectState.text += "_mainServer";
            }
        }

        SceneControl.ins.ToggleLodingUiMini(false, string.Empty);

        // Room players see the saved nick.
        PhotonNetwork.player.NickName = User.ins.csd.nick;

        switch (type) {

            case Type.SelectGameMode:
                // Button names and l_uea actions pair by index: 0 is team death match, 1 is death
                // match. Both pass a null path, so the stage is looked up by mode.
                List<string> l_btnName = new List<string>();
                l_btnName.Add(JLang.Get("Team death match", "팀 데스매치"));
                l_btnName.Add(JLang.Get("Death match", "데스매치"));

                List<bool> l_isButtonInteractable = new List<bool> { true, true };

                List<UnityEngine.Events.UnityAction> l_uea = new List<UnityEngine.Events.UnityAction>();

                l_uea.Add(() => {
                    StartCoroutine(IEnum_tryConnectToGameRoom(Stage.Mode.TeamDeathMatch, null));
                });

                l_uea.Add(() => {
                    StartCoroutine(IEnum_tryConnectToGameRoom(Stage.Mode.DeathMatch, null));
                });

                // Kept so Update can reactivate the popup later.
                go_modeSelectPopup = Jui.ins.Show_selectPopup(JLang.Get("Select a game mode.", "게임모드를 선택하세요."),
                                                   l_btnName,
                                                   l_isButtonInteractable,
                                                   l_uea,
                 600, true
                );

                break;

            case Type.SelectStage:
                // Set before opening the list, so picking a stage reaches OnStageSelected.
                UiStageSelect.ins.e_onStageSelected = OnStageSelected;
                UiStageSelect.ins.ToggleOn(stages);
                break;

            case Type.AutoConnect:
                rt_autoConnectPopup.gameObject.SetActive(true);

                CanvasGroup cv = rt_autoConnectPopup.GetComponent<CanvasGroup>();

                // Tweens 0 to 1 over 0.3 s. At value 0.5 the panel sits at x = -500 with alpha
                // 0.5, and at 1 it rests at x = 0, fully opaque.
                LeanTween.value(gameObject, (t) => {
                    rt_autoConnectPopup.anchoredPosition = new Vector2(Mathf.Lerp(-1000, 0, t), 0);
                    cv.alpha = Mathf.Lerp(0, 1, t);
                },
                               0, 1, 0.3f).setEaseOutQuint();

                break;
        }
    }

    public void OnStageSelected(Stage _stage) {
        Debug.Log("AltaVan : " + _stage.sceneName);
        // With a path given, the stage is found by path; the mode is still used to match rooms.
        StartCoroutine(IEnum_tryConnectToGameRoom(_stage.mode, _stage.path));
    }


    IEnumerator IEnum_tryConnectToGameRoom(Stage.Mode _mode, string _stagePath) {

        // The first call claims the flag, and any later call stops here.
        if (!isGameStarted) {
            isGameStarted = true;
        }
        else {
            yield break;
        }

        SceneControl.ins.ToggleFadeScreen(true);
        SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Loading...", "로딩중..."));
        yield return new WaitForSeconds(1);


        // A null path takes the first StageInfo with that mode; otherwise the StageInfo with the
        // same path.
        SceneControl.StageInfo _stage = SceneControl.ins.stageInfos.Find(x => _stagePath == null ? x.mode == _mode : x.path == _stagePath);

        // Tutorial skips the room search: it disconnects, switches to offline mode and loads the
        // scene directly.
        switch (_stage.mode) {
            case Stage.Mode.Tutorial:

                SceneControl.ins.stage = _stage;
                PhotonNetwork.Disconnect();
                PhotonNetwork.offlineMode = true;
                SceneControl.ins.ChangeScene(_stage.sceneName);

                yield break;
        }

        // Cleared so that if no room is found, the next scene sees an empty room name.
        SceneControl.ins.photonRoomName = string.Empty;

        SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Serching a game room...", "게임룸을 찾고 있습니다."));

        RoomInfo room = null;

        // Up to five polls one second apart. For example, a room that first appears on the third
        // poll is joined after two waits.
        int sec = 5;

        float highestVersionInServer = 0;

        while (sec > 0) {
            // Each room's custom properties "stage", "mode" and "version" are read and cast for
            // every room in the list.
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();

            for (int i = 0; i < rooms.Length; i++) {
                string stageName_ = (string)rooms[i].CustomProperties["stage"];
                Stage.Mode mode_ = (Stage.Mode)rooms[i].CustomProperties["mode"];

                float version_ = (float)rooms[i].CustomProperties["version"];

                // Keeps the highest version seen in any room over all polls, whether or not that
                // room is joinable.
                if (version_ > highestVersionInServer) {
                    highestVersionInServer = version_;
                }

                //서버에 업데이트 하지 않은 유저가 방을 임의로 만들었을 가능성이 있으니 버전이 맞는것만 코드를 태운다.

                if (rooms[i].IsOpen && rooms[i].PlayerCount < rooms[i].MaxPlayers && stageName_ == _stage.name && mode_ == _mode && version_ == App.ins.version) {
                    // The first room that is open, not full, and matches the stage name, mode and
                    // exact version wins. Its stage info and name are stored for the scene that
                    // loads next.
                    room = rooms[i];
                    SceneControl.ins.stage = SceneControl.ins.stageInfos.Find(x => x.name == stageName_);
                    SceneControl.ins.photonRoomName = room.Name;
                    print(SceneControl.ins.photonRoomName);
                    break;
                }
            }

            if (room != null) {
                break;
            }
            else {
                sec--;
                yield return new WaitForSeconds(1);
            }
        }

        // With no match, the looked-up stage is used and the room name stays empty.
        if (room == null) {
            SceneControl.ins.stage = _stage;
        }

        // If any room reported a newer version, the player only gets the market popup and no scene
        // loads, even when a room was found.
        if (highestVersionInServer > App.ins.version) {
            string en = "Please Update new version. Press OK and proceed." + "\n" + "(There are " + PhotonNetwork.countOfPlayers + " players online.)";
            string ko = "최신버전이 있습니다. 확인을 누르면 업데이트 페이지로 연결합니다." + "\n" + "(현재 " + PhotonNetwork.countOfPlayers + "명의 플레이어가 게임중입니다.)";

            Jui.ins.Show_popupOk(JLang.Get(en, ko), () => {
                Application.OpenURL(App.ins.marketUrl);
            });
        }
        else {
            SceneControl.ins.ChangeScene(_stage.sceneName);
        }
    }

    public void OnClick_tutorial() {
        // Goes through the same guarded coroutine, with tutoStage's path selecting the stage.
        StartCoroutine(IEnum_tryConnectToGameRoom(Stage.Mode.Tutorial, tutoStage.path));
    }

    public void OnClick_changeCharacter() {
        PawnSelector.ins.ShowPawnSelect(PawnSelector.Mode.Select, User.ins.s.pawnSs);
    }

    public void OnClick_ranking() {
        App.ins.ShowLeaderBoards();
    }

    public void OnClick_changeSkin() {
        SkinChanger.ins.ToggleOn();
    }

    public void OnClick_quickStart() {
        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Length - 1
        // can be picked.
        string stagePath = App.ins.stagePaths[Random.Range(0, App.ins.stagePaths.Length)];
        StartCoroutine(IEnum_tryConnectToGameRoom(Stage.Mode.Test, stagePath));
    }

    public void OnClick_quit() {
        Application.Quit();
    }

}
