/*
 * Launches layer-8 controllables entering the trigger by adding velocity along jumpDirRoot's
 * forward axis, and sets a jump animator value for human pawns.
 */
using UnityEngine;

public class PlatformJump : MonoBehaviour {
	[SerializeField]
	private Transform jumpDirRoot;
	[SerializeField]
	private float jumpVelY = 20f;
	
	void OnTriggerEnter(Collider col) {
		if (col.gameObject.layer == 8) {
			Controllable ctrl = col.GetComponent<Controllable>();
			if (ctrl is PawnHuman) {
				PawnHuman pHuman = (PawnHuman)ctrl;
				pHuman.anim.SetFloat(AnimParam.tJump, 0.5f);
			}
			
			ctrl.rg.velocity += jumpDirRoot.forward * jumpVelY;
		}
	}
}
