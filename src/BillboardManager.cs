/*
 * Turns every transform under this object toward centerPos on the horizontal plane only, skipping
 * the root, which GetComponentsInChildren includes.
 */
using UnityEngine;

public class BillboardManager : MonoBehaviour {
    public Vector3 centerPos;

    public void LookCenterPos() {
        Transform tr = transform;
        Transform[] trs = transform.GetComponentsInChildren<Transform>();
        foreach(Transform t in trs) {
            if(t != tr) {
                Vector3 dir = centerPos - t.position;
                t.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.z));
            }
        }
    }
}
