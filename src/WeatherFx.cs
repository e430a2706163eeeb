/*
 * Every 0.1 seconds, moves the weather effect to the camera's position and yaw, and looks up a
 * camera again when the cached one is missing or inactive.
 */
using UnityEngine;

public class WeatherFx : MonoBehaviour {
	Transform camTr;
	Transform tr;
	float t;
	void Awake() {
		tr = transform;
	}
	
	void Update() {
		t += Time.deltaTime;
		if (t < 0.1f) return;
		t = 0f;
		
		if (camTr && camTr.gameObject.activeSelf) {
			tr.position = camTr.position;
			tr.rotation = Quaternion.Euler(0f, camTr.eulerAngles.y, 0f);
		}
		else {
			Camera cam = FindObjectOfType<Camera>();
			if (cam)
				camTr = cam.transform;
		}
	}
}
