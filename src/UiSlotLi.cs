/*
 * Labels one equipment slot row with its position and type.
 */
using UnityEngine;
using UnityEngine.UI;

// 장착 슬롯 한 줄
public class UiSlotLi : MonoBehaviour
{
    public UiSlot uiSlot;
    [SerializeField]
    Text txt_slotType;

    [HideInInspector]
    public Slot slot;

    public void Init(int _idx, Slot _slot)
    {
        slot = _slot;
        // Numbering is one-based, so index 0 of type X reads "1. X".
        txt_slotType.text = (_idx + 1) + ". " + slot.type;
    }
}
