/*
 * Represents an inventory item icon for one item state in a UI slot. A click forwards to a
 * delegate set by the owner, and dragging lifts the icon to the canvas root. When nothing moves it
 * during the drop, it snaps back to its slot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// 인벤토리의 아이템 아이콘. 클릭하면 선택, 드래그해서 UiSlot에 놓으면 옮겨진다.
public class UiSlotItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    Image img_icon;
    [SerializeField]
    Text txt_quantity;
    [SerializeField]
    GameObject go_selected;

    [HideInInspector]
    public SlotItemS siS;
    [HideInInspector]
    public UiSlot uiSlot;
    [HideInInspector]
    public RectTransform rectTr;

    public Action del_onClick;

    void Awake()
    {
        rectTr = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Parents the icon into the slot before filling it. The quantity label stays empty for 1 or
    /// less; for example, 3 shows "x3".
    /// </summary>
    public void Init(SlotItemS _siS, UiSlot _uiSlot)
    {
        siS = _siS;
        uiSlot = _uiSlot;
        gameObject.AttachTo(uiSlot.uiSlotItemRoot, Vector2.zero);

        img_icon.sprite = siS.p.icon;
        int quantity = siS.GetQuantity();
        txt_quantity.text = quantity > 1 ? "x" + quantity : string.Empty;
    }

    // 버튼 onClick에 연결
    public void OnClick()
    {
        // Does nothing while no handler is assigned.
        if (del_onClick != null) del_onClick();
    }

    public void Select(bool _isSelected)
    {
        go_selected.SetActive(_isSelected);
    }

    /// <summary>
    /// Both the panel-wide flag and the item's own flag must allow dragging.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!UiPlayer.ins.canDragUSI || !siS.p.canDragUSI)
        {
            eventData.pointerDrag = null;   // 드래그 취소 (드롭도 안됨)
            return;
        }

        eventData.selectedObject = gameObject;   // UiSkillLiSlot.OnDrop이 읽음
        // Reparenting to the root draws the icon above the other UI. That parent is also what
        // OnEndDrag checks.
        rectTr.SetParent(rectTr.root);           // 맨 위에 그리기
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Follows the mouse position directly.
        rectTr.position = Input.mousePosition;
    }

    /// <summary>
    /// A successful drop gives the icon a new parent, so a parent still equal to the root means the
    /// drop failed.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        eventData.selectedObject = null;

        // 아무 슬롯에도 들어가지 않았으면 원래 슬롯으로
        if (rectTr.parent == rectTr.root)
            gameObject.AttachTo(uiSlot.uiSlotItemRoot, Vector2.zero);
    }
}
