using UnityEngine;
using UnityEngine.UI;

//액터 위에 뜨는 화면 표시 (이름, 체력, 피격 깜빡임, 퀘스트 아이콘). UiMarkManager가 만들고 위치를 잡아준다
public class UiMark : MonoBehaviour {
    public enum Type { Normal, QuestStarted }

    [SerializeField] GameObject root;               //화면 밖이면 꺼지는 부분
    [SerializeField] GameObject[] typeRoots;        //Type 순서대로, 해당 type만 켠다
    [SerializeField] Text txt_name;
    [SerializeField] Image img_hp;
    [SerializeField] Image img_hit;                 //피격시 깜빡임

    [HideInInspector] public Type type;
    [HideInInspector] public UiMarkController uiMarkCtrl;
    [HideInInspector] public Transform targetTr;
    [HideInInspector] public float losAng;          //카메라 정면과 대상 사이 각도

    RectTransform rtr;
    float hitFactor;

    void Awake() {
        rtr = (RectTransform)transform;
    }

    public void Init(UiMarkController _owner, Type _type) {
        uiMarkCtrl = _owner;
        targetTr = _owner.transform;
        type = _type;
        for (int i = 0; i < typeRoots.Length; i++) {
            typeRoots[i].SetActive(i == (int)type);
        }
    }

    public void OnHit() {
        hitFactor = 1f;
    }

    //화면 위치와 이름/체력 갱신
    public void UpdateUi(Vector3 _screenPos, bool _isOn) {
        root.SetActive(_isOn);
        if (!_isOn) {
            return;
        }
        rtr.position = new Vector3(_screenPos.x, _screenPos.y, 0f);
        txt_name.text = uiMarkCtrl.displayedName;

        StatS hp = uiMarkCtrl.hp ?? (uiMarkCtrl.actor as Controllable)?.hp;
        img_hp.gameObject.SetActive(hp != null && hp.m > 0f);
        if (hp != null && hp.m > 0f) {
            img_hp.fillAmount = hp.c / hp.m;
        }
    }

    void Update() {
        if (hitFactor > 0f) {
            hitFactor -= Time.deltaTime * 3f;
            img_hit.color = new Color(1f, 0f, 0f, Mathf.Max(hitFactor, 0f));
        }
    }
}
