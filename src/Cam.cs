/*
 * Abstract camera logic that is not a component. Init finds the Camera under camRoot, subclasses
 * override UpdateCam, and shared helpers jitter camTr. UpdateShake moves camTr toward random
 * offsets scaled by shakePos and shakeAng. DoHitShake runs a coroutine on the owning Controllable
 * that drives those two values along ACurveManager's zozzz curve.
 */
using UnityEngine;
using System.Collections;

public abstract class Cam  {
    public Transform camRoot;
    [HideInInspector] public Transform camTr;
    [HideInInspector] public Camera cam;
    public bool isLookEnable = true;
    public bool isMoveEnable = true;

    protected Controllable owner;

    public float shakePos;
    public float shakeAng;
    protected Coroutine coru_doHitShake;
    protected Quaternion recoilRot;

    float t;
    Vector3 randPos;
    Vector3 randAng;

    public virtual void Init(Controllable _ctrl, JInput _input) {
        cam = camRoot.GetComponentInChildren<Camera>();
        camTr = cam.transform;
    }
    public virtual void UpdateCam(bool _isOnOrbit, Vector2 _moveInput, Vector2 _lookInput, float _delT) { return; }

    public void SetShake(float _shakePos, float _shakeAng) {
        shakePos = _shakePos; shakeAng = _shakeAng;
    }
    public void SetRecoil(Quaternion _rot) {
        recoilRot = _rot;
    }
    protected void UpdateShake(float _delT) {
        t += _delT;
        // New random targets come about every 0.04 s, about 25 per second. The lerp factor
        // _delT*15 closes a quarter of the gap per frame at 60 fps.
        if (t > 0.04f) {
            randPos = UnityEngine.Random.insideUnitSphere;
            randAng = UnityEngine.Random.insideUnitSphere;
            t = 0;
        }
        camTr.localPosition = Vector3.Lerp(camTr.localPosition, randPos * shakePos, _delT * 15f);
        camTr.localRotation = Quaternion.Lerp(camTr.localRotation, Quaternion.Euler(randAng * shakeAng), _delT * 15f);
    }

    public void DoHitShake(Controllable _owner, float _amount, float _duration, bool _doUpdateShake = false) {
        // Stops the earlier shake on the earlier owner before switching, so an unfinished previous
        // shake stops writing shakePos.
        if(owner) {
            owner.StopCoroutine(coru_doHitShake);
        }
        owner = _owner;
        coru_doHitShake = owner.StartCoroutine(IEnum_doHitShake(_amount, _duration, _doUpdateShake));
    }
    protected IEnumerator IEnum_doHitShake(float _amount, float _duration, bool doUpdateShake = false) {
        float t = 0;
        // t runs from 0 to 1 over _duration seconds, so a 0.5 s shake gives tSpan 2. After the
        // loop, shakePos and shakeAng keep their last computed values.
        float tSpan = 1f / _duration;

        while (t < 1) {
            t += Time.deltaTime * tSpan;
            float amountFactor = ACurveManager.ins.zozzz.Evaluate(t);
            shakePos = _amount * amountFactor * 0.05f;
            shakeAng = _amount * amountFactor * 30f;
            if(doUpdateShake) { UpdateShake(Time.deltaTime); }
            yield return null;
        }
    }
}
