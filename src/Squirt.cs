/*
 * Simulates a drooping stream as a chain of pointsCnt transforms. The first copies this object's
 * pose. Each later one eases toward its predecessor's rotation, tilted by gravityFactor degrees,
 * and sits segLength ahead along its own forward. While isOn, a SquirtParticle from the pool is
 * started along the chain every 0.2 s and initPtc plays; otherwise initPtc stops. The chain
 * objects are destroyed along with this component.
 */
using System.Collections.Generic;
using UnityEngine;
public class Squirt : MonoBehaviour {
    [HideInInspector] public List<Transform> points;
    [HideInInspector] public Transform tr;
    [SerializeField] ParticleSystem initPtc;
    [SerializeField] Transform p_ptc;
    Transform initPtcTr;

    float t = 0;
    public bool isOn;

    public int pointsCnt = 5;
    public float segLength = 1f;
    public float gravityFactor = 5f;

    void Awake() {
        tr = GetComponent<Transform>();
        initPtcTr = initPtc.transform;
        points = new List<Transform>();
    }

    void Start() {
        // The points are created at the scene root, so Update sets their world poses directly.
        for (int i = 0; i < pointsCnt; i++) {
            var obj = new GameObject(i.ToString());
            var objTr = obj.transform;
            points.Add(objTr);
        }
    }
    public void Toggle(bool _isOn) {
        isOn = _isOn;
    }
    void Update() {
        for (int i = 0; i < points.Count; i++) {
            var objTr = points[i];
            if (i == 0) {
                var toTr = tr;
                objTr.rotation = Quaternion.Lerp(objTr.rotation, toTr.rotation, Time.deltaTime * 7);
                objTr.position = toTr.position;
            } else {
                var toTr = points[i - 1];
                objTr.rotation = Quaternion.Lerp(objTr.rotation, toTr.rotation * Quaternion.Euler(gravityFactor, 0, 0), Time.deltaTime * 7);
                objTr.position = toTr.position + objTr.forward * segLength;
            }
        }
        // This line needs at least two points, since points[1] is read every frame.
        initPtcTr.forward = points[1].position - tr.position;

        t += Time.deltaTime;
        if (t < 0.2f)
            return;
        t = 0;

        if (isOn) {
            if (!initPtc.isPlaying)
                initPtc.Play();
            var ptc = PoolManager.ins.GetObjectFromPool(p_ptc, tr.position, points[1].rotation);
            ptc.GetComponent<SquirtParticle>().Init(this);
        } else {
            if (initPtc.isPlaying)
                initPtc.Stop();
        }
    }

    void OnDestroy() {
        for (int i = 0; i < points.Count; i++) {
            if (points[i])
                Destroy(points[i].gameObject);
        }
    }
}
