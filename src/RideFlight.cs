/*
 * Flies an aircraft ride with force-based physics and timed state changes. Start converts maxSpeed
 * from km/h to m/s, places saved slot items into UI slots and binds button indices 0 and 1 to
 * Things. For a local pilot it also starts the lock-on and HUD coroutines. FixedUpdate retunes
 * accelForce, controlFactor, gravity and drag every 0.1 s, then applies force and rotation every
 * step from the input that ApplyInput scales by controlFactor. Evade, OnHit and the death routine
 * move state among Fly, Evade, Hitted and Dead; boost and evade start only in Fly.
 */
using UnityEngine;
using System.Collections;
using SickscoreGames.HUDNavigationSystem;

public class RideFlight : Ride {
    #region curve pronto
    public AnimationCurve curve_evade;
    public AnimationCurve curve_hit;
    #endregion
    public bool useGravity;
    public bool useAutoLeveling;
    float rotSpeed = 10;
    public float accelDelta = 10, maxSpeed = 100;
    float controlFactor = 1;
    float lerpedAngleZ;
    float additionalBodyAngZForHit;
    bool isOnAccel, isOnDecel, isOnBoost;
    public float accelForce;
    float gravity;

    void Start() {
        isLocal = IsLocal();
        state = State.Fly;
        // The inspector value is in km/h. Dividing by 3.6 gives m/s, which can be compared with
        // rigidbody velocity; 100 becomes about 27.8.
        maxSpeed /= 3.6f;
        if (s.thingSs == null) {
            s.thingSs = new System.Collections.Generic.List<SlotItemS>();
        }
        SlotItemStatic.LinkPrefab(s.thingSs, this);
        for (int a = 0; a < s.thingSs.Count; a++) {
            // Entries whose uiSlotIdx is negative or past the end of the slot list are skipped and
            // stay unplaced.
            if(s.thingSs[a].uiSlotIdx >= 0 && s.thingSs[a].uiSlotIdx<slots.Count) {
                Slot findset = slots[s.thingSs[a].uiSlotIdx];
                SlotItem findset_si = findset.SetSlotItemInThisSlot(this, s.thingSs[a], null);
                ActorData btnData = ActorStatic.Get(findset_si.s.datas, ActorData.Type.BtnIdx);
                if (findset_si is Thing) {
                    Thing t = (Thing)findset_si;
                    if (btnData != null) {
                        // A button value of 0 or 1 binds the Thing to that button. Value 1 binds
                        // only if btnThings has a second entry, and any other value binds nothing.
                        if (btnData.val == 0)
                            btnThings[0] = t;
                        if (btnThings.Count > 1 && btnData.val == 1)
                            btnThings[1] = t;
                    }
                }
            }
        }
        hp = StatStatic.Get(s.stats, StatType.Hp);
        if (isLocal) {
            StartCoroutine("IEnum_checkLockedOn");
            StartCoroutine("IEnum_updateHud");
            print("fix");
            GameManager.ins.uiCtrls[GameManager.CtrlType.humanFps].HandOver(GetComponentInChildren<UiControl>(), this);
            UiShortCutManager.ins.InitAllShortcuts(this);
        }
        // Detaching the body lets ApplyInput smooth its world pose toward the rigidbody.
        body.tr.SetParent(null);
    }
    // 씬에 놓인 비행기를 로컬 폰이 타면 자기 비행기처럼: HUD, 무기의 열과 탄창. 내리면 멈춘다.
    public override void GetIn(Pawn _rider) {
        base.GetIn(_rider);
        if (_rider.isLocal) {
            ToggleLocal(true);
        }
    }
    public override void GetOut() {
        // ToggleLocal runs before base.GetOut because it reads rider to hand shortcuts back, and
        // the base call clears rider.
        if (rider.isLocal) {
            ToggleLocal(false);
        }
        base.GetOut();
    }
    void ToggleLocal(bool _isOn) {
        isLocal = _isOn;
        // Both coroutines are stopped first, so switching on never leaves a second copy running.
        StopCoroutine("IEnum_checkLockedOn");
        StopCoroutine("IEnum_updateHud");
        if (_isOn) {
            StartCoroutine("IEnum_checkLockedOn");
            StartCoroutine("IEnum_updateHud");
        }
        for (int i = 0; i < btnThings.Count; i++) {
            if (btnThings[i]) {
                btnThings[i].StopAllCoroutines();
                // Each bound Thing has its coroutines stopped and is reinitialized with its own
                // data, so it starts fresh under the new isLocal.
                btnThings[i].InitInstance(this, btnThings[i].s);
            }
        }
        // Shortcuts point at the aircraft while a local pilot flies and back at the rider pawn on
        // exit.
        UiShortCutManager.ins.InitAllShortcuts(_isOn ? this : (Controllable)rider);
    }
    float t;
    private void FixedUpdate() {
        float deltaT = Time.fixedDeltaTime;
        // Speed and drag tuning runs once per 0.1 s; the forces below are still applied every
        // physics step.
        t += Time.fixedDeltaTime;
        if (t > 0.1f) {
            relVel = tr.InverseTransformVector(rg.velocity);
            relAngVel = tr.InverseTransformDirection(rg.angularVelocity);
            t = 0;
            // With accelDelta 10, boost adds 7 to accelForce per tick until speed reaches
            // 1.5×maxSpeed. Without boost, any speed above maxSpeed takes 2 off per tick.
            if (isOnBoost) {
                if (relVel.z < maxSpeed * 1.5f) {
                    accelForce += accelDelta * 0.7f;
                }
            }else if(relVel.z > maxSpeed) {
                accelForce -= accelDelta * 0.2f;
            }

            // With accelDelta 10, accel and decel each shift accelForce by 1 per tick. Accel stops
            // at maxSpeed and decel stops at zero forward speed.
            if (isOnAccel && relVel.z < maxSpeed) {
                accelForce += accelDelta * 0.1f;
            }

            if (isOnDecel && relVel.z > 0) {
                accelForce -= accelDelta * 0.1f;
            }

            if (state == State.Hitted) {
                // controlFactor grows with forward speed, and Lerp clamps it: 0 m/s gives 0, and
                // 100 m/s or more gives 1 (0.2 while Hitted). At 50 m/s it is 0.5, which gives
                // gravity -10, drag 2.5 and angular drag 2.5.
                controlFactor = Mathf.Lerp(0, 0.2f, relVel.z * 0.01f);
            } else {
                controlFactor = Mathf.Lerp(0, 1f, relVel.z * 0.01f);
            }
            gravity = Mathf.Lerp(-20, 0, controlFactor);
            rg.drag = Mathf.Lerp(0f, 5f, controlFactor);
            rg.angularDrag = Mathf.Lerp(0, 5, controlFactor);
        }
        // This is an extra downward acceleration that ignores mass. It is strongest, at 20, when
        // controlFactor is 0 and vanishes at full control.
        rg.AddForce(Vector3.up * gravity, ForceMode.Acceleration);
        // Thrust is also scaled by controlFactor, so a stalled aircraft gets no push from
        // accelForce.
        rg.AddForce(tr.forward * accelForce * controlFactor);
        if (useAutoLeveling) {
            // This is world up in local axes: x reflects roll, and y shows how upright the
            // aircraft is.
            Vector3 localVel = transform.InverseTransformDirection(Vector3.up);
            if (localVel.y > 0.5f || Mathf.Abs(localVel.x) > 0.5f) { //auto leveling
                // When the aircraft is mostly upright or strongly rolled, the roll term eases
                // toward -x to level it; otherwise it eases to zero. For example, x=0.6 drifts it
                // toward -0.6 degrees per step.
                lerpedAngleZ = Mathf.Lerp(lerpedAngleZ, -localVel.x * 1f, deltaT * 5);
            } else {
                lerpedAngleZ = Mathf.Lerp(lerpedAngleZ, 0, deltaT * 5);
            }
            // Pitch and yaw apply fixed degrees per physics step (rotSpeed 10 times input), plus a
            // bank of 20 degrees per second against the yaw input.
            rg.rotation *= Quaternion.Euler(-moveInput.y * rotSpeed,
                moveInput.x * rotSpeed,
                lerpedAngleZ) * Quaternion.Euler(0, 0, -moveInput.x * deltaT * 20);
        } else {
            rg.rotation *= Quaternion.Euler(-moveInput.y * rotSpeed,
                moveInput.x * rotSpeed,
                lerpedAngleZ);
        }
    }
    public override void OnDestroy() {
    }
    Vector3 bodyPosSmoothDamp;
    Quaternion lerpedRgRot;
    Vector2 moveInput;
    public override void ApplyInput(Vector2 _move, Vector2 look, float _delT) {
        // Scaling by controlFactor makes steering fade out at low speed; FixedUpdate reads this
        // stored value.
        this.moveInput = Vector2.Lerp(Vector2.zero,_move, controlFactor);
        relVel = tr.InverseTransformVector(rg.velocity);
        // The detached body follows the rigidbody position with SmoothDamp and its rotation with
        // Lerp, so the visual pose trails the physics pose.
        body.tr.position = Vector3.SmoothDamp(body.tr.position, rg.position, ref bodyPosSmoothDamp, Time.fixedDeltaTime);
        lerpedRgRot = Quaternion.Lerp(lerpedRgRot, rg.rotation, _delT * 5);
        body.tr.rotation = lerpedRgRot;
    }
    public override SlotItem ToggleBtnSlotItem(int index, bool _isOn, Actor _targetActor = null, int _optIdx = 0) {
        if (btnThings[index] == null) {
            return null;
        }
        // Mouse look is turned off while a button item is held and turned back on at release.
        control.curInput.isLookEnable = !_isOn;
        return btnThings[index].Use(null, _isOn, _targetActor, 0);
    }

    public override void UseSlotItem(SlotItemS _siS = null) {
        // The slot item's live instance is used with this aircraft as both user and target.
        _siS.ins.Use(this, true, this,0);
    }
    public override void ToggleAccel(bool isOn) {
        isOnAccel = isOn;
    }
    public override void ToggleDecel(bool isOn) {
        isOnDecel = isOn;
    }
    public override void ToggleBoost(bool isOn) {
        if (state != State.Fly) {
            return;
        }
        isOnBoost = isOn;
    }
   
    public override void OnEnemyShotFired(Shot _shot) {
        lockedOnShots.Add(_shot);
    }
    public override void OnEnemyShotMissed(Shot _shot) {
        lockedOnShots.Remove(_shot);
    }
    IEnumerator IEnum_checkLockedOn() {
        bool isLocal = this.isLocal;
        // The check runs every 0.2 s for a local pilot and every 0.4 s otherwise. isLocal is
        // captured once, so ToggleLocal restarts the routine to pick up a change.
        WaitForSeconds wait = isLocal ? new WaitForSeconds(0.2f) : new WaitForSeconds(0.4f);
        while (true) {
            Shot closestShot = null;
            // Only shots closer than 1000 count as threats; the nearest one's distance is shown
            // rounded to whole units.
            float closestDist = 1000;
            for (int i = 0; i < lockedOnShots.Count; i++) {
                float d = Vector3.Distance(tr.position, lockedOnShots[i].tr.position);
                if (d < closestDist) {
                    closestDist = d;
                    closestShot = lockedOnShots[i];
                }
            }
            if (closestShot != null) {
                if (isLocal) {
                    hud.txt_threatDist.text = closestDist.ToString("0");
                }
            }
            else {
                hud.txt_threatDist.text = string.Empty;
            }

            yield return wait;
        }
    }
    IEnumerator IEnum_updateHud() {
        // For a non-local aircraft the routine ends at once.
        if (isLocal) {
            WaitForSeconds wait = new WaitForSeconds(0.2f);
            while (true) {
                hud.txt_speed.text = relVel.z.ToString("0");
                hud.txt_accel.text = accelForce.ToString("0");
                yield return wait;
            }
        }
    }
    public override void Evade() {
        if (state != State.Fly) {
            return;
        }
        StartCoroutine("IEnum_evade");
    }
    IEnumerator IEnum_evade() {
        float t0 = 0;
        state = State.Evade;
        // The roll goes against the stick: negative x gives dirFactor 1, and any other value gives
        // -1.
        float dirFactor = moveInput.x < 0 ? 1 : -1;
        while (t0 < 1) {
            yield return new WaitForFixedUpdate();
            // t0 rises by 0.2 per second of physics time, so an evade lasts five seconds. Each
            // step adds pitch and roll weighted by the curve.
            t0 += Time.fixedDeltaTime * 0.2f;
            float t1 = curve_evade.Evaluate(t0);
            rg.rotation *= Quaternion.Euler(t1 * -2.5f, 0, t1 * 1.5f * dirFactor);
        }
        state = State.Fly;
    }

    public override void OnHit(DmgInfo d) {
        if (state == State.Dead) {
            return;
        }
        // hp is the Hp stat fetched in Start; damage lowers its current value.
        hp.c -= d.dmg;
        if (hp.c > 0) {
            if (isLocal && control.enabled) {
                control.curCam.DoHitShake(this, 3,2.5f, false);
            }
            // Every hit the aircraft survives shakes the camera, but a hit during Hitted does not
            // restart the knockback.
            if (state == State.Hitted) {
                return;
            }
            // Stopping the routine by name first keeps only one hit routine running.
            StopCoroutine("IEnum_onHit");
            StartCoroutine("IEnum_onHit");
        }
        else {
            state = State.Dead;
            StartCoroutine("IEnum_onDead");
        }
    }
    IEnumerator IEnum_onHit() {
        state = State.Hitted;
        // Random impulses knock the aircraft off course. While Hitted, controlFactor is capped at
        // 0.2, so full control returns only after state goes back to Fly.
        rg.AddForce(UnityEngine.Random.insideUnitSphere*10, ForceMode.Impulse);
        rg.AddTorque(UnityEngine.Random.insideUnitSphere*5, ForceMode.Impulse);
        float t = 0;
        // rand picks a side, 1 or -1, for a curve-driven body roll of up to 15 degrees.
        float rand = UnityEngine.Random.Range(0, 1f) > 0.5f ? 1 : -1;
        while (t < 1) {
            yield return new WaitForFixedUpdate();
            t += Time.deltaTime * 1;
            additionalBodyAngZForHit = curve_hit.Evaluate(t) * rand * 15;
        }
        state = State.Fly;
    }
    IEnumerator IEnum_onDead() {
        // Input and this component are disabled, which stops FixedUpdate's flight forces; Unity
        // gravity and low drag take over.
        if (isLocal) control.enabled = false;
        enabled = false;
        float t = 0;
        float t0 = 0;
        rg.useGravity = true;
        float bodyAngleZ = body.tr.localEulerAngles.z;
        float bodyRotDir = bodyAngleZ > 0 ? -1 : 1;
        rg.drag = 0.1f;
        rg.angularDrag = 0.2f;
        rg.AddForce(UnityEngine.Random.insideUnitSphere*50, ForceMode.Impulse);
        rg.AddTorque(UnityEngine.Random.insideUnitSphere*20, ForceMode.Impulse);
        while (t < 1) {
            // t rises by 0.1 per second and the loop breaks once it passes 0.9, so the spin lasts
            // about nine seconds. t0 runs ten times faster and drives the curves.
            t += Time.deltaTime * 0.1f;
            t0 += Time.deltaTime * 1;
            float t1 = ACurveManager.ins.zozzz.Evaluate(t0);
            // The Lerp factor is seven times the frame time, so at a 0.016 s frame it is 0.112 and
            // the spin rate is about 267 degrees per second.
            float bodyRotSpeed = Mathf.Lerp(200, 800, Time.deltaTime * 7);
            bodyAngleZ += Time.deltaTime * bodyRotSpeed * bodyRotDir;
            additionalBodyAngZForHit = curve_hit.Evaluate(t0) * bodyRotDir * 30;
            body.tr.localRotation = Quaternion.Euler(0, 0, bodyAngleZ + additionalBodyAngZForHit);
            // Camera shake scales with the zozzz curve, and the camera is updated here directly
            // while control is off.
            if (isLocal) control.curCam.SetShake(0.12f + t1 * 5, 1 + t1 * 10);
            if (isLocal) control.curCam.UpdateCam(false, Vector2.zero, Vector2.zero, Time.deltaTime);
            if (t > 0.9f) {
                print("boom!");
                break;
            }
            yield return null;
        }
    }

    private void OnCollisionEnter(Collision col) {
    }
}
