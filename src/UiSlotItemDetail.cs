/*
 * Fills the detail panel for either a controller on the character tab or a selected inventory
 * icon. Item view adds a price line chosen by the panel mode and slot owner. Stats are listed one
 * per line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 선택한 아이템(또는 캐릭터)의 이름, 설명, 스탯, 가격
public class UiSlotItemDetail : MonoBehaviour
{
    public static UiSlotItemDetail ins;

    [SerializeField]
    Image img_icon;
    [SerializeField]
    Text txt_name;
    [SerializeField]
    Text txt_description;
    [SerializeField]
    Text txt_stats;
    [SerializeField]
    Text txt_price;

    void Awake()
    {
        ins = this;
    }

    // 캐릭터 탭
    public void UpdateUi(Controllable _ctrl)
    {
        // For a non-Pawn controller, the name comes from fullName and the stats are empty.
        Pawn pawn = _ctrl as Pawn;

        img_icon.sprite = _ctrl.icon;
        txt_name.text = pawn != null ? pawn.s.name + " Lv." + pawn.s.lv : JLang.ToStr(_ctrl.fullName);
        txt_description.text = JLang.ToStr(_ctrl.description);
        txt_stats.text = GetStatsText(pawn != null ? pawn.s.statSs : null);
        txt_price.text = string.Empty;
    }

    public void UpdateUi(UiPlayer.Type _type, UiSlotItem _usi)
    {
        SlotItemS siS = _usi.siS;

        img_icon.sprite = siS.p.icon;
        txt_name.text = JLang.ToStr(siS.p.fullName) + " Lv." + siS.lv;
        txt_description.text = JLang.ToStr(siS.p.description);
        txt_stats.text = GetStatsText(siS.stats);

        // UiPlayer.TryTransaction / TryUpgrade 와 같은 가격
        switch (_type)
        {
            case UiPlayer.Type.Transaction:
                // When the local controller owns the slot, the item is priced for sale at 70%. A
                // price of 1000 shows 700 to sell and 1,000 to buy, with N0 rounding and digit
                // grouping.
                if (_usi.uiSlot.uiSlotOwner == (ITransactable)GameManager.ins.localCtrl)
                    txt_price.text = JLang.Get("Sell : ", "판매가 : ") + (siS.price.c * 0.7f).ToString("N0") + "G";
                else
                    txt_price.text = JLang.Get("Buy : ", "구매가 : ") + siS.price.c.ToString("N0") + "G";
                break;
            case UiPlayer.Type.RepairAndUpgrade:
                // The price depends on the item's current level.
                txt_price.text = JLang.Get("Upgrade : ", "업그레이드 : ") + siS.p.GetUpgradePrice(siS.lv).ToString("N0") + "G";
                break;
            default:
                txt_price.text = string.Empty;
                break;
        }
    }

    /// <summary>
    /// Returns an empty string for a null list. Otherwise it joins lines with "\n" and leaves no
    /// trailing newline.
    /// </summary>
    string GetStatsText(List<StatS> _stats)
    {
        if (_stats == null) return string.Empty;

        string txt = string.Empty;
        for (int i = 0; i < _stats.Count; i++)
        {
            if (i > 0) txt += "\n";
            txt += StatStatic.GetStatString(_stats[i]);
        }
        return txt;
    }
}
