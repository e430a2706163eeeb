/*
 * Shows a popup listing the given pawns by name and level, all enabled. Picking one moves that
 * pawn to the front of the user's pawn list and saves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// 타이틀에서 가지고 있는 폰 중 하나를 골라 User.s.pawnSs[0]으로 올린다.
public class PawnSelector : MonoBehaviour
{
    public static PawnSelector ins;

    public enum Mode
    {
        Select,
    }

    void Awake()
    {
        ins = this;
    }

    public void ShowPawnSelect(Mode _mode, List<PawnS> _pawnSs)
    {
        List<string> names = new List<string>();
        List<bool> isEnableds = new List<bool>();
        List<UnityAction> acts = new List<UnityAction>();

        for (int i = 0; i < _pawnSs.Count; i++)
        {
            // Copied into a local on each pass so each button's lambda captures its own pawn
            // rather than the shared loop index.
            PawnS pawnS = _pawnSs[i];
            names.Add(pawnS.name + " Lv." + pawnS.lv);
            isEnableds.Add(true);
            acts.Add(() => Select(pawnS));
        }

        Jui.ins.Show_selectPopup(JLang.Get("Select a character.", "캐릭터를 선택하세요."), names, isEnableds, acts, 600, true);
    }

    void Select(PawnS _pawnS)
    {
        // 선택한 폰을 전체 폰 중 최상위로 가져옴
        User.ins.s.pawnSs.Remove(_pawnS);
        // Removing first keeps the pawn from appearing twice in the list.
        User.ins.s.pawnSs.Insert(0, _pawnS);
        User.ins.SaveAllAndSync();
    }
}
