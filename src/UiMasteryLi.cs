using UnityEngine;

//마스터리 목록 한 줄 (MasteryManager.p_li 프리팹)
public class UiMasteryLi : MonoBehaviour {
}
