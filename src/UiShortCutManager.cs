/*
 * Maps a controllable's shortcut-capable slots onto the 6 left buttons, or onto 11 buttons (6 left
 * and 5 right) when more than 6 such slots exist. It also routes button clicks to item or skill
 * use. InitAllShortcuts must run first, because the other methods read shortCutBtns and ctrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CivilizationBuildingSystem;
using UnityEngine;

public class UiShortCutManager : MonoBehaviour
{
    [SerializeField]
    GameObject rightBtnsRoot;
    [SerializeField]
    UiShortCutBtn[] leftBtns;
    [SerializeField]
    UiShortCutBtn[] rightBtns;

    [HideInInspector]
    public UiShortCutBtn[] shortCutBtns;

    public static UiShortCutManager ins;
    Controllable ctrl;

    private void Awake()
    {
        ins = this;
    }



    public void InitAllShortcuts(Controllable _ctrl = null)
    {
        if (_ctrl != null)
        {
            this.ctrl = _ctrl;
        }

        // Slots are filtered by their type's isShortcutAvailable flag in
        // SlotItemManager.slotTypes, keeping their order.
        List<Slot> slots = ctrl.slots.FindAll(hasShortcut);

        // For example, 8 slots give 11 buttons, with slots 0 to 7 bound and buttons 8 to 10
        // cleared. With 14 slots, only the first 11 are bound.
        bool isNeedRightBtn = slots.Count > 6;

        if (isNeedRightBtn)
        {
            rightBtnsRoot.SetActive(true);

            shortCutBtns = new UiShortCutBtn[11];
            for (int i = 0; i < 6; i++)
            {
                shortCutBtns[i] = leftBtns[i];
            }
            for (int i = 0; i < 5; i++)
            {
                shortCutBtns[i + 6] = rightBtns[i];
            }
        }
        else
        {
            rightBtnsRoot.SetActive(false);

            shortCutBtns = new UiShortCutBtn[6];
            for (int i = 0; i < 6; i++)
            {
                shortCutBtns[i] = leftBtns[i];
            }
        }

        for (int i = 0; i < shortCutBtns.Length; i++)
        {
            if (i < slots.Count)
            {
                slots[i].shortCutBtn = shortCutBtns[i];
                shortCutBtns[i].Init(slots[i]);

            }
            else
            {
                shortCutBtns[i].Init(null);
            }
        }
    }

    /// <summary>
    /// Re-runs Init with each button's current slot. Buttons cleared earlier have a null slot and
    /// stay cleared.
    /// </summary>
    public void UpdateAllShortcusts()
    {
        for (int i = 0; i < shortCutBtns.Length; i++)
        {
            shortCutBtns[i].Init(shortCutBtns[i].slot);
        }
    }

    /// <summary>
    /// _idx indexes ctrl.slots, not the buttons. A slot without a button is skipped.
    /// </summary>
    public void UpdateShortcut(int _idx)
    {
        if (ctrl.slots[_idx].shortCutBtn) ctrl.slots[_idx].shortCutBtn.Init(ctrl.slots[_idx]);
    }

    static Predicate<Slot> hasShortcut = x =>
    {
        return SlotItemManager.slotTypes[x.type].isShortcutAvailable;
    };

    /// <summary>
    /// _idx is a button index. The click is ignored if the controllable can't change items, the
    /// button is empty, or the item can't be used.
    /// </summary>
    public void OnClick_shortCut(int _idx)
    {

        var si = shortCutBtns[_idx].si;

        if (!ctrl.canChangeSI)
        {
            return;
        }

        if (si == null)
        {
            return;
        }
        // 바로 아이템 사용
        // 소비류 / 무기
        if (!si.s.canUse)
            return;

        if(si is Thing)
        {
            var thing = (Thing)si;
            var stype = thing.type;

            switch (stype)
            {
                case Thing.Type.Food:
                    ctrl.UseSlotItem(thing.s);
                    break;
                default:
                    // A non-food thing takes its btnIndex: the thing previously there is set to
                    // -1, this thing gets that index, and then it is used.
                    var btnIdx = thing.btnIndex;
                    if (ctrl.btnThings[btnIdx] != null)
                        ActorStatic.SetBtnIdx(ctrl.btnThings[btnIdx].s, -1);
                    ActorStatic.SetBtnIdx(thing.s, btnIdx);
                    ctrl.UseSlotItem(thing.s);
                    break;
            }
        }
        else if(si is Skill)
        {
            // Skills are used through Skill.Use with this controllable and true.
            Skill s = (Skill)si;
            s.Use(ctrl, true);
        }
    }
}
