/*
 * Builds a weapon item's live state when it is set up: it caches the item's stat entries and
 * magazine count, then links the matching ammo item from the owning pawn's inventory. HasAmmo then
 * uses both to decide whether the weapon can still fire or reload.
 */
using UnityEngine;
using Sirenix.OdinInspector;

//사람과 탈것 무기의 공통 부분. InitInstance에서 s.stats, s.datas, 주인의 인벤토리로 값을 찾는다.
public class WeaponBase : Thing
{
    [FoldoutGroup("Weapon")]
    public Shot p_shot;
    [FoldoutGroup("Weapon")]
    public Shot overridePShot;
    [FoldoutGroup("Weapon")]
    public Ammo ammo;
    [FoldoutGroup("Weapon")]
    public float offensePoint;
    [FoldoutGroup("Weapon")]
    public float defensePoint;
    [FoldoutGroup("Weapon")]
    public AudioClip ac_ready, ac_hide, ac_fire, ac_reload, ac_aim;

    [HideInInspector]
    public AudioSource aSource_shot;
    [HideInInspector]
    public StatS power, magCapa, atkInterval, atkRange, knockBack, crtChance, crtRate, accuracyFactor;
    [HideInInspector]
    public ActorData ammoInMag;
    [HideInInspector]
    public ActorData ammoQuantity;
    [HideInInspector]
    public SlotItemS ammoS;

    public override SlotItem InitInstance(Controllable _ctrl, SlotItemS _s)
    {
        base.InitInstance(_ctrl, _s);
        power = s.stats.Get(StatType.Power);
        magCapa = s.stats.Get(StatType.MagCapa);
        atkInterval = s.stats.Get(StatType.AtkInterval);
        atkRange = s.stats.Get(StatType.AtkRange);
        knockBack = s.stats.Get(StatType.KnockBack);
        crtChance = s.stats.Get(StatType.CrtChance);
        crtRate = s.stats.Get(StatType.CrtRate);
        accuracyFactor = s.stats.Get(StatType.AccuracyFactor);
        ammoInMag = ActorStatic.Get(s.datas, ActorData.Type.AmmoInMag);
        // The ammo item is linked only when an ammo prefab is set and the controller is a Pawn.
        // Find takes the first inventory entry whose p is that prefab, or null if there is none.
        SetAmmoS(ammo && _ctrl is Pawn ? ((Pawn)_ctrl).s.thingSs.Find(x => x.p == ammo) : null);
        return this;
    }

    public void SetAmmoS(SlotItemS _ammoS)
    {
        ammoS = _ammoS;
        // Reassigning with null also clears ammoQuantity, so a stale reserve count is never left
        // behind.
        ammoQuantity = _ammoS == null ? null : ActorStatic.Get(_ammoS.datas, ActorData.Type.Quantity);
    }

    //탄창이 없는 무기는 항상 true
    public bool HasAmmo()
    {
        if (ammoInMag == null)
            return true;
        // With a magazine, an empty magazine still counts as having ammo while the reserve holds
        // rounds: magazine 0 and reserve 12 gives true, while magazine 0 and no linked ammo item
        // gives false.
        return ammoInMag.val > 0 || (ammoQuantity != null && ammoQuantity.val > 0);
    }
}
