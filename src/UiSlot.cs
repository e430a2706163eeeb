/*
 * Drop target for dragged UiSlotItems. OnDrop calls MoveInside when both slots share an owner, for
 * equipping and unequipping; otherwise it calls MoveBetweenParties. A null slot means this UiSlot
 * is a pile rather than an equipment Slot. uiSlotIdx records where an item sits: below 1000 is an
 * equipment slot index, 1000 is the own inventory and 2000 is the other party. Init must run
 * first, because it sets ctrl and the owner.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// UiSlotItem을 놓는 곳. 키 0..n 장착슬롯, 1000 인벤토리, 2000 상대방 (UiPlayer.uiSlots)
public class UiSlot : MonoBehaviour, IDropHandler
{
    public Transform uiSlotItemRoot;

    [HideInInspector]
    public ITransactable uiSlotOwner;

    Controllable ctrl;
    Slot slot;

    public void Init(Controllable _ctrl, Slot _slot, UiSlotLi _uiSlotLi)
    {
        ctrl = _ctrl;
        slot = _slot;
        uiSlotOwner = _ctrl;
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null) return;

        UiSlotItem usi = eventData.pointerDrag.GetComponent<UiSlotItem>();
        // Drops onto the item's own slot, or onto a slot that has no owner yet, are ignored.
        if (usi == null || usi.uiSlot == this || uiSlotOwner == null) return;

        if (usi.uiSlot.uiSlotOwner == uiSlotOwner)
            MoveInside(usi);
        else
            MoveBetweenParties(usi);
    }

    // 장착 / 해제
    void MoveInside(UiSlotItem _usi)
    {
        SlotItemS siS = _usi.siS;

        // The type is checked only for equipment slots; a pile accepts any item.
        if (slot != null && slot.type != siS.p.slotType)
        {
            Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("It can't be equipped here.", "이 슬롯에 장착할 수 없습니다."), 1.5f, false, true);
            return;
        }

        // 장착되어 있던 슬롯에서 빼기
        if (siS.uiSlotIdx < 1000)
            ctrl.TryRemoveSiFromSlotByUiPlayer(siS);
        // This is set first so that a drop on a pile leaves the item in the inventory.
        siS.uiSlotIdx = 1000;

        if (slot != null)
        {
            // 이 슬롯에 있던 아이템은 인벤토리로
            if (slot.si != null)
            {
                // Swap: the item already in the slot is unequipped, and its icon moves to the
                // inventory slot.
                SlotItemS oldSiS = slot.si.s;
                ctrl.TryRemoveSiFromSlotByUiPlayer(oldSiS);
                oldSiS.uiSlotIdx = 1000;
                UiSlotItem oldUsi = UiPlayer.ins.usis.Find(x => x.siS == oldSiS);
                if (oldUsi) oldUsi.Init(oldSiS, UiPlayer.ins.uiSlots[1000]);
            }

            // The slot's position becomes the index; for example, the third slot gives 2.
            siS.uiSlotIdx = ctrl.slots.IndexOf(slot);
            slot.SetSlotItemInThisSlot(ctrl, siS);
            if (UiShortCutManager.ins) UiShortCutManager.ins.UpdateShortcut(siS.uiSlotIdx);
        }

        _usi.Init(siS, this);
        UiPlayer.ins.UpdateUI();
    }

    // 다른 쪽(상점, 보관함, 상대방)과 주고받기
    void MoveBetweenParties(UiSlotItem _usi)
    {
        UiSlot from = _usi.uiSlot;
        // Items dropped from the other party onto an equipment slot go to the inventory instead.
        UiSlot to = slot == null ? this : UiPlayer.ins.uiSlots[1000];   // 상대에게서 받은 것은 인벤토리로

        if (UiPlayer.ins.type == UiPlayer.Type.Transaction)
        {
            // 상점: 가격 확인은 UiPlayer가 하고, 예를 누르면 to.Transact로 옮긴다. 그때까지는 보이기만 옮김
            _usi.rectTr.SetParent(to.uiSlotItemRoot);
            // A refused transaction snaps the icon back to its source slot.
            if (!UiPlayer.ins.TryTransaction(from.uiSlotOwner, uiSlotOwner, _usi))
                _usi.Init(_usi.siS, from);
            return;
        }

        to.Transact(_usi, from);
    }

    // from에서 이 슬롯(의 주인)으로 옮긴다. 무거우면 거절하고 false
    public bool Transact(UiSlotItem _usi, UiSlot from)
    {
        UiSlot to = this;
        SlotItemS siS = _usi.siS;

        // A Controllable source uses its own Transact; any other source uses Transaction.Transact.
        // Either way the whole quantity moves.
        TransactionInfo info = from.uiSlotOwner is Controllable
            ? ((Controllable)from.uiSlotOwner).Transact(uiSlotOwner, siS, siS.GetQuantity())
            : Transaction.Transact(from.uiSlotOwner, uiSlotOwner, siS, siS.GetQuantity());

        if (info.isExceedMassCapa)
        {
            Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Too heavy.", "너무 무겁습니다."), 1.5f, false, true);
            _usi.Init(siS, from);
            return false;
        }

        // The item is unequipped only after the transfer is accepted.
        if (siS.uiSlotIdx < 1000 && from.ctrl != null)      // 넘겨준 뒤에 장착 해제 (거절되면 그대로 장착)
            from.ctrl.TryRemoveSiFromSlotByUiPlayer(siS);

        // When the item merges into an existing stack, the dragged icon is destroyed and the
        // stack's icon is refreshed.
        if (info.siSToBeStacked != null)
        {
            // 기존 아이콘에 합쳐짐
            UiPlayer.ins.usis.Remove(_usi);
            Destroy(_usi.gameObject);
            UiSlotItem stacked = UiPlayer.ins.usis.Find(x => x.siS == info.siSToBeStacked);
            if (stacked) stacked.Init(stacked.siS, stacked.uiSlot);
        }
        else
        {
            // A destination with a ctrl is the own side (1000); any other destination is 2000.
            info.siSToBeMoved.uiSlotIdx = to.ctrl != null ? 1000 : 2000;
            _usi.Init(info.siSToBeMoved, to);
        }

        UiPlayer.ins.UpdateUI();
        return true;
    }
}
