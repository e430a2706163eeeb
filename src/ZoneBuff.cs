/*
 * Applies a buff to controllables while their collider, tagged like this zone, stays inside it:
 * each entering collider gets its own clone of the buff template, and leaving cancels that clone.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoneBuff : MonoBehaviour {
	[SerializeField]
	private BuffType buffType;
	[SerializeField]
	private int lv;
	Dictionary<Collider, Buff> buffOnTargets = new Dictionary<Collider, Buff>();
	Buff buff;
	
	void Awake() {
		buff = BuffManager.ins.buffRs[buffType].buff;
	}
	
	void OnTriggerEnter(Collider other) {
		if (!other.CompareTag(tag)) return;
		// Entries are keyed by collider, so a collider that is already buffed is not buffed twice.
		if (buffOnTargets.ContainsKey(other)) return;
		
		Buff b = (Buff)buff.Clone();
		b.Apply(null, other.GetComponentInParent<Controllable>(), BuffManager.ins.buffRs[buffType], lv);
		buffOnTargets.Add(other, b);
	}
	
	void OnTriggerExit(Collider other) {
		if (!other.CompareTag(tag)) return;
		if (!buffOnTargets.ContainsKey(other)) return;
		
		buffOnTargets[other].Cancle();
		buffOnTargets.Remove(other);
	}
}
