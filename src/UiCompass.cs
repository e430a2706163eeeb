/*
 * Rotates a compass needle toward the safe zone relative to where the local controller faces. The
 * needle works only after Init supplies a controller and while the safe zone instance exists.
 */
using UnityEngine;

//안전지대 방향을 가리키는 나침반
public class UiCompass : MonoBehaviour {
    public static UiCompass ins;

    [SerializeField] GameObject panel;
    [SerializeField] RectTransform rtr_needle;

    Controllable ctrl;

    void Awake() {
        ins = this;
        // Starts hidden and with Update off until Toggle(true).
        Toggle(false);
    }

    public void Init(Controllable _ctrl) {
        ctrl = _ctrl;
    }

    public void Toggle(bool _isOn) {
        panel.SetActive(_isOn);
        // Enabling this component also turns the Update loop on or off.
        enabled = _isOn;
    }

    void Update() {
        if (!ctrl || !SaftyZone.ins) {
            return;
        }
        //내 정면 기준 안전지대 중심까지의 수평 각도
        Vector3 dir = SaftyZone.ins.tr.position - ctrl.tr.position;
        Vector3 fwd = ctrl.tr.forward;
        // Dropping y makes height differences ignored, so the angle is purely horizontal.
        dir.y = 0f;
        fwd.y = 0f;
        float ang = Vector3.SignedAngle(fwd, dir, Vector3.up);
        // The sign is flipped because a positive UI z rotation turns counter-clockwise. A zone 90°
        // to the right gives ang +90 and z -90, so the needle turns clockwise to the right.
        rtr_needle.localEulerAngles = new Vector3(0f, 0f, -ang);
    }
}
