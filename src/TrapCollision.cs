/*
 * Knocks back and damages colliding objects on the chosen layers by sending them OnHit with a
 * force built from the first contact.
 */
using UnityEngine;

public class TrapCollision : MonoBehaviour {
	[SerializeField]
	private LayerMask lMasks;
	[SerializeField]
	private float dmg;
	[SerializeField]
	private float forceAmount;
	
	void OnCollisionEnter(Collision collision) {
		if ((lMasks.value & (1 << collision.gameObject.layer)) != 0) {
			// A normal of (1,0,0) with forceAmount 10 gives (-10,5,0): the flattened, negated
			// normal plus half the amount upward.
			Vector3 force = Vector3.Scale(-collision.contacts[0].normal, new Vector3(1f, 0f, 1f)) * forceAmount + Vector3.up * forceAmount * 0.5f;
			Debug.DrawRay(collision.contacts[0].point, force, Color.red, 3f);
			collision.gameObject.SendMessage("OnHit", new DmgInfo(){dmg = dmg, force = force, offensePoint = 500f}, SendMessageOptions.DontRequireReceiver);
		}
	}
}
