/*
 * Drives the inventory-style panel for the local character. Init builds one row and UiSlot per
 * character slot (keys 0 to n-1) and sets up slot 1000 for unequipped items, and it must run
 * before ToggleOn. ToggleOn creates a UiSlotItem for each item the player returns and for each
 * item of an optional counterparty: player items go to the slot named by their uiSlotIdx,
 * counterparty items go to slot 2000. SetInvenType then shows the sub-panels for the chosen mode
 * and picks a selection. selectedUSI and selectedSlotItmeS carry that selection across rebuilds,
 * and Use, Dump, TryUpgrade and Sell act on it, while PayGold applies gold changes and refreshes
 * the texts.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class UiPlayer : SerializedMonoBehaviour
{
    /// <summary>
    /// Set by Awake; other classes reach the panel through this field.
    /// </summary>
    public static UiPlayer ins;
    public R r;
    /// <summary>
    /// Widgets currently shown; destroyed and rebuilt by every ToggleOn and cleared by ToggleOff.
    /// </summary>
    [HideInInspector] public List<UiSlotItem> usis = new List<UiSlotItem>();
    /// <summary>
    /// Keys 0 to n-1 are filled by SetSubpopup_equiped; 1000 (unequipped) and 2000 (counterparty
    /// items) are read without a ContainsKey check, so those entries must already exist in the
    /// serialized dictionary.
    /// </summary>
    public Dictionary<int, UiSlot> uiSlots;
    List<UiSlotLi> uiSlotLis = new List<UiSlotLi>();
    List<UiSkillLi> uiSkillLis = new List<UiSkillLi>();

    public Type type;

    /// <summary>
    /// player is set by Init; other is the counterparty passed to ToggleOn and is null when the
    /// panel opens without one.
    /// </summary>
    ITransactable player, other;
    public UiSlotItem selectedUSI;
    /// <summary>
    /// Item data of the last selection; it outlives widget rebuilds so SelectInitUiSlotItem can
    /// find the matching new widget.
    /// </summary>
    SlotItemS selectedSlotItmeS;
    public bool canDragUSI;
    /// <summary>
    /// Run by ToggleOff; Use and Dump pass it back into ToggleOn so it survives their rebuilds.
    /// </summary>
    Action actOnToggleOff;

    protected virtual void Awake()
    {
        // The prefab reference is deactivated here, and SetSubpopup_equiped activates each clone
        // explicitly when it creates it.
        r.p_slotLi.gameObject.SetActive(false);

        ins = this;
    }

    /// <summary>
    /// Casts the player to Controllable and fills uiSlots, which ToggleOn reads, so it has to come
    /// first.
    /// </summary>
    public void Init(ITransactable _player)
    {
        player = _player;
        SetSubpopup_equiped();
        SetSubpopup_unequiped();
    }

    public void ToggleOn(Type _type, ITransactable _other, Action _actOnToggleOff = null)
    {
        if (App.ins.isShowBannerOnInvenOpen)
        {
            App.ins.ToggleBanner(true);
        }
        if (UiControl.ins)
        {
            // Local gameplay input is paused while the panel is open; ToggleOff turns it back on.
            UiControl.ins.isUpdateLocalInput = false;
        }

        actOnToggleOff = _actOnToggleOff;
        other = _other;
        r.closeBtn.SetActive(true);
        r.root.gameObject.SetActive(true);

        // Old widgets are destroyed first so rebuilds from Use or Dump don't duplicate items.
        usis.DestroyAndClear();
        List<SlotItemS> siSs = player.GetSiSs();
        for (int i = 0; i < siSs.Count; i++)
        {
            int uiSlotIdx = siSs[i].uiSlotIdx;

            // With a counterparty open, equipped items (index below 1000) whose item allows
            // dragging are shown in the unequipped slot instead, e.g. index 3 becomes 1000.
            if (other != null && uiSlotIdx < 1000 && siSs[i].p.canDragUSI) uiSlotIdx = 1000;

            // Items whose index has no UiSlot get no widget.
            if (uiSlots.ContainsKey(uiSlotIdx))
            {
                UiSlot uiSlot = uiSlots[uiSlotIdx];
                SlotItemS siS = siSs[i];
                UiSlotItem usi = Instantiate(r.p_itemSlot);
                usi.Init(siS, uiSlot);
                usis.Add(usi);
            }
        }

        if (other != null)
        {
            List<SlotItemS> otherSiSs = other.GetSiSs();
            for (int i = 0; i < otherSiSs.Count; i++)
            {
                SlotItemS usiS = otherSiSs[i];
                UiSlotItem usi = Instantiate(r.p_itemSlot).GetComponent<UiSlotItem>();
                // Each counterparty item is parented into slot 2000, and that slot's owner is set
                // to the counterparty.
                usi.gameObject.AttachTo(uiSlots[2000].uiSlotItemRoot, Vector2.zero);
                usi.Init(usiS, uiSlots[2000]);
                uiSlots[2000].uiSlotOwner = other;
                usis.Add(usi);
            }
        }

        // Handlers are wired after both loops so every widget selects itself; usi is a new local
        // each iteration, so each lambda captures its own widget.
        for (int i = 0; i < usis.Count; i++)
        {
            UiSlotItem usi = usis[i];
            usi.del_onClick = () => SelectUiSlotItem(usi);
        }

        // The mode is applied only after the widgets exist, because SetInvenType filters them and
        // selects one.
        SetInvenType(_type);
        UpdateUI();
    }

    /// <summary>
    /// Undoes ToggleOn in order: restores banner and input, runs the stored callback, destroys
    /// widgets, hides the panel, then saves and syncs user data.
    /// </summary>
    public void ToggleOff(bool isHideTab)
    {
        if (App.ins.isShowBannerOnInvenOpen)
        {
            App.ins.ToggleBanner(false);
        }
        if (UiControl.ins)
        {
            UiControl.ins.isUpdateLocalInput = true;
        }

        if (actOnToggleOff != null) actOnToggleOff();
        usis.DestroyAndClear();
        r.root.gameObject.SetActive(false);
        r.closeBtn.SetActive(false);
        User.ins.SaveAllAndSync();
    }
    public void ToggleOpenBtn(bool _isOn)
    {
        r.openBtn.SetActive(_isOn);
    }

    /// <summary>
    /// Flags passed to ToggleSubPopup follow the order craft, equipped, other, equipped skills,
    /// unequipped, journal, stat; a mode with no case, such as Upgrade, only updates type.
    /// </summary>
    public void SetInvenType(Type _type)
    {
        type = _type;
        switch (_type)
        {
            case Type.Invetory:
                canDragUSI = true;
                // Inventory hides skill widgets and passive-skill rows; Skill mode shows only
                // skill widgets.
                for (int i = 0; i < usis.Count; i++)
                    usis[i].gameObject.SetActive(!(usis[i].siS.p is Skill));
                for (int i = 0; i < uiSlotLis.Count; i++)
                    uiSlotLis[i].gameObject.SetActive(!(uiSlotLis[i].slot.type == Slot.Type.PassiveSkill));

                r.sr_uiSlotLis.verticalNormalizedPosition = 1;
                ToggleSubPopup(false, true, false, false, true, false, false);
                SelectInitUiSlotItem();
                break;
            case Type.Safe:
            case Type.Transaction:
                canDragUSI = true;
                ToggleSubPopup(false, false, true, false, true, false, false);
                // SetSubPopup_others reads other, so these modes need a counterparty from
                // ToggleOn.
                SetSubPopup_others();
                SelectInitUiSlotItem();
                break;
            case Type.RepairAndUpgrade:
                canDragUSI = true;
                ToggleSubPopup(false, true, false, false, true, false, false);
                SelectInitUiSlotItem();
                break;
            case Type.Craft:
                canDragUSI = true;
                ToggleSubPopup(true, false, false, false, true, false, false);
                SelectInitUiSlotItem();
                break;
            case Type.Skill:
                canDragUSI = true;
                for (int i = 0; i < usis.Count; i++)
                    usis[i].gameObject.SetActive(usis[i].siS.p is Skill);
                // One skill row per WeaponA or WeaponB slot of the player, which must be a
                // Controllable.
                SetSubpopup_skill(((Controllable)player).slots.FindAll(x => x.type == Slot.Type.WeaponA || x.type == Slot.Type.WeaponB));
                r.sr_uiSlotLis.verticalNormalizedPosition = 1;
                ToggleSubPopup(false, false, false, true, true, false, false);
                SelectInitUiSlotItem();
                break;
            case Type.Character:
                canDragUSI = true;
                ToggleSubPopup(false, false, false, false, false, true, true);
                // Character mode casts the player to Pawn and fills stats, journal and detail view
                // directly instead of selecting an item.
                SetSubPopup_stat(((Pawn)player).s.statSs);
                SetSubPopup_journal((Pawn)player);
                UiSlotItemDetail.ins.UpdateUi((Pawn)player);
                break;
            case Type.Learn:
                canDragUSI = true;
                ToggleSubPopup(false, false, true, false, false, false, false);
                SetSubPopup_others();
                SelectInitUiSlotItem();
                break;
            case Type.Ride:
                // Ride is the only mode that turns dragging off.
                canDragUSI = false;
                ToggleSubPopup(false, true, false, false, false, false, true);
                SelectInitUiSlotItem();
                break;
        }
    }

    /// <summary>
    /// Called on open and after every gold change.
    /// </summary>
    public void UpdateUI()
    {
        r.txt_playersName.text = player.GetName();
        r.txt_playerGold.text = player.GetGold();
        r.txt_playerInvenWeight.text = player.GetMass();
    }

    /// <summary>
    /// Destroys previous rows, then stores each new row's UiSlot under the slot's list index,
    /// overwriting old entries so a second Init doesn't hit duplicate keys.
    /// </summary>
    void SetSubpopup_equiped()
    {
        for (int i = 0; i < uiSlotLis.Count; i++)
        {
            Destroy(uiSlotLis[i].gameObject);
        }
        uiSlotLis.Clear();

        Controllable controllable = (Controllable)player;
        for (int i = 0; i < controllable.slots.Count; i++)
        {
            Slot slot = controllable.slots[i];
            UiSlotLi uiSlotLi = Instantiate(r.p_slotLi);
            uiSlotLi.gameObject.SetActive(true);
            UiSlot uiSlot = uiSlotLi.uiSlot;
            if (uiSlots.ContainsKey(i))
            {
                uiSlots[i] = uiSlot;
            }
            else
            { 
                uiSlots.Add(i, uiSlot);
            }
            uiSlotLi.gameObject.AttachTo(r.root_uiSlotLis, Vector3.zero, Vector3.zero, Vector3.one);
            uiSlotLi.Init(i, slot);
            uiSlotLis.Add(uiSlotLi);
            uiSlot.Init(controllable, controllable.slots[i], uiSlotLi);
        }
    }
    void SetSubpopup_unequiped()
    {
        // Slot 1000 receives the player but no Slot or row.
        uiSlots[1000].Init((Controllable)player, null, null);
    }
    void SetSubPopup_others()
    {
        r.txt_othersName.text = other.GetName();
        r.txt_othersGold.text = other.GetGold();
    }

    void SetSubpopup_skill(List<Slot> _slots)
    {
        uiSkillLis.DestroyAndClear();
        for (int i = 0; i < _slots.Count; i++)
        {
            UiSkillLi uiSkillLi = Instantiate(r.p_uiSkillLi);
            uiSkillLi.gameObject.AttachTo(r.root_uiSkillLis, Vector3.zero, Vector3.zero, Vector3.one);
            // Each row is built from the item held in that weapon slot.
            uiSkillLi.Init(_slots[i].si);
            uiSkillLis.Add(uiSkillLi);
        }
    }

    void SetSubPopup_stat(List<StatS> stats)
    {
        UiStat.ins.SetUiStatListItems((Pawn)player, stats);
    }

    void SetSubPopup_journal(Pawn pawn)
    {
        UiQuest.ins.SetUiQuestLis(pawn);
    }

    void ToggleSubPopup(bool _craft, bool _equiped, bool _other, bool _equipedSkills, bool _unequiped, bool _journal, bool _stat)
    {
        r.root_craft.SetActive(_craft);
        r.root_equiped.SetActive(_equiped);
        r.root_others.SetActive(_other);
        r.root_equipedSkills.SetActive(_equipedSkills);
        r.root_unequiped.SetActive(_unequiped);
        r.root_journal.SetActive(_journal);
        r.root_stat.SetActive(_stat);
    }

    /// <summary>
    /// Only reparents the selected widget under slot 2000; no item data or gold changes here.
    /// </summary>
    public void Sell()
    {
        selectedUSI.rectTr.SetParent(uiSlots[2000].uiSlotItemRoot);
    }

    /// <summary>
    /// An installable is spawned and held unless its instance is already held, placed at the user's
    /// pawn plus pickupPosOffset rotated by the pawn's facing; an eatable is eaten and the panel
    /// rebuilt with the same mode, counterparty and callback.
    /// </summary>
    public void Use()
    {
        SlotItem sltIte = selectedUSI.siS.p;
        if (sltIte is Installable && !(selectedUSI.siS.ins is Installable held && held.isHeld))
        {
            Installable inst = Instantiate((Installable)sltIte, User.ins.pawn.tr.position + User.ins.pawn.tr.rotation * User.ins.pawn.pickupPosOffset, User.ins.pawn.tr.rotation);
            inst.InitInstance(User.ins.pawn, selectedUSI.siS);
            inst.Hold();
        }
        else if (sltIte is Eatable)
        {
            print("eat...");
            ((Eatable)sltIte).Eat((Controllable)player, selectedUSI.siS);
            ToggleOn(type, other, actOnToggleOff);
        }
    }

    /// <summary>
    /// Acts on the last selected item data, then rebuilds the panel with the same mode,
    /// counterparty and callback.
    /// </summary>
    public void Dump()
    {
        print("dump");
        ((Controllable)player).TryRemoveSiFromSlotByUiPlayer(selectedSlotItmeS);
        ((Controllable)player).DumpSiS(selectedSlotItmeS);
        ToggleOn(type, other, actOnToggleOff);
    }

    /// <summary>
    /// Prefers the widget for the previous item data (Inventory and Skill), then falls back to the
    /// first Thing, the first Skill, or in Transaction the first widget; other modes end with null,
    /// which SelectUiSlotItem ignores.
    /// </summary>
    void SelectInitUiSlotItem()
    {
        selectedUSI = null;

        if (selectedSlotItmeS != null)
        {
            switch (type)
            {
                case Type.Invetory:
                    selectedUSI = usis.Find(x => x.siS == selectedSlotItmeS);
                    break;

                case Type.Skill:
                    selectedUSI = usis.Find(x => x.siS == selectedSlotItmeS && x.siS.p is Skill);
                    break;
                case Type.Transaction:
                    selectedUSI = null;
                    break;
            }
        }

        if (selectedUSI == null)
        {
            switch (type)
            {
                case Type.Invetory:
                    selectedUSI = usis.Find(x => x.siS.p is Thing);
                    break;

                case Type.Skill:
                    selectedUSI = usis.Find(x => x.siS.p is Skill);
                    break;
                case Type.Transaction:
                    selectedUSI = usis.Count > 0 ? usis[0] : null;
                    break;
            }
        }

        SelectUiSlotItem(selectedUSI);
    }

    /// <summary>
    /// Null returns early and keeps the old item data; otherwise every widget is deselected before
    /// this one is highlighted and shown in the detail view.
    /// </summary>
    void SelectUiSlotItem(UiSlotItem _usi)
    {
        if (_usi == null) return;

        selectedUSI = _usi;
        selectedSlotItmeS = _usi.siS;

        for (int i = 0; i < usis.Count; i++)
            usis[i].Select(false);

        selectedUSI.Select(true);
        UiSlotItemDetail.ins.UpdateUi(type, selectedUSI);
    }
    /// <summary>
    /// Buying when the buyer is the local controller, selling otherwise. Returns false only when
    /// the buyer lacks gold; true means a confirmation popup was shown, not that the trade
    /// happened.
    /// </summary>
    public bool TryTransaction(ITransactable _seller, ITransactable _buyer, UiSlotItem _uiSlotItem)
    {
        print("TryTransaction");
        SlotItemS _si = _uiSlotItem.siS;
        if ((Actor)_buyer == GameManager.ins.localCtrl)
        {
            // 구매
            var price = _si.price.c;
            if (HasEnoughMoney(price))
            {
                // N0 formats with group separators and no decimals, e.g. 12345 becomes 12,345.
                string defaultMsg = "It will cost " + price.ToString("N0") + "G. Do you want to proceed?";
                string customMsg = price.ToString("N0") + "G가 소모됩니다. 계속 진행하시겠습니까?";

                Jui.ins.ShowPopupYesNo(JLang.Get(defaultMsg, customMsg), () => {
                    // Gold moves only if the item transfer into slot 1000 succeeds; cancelling
                    // sends the widget and its data back to slot 2000.
                    if (uiSlots[1000].Transact(_uiSlotItem, _uiSlotItem.uiSlot)) PayGold(_buyer, _seller, price);
                }, () => {
                    _uiSlotItem.transform.SetParent(uiSlots[2000].uiSlotItemRoot);
                    _si.uiSlotIdx = 2000;
                });
                return true;
            }
            else
            {
                Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Not enough gold.", "소지금이 부족합니다."), 1.5f, true, true);
                return false;
            }
        }
        else
        {
            // 판매
            var price = _si.price.c * 0.7f;

            string defaultMsg = "Do you want to sell it at " + price.ToString("N0") + "G?";
            string customMsg = price.ToString("N0") + "G에 판매합니다. 계속 진행하시겠습니다.";

            Jui.ins.ShowPopupYesNo(JLang.Get(defaultMsg, customMsg), () => {
                if (uiSlots[2000].Transact(_uiSlotItem, _uiSlotItem.uiSlot)) PayGold(_buyer, _seller, price);
                // Saves after the confirmation whether or not the transfer succeeded; cancelling
                // re-initializes the widget in its current slot.
                User.ins.SaveAllAndSync();
            }, () => _uiSlotItem.Init(_si, _uiSlotItem.uiSlot));

           return true;
        }
    }

    /// <summary>
    /// Needs a previous selection. The price depends on the current level; on confirmation gold is
    /// paid to no one, the level rises by one, stats are recomputed and the detail view refreshed.
    /// </summary>
    public void TryUpgrade()
    {
        var price = selectedSlotItmeS.p.GetUpgradePrice(selectedSlotItmeS.lv);

        if (HasEnoughMoney(price))
        {
            var txt = JLang.Get("Do you want to buy it?", "이 아이템을 업그레이드하겠습니까?");
            txt += "\n" + price + "G";
            Jui.ins.ShowPopupYesNo(txt, () => {
                print("upgrade!");
                PayGold(GameManager.ins.localCtrl, null, price);
                selectedSlotItmeS.lv++;
                StatStatic.InitStatSs(selectedSlotItmeS);
                SelectUiSlotItem(selectedUSI);
            }, () => {
                print("cancel...");
            });
        }
        else
        {
            Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Not enough gold.", "소지금이 부족합니다."), 1.5f, true, true);
        }
    }

    /// <summary>
    /// Always compares with the local controller's gold, whichever party is buying.
    /// </summary>
    bool HasEnoughMoney(float _price)
    {
        return _price <= ((Pawn)GameManager.ins.localCtrl).s.gold;
    }

    // 거래 대금: 사는 쪽 지갑(Pawn.s.gold)에서 파는 쪽으로
    void PayGold(ITransactable _payer, ITransactable _payee, float _price)
    {
        ((Pawn)_payer).s.gold -= _price;
        // A null payee, as in upgrades, means the gold is only removed.
        if (_payee != null) ((Pawn)_payee).s.gold += _price;
        UpdateUI();
        // Counterparty gold text is refreshed only while a counterparty is open.
        if (other != null) SetSubPopup_others();
    }






    /// <summary>
    /// The p_ fields are prefabs cloned at runtime; the root_ fields are panel roots or parents for
    /// clones.
    /// </summary>
    [Serializable]
    public class R
    {
        public GameObject root;
        public GameObject root_others;
        public GameObject root_craft;
        public GameObject root_equiped;
        public GameObject root_equipedSkills;
        public GameObject root_unequiped;
        public GameObject root_journal;
        public GameObject root_stat;

        public GameObject openBtn;
        public GameObject closeBtn;
        

        public Text txt_othersName;
        public Text txt_playersName;
        public Text txt_playerGold;
        public Text txt_othersGold;
        public Text txt_playerInvenWeight;
        public Text txt_playerSkillGold;



        public UiSlotItem p_itemSlot;

        public UiSlotLi p_slotLi;
        public ScrollRect sr_uiSlotLis;
        public Transform root_uiSlotLis;

        public UiSkillLi p_uiSkillLi;
        public ScrollRect sr_uiSkillLis;
        public Transform root_uiSkillLis;
    }

    /// <summary>
    /// Upgrade has no case in SetInvenType or SelectInitUiSlotItem.
    /// </summary>
    public enum Type
    {
        Invetory,
        Safe,
        Transaction,
        RepairAndUpgrade,
        Craft,
        Upgrade,
        Skill,
        Character,
        Learn,
        Ride,
    }
}
