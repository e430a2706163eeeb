/*
 * A pooled missile run by one coroutine per Init. Physics pushes it for nonBoostDuration, and then
 * it is moved by hand every delT seconds. On each step it speeds up toward speed, may steer at
 * d.to, and checks both a proximity sphere and a line cast. It stops on a hit, on proximity or
 * when life runs out, then hides its mesh and afterburner and returns to the pool 7 s later.
 */
using System.Collections;
using UnityEngine;

public class Missile : Shot {
    [SerializeField] ParticleSystem ptc_afterBurner;
    [SerializeField] GameObject mesh;
    [SerializeField] bool isGuided;
    [SerializeField] bool isExplosiveOnDead;
    public float explosionCheckRadius;
    Rigidbody rg;
    public float forceAtShot = 60;
    public float nonBoostDuration = 1f;
    public float boostAccelFactor = 0.6f;
    public float rotSpeedFactor = 7;
    RaycastHit hit;

    protected override void Awake() {
        base.Awake();
        rg = GetComponent<Rigidbody>();
    }
    public override void Init(DmgInfo d) {
        StartCoroutine("IEnum_Init", d);
    }
    IEnumerator IEnum_Init(DmgInfo d) {
        float t = 0;
        var oldPos = tr.position;
        mesh.SetActive(true);
        float currentSpeed = 0f;

        rg.isKinematic = false;
        rg.AddForce(tr.forward * forceAtShot, ForceMode.VelocityChange);
        yield return new WaitForSeconds(nonBoostDuration);
        // With a positive boost factor the missile keeps the speed left over from the physics
        // push; otherwise it jumps straight to speed.
        if (boostAccelFactor > 0f) {
            currentSpeed = rg.velocity.magnitude;
        } else {
            currentSpeed = speed;
        }

        // It is kinematic from here on, so physics forces no longer move it and only the manual
        // position updates do.
        rg.isKinematic = true;
        ptc_afterBurner.Play(true);

        var wait = new WaitForSeconds(delT);
        bool isPassThroughTarget = false;
        while (true) {
            if (currentSpeed < speed) {
                // Speed grows by speed×boostAccelFactor per second: with speed 500, factor 0.6 and
                // delT 0.03, each step adds 9. The last step can overshoot speed by up to one
                // increment.
                currentSpeed += delT * speed * boostAccelFactor;
            }
            t += delT;
            if (t > life) {
                if (isExplosiveOnDead) {
                    PoolManager.ins.GetObjectFromPool(p_hit, tr.position, tr.rotation);
                }
                break;
            }
            if (isGuided) {
                if (d.to) {
                    if (!isPassThroughTarget) {
                        var localTargetPos = tr.InverseTransformPoint(d.to.rg.position);
                        // A negative local z means the target is behind the nose, so steering
                        // stops for the rest of the flight and d.to receives OnEnemyShotMissed
                        // once.
                        if (localTargetPos.z < 0) {
                            isPassThroughTarget = true;
                            d.to.SendMessage("OnEnemyShotMissed", this, SendMessageOptions.DontRequireReceiver);
                        } else {
                            // Each step turns the missile a fraction delT×rotSpeedFactor of the
                            // way toward the target, which is 0.21 with the defaults.
                            tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(d.to.rg.position - tr.position), delT * rotSpeedFactor);
                        }
                    }
                }
            }
            if (explosionCheckRadius > 0f) {
                var cols = Physics.OverlapSphere(tr.position, explosionCheckRadius, lmask_attackable);
                bool isExploded = false;
                for (int i = 0; i < cols.Length; i++) {
                    // Any collider not tagged like d.from, or any collider tagged "H", sets off
                    // the explosion.
                    if (!cols[i].CompareTag(d.from.tag) || cols[i].CompareTag("H")) {
                        PoolManager.ins.GetObjectFromPool(p_hit, tr.position, tr.rotation).SendMessage("Init", d, SendMessageOptions.DontRequireReceiver);
                        print("?");
                        isExploded = true;
                        break;
                    }
                }
                if (isExploded)
                    break;
            }
            tr.position += tr.forward * currentSpeed * delT;
            // Casting from the previous step's position catches colliders the missile jumped past
            // during the step.
            if (Physics.Linecast(oldPos, tr.position, out hit, lmask_attackable)) {
                var curTr = hit.transform;
                if (!curTr.CompareTag(d.from.tag) || curTr.CompareTag("H")) {
                    tr.position = hit.point;
                    // d.force is set to the flight direction and d.hit to the cast result before
                    // the hit effect and the struck object receive d.
                    d.force = transform.forward;
                    d.hit = hit;
                    if (p_hit) {
                        var hitPtc = PoolManager.ins.GetObjectFromPool(p_hit, hit.point, Quaternion.FromToRotation(p_hit.forward, hit.normal));
                        hitPtc.SendMessage("Init", d, SendMessageOptions.DontRequireReceiver);
                    }
                    hit.transform.SendMessage("OnHit", d, SendMessageOptions.DontRequireReceiver);
                    break;
                }
            }
            oldPos = tr.position;
            yield return wait;
        }
        ptc_afterBurner.Stop(true);
        mesh.SetActive(false);
        yield return new WaitForSeconds(7f);
        PoolManager.ins.ReturnObjToPool(d.p, this);
    }
}
