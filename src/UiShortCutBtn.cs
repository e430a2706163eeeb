/*
 * Binds one shortcut button to a Slot. Init caches the item's icon, name, quantity, cooldown and
 * ammo data, and registers the button with the item through SetShortcutBtn. Update refreshes the
 * quantity or ammo text and the cooldown fill every 0.1 s. A null slot, or a slot with no item,
 * hides every element and disables the component so Update stops.
 */
using System;
using System.Text;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class UiShortCutBtn : MonoBehaviour
{
    public SlotItem si;

    [SerializeField]
    private Image img_icon;

    [SerializeField]
    private Image img_coolTime;

    [SerializeField]
    private Image img_disable;

    [SerializeField]
    private Image[] img_selectedMarks;

    [SerializeField]
    private Text txt_name;

    [SerializeField]
    private Text txt_ammo;

    [HideInInspector]
    public Slot slot;
    /// <summary>
    /// These cached references point into si.s, so each refresh reads live values without searching
    /// again.
    /// </summary>
    StatS coolTime;
    StatS magCapa;

    ActorData ammoInMag;
    ActorData ammoQuantity;
    ActorData quantity;

    /// <summary>
    /// Holds the reciprocal of coolTime.m, so the fill is c divided by m. For example, m=5 and
    /// c=2.5 give 0.5.
    /// </summary>
    float coolTimeModiR;

    float t;

    public Thing slotItemThing;

    StringBuilder sb_ammo = new StringBuilder();

    public void Init(Slot _slot)
    {
        slot = _slot;

        if (_slot == null || _slot.si == null)
        {
            img_icon.gameObject.SetActive(false);
            img_coolTime.gameObject.SetActive(false);
            img_disable.gameObject.SetActive(false);
            txt_name.gameObject.SetActive(false);
            txt_ammo.gameObject.SetActive(false);
            ToggleSelectMark(-1);
            enabled = false;
            si = null;
            slotItemThing = null;
        }
        else
        {
            enabled = true;

            this.si = _slot.si;
            img_icon.sprite = si.icon;
            txt_name.text = si.fullName.ToStr();

            txt_ammo.text = string.Empty;

            img_icon.gameObject.SetActive(true);
            txt_name.gameObject.SetActive(true);
            txt_ammo.gameObject.SetActive(true);

            slotItemThing = si as Thing;

            quantity = ActorStatic.Get(si.s.datas, ActorData.Type.Quantity);
            si.SetShortcutBtn(this);

            for (int i = 0; i < img_selectedMarks.Length; i++)
            {
                img_selectedMarks[i].gameObject.SetActive(false);
            }

            // The item's BtnIdx data chooses which selected mark is lit. Without it, -1 is passed
            // and no mark is lit.
            if (ActorStatic.Get(si.s.datas, ActorData.Type.BtnIdx) != null)
                ToggleSelectMark((int)ActorStatic.Get(si.s.datas, ActorData.Type.BtnIdx).val);
            else
                ToggleSelectMark(-1);

            coolTime = StatStatic.Get(si.s.stats, StatType.CoolTime);
            if (coolTime != null)
                coolTimeModiR = 1 / coolTime.m;

            img_coolTime.gameObject.SetActive(coolTime != null);

            // The ammo fields are assigned only for weapons. For other items they keep the values
            // from an earlier Init.
            if (si is WeaponBase)
            {
                var weapon = (WeaponBase)si;

                ammoInMag = ActorStatic.Get(weapon.s.datas, ActorData.Type.AmmoInMag);
                if (weapon.ammoS != null)
                {
                    ammoQuantity = ActorStatic.Get(weapon.ammoS.datas, ActorData.Type.Quantity);
                }
                else
                {
                    ammoQuantity = null;
                }
            }

            // An item with canUse false shows the disable overlay.
            if (!si.s.canUse)
            {
                img_disable.gameObject.SetActive(true);
            }
            else
            {
                img_disable.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Lights only the mark whose index equals _btnIdx. An index outside the array, such as -1,
    /// turns all marks off.
    /// </summary>
    public void ToggleSelectMark(int _btnIdx)
    {
        for (int i = 0; i < img_selectedMarks.Length; i++)
        {
            img_selectedMarks[i].gameObject.SetActive(i == _btnIdx);
        }
    }

    void Update()
    {
        // The refresh runs at most once every 0.1 s.
        t += Time.deltaTime;
        if (t < 0.1f)
            return;
        t = 0;

        if (slotItemThing)
        {
            switch (slotItemThing.type)
            {
                case Thing.Type.Melee:
                case Thing.Type.Knife:
                case Thing.Type.FpsFist:
                case Thing.Type.FpsMelee:
                case Thing.Type.FpsKnife:
                case Thing.Type.Hand:
                    break;
                case Thing.Type.Grenade:
                case Thing.Type.FpsThrow:
                    txt_ammo.text = quantity.val.ToString();
                    break;
                // The food cooldown drops by 0.1 on each 0.1 s tick, so about 1 per second.
                // Because the check comes before the subtraction, c can end slightly below 0; for
                // example, 0.05 becomes -0.05 and then stops.
                case Thing.Type.Food:
                    if (coolTime.c >= 0)
                        coolTime.c -= 0.1f;
                    img_coolTime.fillAmount = coolTime.c * coolTimeModiR;

                    txt_ammo.text = quantity.val.ToString();
                    break;
                default:
                    if (ammoInMag == null)      // 탄창 없는 무기 (탈것의 열 게이지 총)
                        break;
                    if (ammoQuantity != null)
                    {
                        // Shows the magazine count over the reserve, as in "12/48", or "12/0" when
                        // there is no ammo record. The StringBuilder is cleared and reused on each
                        // tick.
                        sb_ammo.Length = 0;
                        sb_ammo.AppendFormat("{0}/{1}", ammoInMag.val, ammoQuantity.val);
                        txt_ammo.text = sb_ammo.ToString();
                    }
                    else
                    {
                        sb_ammo.Length = 0;
                        sb_ammo.AppendFormat("{0}/{1}", ammoInMag.val, "0");
                        txt_ammo.text = sb_ammo.ToString();
                    }
                    break;
            }
        }
        else if(coolTime != null)
            img_coolTime.fillAmount = coolTime.c * coolTimeModiR;
    }
}
