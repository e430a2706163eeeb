/*
 * Lists stage clear times, fastest first, with the owner's nickname. The panel is hidden when
 * there are no records.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

//스테이지 클리어 기록판. GameManager.records를 빠른 순으로 보여준다
public class UiStageClear : MonoBehaviour {
    public static UiStageClear ins;

    [SerializeField] GameObject panel;
    [SerializeField] Text txt_records;

    void Awake() {
        ins = this;
        panel.SetActive(false);
    }

    public void Update_() {
        // An ascending sort puts the smallest time first.
        var records = GameManager.ins.records.OrderBy(x => x.record).ToList();
        var ctrls = GameManager.ins.GetExposedCtrls();
        string str = string.Empty;
        for (int i = 0; i < records.Count; i++) {
            // Matches the record to a controller through its Photon owner ID. Without a match the
            // name is "?".
            var ctrl = ctrls.Find(x => x && x.pView.owner != null && x.pView.owner.ID == records[i].ownerPId);
            string name = ctrl ? ctrl.pView.owner.NickName : "?";
            str += (i + 1) + ". " + name + "  " + JMethod.ToMinuteAndSecond(records[i].record) + "\n";
        }
        txt_records.text = str;
        // An empty record list hides the panel.
        panel.SetActive(records.Count > 0);
    }
}
