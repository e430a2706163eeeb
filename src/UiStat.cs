/*
 * Rebuilds the stat tab as one text row per stat, using the shared stat formatting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//스탯 목록 (UiPlayer의 스탯 탭)
public class UiStat : MonoBehaviour {
    public static UiStat ins;

    [SerializeField] Text p_li;
    [SerializeField] Transform root;

    List<Text> lis = new List<Text>();

    void Awake() {
        ins = this;
    }

    public void SetUiStatListItems(Pawn _pawn, List<StatS> _stats) {
        // Old rows are destroyed first, so a null list leaves the tab empty.
        lis.DestroyAndClear();
        if (_stats == null) {
            return;
        }
        for (int i = 0; i < _stats.Count; i++) {
            Text li = Instantiate(p_li);
            li.gameObject.AttachTo(root);
            li.text = StatStatic.GetStatString(_stats[i]);
            lis.Add(li);
        }
    }
}
