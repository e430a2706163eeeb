/*
 * Defines a weapon or item that can sit on an action button, with its type, stack flag and button
 * index. Applying it to a button stores it in the controller's btnThings and records the index in
 * its state, and clearing resets that index to -1.
 */
using UnityEngine;
using Sirenix.OdinInspector;

//액션 버튼에 올라가는 아이템이나 무기
public class Thing : SlotItem
{
    /// <summary>
    /// Kinds of things. Lookups elsewhere key on these values.
    /// </summary>
    public enum Type
    {
        Hand,
        Melee,
        Knife,
        Grenade,
        Flash,
        Pistol,
        AutomaticRifle,
        ManualRifle,
        GLauncher,
        Rpg,
        Bow,
        Gun,
        Missile,
        Spread,
        AmorPiercing,
        FpsFist,
        FpsMelee,
        FpsKnife,
        FpsThrow,
        GroundInstall,
        Ammo,
        Food,
    }

    [FoldoutGroup("SlotItem")]
    public Type type;
    [FoldoutGroup("SlotItem")]
    public bool canStack;
    //이 아이템이 올라가는 액션 버튼
    [FoldoutGroup("SlotItem")]
    public int btnIndex;

    /// <summary>
    /// Both the controller's array entry and the state index are written, so they agree after this
    /// call.
    /// </summary>
    public virtual void OnAppliedAtBtn(Controllable _ctrl, int _btnIdx)
    {
        _ctrl.btnThings[_btnIdx] = this;
        ActorStatic.SetBtnIdx(s, _btnIdx);
    }

    /// <summary>
    /// Only resets the recorded index. The controller's btnThings entry is not cleared here.
    /// </summary>
    public virtual void OnClearedFromBtn(Controllable _ctrl)
    {
        ActorStatic.SetBtnIdx(s, -1);
    }
}
