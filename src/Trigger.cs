/*
 * Invokes the configured event whenever a collider with checkingTag enters this trigger.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Trigger : MonoBehaviour {
	public string checkingTag;
	public UnityEvent eOnTriggerEnter;

	public void OnTriggerEnter(Collider col) {
		if (col.CompareTag(checkingTag)) {
			eOnTriggerEnter.Invoke();
		}
	}
	
}
