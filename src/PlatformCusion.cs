/*
 * Bounces objects on layer 8 that enter the trigger by pushing them along their velocity mirrored
 * about the platform's up axis.
 */
using UnityEngine;

public class PlatformCusion : MonoBehaviour {
	public float cusionFactor;

	Transform tr;
	void Awake() {
		tr = transform;
	}
	
	void OnTriggerEnter(Collider col) {
		if (cusionFactor > 0f && col.gameObject.layer == 8) {
			Controllable ctrl = col.GetComponent<Controllable>();
			if (ctrl is PawnHuman) {
				PawnHuman pHuman = (PawnHuman)ctrl;
				pHuman.anim.CrossFade("FallingLoop", 0.02f);
			}
			
			print("reflect !");
			// A velocity of (0,-10,0) against up (0,1,0) reflects to (0,10,0).
			Vector3 force = Vector3.Reflect(ctrl.rg.velocity, tr.up);
			ctrl.rg.AddForce(force * cusionFactor);
		}
	}
}
