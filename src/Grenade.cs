/*
 * A thrown projectile whose velocity is set to d.force. Its collider becomes solid after 0.5 s,
 * and it explodes after a further delayToDestroy seconds, counted in 0.1 s steps. When
 * isExplodeOnContact is set, it also explodes on any collision at least 1 s after Init. Exploding
 * takes p_explosion from the pool, sends it the stored DmgInfo and returns this object to the
 * pool.
 */
using System.Collections;
using UnityEngine;

public class Grenade : Shot {
    public Transform p_explosion;
    Rigidbody rg;
    Collider col;
    public bool isExplodeOnContact;
    public float delayToDestroy;
    DmgInfo d;
    float initTime;

    protected override void Awake() {
        base.Awake();
        rg = GetComponent<Rigidbody>();
        col = GetComponent<Collider>();
    }
    public override void Init(DmgInfo _d) {
        d = _d;
        initTime = Time.time;
        StartCoroutine("IEnum_init", d);
    }

    IEnumerator IEnum_init(DmgInfo d) {
        rg.velocity = d.force;
        yield return new WaitForSeconds(0.5f);
        col.isTrigger = false;

        float t = 0f;
        while (t < delayToDestroy) {
            t += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
        Explode();
    }

    void OnCollisionEnter(Collision col) {
        if (!isExplodeOnContact)
            return;
        if (Time.time - initTime < 1f)
            return;
        Explode();
    }

    void Explode() {
        var ptc = PoolManager.ins.GetObjectFromPool(p_explosion, tr.position, Quaternion.identity);
        ptc.SendMessage("Init", d, SendMessageOptions.DontRequireReceiver);
        PoolManager.ins.ReturnObjToPool(d.p, this);
    }
}
