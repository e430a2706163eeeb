using UnityEngine;

//액터에 붙어서 그 액터의 마크에 보여줄 정보(이름, 체력)를 가진다
public class UiMarkController : MonoBehaviour {
    [HideInInspector] public string displayedName;
    [System.NonSerialized] public StatS hp;     //주인의 체력 스탯 (없으면 Controllable.hp)
    [HideInInspector] public UiMark uiMark;
    [HideInInspector] public Actor actor;

    void Awake() {
        actor = GetComponentInParent<Actor>();
    }

    void Start() {
        //SetMark가 먼저 불리지 않았으면 마크를 켠다
        if (uiMark == null) {
            SetMark(true);
        }
    }

    //켜면 마크를 받아 보이고, 끄면 숨긴다 (마크는 남겨둠)
    public void SetMark(bool _isOn) {
        if (uiMark == null) {
            if (!UiMarkManager.ins) {
                return;
            }
            uiMark = UiMarkManager.ins.AddUiMark(this, UiMark.Type.Normal);
        }
        uiMark.gameObject.SetActive(_isOn);
    }
}
