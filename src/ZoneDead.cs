/*
 * Any collision sends the other object an OnHit with overwhelming damage and offense, and logs
 * this object's name.
 */
using UnityEngine;

public class ZoneDead : MonoBehaviour {
	void OnCollisionEnter(Collision col) {
		print(gameObject.name);
		col.transform.SendMessage("OnHit", new DmgInfo(){dmg = 99999999f, offensePoint = 99999999f}, SendMessageOptions.DontRequireReceiver);
	}
}
