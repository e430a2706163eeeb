/*
 * Base class for anything a player or AI can control. It carries shared state: locality, faction,
 * stats, slots, buffs, carried mass, kills, deaths and the current State. Most action and event
 * methods are empty virtual hooks for subclasses. The base class implements experience and
 * levelling, mass capacity checks, item transactions that keep weapon ammo in sync, and physically
 * holding an Interactable in front of the camera. The hold coroutine runs until ThrowHoldingItr
 * stops it, and it uses the control and camera set on this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sirenix.Serialization;
using Sirenix.OdinInspector;

public class Controllable : Actor, IDestroyable, ITransactable
{
    /// <summary>
    /// Movement and condition states shared by every controllable. The base SetState does nothing,
    /// so subclasses decide how each state is used.
    /// </summary>
    public enum State
    {
        StandBy,
        Idle,
        Sprint,
        Aim,
        Crouch,
        Air,
        OnWater,
        Swim,
        Dive,
        OnLadder,
        KnockBack,
        Dead,
        Fly,
        Evade,
        Hitted,
        Ragdolled,
        StandingUp,
        Accel,
        Decel,
        Boost,

    }

    [SerializeField]
    private bool showCtrlInfo;

    [HideInInspector]
    public bool isLocal;
    [HideInInspector]
    public int startingIdx;
    public float record;
    [HideInInspector]
    public UiControl control;

    /// <summary> velocity relative to ground / ex. running on the moving train</summary>
    [HideInInspector]
    public Vector3 relVel;
    public bool isExposeInPlayerList;

    public List<StatR> statRs;
    public List<Slot> slots;
    public List<Thing> btnThings;
    public List<Skill> equipedSkills;
    public Animator anim;
    public Body body;

    [HideInInspector]
    public StatS hp;
    [HideInInspector]
    public StatS mp;
    [HideInInspector]
    public StatS stamina;

    [HideInInspector]
    public UiMarkController uiMarkCtrl;

[HideInInspector]
    public UiMark uiMark;

    [HideInInspector]
    public float totalDefense;

    public State state;
    public AudioSource aSource;
    [HideInInspector]
    public bool canChangeSI = true;

    public List<Buff> buffs = new List<Buff>();

    [HideInInspector]
    public Faction faction;

    /// <summary>
    /// Hold state: the object being held, the coroutine moving it, and the layer it had before
    /// being held so that ThrowHoldingItr can restore it.
    /// </summary>
    protected Interactable holdingItr;
    protected Coroutine holdingCoroutine;
    protected int holdingItrLayer;

    protected List<Shot> lockedOnShots = new List<Shot>();

    /// <summary>
    /// Carrying capacity and current carried mass. TryAddMass and UpdateCurThingsMass keep
    /// curThingsMass, and GetMass shows both.
    /// </summary>
    [HideInInspector]
    public float massCapa;
    [HideInInspector]
    public float curThingsMass;
    [HideInInspector]
    public int kills;
    [HideInInspector]
    public int deaths;
    [HideInInspector]
    public Ai ai;

    /// <summary>
    /// If no Animator is assigned in the Inspector, the first one found among the children is used.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        uiMarkCtrl = GetComponentInChildren<UiMarkController>();
 
        if(anim == null)
        {
            anim = GetComponentInChildren<Animator>();
        }
    }

    public virtual void Respawn()
    {

    }

    public virtual void Toggle(bool _isOn)
    {
        
    }

    public virtual void SetFaction(Faction _faction)
    {

    }

    public virtual void SetState(State _state)
    {
    }

    public virtual void UseSlotItem(SlotItemS _siS = null)
    {
        
    }

    public virtual void RemoveSiFromSlotByUiPlayer(SlotItem _si, System.Action act_onComplete)
    {

    }

    public virtual void ApplyInput(Vector2 _move, Vector2 _look, float _deltaT)
    {
        
    }

    /// <summary>
    /// Uses the Thing bound to button _idx. The return is null when that button has no Thing;
    /// otherwise it is whatever Use returns. The base ignores the target and option arguments.
    /// </summary>
    public virtual SlotItem ToggleBtnSlotItem(int _idx, bool _isOn, Actor _targetActor = null, int optIdx = 0)
    {
        if (btnThings[_idx] != null)
        {
            return btnThings[_idx].Use(null, _isOn);
        }

        return null;
    }

    public virtual void ToggleDefence(bool _isOn)
    {

    }

    public virtual void ToggleAccel(bool _isOn)
    {

    }

    public virtual void ToggleDecel(bool _isOn)
    {

    }

    public virtual void ToggleBoost(bool _isOn)
    {

    }

    public virtual void ToggleSprint(bool _isOn)
    {
        
    }

    public virtual void ToggleCrouch(bool _isOn)
    {

    }

    public virtual void Dash()
    {

    }

    public virtual void Evade()
    {

    }

    public virtual void Jump()
    {

    }

    public virtual void Reload()
    {

    }

    public virtual void ToLastCheckPoint()
    {

    }

    public virtual bool AddSiS(SlotItemS _siS)
    {
        return false;
    }

    public virtual void DumpSiS(SlotItemS _siS)
    {

    }

    /// <summary>
    /// Experience only counts on the local instance, and only a Pawn levels up.
    /// </summary>
    public virtual void AddExp(float _exp)
    {

        if (isLocal == false)
        {
            return;
        }

        if (this is Pawn)
        {
            Pawn p = ((Pawn)this);
            p.s.exp += _exp;

            var lv = p.s.lv;
            // The threshold is computed from the current level with the shown arguments.
            // Experience is never subtracted, so total experience is compared against each new
            // level's threshold.
            var needExp = JMethod.GetGeometricSequenceSum(100, 1.05f, lv);

            // A loop and not an if, so one large grant can raise several levels. Each level adds
            // one skill point.
            while (p.s.exp >= needExp)
            {
                p.s.lv += 1;
                p.s.skillPoint += 1;
                print("level up " + p.s.lv);

                lv = p.s.lv;
                needExp = JMethod.GetGeometricSequenceSum(100, 1.05f, lv);
            }

        }
        else if (this is Ride)
        {

        }
    }

    public virtual void OnSSetted()
    {

    }

    public virtual void OnEnemyShotFired(Shot _shot)
    {

    }

    public virtual void OnEnemyShotMissed(Shot _shot)
    {

    }

    public virtual void OnHit(DmgInfo _d)
    {

    }

    public virtual void OnDie(Die.Type _type, PhotonPlayer _killer, Vector3 _force)
    {

    }

    public virtual void OnBlock(DmgInfo _d)
    {

    }

    public virtual void OnBlocked(DmgInfo _d)
    {
        
    }

    /// <summary>
    /// Recomputes carried mass from scratch as the sum of GetMass over the list. An empty list
    /// gives 0.
    /// </summary>
    protected virtual void UpdateCurThingsMass(List<SlotItemS> _siSs)
    {
        curThingsMass = 0;

        for (int i = 0; i < _siSs.Count; i++)
        {
            curThingsMass += _siSs[i].GetMass();
        }
    }

    public virtual void Hold(Interactable _itr, Interaction.Hold _holdItr)
    {
        print("hold...");
        // The coroutine handle is kept so that ThrowHoldingItr can stop it.
        holdingCoroutine = StartCoroutine(IEnum_hold(_itr, _holdItr));
    }

    protected virtual IEnumerator IEnum_hold(Interactable _itr, Interaction.Hold _holdItr)
    {
        holdingItr = _itr;
        var camTr = control.curCam.camTr;
        var itrRg = _itr.GetComponent<Rigidbody>();
        // The held object's starting facing relative to this body, as a yaw-only rotation. It is
        // used to keep the object turned the same way while the body moves.
        var rotDif = Quaternion.LookRotation(Quaternion.FromToRotation(tr.forward, _itr.tr.forward) * Vector3.forward, Vector3.up);

        holdingItrLayer = _itr.gameObject.layer;
         // Moving the object to layer 10 lets the click raycast below, masked to that layer, hit
         // it. Drag values damp the spring force, and turning off gravity keeps it floating in
         // place.
         _itr.gameObject.layer = 10;
        itrRg.drag = 5;
        itrRg.angularDrag = 5;
        itrRg.useGravity = false;
        itrRg.isKinematic = false;

        

        bool isItrClicked = false;
        // Runs once per frame until StopCoroutine in ThrowHoldingItr. Nothing inside the loop
        // breaks out of it.
        while (true)
        {
            if(Input.GetMouseButtonDown(0))
            {
                Ray ray = control.curCam.cam.ScreenPointToRay(Input.mousePosition);

                RaycastHit hit;
                // A click within 30 units on layer 10 starts rotating the held object. A click
                // that misses ends rotation.
                if (Physics.Raycast(ray, out hit, 30, 1 << 10))
                {
                    isItrClicked = true;
                }
                else
                {
                    isItrClicked = false;
                }   
            }

            if(Input.GetMouseButtonUp(0))
            {
                isItrClicked = false;
            }

            // While rotating, camera look is turned off and mouse motion spins the object around
            // the body's up and right axes. rotDif is then updated so the new orientation is kept
            // after the button is released.
            if (isItrClicked)
            {
                control.curInput.isLookEnable = false;
                float mouseX = Input.GetAxis("Mouse X") * 500 * Time.deltaTime;
                float mouseY = Input.GetAxis("Mouse Y") * 500 * Time.deltaTime;
                _itr.tr.Rotate(tr.up, -mouseX, Space.World);
                _itr.tr.Rotate(tr.right, mouseY, Space.World);
                rotDif = Quaternion.Inverse(tr.rotation) * _itr.tr.rotation;
            }
            else
            {
                control.curInput.isLookEnable = true;
                // When not rotating, the object is held at its stored rotation relative to the
                // body.
                itrRg.rotation = tr.rotation * rotDif;
            }

            Vector3 targetPos = camTr.position + camTr.forward * _holdItr.offsetFromCam;
            // A spring toward a point offsetFromCam in front of the camera, with force 30 times
            // the offset. Being 0.5 units away gives a force of 15, and the drag set above damps
            // the motion.
            itrRg.AddForce((targetPos - itrRg.position) * 30);
            yield return null;
        }
    }

    /// <summary>
    /// Requires an active hold, because holdingCoroutine and holdingItr are used without null
    /// checks. It restores look input and the original layer, then returns the Rigidbody to normal
    /// drag and gravity before applying the throw force.
    /// </summary>
    public virtual void ThrowHoldingItr(Vector3 _force)
    {
        StopCoroutine(holdingCoroutine);
        control.curInput.isLookEnable = true;
        holdingItr.gameObject.layer = holdingItrLayer;

        var itrRg = holdingItr.GetComponent<Rigidbody>();
        itrRg.drag = 0.2f;
        itrRg.angularDrag = 1;
        itrRg.useGravity = true;
        itrRg.AddForce(_force);

        holdingItr = null;
    }

    public virtual void DropHoldingItr()
    {
    }

    protected virtual void EnterToWater(Water _water)
    {

    }

    protected virtual void ExitFromWater(Water _water)
    {

    }

    /// <summary>
    /// Local only when a PhotonView exists, belongs to this client and is not a scene view. The
    /// result is also stored in isLocal.
    /// </summary>
    protected bool IsLocal()
    {
        if(pView == null)
        {
            isLocal = false;
        }
        else if (pView.isMine == true)
        {
            if(pView.isSceneView == true)
            {
                isLocal = false;
            }
            else
            {
                isLocal = true;
            }
           
        }
        else
        {
            isLocal = false;
        }
        return isLocal;
    }

    [PunRPC]
    public virtual void Rpc_syncStartingIdx(int _idx)
    {
        startingIdx = _idx;
    }

    public virtual List<SlotItemS> GetSiSs()
    {
        return null;
    }

    /// <summary>
    /// The local player sees a localized inventory label. Others see the name from the
    /// UiMarkController.
    /// </summary>
    public virtual string GetName()
    {
        if(isLocal)
        {
            return JLang.Get("Inventory", "인벤토리");
        }
        else
        {
            return uiMarkCtrl.displayedName;
        }
    }

    public virtual string GetGold()
    {
        return "bbbbb";
    }

    public virtual string GetMass()
    {
        return curThingsMass + " / " + massCapa + "KG";
    }

    /// <summary>
    /// A total exactly equal to capacity is accepted. With 8 of 10 carried, adding 2 succeeds and
    /// adding 2.5 fails and leaves curThingsMass unchanged.
    /// </summary>
    public bool TryAddMass(float _mass)
    {
        if(_mass + curThingsMass > massCapa)
        {
            return false;
        }
        else
        {
            curThingsMass += _mass;
            return true;
        }

    }

    /// <summary>
    /// Delegates the move to Transaction.Transact. If the item is ammo and capacity was not
    /// exceeded, each weapon slot using that ammo is pointed at the stack that remains, or at null
    /// when none remains.
    /// </summary>
    public virtual TransactionInfo Transact(ITransactable _to, SlotItemS _siS, int _qunatity)
    {
        var info = Transaction.Transact(this, _to, _siS, _qunatity);

        if(!info.isExceedMassCapa && _siS.p is Ammo)
        {
                for (int i = 0; i < slots.Count; i++)
                {
                    var s = slots[i];

                    switch (s.type)
                    {
                        case Slot.Type.WeaponA:
                            case Slot.Type.WeaponB:
                        // Occupied weapon slots are cast to WeaponBase, so anything placed in them
                        // must be a WeaponBase.
                        if (s.si.isNotNull())
                        {
                            var w = (WeaponBase)s.si;

                            if (w.ammo == _siS.p)
                            {
                                    if (info.siSToBeRemained.isNotNull())
                                    {
                                    print("1");
                                        w.SetAmmoS(info.siSToBeRemained);
                                    }
                                    else
                                    {
                                    print("2");
                                    w.SetAmmoS(null);
                                    }

                                    // Only the local player's shortcut UI is refreshed for the
                                    // changed slot index.
                                    if (isLocal)
                                        UiShortCutManager.ins.UpdateShortcut(i);
                            }
                        }
                            break;
                    }
                }
        }

        return info;
    }

    /// <summary>
    /// uiSlotIdx values below 1000 are used directly as indices into slots. Larger values are
    /// rejected with false.
    /// </summary>
    public virtual bool TryRemoveSiFromSlotByUiPlayer(SlotItemS _siS)
    {
        if(_siS.uiSlotIdx < 1000)
        {
            var si = slots[_siS.uiSlotIdx].si;

            // Removes the item from its slot and refreshes that shortcut, then returns true. An
            // empty slot returns false.
            if (si.isNotNull())
            {
                RemoveSiFromSlotByUiPlayer(si, null);
                UiShortCutManager.ins.UpdateShortcut(_siS.uiSlotIdx);
                return true;
            }
            
            return false;
        }
        else
        {
            return false;
        }

    }
}
