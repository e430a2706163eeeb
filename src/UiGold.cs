/*
 * Shows the gold amount as text.
 */
using UnityEngine;
using UnityEngine.UI;

//골드 표시
public class UiGold : MonoBehaviour {
    public static UiGold ins;
    [SerializeField] Text txt_gold;

    void Awake() {
        ins = this;
    }

    public void UpdateUI(float _gold) {
        // Uses default float formatting, so 1500 shows as "1500G".
        txt_gold.text = _gold + "G";
    }
}
