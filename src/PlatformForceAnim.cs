/*
 * Forces a human pawn on layer 8 into the named animator state while it is inside the trigger, and
 * fires the checkType trigger when it leaves.
 */
using UnityEngine;

public class PlatformForceAnim : MonoBehaviour {
	public string ani;
	public float crossFadeT = 0.15f;

	public void OnTriggerEnter(Collider col) {
		if (col.gameObject.layer == 8) {
			PawnHuman pHuman = col.GetComponent<PawnHuman>();
			if (pHuman) {
				pHuman.anim.CrossFade(ani, crossFadeT);
			}
		}
	}
	
	public void OnTriggerExit(Collider col) {
		if (col.gameObject.layer == 8) {
			PawnHuman pHuman = col.GetComponent<PawnHuman>();
			if (pHuman) {
				pHuman.anim.SetTrigger("checkType");
			}
		}
	}
}
