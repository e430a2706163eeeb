/*
 * Runs a pawn's setup and item bookkeeping on top of Controllable, with its persistent data held
 * in a PawnS. Start picks that data, taking the user's first pawn state when local, before
 * anything reads it. It then retags the hierarchy by faction, links item prefabs, updates slots
 * and reads hit points. AddSiS and DumpSiS keep curThingsMass in step with the items in s.thingSs.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class Pawn : Controllable
{
    [SerializeField]
    bool showPawnInfo;
    public Vector3 pickupPosOffset;
    public Ride curRide;
    public PawnS s;
    protected Camera cam;
    protected bool canBeAttacked;

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected virtual void Start()
    {
        isLocal = IsLocal();

        // Without pView, or for a non-local pawn, s must already be assigned, since the steps
        // below read it.
        if (pView)
        {
            if (isLocal)
            {
                s = User.ins.s.pawnSs[0];
                GameManager.ins.uiCtrls[GameManager.CtrlType.humanFps].HandOver(GetComponentInChildren<UiControl>(), this);
            }
            JMethod.ChangeTagsRecursively(tr, s.faction.ToString());
        }

        SlotItemStatic.LinkPrefab(s.thingSs, this);

        UpdateSlots();
        // Hit points are read only after s is in place, from its Hp stat.
        hp = StatStatic.Get(s.statSs, StatType.Hp);
    }

    protected virtual void UpdateSlots()
    {
        if (s.thingSs == null) return;

        for (int i = 0; i < s.thingSs.Count; i++)
        {
            if (s.thingSs[i].uiSlotIdx >= 0 && s.thingSs[i].uiSlotIdx < slots.Count)
            {
                Slot slot = slots[s.thingSs[i].uiSlotIdx];
            }
        }
    }

    public virtual void Spawn(Vector3 _pos, Quaternion _rot)
    { }

    public virtual void ChangeExp(float deltaExp)
    { }

    public virtual void Aim(Vector3 aimPos)
    { }

    public override bool AddSiS(SlotItemS _siS)
    {
        float mass = _siS.GetMass();

        // Reaching exactly the capacity is allowed: with massCapa 50 and 45 carried, a mass 5 item
        // fits (50) and a mass 6 item is refused (51).
        if (mass + curThingsMass > massCapa)
        {
            print("too heavy");
            return false;
        }

        curThingsMass += mass;

        SlotItemStatic.AddSlotItemS(s.thingSs, _siS, ActorStatic.GetQuantity(_siS));

        print(mass + "/" + curThingsMass);
        return true;
    }

    public override void DumpSiS(SlotItemS _siS)
    {
        float mass = _siS.GetMass();

        curThingsMass -= mass;

        s.thingSs.Remove(_siS);
    }

    public override List<SlotItemS> GetSiSs()
    {
        return s.thingSs;
    }

    public override string GetGold()
    {
        return s.gold + "G";
    }
}
