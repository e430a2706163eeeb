/*
 * Runs a human pawn's held weapon: its first-person and third-person models, firing, melee swings,
 * throwing and reloading. Use is the input entry point. It branches on weapon type and on press or
 * release, then starts coroutines for automatic fire, melee sweeps, throws and reloads; these
 * share the flags canFire, isOnReload and isOnUse and the handle co. Firing goes through Shot,
 * which spends a round, picks a direction and sends an RPC to all clients; the RPC handlers spawn
 * pooled shots carrying the DmgInfo built in InitInstance. Update eases the first-person model
 * toward a pose for the current state and plays a recoil curve that each shot restarts.
 * InitInstance has to run before OnAppliedAtBtn, Use or Update, because it sets human, the camera
 * and d.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds separate first-person (fpsWeapon) and third-person (tpsWeapon) models. OnAppliedAtBtn
/// shows the first-person one for the local pawn and the third-person one for remote pawns.
/// </summary>
public class WeaponHuman : WeaponBase {

    /// <summary>
    /// Parented under the pawn's fpsMeshRoot by InitInstance and animated through fpsAnim; hidden
    /// until the weapon is put on a button.
    /// </summary>
    public Transform fpsWeapon;
    public Transform tpsWeapon;

    /// <summary>
    /// At 1 or less, Shot sends one bullet whose spread comes from accuracyFactor. Above 1, it
    /// sends the multi-bullet RPC with this count and a fixed 5-degree spread per bullet.
    /// </summary>
    [SerializeField]
    int bulletsPerShot = 1;
    /// <summary>
    /// Spawn point of every bullet; its rotation is also the shot direction when
    /// forceShotTowardFireRoot is set.
    /// </summary>
    [SerializeField]
    Transform fireRoot;
    /// <summary>
    /// On remote pawns, OnAppliedAtBtn moves the muzzle particles here so the flash appears on the
    /// third-person model.
    /// </summary>
    [SerializeField]
    Transform fireRootTps;
    [SerializeField]
    ParticleSystem muzzlePtc;
    [SerializeField]
    float reloadingDuration = 2.6f;
    /// <summary>
    /// Field of view restored when automatic fire is released; fovOnZoom is set while aiming or
    /// firing.
    /// </summary>
    [SerializeField]
    float fovOnIdle = 50;
    [SerializeField]
    float fovOnZoom = 12;
    /// <summary>
    /// Scales the backward kick that Update adds to the first-person model; recoilAngFactor scales
    /// the upward tilt.
    /// </summary>
    [SerializeField]
    float recoilPosFactor = 0.04f;
    [SerializeField]
    float recoilAngFactor = 1;
    /// <summary>
    /// Rate at which recoilT runs through recoilCurve. At 60 fps and 12, recoilT grows by about 0.2
    /// per frame, so it goes from 0 to 1 in about 5 frames.
    /// </summary>
    [SerializeField]
    float recoiSpeedFactor = 12;
    [SerializeField]
    float camShakeFactor = 1;
    /// <summary>
    /// Delay after a reload starts before ammoToHide is shown again.
    /// </summary>
    [SerializeField]
    float ammoToHideDurationOnReload = 0.5f;

    public bool isMelee;
    bool _isOndefense;

    /// <summary>
    /// The setter turns the pawn's shield collider on or off with the flag, so it needs human,
    /// which InitInstance assigns.
    /// </summary>
    [HideInInspector]
    public bool isOnDefense {
        get { return _isOndefense; }
        set {
            _isOndefense = value;
            human.shieldBoxCol.gameObject.SetActive(_isOndefense);
        }
    }

    /// <summary>
    /// Handle to the running automatic-fire loop, kept so release or a reload can stop it.
    /// </summary>
    Coroutine cor_automaticFire = null;

    /// <summary>
    /// When set, Update only feeds a "speed" value (0 idle, 1 moving, 2 sprint) to the first-person
    /// animator and skips the procedural poses and recoil.
    /// </summary>
    [SerializeField]
    bool isFullyAniControlled = false;
    /// <summary>
    /// Makes shots follow fireRoot's rotation, ignoring the target and the camera.
    /// </summary>
    [SerializeField]
    bool forceShotTowardFireRoot = false;
    /// <summary>
    /// Without a scope, TryToggleScope does nothing.
    /// </summary>
    [SerializeField]
    bool hasScope = false;
    /// <summary>
    /// Controls whether the local player's aim button is shown when the weapon is equipped.
    /// </summary>
    [SerializeField]
    bool hasAimBtn = false;
    /// <summary>
    /// Release of button 0 fires only while this is true; pressing button 0 with the aim toggle off
    /// sets it.
    /// </summary>
    bool isFireAfterBtn0Release = true;

    /// <summary>
    /// Visible round or magazine mesh. It is hidden after a shot and shown during a reload, and on
    /// equip only if the magazine holds ammo.
    /// </summary>
    [SerializeField]
    GameObject ammoToHide;
    [SerializeField]
    AnimationCurve recoilCurve;
    /// <summary>
    /// When isVaultAction is set, IEnum_reload loads one round at a time with its own animation and
    /// sound instead of a single timed reload.
    /// </summary>
    [SerializeField]
    VaultActionInfo valutActionInfo;
    [SerializeField]
    ShellInfo shellInfo;

    [Serializable]
    public class VaultActionInfo {
        public bool isVaultAction;
        public AudioClip aClip_reloadOnce;
        public AudioClip aClip_reloadLast;
    }
    [Serializable]
    public class ShellInfo {
        public Transform shellTr;
        public Transform shellRoot;
        [HideInInspector]
        public Quaternion initShellRootRot;
        public float shellPower = 1;
    }
    /// <summary>
    /// Caches the first-person animator and hides that model. It stores the shell root's starting
    /// rotation so the per-shot tilt in Shot is applied relative to it rather than adding up. The
    /// component stays disabled until InitInstance turns it on for a local pawn.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        if (fpsWeapon) {
            fpsAnim = fpsWeapon.GetComponentInChildren<Animator>();
            fpsWeapon.gameObject.SetActive(false);
            if(shellInfo.shellTr) {
                shellInfo.initShellRootRot = shellInfo.shellRoot.localRotation;
            }
        }
        enabled = false;
    }
    [SerializeField]
    Transform origin;

    [SerializeField]
    float length;
    /// <summary>
    /// Impact effect spawned from the pool where a melee sweep touches something.
    /// </summary>
    [SerializeField]
    Transform p_hit;

    [SerializeField]
    bool showFpsTransformInfo = false;
    /// <summary>
    /// Target local poses of the first-person model. Update eases toward normal at rate 5, zoom at
    /// 10, sprint at 7 and reload at 10 (each times frame time).
    /// </summary>
    [SerializeField]
    Vector3 lPos_normal;
    [SerializeField]
    Vector3 lAng_normal;
    [SerializeField]
    Vector3 lPos_zoom;
    [SerializeField]
    Vector3 lAng_zoom;
    [SerializeField]
    Vector3 lPos_sprint;
    [SerializeField]
    Vector3 lAng_sprint;
    [SerializeField]
    Vector3 lPos_reload;
    [SerializeField]
    Vector3 lAng_reload;

    /// <summary>
    /// Renderers hidden while the scope is on, so the weapon model does not cover the scope view.
    /// </summary>
    [SerializeField]
    Renderer[] renders_onScopeDisable;

    /// <summary>
    /// Aim toggle state flipped by button 2; while on, releasing button 0 fires without leaving the
    /// aim state.
    /// </summary>
    bool isAimBtnOn = false;
    /// <summary>
    /// True while button 0 is held. IEnum_reload reads it to fire again straight after reloading.
    /// </summary>
    bool isOnUse = false;
    /// <summary>
    /// Temporary aim started by pressing button 0 with the toggle off; the shot on release ends it.
    /// </summary>
    bool isAimByPressBtn0 = false;
    [HideInInspector]
    public bool isOnReload = false;

    Shot shot;
    PawnHuman human;
    RaycastHit hit;
    public Animator fpsAnim;
    /// <summary>
    /// Critical multiplier rolled once per melee swing: crtRate on a crit, otherwise 1.
    /// </summary>
    float critcalRateVal;
    Quaternion shotRot;
    /// <summary>
    /// Gate checked by most branches of Use. Reloads, throws and held automatic fire clear it, and
    /// their ends set it back.
    /// </summary>
    bool canFire = true;    
    /// <summary>
    /// Handle of the current melee sweep; IEnum_meleeAttack sets it back to null when done, which
    /// lets a Hand release punch again.
    /// </summary>
    Coroutine co;
    /// <summary>
    /// LeanTween id of the delayed animation-weight reset after a punch, kept so a new press can
    /// cancel it.
    /// </summary>
    int ltId;
    /// <summary>
    /// Damage template built in InitInstance and handed to every spawned shot; Shot rewrites its
    /// crtRate before each shot.
    /// </summary>
    DmgInfo d;
    Cam curCam;
    Transform curCamTr;
    Actor dummyTarget;
    /// <summary>
    /// Position on recoilCurve. Shots, swings and grenade presses set it to 0 and Update moves it
    /// forward, so each one replays the curve from its start.
    /// </summary>
    float recoilT = 1;
    /// <summary>
    /// Runs only for a local pawn with a first-person model, the only case where InitInstance
    /// enables the component.
    /// </summary>
    void Update() {
        if (isFullyAniControlled) {
            // RPC로 fullyAnimationControl시, 자동 상태머신 사용
            switch (human.state) {
                case Controllable.State.Sprint:
                    fpsAnim.SetFloat("speed", 2);
                    break;
                default:
                    if (human.control.curInput.move.magnitude > 0.1f) {
                        fpsAnim.SetFloat("speed", 1);
                    } else {
                        fpsAnim.SetFloat("speed", 0);
                    }
                    break;
            }
        } else {
            // This local d is the frame time and hides the DmgInfo field d inside this branch.
            float d = Time.deltaTime;
            recoilT += (d * recoiSpeedFactor);
            Vector3 recoilPos = new Vector3(0, 0, -recoilCurve.Evaluate(recoilT) * recoilPosFactor);
            Quaternion recoilAng = Quaternion.Euler(-recoilCurve.Evaluate(recoilT) * recoilAngFactor, 0, 0);
            // Camera recoil uses its own fixed 0.6 factor and is applied in every state, including
            // reload and sprint.
            curCam.SetRecoil(Quaternion.Euler(-recoilCurve.Evaluate(recoilT) * 0.6f, 0, 0));
            // The reload pose takes priority over sprint and aim and carries no recoil offset.
            if (isOnReload) {
                fpsWeapon.localPosition = Vector3.Lerp(fpsWeapon.localPosition, lPos_reload, d * 10);
                fpsWeapon.localRotation = Quaternion.Lerp(fpsWeapon.localRotation, Quaternion.Euler(lAng_reload), d * 10);
            } else {
                switch (human.state) {
                    case Controllable.State.Sprint:
                        fpsWeapon.localPosition = Vector3.Lerp(fpsWeapon.localPosition, lPos_sprint, d * 7);
                        fpsWeapon.localRotation = Quaternion.Lerp(fpsWeapon.localRotation, Quaternion.Euler(lAng_sprint), d * 7);
                        break;
                    default:
                        if (human.isOnAim) {
                            // The recoil offset is added on top of the eased pose only in the aim
                            // and normal poses, not while sprinting.
                            fpsWeapon.localPosition = Vector3.Lerp(fpsWeapon.localPosition, lPos_zoom, d * 10) + recoilPos;
                            fpsWeapon.localRotation = Quaternion.Lerp(fpsWeapon.localRotation, Quaternion.Euler(lAng_zoom), d * 10) * recoilAng;
                        } else {
                            fpsWeapon.localPosition = Vector3.Lerp(fpsWeapon.localPosition, lPos_normal, d * 5) + recoilPos;
                            fpsWeapon.localRotation = Quaternion.Lerp(fpsWeapon.localRotation, Quaternion.Euler(lAng_normal), d * 5) * recoilAng;
                        }
                        break;
                }

            }
        }
    }
    /// <summary>
    /// Both models may be parented under the pawn rather than this object, so they are destroyed
    /// explicitly.
    /// </summary>
    public override void OnDestroy() {
        if (fpsWeapon) Destroy(fpsWeapon.gameObject);
        if (tpsWeapon) Destroy(tpsWeapon.gameObject);
    }
    /// <summary>
    /// Moves both models back under this object and hides them, so they stop following the pawn's
    /// hand or camera rig.
    /// </summary>
    public override void OnRemovedFromSlot() {
        if (fpsWeapon) {
            fpsWeapon.SetParent(tr);
            fpsWeapon.gameObject.SetActive(false);
        }
        if (tpsWeapon) {
            tpsWeapon.SetParent(tr);
            tpsWeapon.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Binds the weapon to its owner. The cast means the owner must be a PawnHuman. The camera is
    /// cached only when the pawn has a control, and Shot without a target depends on that camera.
    /// The rigidbody is made kinematic, the third-person collider is turned off and the models are
    /// attached to the hand and the first-person root.
    /// </summary>
    public override SlotItem InitInstance(Controllable _owner, SlotItemS _s) {
        base.InitInstance(_owner, _s);
        human = (PawnHuman)_owner;
        aSource_shot = human.aSource_weapon;
        if (human.control) {
            curCam = human.control.curCam;
            curCamTr = curCam.camTr;
        }
        recoilT = 1;
        rg.useGravity = false;
        rg.isKinematic = true;
        if (tpsWeapon) {
            tpsWeapon.GetComponentInChildren<Collider>().enabled = false;
            JMethod.AttachTo(tpsWeapon.gameObject, human.bodyHuman.handREquipRoot, Vector3.zero, Vector3.zero, tpsWeapon.localScale);
            tpsWeapon.gameObject.SetActive(false);
        }
        if (fpsWeapon) {
            JMethod.AttachTo(fpsWeapon.gameObject, human.fpsMeshRoot, lPos_normal, lAng_normal, Vector3.one);
            fpsWeapon.gameObject.SetActive(false);
            if (human.isLocal) enabled = true;
        }

        // Melee, Knife, Ammo and Hand leave d as it was. Grenade and FpsThrow first replace p_shot
        // with overridePShot, so d and later spawns use the thrown projectile.
        switch (type) {
            case Type.Melee:
            case Type.Knife:
            case Type.Ammo:
            case Type.Hand:
                break;
            case Type.Grenade:
            case Type.FpsThrow:
                p_shot = overridePShot;
                d = new DmgInfo() { dmg = power.c, p = p_shot, from = human, offensePoint = offensePoint };
                break;
            default:
                d = new DmgInfo() { dmg = power.c, p = p_shot, from = human, offensePoint = offensePoint };
                break;
        }
        return this;
    }
    /// <summary>
    /// Equips the weapon on button _btnIdx and records that index in the item's data. For the local
    /// pawn it rebuilds the socketed skill slots, shows a firing-mode hint and switches the pawn to
    /// first-person view if a first-person model exists. Remote pawns get the third-person model
    /// and muzzle placement instead.
    /// </summary>
    public override void OnAppliedAtBtn(Controllable _ctrl, int _btnIdx) {
        gameObject.SetActive(true);
        _ctrl.btnThings[_btnIdx] = this;
        ActorStatic.Get(s.datas, ActorData.Type.BtnIdx).val = _btnIdx;
        human.aSource.PlayOneShot(ac_ready);
        if (human.isLocal) {
            // 소켓
            List<Slot> sList = human.slots.FindAll(x => x.type == Slot.Type.ActiveSkill);
            // 기존 소켓 Slot에 뭔가 끼어있으면 삭제
            for (int i = 0; i < sList.Count; i++) {
                if (sList[i].si != null) {
                    Destroy(sList[i].si.gameObject);
                    sList[i].si = null;
                }
            }
            // 소켓장착된 룬 생성
            for (int i = 0; i < s.socketeds.Count; i++) {
                SlotItemS skillSs = human.s.skillSs.Find(x => x.path == s.socketeds[i]);
                if (skillSs != null) {
                    skillSs.ins = null;
                    sList[i].SetSlotItemInThisSlot(_ctrl, skillSs);
                }
            }

            // The hints match Use: automatic rifles fire while button 0 is held, other types aim
            // on press and fire on release.
            switch (type) {
                case Type.AutomaticRifle:
                    Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("fire on A1 pressed.", "A1버튼을 누르고 있으면 발사됩니다."), 2f);
                    break;
                default:
                    Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("fire on A1 released.", "A1버튼을 누를 때 조준, 땔 때 발사됩니다."), 2f);
                    break;
            }
            // A first-person weapon hides the body skins. Otherwise, after 0.2 s the skins and the
            // third-person model are shown again.
            if (fpsWeapon) {
                fpsAnim.enabled = true;
                human.bodyHuman.ToggleSkins(false);
                if (tpsWeapon) tpsWeapon.gameObject.SetActive(false);
                if (fpsWeapon) {
                    fpsWeapon.gameObject.SetActive(true);
                }
                if (ammoToHide) ammoToHide.SetActive(ammoInMag.val > 0);
            } else {
                LeanTween.delayedCall(0.2f, () => {
                    human.bodyHuman.ToggleSkins(true);
                    if (tpsWeapon) tpsWeapon.gameObject.SetActive(true);
                });
            }
            UiShortCutManager.ins.UpdateAllShortcusts();
            UiControl.ins.r.btn_aim.gameObject.SetActive(hasAimBtn);
        } else {
            if (tpsWeapon) {
                tpsWeapon.gameObject.SetActive(true);
            }
            if (fpsWeapon) fpsWeapon.gameObject.SetActive(false);
            if (muzzlePtc) JMethod.AttachTo(muzzlePtc.gameObject, fireRootTps, Vector3.zero, Vector3.zero, Vector3.one);
        }
    }
    /// <summary>
    /// Reverses OnAppliedAtBtn. It clears the stored button index, returns the pawn to Idle, drops
    /// the aim toggle and scope locally, and hides both models and this object.
    /// </summary>
    public override void OnClearedFromBtn(Controllable _ctrl) {
        ActorStatic.SetBtnIdx(s, -1);
        human.aSource.PlayOneShot(ac_hide);
        human.SetState(Controllable.State.Idle);
        if (human.isLocal) {
            isAimBtnOn = false;
            TryToggleScope(false);
        }
        if (fpsWeapon) fpsWeapon.gameObject.SetActive(false);
        if (tpsWeapon) tpsWeapon.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Input handler: _isOn is press (true) or release (false). _idx 0 is the fire button, 1 the
    /// secondary (reload for guns, defence for melee) and 2 the aim toggle. _to is an optional
    /// target used for aiming. Returns this in every case.
    /// </summary>
    public override SlotItem Use(Controllable _ctrl, bool _isOn, Actor _to = null, int _idx = 0) {
        if (_idx == 0) isOnUse = _isOn;     // 장전 뒤 다시 쏘는 것은 발사 버튼(0)을 누르고 있을 때만
        if (_isOn) {
            switch (type) {
                case Type.Hand:
                    // A new punch press cancels any punch still running and its pending weight
                    // reset.
                    if (co != null) { StopCoroutine(co); co = null; }
                    LeanTween.cancel(ltId);
                    if (_idx == 0) {
                        _ctrl.pView.RPC("Rpc_syncWeight1", PhotonTargets.All, 1f);
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "punch001_ready", 0.02f, 1);
                    } else {
                        _ctrl.pView.RPC("Rpc_syncWeight1", PhotonTargets.All, 1f);
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "punch001_defense", 0.02f, 1);
                        isOnDefense = true;
                    }
                    break;
                case Type.Pistol:
                case Type.ManualRifle:
                case Type.GLauncher:
                case Type.Rpg:
                case Type.Bow:
                    if (!canFire) return this;
                    if (isOnReload) return this;
                    // Reload and aim handling do not return early, so the aim checks below still
                    // run in the same call.
                    if (_idx == 1) {
                        TryReload();
                    }
                    if (_idx == 2) {
                        isAimBtnOn = !isAimBtnOn;
                        if (!isAimBtnOn) {
                            human.SetState(Controllable.State.Idle);
                            if (human.isLocal) TryToggleScope(false);
                        }
                    }

                    // Pressing fire with the toggle off starts a temporary aim that the release
                    // shot will end.
                    if (!isAimBtnOn && _idx == 0) {
                        isAimByPressBtn0 = true;
                        isFireAfterBtn0Release = true;
                    }

                    // Aim is entered only with ammo in the magazine; when the magazine is empty,
                    // the release branch starts a reload instead.
                    if (isAimByPressBtn0 || isAimBtnOn) {
                        if (ammoInMag.val > 0) {
                            canFire = true;
                            human.SetState(Controllable.State.Aim);
                            if (human.isLocal) {
                                TryToggleScope(true);
                                if (isFullyAniControlled) fpsAnim.CrossFade("zoomIn", 0.02f);
                                if (type == Type.Bow) {
                                    human.aSource.PlayOneShot(ac_aim);
                                    fpsAnim.CrossFade("aim", 0.1f, 0, 0);
                                }
                                CamEffect.ins.SetFov(fovOnZoom, 3);
                            }
                        }
                    }
                    break;
                // Holding button 0 starts the fire loop and clears canFire, so repeated presses
                // are ignored until the release sets it again. An empty magazine or any other
                // button reloads instead.
                case Type.AutomaticRifle:
                    if (!canFire) return this;
                    if (isOnReload) return this;

                    if (_idx == 0) {
                        if (ammoInMag.val > 0) {
                            if (_ctrl.isLocal) {
                                CamEffect.ins.SetFov(fovOnZoom, 3);
                                TryToggleScope(true);
                            }
                            canFire = false;
                            human.SetState(Controllable.State.Aim);
                            if (_to == null) {
                                cor_automaticFire = StartCoroutine(IEnum_automaticFire());
                            } else {
                                cor_automaticFire = StartCoroutine(IEnum_automaticFire(_to));
                            }
                        } else {
                            TryReload();
                        }
                    } else {
                        TryReload();
                    }
                    break;
                // For Melee and Knife, the press plays a ready pose or a defence pose that raises
                // the shield; the release plays the strike or the idle pose.
                case Type.Melee:
                    if (_idx == 0) {
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "melee001_ready", 0.15f, 1);
                    } else {
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "melee001_defence", 0.15f, 1);
                        isOnDefense = true;
                    }
                    break;
                case Type.Flash:
                    _ctrl.anim.CrossFade("flash001_ready", 0.15f, 1);
                    break;
                case Type.Knife:
                    if (_idx == 0) {
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "knife001_ready", 0.15f, 1);
                    } else {
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "knife001_defense", 0.15f, 1);
                        isOnDefense = true;
                    }
                    break;

                // The Fps melee types swing in a loop while button 0 is held; the release stops
                // co_autoMelee.
                case Type.FpsFist:
                    human.pView.RPC("Rpc_syncWeight1", PhotonTargets.All, 1f);
                    if (_idx == 0) {
                        human.SetState(Controllable.State.Idle);
                        co_autoMelee = StartCoroutine(IEnum_automatickMeleeAttack("punch001_fire", 0.25f, 0.15f, 0.1f));
                    }
                    break;
                case Type.FpsMelee:
                    if (_idx == 0) {
                        human.SetState(Controllable.State.Idle);
                        co_autoMelee = StartCoroutine(IEnum_automatickMeleeAttack("melee001_fire", 0.3f, 0.2f, 0.2f));
                    }
                    break;
                case Type.FpsKnife:
                    if (!canFire) return this;
                    if (isOnReload) return this;
                    if (_idx == 0) {
                        human.SetState(Controllable.State.Idle);
                        co_autoMelee = StartCoroutine(IEnum_automatickMeleeAttack("knife001_fire", 0.25f, 0.15f, 0.1f));
                    }
                    break;
                // FpsThrow throws on press after 0.25 s. Grenade only plays its wind-up on press
                // and throws on release.
                case Type.FpsThrow:
                    if (!canFire) return this;
                    fpsAnim.CrossFade("fire", 0.1f, 0, 0);
                    StartCoroutine(IEnum_throw(0.25f));
                    break;
                case Type.Grenade:
                    if (!canFire) return this;
                    if (isOnReload) return this;
                    if (fpsWeapon) {
                        recoilT = 0;
                        fpsAnim.CrossFade("Fire", 0.02f, 0);
                    } else {
                        _ctrl.anim.CrossFade("throw001_ready", 0.1f, 1);
                    }
                    break;
                case Type.GroundInstall:
                    fpsAnim.CrossFade("Fire", 0.02f, 0);
                    break;
            }
        } else {
            switch (type) {
                case Type.Hand:
                    // A punch release is ignored while the previous punch sweep is still running
                    // (co not yet null).
                    if (co != null) return this;
                    if (_idx == 0) {
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "punch001_fire", 0.15f, 1);
                        // A sweep with radius 0.2 and reach 1.3. The arm animation weight drops
                        // back to 0 after 0.3 s unless a new press cancels it through ltId.
                        co = StartCoroutine(IEnum_meleeAttack(0.2f, 1.3f, 0.2f, 0.3f, 0.2f));
                        ltId = LeanTween.delayedCall(gameObject, 0.3f, () => {
                            _ctrl.pView.RPC("Rpc_syncWeight1", PhotonTargets.All, 0f);
                        }).uniqueId;
                    } else {
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "punch001_idle", 0.15f, 1);
                        _ctrl.pView.RPC("Rpc_syncWeight1", PhotonTargets.All, 0f);
                        isOnDefense = false;
                    }
                    break;
                case Type.Pistol:
                case Type.ManualRifle:
                case Type.GLauncher:
                case Type.Rpg:
                case Type.Bow:
                    if (!canFire) return this;
                    if (isOnReload) return this;
                    // Fires on release of button 0. With the toggle off it leaves the temporary
                    // aim, and it starts a reload when this shot empties the magazine or the
                    // magazine was already empty.
                    if (_idx == 0 && isFireAfterBtn0Release) {
                        if (ammoInMag.val > 0) {
                            Shot(_to);
                            if (ammoToHide) ammoToHide.SetActive(false);
                            if (!isAimBtnOn) {
                                human.SetState(Controllable.State.Idle);
                                isAimByPressBtn0 = false;
                                if (human.isLocal) TryToggleScope(false);
                            }
                            if (human.isLocal) CrossHair.ins.Shot(100);
                            if (ammoInMag.val <= 0) StartCoroutine("IEnum_reload");
                        } else {
                            StartCoroutine("IEnum_reload");
                        }
                    }
                    break;
                // Ends held automatic fire: restores FOV and the scope locally, re-arms canFire
                // and stops the fire loop.
                case Type.AutomaticRifle:
                    if (_idx == 0) {
                        if (_ctrl.isLocal) {
                            CamEffect.ins.SetFov(fovOnIdle, 3);
                            TryToggleScope(false);
                        }
                        canFire = true;
                        human.SetState(Controllable.State.Idle);
                        if (cor_automaticFire != null) StopCoroutine(cor_automaticFire);
                    }
                    break;
                case Type.Melee:
                    if (_idx == 0) {
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "melee001_fire", 0.15f, 1);
                    } else {
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "melee001_idle", 0.15f, 1);
                        isOnDefense = false;
                    }
                    break;
                case Type.Flash:
                    _ctrl.anim.CrossFade("flash001_fire", 0.03f, 1);
                    break;
                case Type.Knife:
                    if (_idx == 0) {
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "knife001_fire", 0.15f, 1);
                        co = StartCoroutine(IEnum_meleeAttack(0.2f, 1.5f, 0.2f, 0.3f, 0.2f));
                    } else {
                        _ctrl.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "knife001_idle", 0.15f, 1);
                        isOnDefense = false;
                    }
                    break;
                case Type.Grenade:
                    if (!canFire) return this;
                    if (isOnReload) return this;
                    StartCoroutine(IEnum_throw());
                    break;
                case Type.FpsFist:
                    StopCoroutine(co_autoMelee);
                    human.pView.RPC("Rpc_syncWeight1", PhotonTargets.All, 0f);
                    break;
                case Type.FpsMelee:
                case Type.FpsKnife:
                    StopCoroutine(co_autoMelee);
                    break;
            }
        }
        return this;
    }
    /// <summary>
    /// Interrupts a use in progress without a release input: the bow returns to idle, the automatic
    /// rifle behaves as if button 0 were released, and the Fps melee loops stop.
    /// </summary>
    public void CancelUse() {
        switch (type) {
            case Type.Bow:
                fpsAnim.CrossFade("idle", 0.1f);
                break;
            case Type.AutomaticRifle:
                Use(human, false);
                break;
            case Type.FpsFist:
            case Type.FpsMelee:
            case Type.FpsKnife:
                if (co_autoMelee != null) StopCoroutine(co_autoMelee);
                break;
        }
    }

    Coroutine co_autoMelee;
    /// <summary>
    /// Swings until stopped. Each swing waits for its IEnum_meleeAttack, so one swing takes about
    /// _delayBefore + up to _rayDuration + _delayAfter; for FpsFist that is 0.25 + 0.15 + 0.1 = 0.5
    /// s at most. The first-person clip is "fire" about 60% of the time and "fire2" otherwise, and
    /// reach comes from atkRange.
    /// </summary>
    IEnumerator IEnum_automatickMeleeAttack(string _tpsAni, float _delayBefore = 0.2f, float _rayDuration = 0.3f, float _delayAfter = 0.2f) {
        while (true) {
            recoilT = 0;
            // Play FPS Ani
            if (UnityEngine.Random.Range(0, 1f) > 0.4f) {
                fpsAnim.CrossFade("fire", 0.1f, 0, 0);
            } else {
                fpsAnim.CrossFade("fire2", 0.1f, 0, 0);
            }
            human.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, _tpsAni, 0.05f, 1, 0f);
            co = StartCoroutine(IEnum_meleeAttack(0.2f, atkRange.c, _delayBefore, _rayDuration, _delayAfter));
            yield return co;
        }
    }

    /// <summary>
    /// One melee swing. It plays the sound, rolls the crit, waits _delayBefore, then sphere-casts
    /// forward from the pawn each physics step until something is hit or _rayDuration runs out.
    /// With _rayDuration 0.3 and a 0.02 s fixed step that is up to 15 casts. It finishes after
    /// _delayAfter.
    /// </summary>
    IEnumerator IEnum_meleeAttack(float _rayRadius, float _rayDist, float _delayBefore = 0.2f, float _rayDuration = 0.3f, float _delayAfter = 0.2f) {
        human.aSource.PlayOneShot(ac_fire);
        critcalRateVal = UnityEngine.Random.Range(0f, 1f) < crtChance.c ? crtRate.c : 1f;
        yield return new WaitForSeconds(_delayBefore);
        if (UnityEngine.Random.Range(0f, 1f) < 0.4f) {
            human.bodyHuman.Shout(1);
        }
        float t = _rayDuration;
        bool isHit = false;
        while (t > 0) {
            t -= Time.fixedDeltaTime;
            Vector3 pos = human.fpsBody.position + Vector3.up * 0.5f;
            Vector3 dir = human.fpsBody.forward;
            Debug.DrawRay(pos, dir * _rayDist, Color.red, _rayDuration);
            foreach (RaycastHit rayHit in Physics.SphereCastAll(pos, _rayRadius, dir, _rayDist, 256)) {
                GameObject hit = rayHit.transform.gameObject;

                // A Default-layer object shows the impact effect and stops checking this step's
                // remaining results, but the sweep carries on in later steps.
                if (hit.layer == 0) {
                    if (p_hit) PoolManager.ins.GetObjectFromPool(p_hit, rayHit.point, Quaternion.FromToRotation(p_hit.forward, rayHit.normal));
                    break;
                }
                // Skips the attacker itself, and objects sharing the attacker's tag unless that
                // tag is "H".
                if (hit != human.gameObject && (!hit.CompareTag(human.tag) || hit.CompareTag("H"))) {
                    if (p_hit) PoolManager.ins.GetObjectFromPool(p_hit, rayHit.point, Quaternion.FromToRotation(p_hit.forward, rayHit.normal));
                    //NOTE rayHit.transform 로:= rayHit.point 로 시뮬레이션 후 mainCam.transform에 대입하는 과정에서 정확도가 많이 떨어져서 InverseTransformPoint로 바꾸었다
                    if (rayHit.transform.InverseTransformPoint(human.tr.position).z < -0.2f) {
                        // Back hit: the attacker lies more than 0.2 behind the target in the
                        // target's local space, for example 1 m behind gives z = -1. Damage,
                        // knockback, crit rate and offensePoint are each multiplied by 1.5.
                        DmgInfo hitInfo = new DmgInfo() { dmg = power.c * 1.5f, from = human, force = human.tr.forward * knockBack.c * 1.5f, crtRate = critcalRateVal * 1.5f, offensePoint = offensePoint * 1.5f };
                        hit.SendMessage("OnHit", hitInfo, SendMessageOptions.DontRequireReceiver);
                        isHit = true;
                        break;
                    } else {
                        DmgInfo hitInfo = new DmgInfo() { dmg = power.c, from = human, force = human.tr.forward * knockBack.c, crtRate = critcalRateVal, offensePoint = offensePoint };
                        hit.SendMessage("OnHit", hitInfo, SendMessageOptions.DontRequireReceiver);
                        isHit = true;
                        break;
                    }
                }
            }
            if (isHit) break;
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForSeconds(_delayAfter);
        co = null;
    }
    /// <summary>
    /// Throws one item. canFire stays false for _delayBefore plus 1 s. The quantity is spent before
    /// the spawn RPC. The spawn point is 1.3 up and 0.5 forward of the pawn, and the pitch is
    /// lookAngX - 35 degrees.
    /// </summary>
    IEnumerator IEnum_throw(float _delayBefore = 0.25f) {
        canFire = false;
        human.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "throw001_fire", 0.02f, 1);
        yield return new WaitForSeconds(_delayBefore);
        ActorData quatity = ActorStatic.Get(s.datas, ActorData.Type.Quantity);
        quatity.val -= 1;
        human.pView.RPC("Rpc_shotOneBullet", PhotonTargets.All,
            human.tr.position + human.tr.rotation * new Vector3(0, 1.3f, 0.5f),
            human.tr.rotation * Quaternion.Euler(-35 + human.lookAngX, 0, 0));
        // When the last item is thrown, the weapon clears its slot, leaves the inventory, switches
        // the pawn to its Hand or FpsFist item and destroys itself; such an item is expected to be
        // in the slots.
        if (quatity.val <= 0) {
            this.slot.si = null;
            this.shortCutBtn.Init(this.slot);
            human.s.thingSs.Remove(this.s);
            SlotItem hand = human.slots.Find(x => x.si is Thing && (((Thing)x.si).type == Thing.Type.Hand || ((Thing)x.si).type == Thing.Type.FpsFist)).si;
            human.UseSlotItem(hand.s);
            Destroy(this.gameObject);
        }
        yield return new WaitForSeconds(1);
        canFire = true;
    }
    /// <summary>
    /// Fires one Shot every atkInterval toward the camera aim point. An empty magazine ends the
    /// loop, after a reload if spare ammo exists or after an error toast otherwise. Firing
    /// continues only when IEnum_reload calls Use again while button 0 is still held.
    /// </summary>
    IEnumerator IEnum_automaticFire() {
        while (true) {
            if (ammoInMag.val <= 0) {
                if (ammoQuantity != null && ammoQuantity.val > 0) {
                    yield return StartCoroutine("IEnum_reload");
                } else if (human.isLocal) {
                    Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("No ammo", "탄약이 없습니다."), 2f, false, true);
                }
                break;
            }
            Shot(null);
            yield return new WaitForSeconds(atkInterval.c);
        }
    }
    /// <summary>
    /// Same loop, but each shot aims at _to's center with a small random offset.
    /// </summary>
    IEnumerator IEnum_automaticFire(Actor _to) {
        while (true) {
            if (ammoInMag.val <= 0) {
                if (ammoQuantity != null && ammoQuantity.val > 0) {
                    yield return StartCoroutine("IEnum_reload");
                } else if (human.isLocal) {
                    Jui.ins.ShowToast(Jui.Type.Error, "탄약이 없습니다.", 2f, false, true);
                }
                break;
            }
            Shot(_to);
            yield return new WaitForSeconds(atkInterval.c);
        }
    }
    /// <summary>
    /// Reload with three outcomes. With no spare ammo, the ammo item is removed from the inventory.
    /// A full magazine only shows a notice. Otherwise canFire is cleared and isOnReload set for the
    /// duration, and rounds move from ammoQuantity to ammoInMag, never more than either the spare
    /// ammo or the free room.
    /// </summary>
    IEnumerator IEnum_reload() {
        if (ammoQuantity != null) {
            human.SetState(Controllable.State.Idle);
            if (ammoQuantity.val <= 0) {
                if (human.isLocal) Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("No Ammo", "탄약이 없습니다."), 2f, false, true);
                if (ammoToHide) ammoToHide.SetActive(false);
                human.s.thingSs.Remove(this.ammoS);
                this.ammoS = null;
            } else if (ammoInMag.val >= magCapa.c) {
                if (human.isLocal) Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("Mag is full", "탄창이 가득 찼습니다."), 2f, false, true);
            } else {
                canFire = false;
                isOnReload = true;
                if (cor_automaticFire != null) StopCoroutine(cor_automaticFire);

                if (human.isLocal) {
                    isAimBtnOn = false;
                    TryToggleScope(false);
                }
                if (valutActionInfo.isVaultAction) {
                    // For example, capacity 5, 2 loaded and 10 spare gives 3 rounds, and the
                    // reload lasts 0.8 + 3 × 0.5 + 0.4 + 0.7 = 3.4 s.
                    int reloadingAmmoCnt = (int)Mathf.Min(ammoQuantity.val, magCapa.c - ammoInMag.val);
                    fpsAnim.CrossFade("reload", 0.02f);
                    if (ammoToHide) ammoToHide.SetActive(true);
                    yield return new WaitForSeconds(0.8f);
                    while (reloadingAmmoCnt > 0) {
                        fpsAnim.CrossFade("reloadOnce", 0.1f, 0, 0);
                        human.aSource.PlayOneShot(valutActionInfo.aClip_reloadOnce);
                        yield return new WaitForSeconds(0.5f);
                        reloadingAmmoCnt--;
                        ammoQuantity.val--;
                        ammoInMag.val++;
                    }
                    yield return new WaitForSeconds(0.4f);
                    fpsAnim.CrossFade("reloadLast", 0.02f);
                    human.aSource.PlayOneShot(valutActionInfo.aClip_reloadLast);
                    yield return new WaitForSeconds(0.7f);
                    isOnReload = false;
                    canFire = true;
                } else {
                    fpsAnim.CrossFade("reload", 0.02f);
                    human.aSource.PlayOneShot(ac_reload);
                    yield return new WaitForSeconds(ammoToHideDurationOnReload);
                    if (ammoToHide) ammoToHide.SetActive(true);
                    yield return new WaitForSeconds(reloadingDuration - ammoToHideDurationOnReload);
                    // The whole batch moves at once, for example capacity 30, 12 loaded and 10
                    // spare loads all 10 and leaves 0 spare.
                    float reloadingAmmoCnt = Mathf.Min(ammoQuantity.val, magCapa.c - ammoInMag.val);
                    ammoInMag.val += reloadingAmmoCnt;
                    ammoQuantity.val -= reloadingAmmoCnt;
                    isOnReload = false;
                    canFire = true;
                }
            }
            // Runs after any outcome, so holding fire carries straight on after the reload.
            if (human.isLocal && isOnUse) {
                this.Use(human, true);
            }
        }
    }

    /// <summary>
    /// Only for weapons with a scope: switches the crosshair scope overlay, hides the listed
    /// renderers while it is on, and resets FOV to 50 when it turns off.
    /// </summary>
    void TryToggleScope(bool _isOn) {
        if (hasScope) {
            if (!_isOn) CamEffect.ins.SetFov(50, 1);
            CrossHair.ins.ToggleScope(_isOn);
            for (int i = 0; i < renders_onScopeDisable.Length; i++) {
                renders_onScopeDisable[i].enabled = !_isOn;
            }
        }
    }
    /// <summary>
    /// Starts IEnum_reload only when spare ammo exists; otherwise only the local player sees an
    /// error toast.
    /// </summary>
    void TryReload() {
        if (ammoQuantity == null || ammoQuantity.val <= 0) {
            if (human.isLocal) Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("No ammo", "탄약이 없습니다."), 2f, false, true);
        } else {
            StartCoroutine("IEnum_reload");
        }
    }
    /// <summary>
    /// Fires one trigger pull. It spends one round, restarts recoil, rolls the crit into d and
    /// shakes the camera locally. It then picks a direction: fireRoot's rotation if forced, the
    /// target's center with up to about 5 degrees of jitter, or the point 100 units along the
    /// camera's forward so shots meet the crosshair. Finally it asks every client to spawn the
    /// bullets.
    /// </summary>
    void Shot(Actor _to) {
        if (fpsAnim)
            fpsAnim.CrossFade("fire", 0.01f, 0, 0);
        ammoInMag.val -= 1;
        recoilT = 0;
        d.crtRate = UnityEngine.Random.Range(0f, 1f) < crtChance.c ? crtRate.c : 1f;
        if (human.isLocal) {
            CamEffect.ins.DoHitShake(camShakeFactor * 0.02f, camShakeFactor * 5, 0.4f, 0.03f, 18);
        }
        if (forceShotTowardFireRoot) {
            shotRot = fireRoot.rotation;
        } else {
            if (_to) {
                shotRot = Quaternion.LookRotation(_to.tr.position + _to.centerOffset - fireRoot.position) * Quaternion.Euler(UnityEngine.Random.insideUnitSphere * 5);
            } else {
                shotRot = Quaternion.LookRotation(curCamTr.position + curCamTr.forward * 100 - fireRoot.position);
            }
        }
        if (human.isLocal) {
            // Local only: the shell root is tilted by up to ±20 degrees from its initial rotation,
            // and a pooled shell is ejected along it with shellPower. A shell sound plays 0.8 to
            // 1.2 s later.
            if (shellInfo.shellTr) {
                shellInfo.shellRoot.localRotation = shellInfo.initShellRootRot * Quaternion.Euler(UnityEngine.Random.Range(-20f, 20f), 0, 0);
                Transform shell = PoolManager.ins.GetObjectFromPool(shellInfo.shellTr, shellInfo.shellRoot.position, shellInfo.shellRoot.rotation * Quaternion.Euler(0, -90, 0));
                shell.SetParent(human.body.tr);
                shell.SendMessage("Init", (shellInfo.shellRoot.forward * shellInfo.shellPower));
                LeanTween.delayedCall(UnityEngine.Random.Range(0.8f, 1.2f), () => {
                    human.aSource.PlayOneShot(GameSoundManager.ins.GetRandomAClip_shell());
                });
            }
        }

        if (bulletsPerShot <= 1) {
            // NOTE fireRoot.forward로 쓰면 Aim bow 참조를 잃었을 때 Object reference not set 에러가 뜸.
            human.pView.RPC("Rpc_shotOneBullet", PhotonTargets.All, fireRoot.position, shotRot * Quaternion.Euler(UnityEngine.Random.insideUnitSphere * accuracyFactor.c));
        } else {
            human.pView.RPC("OnRpc_shotMutipleBullets", PhotonTargets.All, fireRoot.position, shotRot, bulletsPerShot, 5f);
        }
    }
    /// <summary>
    /// RPC target run on every client. It spawns a pooled shot with that client's d, then plays the
    /// muzzle flash and fire sound.
    /// </summary>
    public void OnRpc_shotOneBullet(Vector3 _pos, Quaternion _rot) {
        shot = PoolManager.ins.GetShot(p_shot, _pos, _rot);
        shot.Init(d);
        if (muzzlePtc) muzzlePtc.Play();
        aSource_shot.PlayOneShot(ac_fire);
    }
    /// <summary>
    /// Each of the _shotCnt pellets gets its own random rotation of up to _randAngOffset degrees
    /// around _rot; the muzzle flash and sound play once for the whole volley.
    /// </summary>
    public void OnRpc_shotMutipleBullets(Vector3 _pos, Quaternion _rot, int _shotCnt, float _randAngOffset) {
        for (int i = 0; i < _shotCnt; i++) {
            shot = PoolManager.ins.GetShot(p_shot, _pos, _rot * Quaternion.Euler(UnityEngine.Random.insideUnitSphere * _randAngOffset));
            shot.Init(d);
        }
        if (muzzlePtc) muzzlePtc.Play();
        aSource_shot.PlayOneShot(ac_fire);
    }
}
