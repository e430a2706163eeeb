/*
 * Fills one list row for a slot item: its icon, name and a fixed "타입" type label. Each socketed
 * path is then matched against the owning pawn's skill states, and a match initializes the slot at
 * the same index. A null item shows a localized "Empty Slot" text instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiSkillLi : MonoBehaviour
{
    [SerializeField]
    private Image img_icon;

    public Text txt_thingName;
    public Text txt_thingLv;
    public Text txt_thingType;

    public List<UiSkillLiSlot> slots;
    [HideInInspector]
    public UiSkillLiSlot selectedSlot;

    [HideInInspector]
    public SlotItem si;

    public void Init(SlotItem _si)
    {
        si = _si;

        if (si != null)
        {
            img_icon.sprite = _si.icon;
            txt_thingName.text = si.fullName.ToStr();
            txt_thingLv.text = string.Empty;
            txt_thingType.text = "타입";

            // Empty paths and paths with no matching skill are skipped, so those slots keep their
            // earlier state. The item's owner is cast to Pawn.
            for (int i = 0; i < _si.s.socketeds.Count; i++)
            {
                var d = _si.s.socketeds[i];
                if (d != string.Empty)
                {
                    var s = ((Pawn)_si.s.owner).s.skillSs.Find(x => x.path == d);

                    if (s != null)
                    {
                        slots[i].Init(s, i);
                    }
                }
            }
        }
        else
        {
            txt_thingName.text = JLang.Get("Empty Slot","빈 슬롯");
            txt_thingLv.text = string.Empty;
            txt_thingType.text = string.Empty;
        }
    }
}
