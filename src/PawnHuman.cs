/*
 * Drives a networked human pawn over Photon. The owning client turns input from ApplyInput and
 * ground probes from FixedUpdate into rigidbody motion, state changes and Animator parameters.
 * Other clients only interpolate toward the pose received in OnPhotonSerializeView and replay
 * animation at a throttled rate in Update. SetState is the switch for movement modes: it sets
 * speed factors, collider size and the animator type that Rpc_syncType broadcasts, and UpdateSpine
 * and UpdateFpsBody read those flags on every input step. Weapon changes go through
 * IEnum_useSlotItem and the equip RPCs. Damage goes from OnHit to the owner's Rpc_onHit and then
 * to IEnum_onHit, which runs knockback, death and respawn timing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Photon;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using System.Linq;

/// <summary>
/// 사람이 할 수 있는 모든 행동을 정의
/// animation을 할 수 있도록 입력을 받아서 대신 해줌(CrossFade)
/// 현재 animation 상태 또한 이쪽에서 관리한다.
/// Input에 따라서 움직이다가 외부 force에 영향을 받을 수 있다.(넉백)
/// </summary>
public class PawnHuman : Pawn
{
    public Transform spine;            // 몸통의 중심 뼈 Transform을 가진다. overhead car를 할 때 입력에 따라 회전시켜줌.
    [HideInInspector] public BodyHumanTps bodyHuman; // 사람 모델링 있는 곳. 몸 회전, 몸 노출 회전 등을 제어함.
    [SerializeField] private Vector3 spineOffsetForGun;                // spine을 legs 방향으로 향하는 것을 보정해줌. animation따라 달라야함.
    /// <summary>
    /// Spine correction used by UpdateSpine. Rpc_equip replaces it: pistol, rifle, launcher, bow
    /// and melee types take spineOffsetForGun, and every other type resets it to (0, 90, 0).
    /// </summary>
    private Vector3 spineOffset = new Vector3(0, 90, 0);

    public Transform fpsBody;
    public Transform fpsCamRoot;
    public Transform fpsMeshRoot;
    public Transform fpsCamRoot_head;
    public Transform headScreen;                // 화면 가림용 head.up이 front를 바라보도록 했음.

    [HideInInspector] public bool isOnAim;

    [HideInInspector] public Water water;
    public BoxCollider shieldBoxCol;

    [SerializeField] private Cam fpsCam;

    public AudioSource aSource_weapon;                  // 무기 음향 전용

    #region private members

    #region conditions
    private bool isCamUnderWater;                             // camera가 물 속에 있는지
    private bool isOnAir;                               // 공중에 떠 있는 상태.
    private bool isOnSwim;                              // 수영 중인지.
    private bool isOnCrouch;                            // crouch 상태인지.
    private bool isEquipHasFpsMesh;                     // 현재 장착하고 있는 Weapon에 Fps solo timer mesh를 가지고 있는지.
    #endregion

    #region animation states
    private bool movedByRMotion;
    #endregion

    #region stats
    private StatS staminaRegen;
    private StatS hpRegen;
    #endregion

    /// <summary>
    /// Yaw base for rotation on a moving platform. ApplyInput copies the current rotation into it
    /// whenever the pawn is not on a moving platform, so it holds the heading from the moment a
    /// platform was entered.
    /// </summary>
    private Quaternion tempRot;
    private Transform platformTr;
    private Transform lastPlatformTr;
    private PlatformMoving movingPlatform;
    private CapsuleCollider capsuleCol;
    private RaycastHit hit;
    private Controllable.State lastState;

    /// <summary>
    /// Seconds of exhaustion left after stamina ran out. While it is above 0, ToggleSprint refuses
    /// and stamina does not regenerate.
    /// </summary>
    private float t_exhausted;
    /// <summary>
    /// Height above the root, eased toward 0.2 when crouched and 0.6 otherwise, of the point that
    /// fpsBody looks at when the item has no fps mesh.
    /// </summary>
    private float lookTargetPosOffsetY;
    private float startRot;        // platform moving의 start orientation기억
    /// <summary>
    /// Look yaw accumulated while standing on a moving platform. It is added on top of the
    /// platform's own angle change and cleared once the pawn is off the platform.
    /// </summary>
    private float lookX;
    private float t_forMelee;
    private float t_forGun;
    /// <summary>
    /// Seconds since the last switch into or out of Swim. FixedUpdate requires more than 0.5 s here
    /// before it switches again, so the state cannot flicker at the water threshold.
    /// </summary>
    private float t4;
    /// <summary>
    /// Accumulator that throttles Animator updates on remote copies to one about every 0.07 s.
    /// </summary>
    private float t_animUpdate;
    /// <summary>
    /// Time of the last Jump. Grounded movement in ApplyInput waits 0.2 s after it so that it does
    /// not overwrite the jump velocity.
    /// </summary>
    private float jumpTime;
    /// <summary>
    /// Last vertical speed seen while airborne. It is read on landing to compute fall damage and
    /// cleared on entering Swim.
    /// </summary>
    private float lastVelYOnAir;
    /// <summary>
    /// Pitch target for fpsMeshRoot. A value of 70 turns the mesh down until it hides past 60
    /// degrees, and 0 brings it back.
    /// </summary>
    private float fpsMeshRootAngXTarget;

    #region synchronize things..

    private int id;
    private Vector3 posSmoothDamp;
    /// <summary>
    /// Multiplier on the Animator layer 1 weight, set by UpdateSpine from the animator type and
    /// from root motion.
    /// </summary>
    private float layer1WeightFactor = 1f;
    private float spineWeightFactor = 1f;
    /// <summary>
    /// Target weight for Animator layer 1, set by Rpc_equip and resent to late joiners by
    /// Rpc_requestSync. It is 1 for most held items and 0 for fists and unknown types.
    /// </summary>
    [HideInInspector] public float layer1Weight;
    /// <summary>
    /// Smoothed layer 1 weight that actually reaches the Animator, eased toward layer1Weight.
    /// </summary>
    private float layer1WeightL;
    /// <summary>
    /// Physics speed multiplier set by SetState, for example 0.5 when aiming, 0.7 when crouching
    /// and 1.3 when sprinting.
    /// </summary>
    private float moveSpeedFactor = 1f;
    /// <summary>
    /// Speed multiplier from the equipped item's mass, set at the end of Rpc_equip. It ranges from
    /// 1 down to 0.5.
    /// </summary>
    private float moveSpeedFactor_byEquiped = 1f;
    /// <summary>
    /// Scale applied to moveX and moveY before they are written to the Animator, so aiming slows
    /// the leg animation separately from the physics speed.
    /// </summary>
    private float animMoveSpeed = 1f;
    /// <summary>
    /// Look sensitivity that drops when the camera field of view narrows. It is recomputed each
    /// local ApplyInput and also scales the head bob in UpdateFpsBody.
    /// </summary>
    private float lookSpeedFactor = 1f;

    #endregion

    #region synchronize members

    /// <summary>
    /// Handle of the pending wait-for-reload coroutine. SetState stops it before applying any new
    /// state.
    /// </summary>
    private Coroutine co_setStateAfterReload = null;
    private VisibilityCheck_lod visivilityChecker;

    /// <summary>
    /// Interpolation endpoints for remote copies. OnPhotonSerializeView sets the "onUpdate" pair to
    /// the current rigidbody pose and the "latestCorrect" pair to the received pose, and Update
    /// lerps between them by fraction.
    /// </summary>
    private Vector3 latestCorrectPos;
    private Vector3 onUpdatePos;
    private Quaternion latestCorrectRot;
    private Quaternion onUpdateRot;
    private float fraction;
    /// <summary>
    /// Snapshot fields sent in OnPhotonSerializeView. The owner fills them in ApplyInput and
    /// FixedUpdate, and readers overwrite them with the received values.
    /// </summary>
    private Vector3 pos;
    private Quaternion rot;
    /// <summary>
    /// Last animator type received through Rpc_syncType. UpdateSpine branches on it: 10 for sprint,
    /// and 15 or 100 for swim or knockback and death.
    /// </summary>
    private int type;
    private float moveX;
    private float moveY;
    private float velY;
    private float posY;
    /// <summary>
    /// Look pitch in degrees. It is clamped to ±70 on land, is unclamped while swimming, and is
    /// sent over the network.
    /// </summary>
    [SerializeField] public float lookAngX;
    #endregion

    #endregion
    /// <summary>
    /// Outside a room the component is disabled and the rigidbody made kinematic, so only the
    /// Animator runs. Inside a room, the first instantiation-data entry is parsed as JSON into s,
    /// which Start, OnSSetted and SetFaction read afterwards.
    /// </summary>
    protected override void Awake()
    {
        tr = transform;
        rg = GetComponent<Rigidbody>();
        pView = GetComponent<PhotonView>();
        anim = GetComponentInChildren<Animator>();
        capsuleCol = GetComponent<CapsuleCollider>();
        uiMarkCtrl = GetComponentInChildren<UiMarkController>();
        visivilityChecker = GetComponentInChildren<VisibilityCheck_lod>();
        ai = GetComponent<Ai>();
        bodyHuman = (BodyHumanTps)body;

        // Both position endpoints start at the spawn position, so a remote copy does not lerp from
        // the world origin before its first network update.
        latestCorrectPos = rg.position;
        onUpdatePos = rg.position;
        latestCorrectRot = Quaternion.Euler(0, 0, 0);
        onUpdateRot = Quaternion.Euler(0, 1, 0);

        if (!PhotonNetwork.inRoom)          // single network에서 실행 시에는. sceneView SetActive(true)
        {
            enabled = false;
            anim.enabled = true;
            rg.isKinematic = true;
            bodyHuman.ToggleLod(false);
        }
        else
        {
            // isLocal is computed once here and is not recomputed later in this class.
            isLocal = IsLocal();
            bodyHuman.ToggleLod(true);

            s = JsonConvert.DeserializeObject<PawnS>((string)pView.instantiationData[0]);

            if (isLocal)
            {
                // Only the local player binds the first-person UI controller to fpsCam.
                GameManager.ins.uiCtrls[GameManager.CtrlType.humanFps].Init(this, fpsCam, null);
            }
        }
    }

    protected override void Start()
    {
        // The owner unparents the body model, so Update and ApplyInput can move it separately from
        // the physics root. Because of this, OnDestroy destroys bodyHuman explicitly.
        if (pView.isMine)
        {
            bodyHuman.tr.SetParent(null);
            rg.collisionDetectionMode = CollisionDetectionMode.Continuous;
        }
        // Owner that is also the local player. It sets up items unless a SlotItemReseter exists,
        // then the UI and the first-person camera. AlwaysAnimate keeps the local Animator running
        // even while off screen.
        if (pView.isMine && isLocal)
        {
            if (!SlotItemReseter.ins)                                               // 버튼에 장착했던 물건 초기화. 버튼에 장착했던 물건을 OnAfterS에서 장착시키겠음.
                OnSSetted();

            SetFaction(s.faction);                                               // 얘는 faction 동기화 시켜줘야함.

            UiPlayer.ins.Init(this);
            UiControl.ins.OnAfterCtrlSSetted();
            UiShortCutManager.ins.InitAllShortcuts(this);

            UiMarkManager.ins.OnLocalCtrlSpawned(fpsCam.cam, 10);
            fpsCamRoot.gameObject.SetActive(true);
            fpsCamRoot.GetComponentInChildren<CamEffect>().ToggleOn();
            anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }
        else if (pView.isMine && !isLocal)
        {
            // Owned here but not the local player: items are set up at once and the PawnHumanAi
            // component is switched on.
            OnSSetted();
            SetFaction(s.faction);                                               // 얘는 faction 동기화 시켜줘야함.
            GetComponent<PawnHumanAi>().enabled = true;
        }
        else if (!pView.isMine)                                             // local이 아닐 때는 ??
        {
            // Remote copy. Physics is frozen because the position comes from
            // OnPhotonSerializeView, and the head screen is hidden. The owner is asked through
            // Rpc_requestSync to resend faction, layer weight, skin, weapon and hp, so this copy
            // matches the owner's current state.
            SetFaction(s.faction);
            rg.useGravity = false;
            rg.isKinematic = true;
            headScreen.gameObject.SetActive(false);
            anim.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            rg.collisionDetectionMode = CollisionDetectionMode.Discrete;
            pView.RPC(nameof(Rpc_requestSync), pView.owner, PhotonNetwork.player);
        }

        GameManager.ins.OnExposedCtrlSpawn(this);

        shieldBoxCol.gameObject.SetActive(false);
        // Seeds the yaw base used for moving-platform rotation in ApplyInput.
        tempRot = rg.rotation;
    }

    public override void OnDestroy()
    {
        // Each filled slot's item is detached and returned to the pool instead of being destroyed
        // along with the pawn.
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].si != null)
            {
                slots[i].si.OnRemovedFromSlot();
                PoolManager.ins.ReturnObjToPool(slots[i].si.tr);
            }
        }

        if (GameManager.ins)
            GameManager.ins.OnExposedCtrlDestroyed(this);                        // Coroutine을 위해서 이쪽에서 실행. 아니면 활성화시켜놓고 destroy
        // The owner unparented the body in Start, so without this call the body would stay in the
        // scene after the pawn is gone.
        if (bodyHuman)
            Destroy(bodyHuman.gameObject);
    }

    public override void OnSSetted()
    {
        // Skin choice. A view with no owner, such as a scene object, gets a random skin picked
        // only on the master client and broadcast, so every client applies the same index. The
        // local player broadcasts its first applied skin.
        if (pView.owner == null)
        {
            if (PhotonNetwork.isMasterClient)
            {
                SkinDB skinDB = Resources.Load<SkinDB>("skinDB");
                SkinSet skinSet = skinDB.skinSets.Find(x => ((Pawn)x.ctrl).s.path == s.path);
                // Random.Range with int bounds excludes the upper bound, so with 4 skins the index
                // is 0 to 3.
                pView.RPC(nameof(Rpc_syncSkin), PhotonTargets.All, UnityEngine.Random.Range(0, skinSet.skins.Count));
            }
        }
        else if (isLocal)
        {
            pView.RPC(nameof(Rpc_syncSkin), PhotonTargets.All, s.appliedSkins[0]);
        }

        // Each list is linked to its prefabs before the loops below read the things.
        if (s.thingSs != null)
            SlotItemStatic.LinkPrefab(s.thingSs, this);
        if (s.skillSs != null)
            SlotItemStatic.LinkPrefab(s.skillSs, this);
        if (s.questSs != null)
            SimpleQuestStatic.LinkPrefab(s.questSs);

        // Every thing is marked as owned by this pawn and has its stats initialised before it is
        // placed in a slot.
        for (int i = 0; i < s.thingSs.Count; i++)
        {
            s.thingSs[i].owner = this;
            StatStatic.InitStatSs(s.thingSs[i]);
        }

        SlotItemS siS_toUseByDefault = null;

        // Only things whose uiSlotIdx falls inside the slot list are placed. A BtnIdx data value
        // of 0 marks the item to equip first, and any other value hides the object. A value of 1
        // also fills the second button, but only when btnThings has at least two entries.
        for (int i = 0; i < s.thingSs.Count; i++)
        {
            if (s.thingSs[i].uiSlotIdx >= 0 && s.thingSs[i].uiSlotIdx < slots.Count)
            {
                Slot slot = slots[s.thingSs[i].uiSlotIdx];
                SlotItem si = slot.SetSlotItemInThisSlot(this, s.thingSs[i]);

                ActorData valBtnIdx = ActorStatic.Get(si.s.datas, ActorData.Type.BtnIdx);
                if (valBtnIdx != null && si is Thing)
                {
                    Thing th = (Thing)si;
                    if (valBtnIdx.val == 0)
                    {
                        siS_toUseByDefault = th.s;
                    }
                    else
                        th.gameObject.SetActive(false);

                    // Button 1 is filled in place here, so btnThings must already contain that
                    // entry.
                    if (btnThings.Count > 1 && valBtnIdx.val == 1)
                        btnThings[1] = th;
                }
            }
        }

        // Stats are merged with statRs, then the hp, regen and stamina handles are cached for
        // ApplyInput. UpdateCurThingsMass runs after the things are placed.
        s.statSs = StatStatic.UpdateStatSs(s.statSs, statRs);
        hp = StatStatic.Get(s.statSs, StatType.Hp);
        hpRegen = StatStatic.Get(s.statSs, StatType.HpRegen);
        stamina = StatStatic.Get(s.statSs, StatType.Stamina);
        staminaRegen = StatStatic.Get(s.statSs, StatType.StaminaRegen);
        UpdateCurThingsMass(s.thingSs);

        // hp.m is then taken directly from the Hp entry in statRs, replacing whatever the merge
        // produced.
        hp.m = StatStatic.Get(statRs, StatType.Hp).i;
        massCapa = 10;

        name = s.name;
        // Only the local player equips the default item chosen above. All clients then receive the
        // hp values through Rpc_syncHp.
        if (isLocal)
            UseSlotItem(siS_toUseByDefault);
        /* Health mark set */
        pView.RPC(nameof(Rpc_syncHp), PhotonTargets.All, hp.c, hp.m);
    }

    public override void Toggle(bool _isOn)
    {
        // Shows or hides the pawn: local UI and a small camera shake first, then this component
        // and the body model. Disabling the component also stops Update and FixedUpdate.
        if (isLocal)
        {
            UiControl.ins.Toggle(_isOn);
            UiControl.ins.enabled = _isOn;
            CamEffect.ins.SetShake(0, 0, 0.02f, 30);
        }
        enabled = _isOn;
        bodyHuman.gameObject.SetActive(_isOn);
    }

    public override void Respawn()
    {
        // The pawn is moved to its faction's spawn point only when hp.c is not above 0. Otherwise
        // it respawns in place.
        if (hp.c <= 0) tr.position = Stage.ins.GetSpawnRoot(faction).position;     // 죽은 뒤의 리스폰은 스폰 지점에서.
        Toggle(true);
        SetState(State.Idle);
        // Restores layer 8, physics and the collider that IEnum_onHit turned off on death. The
        // detached body is then realigned with the root.
        gameObject.layer = 8;
        rg.isKinematic = false;
        capsuleCol.enabled = true;

        bodyHuman.tr.position = tr.position;
        bodyHuman.tr.rotation = tr.rotation;

        // All clients restart locomotion on layer 0, re-register the pawn with GameManager and
        // show it again.
        pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "Loco", 0.01f, 0);
        pView.RPC(nameof(Rpc_onRespawned), PhotonTargets.All);
        pView.RPC(nameof(Rpc_toggle), PhotonTargets.All, true);

        if (isLocal)
        {
            UiMarkManager.ins.OnLocalCtrlSpawned(fpsCam.cam, 10);
            UiControl.ins.isUpdateLocalInput = true;
            UiControl.ins.Toggle(true);
        }

        // Stats are recomputed last, after the pawn is visible and active again.
        s.statSs = StatStatic.UpdateStatSs(s.statSs, statRs);
    }

    public override void SetFaction(Faction _faction)
    {
        // The faction name is written as the tag on both the root hierarchy and the body
        // hierarchy, so tag checks see the faction on either one. The name mark is reset to
        // hidden.
        faction = _faction;
        uiMarkCtrl.displayedName = s.name;
        JMethod.ChangeTagsRecursively(tr, faction.ToString());
        JMethod.ChangeTagsRecursively(body.tr, faction.ToString());
        uiMarkCtrl.SetMark(false);
    }

    public override void OnGameStateChaged(GameManager.State _state)
    {
        // Only the owner of a scene view forwards game state changes to its AI.
        if (pView.isMine && pView.isSceneView)
            ai.OnGameStateChanged(_state);
    }

    /// <summary>
    /// UI에서 보이는 SI의 var에 맞춰서 SS의 var를 변경해줌.
    /// </summary>
    /// <param name="_siS"></param>
    public override void UseSlotItem(SlotItemS _siS)
    {
        // Weapons go through the timed swap. Any other slot item is used directly.
        if (_siS.p is WeaponHuman)
        {
            // The same SlotItemS already in button 0 means there is nothing to swap.
            if (btnThings[0] != null && btnThings[0].s == _siS)                // 이미 장착해 있으면.
                return;
            slots[_siS.uiSlotIdx].SetSlotItemInThisSlot(this, _siS);          // local UI상의 SS를 변경시킴.
            // While a swap is running canChangeSI is false, so a second request only updates the
            // slot UI and starts no new swap.
            if (canChangeSI)
                StartCoroutine(IEnum_useSlotItem(_siS));            // 서버에서 slotitem을 바꿔줌.
        }
        else
            _siS.ins.Use(this, true);
    }

    private IEnumerator IEnum_useSlotItem(SlotItemS _siS)
    {
        // Swap sequence lasting about 1.3 s. It locks swapping, lowers the hands on layer 1 for
        // every client, waits 0.8 s, unequips and equips by RPC on all clients, plays the fps
        // "ready" clip, waits 0.5 s and unlocks. UpdateFpsBody also reads canChangeSI, so the fps
        // mesh target stays fixed during the swap.
        canChangeSI = false;
        if (isLocal && btnThings[0] != null && ((WeaponHuman)btnThings[0]).fpsWeapon)
            ((WeaponHuman)btnThings[0]).fpsAnim.CrossFade("hide", 0.02f);
        pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "HandDown", 0.3f, 1);
        yield return new WaitForSeconds(0.8f);
        pView.RPC(nameof(Rpc_unequip), PhotonTargets.All);
        pView.RPC(nameof(Rpc_equip), PhotonTargets.All, _siS.path, _siS.uiSlotIdx);
        if (isLocal && btnThings[0] != null && ((WeaponHuman)btnThings[0]).fpsWeapon)
            ((WeaponHuman)btnThings[0]).fpsAnim.Play("ready");
        yield return new WaitForSeconds(0.5f);
        canChangeSI = true;
    }

    public override void RemoveSiFromSlotByUiPlayer(SlotItem _si, Action _actOnComplete)
    {
        // The item leaves its shortcut button and slot and goes back to inventory. The pawn then
        // swaps to the first thing in s.thingSs.
        _si.shortCutBtn.si = null;
        _si.OnRemovedFromSlot();
        slots[_si.s.uiSlotIdx].ClearSlotItemInThisSlot(null, Slot.ClearType.ToInventory);
        StartCoroutine(IEnum_useSlotItem(s.thingSs[0]));
    }

    public override SlotItem ToggleBtnSlotItem(int index, bool _isOn, Actor _targetActor = null, int _optIdx = 0)
    {
        // Button press or release, checked in this order. A held Installable takes it first. Next,
        // a held interactable is charged on press and thrown on release along camera forward *
        // 1000 + up * 50. Next, a release while sprinting is ignored. Otherwise the item in
        // btnThings[index] handles it.
        Installable installable = GetComponentInChildren<Installable>();
        if (installable != null && installable.isHeld)
            return installable.Use(this, _isOn);

        if (holdingItr != null)
        {
            if(_isOn)
                print("힘을 모으고~");
            else
            {
                print("throw");
                ThrowHoldingItr(control.curCam.camTr.forward * 1000 + Vector3.up * 50);
            }
            return null;
        }

        if (state == State.Sprint && _isOn == false)
            return null;
        else
            return btnThings[index].Use(this, _isOn, _targetActor, _optIdx);
    }

    public override void DumpSiS(SlotItemS _siS)
    {
        // Spawns a scene object of the dumped item at tr.rotation * (up + forward * 1.5) from the
        // root, which is 1 m along the pawn's up and 1.5 m ahead, with identity rotation.
        base.DumpSiS(_siS);
        print(_siS.path);
        PhotonNetwork.InstantiateSceneObject(_siS.path, tr.position + tr.rotation * (Vector3.up + Vector3.forward * 1.5f), Quaternion.identity, 0, null);
    }

    public override void SetState(State _state)
    {
        // Any pending wait-for-reload is cancelled first, so an older deferred request cannot
        // overwrite the new state.
        if (co_setStateAfterReload != null)
            StopCoroutine(co_setStateAfterReload);
        // The state field is assigned only at the end, so the inner switch on state below reads
        // the previous state. Most branches set animMoveSpeed (leg animation scale) and
        // moveSpeedFactor (physics speed) and broadcast an animator type.
        switch (_state)
        {
            case State.Idle:
                if (isLocal)
                {
                    CamEffect.ins.SetFov(50, 1);
                    UiControl.ins.Toggle(true);
                }
                // Leaving Swim restores gravity and zero drag and stops the swim sound. Leaving
                // Crouch or KnockBack resends the equip type with the checkType trigger.
                switch (state)
                {
                    case State.Swim:
                        pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, GetAnimTypeByEquip(), true);
                        rg.useGravity = true;
                        rg.drag = 0;
                        aSource.clip = null;
                        aSource.Stop();
                        break;
                    case State.KnockBack:
                        pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, GetAnimTypeByEquip(), true);
                        break;
                    case State.Crouch:
                        isOnCrouch = false;

                        pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, GetAnimTypeByEquip(), true);
                        break;
                    // Ending Aim while crouched goes back to Crouch instead of Idle. It returns
                    // early, so the capsule keeps its crouch size and state is not set to Idle.
                    case State.Aim:
                        isOnAim = false;
                        if (isOnCrouch)
                        {
                            state = State.Crouch;
                            animMoveSpeed = 1.0f;
                            moveSpeedFactor = 0.7f;
                            return;
                        }
                        break;
                    // Any other previous state sends the equip type without the trigger.
                    default:              //kneel 등일 때
                        isOnAim = false;
                        isOnCrouch = false;
                        pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, GetAnimTypeByEquip(), false);
                        break;
                }
                animMoveSpeed = 1.0f;
                moveSpeedFactor = 1.0f;
                // Standing capsule is (1.8, 0.4). Crouch uses (0.6, 0.3) and Swim uses (1.0, 0.3).
                JMethod.SetSize(capsuleCol, 1.8f, 0.4f);
                break;
            case State.KnockBack:
                // Knockback hides the local controls and re-centres fpsBody. Type 100 is the same
                // value sent on death, which makes UpdateSpine drop layer 1 to zero.
                if (isLocal)
                {
                    UiControl.ins.Toggle(false);
                    fpsBody.localPosition = new Vector3(0, 1, 0);
                }
                isOnAim = false;
                isOnCrouch = false;
                animMoveSpeed = 1.0f;
                moveSpeedFactor = 1.0f;
                pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, 100, false);
                break;
            case State.Aim:
                // Crouched aiming keeps the legs animating faster (0.9) than standing aim (0.5),
                // while physics speed is halved in both cases. Coming from Sprint, the equip type
                // replaces sprint type 10.
                isOnAim = true;
                if (isOnCrouch)
                    animMoveSpeed = 0.9f;
                else
                    animMoveSpeed = 0.5f;
                moveSpeedFactor = 0.5f;
                if (state == State.Sprint)
                    pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, GetAnimTypeByEquip(), false);
                break;
            case State.Sprint:
                // Button 0 is cast to WeaponHuman and its use is cancelled. If it is reloading,
                // the change is deferred: IEnum_setStateAfterReload polls each frame and calls
                // SetState(Sprint) again after the reload ends.
                WeaponHuman weapon = (WeaponHuman)btnThings[0];
                weapon.CancelUse();
                if (weapon.isOnReload == true)
                {
                    co_setStateAfterReload = StartCoroutine(IEnum_setStateAfterReload(weapon, State.Sprint));
                    return;
                }
                isOnAim = false;
                isOnCrouch = false;
                animMoveSpeed = 1.0f;
                moveSpeedFactor = 1.3f;
                // Sprint runs at 1.3 times speed with type 10. The local camera widens to field of
                // view 80 while sprinting and returns to 50 in Idle.
                pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, 10, false);
                if (isLocal)
                    CamEffect.ins.SetFov(80, 3);
                break;
            case State.Crouch:
                // Entering Crouch from any state sends type 13 and shrinks the capsule.
                // ToggleCrouch toggles between this state and Idle.
                isOnCrouch = true;
                animMoveSpeed = 1.0f;
                moveSpeedFactor = 0.7f;
                JMethod.SetSize(capsuleCol, 0.6f, 0.3f);
                pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, 13, false);     // Idle에서 Crouch로 가도
                break;
            case State.Swim:
                // Stops every coroutine on this component, including a running weapon swap or
                // knockback. Drag 5 and no gravity leave the buoyancy forces in ApplyInput in
                // control. lastVelYOnAir is cleared so an old fall speed is not applied at the
                // next landing.
                if (isLocal) UiControl.ins.Toggle(false);
                StopAllCoroutines();
                canChangeSI = true;     // 멈춘 무기 교체(IEnum_useSlotItem)가 되돌리지 못한 것
                animMoveSpeed = 1.0f;
                lastVelYOnAir = 0;
                rg.drag = 5f;
                rg.useGravity = false;
                JMethod.SetSize(capsuleCol, 1.0f, 0.3f);
                // A pawn with no hp left gets type 100 and the fall clip instead of swim type 15.
                if (hp.c <= 0)
                {
                    print("die...");
                    pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, 100, false);
                    pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "fallBack2", 0.1f, 0);       // 등으로 고꾸라지는 것만 있음. 서있는 상태에서 엎어질 때.
                }
                else
                    pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, 15, true);      // 수영 모션 시작.
                break;
            case State.Dead:
                break;

        }
        state = _state;
    }

    private IEnumerator IEnum_setStateAfterReload(WeaponHuman _weapon, State _state)
    {
        // Polls once per frame until the weapon stops reloading, then applies the deferred state
        // and clears the handle that SetState checks.
        while (_weapon.isOnReload)
        {
            yield return null;
        }
        SetState(_state);
        co_setStateAfterReload = null;
    }

    /// <summary>
    /// 장착한 Thing에 따라서 anim.type을 정해줌.
    /// 서버에 적용하지 않고 local에 바로 가지고 올때 사용
    /// </summary>
    private int GetAnimTypeByEquip()
    {
        // Maps button 0 to the animator type: 0 for no item, fist or hand, 1 for melee, knife and
        // throwables, and 2 for every other type (guns). SetState uses it when returning to Idle
        // or Aim so the pose matches the item.
        int _type = 0;
        if (btnThings[0])
        {
            switch (btnThings[0].type)
            {
                case Thing.Type.FpsFist:
                case Thing.Type.Hand:
                    _type = 0;
                    break;
                case Thing.Type.Grenade:
                case Thing.Type.Melee:
                case Thing.Type.Knife:
                case Thing.Type.FpsMelee:
                case Thing.Type.FpsKnife:
                case Thing.Type.FpsThrow:
                    _type = 1;
                    break;
                default:                      // 총인 경우.
                    _type = 2;
                    break;
            }
        }
        return _type;
    }

    private void Update()
    {
        // The owner only handles the body follow while swimming and then returns. Its motion comes
        // from ApplyInput and FixedUpdate.
        if (pView.isMine)
        {
            switch (state)
            {
                case State.Swim:
                    // While swimming and visible or local, the body is detached and smoothed
                    // toward the rigidbody position. When it is not visible, the body is parented
                    // back to the root and snapped to it.
                    if (visivilityChecker.isVisible || isLocal)
                    {
                        if (bodyHuman.tr.parent == tr)
                            bodyHuman.tr.SetParent(null);

                        bodyHuman.tr.rotation = tr.rotation;
                        bodyHuman.tr.position = Vector3.SmoothDamp(bodyHuman.tr.position, rg.position, ref posSmoothDamp, Time.fixedDeltaTime);
                    }
                    else if (bodyHuman.tr.parent != tr)
                    {
                        bodyHuman.tr.SetParent(tr);
                        bodyHuman.tr.localPosition = Vector3.zero;
                        bodyHuman.tr.localRotation = Quaternion.identity;
                    }
                    break;
            }
            return;
        }

        // Remote copies: OnPhotonSerializeView resets fraction to 0, and it grows by 0.15 per
        // frame. The pose reaches the received one after about 7 frames (0.15 * 7 = 1.05), and
        // Lerp clamps beyond 1.
        fraction += 0.15f;
        tr.position = Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction);
        tr.rotation = Quaternion.Lerp(onUpdateRot, latestCorrectRot, fraction);

        // Remote animation is stepped only about every 0.07 s and only when visible. Each step
        // advances the Animator by 0.09 s and moves the layer 1 weight about 80% of the way to its
        // target.
        t_animUpdate += Time.deltaTime;
        if (t_animUpdate < 0.07f)  // freq = 14hz;
            return;
        else
            t_animUpdate = 0;

        if (visivilityChecker.isVisible)
        {
            movedByRMotion = anim.GetBool(AnimParam.movedByRMotion);

            layer1WeightL = Mathf.Lerp(layer1WeightL, layer1Weight, 0.79999995f);
            anim.SetLayerWeight(1, layer1WeightL * layer1WeightFactor);
            anim.Update(0.09f);
            UpdateSpine(0.07f, Vector2.zero);
        }
    }

    private void FixedUpdate()
    {
        // Owner only. The snapshot fields posY and platformTr are refreshed here.
        if (!pView.isMine)
            return;

        // Probes the ground from 1 m above the root, down to 3 m, on layers 0 and 20. It uses a
        // ray while swimming and a 0.1 m sphere otherwise. posY is the root height above the hit,
        // or 100 when nothing is found, and jump, landing, movement and the water tests all read
        // it.
        if (state == State.Swim)
        {
            if (Physics.Raycast(tr.position + Vector3.up, Vector3.down, out hit, 3, (1 << 20) | 1))
            {
                posY = tr.position.y - hit.point.y;
                platformTr = hit.transform;
            }
            else
            {
                posY = 100;
            }
        }
        else if (Physics.SphereCast(tr.position + Vector3.up, 0.1f, Vector3.down, out hit, 3, (1 << 20) | 1))       // (serverSide)민감도에 의해서 움직이는 platform위에서 경사가 생김.   >> platform용으로 layer을 만들어서 처리해도 되겠다. 해결완료.
        {
            posY = tr.position.y - hit.point.y;
            platformTr = hit.transform;
        }
        else
        {
            posY = 100;
        }
        anim.SetFloat(AnimParam.posY, posY);

        // waterPosDiffY compares a point 1.6 m above the root with the water surface. Entering
        // Swim needs: not swimming, posY above 0, and that point less than 0.5 m above the
        // surface. For example, root at y 0 and surface at 1.3 gives 0.3, so the pawn enters.
        // Leaving needs: standing (posY under 0.1) and the point more than 0.2 m above the
        // surface.
        float waterPosDiffY = 0;
        t4 += Time.fixedDeltaTime;
        if (water)
        {
            waterPosDiffY = tr.position.y + 1.6f - water.surfacePosY;
            if (isOnSwim && posY < 0.1f && waterPosDiffY > 0.2f && t4 > 0.5f)   // 물에서 벗어나는 경우.
            {
                isOnSwim = false;
                SetState(State.Idle);
                t4 = 0;
            }
            else if (!isOnSwim && posY > 0 && waterPosDiffY < 0.5f && t4 > 0.5f)       // 들어가는 판정.
            {
                isOnSwim = true;
                SetState(State.Swim);
                t4 = 0;
            }
        }
        else if (isOnSwim)      // water가 null인 경우(죽는 등의 이유??)
        {
            // Water cleared while still swimming drops the pawn back to Idle.
            isOnSwim = false;
            SetState(State.Idle);
        }

        // Air, landing and platform tracking do not run in the water.
        if (state == State.Swim)
            return;

        if (posY < 0.1f)   // OnAir는 물에서 적용되면 안됨.
        {
            // Landing from the air crossfades JumpIdleLand. A last air speed below -15 deals fall
            // damage of twice that speed through OnHit with no attacker, so -20 gives 40.
            if (isOnAir)
            {
                isOnAir = false;
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "JumpIdleLand", 0.01f, 0);
                if (lastVelYOnAir < -15)   //-10m/s
                {
                    OnHit(new DmgInfo
                    {
                        dmg = lastVelYOnAir * -2,
                    });
                }
            }
            else if (hit.transform != lastPlatformTr)         // Terrain제외, platform에서 platform으로 이동한 커다란 경사에 의해서 rotation이 변경된 경우 revert시켜줌
            {
                // On landing on a new object, its PlatformMoving (if any) and that platform's
                // current angle are stored. ApplyInput turns the pawn by the platform's angle
                // change since this moment.
                platformTr = hit.transform;

                movingPlatform = platformTr.GetComponent<PlatformMoving>();
                if (movingPlatform != null)
                    startRot = movingPlatform.angY;

                lastPlatformTr = platformTr;
            }
        }
        else
        {
            if (!isOnAir)
                isOnAir = true;

            // While airborne, the latest vertical speed is kept for the landing check.
            lastVelYOnAir = rg.velocity.y;
        }
    }

    public override void ApplyInput(Vector2 _move, Vector2 _look, float _delT)
    {
        // Owner's per-step input handler. It copies the body pose and move values into the fields
        // that OnPhotonSerializeView sends, feeds the Animator, applies state-specific motion, and
        // on the local player also drives the spine and the first-person rig.
        pos = bodyHuman.tr.position;
        rot = bodyHuman.tr.rotation;
        moveX = _move.x;
        moveY = _move.y;
        velY = rg.velocity.y;
        movedByRMotion = anim.GetBool(AnimParam.movedByRMotion);

        // The layer 1 weight moves toward its target by _delT * 20 of the gap. For example, _delT
        // 0.02 covers 40% of the gap.
        layer1WeightL = Mathf.Lerp(layer1WeightL, layer1Weight, _delT * 20);

        if (visivilityChecker.isVisible || isLocal)
        {
            anim.SetFloat(AnimParam.moveX, moveX * animMoveSpeed);        // moveX는 지나치게 클 수 없음. 
            anim.SetFloat(AnimParam.moveY, moveY * animMoveSpeed);        // moveY는 지나치게 클 수 없음. (Crouch인 경우는 값의 변경이 필요할 수도.)
            anim.SetFloat(AnimParam.velY, velY);
            anim.SetLayerWeight(1, layer1WeightL * layer1WeightFactor);

            if (isLocal)
            {
                anim.Update(_delT);      // LOD System. ??? 시간 간격을 빼보면 player마다 시간차에 의한 bone위치 부동이 생김. 그렇다고 local에서 봐줘야 하는 시간을 줄이면 30hz빠른 animation이 나옴. delT를 최소화 해야함. 
                // Narrower fields of view lower look speed: Lerp(0.12, 1, FOV * 0.017). FOV 50
                // gives t = 0.85 and a factor of about 0.87, and FOV 59 or more gives 1.
                lookSpeedFactor = Mathf.Lerp(0.12f, 1, control.curCam.cam.fieldOfView * 0.017f);      // 배율에 따른 감도값
            }
            else
                anim.Update(_delT * 1.5f);
        }

        switch (state)
        {
            case State.Swim:
                // Swim yaw turns at 250 degrees per second per input unit. Pitch goes into
                // lookAngX without a clamp.
                rg.rotation *= Quaternion.Euler(new Vector3(0, _look.x * _delT * 250, 0));
                lookAngX -= _look.y * _delT * 250;

                // The body is placed 1 m below a point 1 m above the root, pivoted by the pitch,
                // and turned toward that pitch. Move input is rotated by the body rotation, so
                // pitching steers up or down.
                bodyHuman.tr.position = Vector3.SmoothDamp(bodyHuman.tr.position, tr.position + Vector3.up + tr.rotation * Quaternion.Euler(lookAngX, 0, 0) * (new Vector3(0, -1f, 0)), ref posSmoothDamp, Time.fixedDeltaTime);
                bodyHuman.tr.rotation = Quaternion.Lerp(bodyHuman.tr.rotation, tr.rotation * Quaternion.Euler(lookAngX, 0, 0), _delT * 5);
                Vector3 force = bodyHuman.tr.rotation * new Vector3(_move.x, 0, _move.y);
                // diff is how far the surface lies above a point 1.4 m over the root. Below zero
                // the pawn is too high: it is pushed down in proportion to diff, capped at 7 (diff
                // -0.5 gives 3.5), and any upward stroke is turned downward. Otherwise an upward
                // force of at most 1 unit applies, and upward strokes are scaled by diff clamped
                // to 0 to 1, so they fade out at the surface.
                float diff = water.surfacePosY - tr.position.y - 1.4f;
                if (diff < 0)
                {
                    rg.AddForce(Vector3.up * Mathf.Max(diff * 7, -7) * _delT * 70);
                    rg.AddForce(new Vector3(force.x, -Mathf.Abs(force.y), force.z) * _delT * 200);             // 수면 위로 헤엄치려고 하는 것을 제한.
                }
                else
                {
                    rg.AddForce(Vector3.up * Mathf.Min(diff, 1) * _delT * 100);    // 부드러운 수면 위로의 안착.
                    if (force.y > 0)
                        rg.AddForce(new Vector3(force.x, force.y * Mathf.Clamp01(diff), force.z) * _delT * 200);
                    else
                        rg.AddForce(new Vector3(force.x, force.y, force.z) * _delT * 200);                      // 수면 아래로 갈 때.
                }
                break;
            case State.KnockBack:
                break;
            case State.Dead:
                // A grounded dead pawn keeps only its vertical velocity, so it does not slide.
                if (posY < 0.2f)
                    rg.velocity = new Vector3(0, rg.velocity.y, 0);
                break;
            default:
                // On a moving platform, yaw is tempRot plus the platform's angle change since
                // startRot plus accumulated look lookX (300 degrees per second per unit), so the
                // pawn turns with the platform. Elsewhere, yaw is added directly at 150 degrees
                // per second per unit, lookX is cleared and tempRot follows.
                if (platformTr != null)
                {
                    if (movingPlatform != null)
                    {
                        lookX += _look.x * _delT * 300 * lookSpeedFactor;
                        tr.rotation = tempRot * Quaternion.Euler(0, movingPlatform.angY - startRot + lookX, 0);
                    }
                    else
                    {
                        tr.rotation *= Quaternion.Euler(new Vector3(0, _look.x * _delT * 150 * lookSpeedFactor, 0));
                        lookX = 0;
                        tempRot = tr.rotation;
                    }
                }
                else
                    tempRot = tr.rotation;

                // On a moving platform and grounded, the position is stepped directly by 5 * speed
                // factors per second. A 0.3 m ray on layer 0, cast from 0.3 m up, blocks the step.
                // Sprint moves straight ahead only.
                if (movingPlatform && posY < 0.2f)
                {
                    float delS = 5 * moveSpeedFactor * moveSpeedFactor_byEquiped * _delT;
                    Vector3 dir = rg.rotation * new Vector3(moveX * delS, 0, moveY * delS);
                    if (!Physics.Raycast(rg.position + Vector3.up * 0.3f, dir, 0.3f, 1))
                    {
                        if (state == State.Sprint)
                            rg.position += rg.rotation * new Vector3(0, 0, 1 * delS);
                        else
                            rg.position += dir;
                    }
                }
                else if (movedByRMotion)
                {
                    // Root motion: the animation's displacement times 50 becomes the rigidbody
                    // velocity.
                    rg.velocity = anim.deltaPosition * 50;
                }
                else if (posY < 0.2f && Time.time - jumpTime > 0.2f)     // 경사면일 시 일반 이동 입력
                {
                    // Grounded and at least 0.2 s after a jump, velocity is set along the ground.
                    // It is rotated by the tilt from the pawn's up to the hit normal, with gravity
                    // off. Speed is 5 * moveSpeedFactor * moveSpeedFactor_byEquiped, so sprint 1.3
                    // with a 0.75 item factor gives about 4.9 forward.
                    float delS = 5 * moveSpeedFactor * moveSpeedFactor_byEquiped;

                    if (state == State.Sprint)
                    {
                        rg.useGravity = false;
                        Quaternion rotSurface = Quaternion.FromToRotation(tr.up, hit.normal);
                        rg.velocity = rotSurface * (tr.forward * delS);
                    }
                    else
                    {
                        rg.useGravity = false;
                        Quaternion rotSurface = Quaternion.FromToRotation(tr.up, hit.normal);
                        rg.velocity = rotSurface * (tr.forward * moveY + tr.right * moveX) * delS;
                    }
                }
                else
                {
                    // In the air, gravity is restored.
                    rg.useGravity = true;
                }

                // Sprint drains 10 stamina per second. Reaching 0 starts 5 s of exhaustion and
                // returns to Idle. Otherwise, once exhaustion has run out, staminaRegen.c is added
                // per second. The result is clamped to 0 to stamina.m.
                if (state == State.Sprint)
                {
                    stamina.c -= _delT * 10;
                    if (stamina.c <= 0)
                    {
                        t_exhausted = 5;
                        SetState(State.Idle);
                    }
                }
                else
                {
                    if (t_exhausted > 0)
                    {
                        t_exhausted -= _delT;
                    }
                    else
                        stamina.c += _delT * staminaRegen.c;
                }
                stamina.c = Mathf.Clamp(stamina.c, 0, stamina.m);

                // Land pitch turns at 120 degrees per second per unit, scaled by lookSpeedFactor,
                // and is clamped to ±70.
                lookAngX -= _look.y * _delT * 120 * lookSpeedFactor;
                lookAngX = Mathf.Clamp(lookAngX, -70, 70);
                break;
        }
        // Hp regenerates only while above 0 and below hp.m.
        if (hp.c > 0 && hp.c < hp.m)
            hp.c += hpRegen.c * _delT;

        // Only the local player bends the spine and moves the first-person rig here. Remote copies
        // bend the spine from Update.
        if (isLocal)
        {
            UpdateSpine(_delT, _look);
            UpdateFpsBody(_delT, _look);
        }
    }

    private void UpdateSpine(float _delT, Vector2 _look)
    {
        // Called right after anim.Update, so it overrides the animated spine. Type 10 (sprint)
        // keeps 30% of layer 1, and types 15 and 100 drop it to zero. Any other type eases layer 1
        // and the spine weight toward 0 during root motion and toward 1 otherwise, at _delT * 20
        // of the gap.
        if (type == 10) // sprint mode
        {
            layer1WeightFactor = 0.3f;
        }
        else if (type == 15 || type == 100) // 수영 or 죽음
        {
            layer1WeightFactor = 0;
        }
        else
        {                                               // OverHeadCam일 때
            // Root motion also switches gravity off.
            if (movedByRMotion)
            {
                rg.useGravity = false;
                layer1WeightFactor = Mathf.Lerp(layer1WeightFactor, 0, _delT * 20);
                spineWeightFactor = Mathf.Lerp(spineWeightFactor, 0, _delT * 20);
            }
            else
            {
                layer1WeightFactor = Mathf.Lerp(layer1WeightFactor, 1, _delT * 20);
                spineWeightFactor = Mathf.Lerp(spineWeightFactor, 1, _delT * 20);
            }
            // Turns the spine toward -tr.right plus spineOffset, by spineWeightFactor: at 1 the
            // animated rotation is fully replaced, and at 0.5 it goes half way.
            spine.rotation = Quaternion.Lerp(spine.rotation, Quaternion.LookRotation(-tr.right) * Quaternion.Euler(spineOffset), spineWeightFactor);            // pilbi man animation (Y forward형)
            // The pitch is applied around the pawn's right axis expressed in spine space, so the
            // torso bends by lookAngX scaled by the same weight.
            Vector3 spineFwdLocal = spine.InverseTransformDirection(tr.right);
            spine.rotation *= Quaternion.AngleAxis(lookAngX * spineWeightFactor, spineFwdLocal);
        }
    }

    private void UpdateFpsBody(float _delT, Vector2 _look)
    {
        // Local-only first-person rig. Swim, KnockBack and Dead snap the camera to the head bone
        // and lower the fps mesh to target 70. Other states place the camera and body by item
        // kind, sprint, aim and crouch.
        switch (state)
        {
            case State.Swim:
                fpsMeshRootAngXTarget = 70;
                fpsCamRoot.position = fpsCamRoot_head.position;
                fpsCamRoot.rotation = fpsCamRoot_head.rotation;

                Vector3 camPos = control.curCam.camTr.position;
                // Crossing the surface with the camera swaps the underwater effect and loop sound
                // and pauses or resumes scene audio source 1. isCamUnderWater makes each swap
                // happen once per crossing.
                if (camPos.y >= water.surfacePosY)
                {
                    if (isCamUnderWater == true)         // 수면 위로 catch out.
                    {
                        isCamUnderWater = false;
                        water.ToggleUnderwater(false);
                        aSource.clip = bodyHuman.sound.swim;
                        aSource.Play();
                        SceneControl.ins.aSources[1].Play();
                    }
                }
                else                                     // 수면 아래로 catch in.
                {
                    if (isCamUnderWater == false)
                    {
                        isCamUnderWater = true;
                        water.ToggleUnderwater(true);
                        aSource.clip = bodyHuman.sound.underWater;
                        aSource.Play();
                        SceneControl.ins.aSources[1].Pause();
                    }
                }
                break;
            case State.KnockBack:
            case State.Dead:
                fpsMeshRootAngXTarget = 70;
                fpsCamRoot.position = fpsCamRoot_head.position;
                fpsCamRoot.rotation = fpsCamRoot_head.rotation;
                break;
            default:
                //대략 -90 => 1 +30 => 0 으로. (headPosY의 min과 max값) 으로 일정하게 만들길 원함.
                float moveY_head = anim.GetFloat(AnimParam.headPosY) * lookSpeedFactor;  // 적어도 -20에서 +20은 확실함. 
                // Items without an fps mesh aim the whole fpsBody at a point 100 m ahead of the
                // root, pitched by lookAngX. t_forMelee grows by 5 per second, so the camera
                // blends to the head bone within 0.2 s of switching items.
                if (!isEquipHasFpsMesh)            // fpsMesh가 없는 경우. melee, nothing(hand), grenade등.
                {
                    t_forMelee += _delT * 5;
                    t_forGun = 0;
                    if (isOnCrouch)
                        lookTargetPosOffsetY = Mathf.Lerp(lookTargetPosOffsetY, 0.2f, _delT * 3);
                    else
                        lookTargetPosOffsetY = Mathf.Lerp(lookTargetPosOffsetY, 0.6f, _delT * 3);

                    if (state == State.Sprint)
                    {
                        fpsCamRoot.localRotation = Quaternion.Lerp(fpsCamRoot.localRotation, (Quaternion.identity) * Quaternion.Euler(moveY_head * -9, 0, anim.GetFloat(AnimParam.angY) * -1.8f), t_forMelee);
                    }
                    else
                    {
                        fpsCamRoot.localRotation = Quaternion.Lerp(fpsCamRoot.localRotation, (Quaternion.identity) * Quaternion.Euler(moveY_head * -4, 0, 0), t_forMelee);
                    }
                    Vector3 posLookTarget_local = tr.position + Vector3.up * lookTargetPosOffsetY + tr.rotation * Quaternion.Euler(lookAngX, 0, 0) * new Vector3(0, 0.7f, 100);
                    fpsBody.rotation = Quaternion.LookRotation(posLookTarget_local - fpsBody.position, Vector3.up);
                    fpsCamRoot.position = Vector3.Lerp(fpsCamRoot.position, fpsCamRoot_head.position, t_forMelee);
                }
                else
                {
                    t_forMelee = 0;       // 무기 교체 시 초기화.
                    t_forGun += _delT * 5;      // 형식적

                    // A hit within 1.7 m ahead of the camera on layer 0 lowers the fps mesh. The
                    // check is skipped during a swap, so the previous target holds.
                    if (canChangeSI)        // weapon 교체 기간의 fpsMeshRoot activation 방지
                    {
                        if (Physics.Raycast(fpsCamRoot.position, fpsCamRoot.forward, 1.7f, 1 << 0))
                        {
                            fpsMeshRootAngXTarget = 70;
                        }
                        else
                        {
                            fpsMeshRootAngXTarget = 0;
                        }
                    }
                    // Fps-mesh items pitch only fpsBody by lookAngX, while the camera root adds
                    // look sway and head bob from headPosY.
                    fpsBody.localRotation = Quaternion.Euler(lookAngX, 0, 0);        // 얘만 pitching적용.
                    if (state == State.Sprint)      
                    {
                        float sway = anim.GetFloat(AnimParam.angY);
                        // Sprint sways the camera sideways by 5% of angY and widens the crosshair
                        // gap to 20 + 25 per headPosY unit. Walking uses 10 + 15 and aiming uses
                        // 10 per unit.
                        fpsCamRoot.localPosition = new Vector3(sway * 0.05f, 0.4f + moveY_head * 0.1f, 0);     // 안정화 시킬 곳.
                        fpsCamRoot.localRotation = Quaternion.Lerp(fpsCamRoot.localRotation, Quaternion.Euler(_look.y * -2 + moveY_head * 3, _look.x * 2, sway * 0.7f), t_forGun);
                        fpsBody.localPosition = Vector3.Lerp(fpsBody.localPosition, new Vector3(0, 1, 0), _delT * 5);              // fpsBody root는 0, 1, 0을 유지하면서 fault를 처리함
                        CrossHair.ins.SetGapFactor1(20 + moveY_head * 25);
                    }
                    else
                    {
                        if (isOnCrouch)
                        {
                            // Crouched, fpsBody follows the spine height at the body's x and z.
                            // Otherwise it eases back to local (0, 1, 0).
                            fpsBody.position = Vector3.Lerp(fpsBody.position, new Vector3(bodyHuman.tr.position.x, spine.position.y, bodyHuman.tr.position.z), _delT * 5);
                        }
                        else
                            fpsBody.localPosition = Vector3.Lerp(fpsBody.localPosition, new Vector3(0, 1, 0), _delT * 5);

                        if (isOnAim)                // 조준
                        {
                            fpsCamRoot.localPosition = Vector3.Lerp(fpsCamRoot.localPosition, new Vector3(0, 0.4f + moveY_head * 0.007f, 0), t_forGun);
                            fpsCamRoot.localRotation = Quaternion.Lerp(fpsCamRoot.localRotation, Quaternion.Euler(_look.y * -0.5f + moveY_head * 0.25f, _look.x * 0.5f, 0), t_forGun);
                            CrossHair.ins.SetGapFactor1(moveY_head * 10);
                        }
                        else                        // 일반
                        {
                            fpsCamRoot.localPosition = Vector3.Lerp(fpsCamRoot.localPosition, new Vector3(0, 0.4f + moveY_head * 0.02f, 0), t_forGun);
                            fpsCamRoot.localRotation = Quaternion.Lerp(fpsCamRoot.localRotation, Quaternion.Euler(_look.y * -0.75f + moveY_head * -1, _look.x * 0.75f, 0), t_forGun);
                            CrossHair.ins.SetGapFactor1(10 + moveY_head * 15);
                        }
                    }
                }
                break;
        }

        // fpsMeshRoot eases toward the target pitch by _delT * 5 and is hidden once its local x
        // angle passes 60. So target 70 hides it, and target 0 shows it again.
        headScreen.position = fpsCamRoot_head.position;
        fpsMeshRoot.localRotation = Quaternion.Lerp(fpsMeshRoot.localRotation, Quaternion.Euler(fpsMeshRootAngXTarget, 0, 0), _delT * 5);
        if (fpsMeshRoot.localEulerAngles.x > 60)
            fpsMeshRoot.gameObject.SetActive(false);
        else
            fpsMeshRoot.gameObject.SetActive(true);
    }

    public override void ToggleSprint(bool _isOn)
    {
        // Release ends sprint only if the pawn is sprinting.
        if (t_exhausted > 0)        // 경직 시간 동안 달릴 수 없고 달리던 것도 중단됨.
            return;
        if (_isOn)
            SetState(State.Sprint);
        else if (state == State.Sprint)
            SetState(State.Idle);
    }

    public override void ToggleCrouch(bool _isOn)
    {
        // Toggles between Crouch and Idle whatever the argument says.
        if (state == State.Crouch)
            SetState(State.Idle);
        else
            SetState(State.Crouch);
    }

    public override void Jump()
    {
        // Jumps only within 0.3 m of the ground. On a moving platform the velocity is replaced by
        // animation displacement times 80 plus 10 up. Elsewhere 10 * speed factors is added
        // upward, for example 7 when crouched at 0.7. jumpTime holds off grounded movement for 0.2
        // s.
        if (posY > 0.3f)
            return;
        pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "Jump", 0.02f, 0);
        bodyHuman.Shout(0.75f);
        if (movingPlatform)
            rg.velocity = anim.deltaPosition * 80 + Vector3.up * 10;
        else
        {
            float factor = moveSpeedFactor * moveSpeedFactor_byEquiped;
            rg.velocity += Vector3.up * 10 * factor;
            print(factor);
        }
        jumpTime = Time.time;
    }

    public override void Dash()
    {
        // Plays Dash on every client and shouts. No force is applied here.
        pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "Dash", 0.15f, 0);
        bodyHuman.Shout(0.75f);
    }

    // 키보드의 E와 R. 회피는 대시로, 재장전은 btn0의 재장전 옵션(1)을 누르고 뗀다.
    public override void Evade()
    {
        // Evade has no separate motion and reuses Dash.
        Dash();
    }

    public override void Reload()
    {
        // A press and release of button 0 with option 1 in the same call.
        ToggleBtnSlotItem(0, true, null, 1);
        ToggleBtnSlotItem(0, false, null, 1);
    }

    public override void Hold(Interactable _itr, Interaction.Hold _holdItr)
    {
        // After the base Hold, the equipped item is cleared from button 0 and type 0 is broadcast
        // with the trigger.
        base.Hold(_itr, _holdItr);
        if (btnThings[0] != null)
        {
            btnThings[0].OnClearedFromBtn(this);
            pView.RPC(nameof(Rpc_syncType), PhotonTargets.All, 0, true);
        }
    }

    // state와 hp가 바뀌기 때문에 이쪽에서 대응해야함.
    public override void OnHit(DmgInfo _d)
    {
        // Entry point on whichever client detects the hit. A critical rate above 1 multiplies the
        // damage, so 20 at 1.5 gives 30. Without an attacker, the RPC body runs locally with id
        // -100. Otherwise only the attacker's owner continues, so each hit is sent once: that
        // client shows hit feedback and sends Rpc_onHit to this pawn's owner, or to the master
        // client for an ownerless view.
        if (hp.c <= 0)
            return;

        if (_d.crtRate > 1)
        {
            _d.dmg *= _d.crtRate;
        }

        if (_d.from == null)
        {
            Rpc_onHit(-100, _d.dmg, _d.force, _d.offensePoint, (int)_d.dmgType);
            return;
        }

        if (!_d.from.pView.isMine)
            return;

        if (_d.from.isLocal)
        {
            if (uiMark)
            {
                uiMark.OnHit();
            }
            if(_d.crtRate > 1)
            {
                Jui.ins.ShowGameMsg("Critical!", Color.red);
            }
            CrossHair.ins.ShowHitMark();
        }

        /* 체력 표시 */
        if (pView.owner == null)
            pView.RPC(nameof(Rpc_onHit), PhotonNetwork.masterClient, _d.from.pView.viewID, _d.dmg, _d.force, _d.offensePoint, (int)_d.dmgType);
        else
            pView.RPC(nameof(Rpc_onHit), pView.owner, _d.from.pView.viewID, _d.dmg, _d.force, _d.offensePoint , (int)_d.dmgType);
    }

    public override void OnBlock(DmgInfo _d)
    {
        // Block chance is defense stamina divided by offense stamina. Both are fixed at 300, so
        // the ratio is 1. On success the attacker plays its blocked clip through OnBlocked and the
        // local defender's camera shakes. Otherwise the damage goes through OnHit.
        float staminaIo = 300; // or Offense point
        float staminaIs = 300; // or Defense point
        float staminaPro = staminaIs / staminaIo;

        // animation으로 blocking할 시에 의해서 Allow됨.
        if (UnityEngine.Random.Range(0f, 1f) < staminaPro)
        {
            _d.from.OnBlocked(_d);
            if (isLocal)
            {
                control.curCam.DoHitShake(this, 0.3f, 0.6f, true);
            }
        }
        else                   // blocking 실패
            OnHit(_d);
    }

    public override void OnBlocked(DmgInfo _d)
    {
        // Plays the blocked reaction on layer 1 for every client.
        pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "melee001_blocked", 0.1f, 1);
    }

    protected override void EnterToWater(Water _water)      // 수영 상태 활성화.
    {
        // Only stores the water, resets pitch and splashes. FixedUpdate decides from depth when to
        // switch to Swim.
        if (hp.c > 0)
        {
            if (isLocal)
                UiControl.ins.isUpdateLocalInput = true;
        }
        water = _water;
        lookAngX = 0;
        water.MakeSplash(tr.position, 0);
    }

    protected override void ExitFromWater(Water _water)
    {
        water = null;
        if (isOnSwim) { isOnSwim = false; SetState(State.Idle); }     // Swim reads water (ApplyInput, UpdateFpsBody): leave it now, not at the next FixedUpdate
    }

    public void SetupRagdoll()       // 실행 조건으로 스크립트나 그 하위의 rigidbody isKinematic 변경.
    {
        // Every child rigidbody on layer 8 or 9, except the root's, is moved to layer 9, made
        // kinematic with a trigger collider, and given an ActorHitBox if it has none.
        rg = GetComponent<Rigidbody>();
        anim = GetComponentInChildren<Animator>();
        Rigidbody[] rgs = GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rgs.Length; i++)
        {
            if (rgs[i] != rg && (rgs[i].gameObject.layer == 8 || rgs[i].gameObject.layer == 9))
            {
                rgs[i].gameObject.layer = 9;
                rgs[i].isKinematic = true;
                rgs[i].GetComponent<Collider>().isTrigger = true;
                if (rgs[i].GetComponent<ActorHitBox>() == null)      // BodyHuman에서 미리 설정해줌.
                {
                    rgs[i].gameObject.AddComponent<ActorHitBox>();
                }
            }
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Write and read orders must match exactly: pos, rot, moveX, moveY, posY, velY, lookAngX.
        // pos and rot are the body model pose captured in ApplyInput.
        if (stream.isWriting)
        {
            stream.Serialize(ref pos);
            stream.Serialize(ref rot);
            stream.Serialize(ref moveX);
            stream.Serialize(ref moveY);
            stream.Serialize(ref posY);
            stream.Serialize(ref velY);
            stream.Serialize(ref lookAngX);
        }
        else
        {
            stream.Serialize(ref pos);
            stream.Serialize(ref rot);
            stream.Serialize(ref moveX);
            stream.Serialize(ref moveY);
            stream.Serialize(ref posY);
            stream.Serialize(ref velY);
            stream.Serialize(ref lookAngX);

            // Readers restart interpolation from the current rigidbody pose toward the received
            // one and push the move values straight into the Animator.
            latestCorrectPos = pos;
            latestCorrectRot = rot;
            onUpdatePos = rg.position;
            onUpdateRot = rg.rotation;

            anim.SetFloat(AnimParam.moveX, moveX);
            anim.SetFloat(AnimParam.moveY, moveY);
            anim.SetFloat(AnimParam.posY, posY);
            anim.SetFloat(AnimParam.velY, velY);
            fraction = 0;
        }
    }

    #region PunRPCs

    /// <summary>
    /// Runs on the owner and replies only to the requester. The weapon goes out with slot -1, so
    /// the requester's Rpc_equip takes a fresh pooled instance.
    /// </summary>
    [PunRPC]
    private void Rpc_requestSync(PhotonPlayer _requester)
    {
        pView.RPC(nameof(Rpc_syncFaction), _requester, (int)faction);
        pView.RPC(nameof(Rpc_syncWeight1), _requester, layer1Weight);
        pView.RPC(nameof(Rpc_syncSkin), _requester, s.appliedSkins[0]);
        if (btnThings[0])
            pView.RPC(nameof(Rpc_equip), _requester, btnThings[0].s.path, -1);
        pView.RPC(nameof(Rpc_syncHp), _requester, hp.c, hp.m);
    }

    [PunRPC]
    private void Rpc_syncHp(float _hpC, float _hpM)
    {
        // Mirrors hp on every client, so health marks match the owner.
        hp.c = _hpC;
        hp.m = _hpM;
    }


    [PunRPC]
    private void Rpc_syncFaction(int _faction)
    {
        SetFaction((Faction)_faction);
    }

    [PunRPC]
    private void Rpc_syncSkin(int _skinIdx)
    {
        GetComponent<SkinController>().SetSkin(_skinIdx);
    }

    [PunRPC]
    private void Rpc_syncWeight1(float _weight)
    {
        layer1Weight = _weight;
    }

    [PunRPC]
    private void Rpc_syncType(int _type, bool _checkType)
    {
        // type is kept for UpdateSpine and written as the Animator integer. _checkType also fires
        // the checkType trigger.
        type = _type;
        anim.SetInteger(AnimParam.type, _type);        // animType: 0(hand?), 1(fpsMeshRoot의 몸만 보이는 anim), 2(fpsMeshRoot의 전체가 보이는 anim), 3(무기를 chest에? 위치), 4(근접무기 낮게 들고있는 형태), 10(sprinting) 100(pendding)
        if (_checkType)          // 애니메이션 변경.
            anim.SetTrigger(AnimParam.checkType);
    }

    [PunRPC]
    private void Rpc_animCrossFade(string _clip, float _duration, int _layer)
    {
        anim.CrossFade(_clip, _duration, _layer);
    }

    [PunRPC]
    private void Rpc_animCrossFade(string _clip, float _duration, int _layer, float _nTime)
    {
        // Same as the overload above, but starts the clip at the given normalized time.
        anim.CrossFade(_clip, _duration, _layer, _nTime);
    }

    [PunRPC]
    private void Rpc_onDie(int _attackerId)
    {
        // Runs on every client. A negative id means there is no attacker.
        if (_attackerId < 0)
        {
            ChatManager.ins.AddMsg("system", s.name + " Died.", ChatType.System);
        }
        else
        {
            Controllable attacker = GameManager.ins.GetAliveCtrls().Find(x => x.pView.viewID == _attackerId);

            ChatManager.ins.AddMsg("system", attacker.uiMarkCtrl.displayedName + " killed " + s.name, ChatType.System);
            // Only the client whose local pawn made the kill pays 3 gold and 3 exp times any ad
            // boost (boost 2 gives 6) and broadcasts the attacker's kills + 1.
            if (attacker == GameManager.ins.localCtrl)
            {
                float goldBoost = 1;
                float expBoost = 1;
                if (AdRewardManager.ins)
                {
                    goldBoost = AdRewardManager.ins.goldBoost;
                    expBoost = AdRewardManager.ins.expBoost;
                }
                float _g = 3 * goldBoost;
                float _e = 3 * expBoost;
                Pawn localPawn = (Pawn)GameManager.ins.localCtrl;
                User.ins.csd.gold += _g;
                User.ins.csd.exp += _e;
                User.ins.csd.kills++;
                localPawn.s.kills++;
                Jui.ins.ShowGameMsg("You killed " + s.name + "\n Gold +" + _g + "\n Exp +" + _e, Color.red);
                attacker.pView.RPC(nameof(Rpc_syncKillDeathRecord1), PhotonTargets.All, attacker.kills + 1, attacker.deaths, attacker.record);
            }
            else if (attacker.pView.isMine && attacker.pView.owner == null)
            {
                // An ownerless attacker controlled on this client drops its AI target and
                // broadcasts its kill the same way.
                attacker.ai.OnTargetLost(this);
                attacker.pView.RPC(nameof(Rpc_syncKillDeathRecord1), PhotonTargets.All, attacker.kills + 1, attacker.deaths, attacker.record);
            }
        }

        // The victim's owner broadcasts deaths + 1.
        if (pView.isMine)
        {
            pView.RPC(nameof(Rpc_syncKillDeathRecord1), PhotonTargets.All, kills, deaths + 1, GameManager.ins.photonT);//death가 들어와서 유리해진 상대의 record저장.
        }

        // The body plays its death reaction, GameManager is told, and every slot item's coroutines
        // are stopped.
        bodyHuman.OnDie();

        GameManager.ins.OnExposedCtrlDie(this);       //Coroutine을 위해서 이쪽에서 실행. 아니면 활성화시켜놓고 destroy
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].si != null)
            {
                slots[i].si.StopAllCoroutines();
            }
        }
    }

    [PunRPC]
    private void Rpc_syncKillDeathRecord1(int _kills, int _deaths, float _record)
    {
        kills = _kills;
        deaths = _deaths;
        record = _record;
        // Only the client that owns a player view also publishes kills, deaths and record to its
        // Photon player custom properties.
        if (pView.owner != null)
            if (pView.owner == PhotonNetwork.player)
            {
                PhotonPlayer ppv = PhotonNetwork.player;
                ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
                ht.Add("kills", _kills);
                ht.Add("deaths", _deaths);
                ht.Add("record", _record);
                ppv.SetCustomProperties(ht);
            }
    }

    /// <summary>
    /// Pawn전용.
    /// </summary>
    /// <param name="_attackerPId"></param>
    /// <param name="_dmgType"></param>
    [PunRPC]
    private void Rpc_onHit(int _attackerPId, float _dmg, Vector3 _force, float _offensePoint, int _dmgType)
    {
        // Runs on the pawn's owner, or the master client for ownerless views. Hits during
        // knockback or at 0 hp are dropped. The hit is blocked when the weapon is in defense and
        // its defense point is at least the offense point. Otherwise IEnum_onHit runs with the
        // attacker looked up by view id, which gives null for -100 or an unknown id.
        if (state == State.KnockBack)
            return;
        if (hp.c <= 0)
            return;

        WeaponHuman weapon = (WeaponHuman)btnThings[0];
        float defPoint = (weapon.isOnDefense) ? weapon.defensePoint : 0;
        bool isBlocked = weapon.isOnDefense && defPoint >= _offensePoint;

        if (isBlocked)
        {
            if (isLocal)
            {
                control.curCam.DoHitShake(this, 0.3f, 0.6f, true);
            }
            _force *= 0.3f;
        }
        else
        {
            StartCoroutine(IEnum_onHit(new DmgInfo
            {
                from = GameManager.ins.GetAliveCtrls().Find(x => x.pView.viewID == _attackerPId),
                dmg = _dmg,
                force = _force,
                dmgType = (DmgType)_dmgType
            }));
        }
    }

    // 버프 등으로 hp가 0이 된 경우의 죽음.
    public override void OnDie(Die.Type _type, PhotonPlayer _killer, Vector3 _force)
    {
        // Death from effects such as buffs reuses the hit sequence with zero damage and the given
        // force.
        StartCoroutine(IEnum_onHit(new DmgInfo() { force = _force }));
    }

    private IEnumerator IEnum_onHit(DmgInfo _d)
    {
        // Owner-side hit sequence: knockback, damage and an hp broadcast, then velocity set to the
        // force. The local player gets feedback, and any other pawn tells its AI who attacked.
        State lastState = state;
        SetState(State.KnockBack);
        hp.c -= _d.dmg;
        pView.RPC(nameof(Rpc_syncHp), PhotonTargets.All, hp.c, hp.m);
        rg.velocity = _d.force;
        bool isAlive = hp.c > 0;
        if (isLocal)
        {
            UiControl.ins.isUpdateLocalInput = false;
            UiControl.ins.ApplyDmgEffect();
            CrossHair.ins.ToggleScope(false);
            // Shake length is dmg * 0.07 + force * 0.01, capped at 0.6. For example, 5 damage with
            // force 10 gives 0.45 s.
            float shakingDuration = Mathf.Min(_d.dmg * 0.07f + _d.force.magnitude * 0.01f, 0.6f);
            control.curCam.DoHitShake(this, shakingDuration, 0.9f, true);
        }
        else
        {
            ai.OnAttacked(_d.from);
        }

        // A survivor plays the body hit. A death is announced to all clients with the attacker's
        // view id, or -1 when there is none.
        if (isAlive)
        {
            bodyHuman.OnHit();
        }
        else if(_d.from == null)
        {
            pView.RPC(nameof(Rpc_onDie), PhotonTargets.All, -1);
        }
        else
        {
            pView.RPC(nameof(Rpc_onDie), PhotonTargets.All, _d.from.pView.viewID);
        }

        // Reaction by force. Under 3, only a death kneels. An upward part above 5 throws the pawn
        // back, waits for the ground, and stands it up after 4 s if alive. Anything else bumps for
        // force * 0.02 s (force 10 gives 0.2 s), or kneels after 1 s if dead.
        if (_d.force.magnitude < 3)
        {
            if (!isAlive)
            {
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "deadKneel", 0.1f, 0);
                SetState(State.Dead);
            }
        }
        else if (_d.force.y > 5f)
        {
            rg.useGravity = true;
            pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "fallBack0", 0.1f, 0);        // 헐렁해지는 것은 layerWeight을 낮춘데서 발생. weight를 높임으로서 해결. 그 뒤 내려지는 것은 direction blocking pose.state를 KnockBack대기로 처리하고 SetState(lastState)하는 것이 좋음.
            yield return new WaitForSeconds(0.5f);
            while (posY > 0.1f)
                yield return new WaitForFixedUpdate();
            pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "fallBack2", 0.1f, 0);        // 등으로 고꾸라지는 것만 있음. 서있는 상태에서 엎어질 때.
            rg.velocity *= 0.1f;
            if (isAlive)
            {
                yield return new WaitForSeconds(1.5f);
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "stand_up_from_back_3", 0.1f, 0);
                yield return new WaitForSeconds(2.5f);
            }
            else
            {
                SetState(State.Dead);
            }
        }
        else
        {
            if (isAlive)
            {
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "bumpFront", 0.02f, 0);
                yield return new WaitForSeconds(_d.force.magnitude * 0.02f);
            }
            else
            {
                yield return new WaitForSeconds(0.2f);
                rg.velocity *= 0.1f;
                yield return new WaitForSeconds(0.8f);
                if (isLocal)
                    print("bbbbbbbbbbbb");
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "deadKneel", 0.1f, 0);
                SetState(State.Dead);
            }
        }

        // A survivor regains input and returns to Sprint if it was sprinting, which may be
        // deferred by a reload, and otherwise to Idle.
        if (isAlive)
        {
            if (isLocal)
                UiControl.ins.isUpdateLocalInput = true;
            if (lastState == State.Sprint)
            {
                SetState(State.Sprint);
            }
            else
                SetState(State.Idle);
        }
        else
        {
            // Dead: after 3 s the item is unequipped and physics, collider and component are
            // switched off.
            yield return new WaitForSeconds(3);

            pView.RPC(nameof(Rpc_unequip), PhotonTargets.All);

            gameObject.layer = 0;
            rg.isKinematic = true;
            capsuleCol.enabled = false;
            enabled = false;
            if (pView.isMine)
            {
                // A scene-owned pawn respawns 7 s later, equips its AI's best weapon on all
                // clients and restarts its AI coroutines.
                if (pView.isSceneView)
                {
                    ai.enabled = false;
                    yield return new WaitForSeconds(7);     // 봇도 플레이어처럼 리스폰.
                    Respawn();
                    pView.RPC(nameof(Rpc_equip), PhotonTargets.All, ai.GetBestWeapon().path, -1);     // 해제된 무기 대신 AI처럼 가장 좋은 무기를 다시 장착한다.
                    ai.enabled = true;
                    ai.StartCoroutine("IEnum_fsm");
                    ai.StartCoroutine("IEnum_engage");
                }
                else
                {
                    if (FreeCam.ins)
                        FreeCam.ins.ToggleOn();
                    if (AdRewardManager.ins)             // ad On
                    {
                        yield return new WaitForSeconds(7);
                        // With an ad manager, the pawn respawns after 7 s. When the counter
                        // reaches 0, a rewarded ad is tried first, and both callbacks unequip and
                        // respawn.
                        AdRewardManager.ins.rewardCnt--;    // ad 횟수 체크.
                        if (AdRewardManager.ins.rewardCnt <= 0)    // 광고 몇번 볼 때마다 reward를 띄울 건지 결정.
                        {
                            AdRewardManager.ins.TryGetReward(() =>       // on part complete//광고 못보더라도
                            {
                                AdRewardManager.ins.rewardCnt = 5;
                                pView.RPC(nameof(Rpc_unequip), PhotonTargets.All);
                                Respawn();  
                            }, () =>
                            {
                                AdRewardManager.ins.RemoveReward();
                                pView.RPC(nameof(Rpc_unequip), PhotonTargets.All);
                                Respawn();
                            });
                        }
                        else                   
                        {
                            pView.RPC(nameof(Rpc_unequip), PhotonTargets.All);
                            Respawn();
                        }                           
                    }
                    else       // 광고 없을 때.
                    {
                        // Without an ad manager, a master client hands mastership to another live
                        // pawn that is not a scene view, if one exists, and then a fullscreen ad
                        // is shown.
                        if (PhotonNetwork.isMasterClient)
                        {
                            Controllable newMaster = GameManager.ins.GetAliveCtrls().Find(x => x.pView != pView && x.pView.isSceneView == false);        // server master change
                            if (newMaster != null)      // 살아 있는 다른 플레이어가 없으면 그대로 master
                                PhotonNetwork.SetMasterClient(newMaster.pView.owner);
                        }
                        App.ins.ShowFullScreenAd();
                    }
                }
            }
            // Five seconds later, the pawn is hidden on all clients if it is still dead.
            yield return new WaitForSeconds(5);
            if (hp.c <= 0)      // 그 사이 리스폰했으면 숨기지 않는다.
                pView.RPC(nameof(Rpc_toggle), PhotonTargets.All, false);
        }
    }

    [PunRPC]
    private void Rpc_onRespawned()
    {
        // Re-registers the pawn with GameManager on every client after a respawn.
        GameManager.ins.OnExposedCtrlSpawn(this);
    }

    [PunRPC]
    private void Rpc_equip(string _prefabPath, int _uiSlotIdx)
    {
        // The local player reuses a slot item with the same path and slot index, along with its
        // stored SlotItemS. Any other case takes an instance from the pool and puts it in slot 0.
        Thing prefab = Resources.Load<Thing>(_prefabPath);

        // 이미 생성한 slotItem인지 확인.
        Thing th = null;
        SlotItemS thS = null;
        if (isLocal)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].si != null && slots[i].si.path == _prefabPath && slots[i].si.s.uiSlotIdx == _uiSlotIdx)
                {
                    th = (Thing)slots[i].si;
                }
            }
            thS = s.thingSs.Find(x => x.path == _prefabPath && x.uiSlotIdx == _uiSlotIdx);
        }

        if (th == null)
        {
            th = PoolManager.ins.GetObjectFromPool(prefab.transform, Vector3.zero, Quaternion.identity).GetComponent<Thing>();
            th.s.p = prefab;
            slots[0].si = th;
        }

        if (thS == null)
        {
            thS = th.s;
        }

        // The item is bound to button 0. The type switch below then sets the layer 1 idle clip,
        // the weight, the fps-mesh flag, the animator type and the spine offset.
        th.s = thS;
        th.InitInstance(this, thS);


        th.OnAppliedAtBtn(this, 0);


        switch (th.type)
        {
            case Thing.Type.Pistol:
            case Thing.Type.AutomaticRifle:
            case Thing.Type.ManualRifle:
            case Thing.Type.GLauncher:
            case Thing.Type.Rpg:
            case Thing.Type.Bow:
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "Rifle_Idle", 0f, 1);
                layer1Weight = 1;
                isEquipHasFpsMesh = true;
                Rpc_syncType(2, true);
                spineOffset = spineOffsetForGun;
                break;
            case Thing.Type.Melee:
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "melee001_idle", 0f, 1);
                layer1Weight = 1;
                isEquipHasFpsMesh = false;
                Rpc_syncType(1, true);
                spineOffset = spineOffsetForGun;
                break;
            case Thing.Type.Knife:
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "knife001_idle", 0.05f, 1);
                layer1Weight = 1;
                isEquipHasFpsMesh = false;
                Rpc_syncType(1, true);
                spineOffset = new Vector3(0, 90, 0);
                break;
            case Thing.Type.Flash:
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "flash001_idle", 0f, 1);
                layer1Weight = 1;
                isEquipHasFpsMesh = false;
                Rpc_syncType(1, true);
                spineOffset = new Vector3(0, 90, 0);
                break;
            case Thing.Type.Grenade:
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "Idle_throw_001", 0f, 1);
                layer1Weight = 1;
                isEquipHasFpsMesh = false;
                Rpc_syncType(1, true);
                spineOffset = new Vector3(0, 90, 0);
                break;
            case Thing.Type.FpsThrow:
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "Idle_throw_001", 0f, 1);
                layer1Weight = 1;
                isEquipHasFpsMesh = true;
                Rpc_syncType(1, true);
                spineOffset = new Vector3(0, 90, 0);
                break;
            case Thing.Type.FpsFist:
                layer1Weight = 0;
                isEquipHasFpsMesh = true;
                Rpc_syncType(0, true);
                spineOffset = new Vector3(0, 90, 0);
                break;
            case Thing.Type.FpsMelee:
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "melee001_idle", 0f, 1);
                layer1Weight = 1;
                isEquipHasFpsMesh = true;
                Rpc_syncType(1, true);
                spineOffset = new Vector3(0, 90, 0);
                break;
            case Thing.Type.FpsKnife:
                pView.RPC(nameof(Rpc_animCrossFade), PhotonTargets.All, "knife001_idle", 0f, 1);
                layer1Weight = 1;
                isEquipHasFpsMesh = true;
                Rpc_syncType(1, true);
                spineOffset = new Vector3(0, 90, 0);
                break;
            default:
                layer1Weight = 0;
                isEquipHasFpsMesh = false;
                Rpc_syncType(0, true);
                spineOffset = new Vector3(0, 90, 0);
                break;
        }

        // Heavier items slow the pawn: Lerp(1, 0.5, (mass - 2) * 0.25). Mass 2 or less gives 1,
        // mass 4 gives 0.75, and mass 6 or more gives 0.5.
        moveSpeedFactor_byEquiped = Mathf.Lerp(1, 0.5f, (ActorStatic.GetMass(th.s) - 2) * 0.25f);
    }

    [PunRPC]
    private void Rpc_unequip()
    {
        // Only non-owners return the item to the pool.
        if (btnThings[0] == null)       // 죽었을 때 equip하고 있지 않은 경우도 있음.
            return;
        Thing th = btnThings[0];
        th.OnClearedFromBtn(this);
        th.OnRemovedFromSlot();        // pView에 전용 SlotItem을 판단하지 못함.
        if (!pView.isMine)
            PoolManager.ins.ReturnObjToPool(th.tr);
    }

    [PunRPC]
    public void Rpc_rideIn(int _ridePViewId)
    {
        // The ride is found by view id among all Ride objects in the scene.
        Ride ride = FindObjectsOfType<Ride>().ToList().Find(x => x.pView.viewID == _ridePViewId);
        ride.GetIn(this);
    }
    [PunRPC]
    public void Rpc_rideOut(int _ridePViewId)
    {
        Ride ride = FindObjectsOfType<Ride>().ToList().Find(x => x.pView.viewID == _ridePViewId);
        ride.GetOut();
    }

    [PunRPC]
    private void Rpc_shotOneBullet(Vector3 _pos, Quaternion _rot)
    {
        ((WeaponHuman)btnThings[0]).OnRpc_shotOneBullet(_pos, _rot);

    }

    [PunRPC]
    void Rpc_toggle(bool _isOn)
    {
        // Lets Toggle be triggered on every client, as the respawn and death sequences do.
        Toggle(_isOn);
    }

    [PunRPC]
    private void OnRpc_shotMutipleBullets(Vector3 _pos, Quaternion _rot, int _shotCnt, float _randAngOffset)
    {
        ((WeaponHuman)btnThings[0]).OnRpc_shotMutipleBullets(_pos, _rot, _shotCnt, _randAngOffset);
    }

    #endregion
}
