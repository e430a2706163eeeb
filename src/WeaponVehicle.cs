/*
 * Vehicle weapon that spawns one pooled shot from each fire root per fire. For a local owner,
 * firing is limited either by a magazine, which IEnum_checkAmmo refills after ReloadTime, or by
 * heat, which IEnum_checkHeat cools; remote copies fire without limits. canShot is the shared
 * gate: SingleFire or the heat check clears it, the matching coroutine sets it back after its
 * wait, and Use refuses input while it is false.
 */
using UnityEngine;
using System.Collections;

public class WeaponVehicle : WeaponBase {
    [SerializeField] Transform[] fireRoots;
    [SerializeField] int shotsPerFire = 1;
    [SerializeField] ParticleSystem p_muzzlePtc;
    ParticleSystem[] muzzlePtcs;
    bool isOnShot;
    bool isLocalCtrl;
    bool canShot = true;
    StatS heatCapa;
    Shot shot;

    protected override void Awake() {
        base.Awake();
        aSource_shot = GetComponent<AudioSource>();
        s.owner = GetComponentInParent<Pawn>();
        if (p_muzzlePtc) {
            // One muzzle particle instance per fire root, index-matched so SingleFireShot can play
            // muzzlePtcs[i].
            muzzlePtcs = new ParticleSystem[fireRoots.Length];
            for (int i = 0; i < fireRoots.Length; i++) {
                muzzlePtcs[i] = Instantiate(p_muzzlePtc);
                JMethod.AttachTo(muzzlePtcs[i].gameObject, fireRoots[i], Vector3.zero, Vector3.zero, Vector3.one);
            }
        }
        if (ac_fire) { aSource_shot.clip = ac_fire; }
    }

    public override SlotItem InitInstance(Controllable _owner, SlotItemS _s) {
        base.InitInstance(_owner, _s);
        if (!tr.IsChildOf(_owner.tr)) { JMethod.AttachTo(gameObject, _owner.tr, Vector3.zero, Vector3.zero, Vector3.one); }
        gameObject.SetActive(true);
        isLocalCtrl = _owner.isLocal;
        if (isLocalCtrl) {
            var reloadTime = StatStatic.Get(s.stats, StatType.ReloadTime);
            var delay = StatStatic.Get(s.stats, StatType.HeatDelay);
            heatCapa = StatStatic.Get(s.stats, StatType.HeatCapa);
            // Coroutines start only for local owners and only when their stats exist; heat needs
            // both HeatCapa and HeatDelay.
            if (reloadTime != null) {
                StartCoroutine(IEnum_checkAmmo(reloadTime));
            }
            if (heatCapa != null && delay != null) {
                StartCoroutine(IEnum_checkHeat(delay));
            }
        }

        return this;
    }
    public override SlotItem Use(Controllable _ctrl, bool isOn, Actor _to = null, int _idx = 0) {
        // Returns null while locked for reload or cooling, otherwise this.
        if (!canShot) { return null; }
        if (isOn) {
            switch (type) {
                case Thing.Type.AutomaticRifle:
                    isOnShot = true;
                    // StopCoroutine with a string only stops coroutines started by that string, so
                    // both calls use the name; stopping first keeps a second press from running
                    // two loops.
                    StopCoroutine("IEnum_automaticFire");
                    StartCoroutine("IEnum_automaticFire");
                    break;
                case Thing.Type.Missile:
                    SingleFire(_to);
                    // shot holds only the last fire root's shot, so the target hears about that
                    // one.
                    if (_to) { _to.SendMessage("OnEnemyShotFired", shot, SendMessageOptions.DontRequireReceiver); }
                    break;
                // Spread and AmorPiercing do nothing on press and act on release instead.
                case Thing.Type.Spread:
                    break;
                case Thing.Type.AmorPiercing:
                    break;
                default:
                    SingleFire(null);
                    break;
            }
        }
        else {
            switch (type) {
                case Thing.Type.AutomaticRifle:
                    isOnShot = false;
                    break;
                case Thing.Type.Spread:
                    SingleFireSpread();
                    break;
                case Thing.Type.AmorPiercing:
                    SingleFire(null);
                    break;
                default:
                    break;
            }
        }
        return this;
    }
    void SingleFire(Actor _to) {
        if (isLocalCtrl) {
            // Magazine mode takes one round per fire root and returns before the heat branch. With
            // 2 roots and 5 rounds, fires leave 3 and then 1, and 1 < 2 clears canShot and
            // isOnShot. A fire tried with fewer than 2 rounds spawns nothing but still locks.
            if (ammoInMag != null) {
                if (ammoInMag.val >= fireRoots.Length) {
                    CrossHair.ins.Shot(28);
                    ammoInMag.val -= fireRoots.Length;
                    CrossHair.ins.txt_ammo.text = ammoInMag.val.ToString();
                    SingleFireShot(_to);
                }
                if (ammoInMag.val < fireRoots.Length) {
                    isOnShot = false;
                    canShot = false;
                }
                return;
            }
            if (heatCapa != null) {
                CrossHair.ins.Shot(28);
                // Heat rises by 1 per fire however many roots fire.
                heatCapa.c += 1;
                SingleFireShot(_to);
            }
        }
        else {
            SingleFireShot(_to);
        }
    }
    void SingleFireShot(Actor _to) {
        Quaternion randRot;
        for (int i = 0; i < fireRoots.Length; i++) {
            // Each root gets its own random Euler offset inside a sphere of radius
            // accuracyFactor.c degrees.
            randRot = Quaternion.Euler(UnityEngine.Random.insideUnitSphere * accuracyFactor.c);
            shot = PoolManager.ins.GetShot(p_shot, fireRoots[i].position, fireRoots[i].rotation * randRot);
            shot.Init(new DmgInfo { dmg = power.c, p = p_shot, from = (Controllable)s.owner, to = _to, offensePoint = offensePoint });
            
            if (p_muzzlePtc) { muzzlePtcs[i].Play(); }
            aSource_shot.PlayOneShot(ac_fire);
        }
    }
    /// <summary>
    /// Plays the muzzle particles and the source's assigned clip once per fire root; no shot is
    /// spawned here.
    /// </summary>
    void SingleFireSpread() {
        for (int i = 0; i < fireRoots.Length; i++) {
            if (p_muzzlePtc) { muzzlePtcs[i].Play(); }
            aSource_shot.Play();
        }
    }

    IEnumerator IEnum_automaticFire() {
        // After release, the loop ends at the check that follows the current atkInterval.c wait,
        // without another shot.
        while (isOnShot) {
            SingleFire(null);
            yield return new WaitForSeconds(atkInterval.c);
        }
    }
    IEnumerator IEnum_checkHeat(StatS _heatDelay) {
        yield return null;
        yield return null;
        heatCapa.c = 0;
        float heatCapaModiReverse = 1f / heatCapa.m;
        CrossHair.ins.txt_ammo.text = string.Empty;
        // Polls every 0.1 s. While firing is allowed, it draws the heat bars at heatCapa.c /
        // heatCapa.m and cools by 1 per poll, 10 per second. It locks if heat is still above
        // heatCapa.m after cooling: with heatCapa.m at 10, a value of 12 cools to 11 and locks.
        while (true) {
            if (canShot) {
                float heatFactor = heatCapa.c * heatCapaModiReverse;
                CrossHair.ins.img_heatL.fillAmount = heatFactor;
                CrossHair.ins.img_heatR.fillAmount = heatFactor;
                if (heatCapa.c > 0) {
                    heatCapa.c--;
                    if (heatCapa.c > heatCapa.m) {
                        isOnShot = false;
                        canShot = false;
                    }
                }
            }
            else {
                // While locked, it shows "H", waits _heatDelay.c seconds, cools by only 1 and
                // unlocks, so heat may still be near the limit.
                print("ui update...by leantween");
                CrossHair.ins.txt_ammo.text = "H";
                yield return new WaitForSeconds(_heatDelay.c);
                CrossHair.ins.txt_ammo.text = string.Empty;
                heatCapa.c--;
                float heatFactor = heatCapa.c * heatCapaModiReverse;
                CrossHair.ins.img_heatL.fillAmount = heatFactor;
                CrossHair.ins.img_heatR.fillAmount = heatFactor;
                canShot = true;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
    IEnumerator IEnum_checkAmmo(StatS _reloadTime) {
        yield return null;
        yield return null;
        // Any cleared canShot starts a reload here: show "R", wait _reloadTime.c, refill ammoInMag
        // to magCapa.c and unlock.
        while (true) {
            if (!canShot) {
                CrossHair.ins.txt_ammo.text = "R";
                yield return new WaitForSeconds(_reloadTime.c);
                ammoInMag.val = magCapa.c;
                CrossHair.ins.txt_ammo.text = ammoInMag.val.ToString();
                canShot = true;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
