/*
 * Camera component that starts disabled. Once ToggleOn enables it, Update jitters its local
 * position and rotation toward random targets and eases the field of view toward fov. DoHitShake
 * swaps in shake settings that fade along ACurveManager's zozzz curve, then restores the settings
 * from before the first of any overlapping shakes. While the component is disabled, the shake
 * coroutine runs the update itself, so hit shakes still show.
 */
using UnityEngine;
using System.Collections;

public class CamEffect : MonoBehaviour {
    public static CamEffect ins;
    Transform tr;
    Camera cam;

    Vector3 randPos;
    Vector3 randAng;
    Coroutine coru_doHitShake;
    float shakePosFactor;
    float shakeAngFactor;
    float randPosAngInterval= 0.02f;
    float shakeLerpDamp = 30;
    float t;

    float initShakePosFactor;
    float initShakeAngFactor;
    float initRandPosAngInterval;
    float initShakeLerpDamp;

    float fov = 50;
    float fovDamp = 3;

    void Awake() {
        ins = this;
        tr = transform;
        cam = GetComponent<Camera>();
        enabled = false;
    }
    public void ToggleOn () {
        enabled = true;
    }

    protected void Update() {
        UpdateShakeAndFov(Time.deltaTime);
    }

    public void SetClipDistMin(float _dist) {
        cam.nearClipPlane = _dist;
    }

    public void SetFov(float _fov, float _fovDamp) {
        fov = _fov;
        fovDamp = _fovDamp;
    }
    public void SetShake(float _shakePosFactor, float _shakeAngFactor, float _randPosAngInterval = 0.02f, float _shakeLerpDamp = 30f) {
        shakePosFactor = _shakePosFactor;
        shakeAngFactor = _shakeAngFactor;
        randPosAngInterval = _randPosAngInterval;
        shakeLerpDamp = _shakeLerpDamp;
    }

    protected void UpdateShakeAndFov(float _delT) {
        t += _delT;
        // Targets refresh once t passes randPosAngInterval; the default 0.02 s gives about 50 per
        // second.
        if (t > randPosAngInterval) {
            randPos = Random.insideUnitSphere;
            randAng = Random.insideUnitSphere;
            t = 0;
        }
        // Lerp clamps its factor: with damp 30 at 20 fps the factor is 1.5, so the transform snaps
        // straight to the target.
        tr.localPosition = Vector3.Lerp(tr.localPosition, randPos * shakePosFactor, _delT * shakeLerpDamp);
        tr.localRotation = Quaternion.Lerp(tr.localRotation, Quaternion.Euler(randAng * shakeAngFactor), _delT * shakeLerpDamp);
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fov, _delT * fovDamp);
    }

    public void DoHitShake(float _shakePosFactor, float _shakeAngFactor, float _duration, float _randPosAngInterval = 0.02f, float _shakeLerpDamp = 30f) {
        // Baseline settings are saved only when no shake is running, so a shake started mid-shake
        // still restores the values from before the first one.
        if (coru_doHitShake != null) {
            StopCoroutine(coru_doHitShake);
        }
        else {
            initShakePosFactor = shakePosFactor;
            initShakeAngFactor = shakeAngFactor;
            initRandPosAngInterval = randPosAngInterval;
            initShakeLerpDamp = shakeLerpDamp;
        }
        coru_doHitShake = StartCoroutine(IEnum_doHitShake(_duration, _shakePosFactor, _shakeAngFactor, _randPosAngInterval, _shakeLerpDamp));
    }
    protected IEnumerator IEnum_doHitShake(float _duration, float _shakePosFactor, float _shakeAngFactor, float _randPosAngInterval, float _shakeLerpDamp) {
        float t = 0;
        float tSpan = 1f / _duration;
        randPosAngInterval = _randPosAngInterval;
        shakeLerpDamp = _shakeLerpDamp;
        while (t < 1) {
            t += Time.deltaTime * tSpan;
            float amountFactor = ACurveManager.ins.zozzz.Evaluate(t);
            // These are rewritten every frame and restored at the end, so SetShake calls made
            // during a hit shake are lost.
            shakePosFactor = _shakePosFactor * amountFactor;
            shakeAngFactor = _shakeAngFactor * amountFactor;
            if(!enabled) { UpdateShakeAndFov(Time.deltaTime); }
            yield return null;
        }
        shakePosFactor = initShakePosFactor;
        shakeAngFactor = initShakeAngFactor; ;
        randPosAngInterval = initRandPosAngInterval;
        shakeLerpDamp = initShakeLerpDamp;
        coru_doHitShake = null;
    }
}
