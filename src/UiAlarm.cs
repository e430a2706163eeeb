/*
 * Shows or hides a warning panel through a shared instance.
 */
using UnityEngine;

//경고 패널
public class UiAlarm : MonoBehaviour {
    public static UiAlarm ins;

    [SerializeField] GameObject panel;

    void Awake() {
        ins = this;
    }

    public void Toggle(bool _isOn) {
        panel.SetActive(_isOn);
    }
}
