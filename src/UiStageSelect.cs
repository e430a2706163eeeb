/*
 * Opens a list of stage rows, each showing the stage plus the count of current network rooms and
 * players using it. Opening and closing also switches local input reading off and on. Every
 * opening destroys the previous rows and builds new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 스테이지 목록 (UiPortalLi 행). 고르면 e_onStageSelected 실행.
public class UiStageSelect : MonoBehaviour
{
    public static UiStageSelect ins;

    [SerializeField]
    GameObject root;
    [SerializeField]
    UiPortalLi p_portalLi;
    [SerializeField]
    Transform root_portalLis;

    [HideInInspector]
    public bool isOn;

    public Action<Stage> e_onStageSelected;

    List<UiPortalLi> portalLis = new List<UiPortalLi>();

    void Awake()
    {
        ins = this;
        root.SetActive(false);
    }

    public void Toggle(bool _isOn)
    {
        isOn = _isOn;
        root.SetActive(_isOn);

        // Input reading is off while the list is open and comes back when it closes.
        if (UiControl.ins)
            UiControl.ins.isUpdateLocalInput = !_isOn;
    }

    public void ToggleOn(Portal _portal)
    {
        ToggleOn(_portal.stages);
    }

    public void ToggleOn(List<Stage> _stages)
    {
        // Rows from the previous opening are destroyed first.
        portalLis.DestroyAndClear();

        if (_stages != null)
        {
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();
            // Progress is read from the first pawn only.
            PawnS pawnS = User.ins.s.pawnSs[0];

            for (int i = 0; i < _stages.Count; i++)
            {
                Stage stage = _stages[i];
                UiPortalLi li = Instantiate(p_portalLi);
                li.gameObject.AttachTo(root_portalLis, Vector3.zero, Vector3.zero, Vector3.one);
                // The flag is true only for stages with a quest at or beyond the pawn's stage
                // index.
                li.UpdateUi(stage, stage.stageQuest != null && stage.idx >= pawnS.stageIdx);

                // 이 스테이지의 게임룸 수, 플레이어 수
                int roomCnt = 0, playerCnt = 0;
                for (int j = 0; j < rooms.Length; j++)
                {
                    // Counts rooms whose "stage" property equals this stage's name. Rooms with 3
                    // and 1 players give 2 rooms and 4 players.
                    if ((string)rooms[j].CustomProperties["stage"] == stage.name)
                    {
                        roomCnt++;
                        playerCnt += rooms[j].PlayerCount;
                    }
                }
                li.UpdateRoomAndPlayerCnt(roomCnt, playerCnt);
                portalLis.Add(li);
            }
        }

        // The panel opens even for null stages, which shows an empty list.
        Toggle(true);
    }

    public void ToggleOff()
    {
        Toggle(false);
    }
}
