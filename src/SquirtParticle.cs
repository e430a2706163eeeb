/*
 * Moves one stream particle from the pool along a Squirt's point chain. The trip takes about 1.43
 * s, because t grows by 0.7 per second up to 1. The particle returns to the pool at the end, or on
 * a collision, where it also spawns p_onTrigger at the contact point. Any trigger it enters
 * receives OnApplyWater with -10.
 */
using UnityEngine;

public class SquirtParticle : MonoBehaviour {
    public int index;
    public float initSize;
    public float endSizle;
    public AnimationCurve curve_forSize;
    public AnimationCurve curve_forAlpha;
    public Transform p_onTrigger;
    Squirt squirt;
    Transform tr;
    float t;
    Vector3 initVel;
    ParticleSystem ptc;
    float segCnt;
    float segCntRevert;
    Color c;

    void Awake() {
        tr = transform;
        ptc = GetComponentInChildren<ParticleSystem>();
    }

    public void Init(Squirt _squirt) {
        squirt = _squirt;
        segCnt = squirt.pointsCnt - 1;
        segCntRevert = 1f / segCnt;
        index = 0;
        t = 0;
        ptc.Play();
    }

    void Update() {
        // t is spread over segCnt segments: with 5 points, t 0.6 gives index 2 and segFactor 0.4,
        // the position between points 2 and 3.
        index = Mathf.FloorToInt(t * segCnt);
        float segFactor = t % segCntRevert * segCnt;
        if (index < squirt.points.Count - 1) {
            tr.position = Vector3.Lerp(squirt.points[index].position, squirt.points[index + 1].position, segFactor);
            if (index < squirt.points.Count - 2) {
                tr.rotation = Quaternion.Lerp(tr.rotation, squirt.points[index + 2].rotation, Time.deltaTime * segCnt);
            }
        }
        t += Time.deltaTime * 0.7f;
        if (t > 1) {
            ptc.Stop();
            PoolManager.ins.ReturnObjToPool(tr);
        }
    }

    void OnCollisionEnter(Collision col) {
        PoolManager.ins.GetObjectFromPool(p_onTrigger, col.contacts[0].point, p_onTrigger.rotation);
        PoolManager.ins.ReturnObjToPool(tr);
    }

    void OnTriggerEnter(Collider col) {
        col.SendMessage("OnApplyWater", -10f, SendMessageOptions.DontRequireReceiver);
    }

}
