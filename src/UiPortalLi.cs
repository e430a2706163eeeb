/*
 * Fills one stage entry in the stage-select list: title, level range, quest marker, a lock when
 * the stage isn't reached yet, and icons for the stage's factions and thing types. Clicking it
 * closes the stage select and passes the stored stage to the selection callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPortalLi : MonoBehaviour
{
    // public - ui objects 
    public Text txt_title;
    public Text txt_lv;
    public Text txt_roomCnt;
    public Text txt_playerCnt;
    public Image img_hasQuest;
    public Image img_lock;

    public Image[] emptyFactionIcons;
    public Image[] emptyThingTypeIcons;

    // private
    [HideInInspector] public Stage stage;
    
    // Method
    public void UpdateUi(Stage _stage, bool hasActiveQuest)
    {
        stage = _stage;

        txt_title.text = JLang.ToStr(_stage.title);
        txt_lv.text = "Lv." + _stage.allowedLv.min + " ~ Lv." + _stage.allowedLv.max;

        img_hasQuest.enabled = hasActiveQuest;

        // 입장 가능 여부
        bool hasTicket = false;
        // Stages under 1000 unlock by progress: with the first pawn's stageIdx at 5, stages up to
        // 5 are open and stage 6 is locked. Stages 1000 and up are always open.
        if (_stage.idx < 1000) {
            hasTicket = _stage.idx <= User.ins.s.pawnSs[0].stageIdx;
        } else {
            // 튜토리얼
            hasTicket = true;
        }
        img_lock.gameObject.SetActive(!hasTicket);

        // icons
        int iconIdx = 0;
        // All thing-type icons are hidden first, so only those filled below show.
        for (int i = 0; i < emptyThingTypeIcons.Length; i++) { emptyThingTypeIcons[i].gameObject.SetActive(false); }

        for (int i = 0; i < stage.allowedFactions.Count; i++)
        {
            emptyFactionIcons[iconIdx].gameObject.SetActive(true);
            emptyFactionIcons[iconIdx].sprite = FactionManager.ins.GetFactionInfo(stage.allowedFactions[i]).icon;
            iconIdx ++;
        }

        // Looks the manager up in the scene when it isn't set; if none exists, the thing-type
        // icons stay hidden.
        if (SlotItemManager.ins == null) { SlotItemManager.ins = FindObjectOfType<SlotItemManager>(); }

        if (SlotItemManager.ins)
        {
            iconIdx = 0;
            for (int i = 0; i < stage.allowedThingTypes.Count; i++)
            {
                emptyThingTypeIcons[iconIdx].gameObject.SetActive(true);
                emptyThingTypeIcons[iconIdx].sprite = SlotItemManager.ins.GetThingTypeInfo(stage.allowedThingTypes[i]).icon;
                iconIdx++;
            }

            // An empty allowed list shows every thing type the manager holds.
            if (stage.allowedThingTypes.Count == 0)
            {
                for (int i = 0; i < SlotItemManager.ins.thingTypes.Count; i++)
                {
                    emptyThingTypeIcons[i].gameObject.SetActive(true);
                    emptyThingTypeIcons[i].sprite = SlotItemManager.ins.thingTypes[i].icon;
                    iconIdx++;
                }
            }
        }
    }

    public void UpdateRoomAndPlayerCnt(int _roomCnt, int _playerCnt)
    {
        txt_roomCnt.text = JLang.Get("Rooms : ", "게임룸 : ") + _roomCnt;
        txt_playerCnt.text = JLang.Get("Players : ", "플레이어수 : ") + _playerCnt;
    }

    public void OnClick_enterDestination()
    {
        UiStageSelect.ins.ToggleOff();

        // Without a listener, the click only logs the stage path.
        if (UiStageSelect.ins.e_onStageSelected != null) {
            UiStageSelect.ins.e_onStageSelected(this.stage);
        } else {
            Debug.Log("UnityJ : " + stage.path);
        }
    }
}
