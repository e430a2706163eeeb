/*
 * Shows the in-game scoreboard. Start builds one list panel per allowed faction, or a single panel
 * with no header in battle royal. ToggleOn opens the scoreboard and blocks local input. Update_
 * rebuilds every player row from Photon player properties, sorted by record and then by kills.
 * When the game has finished, it also shows the result panel with the local rank and a reward
 * fetched once per round. ToggleOff closes the panel and gives input back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class UiPlayerList : SerializedMonoBehaviour
{
    // 싱글톤 인스턴스
    public static UiPlayerList ins;

    // 켜고 끌 최상위 컨트롤 게임오브젝트
    [SerializeField] private GameObject rootGo;

    // 크키가 변동 가능한 요소
    [SerializeField] private RectTransform popupRt;
    [SerializeField] private RectTransform resultRt;

    // 진영별 목록 및 객체
    [SerializeField] private GameObject p_playerList;
    [SerializeField] private GameObject p_playerLi;
    [SerializeField] private Text txt_roomName;
    [SerializeField] private Text txt_info;
    [SerializeField] private Text txt_roomInfo;
    [SerializeField] private Text txt_localRank;
    [SerializeField] private Text txt_rewardGold;
    [SerializeField] private Text txt_rewardExp;

    // 진영별 목록 루트 및 객체
    public Dictionary<Faction, Transform> playerLiRoots = new Dictionary<Faction, Transform>();
    /// <summary>
    /// Snapshot of GameManager's exposed controllables taken in ToggleOn; Update_ replaces it with
    /// its own sorted copy, so the order persists between refreshes.
    /// </summary>
    private List<Controllable> exposedCtrls;
    /// <summary>
    /// Row objects built by the last Update_, destroyed at the start of the next one.
    /// </summary>
    private List<GameObject> uiPlayerLis = new List<GameObject>();
    [System.NonSerialized] public Reward localReward;   // 라운드마다 한 번만 지급 (GameManager.Rpc_resetRound가 비운다)
    private int listCnt;               // 레벨 진장 수에 따라 팝업 목록 테두리 크기 조절
    /// <summary>
    /// Indexed by listCnt - 1, so one, two or three lists give widths 550, 850 or 954; the finished
    /// state adds 200 for the result panel.
    /// </summary>
    private float[] popupWidths = new float[3] { 550,850,954 };

    // Monobehavior ==========================================================================
    private void Awake()
    {
        // The list and row objects serve as Instantiate templates, so the templates themselves
        // stay hidden.
        p_playerList.gameObject.SetActive(false);
        p_playerLi.gameObject.SetActive(false);
        rootGo.SetActive(false);

        ins = this;
    }

    /// <summary>
    /// Runs as a coroutine so it can wait one frame for Stage.ins before reading the stage mode.
    /// </summary>
    private IEnumerator Start()
    {
        // wait a frame if stage is not ready yet
        if (Stage.ins == null) { yield return null; }

        switch (Stage.ins.mode)
        {
            case Stage.Mode.BattleRoyal:
                txt_info.text = string.Empty;
                // Battle royal uses one shared list regardless of how many factions the stage
                // allows.
                listCnt = 1;
                break;
            default:
                listCnt = Stage.ins.allowedFactions.Count;
                break;
        }
        // listCnt must be 1 to 3 here; with two allowed factions the width becomes popupWidths[1]
        // = 850.
        popupRt.sizeDelta = new Vector2(popupWidths[listCnt -1], popupRt.sizeDelta.y);

        for (int i = 0; i < listCnt; i++)
        {
            var fInfo = JMethod.GetInfo(Stage.ins.allowedFactions[i]);

            var go = Instantiate<GameObject>(p_playerList);
            go.SetActive(true);

            // Each clone is parented next to the template under the same parent.
            var anchorPlayerList = JMethod.AttachTo(go, p_playerList.transform.parent, Vector2.zero);
            switch (Stage.ins.mode)
            {
                case Stage.Mode.BattleRoyal:
                    // 배틀로얄모드
                    JMethod.Search(anchorPlayerList, ("header")).gameObject.SetActive(false);
                    // Every player's row goes under Faction.None, the key Update_ uses in battle
                    // royal.
                    playerLiRoots.Add(Faction.None, JMethod.Search(anchorPlayerList, "content"));
                    break;
                default:
                    JMethod.Search(anchorPlayerList, "txt_factionName").GetComponent<Text>().text = JLang.ToStr(fInfo.title);
                    JMethod.Search(anchorPlayerList, "img_factionIcon").GetComponent<Image>().sprite = fInfo.icon;
                    JMethod.Search(anchorPlayerList, "header").GetComponent<Image>().color = fInfo.color;
                    
                    // Keyed by faction so Update_ can place each row in its controllable's faction
                    // list; each faction may appear once, because Dictionary.Add throws on a
                    // duplicate key.
                    playerLiRoots.Add(Stage.ins.allowedFactions[i], JMethod.Search(anchorPlayerList, "content"));
                    break;
            }
        }

        // Leaves the component disabled until ToggleOn, so Update_ does nothing while the panel is
        // closed.
        enabled = false;
    }


    // Method ================================================================================
    public void ToggleOn(Faction _faction = Faction.A, int _spawnDelay = -1)
    {
        this.enabled = true;
        rootGo.SetActive(true);

        // Stops local player input while the list is open; ToggleOff turns it back on.
        UiControl.ins.isUpdateLocalInput = false;

        // start
        exposedCtrls = GameManager.ins.GetExposedCtrls();

        // The title shows the connection state; in a room it reads stage/mode/version from the
        // room properties, whose values must be a string, a Stage.Mode and a float for the casts
        // to succeed.
        if (PhotonNetwork.offlineMode == true) { txt_roomName.text = "Offline mode"; }
        else if (PhotonNetwork.connected == true)
        {
            // is connected
            if (PhotonNetwork.inRoom == true)
            {
                // conneted, in room
                txt_roomName.text = (string)PhotonNetwork.room.CustomProperties["stage"] + "/" + (Stage.Mode)PhotonNetwork.room.CustomProperties["mode"] + "/" + (float)PhotonNetwork.room.CustomProperties["version"];
            }
            else
            {
                // connected, not room
                txt_roomName.text = "Connected / Not in game room";
            }
        }
        else {
            // online state
            txt_roomName.text = "Online mode / Not connected";
        }

        if (GameManager.ins.state == GameManager.State.Finish)
        {
            resultRt.gameObject.SetActive(true);
            resultRt.SetAsLastSibling();
            // The extra 200 makes room for the result panel, which is moved to the last sibling so
            // it draws on top.
            popupRt.sizeDelta = new Vector2(popupWidths[listCnt - 1] + 200, popupRt.sizeDelta.y);
        }
        else {
            // not finish
            resultRt.gameObject.SetActive(false);
            popupRt.sizeDelta = new Vector2(popupWidths[listCnt - 1], popupRt.sizeDelta.y);
        }

        // Runs after enabled is set, since Update_ returns at once while the component is
        // disabled.
        Update_();

        // 팀을 정해 준 경우, 잠시 뒤 그 팀으로 스폰
        if (_spawnDelay >= 0)
        {
            // With _spawnDelay 3, the list closes and the local controllable spawns in _faction
            // three seconds later; the default of -1 skips this.
            LeanTween.delayedCall(_spawnDelay, () => { ToggleOff(); GameManager.ins.SpawnLocalCtrl(_faction); });
        }
    }

    public void ToggleOff() {
        this.enabled = false;
        rootGo.SetActive(false);

        UiControl.ins.isUpdateLocalInput = true;
    }

    public void Toggle()
    {
        // ToggleOn and ToggleOff set enabled again, so the flip here only chooses which of them
        // runs.
        this.enabled = !this.enabled;

        if (this.enabled)
        {
            ToggleOn();
        }
        else {
            ToggleOff();
        }
    }

    public void Update_()
    {
        if (this.enabled == false) { return;}
        
        // Old rows are cleared before the null and empty checks, so with no controllables the
        // lists end up empty.
        JMethod.DestroyAndClear(uiPlayerLis);

        if (exposedCtrls == null) { return; }
        if (exposedCtrls.Count <= 0) { return; }

        for (int i = 0; i < exposedCtrls.Count; i++)
        {
            // PhotonPlayer에서 CustomProperties 가져오기
            var ctrl = exposedCtrls[i];

            if (ctrl.pView.owner != null)
            {
                // A missing property gives 0; a stored value of another type makes the cast throw.
                ctrl.kills = (int)(ctrl.pView.owner.CustomProperties["kills"] ?? 0);
                ctrl.deaths = (int)(ctrl.pView.owner.CustomProperties["deaths"] ?? 0);
                ctrl.record = (float)(ctrl.pView.owner.CustomProperties["record"] ?? 0f);
            }

            // 게임이 완료됐을때 자신 측정 - post
            if (ctrl.hp.c > 0 && GameManager.ins.state == GameManager.State.Finish)
            {
                // At Finish, each living controllable's record becomes the current Photon time.
                // The local one also publishes it as its own "record" property, so other clients
                // read it on their next refresh.
                if (ctrl.isLocal)
                {
                    // 기록 저장
                    PhotonPlayer pPlayer = PhotonNetwork.player;

                    Hashtable newProperties = new Hashtable();
                    newProperties.Add("record", GameManager.ins.photonT);

                    pPlayer.SetCustomProperties(newProperties);
                }

                ctrl.record = GameManager.ins.photonT;
            }


        }

        // 정렬
        exposedCtrls = exposedCtrls.OrderByDescending(x => x.record).ThenByDescending(x=> x.kills).ToList();

        // 뿌리기
        for (int i = 0; i < exposedCtrls.Count; i++)
        {
            // After sorting by record and then by kills, i + 1 is the rank shown on each row. For
            // example, records of 120 and 90 put 120 first, and equal records put the player with
            // more kills first.
            var ctrl = exposedCtrls[i];

            var go = Instantiate<GameObject>(p_playerLi);
            go.gameObject.SetActive(true);

            Transform anchorPlayerLi = null;

            switch (Stage.ins.mode)
            {
                case Stage.Mode.Tutorial:
                    // ctrl.faction must be one of the list keys added in Start, or the lookup
                    // throws.
                    anchorPlayerLi = JMethod.AttachTo(go.gameObject, playerLiRoots[ctrl.faction], Vector2.zero);

                    anchorPlayerLi.Find("txt_name").GetComponent<Text>().text = ((i + 1) + ". " + ctrl.uiMarkCtrl.displayedName);
                    anchorPlayerLi.Find("txt_kd").GetComponent<Text>().text = ctrl.kills + "K / " + ctrl.deaths + "D";
                    anchorPlayerLi.Find("txt_record").GetComponent<Text>().text = "튜토리얼 진행중";
                    break;

                case Stage.Mode.BattleRoyal:
                    anchorPlayerLi = JMethod.AttachTo(go.gameObject, playerLiRoots[Faction.None], Vector2.zero);
                    anchorPlayerLi.Find("txt_kd").GetComponent<Text>().text = ctrl.kills + "K / " + ctrl.deaths + "D";

                    // 순위를 매길 수 있을때 - 사망했거나 게임 종료
                    if (ctrl.hp.c <= 0 || GameManager.ins.state == GameManager.State.Finish)
                    {
                        // A rank is shown only once the player is dead or the game is over; living
                        // players get "?." during play.
                        anchorPlayerLi.Find("txt_name").GetComponent<Text>().text = ((i + 1).ToString() + ". " + ctrl.uiMarkCtrl.displayedName);
                        anchorPlayerLi.Find("txt_record").GetComponent<Text>().text = JMethod.ToMinuteAndSecond(ctrl.record);

                        if (ctrl.isLocal)
                        {
                            txt_localRank.text = ((i + 1)).ToString();

                            // The reward is requested only when none is cached, so repeated
                            // refreshes reuse the first result.
                            if (localReward == null) localReward = GameManager.ins.SendRewardTo(ctrl);
                            Reward r = localReward;
                            txt_rewardGold.text = r.equation_gold;
                            txt_rewardExp.text = r.equation_exp;
                        }
                    }
                    else
                    {
                        // 게임중일때 
                        anchorPlayerLi.Find("txt_name").GetComponent<Text>().text = "?. " + ctrl.uiMarkCtrl.displayedName;
                        anchorPlayerLi.Find("txt_record").GetComponent<Text>().text = JLang.Get("Alive" , "생존중");
                    }
                    break;

                default:
                    anchorPlayerLi = JMethod.AttachTo(go.gameObject, playerLiRoots[ctrl.faction], Vector2.zero);
                    anchorPlayerLi.Find("img_faction").GetComponent<Image>().sprite = FactionManager.ins.GetFactionInfo(ctrl.faction).icon;
                    anchorPlayerLi.Find("txt_name").GetComponent<Text>().text = ((i + 1) + ". " + ctrl.uiMarkCtrl.displayedName);
                    anchorPlayerLi.Find("txt_kd").GetComponent<Text>().text = ctrl.kills + "K / " + ctrl.deaths + "D";
                    anchorPlayerLi.Find("txt_record").GetComponent<Text>().text = JMethod.ToMinuteAndSecond(ctrl.record);
                    break;
            }


            uiPlayerLis.Add(go);
        }

        // Cleared on every refresh.
        txt_roomInfo.text = string.Empty;
    }

    #region Event
    public void OnClick_close()
    {
        ToggleOff();
    }

    public void OnClick_quit()
    {
        // The disconnect runs only if the player confirms; the decline choice has no callback.
        Jui.ins.ShowPopupYesNo(JLang.Get("Do you want to quit?", "진행중인 게임에서 나가시겠습니까?"), 
            delegate {
                PhotonNetwork.Disconnect();
            }, null);
    }

    public void OnClick_globalRanking()
    {
        App.ins.ShowLeaderBoards();
    }
    #endregion
}
