/*
 * Drives a crosshair HUD whose four arms are spread apart by a recoil gap that decays plus a gap
 * the caller sets, and whose red hit marker fades after ShowHitMark. The static ins refers to the
 * most recently awakened instance. Unless isOnMasterCanvas is set, each late frame first places
 * the element 40 units from camTr toward a point 300 units ahead of targetTr. The layout work runs
 * only once 0.03 s have built up.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossHair : MonoBehaviour {
    public RectTransform crossHairT;
    public RectTransform crossHairB;
    public RectTransform crossHairR;
    public RectTransform crossHairL;
    public Image img_hitMark;
    public Image img_heatR;
    public Image img_heatL;
    public CanvasRenderer cr_scope;
    public Text txt_ammo;
    RectTransform tr_hitMark;
    float gapFactor0 = 0f;
    float gapFactor1 = 0f;
    float hitFactor = 0;
    public static CrossHair ins;
    public AnimationCurve curve_forHit;
    public Transform targetTr;
    public Transform camTr;
    [SerializeField] bool isOnMasterCanvas;
    Transform tr;
    float t_update = 0f;
    float updateInterval = 0.03f;

    void Awake() {
        ins = this;
        tr = transform;
        tr_hitMark = img_hitMark.rectTransform;
    }

    public void Reset() {
        ToggleScope(false);
    }

    public void Shot(float _amount) {
        gapFactor0 += _amount;
    }

    public void SetGapFactor1(float _amout) {
        gapFactor1 = _amout;
    }

    public void ShowHitMark() {
        hitFactor = 1f;
    }

    public void ToggleScope(bool _isOn) {
        cr_scope.gameObject.SetActive(_isOn);
    }

    void LateUpdate() {
        if (!isOnMasterCanvas) {
            var pos = targetTr.position + targetTr.rotation * new Vector3(0, 0, 300);
            tr.position = camTr.position + (pos - camTr.position).normalized * 40f;
        }
        t_update += Time.deltaTime;
        if (t_update < updateInterval)
            return;
        t_update = 0;
        if (gapFactor0 > 0f) {
            // Recoil decays by 6 per tick (0.03×200) and is capped at 70 only after the
            // subtraction: three Shot(30) calls make 90, and the next tick gives 84, which is
            // clamped to 70.
            gapFactor0 -= updateInterval * 200f;
            gapFactor0 = Mathf.Clamp(gapFactor0, 0f, 70f);
        }
        var gap = gapFactor0 + gapFactor1;
        // Each arm sits 15 units from the center plus the combined gap.
        crossHairT.anchoredPosition = new Vector2(0, 15 + gap);
        crossHairB.anchoredPosition = new Vector2(0, -15 - gap);
        crossHairR.anchoredPosition = new Vector2(15 + gap, 0);
        crossHairL.anchoredPosition = new Vector2(-15 - gap, 0);
        if (hitFactor > 0f) {
            // The marker fades over about 0.67 s, losing 1.5 per second in ticks, and the curve
            // turns the remaining alpha into the marker's scale.
            hitFactor -= updateInterval * 1.5f;
            img_hitMark.color = new Color(1, 0, 0, hitFactor);
            tr_hitMark.localScale = Vector3.one * curve_forHit.Evaluate(hitFactor);
        }
    }
}
