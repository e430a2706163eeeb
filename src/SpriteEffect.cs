/*
 * Shows a sprite effect for a set time, then hides it again.
 */
using UnityEngine;

//스킬 스프라이트 이펙트. 정해진 시간만 켜진다
public class SpriteEffect : MonoBehaviour {
    float t;

    /// <summary>
    /// t is still 0 on first creation, so the object hides itself. When Activate makes the first
    /// activation, t is already positive and the object stays on.
    /// </summary>
    void Awake() {
        //생성 직후엔 꺼둠
        if (t <= 0f) {
            gameObject.SetActive(false);
        }
    }

    public void Activate(float _duration) {
        t = _duration;
        gameObject.SetActive(true);
    }

    public void Deactivate() {
        t = 0f;
        gameObject.SetActive(false);
    }

    void Update() {
        // Counts down each frame while active and hides the object once time runs out.
        t -= Time.deltaTime;
        if (t <= 0f) {
            Deactivate();
        }
    }
}
