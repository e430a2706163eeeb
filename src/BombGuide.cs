/*
 * Each frame casts a ray from ctrlRg steeply downward, tilted by its horizontal velocity, and
 * places markTr 40 units from the camera toward the hit point, lying flat with this object's yaw.
 */
using UnityEngine;
public class BombGuide : MonoBehaviour {
    public Rigidbody ctrlRg;
    [SerializeField] Transform camTr;
    [SerializeField] Transform markTr;
    Transform tr;
    void Awake() {
        tr = transform;
    }
    void Update() {
        // The y component ends at -51, because Vector3.down adds -1 to the -50; mask 1 limits hits
        // to layer 0.
        var down = new Vector3(ctrlRg.velocity.x, -50, ctrlRg.velocity.z) + Vector3.down;
        RaycastHit hit;
        if (Physics.Raycast(ctrlRg.position, down, out hit, 300000, 1)) {
            markTr.position = camTr.position + (hit.point - camTr.position).normalized * 40f;
            markTr.rotation = Quaternion.Euler(90, tr.eulerAngles.y, 0);
        } else {
            print("...");
        }

    }
}
