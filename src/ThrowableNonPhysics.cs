/*
 * A projectile moved by hand every delT seconds under gravity instead of by a rigidbody. Init
 * resets its life, its velocity along forward at speed and its bounce count, and re-enables
 * Update. On a line-cast hit it bounces up to maxBounceCnt times. After that it either damages the
 * hit object and leaves, or stops where it landed. When its life runs out it spawns p_hit and
 * returns to the pool.
 */
using UnityEngine;

public class ThrowableNonPhysics : Shot {
    [SerializeField] int maxBounceCnt = 3;
    [SerializeField] float bounceFactor = 0.3f;
    [SerializeField] bool isDestroyOnHit;
    [SerializeField] bool isFaceVelDir;
    [SerializeField] bool isArrow;
    [SerializeField] bool isDmgOnHit;
    [SerializeField] Transform meshRoot;
    Vector3 vel;
    Vector3 oldPos;
    RaycastHit hit;
    Vector3 gravity;
    DmgInfo d;
    Transform hitTr;
    int bounceCnt = 0;
    float leftLife;
    float t_deltaT = 0;
    bool isStoped = false;

    protected override void Awake() {
        base.Awake();
        gravity = Physics.gravity;
    }
 
    public override void Init(DmgInfo _d) {
        leftLife = life;
        d = _d;
        vel = tr.forward * speed;
        oldPos = tr.position;
        bounceCnt = maxBounceCnt;
        isStoped = false;
        enabled = true;
    }

    void Update() {
        t_deltaT += Time.deltaTime;
        // Time beyond delT is dropped, so at most one step runs per frame.
        if (t_deltaT < delT) {
            return;
        }
        t_deltaT = 0;

        leftLife -= delT;
        if (leftLife > 0) {
            if (!isStoped) {
                vel += gravity * delT;
                tr.position += vel * delT;
                if (Physics.Linecast(oldPos, tr.position, out hit, lmask_attackable)) {
                    if (bounceCnt > 0) {
                        // Starting 0.05 off the surface keeps the next line cast from beginning on
                        // the surface it just hit.
                        tr.position = hit.point + hit.normal * 0.05f;
                        // Each bounce keeps only bounceFactor of the speed: 10 becomes 3 with the
                        // default 0.3.
                        vel = Vector3.Reflect(vel, hit.normal) * bounceFactor;
                        bounceCnt--;
                    } else {
                        hitTr = hit.transform;
                        if (isDestroyOnHit) {
                            // Colliders tagged like d.from, unless tagged "H", are ignored and the
                            // flight continues through them.
                            if (!hitTr.CompareTag(d.from.tag) || hitTr.CompareTag("H")) {
                                if (p_hit) {
                                    var hitPtc = PoolManager.ins.GetObjectFromPool(p_hit, hit.point, Quaternion.FromToRotation(p_hit.forward, hit.normal));
                                    hitPtc.SendMessage("Init", d, SendMessageOptions.DontRequireReceiver);
                                }

                                hitTr.SendMessage("OnHit", d, SendMessageOptions.DontRequireReceiver);

                                // 적중시 화살 OFF, 박힌 상태로 남아있어 적중 연계 효과.
                                if (isArrow) {
                                    // Disabling stops Update, so the life timer cannot also return
                                    // it; the delayed call hands it back to the pool after 3 s.
                                    enabled = false;
                                    tr.SetParent(hitTr);
                                    LeanTween.delayedCall(3f, () => {
                                        PoolManager.ins.ReturnObjToPoolAndSetParentToPoolRoot(d.p, this);
                                    });
                                } else {
                                    PoolManager.ins.ReturnObjToPool(d.p, this);
                                }
                            }
                        } else {
                            // Setting life to zero makes the next step take the expiry branch,
                            // which spawns p_hit at the landing point.
                            isStoped = true;

                            tr.position = hit.point;
                            leftLife = 0;
                        }
                    }
                }
                oldPos = tr.position;
                if (isFaceVelDir) {
                    meshRoot.forward = vel;
                }
            }
        } else {
            if (p_hit) {
                var hitPtc = PoolManager.ins.GetObjectFromPool(p_hit, tr.position, Quaternion.FromToRotation(p_hit.forward, hit.normal));
                hitPtc.SendMessage("Init", d, SendMessageOptions.DontRequireReceiver);
            }
            PoolManager.ins.ReturnObjToPool(d.p, this);
        }
    }

}
