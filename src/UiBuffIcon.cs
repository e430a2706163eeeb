/*
 * Shows a single buff icon with a radial timer that empties and destroys itself when time runs
 * out.
 */
using UnityEngine;
using UnityEngine.UI;

//버프 아이콘 하나. 남은 시간을 줄여가다 끝나면 스스로 지운다
public class UiBuffIcon : MonoBehaviour {
    [SerializeField] Image img_icon;
    [SerializeField] Image img_timer;

    float duration;
    float leftT;

    public void Init(BuffR _buffR, float _duration) {
        img_icon.sprite = _buffR.icon;
        duration = _duration;
        leftT = _duration;
    }

    /// <summary>
    /// With a duration of 0, leftT is already 0 on the first frame, so the icon is destroyed before
    /// any division.
    /// </summary>
    void Update() {
        leftT -= Time.deltaTime;
        if (leftT <= 0f) {
            Destroy(gameObject);
            return;
        }
        // Fill is the remaining fraction. For example, 3 of 10 seconds gives 0.3.
        img_timer.fillAmount = leftT / duration;
    }
}
