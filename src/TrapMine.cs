/*
 * Spawns a pooled explosion at the mine's pose when something on layer 8 enters, passing it the
 * mine's damage through an Init message.
 */
using UnityEngine;

public class TrapMine : MonoBehaviour {
	private Transform tr;
	public Explosion explosion;
	public float dmg = 200f;

	void Awake() {
		tr = transform;
	}

	void OnTriggerEnter(Collider col) {
		if (col.gameObject.layer == 8) {
			Transform t = PoolManager.ins.GetObjectFromPool(explosion.transform, tr.position, tr.rotation);
			t.SendMessage("Init", new DmgInfo(){dmg = dmg});
		}
	}
}
