using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

/// <summary>
/// 로컬 조종: 입력 → ctrl.ApplyInput → 카메라, HUD 버튼, 화면 플래시.
/// CtrlType 마다 하나 (GameManager.uiCtrls), ins는 마지막으로 Init된 것.
/// </summary>
public class UiControl : SerializedMonoBehaviour
{
    public static UiControl ins;

    [System.Serializable]
    public class R
    {
        public GameObject btn_interact;
        public Button btn_aim;
        public Transform tr_JoysticOuter;
        public Transform tr_JoysticInner;
        public Image img_dmg;
        public Image img_buff;
    }
    public R r;

    [SerializeField]
    private GameObject rootGo;                  // HUD

    public Cam curCam;                          // Cam, JInput은 abstract라 Odin으로 직렬화
    public JInput curInput;

    [HideInInspector]
    public bool isUpdateLocalInput = true;      // false면 입력을 읽지 않음 (팝업, 피격 등)

    [SerializeField]
    private float interactRadius = 2f;

    Controllable ctrl;
    Interactable nearItr;

    void Awake()
    {
        if (!ins)
            ins = this;
    }

    // null로 넘긴 cam, input은 지금 것을 그대로 씀
    public void Init(Controllable _ctrl, Cam _cam, JInput _input)
    {
        ins = this;
        ctrl = _ctrl;
        ctrl.control = this;

        if (_cam != null)
            curCam = _cam;
        if (_input != null)
            curInput = _input;

        curInput.Init(this);
        if (curCam != null)
            curCam.Init(ctrl, curInput);

        isUpdateLocalInput = true;
    }

    // 감도 설정 적용
    public void OnAfterCtrlSSetted()
    {
        if (!User.ins || User.ins.s == null || User.ins.s.preferences == null)
            return;

        float v;
        if (User.ins.s.preferences.TryGetValue(Preference.Type.MoveSense, out v))
            curInput.moveSensitivity = v;
        if (User.ins.s.preferences.TryGetValue(Preference.Type.LookSense, out v))
            curInput.lookSensitivity = v;
    }

    void Update()
    {
        if (!ctrl)
            return;

        float dt = Time.deltaTime;
        Vector2 move = Vector2.zero;
        Vector2 look = Vector2.zero;

        if (isUpdateLocalInput)
        {
            curInput.UpdateInput(dt);
            move = curInput.move;
            look = curInput.look;
            UpdateNearItr();
        }

        ctrl.ApplyInput(move, look, dt);           // 입력이 없어도 (넉백, 사망) 애니메이션, 상태는 갱신
        if (curCam != null)
            curCam.UpdateCam(curInput.isLookInputOn, move, look, dt);
    }

    // 주변의 Interactable (layer 20) 이 있으면 interact 버튼을 보여줌
    void UpdateNearItr()
    {
        Interactable itr = null;
        var cols = Physics.OverlapSphere(ctrl.tr.position, interactRadius, 1 << 20);
        for (int i = 0; i < cols.Length && itr == null; i++)
            itr = cols[i].GetComponentInParent<Interactable>();

        if (itr != nearItr)
        {
            if (nearItr)
                nearItr.Toggle(false);
            nearItr = itr;
            if (nearItr)
                nearItr.Toggle(true);
        }
        r.btn_interact.SetActive(nearItr != null);      // Interactable.OnInteract가 끈 버튼도 다시 켬
    }

    public void Toggle(bool _isOn)
    {
        rootGo.SetActive(_isOn);
    }

    #region buttons
    // btnThings[0] 누름/뗌. _optIdx: 0 발사, 1 재장전, 2 조준 (WeaponHuman) / 스킬 번호 (PawnSimple2D)
    public void OnClick_btn0Down(int _optIdx)
    {
        ctrl.ToggleBtnSlotItem(0, true, null, _optIdx);
    }

    public void OnClick_btn0Up(int _optIdx)
    {
        ctrl.ToggleBtnSlotItem(0, false, null, _optIdx);
    }

    // btnThings[1] 누름/뗌
    public void OnClick_btn1Down()
    {
        ctrl.ToggleBtnSlotItem(1, true, LockOnMark.lockedOnActor);      // 탈것 미사일은 락온한 대상으로
    }

    public void OnClick_btn1Up()
    {
        ctrl.ToggleBtnSlotItem(1, false);
    }

    public void OnClick_sprint()
    {
        Toggle_sprint(ctrl.state != Controllable.State.Sprint);
    }

    public void OnClick_crouch()
    {
        ctrl.ToggleCrouch(ctrl.state != Controllable.State.Crouch);
    }

    public void OnClick_dash()
    {
        ctrl.Dash();
    }

    // 손에 든 것을 버림
    public void OnClick_dump()
    {
        var th = ctrl.btnThings[0];
        if (th == null)
            return;
        ctrl.DumpSiS(th.s);
        ctrl.TryRemoveSiFromSlotByUiPlayer(th.s);
    }

    public void OnClick_interact()
    {
        if (nearItr)
            nearItr.OnInteract(ctrl);
    }

    // 키 입력 (JInputKeyboardAndMouse) 과 버튼이 같이 씀
    public void Toggle_sprint(bool _isOn)
    {
        ctrl.ToggleSprint(_isOn);
    }

    public void Jump()
    {
        ctrl.Jump();
    }

    public void Reload()
    {
        ctrl.Reload();
    }

    public void Evade()
    {
        ctrl.Evade();
    }

    // 탈것: 가속, 감속, 부스트 버튼 누름/뗌
    public void Toggle_accel(bool _isOn)
    {
        ctrl.ToggleAccel(_isOn);
    }

    public void Toggle_decel(bool _isOn)
    {
        ctrl.ToggleDecel(_isOn);
    }

    public void Toggle_boost(bool _isOn)
    {
        ctrl.ToggleBoost(_isOn);
    }

    // 내리기: 탄 사람의 pView로 Rpc_rideOut
    public void OnClick_getOut()
    {
        var ride = ctrl as Ride;
        if (ride && ride.rider)
            ride.rider.pView.RPC("Rpc_rideOut", PhotonTargets.All, ride.pView.viewID);
    }

    // 탈 때와 내릴 때: 이 조종을 끄고 _to가 _ctrl을 조종
    public void HandOver(UiControl _to, Controllable _ctrl)
    {
        enabled = false;
        Toggle(false);
        _to.enabled = true;
        _to.Toggle(true);
        _to.Init(_ctrl, null, null);
        if (UiMarkManager.ins && _to.curCam != null)
            UiMarkManager.ins.OnLocalCtrlSpawned(_to.curCam.cam, 10);     // 마크는 지금 쓰는 카메라로
    }
    #endregion

    #region screen effects
    public void ApplyDmgEffect()
    {
        Flash(r.img_dmg, new Color(1, 0, 0, 0.5f), 0.5f);
    }

    public void ApplyBuffEffect(Color _color, float _duration)
    {
        Flash(r.img_buff, _color, _duration);
    }

    public void StopBuffEffect()
    {
        LeanTween.cancel(r.img_buff.gameObject);
        SetAlpha(r.img_buff, 0);
    }

    // _color로 칠하고 _duration 동안 투명하게
    void Flash(Image _img, Color _color, float _duration)
    {
        LeanTween.cancel(_img.gameObject);
        _img.color = _color;
        LeanTween.value(_img.gameObject, a => SetAlpha(_img, a), _color.a, 0, _duration);
    }

    static void SetAlpha(Image _img, float _a)
    {
        var c = _img.color;
        c.a = _a;
        _img.color = c;
    }
    #endregion
}
