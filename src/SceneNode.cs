/*
 * Caches its own transform on Awake so other code can read it through tr.
 */
using UnityEngine;

public class SceneNode : MonoBehaviour {
	[HideInInspector]
	public Transform tr;	

	void Awake() {
		tr = transform;
	}
}
