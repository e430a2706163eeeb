/*
 * Plays its particle systems while enabled. Once per second it searches a sphere of radius dist
 * for the Actor most directly ahead. The sphere's center and the heading are both taken from the
 * first system when the component is enabled.
 */
using UnityEngine;
public class Steam : MonoBehaviour {
    public ParticleSystem[] ptcs;
    public LayerMask lMask;
    public float dist;
    Vector3 headingDir;
    Vector3 originPos;
    float t = 0;
    public float largestDot = 0.8f;
    void OnEnable() {
        headingDir = ptcs[0].transform.forward;
        originPos = ptcs[0].transform.position;
        for (int i = 0; i < ptcs.Length; i++) {
            ptcs[i].Play();
        }
    }
    void OnDisable() {
        for (int i = 0; i < ptcs.Length; i++) {
            ptcs[i].Stop();
        }
    }
    void Update() {
        t += Time.deltaTime;
        if (t < 1)
            return;
        t = 0;
        Actor fronter = null;
        var cols = Physics.OverlapSphere(originPos, dist, lMask);
        if (cols.Length > 0) {
            // The local copy starts at the threshold, so an actor is chosen only if its dot
            // exceeds largestDot (0.8, about 37 degrees off the heading), and the highest dot
            // wins.
            float largestDot = this.largestDot;
            for (int i = 0; i < cols.Length; i++) {
                var actor = cols[i].GetComponent<Actor>();
                float curDot = Vector3.Dot(headingDir, (actor.tr.position + actor.centerOffset - originPos).normalized);
                if (curDot > largestDot) {
                    largestDot = curDot;
                    fronter = actor;
                }
            }
        }
        if (fronter) {
            print("apply steam dmg!");
        }
    }
}
